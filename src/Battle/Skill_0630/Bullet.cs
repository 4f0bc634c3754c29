/*
 * Runs a bullet skill as a per-frame state machine. When the current hero is green and the target
 * has at most three characters, the current player may pick up to one of the target's bullet cards
 * through BulletToRest. That card then moves into the target's character row, and its power is
 * subtracted from the matching power total. IsExecute arms the skill, Start enters BULLET_REST_IN,
 * and Update proceeds through selection (interactive or replayed from PlayLog), TO_BATTLE and END.
 * The choice is held in m_SelectNum and m_SelectCard and travels between sides as log params.
 */
using UnityEngine;


namespace Battle.Skill_0630
{
	public class Bullet : DefaultBullet
	{
		public enum SKILL_PARAM_0630
		{
			/// <summary>
			/// The count goes in slot 3, and each selected index is written from slot 4 upward.
			/// </summary>
			SELECT_BULLET_NUM = 3,
			SELECT_BULLET_INDEX = 4,
		};

		/// <summary>
		/// The skill is blocked when the target has more characters than this. With 4 characters
		/// IsSkillExecute returns false; with 3 the skill is allowed.
		/// </summary>
		private const int CHARA_BORDER_NUM = 3;
		private const int REST_NUM = 1;

		private enum STATE
		{
			NONE,
			BULLET_PLACE,
			BULLET_EXEC,
			BULLET_REST_IN,
			BULLET_REST,
			CONNECT_WAITING,
			TO_BATTLE,
			END,
		}

		private STATE m_State;

		// SkillParam
		private Player m_CurrentPlayer;
		private Player m_TargetPlayer;
		/// <summary>
		/// Number of leading m_SelectCard entries that hold a selected card for TO_BATTLE and END.
		/// </summary>
		private int m_SelectNum = 0;
		/// <summary>
		/// Sized REST_NUM. The replay path clamps its received count to this length.
		/// </summary>
		private Card[] m_SelectCard = new Card[REST_NUM];

		BulletToRest m_BulletToRest = new BulletToRest();
		AddCardToBullet m_SelectCardToBullet = new AddCardToBullet();

		public static SkillBase Create()
		{
			return new Bullet();
		}

		protected override bool IsSkillExecute()
		{
			if (!IsBulletSkill(StateInfo))
			{
				return false;
			}

			// Relies on both players, which Start assigns.
			if (m_CurrentPlayer.HeroCard.Color != GameDefine.CARD_COLOR_GREEN)
			{
				return false;
			}

			if (m_TargetPlayer.CharacterCard.Count > CHARA_BORDER_NUM)
			{
				return false;
			}

			return true;
		}

		protected override bool IsPlayEffectState()
		{
			return (m_State == STATE.BULLET_REST_IN);
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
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
			m_TargetPlayer = target_player;

			if (m_State == STATE.BULLET_EXEC)
			{
				m_State = STATE.BULLET_REST_IN;

				return true;
			}

			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = false;

			switch (m_State)
			{
				case STATE.BULLET_REST_IN:
				{
					// An empty bullet pile leaves nothing to pick, so the skill ends at once.
					if (target_player.BulletCard.Count > 0)
					{
						m_BulletToRest.TypeClear();

						// The turn's player selects interactively. A minimum of 0 lets them
						// decline, and the maximum is REST_NUM.
						if (IsActiveTurnPlayer(StateInfo, current_player))
						{
							PlayLogInfo = new PlayLogInfo(StateInfo);
							PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

							m_BulletToRest.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
							m_BulletToRest.SelectCardListFlow.MinNum = 0;
							m_BulletToRest.SelectCardListFlow.MaxNum = REST_NUM;

							m_BulletToRest.StartFlow(true, current_player, target_player);

							m_State = STATE.BULLET_REST;
						}
						else
						{
							m_State = STATE.CONNECT_WAITING;
						}
					}
					else
					{
						m_State = STATE.END;
					}
				}
				break;

				case STATE.BULLET_REST:
					if (m_BulletToRest.UpdateFlow(phase, StateInfo, Info))
					{
						// Only the log owner records indexes and resolves the cards; the waiting
						// side filled m_SelectCard in CONNECT_WAITING.
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							m_SelectNum = m_BulletToRest.m_SelectNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0630.SELECT_BULLET_NUM] = m_SelectNum;

							for (int i = 0; i < m_SelectNum; i++)
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0630.SELECT_BULLET_INDEX + i] = m_BulletToRest.m_SelectIndex[i];
								// The index is resolved against BulletCard now, before TO_BATTLE
								// trims that list.
								m_SelectCard[i] = target_player.BulletCard[m_BulletToRest.m_SelectIndex[i]].Card;
							}

							PlayLog.Instance.AddLog(PlayLogInfo);
						}

						m_State = STATE.TO_BATTLE;
					}
                    break;

				case STATE.CONNECT_WAITING:
				{
					if (!Setting.Instance.m_IsPvp)
					{
						// Outside PvP, queues a skill log for this player with zero selections.
						PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
						log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						log.LogType = PlayLogInfo.TYPE.SKILL;
						log.Param[(int)SKILL_PARAM_0630.SELECT_BULLET_NUM] = 0;
						PlayLog.Instance.AddLog(log);
					}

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

							// The received count is clamped to 0..1; for example 5 becomes 1 and
							// -2 becomes 0. It is then cut at the first out-of-range index, so
							// count 1 with index 7 against 3 bullets becomes 0.
							int select_num = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_0630.SELECT_BULLET_NUM], 0, m_SelectCard.Length);

							for (int i = 0; i < select_num; i++)
							{
								int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0630.SELECT_BULLET_INDEX + i];

								if (select_index < 0 || select_index >= target_player.BulletCard.Count)
								{
									select_num = i;
									break;
								}
							}

							m_SelectNum = select_num;
							// Feeds the checked indexes to BulletToRest and replays the flow
							// non-interactively.
							m_BulletToRest.m_SelectNum = select_num;

							for (int i = 0; i < m_SelectNum; i++)
							{
								m_BulletToRest.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0630.SELECT_BULLET_INDEX + i]);
								m_SelectCard[i] = target_player.BulletCard[m_BulletToRest.m_SelectIndex[i]].Card;
							}

							m_BulletToRest.StartFlow(false, current_player, target_player);

							m_State = STATE.BULLET_REST;
						}
						else
						{
							phase.CommonPlayLogSetting(play_log);
						}
					}
				}
				break;

				case STATE.TO_BATTLE:
				{
					for (int i = 0; i < m_SelectNum; i++)
					{
						// Every skill on a moved card is marked AlreadyDone, and bullet-type
						// skills are Reset first.
						foreach (SkillBase skill_base in m_SelectCard[i].Info.SkillList)
						{
							if (skill_base.GetSkillType() == SKILL_TYPE.BULLET)
							{
								skill_base.Reset();
							}

							skill_base.AlreadyDone();
						}

						m_SelectCard[i].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);

						m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
						m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
						m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
						// Cards are appended after the existing characters. With 2 characters and
						// 1 selected, PosIndex is 2 and PosNum is 3.
						m_SelectCard[i].Info.PosIndex = target_player.CharacterCard.Count + i;
						m_SelectCard[i].Info.PosNum = target_player.CharacterCard.Count + m_SelectNum;

						// Each card flies half a second after the previous one, and its sound
						// effect uses the same delay.
						float delay = i * 0.5f;
						m_SelectCard[i].SetDelay(delay);

						DSM.PlayDelayed("SE", "69_CardFly", delay, false);

						target_player.AppendList(target_player.CharacterCard, m_SelectCard[i].Info, null);
					}

					for (int i = 0; i < target_player.CharacterCard.Count; i++)
					{
						target_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
					}

					// Closes the gaps left in the bullet list, then renumbers the remaining
					// bullets and flags them to move.
					target_player.TrimList(target_player.BulletCard, CardInfo.POSITION.BULLET);

					for (int i = 0; i < target_player.BulletCard.Count; i++)
					{
						target_player.BulletCard[i].PosIndex = i;
						target_player.BulletCard[i].PosNum = target_player.BulletCard.Count;
						target_player.BulletCard[i].SetState(CardInfo.STATE.MOVE, true);
						target_player.BulletCard[i].SetState(CardInfo.STATE.CONTROL, false);
					}

					// The subtracted power goes to the target's AttackTotalPower when the target
					// owns the current turn and the phase is not DEFENSE. Otherwise it goes to the
					// current player's TargetTotalPower.
					if (StateInfo.GetCurrentPlayerID() == target_player.Info.ID)
					{
						if (StateInfo.Phase != StateInfo.PHASE.DEFENSE)
						{
							for (int i = 0; i < m_SelectNum; i++)
							{
								int power = m_SelectCard[i].Info.Power;

								LeanTween.cancel(Info.Card.gameObject);
								// The tween animates the shown value over 0.4 s while the field
								// changes at once. For example, with 7000 and power 2000 it
								// animates 7000 to 5000 and stores 5000.
								LeanTween.value(Info.Card.gameObject, target_player.AttackTotalPower,
									target_player.AttackTotalPower - power, 0.4f)
									.setOnUpdate(Field.Instance.PowerParamUpdate)
									.setOnUpdateParam((int)target_player.HeroCard.PlayerType);

								target_player.AttackTotalPower -= power;
							}
						}
					}
					else
					{
						for (int i = 0; i < m_SelectNum; i++)
						{
							int power = m_SelectCard[i].Info.Power;

							LeanTween.cancel(Info.Card.gameObject);
							LeanTween.value(Info.Card.gameObject, current_player.TargetTotalPower,
								current_player.TargetTotalPower - power, 0.4f)
								.setOnUpdate(Field.Instance.PowerParamUpdate)
								.setOnUpdateParam((int)target_player.HeroCard.PlayerType);

							current_player.TargetTotalPower -= power;
						}
					}

					m_State = STATE.END;
				}
				break;

				case STATE.END:
				{
					// The flag is true while any selected card is still MOVE, so the skill
					// finishes only on a frame where none are moving.
					bool is_all_move_end = false;

					for (int i = 0; i < m_SelectNum; i++)
					{
						if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
						{
							is_all_move_end = true;
						}
					}

					if (!is_all_move_end)
					{
						is_end = true;
					}
				}
				break;
			}

			return is_end;
		}

		public override void Stop()
		{
			// Stop sends the skill to END to await card movement; Reset rearms it from NONE.
			m_State = STATE.END;
		}

		public override void Reset()
		{
			m_State = STATE.NONE;
		}
	}
}
