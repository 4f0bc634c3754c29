/*
 * Implements a when-played skill that lets its owner turn one rested energy card active again.
 * IsExecute accepts the skill once IsPlaceSkill passes and keeps the StateInfo. Start records the
 * player, and Update then advances a state machine on each call. The playing side picks a card
 * through the shared selection list and writes its index to the play log, while the other side
 * waits for that log and replays the same index. Both paths meet in ENERGY_MOVE, which clears REST
 * on the chosen card, and Stop returns the skill to NONE.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_NA_0131
	{
		/// <summary>スキル(プレイ時)： 自分のレスト状態のエネルギーを1枚選ぶ。
		/// 選んだカードをアクティブにする</summary>
		public class Place : DefaultPlace
		{
			// パラメータ位置定義(Common)
			protected enum SKILL_PARAM_0460 {
				/// <summary>
				/// Slot in PlayLogInfo.Param that holds the chosen energy card's PosIndex, or -1
				/// when nothing was chosen; the waiting side reads the same slot to replay the
				/// choice.
				/// </summary>
				SELECT_INDEX = 3,	// 選んだエネルギーのインデックス
			};

			/// <summary>選ぶカードの数</summary>
			private const int SELECT_NUM = 1;
			/// <summary>状態</summary>
			private STATE m_State;
			/// <summary>プレイしているプレイヤー</summary>
			private Player m_CurrentPlayer;
			/// <summary>選んだカードの数</summary>
			private int	m_SelectNum;
			/// <summary>選んだカード</summary>
			private Card m_SelectCard;
            /// <summary>
            /// Saved by IsExecute when it leaves NONE; Update compares its PlayPlayerID with the
            /// current player to decide which side picks the card.
            /// </summary>
            private StateInfo m_StateInfo;

			/// <summary>状態</summary>
			private enum STATE : int
			{
				NONE = 0,
				PLACE,
				PLACE_EXEC,
				CONNECT_WAITING,
				ENERGY_SELECT,		// カードの選択
				ENERGY_SELECT_WAIT,	// カードを選択中
				/// <summary>
				/// No Update case handles this state, so the machine idles here until the Out
				/// callback moves it to ENERGY_MOVE.
				/// </summary>
				ENERGY_SELECT_OUT,	// カードを選択終了
				ENERGY_CONNECT_WAITING,	// カードの通信待
				ENERGY_CONNECT_MOVE,	// カードが移動開始
				ENERGY_MOVE,			// カードが移動中
				EXEC,					// 実行
			};

			/// <summary>
			/// Returns a fresh instance whose state starts at NONE, the enum's zero value.
			/// </summary>
			new public static SkillBase Create()
			{
				return new Place();
			}

			/// <summary>スキルの条件判定</summary>
			/// <returns>TRUE = 実行可能</returns>
			protected override bool IsSkillExecute()
			{
				if(false == IsPlaceSkill(StateInfo))
				{
					return false;
				}
				return true;
			}
			/// <summary>演出実装</summary>
			protected override bool IsPlayEffectState()
			{
				// The play effect is reported only while the skill waits in PLACE_EXEC, before
				// Update hands it to selection or waiting.
				return (m_State == STATE.PLACE_EXEC);
			}
			/// <summary>実行状態に遷移できるかどうか</summary>
			/// <returns>TRUE = 遷移</returns>
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				switch(m_State)
				{
				case STATE.NONE:
					{
						if(false == IsPlaceSkill(state_info))
						{
							return false;
						}
						// PLACE is set and at once replaced by PLACE_EXEC, so the skill never
						// rests in PLACE; the StateInfo is kept for Update.
						m_State = STATE.PLACE;
                        m_StateInfo = state_info;
                        m_State = STATE.PLACE_EXEC;
						return true;
					}
				// While the skill is pending, repeated calls keep answering true; any later state
				// answers false until Stop sets NONE.
				case STATE.PLACE_EXEC:
					{
						return true;
					}
				}
				return false;
			}
			/// <summary>開始時に必要な処理</summary>
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				m_CurrentPlayer = current_player;
				// Start succeeds only after IsExecute has moved the state to PLACE_EXEC;
				// m_CurrentPlayer is set either way.
				if(m_State == STATE.PLACE_EXEC)
					return true;
				return false;
			}
			/// <summary>更新</summary>
			/// <returns>TRUE = 終了</returns>
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool flow_end = false;
                bool is_opp = m_StateInfo.IsPlayPlayer();
				switch(m_State)
				{
				case STATE.PLACE_EXEC:
					// Example: if the StateInfo's PlayPlayerID equals this player's ID, this side
					// chooses the card; otherwise it waits for the chooser's log.
					m_State = (m_StateInfo.PlayPlayerID == current_player.Info.ID) ? STATE.ENERGY_SELECT : STATE.ENERGY_CONNECT_WAITING;
					break;
				case STATE.ENERGY_SELECT:
					PlayLogInfo = new PlayLogInfo(StateInfo);
					PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
					// Clears dimming on every energy card and counts the rested ones, since only
					// rested cards can be targets.
					int energy_num = 0;
					for(int i = 0;i < current_player.EnergyCard.Count; ++i)
					{
						current_player.EnergyCard[i].SetState(CardInfo.STATE.DIM, false);
						current_player.EnergyCard[i].SetState(CardInfo.STATE.LIST_DIM, false);
						if(true == current_player.EnergyCard[i].IsState(CardInfo.STATE.REST))
						{
							energy_num++;
						}
						current_player.EnergyCard[i].IsUpdateParam = true;
					}
					// With no rested energy no list is opened: the log records -1 and the flow
					// goes straight to EXEC.
					if(0 < energy_num)
					{
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true, null);
						// 対象選択
						Field.Instance.m_SelectCardListFlow.TypeClear();
						Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ENERGY_REST);
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
						// Opens the list over this player's energy area, limited to one rested
						// target, and also ends the hand scroll list.
						Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY, null);
						Field.Instance.m_HandScrollList.End();	// 一応終了
						m_State = STATE.ENERGY_SELECT_WAIT;
					}
					else
					{
						// ログ記録
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0460.SELECT_INDEX] = -1;
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						m_State = STATE.EXEC;
					}
					break;
				case STATE.ENERGY_SELECT_WAIT:
					// タイマー
					if (ChessClock.Instance.IsStop()) ChessClock.Instance.CountStart(Info.PlayerType);
					// The selection flow's Update returns true once the choice is confirmed; the
					// clock started for this player is then stopped.
					if(Field.Instance.m_SelectCardListFlow.Update())
					{
						// タイマーストップ
						ChessClock.Instance.StopTime();
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
						// Out runs the callback after closing the list; the state is set to
						// ENERGY_SELECT_OUT first, and the callback later replaces it with
						// ENERGY_MOVE. The log slot starts at -1 and gets the card's PosIndex only
						// when one card was picked, and the selection is read only inside the
						// IsPlayPlayerLog branch.
						Field.Instance.m_SelectCardListFlow.Out(() => 
						{
							// ログ記録
							if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0460.SELECT_INDEX] = -1;
								m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
								if(0 < m_SelectNum)
								{
									m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(0);	// 1枚前提
									PlayLogInfo.Param[(int)SKILL_PARAM_0460.SELECT_INDEX] = m_SelectCard.Info.PosIndex;
								}
							}
							m_State = STATE.ENERGY_MOVE;
						});
						m_State = STATE.ENERGY_SELECT_OUT;
					}
					break;
					case STATE.ENERGY_CONNECT_WAITING:
					{
						// Outside PvP, a skill log for the current player with index -1 is queued
						// here, so the replay below picks no card.
						if(false == Setting.Instance.m_IsPvp)
						{
							PlayLogInfo log_info = new PlayLogInfo(StateInfo.Clone());
							log_info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
							log_info.LogType = PlayLogInfo.TYPE.SKILL;
							log_info.Param[(int)SKILL_PARAM_0460.SELECT_INDEX] = -1;
							PlayLog.Instance.AddLog(log_info);
						}
						// タイマー
						if (ChessClock.Instance.IsStop()) ChessClock.Instance.CountStart(Info.PlayerType);
						// GetLog is polled on each call; a log that is not a skill log goes to the
						// phase's common handler, and the wait goes on.
						PlayLogInfo log = PlayLog.Instance.GetLog();
						if(null != log)
						{
							// タイマーストップ
							ChessClock.Instance.StopTime();
							if(PlayLogInfo.TYPE.SKILL == log.LogType)
							{
								PlayLogInfo = log;
								int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0460.SELECT_INDEX];
								// The logged index is checked against the local energy list.
								// Example: -1, or 4 with four energy cards, leaves the selection
								// empty, while 2 picks EnergyCard[2].
								if(0 <= select_index && select_index < current_player.EnergyCard.Count)
								{
									m_SelectNum = 1;	// 仮決定
									m_SelectCard = current_player.EnergyCard[select_index].Card;
								}
								m_State = STATE.ENERGY_MOVE;
							}
							else
							{
								phase.CommonPlayLogSetting(log);
							}
						}
						break;
					}

				case STATE.ENERGY_MOVE:
					// センタリング解除
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
					// ログ記録
					if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
					{
						// Only the playing side writes its log here; the waiting side got the same
						// log through GetLog.
						PlayLog.Instance.AddLog(PlayLogInfo);
					}
					// Making the card active means clearing REST; the card is also set MOVE and
					// has its skills reset, and the energy count display is refreshed in every
					// case.
					if(0 < m_SelectNum)
					{
						// 選んだカードをアクティブにする
						m_SelectCard.Info.SetState(CardInfo.STATE.REST, false);
						m_SelectCard.Info.SetState(CardInfo.STATE.MOVE, true);
						m_SelectCard.Info.SkillReset();
					}
					Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard, Info.PlayerType);
					m_State = STATE.EXEC;
					break;
				// EXEC returns true to end the flow; AlreadyDone jumps straight here.
				case STATE.EXEC:
					flow_end = true;
					break;
				}
				return flow_end;
			}
			/// <summary>スキル処理終了</summary>
			public override void Stop()
			{
				// Returns to NONE and drops the selection so IsExecute can accept the skill again;
				// Reset does the same.
				m_State = STATE.NONE;
				m_SelectNum = 0;
				m_SelectCard = null;
			}
			/// <summary>リセット</summary>
			public override void Reset()
			{
				Stop();
			}
			/// <summary>既に処理している</summary>
			public override void AlreadyDone()
			{
				m_State = STATE.EXEC;
			}
		}
	}
}
