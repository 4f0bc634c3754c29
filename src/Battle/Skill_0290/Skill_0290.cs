/*
 * Runs a strike skill that returns one eligible card from the player's drop pile to the battle
 * field, paying energy for it and, if the field is full, discarding one character first. A card is
 * eligible if its cost is no greater than the current energy count, IsNonSkill accepts it, and
 * CardTable.IsFeatureGinyu accepts its feature ID. IsExecute arms the skill by moving from NONE to
 * EXEC_WAIT. Start then picks the local UI path (FADE) or the remote path (CONNECT_WAITING).
 * Update advances one state per call and returns true only at END. The local side records its
 * choices in PlayLogInfo.Param slots named by SKILL_PARAM_0290, and the remote side reads the same
 * slots back to repeat those choices.
 */
using UnityEngine;

namespace Battle.Skill_0290
{
	public class Strike : DefaultStrike
	{
		/// <summary>
		/// Stored as an int in the SELECT_CONFIRM log slot, so NO is 0 and YES is 1.
		/// </summary>
		private enum SELECT_TYPE
		{
			NO = 0,
			YES,
		}

		/// <summary>
		/// Update switches on this value. TARGET_OUT and CONFIRM_WAIT have no case, so Update
		/// returns false while it waits for UI callbacks to move the state on.
		/// </summary>
		private enum STATE
		{
			NONE = 0,
			RESULT_CHECK,
			EXEC_WAIT,
			FADE,															// フェードイン
			TARGET_SELECT,													// バトル場エナジー配置キャラ選択
			TARGET_OUT,														// バトル場エナジー配置キャラ選択画面アウト
			CONFIRM_FADE,													// タッチ関連削除フェードアウト
			CONFIRM,														// エナジー支払い確認
			CONFIRM_WAIT,													// エナジー支払い確認ウェイト
			ENERGY_IN,														// エナジー支払い開始
			ENERGY_SELECT,													// エナジー支払い
			ENERGY_SELECT_OUT,												// エナジー支払い終了
			CHARA_SET,														// ストライク配置
			CHARA_DROP_WINDOW,												// キャラクター破棄確認
			CHARA_DROP_SELECT,												// キャラクター破棄選択
			CHARA_DROP,														// キャラクター破棄
			CHARA_DROP_MOVE,												// キャラクター破棄移動
			MOVE_WAIT,														// キャラクター破棄移動完了待ち
			CONNECT_WAITING,
			CLOSE,
			END,
		}

		/// <summary>
		/// Indices into PlayLogInfo.Param shared by the writing and reading paths, so reordering
		/// them changes which slot each side reads.
		/// </summary>
		public enum SKILL_PARAM_0290
		{
			SELECT_CONFIRM = 0,												// エナジーを支払うかどうか
			SELECT_CHARACTER_NUM,											// 選んだキャラクター枚数
			SELECT_CHARACTER_INDEX,											// 選んだキャラクター
			SELECT_DROP_NUM,												// 破棄にいれたキャラ枚数補正
			SELECT_DROP_INDEX,												// 破棄にいれたキャラのポジションインデックス
		}

		/// <summary>
		/// Caps NeedNum, so at most one card is picked even when several are eligible.
		/// </summary>
		private const int SELECT_NUM = 1;									// 選ぶ数

		private STATE m_State = STATE.NONE;
		/// <summary>
		/// Refreshed on every IsExecute call, so Start and Update can ask IsPlayPlayer and build
		/// logs from it.
		/// </summary>
		private StateInfo m_StateInfo;										// SkillCheckの引数保存用
		/// <summary>
		/// Pick count from the list or from the log; only a value above zero leads to payment.
		/// </summary>
		private int m_SelectNum;											// 選んだ枚数
		/// <summary>
		/// Set from the first list pick on the local side, or from DropCard at the logged index on
		/// the remote side.
		/// </summary>
		private CardInfo m_SelectCard;										// 選んだカード
		/// <summary>
		/// Character chosen for discard when the field is full; null while nothing is chosen, and
		/// cleared after the discard.
		/// </summary>
		private Card m_DropCard;											// 破棄にするカード

		/// <summary>
		/// Kept as a field because its Init and Update calls span several frames, from ENERGY_IN to
		/// CHARA_SET.
		/// </summary>
		private PhaseBase.EnergyPayFlow m_EnergyPayFlow = new PhaseBase.EnergyPayFlow();			// 攻撃エナジー支払いフロー

		public Strike()
		{

		}

		// 生成
		public static new SkillBase Create()
		{
			return new Strike();
		}
		
		// エフェクト再生中？
		public override bool IsPlayEffect()
		{
			// Both the local fade and the wait for a remote log count as a playing effect.
			return (m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING);
		}

		// 処理を行うかどうか
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			m_StateInfo = state_info;

			if(m_State == STATE.NONE)
			{// 開始待ち
				// 使われていて、使用者が自分で
				if(!IsExecuteStrikeSkill(state_info, current_player, target_player) == true)
				{
					return false;
				}

				// まずキャラクターを選べるか
				int select_num = GetSelectAbleNum(current_player);
				if(select_num <= 0)
				{
					return false;
				}

				// 処理を行うのでトリガー中に設定
				m_State = STATE.EXEC_WAIT;
				return true;
			}
			else if(m_State == STATE.EXEC_WAIT)
			{// 開始待ち
				// Keeps reporting true until Start consumes the EXEC_WAIT state.
				return true;
			}
			else
			{
				// Once the skill is running, it stops reporting as soon as its own card is the
				// attack card.
				if(current_player.AttackCard != null)
				{
					if(current_player.AttackCard.UID == Info.UID)
					{// スキル使用者がアタックカードなら終了
						return false;
					}
				}

				if(m_State == STATE.RESULT_CHECK)
				{// 選べるのが決まった後だったら終了
					// Stop returns the state to NONE, so a later IsExecute can arm the skill
					// again.
					Stop();
					return false;
				}
			}

			return true;
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if(m_State == STATE.EXEC_WAIT)
			{// 開始待ち
				// The local player drives the UI; otherwise choices are read from the play log.
				m_State = (m_StateInfo.IsPlayPlayer() == true) ? STATE.FADE : STATE.CONNECT_WAITING;
			}
			else
			{// 無いはず
				// Any state other than EXEC_WAIT is reset and the start is refused.
				Stop();
				return false;
			}

			// ログはセットしない
			
			return true;
		}
		
		// 更新
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool end = false;
			
			// 処理
			switch(m_State)
			{
			case STATE.FADE:
				// プレイログ作成
				this.PlayLogInfo = new PlayLogInfo(m_StateInfo);
				this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
				this.PlayLogInfo.Param[(int)SKILL_PARAM_0290.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;

				// 説明を設定
				Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
				Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
				Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);

				// 選択リスト画面
				Field.Instance.m_SelectCardListFlow.TypeClear();
				Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
				Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_FEATURE);
				Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);
				Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL);

				// Example: with 3 eligible cards, min(3, SELECT_NUM) gives 1. The level border is
				// the current energy count.
				Field.Instance.m_SelectCardListFlow.NeedNum = Mathf.Min(GetSelectAbleNum(current_player), SELECT_NUM);
				Field.Instance.m_SelectCardListFlow.AddTargetFeatureID("ギニュー特戦隊");
				Field.Instance.m_SelectCardListFlow.TargetLevelBorder = current_player.EnergyCard.Count;

				// Opens the list on the player's own drop pile.
				Field.Instance.m_SelectCardListFlow.In(phase, current_player, current_player.HeroCard.PlayerType, CardInfo.POSITION.DROP);

				m_State = STATE.TARGET_SELECT;
				break;

			case STATE.TARGET_SELECT:
			{
				// 選択画面更新	
				if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true)
				{
					// The clock is restarted each frame only if stopped, so it runs while the
					// player chooses.
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(this.Info.PlayerType);
				}
				
				if(Field.Instance.m_SelectCardListFlow.Update() == true)
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

					// Follow-up states are set inside this callback; until it runs, Update sits in
					// TARGET_OUT and does nothing.
					Field.Instance.m_SelectCardListFlow.Out(delegate()
					{
						m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0290.SELECT_CHARACTER_NUM] = m_SelectNum;
						if(0 < m_SelectNum)
						{
							// Only the first picked card is used, which matches SELECT_NUM.
							m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(0).Info;
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0290.SELECT_CHARACTER_INDEX] = m_SelectCard.PosIndex;

							// エナジー支払い確認へ
							m_State = STATE.CONFIRM_FADE;

						}
						else
						{
							// ログに追加
							if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) == true)
							{
								PlayLog.Instance.AddLog(PlayLogInfo);
							}
							m_State = STATE.END;
						}
					});
					
					m_State = STATE.TARGET_OUT;
				}
			}
			break;
				
			case STATE.CONNECT_WAITING:
				// Outside PvP, each pass through this state queues a SKILL log with SELECT_CONFIRM
				// set to NO under the current player's ID.
				if(Setting.Instance.m_IsPvp == false)				//PVPではないならNoを入れる
				{
					PlayLogInfo connect_log_info = new PlayLogInfo(m_StateInfo.Clone());
					connect_log_info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					connect_log_info.LogType = PlayLogInfo.TYPE.SKILL;
					connect_log_info.Param[(int)SKILL_PARAM_0290.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
					PlayLog.Instance.AddLog( connect_log_info );
				}

				// 時間を動かす
				if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true)
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(this.Info.PlayerType);
				}

				// プレイログからデータ取得
				PlayLogInfo log = PlayLog.Instance.GetLog();
				// A null log means nothing has arrived yet; the state is unchanged, so the next
				// Update polls again.
				if(log != null)
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

					if(log.LogType == PlayLogInfo.TYPE.SKILL)
					{
						this.PlayLogInfo = log;
						// The log must say YES with a count above zero and an index that passes
						// IsSelectAbleDropIndex; any failure ends the skill without placing a
						// card.
						if(this.PlayLogInfo.Param[(int)SKILL_PARAM_0290.SELECT_CONFIRM] == (int)SELECT_TYPE.YES)
						{
							m_SelectNum = this.PlayLogInfo.Param[(int)SKILL_PARAM_0290.SELECT_CHARACTER_NUM];
							if(0 < m_SelectNum)
							{
								int index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0290.SELECT_CHARACTER_INDEX];
								// The logged index is checked again against this side's drop pile,
								// so an out-of-range or ineligible entry ends the skill.
								if(IsSelectAbleDropIndex(current_player, index) == true)
								{
									m_SelectCard = current_player.DropCard[index];
									m_State = STATE.ENERGY_IN;
								}
								else
								{
									m_State = STATE.END;
								}
							}
							else
							{
								m_State = STATE.END;
							}
						}
						else
						{
							// 発動しないことにして終了
							m_State = STATE.END;
						}
					}
					else
					{
						// Logs of other types are handed to the phase instead of being consumed
						// here.
						phase.CommonPlayLogSetting(log);
					}
				}
				break;
				
			case STATE.CONFIRM_FADE:
				// Disables the next button so only the confirm buttons can advance.
				Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);

				Field.Instance.m_FieldUI.FadeIn(0.4f);

				m_State = STATE.CONFIRM;
				break;
				
			case STATE.CONFIRM:
				Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Energy_Pay"));
				Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
				Field.Instance.m_FieldUI.SetConfirmButtonActive(true);
				
				if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true)
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(this.Info.PlayerType);
				}
				
				// Red declines: the clock stops, NO is logged at once, and CLOSE tears the UI
				// down.
				Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(delegate()
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					this.PlayLogInfo.Param[(int)SKILL_PARAM_0290.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
					PlayLog.Instance.AddLog(this.PlayLogInfo);
					m_State = STATE.CLOSE;
				});
				
				// Blue accepts: YES is written but the log is not added yet; CHARA_SET adds it
				// after discard data is filled in.
				Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(delegate()
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					
					Field.Instance.m_FieldUI.FadeOut();

					this.PlayLogInfo.Param[(int)SKILL_PARAM_0290.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;
					m_State = STATE.ENERGY_IN;
				});
				
				m_State = STATE.CONFIRM_WAIT;
				break;

			case STATE.ENERGY_IN:
				if(m_StateInfo.IsPlayPlayer() == true)
				{// プレイヤーなら
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);

					m_EnergyPayFlow.Init(phase, current_player, current_player.HeroCard.PlayerType, m_SelectCard, m_SelectCard.Card, true);
				}
				else
				{// 相手なら
					// The remote side passes PlayLogInfo to Init, which the local call does not.
					m_EnergyPayFlow.Init(phase, current_player, current_player.HeroCard.PlayerType, m_SelectCard, m_SelectCard.Card, true, PlayLogInfo);
				}

				m_State = STATE.ENERGY_SELECT;
				break;
				
			case STATE.ENERGY_SELECT:
			{
				if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true)
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(this.Info.PlayerType);
				}
				
				bool next_click = Field.Instance.m_IsNextClick;
				PhaseBase.EnergyPayFlow.ENERGY_PAY ret = m_EnergyPayFlow.Update(next_click, false);

				if(ret == PhaseBase.EnergyPayFlow.ENERGY_PAY.COMPLETE)
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					
					// セット
					if(m_StateInfo.IsPlayPlayer() == true )
					{
						// Marks every energy index whose card is now at DROP, so the log records
						// which energy cards paid.
						for(int i = 0; i < current_player.EnergyCard.Count; ++i)
						{
							if(current_player.EnergyCard[i].Position == CardInfo.POSITION.DROP)
							{
								// ログ設定
								PlayLogInfo.SetFlag(i, true);
							}
						}
					}

					// At CHARA_PLACE_MAX a character must be discarded before placing; the local
					// side chooses one, and the remote side reads the index from the log.
					if(current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
					{// バトル場が４枚以上なら捨てる
						if(m_StateInfo.IsPlayPlayer() == true)
						{
							m_State = STATE.CHARA_DROP_WINDOW;
						}
						else
						{
							//捨てたキャラクターを設定
							int index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0290.SELECT_DROP_INDEX];
							// An index outside the current character list ends the skill without a
							// discard or placement.
							if(0 <= index && index < current_player.CharacterCard.Count)
							{
								m_DropCard = current_player.CharacterCard[index].Card;
								
								// 次へ
								m_State = STATE.CHARA_DROP;
							}
							else
							{
								m_State = STATE.END;
							}
						}
					}
					else
					{// バトル場が４枚未満ならセット
						m_State = STATE.CHARA_SET;
					}
				}
			}
			break;

			case STATE.CHARA_DROP_WINDOW:
				// The picked card is moved aside to (0, 75, -250) and scaled to 0.7 over 0.3
				// seconds while the discard is chosen.
				m_SelectCard.SetState(CardInfo.STATE.SELECT, false);
				m_SelectCard.Card.SetMoveTween(new Vector3(0, 75, -250), 0.3f);
				m_SelectCard.Card.SetScaleTween(new Vector3(0.7f, 0.7f, 0.7f), 0.3f);

				Field.Instance.m_FieldUI.FadeIn(0.4f);
				Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Drop_Battle"));
				Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
				Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);

				// 捨てるキャラクター以外はタッチ範囲外へ
				for(int i = 0; i < current_player.CharacterCard.Count; ++i)
				{
					current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
				}

				// The choice starts empty, so CHARA_DROP_SELECT will not advance until a character
				// is tapped.
				m_DropCard = null;
				m_State = STATE.CHARA_DROP_SELECT;
				break;

			case STATE.CHARA_DROP_SELECT:
				// 時間を動かす
				if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true)
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(this.Info.PlayerType);
				}
			{
				// Only touch 0 is read, and only when the touch ends, so one tap toggles once.
				TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo(0);
				TouchScreen.TouchState state = touch_info.state;
				if(state == TouchScreen.TouchState.Ended)
				{
					Vector2 pos = touch_info.pos;
					Card card = GetTouchCard(pos); 
					if(card != null)
					{// 何かとった
						for(int i = 0; i < current_player.CharacterCard.Count; ++i)
						{
							if(card.Info.UID == current_player.CharacterCard[i].UID)
							{
								// Tapping the selected character clears the choice; tapping
								// another moves the frame to it.
								Card drop_card = (m_DropCard == null ||
								                  m_DropCard.Info.UID != card.Info.UID) ? card : null;
								if(drop_card != null)
								{// 選択とした
									if(m_DropCard != null)
									{// 外して
										SetSelectFrame(false, m_DropCard);
									}

									// 選ぶ
									SetSelectFrame(true, drop_card);
									
									// 置き換える
									m_DropCard = drop_card;
								}
								else
								{// 選択を解除した
									// 外して
									SetSelectFrame(false, m_DropCard);

									// null設定
									m_DropCard = drop_card;
								}
								break;
							}
						}

						// UI設定
						Field.Instance.m_FieldUI.SetNextButtonType(m_DropCard != null ? FieldUI.NEXT_TYPE.DECIDE : FieldUI.NEXT_TYPE.INVALID, false);
					}
				}
			}

				// 選択を終えたら
				if(Field.Instance.m_IsNextClick == true && m_DropCard != null)
				{
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					SetSelectFrame(false, m_DropCard);
					Field.Instance.m_FieldUI.FadeOut();
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					m_State = STATE.CHARA_DROP;
				}

				break;

			case STATE.CHARA_DROP:
				// 状態を戻して
				m_DropCard.Info.SetState(CardInfo.STATE.CONTROL, false);
				m_DropCard.Info.Position = CardInfo.POSITION.DROP;

				// 暫定のポジション
				m_DropCard.Info.PosIndex = current_player.DropCard.Count;
				m_DropCard.Info.PosNum = current_player.DropCard.Count + 1;

				m_DropCard.Info.SetState(CardInfo.STATE.SELECT, false);
				m_DropCard.Info.SetState(CardInfo.STATE.REST, false);
				m_DropCard.Info.SetState(CardInfo.STATE.MOVE, true);

				// 状態を戻して
				int character_index = 0;
				// Characters still at CHARACTER are renumbered from 0. PosNum is count minus 1
				// because the discarded card is still in the list.
				for(int i = 0; i < current_player.CharacterCard.Count; ++i)
				{
					if(current_player.CharacterCard[i].Position == CardInfo.POSITION.CHARACTER)
					{
						// ポジション情報変更
						current_player.CharacterCard[i].PosIndex = character_index++;
						current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count - 1;
						current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
					}
				}

				m_State = STATE.CHARA_DROP_MOVE;
				break;

			case STATE.CHARA_DROP_MOVE:
			{
				// Waits until no character still has the MOVE state.
				bool flag = false;
				for(int i = 0; i < current_player.CharacterCard.Count; ++i)
				{
					if(current_player.CharacterCard[i].IsState(CardInfo.STATE.MOVE))
					{
						flag = true;
						break;
					}
				}

				if(flag == false)
				{
					// タッチレイヤー設定戻して
					for(int i = 0; i < current_player.CharacterCard.Count; ++i)
					{
						current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
					}

					// ログ用にインデックスを取っておく
					this.PlayLogInfo.Param[(int)SKILL_PARAM_0290.SELECT_DROP_NUM] = current_player.CharacterCard.Count + m_SelectNum - 4;

					// Records the first character index still at DROP before trimming; this is the
					// slot the remote side reads in ENERGY_SELECT.
					for(int i = 0; i < current_player.CharacterCard.Count; ++i)
					{
						if(current_player.CharacterCard[i].Position == CardInfo.POSITION.DROP)
						{
							// ログ用にインデックスを取っておく
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0290.SELECT_DROP_INDEX] = i;
							break;
						}
					}
					
					// ドロップへ
					current_player.AppendList(current_player.DropCard, current_player.CharacterCard, CardInfo.POSITION.DROP);
					Field.Instance.DropParamUpdate(current_player.DropCard.Count, this.Info.PlayerType);
					
					// キャラクターリスト削除
					current_player.TrimList(current_player.CharacterCard, CardInfo.POSITION.CHARACTER);

					m_DropCard = null;
					m_State = STATE.CHARA_SET;
				}
			}
				break;
				
			case STATE.CHARA_SET:
			{
				// 支払いを完了させるまで
				// キャラクターのセットは少し待たないとね
				PhaseBase.EnergyPayFlow.ENERGY_PAY ret = m_EnergyPayFlow.Update(true, false);

				// Logs the placement, sets the card to CHARACTER, resets its skills, and adds it
				// to the field.
				m_SelectCard.AddActionLog(this.Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
				
				// バトル場にセット
				m_SelectCard.SetState(CardInfo.STATE.CONTROL, false);
				m_SelectCard.Position = CardInfo.POSITION.CHARACTER;
				m_SelectCard.SkillReset();		// スキルリセット

				current_player.AppendList(current_player.CharacterCard, m_SelectCard);
				// Every character is flagged MOVE so MOVE_WAIT holds until the new layout settles.
				for(int i = 0; i < current_player.CharacterCard.Count; ++i)
				{
					current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
				}

				// ドロップから削除
				current_player.TrimList(current_player.DropCard, CardInfo.POSITION.DROP);
				Field.Instance.DropParamUpdate(current_player.DropCard.Count, this.Info.PlayerType);

				// ログ記録
				if(m_StateInfo.IsPlayPlayer() == true)
				{
					// The local log is added only now, once the confirm, character and discard
					// slots are filled.
					PlayLog.Instance.AddLog(this.PlayLogInfo);
				}

				m_State = STATE.MOVE_WAIT;
			}
				break;
				
			case STATE.MOVE_WAIT:
			{
				bool flag = false;
				for(int i = 0; i < current_player.CharacterCard.Count; ++i)
				{
					if(current_player.CharacterCard[i].IsState(CardInfo.STATE.MOVE))
					{
						flag = true;
						break;
					}
				}
				
				// After every card stops moving, paid energy cards at DROP go to the drop pile,
				// the energy count UI updates, and the effect and sound play.
				if(flag == false)
				{
					// ドロップへ
					current_player.AppendList(current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP);
					Field.Instance.DropParamUpdate(current_player.DropCard.Count, this.Info.PlayerType);
					
					current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY);
					Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, this.Info.PlayerType);
					
					for(int i = 0; i < current_player.DropCard.Count; ++i)
					{
						current_player.DropCard[i].SetState(CardInfo.STATE.MOVE, true);
					}

					EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard.Card.gameObject, m_SelectCard.Card.GetCardEffectRot());

					// SE再生
					DSM.Play("SE", "18_cardset");									// カードセット

					m_State = STATE.END;

				}
			}
			break;

			case STATE.CLOSE:
				// Reached only from the decline callback; the log was already added there.
				Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
				Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
				Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
				m_State = STATE.END;
				break;

			case STATE.END:
				// END leaves the state as it is; only Stop or Reset return it to NONE.
				end = true;
				break;
			}
			
			return end;
		}
		
		// 中断する
		public override void Stop()
		{
			m_State = STATE.NONE;
		}
		
		// スキルを再び使えるようになったときに呼ばれる
		public override void Reset()
		{
			Stop();
		}

		// 捨て札のインデックスが選べるカードか
		private bool IsSelectAbleDropIndex(Player current_player, int index)
		{
			// Bounds check first, then the same cost, IsNonSkill and feature tests that
			// GetSelectAbleNum counts.
			if(index < 0 || index >= current_player.DropCard.Count)
			{
				return false;
			}

			CardInfo info = current_player.DropCard[index];
			return info.Cost <= current_player.EnergyCard.Count
				&& IsNonSkill(info) == true
				&& CardTable.IsFeatureGinyu(info.FeatureID);
		}

		// 選べる数取得
		private int GetSelectAbleNum(Player current_player)
		{
			// The energy count is the cost limit: a drop card is counted only if its cost is at
			// most this count and it passes the other two tests.
			int enable_num = current_player.EnergyCard.Count;
			int select_num = 0;
			
			for(int i = 0; i < current_player.DropCard.Count; i++)
			{
				//レベル制限
				if( current_player.DropCard[i].Cost > enable_num)
				{
					continue;
				}
				
				if(IsNonSkill(current_player.DropCard[i]) == false)
				{
					continue;
				}
				
				if (!CardTable.IsFeatureGinyu(current_player.DropCard[i].FeatureID))  // ギニュー特戦隊かチェック
				{
					continue;
				}
				
				++select_num;
			}
			
			return select_num;
		}
	}
	/// <summary>
	/// Create passes LIFE_BORDER, DRAW_NUM and TYPE.HAND to SetParam; all other behaviour comes
	/// from DefaultEvolution.
	/// </summary>
	public class Evolution : DefaultEvolution
	{
		public const int DRAW_NUM = 1;									// ドローする枚数
		public const int LIFE_BORDER = 3;								// ライフ条件
		
		// スキル生成
		public new static SkillBase Create()
		{
			Evolution skill = new Evolution();

			// パラメータ設定
			skill.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);

			return skill;
		}
	}
}
