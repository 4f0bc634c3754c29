/*
 * Runs a Place-phase skill as a state machine. IsExecute moves m_State from NONE through PLACE to
 * PLACE_EXEC once the place check passes and the current player's hero Color equals "3". Start
 * then picks one of two paths by comparing the play player ID: local selection (FADE) or reading
 * the choice from the log (CONNECT_WAITING). Both paths fill m_SelectNum and m_SelectCard, the
 * first from the card-list UI and the second from PlayLogInfo.Param. They then meet in FOCUS_UP,
 * HAND_MOVE and EXEC, which lift the chosen drop-zone card, append it to the hand and wait for
 * movement to stop; Update returns true only from EXEC.
 */
namespace Battle.Skill_0280
{
	/// <summary>
	/// 【PLACE】青の場合、あなたのドロップ置き場の「天津飯」のキャラを１つまで選び、手札に加える。
	/// </summary>
	public class Place : DefaultPlace
	{
		#region 変数
		/// <summary>
		/// Cap on how many drop-zone cards can be chosen; it also sizes m_SelectCard, which is why
		/// a logged count above it is clamped.
		/// </summary>
		private const int SELECT_NUM = 1;
		/// <summary>
		/// Current step of the skill; Stop and Reset return it to NONE, the only state from which
		/// IsExecute can begin a fresh run.
		/// </summary>
		private STATE m_State = STATE.NONE;
		/// <summary>
		/// Assigned in Start and read by IsSkillExecute for the hero color check.
		/// </summary>
		private Player m_CurrentPlayer = default(Player);
		/// <summary>
		/// Captured by IsExecute; Start compares its PlayPlayerID to decide who selects, and the
		/// log entries are built from it.
		/// </summary>
		private StateInfo m_StateInfo = default(StateInfo);
		private int m_SelectNum = 0;
		/// <summary>
		/// Each ID is passed once to AddTargetCharaID in FADE, so only matching characters are
		/// offered in the drop list.
		/// </summary>
		private readonly string[] TARGET_CHARA_ID = { "天津飯" };
		private Card[] m_SelectCard = new Card[SELECT_NUM];
		#endregion

		#region 外部公開用
			#region 定数
			/// <summary>
			/// Slot layout of PlayLogInfo.Param shared with the log reader in CONNECT_WAITING;
			/// per-card indexes start at SELECT_CHARACTER_INDEX, so with SELECT_NUM 1 only slot 4
			/// holds an index.
			/// </summary>
			public enum SKILL_PARAM_0280
			{
				SELECT_NUM = 3,	// 選択枚数
				SELECT_CHARACTER_INDEX = 4,  // 選んだキャラのIndex (選択枚数分)
			}
			#endregion
			#region static関数

				/// <summary>
				/// スキルの作成
				/// </summary>
				/// <returns></returns>
				public static SkillBase Create()
				{
					return new Place();
				}

			#endregion
			#region スキル使用チェック

				/// <summary>
				/// スキル使用チェックを開始
				/// </summary>
				/// <returns></returns>
				protected override bool IsSkillExecute()
				{
					// Passes only for a place-phase state and when the hero card's Color is "3";
					// it reads m_CurrentPlayer, which Start assigns.
					if (!IsPlaceSkill(StateInfo)) return false;
					if (m_CurrentPlayer.HeroCard.Color != "3") return false;
					return true;
				}

				/// <summary>
				/// スキル使用エフェクト状態か
				/// </summary>
				/// <returns></returns>
				protected override bool IsPlayEffectState() { return true; }
				#endregion
			#region スキル開始チェック

				/// <summary>
				/// スキルが実行できるか
				/// </summary>
				/// <returns></returns>
				public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
				{
					// Stored on every call so Start and Update see the state from the latest
					// check.
					m_StateInfo = state_info;
					if (m_State == STATE.NONE)
					{
						if (!IsPlaceSkill(state_info)) return false;
						m_State = STATE.PLACE;

						// If this color test fails, m_State stays PLACE, so later calls fall
						// through to false until Stop or Reset sets it back to NONE.
						if (current_player.HeroCard.Color != "3") return false;
						m_State = STATE.PLACE_EXEC;
					
						return true;
					}
					else if (m_State == STATE.PLACE_EXEC)
					{
						// Once prepared, repeated checks keep returning true without re-testing.
						return true;
					}
					return false;
				}
				#endregion
			#region スキル開始処理

				/// <summary>
				/// スキルの実行開始
				/// </summary>
				/// <returns></returns>
				public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
				{
					m_CurrentPlayer = current_player;
					// Only a prepared skill starts. The player whose ID matches PlayPlayerID goes
					// to interactive selection (FADE); the other side goes to CONNECT_WAITING to
					// replay the choice from the log.
					if (m_State == STATE.PLACE_EXEC)
					{
						PlayLogInfo = log;
						m_State = m_StateInfo.PlayPlayerID == current_player.Info.ID ? STATE.FADE : STATE.CONNECT_WAITING;
						return true;
					}
					return false;
				}
				#endregion
			#region 状態更新

				/// <summary>
				///  状態の更新
				/// </summary>
				/// <returns></returns>
				public override bool Update(PhaseBase phase, Player current_player, Player target_player)
				{
					bool is_end = false;
					switch (m_State)
					{
						case STATE.FADE:
							{
								Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
								Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
								// A fresh log entry is built here, replacing the one Start
								// received, so the selection made below is what gets recorded.
								PlayLogInfo = new PlayLogInfo(m_StateInfo);
								PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
								Field.Instance.m_SelectCardListFlow.TypeClear();
								// Selection rules: between MinNum 0 and MaxNum SELECT_NUM cards,
								// limited to the target character IDs in the DROP zone, so
								// choosing nothing is allowed.
								Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
								Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
								Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);
								Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
								Field.Instance.m_SelectCardListFlow.MinNum = 0;
								for (int chara_index = 0; chara_index < TARGET_CHARA_ID.Length; chara_index++)
								{
									Field.Instance.m_SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID[chara_index], 1);
								}
								Field.Instance.m_HandScrollList.End();
								Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
								Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DROP, null);
								m_State = STATE.SELECT;
							}
							break;

						case STATE.SELECT:
							{
								// The chess clock runs for this player while they choose and is
								// stopped once the choice is confirmed.
								if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
								{
									SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
								}

								// 選択
								if (Field.Instance.m_SelectCardListFlow.Update())
								{
									SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
									Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
									// The callback runs after the list closes; until then m_State
									// is SELECT_OUT, which has no case, so Update idles. Params
									// are first reset to count 0 and index -1, so an empty choice
									// still leaves a well-formed entry. Each chosen card's
									// PosIndex in the drop list goes into slot
									// SELECT_CHARACTER_INDEX + i.
									Field.Instance.m_SelectCardListFlow.Out(delegate()
									{
										PlayLogInfo.Param[(int)SKILL_PARAM_0280.SELECT_NUM] = 0;
										PlayLogInfo.Param[(int)SKILL_PARAM_0280.SELECT_CHARACTER_INDEX] = -1;
										m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
										PlayLogInfo.Param[(int)SKILL_PARAM_0280.SELECT_NUM] = m_SelectNum;

										for (int select_index = 0; select_index < m_SelectNum; select_index++)
										{
											m_SelectCard[select_index] = Field.Instance.m_SelectCardListFlow.GetSelectCard(select_index);
											PlayLogInfo.Param[(int)SKILL_PARAM_0280.SELECT_CHARACTER_INDEX + select_index] = m_SelectCard[select_index].Info.PosIndex;
										}
										if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
										{
											PlayLog.Instance.AddLog(PlayLogInfo);
										}
										m_State = STATE.FOCUS_UP;
									});
									m_State = STATE.SELECT_OUT;
								}
							}
							break;

						case STATE.CONNECT_WAITING:
							{
								// ネット対戦でない場合、相手側のログがない為、とりあえず何もなしのログを作成
								if (!Setting.Instance.m_IsPvp)
								{
									PlayLogInfo info = new PlayLogInfo(m_StateInfo.Clone());
									info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
									info.LogType = PlayLogInfo.TYPE.SKILL;
									info.Param[(int)SKILL_PARAM_0280.SELECT_NUM] = 0;
									info.Param[(int)SKILL_PARAM_0280.SELECT_CHARACTER_INDEX] = -1;
									PlayLog.Instance.AddLog(info);
								}
								if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
								{
									SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
								}

								// ログ受け取り
								PlayLogInfo get_log = PlayLog.Instance.GetLog();
								if (get_log != null)
								{
									SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
									// Only a SKILL entry feeds this skill; any other log type goes
									// to the phase's common handler and the wait continues.
									if (get_log.LogType == PlayLogInfo.TYPE.SKILL)
									{
										this.PlayLogInfo = get_log;
										m_SelectNum = this.PlayLogInfo.Param[(int)SKILL_PARAM_0280.SELECT_NUM];
										// Values from the log are range-checked. A count outside
										// 0..SELECT_NUM becomes 0, and a bad drop index cuts
										// m_SelectNum to the number of cards read so far. For
										// example, count 1 with index -1 ends with m_SelectNum 0
										// and goes straight to EXEC.
										if (m_SelectNum < 0 || m_SelectNum > SELECT_NUM)
										{
											m_SelectNum = 0;
										}
										if (m_SelectNum > 0)
										{
											for (int select_index = 0; select_index < m_SelectNum; select_index++)
											{
												int char_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0280.SELECT_CHARACTER_INDEX + select_index];
												if (char_index < 0 || char_index >= current_player.DropCard.Count)
												{
													m_SelectNum = select_index;
													break;
												}
												m_SelectCard[select_index] = current_player.DropCard[char_index].Card;
											}
											m_State = m_SelectNum > 0 ? STATE.FOCUS_UP : STATE.EXEC;
										}
										else
										{
											m_State = STATE.EXEC;
										}
									}
									else
									{
										phase.CommonPlayLogSetting(get_log);
									}
								}
							}
							break;

						case STATE.FOCUS_UP:
							// 移動
							if (m_SelectNum > 0)
							{
								for (int cnt = 0; cnt < m_SelectNum; cnt++)
								{
									// Each chosen card is reset, re-tagged as HAND and put under
									// CONTROL, then tweened. FOCUS_WAIT has no case, so the move
									// tween's completion callback is what advances the machine to
									// HAND_MOVE.
									m_SelectCard[cnt].Info.SkillReset();
									m_SelectCard[cnt].Info.Position = CardInfo.POSITION.HAND;
									m_SelectCard[cnt].Info.SetState(CardInfo.STATE.CONTROL, true);
									m_SelectCard[cnt].SetMoveTween(new UnityEngine.Vector3(0, 0, -300), 0.5f, 0, true, delegate()
									{
										m_State = STATE.HAND_MOVE;
									});
									m_SelectCard[cnt].SetRotateTween(new UnityEngine.Vector3(0, 0, 0), 0.5f);
									m_SelectCard[cnt].SetScaleTween(new UnityEngine.Vector3(1, 1, 1), 0.5f);
								}
								m_State = STATE.FOCUS_WAIT;
							}
							else
							{
								// Nothing chosen: skip straight to the finish wait.
								m_State = STATE.EXEC;
							}
							break;

						case STATE.HAND_MOVE:
							// 表示位置移動
							Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
							// The whole hand gets fresh PosIndex and PosNum plus the MOVE flag so
							// it re-lays out, and EXEC waits on that flag; a hand of 4 plus 1
							// chosen gives PosIndex 0..4 with PosNum 5.
							for (int cnt = 0; cnt < m_SelectNum; cnt++)
							{
								current_player.AppendList(current_player.HandCard, m_SelectCard[cnt].Info);
							}
							for (int cardIndex = 0; cardIndex < current_player.HandCard.Count; cardIndex++)
							{
								current_player.HandCard[cardIndex].PosIndex = cardIndex;
								current_player.HandCard[cardIndex].PosNum = current_player.HandCard.Count;
								current_player.HandCard[cardIndex].SetState(CardInfo.STATE.CONTROL, false);
								current_player.HandCard[cardIndex].SetState(CardInfo.STATE.MOVE, true);
							}
							// The chosen card's Position was switched to HAND in FOCUS_UP, which
							// is what trimming the drop list by DROP is given to filter on; the
							// drop counter is then refreshed from the new count.
							current_player.TrimList(current_player.DropCard, CardInfo.POSITION.DROP);
							Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);
							m_State = STATE.EXEC;
							break;

						case STATE.EXEC:
							{
								// 5. 移動完了待ち
								bool is_end_delay = false;
								// Completion waits on every hand card, not only the moved one,
								// because HAND_MOVE flagged the whole hand as moving.
								for (int i = 0; i < current_player.HandCard.Count; i++)
								{
									if (current_player.HandCard[i].IsState(CardInfo.STATE.MOVE))
									{
										is_end_delay = true;
									}
								}

								// 6. スキルの完了
								if (!is_end_delay)
								{
									is_end = true;
								}
							}
							break;
					}
					return is_end;
				}
				#endregion
			#region 状態を止める

				/// <summary>
				///  状態を止める
				/// </summary>
				public override void Stop() { m_State = STATE.NONE; }
				#endregion
			#region 強制リセット

				/// <summary>
				///  強制リセット時用メソッド
				/// </summary>
				public override void Reset() { Stop(); }
				#endregion
			#region 完了済み状態へ設定

				/// <summary>
				///  完了済み状態へ設定
				/// </summary>
				public override void AlreadyDone() { m_State = STATE.EXEC; }
				#endregion
		#endregion
		#region ローカル
			#region 状態
			/// <summary>
			/// SELECT_OUT and FOCUS_WAIT have no case in Update; they hold the machine still until
			/// a callback sets the next state.
			/// </summary>
			private enum STATE
			{
				NONE = 0,
				PLACE,		// Placeフェイズ開始
				PLACE_EXEC,	// Placeフェイズ実行可能
				FADE,		//キャラの選定を行っているとき
				SELECT,		// 目標選択
				SELECT_OUT,	// 目標選択終了
				CONNECT_WAITING,	// ネット対戦待機
				FOCUS_UP,
				FOCUS_WAIT,
				HAND_MOVE,		// 手札へ移動
				EXEC,		// 実行
			}
			#endregion
		#endregion
	}
}
