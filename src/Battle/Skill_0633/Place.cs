/*
 * Runs a place skill for a green hero as a per-frame state machine. It opens a DeckToBattle
 * selection over the top three deck cards, allowing zero to two picks with a level border of
 * three. Start chooses the path: the turn's player goes to IN and selects interactively, then the
 * chosen deck and drop indexes are written to PlayLog. The other side waits in CONNECT_WAITING and
 * re-enters IN with the received log to replay them. Stop and Reset return the skill to NONE,
 * while AlreadyDone jumps to END so the next Update finishes.
 */
using UnityEngine;


namespace Battle.Skill_0633
{
	public class Place : DefaultPlace
	{
		public enum SKILL_PARAM_0633
		{
			/// <summary>
			/// Two fixed slots each for deck and drop indexes. A count is written first, and
			/// indexes follow from the matching _1 slot.
			/// </summary>
			SELECT_DECK_NUM = 3,
			SELECT_DECK_INDEX_1 = 4,
			SELECT_DECK_INDEX_2 = 5,

			SELECT_DROP_NUM = 6,
			SELECT_DROP_INDEX_1 = 7,
			SELECT_DROP_INDEX_2 = 8,
		};

		private enum STATE
		{
			NONE,
			PLACE,
			PLACE_EXEC,
			IN,
			CONNECT_WAITING,
			DECK_TO_BATTLE,
			END,
		}

		/// <summary>
		/// Values handed to SelectCardListFlow: three head cards shown, at most two chosen, and a
		/// level border of three.
		/// </summary>
		int HEAD_DRAW_NUM = 3;
		int TARGET_LEVEL_BORDER = 3;
		int SELECT_NUM = 2;

		STATE m_State;

		Player m_CurrentPlayer;

		DeckToBattle m_DeckToBattle = new DeckToBattle();

		public static SkillBase Create()
		{
			return new Place();
		}

		protected override bool IsSkillExecute()
		{
			if (!IsPlaceSkill(StateInfo))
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
			// The effect plays in every state except NONE.
			return (m_State != STATE.NONE);
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if (m_State == STATE.NONE)
			{
				if (!IsPlaceSkill(state_info))
				{
					return false;
				}

				// A non-green hero leaves the skill in PLACE, so later calls return false until
				// Stop or Reset.
				m_State = STATE.PLACE;

				if (current_player.HeroCard.Color == GameDefine.CARD_COLOR_GREEN)
				{
					m_State = STATE.PLACE_EXEC;

					return true;
				}
				else
				{
					return false;
				}
			}
			else if (m_State == STATE.PLACE_EXEC)
			{
				return true;
			}

			return false;
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;

			if (m_State == STATE.PLACE_EXEC)
			{
				// The turn's player selects now; the other side first waits for its log.
				m_State = IsActiveTurnPlayer(StateInfo, current_player) ? STATE.IN : STATE.CONNECT_WAITING;

				return true;
			}

			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = false;

			switch (m_State)
			{
				case STATE.IN:
				{
					m_DeckToBattle.TypeClear();

					bool is_one_player_play = IsActiveTurnPlayer(StateInfo, current_player);

					if (is_one_player_play)
					{
						PlayLogInfo = new PlayLogInfo(StateInfo);
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

						// The three select types are combined on one flow: head draw, a count
						// range and a level limit.
						m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
						m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
						m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL);

						m_DeckToBattle.SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;
						m_DeckToBattle.SelectCardListFlow.MinNum = 0;
						m_DeckToBattle.SelectCardListFlow.MaxNum = SELECT_NUM;
						m_DeckToBattle.SelectCardListFlow.TargetLevelBorder = TARGET_LEVEL_BORDER;
					}
					else
					{
						// Replay path: PlayLogInfo was taken from the received log before
						// CONNECT_WAITING moved back to IN.
						int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0633.SELECT_DECK_NUM];
						m_DeckToBattle.m_SelectNum = select_num;

						for (int i = 0; i < select_num; i++)
						{
							m_DeckToBattle.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0633.SELECT_DECK_INDEX_1 + i]);
						}

						int drop_num = PlayLogInfo.Param[(int)SKILL_PARAM_0633.SELECT_DROP_NUM];
						for (int i = 0; i < drop_num; i++)
						{
							m_DeckToBattle.AddDropIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0633.SELECT_DROP_INDEX_1 + i]);
						}
					}

					m_DeckToBattle.StartFlow(is_one_player_play, current_player, target_player);

					m_State = STATE.DECK_TO_BATTLE;
				}
				break;

				case STATE.CONNECT_WAITING:
				{
					if (!Setting.Instance.m_IsPvp)
					{
						PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
						log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						log.LogType = PlayLogInfo.TYPE.SKILL;
						// Outside PvP, queues a skill log with no deck picks and no drops.
						log.Param[(int)SKILL_PARAM_0633.SELECT_DECK_NUM] = 0;
						log.Param[(int)SKILL_PARAM_0633.SELECT_DROP_NUM] = 0;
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
							// Returns to IN, which now takes the replay branch.
							m_State = STATE.IN;
						}
						else
						{
							phase.CommonPlayLogSetting(play_log);
						}
					}
				}
				break;

				case STATE.DECK_TO_BATTLE:
					if (m_DeckToBattle.UpdateFlow(phase, StateInfo, Info))
					{
						// Only the log owner records the picks and drops made in DeckToBattle.
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							int select_num = m_DeckToBattle.m_SelectNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0633.SELECT_DECK_NUM] = select_num;

							for (int i = 0; i < select_num; i++)
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0633.SELECT_DECK_INDEX_1 + i] = m_DeckToBattle.m_SelectIndex[i];
							}

							int drop_num = m_DeckToBattle.m_DropNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0633.SELECT_DROP_NUM] = drop_num;

							for (int i = 0; i < drop_num; i++)
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0633.SELECT_DROP_INDEX_1 + i] = m_DeckToBattle.m_DropIndex[i];
							}

							PlayLog.Instance.AddLog(PlayLogInfo);
						}

						m_State = STATE.END;
					}
					break;

				case STATE.END:
				{
					is_end = true;
				}
				break;
			}

			return is_end;
		}

		public override void Stop()
		{
			// Stop returns to NONE rather than END, so IsExecute can arm the skill again.
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}

		public override void AlreadyDone()
		{
			// Marks the skill finished without running it; the next Update returns true.
			m_State = STATE.END;
		}
	}
}
