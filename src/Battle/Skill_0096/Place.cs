/*
 * Runs a placement-phase skill as a state machine that advances one step per Update call:
 * IsExecute arms it as PLACE_EXEC, then Start sends the playing player to FADE and any other
 * player to CONNECT_WAITING. The playing side confirms, taps one hand card to drop into the trash,
 * then may take up to one deck card passing the TARGET_SYS_ID filter into hand, after which the
 * deck is shuffled. Each answer is written to PlayLogInfo.Param, and the waiting side replays it
 * from the received log in CONNECT_WAITING and CONNECT_MOVE. Some states wait for a UI callback to
 * set the next state.
 */
using Battle;
using System.Collections.Generic;
using UnityEngine;

// スキル	手札1枚をトラッシュ落として、デッキからトラッシュ落ちを１枚、自分の手札にする
namespace Battle.Skill_0096
{
    //////////////////////////////////////////////////////////////////////////
    //
    //
    //
    //////////////////////////////////////////////////////////////////////////
    public class Place : DefaultPlace
	{
		/// <summary>
		/// Stored in Param[SELECT_CONFIRM]: YES once the blue confirm button leads to selection, NO
		/// on cancel or from the waiting side's own log.
		/// </summary>
		private enum SELECT_TYPE
		{
			NO = 0,
			YES,
		}
		/// <summary>
		/// PlayLogInfo.Param indices shared by writer and replayer: 3 holds the confirm answer, 4
		/// the dropped card's hand index, 5 the taken card's deck index or -1 when none was taken.
		/// </summary>
		public enum SKILL_PARAM_0096
		{
			SELECT_CONFIRM = 3,
			HAND_INDEX,
			DECK_INDEX
		}

		// 状態
		private enum STATE
		{
			/// <summary>
			/// CONFIRM_WAIT, DECK_SELECT_OUT and CANCEL_WAIT have no case in Update; it returns
			/// false in them until a button, list or fade callback assigns the next state.
			/// </summary>
			NONE = 0,
			PLACE,
			PLACE_EXEC,
			FADE, 
			CONFIRM,
			CONFIRM_WAIT,
			SELECT_IN,
			SELECT, 
			DETAIL,
			DECIDE,
			DECK_IN,
			DECK_SELECT,
			DECK_SELECT_OUT,
			DECK_SELECT_FOCUS,
			END,
			CONNECT_WAITING,
			CONNECT_MOVE,
			CANCEL,
			CANCEL_WAIT,
			EXEC
		}
		/// <summary>
		/// Passed to the select list's TARGET_ID filter so only matching deck cards can be picked.
		/// </summary>
		private const string TARGET_SYS_ID  = "97";
		/// <summary>
		/// Maximum number of deck cards to take; the list minimum is 0, so taking none is allowed.
		/// </summary>
		private const int SELECT_NUM        = 1;


		private STATE m_State;
        private Card m_SelectCard;
        /// <summary>
        /// Assigned only by Start and read by IsSkillExecute.
        /// </summary>
        private Player m_CurrentPlayer;
		/// <summary>
		/// State info kept from IsExecute; Start compares its PlayPlayerID with the current player,
		/// and FADE and CONNECT_WAITING build logs from it.
		/// </summary>
		private StateInfo m_StateInfo;
		/// <summary>
		/// Time.time when the taken card began its tween to the front pose; DECK_SELECT_FOCUS waits
		/// until more than 1.0 second has passed since then.
		/// </summary>
		private float m_WaitTime;

        //////////////////////////////////////////////////////////////////////////
        //
        //
        //////////////////////////////////////////////////////////////////////////
        // コンストラクタ
        public Place()
		{
		}
		//////////////////////////////////////////////////////////////////////////
		//
		//
		//	
		//////////////////////////////////////////////////////////////////////////

		// 生成
		public static SkillBase Create()
		{
			return new Place();
		}
		// スキル実行条件
		protected override bool IsSkillExecute()
		{
			// 配置フェイズか
			if (!IsPlaceSkill(this.StateInfo))
			{
				return false;
			}
			// 手札が存在する
			if (m_CurrentPlayer.HandCard.Count <= 0)
			{
				return false;
			}
			// Qualifies only when IsPlaceSkill passes for this.StateInfo and m_CurrentPlayer, set
			// by Start, holds at least one hand card.
			return true;
		}
		// エフェクト再生中
		protected override bool IsPlayEffectState()
		{
			return true;
		}
		// 判定
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
            // From NONE it arms when IsPlaceSkill passes and keeps state_info; PLACE_EXEC keeps
            // answering true until Start moves on, after which every other state answers false.
            if (m_State == STATE.NONE)
			{
				// 配置フェイズか
				if(!IsPlaceSkill(state_info))
				{
					return false;
				}
				m_State = STATE.PLACE_EXEC;
				m_StateInfo = state_info;
				return true;
			}
			else if (m_State == STATE.PLACE_EXEC)
			{
				return true;
			}
			return false;
		}
        // 開始
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Stored even when Start then fails, so IsSkillExecute sees the latest player.
            m_CurrentPlayer = current_player;

            if (m_State == STATE.PLACE_EXEC)
			{
				// The player whose ID equals the stored PlayPlayerID makes the choices; any other
				// player waits for them in CONNECT_WAITING. Start only succeeds from PLACE_EXEC.
				m_State = m_StateInfo.PlayPlayerID == current_player.Info.ID ? STATE.FADE : STATE.CONNECT_WAITING;

                return true;
            }
            return false;
        }
        // 更新
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
				case STATE.FADE:
					{
						// set ui
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
						// Fades the field, starts a fresh SKILL log from m_StateInfo and lifts
						// every hand card to BattleTop so the hand stays visible over the fade.
						Field.Instance.m_FieldUI.FadeIn(0.4f);

						// pass data
						PlayLogInfo = new PlayLogInfo(m_StateInfo);
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

						for (int i = 0; i < current_player.HandCard.Count; i++)
						{
							current_player.HandCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
						}
						m_State = STATE.CONFIRM;
					}
					break;

				case STATE.CONFIRM:
                    {
						// 確認
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_Confirm"));
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
						Field.Instance.m_FieldUI.SetConfirmButtonActive(true);
						if (ChessClock.Instance.IsStop())
						{
							ChessClock.Instance.CountStart(Info.PlayerType);
						}

						// The buttons only set the next state; Update sits in CONFIRM_WAIT until
						// one is pressed. Blue leads to hand selection, red to CANCEL, and both
						// stop the clock.
						Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() =>
						{
							ChessClock.Instance.StopTime();							
							m_State = STATE.SELECT_IN;
						});
						Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() =>
						{
							ChessClock.Instance.StopTime();
							m_State = STATE.CANCEL;
                        });
                        m_State = STATE.CONFIRM_WAIT;
                    }
					break;

				case STATE.SELECT_IN:
					{
						// Records YES before anything is picked, so every log added later on this
						// path carries the confirmation.
						PlayLogInfo.Param[(int)SKILL_PARAM_0096.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;

						Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);

						m_State = STATE.SELECT;
					}
					break;

				case STATE.SELECT:
					{
						if (ChessClock.Instance.IsStop())
						{
							ChessClock.Instance.CountStart(Info.PlayerType);
						}
						TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo(0);
						switch (touch_info.state)
						{
							case TouchScreen.TouchState.Ended:
								{
									// A tap on a hand card toggles its selection: the same card
									// clears it, another card moves the frame to it; taps on cards
									// not in HandCard are ignored.
									Card card = GetTouchCard(touch_info.pos);
									if (card != null)
									{
										for (int i = 0; i < current_player.HandCard.Count; i++)
										{
											if (card.Info.UID == current_player.HandCard[i].UID)
											{
												if (m_SelectCard == null || m_SelectCard.Info.UID != card.Info.UID)
												{
													if (m_SelectCard != null)
													{
														SetSelectFrame(false, m_SelectCard);
													}

													m_SelectCard = card;
													SetSelectFrame(true, m_SelectCard);
												}
												else
												{
													SetSelectFrame(false, m_SelectCard);
													m_SelectCard = null;
												}
												break;
											}
										}
									}

									if (m_SelectCard != null)
									{
										Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
									}
									else
									{
										Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
									}
								}
								break;
						}
						// 次へボタン
						if (Field.Instance.m_IsNextClick && null != m_SelectCard && m_State == STATE.SELECT)
						{
							// Deciding needs a click and a selection while still in SELECT; the
							// clock stops before DECIDE.
							ChessClock.Instance.StopTime();
							m_State = STATE.DECIDE;
						}
					}
					break;

				case STATE.DECIDE:
					{
						// ログ登録
						PlayLogInfo.Param[(int)SKILL_PARAM_0096.HAND_INDEX] = m_SelectCard.Info.PosIndex;

						// 選択カードをトラッシュ落とす
						m_SelectCard.Info.Position = CardInfo.POSITION.DROP;
						// The hand index is logged before this line because PosIndex is
						// overwritten with the trash slot. Example: dropping hand card 2 while the
						// trash holds 5 cards logs HAND_INDEX 2 and gives the card PosIndex 5.
						m_SelectCard.Info.PosIndex = current_player.DropCard.Count;
						m_SelectCard.Info.SetState(CardInfo.STATE.CONTROL, false);
						m_SelectCard.Info.SetState(CardInfo.STATE.MOVE, true);
						SetSelectFrame(false, m_SelectCard);
						// Adds two action log entries, DROPING on the skill card and DROP on the
						// dropped card, both tagged with the skill card's info.
						Card.Info.AddActionLog(Card.Info, CardInfo.ACT_TYPE.DROPING);
						m_SelectCard.Info.AddActionLog(Card.Info, CardInfo.ACT_TYPE.DROP);

						// 手札を再整列
						int num = 0;
						// The dropped card is still in HandCard until DECK_IN trims it, so only
						// cards still at HAND are renumbered and PosNum is Count - 1. Example: 5
						// entries with one dropped gives PosIndex 0 to 3 and PosNum 4.
						for (int i = 0; i < current_player.HandCard.Count; i++)
						{
							if (current_player.HandCard[i].Position == CardInfo.POSITION.HAND)
							{
								current_player.HandCard[i].PosIndex = num++;
								current_player.HandCard[i].PosNum = current_player.HandCard.Count - 1;
								current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
								current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
							}
						}
						m_State = STATE.DECK_IN;
					}
					break;

				case STATE.DECK_IN:
					{
						// Waits for the drop animation to end, then restores layers and rebuilds
						// the trash and hand lists with AppendList and TrimList, keyed on the
						// positions set in DECIDE.
						if (m_SelectCard.Info.IsState(CardInfo.STATE.MOVE))
						{
							break;
						}

						for (int i = 0; i < current_player.HandCard.Count; i++)
						{
							current_player.HandCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
						}
						// 確認
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));

						// 手札からトラッシュに送る
						int count = current_player.AppendList(current_player.DropCard, current_player.HandCard, CardInfo.POSITION.DROP);
						current_player.TrimList(current_player.HandCard, CardInfo.POSITION.HAND);

						// リスト
						Field.Instance.m_SelectCardListFlow.TypeClear();
						// The deck list accepts 0 to SELECT_NUM cards, filtered by TARGET_SYS_ID,
						// from this player's deck.
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
						Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.MinNum = 0;
						Field.Instance.m_SelectCardListFlow.AddTargetID(TARGET_SYS_ID);
						Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK);
						Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);
						Field.Instance.m_FieldUI.FadeOut(null,0);
						m_State = STATE.DECK_SELECT;
					}
					break;

				case STATE.DECK_SELECT:
					{
						if (ChessClock.Instance.IsStop())
						{
							ChessClock.Instance.CountStart(Info.PlayerType);
						}
						// The list's Update returning true ends the choice; Out receives a
						// callback that sets DECK_SELECT_FOCUS or END, and until it runs Update
						// idles in DECK_SELECT_OUT.
						if (Field.Instance.m_SelectCardListFlow.Update())
						{
							ChessClock.Instance.StopTime();

							// 確認文をけす
							Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

							Field.Instance.m_SelectCardListFlow.Out(() =>
							{
								// 選択されたか
								Card card = Field.Instance.m_SelectCardListFlow.GetSelectCard(0);
								// A picked card is marked controlled, set to HAND and tweened to a
								// front pose (z -300, no rotation, unit scale) over 0.5 s. Its
								// deck PosIndex, read before the deck is renumbered below, goes
								// into DECK_INDEX for the replaying side.
								if (null != card)
								{
									m_SelectCard = card;

									// 選択カードを手札に加える
									m_SelectCard.Info.SetState(CardInfo.STATE.CONTROL, true);
									m_SelectCard.Info.Position = CardInfo.POSITION.HAND;
									m_SelectCard.SetMoveTween(new Vector3(0f, 0f, -300f), 0.5f);
									m_SelectCard.SetRotateTween(new Vector3(0f, 0f, 0f), 0.5f);
									m_SelectCard.SetScaleTween(new Vector3(1f, 1f, 1f), 0.5f);
									m_WaitTime = Time.time;

									// ログ登録
									PlayLogInfo.Param[(int)SKILL_PARAM_0096.DECK_INDEX] = m_SelectCard.Info.PosIndex;
									PlayLog.Instance.AddLog(PlayLogInfo);
									phase.CheckDeckOut(current_player, target_player);
									m_State = STATE.DECK_SELECT_FOCUS;
								}
								else
								{
									// ログ登録
									PlayLogInfo.Param[(int)SKILL_PARAM_0096.DECK_INDEX] = -1;
									PlayLog.Instance.AddLog(PlayLogInfo);

									// 返却順を再整列
									for (int i = 0; i < current_player.HandCard.Count; i++)
									{
										// With nothing taken, -1 is logged and the hand, already
										// trimmed in DECK_IN, is renumbered 0 to Count - 1 with
										// PosNum equal to Count.
										current_player.HandCard[i].PosIndex = i;
										current_player.HandCard[i].PosNum = current_player.HandCard.Count;
										current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
										current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
									}
									m_State = STATE.END;
								}
								// デッキを再整列
								List<CardInfo> temp = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
								// Renumbers the cards GetCard(DECK) returns so PosIndex and PosNum
								// match the remaining deck, then passes GetRestNum(true) to
								// DeckParamUpdate.
								for (int i = 0; i < temp.Count; i++)
								{
									temp[i].PosIndex = i;
									temp[i].PosNum = temp.Count;
									temp[i].SetState(CardInfo.STATE.MOVE, true);
									temp[i].SetState(CardInfo.STATE.CONTROL, false);
								}
								Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);
							});
							m_State = STATE.DECK_SELECT_OUT;
						}
					}
					break;
				
				case STATE.CONNECT_WAITING:
					{
						// ログ登録
						if (!Setting.Instance.m_IsPvp)
						{
							// Outside PvP, a SKILL log answering NO is built under this player's
							// ID from a clone of m_StateInfo and added.
							PlayLogInfo pli = new PlayLogInfo(m_StateInfo.Clone());
							pli.LogStateInfo.PlayPlayerID = current_player.Info.ID;
							pli.LogType = PlayLogInfo.TYPE.SKILL;
							pli.Param[(int)SKILL_PARAM_0096.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
							PlayLog.Instance.AddLog(pli);
						}


						if (ChessClock.Instance.IsStop())
						{
							ChessClock.Instance.CountStart(Info.PlayerType);
						}

						// 受け取りログ(プレイヤー分は除く)
						PlayLogInfo pli2 = PlayLog.Instance.GetLog();

						// Polls for a received log; a SKILL log is adopted as PlayLogInfo, and any
						// other log goes to phase.CommonPlayLogSetting while waiting continues.
						if (pli2 != null)
						{
							ChessClock.Instance.StopTime();

							if (pli2.LogType == PlayLogInfo.TYPE.SKILL)
							{
								PlayLogInfo = pli2;
								// YES with a valid HAND_INDEX marks that hand card for the trash
								// as DECIDE does and moves to CONNECT_MOVE; an out-of-range index
								// logs an error and ends in EXEC, and NO goes to EXEC directly.
								if (PlayLogInfo.Param[(int)SKILL_PARAM_0096.SELECT_CONFIRM] == (int)SELECT_TYPE.YES)
								{
									int index = PlayLogInfo.Param[(int)SKILL_PARAM_0096.HAND_INDEX];
									if (index < 0 || index >= current_player.HandCard.Count)
									{
										Debug.LogError("Invalid Skill0096 HandIndex");
										m_State = STATE.EXEC;
										// This break leaves the switch on m_State, ending this
										// Update call in EXEC.
										break;
									}
									
									// 選択カードをトラッシュ落とす
									current_player.HandCard[index].Position = CardInfo.POSITION.DROP;
									current_player.HandCard[index].PosIndex = current_player.DropCard.Count;
									current_player.HandCard[index].SetState(CardInfo.STATE.CONTROL, false);
									current_player.HandCard[index].SetState(CardInfo.STATE.MOVE, true);
									Card.Info.AddActionLog(Card.Info, CardInfo.ACT_TYPE.DROPING);
									current_player.HandCard[index].AddActionLog(Card.Info, CardInfo.ACT_TYPE.DROP);
                                    m_State = STATE.CONNECT_MOVE;
								}
								else
								{
									m_State = STATE.EXEC;
								}
							}
							else
							{
								phase.CommonPlayLogSetting(pli2);
							}
						}
					}
					break;

				case STATE.CONNECT_MOVE:
					{
						// Waits while the dropped card is still moving; the index still points at
						// it because HandCard is not trimmed until after this check.
						int index = PlayLogInfo.Param[(int)SKILL_PARAM_0096.HAND_INDEX];
						if (index >= 0 && index < current_player.HandCard.Count && current_player.HandCard[index].IsState(CardInfo.STATE.MOVE))
						{
							break;
						}
                        // 手札からトラッシュに送る
                        int count = current_player.AppendList(current_player.DropCard, current_player.HandCard, CardInfo.POSITION.DROP);
                        current_player.TrimList(current_player.HandCard, CardInfo.POSITION.HAND);
                        Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);
                        // デッキからカードを持ってくる
                        int deck_no = PlayLogInfo.Param[(int)SKILL_PARAM_0096.DECK_INDEX];
                        List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                        // A DECK_INDEX inside the current deck list takes that card into hand with
                        // the same tween and focus wait as the local pick. -1 or any out-of-range
                        // value renumbers the hand and goes to END. Example: DECK_INDEX 4 with 30
                        // deck cards takes deck[4].
                        if (deck_no >= 0 && deck_no < deck.Count)
                        {
                            m_SelectCard = deck[deck_no].Card;
                            // 選択カードを手札に加える
                            m_SelectCard.Info.SetState(CardInfo.STATE.CONTROL, true);
                            m_SelectCard.Info.Position = CardInfo.POSITION.HAND;
                            m_SelectCard.SetMoveTween(new Vector3(0f, 0f, -300f), 0.5f);
                            m_SelectCard.SetRotateTween(new Vector3(0f, 0f, 0f), 0.5f);
                            m_SelectCard.SetScaleTween(new Vector3(1f, 1f, 1f), 0.5f);
                            m_WaitTime = Time.time;
                            phase.CheckDeckOut(current_player, target_player);
                            m_State = STATE.DECK_SELECT_FOCUS;
                        }
                        else
                        {
                            // 返却順を再整列
                            for (int i = 0; i < current_player.HandCard.Count; i++)
                            {
                                current_player.HandCard[i].PosIndex = i;
                                current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                                current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                                current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                            }
                            m_State = STATE.END;
                        }
                        // デッキを再整列
                        List<CardInfo> deck2 = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
						for (int i = 0; i < deck2.Count; i++)
						{
							deck2[i].PosIndex = i;
							deck2[i].PosNum = deck2.Count;
							deck2[i].SetState(CardInfo.STATE.MOVE, true);
							deck2[i].SetState(CardInfo.STATE.CONTROL, false);
						}
						Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);
					}
					break;

				case STATE.DECK_SELECT_FOCUS:
					{

						// Holds the taken card in its front pose for more than 1.0 second, then
						// commits it to HandCard and sets MOVE on every hand card.
						if (Time.time - m_WaitTime > 1.0f)
						{
							// 選択カードを手札に加える
							m_SelectCard.Info.Position = CardInfo.POSITION.HAND;
							m_SelectCard.Info.SetState(CardInfo.STATE.CONTROL, false);
							m_SelectCard.Info.SetState(CardInfo.STATE.MOVE, true);
							current_player.AppendList(current_player.HandCard, m_SelectCard.Info);

							// 選択カードを再整列
							for (int i = 0; i < current_player.HandCard.Count; i++)
							{
								current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
								current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
							}
							m_State = STATE.END;
						}
					}
					break;

				case STATE.END:
					{
						// Waits for both the taken card and the deck to stop moving, then clears
						// the selection and shuffles the deck; m_SelectCard is null here when
						// nothing was taken.
						if (null != m_SelectCard && m_SelectCard.Info.IsState(CardInfo.STATE.MOVE))
						{
							break;
						}
						if (IsDeckMove(current_player))
						{
							break;
						}
						m_SelectCard = null;
						current_player.Deck.Shuffle();
						m_State = STATE.EXEC;
					}
					break;
				
				case STATE.CANCEL:
					{
						// クリック不可に
						Field.Instance.m_FieldUI.SetConfirmButtonActive(false);

						// 確認終了
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
						// The fade callback restores the hand layers and sets EXEC; until then
						// Update idles in CANCEL_WAIT. The NO answer is logged right away.
						Field.Instance.m_FieldUI.FadeOut(() => 
						{
							for (int i = 0; i < current_player.HandCard.Count; i++)
							{
								current_player.HandCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
							} 
							m_State = STATE.EXEC;
						} ,0.5f);

						// ログ登録
						PlayLogInfo.Param[(int)SKILL_PARAM_0096.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
						PlayLog.Instance.AddLog(PlayLogInfo);
						m_State = STATE.CANCEL_WAIT;
					}
					break;
				case STATE.EXEC:
                    {
						// Clears the selection and returns true on every call in this state.
						m_SelectCard = null;
						ret = true;
                    }
					break;
			}
            
			return ret;
        }
        // 終了
        public override void Stop()
		{
			// Stop and Reset only return to NONE; they leave layers, UI and logs as they are.
			m_State = STATE.NONE;
		}
		// リセット
		public override void Reset()
		{
			Stop();
		}
		// 即時処理すみリクエスト
		public override void AlreadyDone()
		{
			// Jumps to EXEC so the next Update call returns true.
			m_State = STATE.EXEC;
		}
		//////////////////////////////////////////////////////////////////////////
		//
		//
		//	
		//////////////////////////////////////////////////////////////////////////
	}

    /// <summary>
    /// Adds only a Create factory to DefaultCounterCounter.
    /// </summary>
    internal class CounterCounter : DefaultCounterCounter
    {
		// コンストラクタ
		public CounterCounter()
        {
        }

        public static SkillBase Create()
        {
            return new CounterCounter();
        }
    }
}
