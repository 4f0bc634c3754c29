/*
 * Runs a bullet skill as a per-frame state machine. For a player with a green hero, it offers the
 * current player's rested character cards through BattleToActive and passes the chosen card, or no
 * card, to AddCardToBullet at the character position. IsExecute arms the skill from NONE. Start
 * moves it into CHARA_ACTIVE_IN. Update then steps through the remaining states and returns true
 * once END has restored card layers and dimming. The side that plays the turn selects
 * interactively and writes the choice to PlayLog; the other side waits in CONNECT_WAITING and
 * replays the logged index.
 */
using UnityEngine;


namespace Battle.Skill_0629
{
	public class Bullet : DefaultBullet
	{
		public enum SKILL_PARAM_0629
		{
			/// <summary>
			/// Slots in PlayLogInfo.Param that carry the selection count and the chosen character
			/// index between the two sides.
			/// </summary>
			SELECT_CHARACTER_NUM = 3,
			SELECT_CHARACTER_INDEX = 4,
		};

		/// <summary>
		/// Card count handed to AddCardToBullet when a card was actually chosen.
		/// </summary>
		private const int ACTIVE_NUM = 1;

		private enum STATE
		{
			NONE,
			BULLET_PLACE,
			BULLET_EXEC,
			CHARA_ACTIVE_IN,
			CHARA_ACTIVE,
			CONNECT_WAITING,
			TO_BULLET,
			END,
		}

		private STATE m_State;

		private Player m_CurrentPlayer;
		/// <summary>
		/// Snapshot of each character's PRESSURE flag, taken in CHARA_ACTIVE_IN and put back in
		/// CHARA_ACTIVE. Its size of four bounds how many character cards the loops can index.
		/// </summary>
		bool[] m_IsPressureCard = new bool[4];

		BattleToActive m_BattleToActive = new BattleToActive();
		AddCardToBullet m_SelectCardToBullet = new AddCardToBullet();

		public static SkillBase Create()
		{
			return new Bullet();
		}

		protected override bool IsSkillExecute()
		{
			// Reads m_CurrentPlayer, which only Start assigns.
			if (!IsBulletSkill(StateInfo))
			{
				return false;
			}

			if (m_CurrentPlayer.HeroCard.Color != GameDefine.CARD_COLOR_GREEN)
			{
				return false;
			}

			return true;
		}

		protected override bool IsPlayEffectState()
		{
			return (m_State == STATE.CHARA_ACTIVE_IN);
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// From NONE a matching trigger arms the skill, and repeat calls while armed keep
			// returning true. Every other state returns false, so the skill fires once until
			// Reset.
			if (m_State == STATE.NONE)
			{
				if (!IsBulletSkill(state_info))
				{
					return false;
				}

				m_State = STATE.BULLET_EXEC;
				return true;
			}
			else if(m_State == STATE.BULLET_EXEC)
			{
				return true;
			}

			return false;
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;

			// The player is recorded even when Start declines because the skill is not armed.
			if (m_State == STATE.BULLET_EXEC)
			{
				m_State = STATE.CHARA_ACTIVE_IN;

				return true;
			}

			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = false;

			switch (m_State)
			{
				case STATE.CHARA_ACTIVE_IN:
				{
					// Pressure is saved before rested cards have it cleared. cnt counts the rested
					// cards, which are raised to the BattleTop layer; all other characters are
					// dimmed.
					int cnt = 0;

					for (int i = 0; i < current_player.CharacterCard.Count; i++)
					{
						m_IsPressureCard[i] = current_player.CharacterCard[i].IsState(CardInfo.STATE.PRESSURE);

						if (current_player.CharacterCard[i].IsState(CardInfo.STATE.REST))
						{
							current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
							current_player.CharacterCard[i].SetState(CardInfo.STATE.PRESSURE, false);
							current_player.CharacterCard[i].IsUpdateParam = true;
							cnt++;
						}
						else
						{
							current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
						}
					}

					// With no rested character there is nothing to choose, so the UI fades out and
					// the skill goes straight to END.
					if (cnt > 0)
					{
						// Only the player who plays this state runs the interactive flow and owns
						// the log; the other side waits for that log.
						bool is_one_player_play = (StateInfo.PlayPlayerID == current_player.Info.ID);

						if (is_one_player_play)
						{
							PlayLogInfo = new PlayLogInfo(StateInfo);
							PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

							Field.Instance.m_FieldUI.FadeIn(0.4f);
							m_BattleToActive.StartFlow(is_one_player_play, true);

							Field.Instance.m_HandScrollList.End();

							m_State = STATE.CHARA_ACTIVE;
						}
						else
						{
							m_State = STATE.CONNECT_WAITING;
						}
					}
					else
					{
						Field.Instance.m_FieldUI.FadeOut(null, 0.0f);
						m_State = STATE.END;
					}
				}
				break;

				case STATE.CHARA_ACTIVE:
					if (m_BattleToActive.UpdateFlow(Info, current_player, target_player))
					{
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							// The index is written only into the owner's log. The waiting side
							// already took it from the received log.
							PlayLogInfo.Param[(int)SKILL_PARAM_0629.SELECT_CHARACTER_INDEX] = m_BattleToActive.m_SelectCharaIndex;
							PlayLog.Instance.AddLog(PlayLogInfo);
						}

						Field.Instance.m_FieldUI.FadeOut(null, 0.0f);

						// Puts back the pressure flags saved on entry, including the ones cleared
						// on rested cards.
						for (int i = 0; i < current_player.CharacterCard.Count; i++)
						{
							current_player.CharacterCard[i].SetState(CardInfo.STATE.PRESSURE, m_IsPressureCard[i]);
							current_player.CharacterCard[i].IsUpdateParam = true;
						}

						bool is_one_player_play = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

						// A chosen card that is under pressure after the restore is not moved.
						// AddCardToBullet still starts with zero cards, so both branches reach
						// TO_BULLET.
						if (m_BattleToActive.m_SelectCard != null && !m_BattleToActive.m_SelectCard.Info.IsState(CardInfo.STATE.PRESSURE))
						{
							m_BattleToActive.m_SelectCard.SetLayer(LayerMask.NameToLayer("Default"));
							m_BattleToActive.m_SelectCard.Info.SetState(CardInfo.STATE.DIM, false);

							// A chosen card that is the current attack card stops being referenced
							// as the attacker before it leaves the row.
							if (m_BattleToActive.m_SelectCard != null && current_player.AttackCard != null && current_player.AttackCard.UID == m_BattleToActive.m_SelectCard.Info.UID)
							{
								current_player.AttackCard = null;
							}

							m_SelectCardToBullet.StartFlow(
								Info,
								is_one_player_play,
								ACTIVE_NUM, new Card[] { m_BattleToActive.m_SelectCard },
								CardInfo.POSITION.CHARACTER
							);
						}
						else
						{
							m_SelectCardToBullet.StartFlow(
								Info,
								is_one_player_play,
								0, null,
								CardInfo.POSITION.CHARACTER
							);
						}

						m_State = STATE.TO_BULLET;
					}
					break;

				case STATE.CONNECT_WAITING:
				{
					// Outside PvP, queues a skill log for this player with count 0 and index -1.
					if (!Setting.Instance.m_IsPvp)
					{
						PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
						log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						log.LogType = PlayLogInfo.TYPE.SKILL;
						log.Param[(int)SKILL_PARAM_0629.SELECT_CHARACTER_NUM] = 0;
						log.Param[(int)SKILL_PARAM_0629.SELECT_CHARACTER_INDEX] = -1;
						PlayLog.Instance.AddLog(log);
					}

					// The clock runs for this skill's owner while waiting and stops as soon as any
					// log arrives.
					if (ChessClock.Instance.IsStop())
					{
						ChessClock.Instance.CountStart(Info.PlayerType);
					}

					PlayLogInfo play_log;

					if ((play_log = PlayLog.Instance.GetLog()) != null)
					{
						ChessClock.Instance.StopTime();

						if (play_log.LogType == PlayLogInfo.TYPE.SKILL)
						{
							PlayLogInfo = play_log;

							// Replays the logged choice by seeding the index and starting
							// BattleToActive non-interactively.
							m_BattleToActive.m_SelectCharaIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0629.SELECT_CHARACTER_INDEX];
							m_BattleToActive.StartFlow(false, false);

							m_State = STATE.CHARA_ACTIVE;
						}
						else
						{
                            // A non-skill log goes to the phase's shared handling, and waiting
                            // continues on later frames.
                            phase.CommonPlayLogSetting(play_log);
						}
					}
				}
				break;

				case STATE.TO_BULLET:
					if (m_SelectCardToBullet.UpdateFlow(phase, StateInfo, Info, current_player, target_player))
					{
						m_State = STATE.END;
					}
					break;

				case STATE.END:
				{
					// Undoes the layer and dim changes for every character card, then reports the
					// skill finished.
					for (int i = 0; i < current_player.CharacterCard.Count; i++)
					{
						current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
						current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
					}

					is_end = true;
				}
				break;
			}

			return is_end;
		}

		public override void Stop()
		{
			// Stop jumps to END so the next Update still runs the cleanup; Reset returns to NONE
			// so IsExecute can arm again.
			m_State = STATE.END;
		}

		public override void Reset()
		{
			m_State = STATE.NONE;
		}
	}
}
