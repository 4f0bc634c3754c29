/*
 * Runs one player's charge phase as a state machine that advances one step per Update call until
 * it returns true. It readies the current player's hero, character and energy cards and waits for
 * their move animations. It then runs any auto skills and draws a card, except for the first
 * player's first turn in most setups. Next it lets the player, or the play log or thinking routine
 * for a non-operation player, move at most one hand card into energy, then runs follow-up skills.
 * Init must run first to reset the state, and End then picks the next phase.
 */
namespace Battle
{
	public class PhaseCharge : PhaseBase
	{
		public PhaseCharge()
		{
			// Both flows are built once and reused on every run of this phase; Init does not
			// replace them, so ENERGY_IN clears the hand-to-energy type before each use.
			m_SkillFlow = new SkillFlow();
			m_HandToEnergy = new ChargeHandToEnergy();
		}
		public override int GetPhaseState()
		{
			return (int)m_State;
		}
		/// <summary>
		/// Each call restarts the machine at ALL_ACTIVE with MAIN as the following phase; the telop
		/// shows the enemy phase text only for a non-playing player.
		/// </summary>
		public override bool Init(bool is_play_player)
		{
			base.Init(is_play_player);
			m_SelectCard = null;
			SetTelopText("");
			if (!is_play_player)
			{
				SetTelopText(StringTable.Instance.GetText("Phase_enemy_00"));
			}
			m_State = STATE.ALL_ACTIVE;
			m_NextPhase = StateInfo.PHASE.MAIN;
			return true;
		}
		/// <summary>
		/// flag records whether this player is operated here and is passed to both StartFlow calls.
		/// </summary>
		public override bool Update(bool next = false)
		{
			bool flag = m_CurrentPlayer.IsOperationPlayer();
			bool result = false;
			switch (m_State)
			{
			case STATE.ALL_ACTIVE:
			{
				// A NON_ACTIVE card keeps its REST state; every other hero and character card
				// loses REST, and all of them start a MOVE animation.
				if (!m_CurrentPlayer.HeroCard.IsState(CardInfo.STATE.NON_ACTIVE))
				{
					m_CurrentPlayer.HeroCard.SetState(CardInfo.STATE.REST, false);
				}
				m_CurrentPlayer.HeroCard.SetState(CardInfo.STATE.MOVE, true);
				for (int i = 0; i < m_CurrentPlayer.CharacterCard.Count; i++)
				{
					if (!m_CurrentPlayer.CharacterCard[i].IsState(CardInfo.STATE.NON_ACTIVE))
					{
						m_CurrentPlayer.CharacterCard[i].SetState(CardInfo.STATE.REST, false);
					}
					m_CurrentPlayer.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
				}
				// Energy cards lose REST and both selection marks whether or not they are
				// NON_ACTIVE.
				for (int j = 0; j < m_CurrentPlayer.EnergyCard.Count; j++)
				{
					m_CurrentPlayer.EnergyCard[j].SetState(CardInfo.STATE.REST, false);
					m_CurrentPlayer.EnergyCard[j].SetState(CardInfo.STATE.NON_SELECT, false);
					m_CurrentPlayer.EnergyCard[j].SetState(CardInfo.STATE.SELECT, false);
					m_CurrentPlayer.EnergyCard[j].SetState(CardInfo.STATE.MOVE, true);
				}
				m_FieldUI.SetEnergyNumber(m_CurrentPlayer.EnergyCard, m_CurrentPlayerType);
				m_State = STATE.ALL_MOVE_WAIT;
				break;
			}
			case STATE.ALL_MOVE_WAIT:
				// Only hero and character moves are waited on here; energy card moves are not
				// checked.
				if (!m_CurrentPlayer.HeroCard.IsState(CardInfo.STATE.MOVE) && !IsCardMove(m_CurrentPlayer.CharacterCard))
				{
					if (m_SkillFlow.CheckSkill(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
					{
						m_SkillFlow.AutoStart();
						m_NextState = STATE.AUTO_END_SKILL;
					}
					else
					{
						m_NextState = STATE.DRAW_START;
					}
					m_State = m_NextState;
				}
				break;
			case STATE.AUTO_END_SKILL:
				if (m_SkillFlow.Update(this))
				{
					m_SkillFlow.End();
					m_State = STATE.DRAW_START;
				}
				break;
			case STATE.DRAW_START:
				// Example: outside a tutorial, on turn 1 with order index 0 the draw is skipped
				// and the machine goes straight to ENERGY_IN; Beginner3 and free tutorial battles
				// skip it too.
				if ((!Setting.Instance.m_IsTutorial || Setting.Instance.m_TutorialStage == TutorialApplication.TutorialStage.Beginner3 || Setting.Instance.m_IsTutorialFreeBattle) && m_StateInfo.Turn == 1 && m_StateInfo.OrderIndex == 0)
				{
					m_State = STATE.ENERGY_IN;
				}
				else
				{
					m_CurrentPlayer.Deck.Draw(m_CurrentPlayer.HandCard, 1);
					// After one card is drawn, every hand card is renumbered so PosIndex runs from
					// 0 to Count-1 and PosNum holds the new hand size, and each starts a move.
					for (int k = 0; k < m_CurrentPlayer.HandCard.Count; k++)
					{
						m_CurrentPlayer.HandCard[k].PosIndex = k;
						m_CurrentPlayer.HandCard[k].PosNum = m_CurrentPlayer.HandCard.Count;
						m_CurrentPlayer.HandCard[k].SetState(CardInfo.STATE.MOVE, true);
					}
					DSM.Play("SE", "15_cardmove");
					// In a scripted tutorial where the routine manager reports no charge for this
					// player, the deck counter is refreshed and the phase ends without waiting for
					// the hand move.
					if (Setting.Instance.m_IsTutorial && !Setting.Instance.m_IsTutorialFreeBattle && !Field.Instance.m_ThinkingRoutineManager.IsPlayerCharge(m_CurrentPlayer))
					{
						Field.Instance.DeckParamUpdate(m_CurrentPlayer.Deck.GetRestNum(), m_CurrentPlayerType);
						m_State = STATE.END;
					}
					else
					{
						m_State = STATE.MOVE_WAIT;
						m_NextState = STATE.ENERGY_IN;
					}
				}
				break;
			case STATE.MOVE_WAIT:
				if (!IsCardMove(m_CurrentPlayer.HandCard))
				{
					Field.Instance.DeckParamUpdate(m_CurrentPlayer.Deck.GetRestNum(), m_CurrentPlayerType);
					// Deck out means no cards remain after the draw; End reads it to jump to the
					// end phase.
					m_IsDeckOut = m_CurrentPlayer.Deck.GetRestNum() <= 0;
					m_State = m_NextState;
				}
				break;
			case STATE.ENERGY_IN:
			{
				// While a tutorial dialog is showing, the state stays at ENERGY_IN and is retried
				// on the next Update.
				if (IsTutorialDialog())
				{
					break;
				}
				PlayLogInfo playLogInfo = null;
				// A non-operation player acts from the play log. Outside PvP the thinking routine
				// adds its decision first. With no entry yet, the state stays at ENERGY_IN.
				if (!m_CurrentPlayer.IsOperationPlayer())
				{
					if (!Setting.Instance.m_IsPvp)
					{
						PlayLogInfo playLogInfo2 = Field.Instance.m_ThinkingRoutineManager.ThinkingCharge(m_CurrentPlayer);
						if (playLogInfo2 != null)
						{
							PlayLog.Instance.AddLog(playLogInfo2);
						}
					}
					playLogInfo = PlayLog.Instance.GetLog();
					if (playLogInfo == null)
					{
						break;
					}
				}
				m_HandToEnergy.TypeClear();
				// A minimum of 0 and a maximum of 1 make charging optional and limit it to one
				// card.
				m_HandToEnergy.SelectCardListFlow.SetSelectType(Battle.SelectCardList.TYPE.NUM_MIN_MAX);
				m_HandToEnergy.SelectCardListFlow.MinNum = 0;
				m_HandToEnergy.SelectCardListFlow.MaxNum = 1;
				if (m_CurrentPlayer.IsOperationPlayer())
				{
					m_HandToEnergy.StartFlow(flag, m_CurrentPlayer, m_TargetPlayer, SelectCardToEnergy.TYPE.CHARGE);
					m_State = STATE.ENERGY;
				}
				else if (playLogInfo != null && playLogInfo.LogType == PlayLogInfo.TYPE.CHARGE)
				{
					// Each flag set in the log entry marks a hand index to charge, and the count
					// of those indices becomes the select number for the flow.
					System.Collections.Generic.List<CardInfo> handCard = m_CurrentPlayer.HandCard;
					for (int l = 0; l < handCard.Count; l++)
					{
						if (playLogInfo.IsFlag(l))
						{
							m_HandToEnergy.m_SelectIndex.Add(l);
						}
					}
					m_HandToEnergy.m_SelectNum = m_HandToEnergy.m_SelectIndex.Count;
					m_HandToEnergy.StartFlow(flag, m_CurrentPlayer, m_TargetPlayer, SelectCardToEnergy.TYPE.CHARGE);
					m_State = STATE.ENERGY;
				}
				else if (m_SkillFlow.CheckSkill(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
				{
					// Reached when a non-operation player's entry is not CHARGE, so nothing is
					// charged and only the skill check runs.
					m_SkillFlow.AutoStart();
					m_State = STATE.SKILL_ENERGYREST;
				}
				else
				{
					m_State = STATE.END;
				}
				break;
			}
			case STATE.ENERGY:
				if (m_HandToEnergy.UpdateFlow(this, m_StateInfo, m_CurrentPlayer.HeroCard))
				{
					m_IsDeckOut = m_CurrentPlayer.Deck.GetRestNum() <= 0;
					DSM.Play("SE", "15_cardmove");
					Field.Instance.DeckParamUpdate(m_CurrentPlayer.Deck.GetRestNum(), m_CurrentPlayerType);
					// Only the playing side writes its choice to the log.
					if (m_StateInfo.IsPlayPlayer())
					{
						PlayLogInfo playLog = ChargeEnergyLog();
						PlayLog.Instance.AddLog(playLog);
					}
					if (m_SkillFlow.CheckSkill(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
					{
						m_SkillFlow.AutoStart();
						m_State = STATE.SKILL_ENERGYREST;
					}
					else
					{
						m_State = STATE.END;
					}
				}
				break;
			case STATE.SKILL_ENERGYREST:
				if (m_SkillFlow.Update(this))
				{
					m_SkillFlow.End();
					m_State = STATE.END;
				}
				break;
			case STATE.END:
				result = true;
				break;
			}
			return result;
		}
		public override StateInfo.PHASE End()
		{
			PhaseBase.m_ChoiceCard = null;
			// Deck out overrides the stored next phase with the end phase.
			return (!m_IsDeckOut) ? m_NextPhase : StateInfo.PHASE.END;
		}
		public override void Clear()
		{
			base.Clear();
		}
		/// <summary>
		/// Logs CHARGE with one flag per selected hand index when any card was chosen, otherwise
		/// NON_CHARGE; for example, charging hand index 2 sets only flag 2.
		/// </summary>
		private PlayLogInfo ChargeEnergyLog()
		{
			PlayLogInfo playLogInfo = new PlayLogInfo(m_StateInfo);
			if (m_HandToEnergy.m_SelectCard.Count > 0)
			{
				playLogInfo.LogType = PlayLogInfo.TYPE.CHARGE;
				for (int i = 0; i < m_HandToEnergy.m_SelectIndex.Count; i++)
				{
					playLogInfo.SetFlag(m_HandToEnergy.m_SelectIndex[i], true);
				}
			}
			else
			{
				playLogInfo.LogType = PlayLogInfo.TYPE.NON_CHARGE;
			}
			return playLogInfo;
		}
		protected override bool CheckTutorialDialog(int step)
		{
			// step is not used; the routine manager alone decides whether a charge tutorial dialog
			// is set up.
			return Field.Instance.m_ThinkingRoutineManager.SetUpChargeTutorialDialog(m_CurrentPlayer);
		}
		public enum STATE
		{
			ALL_ACTIVE = 0,
			ALL_MOVE_WAIT = 1,
			AUTO_END_SKILL = 2,
			DRAW_START = 3,
			MOVE_WAIT = 4,
			ENERGY_IN = 5,
			ENERGY = 6,
			ENERGY_WAIT = 7,
			SKILL_ENERGYREST = 8,
			END = 9
		}
		private PhaseCharge.STATE m_State;
		private PhaseCharge.STATE m_NextState;
		private CardInfo m_SelectCard;
		private Card m_ChargeCard;
		private bool m_IsDeckOut;
		private SkillFlow m_SkillFlow;
		private ChargeHandToEnergy m_HandToEnergy;
	}
}
