/*
 * Runs a placement skill as a state machine. IsExecute arms it when the card is placed, Start
 * picks a path, and Update advances one state per call until END returns true. The player who
 * placed the card confirms and then picks one qualifying hand card; that card moves to the
 * character area, with a drop step first when the area is full, and gets a power boost. The other
 * side reads the same choice back from PlayLog, and outside PvP it builds that choice itself.
 * Boosted cards are kept in ExecutedList, and the boost is removed when they leave the field or
 * the phase ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0021
{
	//「出來ました得意の寸胴鍋!」のスキル処理
	public class Place : DefaultPlace
	{
		//対象のカード名
		private const string TARGET_CARD_CHARAID = "ミスター・サタン";

		//アップするコストのボーダー値
		private const int COST_BORDER = 1;

		//上昇するパワー値
		private const int UP_PARAM = 15000;

		//処理用引数
		private STATE m_State = STATE.NONE;
		/// <summary>
		/// The hand card picked for placement, or null when none is picked. In UP_PARAM a null
		/// value skips registering the card and boosting it.
		/// </summary>
		private Card m_TargetCard = null;
		private int m_DropIndex = 0;

		//ローカル変数
		private Player m_CurrentPlayer = null;

		//一時依存用変数
		private BattleToDrop m_BattleToDrop = new BattleToDrop();
		/// <summary>
		/// Context saved by IsExecute. Start compares its PlayPlayerID with the current player to
		/// choose a path, and FADE and BATTLE_SELECT_WAITING build their logs from it.
		/// </summary>
		private StateInfo m_StateInfo = null;

		public Place(){}

		/// <summary>
		/// Factory that returns a new instance whose state machine starts at NONE.
		/// </summary>
		public static SkillBase Create()
		{
			return new Place();
		}

		//スキルを実行できるか
		protected override bool IsSkillExecute()
		{
			//メイン配置じゃなかった場合
			if(IsPlaceSkill(StateInfo) == false){ return false; }
			//手札が１枚もない場合
			if(m_CurrentPlayer.HandCard.Count <= 0){ return false; }
			// Reaching here needs a main placement context and at least one card in hand. Whether
			// any hand card qualifies is checked later, in FADE.
			return true;
		}

		//演出再生中か
		protected override bool IsPlayEffectState()
		{
			// True only in FADE and BATTLE_SELECT_WAITING, the first Update state on each of the
			// two paths. The confirm and selection states after them return false.
			return (m_State == STATE.FADE || m_State == STATE.BATTLE_SELECT_WAITING);
		}

		//処理に入る条件を満たしているか
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			//文脈を保存
			m_StateInfo = state_info;
			
			//文脈変わった時点で実行が解除されてないならキャンセル
			if(ExecutedList.Count > 0)
			{
				// The loop walks backwards because entries are removed inside it. Walking forwards
				// would skip the entry that slides into the removed slot.
				for(int i = ExecutedList.Count - 1; i >= 0; --i)
				{
					// Only RUN entries carry an active boost, so any other entry is left as it is.
					if(ExecutedList[i].State != (int)EXE_STATE.RUN){ continue; }
					bool is_miss = false;
					//フェーズ終了
					if(state_info.Phase == StateInfo.PHASE.END){ is_miss = true; }
					//カードがフィールドから外される
					switch(ExecutedList[i].CardInfo.Position)
					{
						case CardInfo.POSITION.CHARACTER:
						case CardInfo.POSITION.HERO:
						case CardInfo.POSITION.BULLET:
						break;
						// Any position other than character, hero or bullet counts as leaving the
						// field. For example, a boosted card that goes back to HAND loses its
						// boost.
						default: is_miss = true; break;
					}
					if(is_miss == true)
					{
						// Subtracts the same 15000 that UP_PARAM added, so the card returns to its
						// earlier power. m_CurrentPlayer is always set here, because entries are
						// only added in Update, which runs after Start.
						CommonFieldPowerDown(m_CurrentPlayer, UP_PARAM, ExecutedList[i].CardInfo.Card);
						ExecutedList.Remove(ExecutedList[i]);
						continue;
					}
				}
			}

			// NONE arms the skill on a placement by moving to PLACE_END, and PLACE_END keeps
			// answering true until Start moves it on. Every other state returns false.
			if(m_State == STATE.NONE)
			{
				if(IsPlaceSkill(state_info) == false){ return false; }
				m_State = STATE.PLACE_END;
				return true;
			}
			else if(m_State == STATE.PLACE_END){ return true; }
			return false;
		}

		//初回処理
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;
			// Start continues only from PLACE_END. m_CurrentPlayer is saved even when Start
			// returns false, so the cleanup in IsExecute has a player to use.
			if(m_State != STATE.PLACE_END){ return false; }

			// Clears any card picked in an earlier run so it cannot carry into this one.
			m_TargetCard = null;
			PlayLogInfo = log;
			//飛ばす
			m_State = (m_StateInfo.PlayPlayerID == current_player.Info.ID) ? STATE.FADE : STATE.BATTLE_SELECT_WAITING;
			// The placing player goes to FADE and chooses locally. Any other player goes to
			// BATTLE_SELECT_WAITING and takes the choice from PlayLog.
			return true;
		}

		//更新
		public override bool Update(PhaseBase phase,Player current_player, Player target_player)
		{
			// Each call moves the machine forward at most one state, and only END sets this to
			// true.
			bool is_next = false;
			switch(m_State)
			{
				case STATE.FADE:
					{
						PlayLogInfo = new PlayLogInfo(m_StateInfo);
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
						//カット対象のカードが１枚でもあるか
						bool has_cut = false;
						// Looks for at least one hand card that passes IsTargetCard. If none does,
						// the skill logs a refusal and ends without showing any UI.
						for(int i = 0; i < current_player.HandCard.Count; ++i)
						{
							if(IsTargetCard(current_player.HandCard[i])){ has_cut = true; break; }
						}
						//対象無し
						if(has_cut == false)
						{
							// Logging NO with both indices at -1 lets the waiting side's
							// BATTLE_SELECT_WAITING send that side to END.
							PlayLogInfo.Param[(int)SKILL_PARAM_0021.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
							PlayLogInfo.Param[(int)SKILL_PARAM_0021.SELECT_DROP_INDEX] = -1;
							PlayLogInfo.Param[(int)SKILL_PARAM_0021.SELECT_HAND_INDEX] = -1;
							PlayLog.Instance.AddLog(PlayLogInfo);
							m_State = STATE.END;
							break;
						}

						//ボタンを無効にしとく
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
						// Fades in while the next button is disabled, so the phase cannot move on
						// during the skill.
						Field.Instance.m_FieldUI.FadeIn(0.4f);
						m_State = STATE.CONFIRM;
					}
					break;
				
				// Sets up the confirm window and its button callbacks once, then parks in
				// CONFIRM_WAIT.
				case STATE.CONFIRM:
					{
						//OKの場合
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_Confirm"));
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
						Field.Instance.m_FieldUI.SetConfirmButtonActive(true);
						// Starts the clock for the player who is deciding. Both button callbacks
						// stop it again.
						if(ChessClock.Instance.IsStop()){ ChessClock.Instance.CountStart(Info.PlayerType); }
						Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(
							()=>
							{
								//スキルを使わない場合は閉じる
								ChessClock.Instance.StopTime();
								// Declining records NO and adds the log at once. CLOSE then hides
								// the UI, and no card is moved.
								PlayLogInfo.Param[(int)SKILL_PARAM_0021.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
								PlayLog.Instance.AddLog(PlayLogInfo);
								m_State = STATE.CLOSE; 
							}
						);
						Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(
							()=>
							{
								//暗転処理
								ChessClock.Instance.StopTime();
								// YES is recorded here, but the log is added only after a card is
								// picked, or after the drop flow, so the hand index and the drop
								// index go out together.
								PlayLogInfo.Param[(int)SKILL_PARAM_0021.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;
								for(int i = 0; i < current_player.HandCard.Count; ++i)
								{
									// Non-qualifying cards are dimmed, and BATTLE_SELECT ignores
									// dimmed cards, so only qualifying cards can be picked. Every
									// hand card is raised to BattleTop, and UP_PARAM puts it back
									// on Default.
									if(IsTargetCard(current_player.HandCard[i]) == false)
									{
										//手札を暗転
										current_player.HandCard[i].SetState(CardInfo.STATE.DIM, true);
										//テキストが再描画されないようにする
										current_player.HandCard[i].IsUpdateParam = true;
									}
									//前面に出す
									current_player.HandCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
								}

								Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
								Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Area"));
								Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
								// The next button ends up INVALID here. BATTLE_SELECT switches it
								// to DECIDE once a card is selected.
								Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
								//スクロールを初期化しておく
								Field.Instance.m_HandScrollList.End();
								// BATTLE_SELECT_IN hides the confirm buttons on the next Update,
								// before selection starts.
								m_State = STATE.BATTLE_SELECT_IN;
							}
						);

						m_State = STATE.CONFIRM_WAIT;
					}
					break;

				case STATE.BATTLE_SELECT_IN:
					//ボタンを消す
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
					m_State = STATE.BATTLE_SELECT;
					break;

				case STATE.BATTLE_SELECT:
					//カードを何枚でも送れる
					if(ChessClock.Instance.IsStop()){ ChessClock.Instance.CountStart(Info.PlayerType); }
					// Selection reacts only to a touch that has ended, that is, on release.
					TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo(0);
					switch(touch_info.state)
					{
						case TouchScreen.TouchState.Began: break;
						case TouchScreen.TouchState.Ended:
							{
								Card touch_card = GetTouchCard(touch_info.pos);
								if(touch_card != null)
								{
									for(int i = 0; i < current_player.HandCard.Count; ++i)
									{
										// The touched card must match a hand card by UID and must
										// not be dimmed. Touches on field cards or on
										// non-qualifying cards are ignored.
										if(touch_card.Info.UID == current_player.HandCard[i].UID && current_player.HandCard[i].IsState(CardInfo.STATE.DIM) == false)
										{
											// Touching a new card moves the frame to it, and
											// touching the selected card again clears the
											// selection. For example: touch A and A is selected;
											// touch B and the frame moves from A to B; touch B
											// again and nothing is selected.
											if(m_TargetCard == null || (m_TargetCard.Info.UID != touch_card.Info.UID))
											{
												//切り替え
												if(m_TargetCard != null){ SetSelectFrame(false, m_TargetCard); }
												m_TargetCard = touch_card;
												SetSelectFrame(true, m_TargetCard);
											}
											else
											{
												SetSelectFrame(false, m_TargetCard);
												m_TargetCard = null;
											}
											break;
										}
									}
								}

								//ボタンの状態を変更
								Field.Instance.m_FieldUI.SetNextButtonType((m_TargetCard != null) ? FieldUI.NEXT_TYPE.DECIDE : FieldUI.NEXT_TYPE.INVALID);
							}
							break;
					}
					// The decision is taken only when next is clicked while a card is selected and
					// the state is still BATTLE_SELECT.
					if(Field.Instance.m_IsNextClick && m_State == STATE.BATTLE_SELECT && m_TargetCard != null)
					{
						//対象カードを選択した場合
						ChessClock.Instance.StopTime();
						SetSelectFrame(false, m_TargetCard);
						// Stores the card's PosIndex in the hand. The waiting side indexes
						// HandCard with this value, so both sides must still hold the same hand
						// order.
						PlayLogInfo.Param[(int)SKILL_PARAM_0021.SELECT_HAND_INDEX] = m_TargetCard.Info.PosIndex;
						//場に出せる最大枚数を超えた場合
						if(current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
						{
							// With the character area at CHARA_PLACE_MAX, the drop flow runs
							// before placement. The local side passes true and 0, while the
							// waiting side passes false and the logged drop index.
							m_BattleToDrop.StartFlow(true, 0, StateInfo.IsBattleChange, false);
							m_State = STATE.BATTLE_DROP;
						}
						else
						{
							// There is room, so the log goes out now without a drop step.
							PlayLog.Instance.AddLog(PlayLogInfo);
							m_State = STATE.BATTLE_DECIDE;
						}
					}
					break;
				
				case STATE.BATTLE_SELECT_WAITING:
					//敵処理
					//オンラインはサーバーから受け取る
					if(Setting.Instance.m_IsPvp == false)
					{
						// Outside PvP a choice is built here. The first qualifying hand card is
						// chosen with YES; if there is none, the choice is NO with index -1. The
						// log is then read back below, the same way a received log would be.
						PlayLogInfo new_log = new PlayLogInfo(m_StateInfo.Clone());
						new_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						new_log.LogType = PlayLogInfo.TYPE.SKILL;
						//確認に答えない場合
						new_log.Param[(int)SKILL_PARAM_0021.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
						new_log.Param[(int)SKILL_PARAM_0021.SELECT_HAND_INDEX] = -1;
						for(int i = 0; i < current_player.HandCard.Count; ++i)
						{
							//対象に合致するか
							if(IsTargetCard(current_player.HandCard[i]) == true)
							{
								new_log.Param[(int)SKILL_PARAM_0021.SELECT_HAND_INDEX] = current_player.HandCard[i].PosIndex;
								new_log.Param[(int)SKILL_PARAM_0021.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;
								break;
							}
						}
						PlayLog.Instance.AddLog(new_log);
					}
					if(ChessClock.Instance.IsStop()){ ChessClock.Instance.CountStart(Info.PlayerType); }
					// While GetLog returns null nothing changes, so this case runs again on later
					// Updates with the clock running.
					PlayLogInfo log = PlayLog.Instance.GetLog();
					if(log != null)
					{
						ChessClock.Instance.StopTime();
						// Logs that are not SKILL logs go to phase.CommonPlayLogSetting and are
						// not used by this skill.
						if(log.LogType == PlayLogInfo.TYPE.SKILL)
						{
							PlayLogInfo = log;
							//対象カードを選択した場合
							if(PlayLogInfo.Param[(int)SKILL_PARAM_0021.SELECT_CONFIRM] == (int)SELECT_TYPE.YES)
							{
								//送った場合
								int card_index = PlayLogInfo.Param[(int)SKILL_PARAM_0021.SELECT_HAND_INDEX];
								// YES with index -1 places no card but still passes through
								// UP_PARAM. With m_TargetCard null, that state only clears the
								// dimming and the fade.
								if(card_index != -1)
								{
									//対象カード
									m_TargetCard = current_player.HandCard[card_index].Card;
									//場に出せる最大枚数を超えた場合
									if(current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
									{
										// The waiting side replays the drop using the index the
										// deciding side logged.
										m_BattleToDrop.StartFlow(false, PlayLogInfo.Param[(int)SKILL_PARAM_0021.SELECT_DROP_INDEX], StateInfo.IsBattleChange, false);
										m_State = STATE.BATTLE_DROP;
									}
									else{ m_State = STATE.BATTLE_DECIDE; }
								}
								else
								{
									//送らなかった場合
									m_TargetCard = null;
									m_State = STATE.UP_PARAM;
								}

							}
							else
							{
								//確認に答えなかった
								m_State = STATE.END;
							}
						}
						else{ phase.CommonPlayLogSetting(log); }
					}
					break;
				case STATE.BATTLE_DROP:
					{
						// Polls the drop flow until it reports that it is finished. If m_IsPlay is
						// set, the drop index is logged together with the hand choice.
						bool is_end = m_BattleToDrop.UpdateFlow(Info, current_player);
						if(is_end == true)
						{
							if(m_BattleToDrop.m_IsPlay)
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0021.SELECT_DROP_INDEX] = m_BattleToDrop.m_DropIndex;
								PlayLog.Instance.AddLog(PlayLogInfo);
							}
							m_State = STATE.BATTLE_DECIDE;
						}
					}
					break;
				case STATE.BATTLE_DECIDE:
					//場に出す
					m_TargetCard.Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
					m_TargetCard.Info.SetState(CardInfo.STATE.CONTROL, false);
					m_TargetCard.Info.Position = CardInfo.POSITION.CHARACTER;
					// The placed card takes the next slot. For example, with 2 characters already
					// on the field it gets PosIndex 2 and PosNum 3.
					m_TargetCard.Info.PosIndex = current_player.CharacterCard.Count;
					m_TargetCard.Info.PosNum = current_player.CharacterCard.Count + 1;
					m_TargetCard.Info.SetState(CardInfo.STATE.SELECT, false);
					m_TargetCard.Info.SetState(CardInfo.STATE.MOVE, true);
					//場にいるカードの移動始動
					for(int i = 0; i < current_player.CharacterCard.Count; ++i)
					{
						// Existing characters also get the new PosNum and MOVE, so every card
						// slides into the wider layout. For example, with 2 characters each gets
						// PosNum 3.
						current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count + 1;
						current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
					}

					//手札から場へ移す
					current_player.AppendList(current_player.CharacterCard, current_player.HandCard, CardInfo.POSITION.CHARACTER);

					//ハンドの整理
					current_player.TrimList(current_player.HandCard, CardInfo.POSITION.HAND);
					// Renumbers the hand 0..n-1 after the card leaves it. Each card gets the new
					// count as PosNum and is set to MOVE so it animates into place.
					for(int i = 0; i < current_player.HandCard.Count; ++i)
					{
						current_player.HandCard[i].PosIndex = i;
						current_player.HandCard[i].PosNum = current_player.HandCard.Count;
						current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
						current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
					}

					// UP_PARAM waits until the placed card has finished moving.
					m_State = STATE.UP_PARAM;
					break;

				// Polls until MOVE clears on the target card. With no target card it goes ahead at
				// once.
				case STATE.UP_PARAM:
					//カードの移動が終わってから行う
					if(m_TargetCard != null && m_TargetCard.Info.IsState(CardInfo.STATE.MOVE)){ break; }

					//一旦解除しとく
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					// Fades out instantly, with zero duration, before the boost is applied.
					Field.Instance.m_FieldUI.FadeOut(null, 0f);
					for(int i = 0; i < current_player.HandCard.Count; ++i)
					{
						//手札の暗転を解除
						current_player.HandCard[i].SetState(CardInfo.STATE.DIM, false);
						//テキストが再描画されないようにする
						current_player.HandCard[i].IsUpdateParam = true;
						//元に戻す
						current_player.HandCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
					}
					// The card is registered as RUN before it is boosted. From then on
					// IsPowerUpTarget returns true for it, and IsExecute can find it and remove
					// the boost.
					if(m_TargetCard != null)
					{
						m_TargetCard.SetLayer(LayerMask.NameToLayer("Default"));
						var add_info = new SkillBase.ExecutedInfo();
						add_info.CardInfo = m_TargetCard.Info;
						add_info.State = (int)EXE_STATE.RUN;
						ExecutedList.Add(add_info);
						// Adds UP_PARAM, 15000, to the placed card.
						CommonFieldPowerUp(current_player, UP_PARAM, m_TargetCard);
					}
					m_State = STATE.END;
					break;

				case STATE.CLOSE:
					// The declined path ends here: the UI is hidden and no boost is applied.
					Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					m_State = STATE.END;
					break;

				case STATE.END:
					// END is the only state that reports completion. It stays there until Reset
					// sets it back to NONE.
					is_next = true;
					break;
			}
			return is_next;
		}

		//リセット処理
		public override void Reset()
		{
			// Resets only the state. ExecutedList is left as it is, so boosts already applied stay
			// tracked and can still be removed.
			m_State = STATE.NONE;
		}

		//実行済みの場合の汎用処理
		public override void AlreadyDone()
		{
			// Jumps to END, so the next Update returns true without doing anything.
			m_State = STATE.END;
		}

		//対象のカード判定
		private bool IsTargetCard(CardInfo info)
		{
			//ミスター・サタンを対象にする
			if(CardTable.IsContainChar(info.CharaID, TARGET_CARD_CHARAID) == false){ return false; }
			//キャラのみ
			if(IsNonSkill(info) == false){ return false; }
			//受けるコスト
			if(System.Math.Max(0, info.Cost) > COST_BORDER){ return false; }
			// A card qualifies only if its CharaID contains the target ID, it passes IsNonSkill,
			// and its cost, with negatives counted as 0, is at most 1. For example, cost 1 passes,
			// cost 2 fails, and cost -3 counts as 0 and passes.
			return true;
		}

		//パワーアップ対象かどうか
		public override bool IsPowerUpTarget(CardInfo info)
		{
			// True only for cards held in ExecutedList with state RUN, which are the cards boosted
			// by UP_PARAM.
			return IsExecutedListTarget(info, (int)EXE_STATE.RUN);
		}

		//スキル実行用引数
		private enum EXE_STATE
		{
			NONE	 = 0,
			/// <summary>
			/// Stored as an int in ExecutedInfo.State. RUN marks a boost that is still active.
			/// </summary>
			RUN	 = 1,
		}

		//スキル選択
		private enum SELECT_TYPE
		{
			NO		= 0,
			/// <summary>
			/// Stored as an int in the log's SELECT_CONFIRM parameter and compared with it on the
			/// waiting side.
			/// </summary>
			YES		= 1,
		}

		//スキル関連のパラメータ
		public enum SKILL_PARAM_0021
		{
			//Confirm選択
			SELECT_CONFIRM	= 3,
			//送る手札
			SELECT_HAND_INDEX	= 4,
			//ドロップに送るカードのインデックス
			SELECT_DROP_INDEX	= 5,
		}

		//処理用引数
		private enum STATE
		{
			NONE					= 0,
			PLACE					,
			PLACE_END				,
			FADE					,
			CONFIRM					,
			/// <summary>
			/// Update has no case for this state, so it idles here until a confirm-button callback
			/// sets CLOSE or BATTLE_SELECT_IN.
			/// </summary>
			CONFIRM_WAIT			,
			BATTLE_SELECT_IN		,
			BATTLE_SELECT			,
			BATTLE_SELECT_WAITING	,
			BATTLE_DROP				,
			BATTLE_DECIDE			,
			UP_PARAM				,
			DETAIL					,
			CLOSE					,
			END						,
		}
	}
}
