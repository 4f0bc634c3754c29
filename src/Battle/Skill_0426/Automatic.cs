/*
 * An automatic skill that draws one card for the owner. It can trigger only while its card is in
 * the CHARACTER position, the hero has the Kami feature and some card outside the deck with skills
 * passes IsPowerPlus. Update then draws, waits for the hand to settle and reports done. While it
 * is not NONE, IsExecute returns true only at end of turn, and a Start call in that state runs
 * Stop and returns the skill to NONE.
 */
namespace Battle.Skill_0426
{
	public class Automatic : SkillBase
	{
		protected enum STATE
		{
			NONE,
			DRAW,
			MOVE_WAIT,
			END,
		}

		private const int DRAW_NUM = 1;
		private STATE m_State;

		public static SkillBase Create()
		{
			return new Automatic();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}

		public override bool IsPlayEffect()
		{
			return m_State == STATE.DRAW;
		}

		public override void PlaySkillEffect()
		{
			// Plays at a zero rotation vector rather than the card's own effect rotation.
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new UnityEngine.Vector3(0, 0, 0), 0.0f);
		}

		public override bool IsRunning(Player current_player, Player target_player)
		{
			if (m_State != STATE.NONE)
			{
				return true;
			}
			return false;
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if (m_State == STATE.NONE)
			{
				if (Info.Position != CardInfo.POSITION.CHARACTER)
				{
					return false;
				}
				if (!CardTable.IsFeatureKami(current_player.HeroCard.FeatureID))
				{
					return false;
				}
				if (IsPowerUp(Info))
				{
					return true;
				}
				return false;
			}
			else
			{
				if (!IsEndTurn(state_info))
				{
					return false;
				}
				return true;
			}
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if (m_State == STATE.NONE)
			{
				m_State = STATE.DRAW;
				return true;
			}
			Stop();
			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool result = false;
			switch (m_State)
			{
				case STATE.DRAW:
					{
						current_player.Deck.Draw(current_player.HandCard, DRAW_NUM);
						// Each hand card gets its slot index and the new hand size, has control
						// released and is set moving.
						for (int i = 0; i < current_player.HandCard.Count; i++)
						{
							current_player.HandCard[i].PosIndex = i;
							current_player.HandCard[i].PosNum = current_player.HandCard.Count;
							current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
							current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
						}
						// Refreshes the shown deck count, then lets the phase check for deck-out.
						Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);
						phase.CheckDeckOut(current_player, target_player);
						m_State = STATE.MOVE_WAIT;
						break;
					}

				case STATE.MOVE_WAIT:
					{
						bool isMoving = false;
						// Finishes only once no hand card has MOVE set.
						for (int i = 0; i < current_player.HandCard.Count; i++)
						{
							if (current_player.HandCard[i].IsState(CardInfo.STATE.MOVE))
							{
								isMoving = true;
								break;
							}
						}
						if (isMoving)
						{
							break;
						}
						m_State = STATE.END;
						break;
					}

				case STATE.END:
					// Reports done on each poll and stays in END, so IsExecute does not trigger it
					// again until it is stopped.
					result = true;
					break;
			}
			return result;
		}

		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}

		private bool IsPowerUp(CardInfo info)
		{
			// Scans every card on the field, skipping those without skills or still in the deck,
			// and returns true on the first whose info passes IsPowerPlus.
			System.Collections.Generic.List<Card> list = Field.Instance.m_CardList;
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Info.SkillList.Count == 0)
				{
					continue;
				}
				if (list[i].Info.Position == CardInfo.POSITION.DECK)
				{
					continue;
				}
				if (IsPowerPlus(list[i].Info))
				{
					return true;
				}
			}
			return false;
		}
	}
}
