//============================================
//【破攻】+2000【場攻】自分の英雄か場のカミ１体を+5000
//============================================
using UnityEngine;
using LitJson;
using System.Collections.Generic;
namespace Battle
{
	namespace Skill_0728
	{
		//----------------------------------------------------------
		// 破攻
		//----------------------------------------------------------
		public class Attack : DefaultAttack
		{
			//加算値
			const int POWER_UP_PARAM = 2000;

			/// <summary>
			/// The 2000 bonus is passed as the second SetParam argument, together with the zero,
			/// TARGET_TYPE.NONE and DRAW_TYPE.HAND values shown.
			/// </summary>
			static public SkillBase Create()
			{
				Attack inst = new Attack();
				inst.SetParam(	0,
								POWER_UP_PARAM,
								TARGET_TYPE.NONE,
								0,
								DRAW_TYPE.HAND);
				return inst;
			}
		}

		//----------------------------------------------------------
		// 場攻
		//----------------------------------------------------------
		public class Bullet : DefaultBullet
		{
			//パラメータ
			const int POWER_UP_PARAM = 5000;

			/// <summary>
			/// RUN marks an entry whose 5000 bonus is currently applied; IsPowerUpTarget, the exit
			/// check and PowerReset look only at RUN entries.
			/// </summary>
			private enum EXE_STATE
			{
				NONE,
				RUN,
			};

			//スキルパラメータ
			public enum SKILL_PARAM_0728
			{
				/// <summary>
				/// Slot 3 holds a CardInfo.POSITION stored as an int, and slot 4 holds the
				/// character index that goes with it.
				/// </summary>
				SEELCT_POSITION = 3,
				SELECT_INDEX,
			};

			//遷移状態
			private enum STATE
			{
				NONE,
				BULLET_PLACE,	//【場】
				BULLET_EXEC,	//【場】有効
				IN,
				CONNECT_WAITING,
				SELECT,
				DECIDE,
				UP_PARAM,
				EXEC,
			};

			/// <summary>
			/// Only NONE, BULLET_EXEC, IN, CONNECT_WAITING, SELECT, DECIDE, UP_PARAM and EXEC are
			/// entered by this class.
			/// </summary>
			private STATE m_State = STATE.NONE;
			/// <summary>
			/// Stored in Start and reused by the exit check and PowerReset on later IsExecute
			/// calls, which ignore their own player arguments.
			/// </summary>
			private Player m_CurrentPlayer = null;
			private Player m_TargetPlayer = null;
			/// <summary>
			/// Null until a card is chosen; DECIDE and UP_PARAM dereference it, so every path into
			/// DECIDE first checks it is non-null.
			/// </summary>
			private Card m_SelectCard = null;

			static public SkillBase Create()
			{
				return new Bullet();
			}

			//効果発揮
			protected override bool IsSkillExecute()
			{
				//【場】スキルではない
				if(!IsBulletSkill(StateInfo)) return false;

				return true;
			}

			protected override bool IsPlayEffectState()
			{
				// The effect plays while choosing locally (IN) and while waiting for the other
				// side.
				return m_State == STATE.IN ||
						m_State == STATE.CONNECT_WAITING;
			}

			//実行チェック
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				//パラメータリセット要求チェック
				if(ExecutedList.Count > 0)
				{
					if(IsEndTurn(state_info))
					{
						// At turn end every RUN bonus is removed and the list is emptied, so the
						// exit loop below has nothing left to scan.
						PowerReset();
					}
					// 離脱チェック
					for(int i=ExecutedList.Count-1; i>=0; i--)
					{
						switch(ExecutedList[i].State)
						{
						case (int)EXE_STATE.RUN:
							bool is_exit = false;
							if(IsEffectExitPos(ExecutedList[i].CardInfo))
							{
								is_exit = true;
							}
							if(is_exit)
							{
								// A card found at an exit position loses exactly the 5000 it
								// gained, and its entry is dropped.
								BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, ExecutedList[i].CardInfo.Card);
								ExecutedList.Remove(ExecutedList[i]);
							}
							break;
						}
					}
				}

				switch(m_State)
				{
				// Unlike Place, there is no Kami check here; Update handles the case where there
				// is no Kami.
				case STATE.NONE:
					//【場】ではない
					if(!IsBulletSkill(state_info)) return false;

					m_State = STATE.BULLET_EXEC;
					return true;
				// Stays true until Start moves BULLET_EXEC to IN.
				case STATE.BULLET_EXEC:
					return true;
				}
				return false;
			}

			//開始
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				m_CurrentPlayer = current_player;
				m_TargetPlayer = target_player;
				// Cleared on each Start so that a choice from an earlier run is not reused.
				m_SelectCard = null;
				if(m_State == STATE.BULLET_EXEC)
				{
					m_State = STATE.IN;
					return true;
				}
				return false;
			}

			//更新
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool is_done = false;

				switch(m_State)
				{
				case STATE.IN:
					bool is_active = IsActiveTurnPlayer(StateInfo, current_player);

					// Counts the hero plus each Kami on the field; a non-Kami hero with two Kami
					// characters gives 2, but only whether the count is above zero matters.
					int numEnableKami = 0;
					// 英雄
					if( CardTable.IsFeatureKami( current_player.HeroCard.FeatureID ) ) numEnableKami++;

					// 場のカミ
					for( int i = 0; i < current_player.CharacterCard.Count; i++ )
					{
						if( CardTable.IsFeatureKami( current_player.CharacterCard[i].FeatureID ) ) numEnableKami++;
					}

					if( numEnableKami > 0 )
					{
						//英雄か場のカードにカミがいる
						if(is_active)
						{
							// プレイログ用情報生成
							PlayLogInfo = new PlayLogInfo(StateInfo);
							PlayLogInfo.LogType				= PlayLogInfo.TYPE.SKILL;

							// フェード開始
							Field.Instance.m_FieldUI.FadeIn(0.4f);

							Field.Instance.m_FieldUI.SetConfirmText
							(
								StringTable.Instance.GetText("Battle_Confirm_Select_Target")
							);
							Field.Instance.m_FieldUI.SetConfirmWindowActive
							(
								true
							);
							Field.Instance.m_FieldUI.SetNextButtonType
							(
								FieldUI.NEXT_TYPE.DECIDE
							);
							// The button is set to DECIDE and then INVALID, leaving it unusable
							// until a card is selected in SELECT.
							Field.Instance.m_FieldUI.SetNextButtonType
							(
								FieldUI.NEXT_TYPE.INVALID
							);


							// 対象のカードを前面に出す
							// 英雄 
							if( CardTable.IsFeatureKami( current_player.HeroCard.FeatureID ) )
							{
								// Kami cards are raised to BattleTop and all others are dimmed,
								// and dimmed cards cannot be touched in SELECT.
								current_player.HeroCard.Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
							}
							else
							{
								current_player.HeroCard.SetState( CardInfo.STATE.DIM, true );
							}
							
							//　場
							for(int i=0; i<current_player.CharacterCard.Count; i++)
							{
								if( CardTable.IsFeatureKami( current_player.CharacterCard[i].FeatureID ) )
								{
									current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
								}
								else
								{
									current_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, true );
								}
							}

							//Lvリストは非表示
							Field.Instance.m_HandScrollList.End();

							m_State = STATE.SELECT;
						}
						else
						{
							// The non-active side waits for the chooser's logged selection.
							m_State = STATE.CONNECT_WAITING;
						}
					}
					else
					{
						//英雄にも場にもカミいない
						//スキルは無効
						m_State = STATE.EXEC;
					}
					break;
				case STATE.CONNECT_WAITING:
					//スキル効果をCPU対戦用に待機
					if(!Setting.Instance.m_IsPvp)
					{
						PlayLogInfo play_log = new PlayLogInfo(StateInfo.Clone());
						play_log.LogStateInfo.PlayPlayerID	= current_player.Info.ID;
						play_log.LogType					= PlayLogInfo.TYPE.SKILL;
						// Outside PvP, a log carrying the literal 4 in the position slot and
						// nothing in the index slot is pushed; the switch below reads it like any
						// other log.
						play_log.Param[(int)SKILL_PARAM_0728.SEELCT_POSITION]	= 4;
						PlayLog.Instance.AddLog(play_log);
					}

					// チェスクロック動作開始
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					//対戦相手側の動作を反映
					PlayLogInfo connect_play_log = PlayLog.Instance.GetLog();
					// Null until a log arrives; the state stays and retries on the next frame.
					if(connect_play_log != null)
					{
						// チェスクロック動作停止
						ChessClock.Instance.StopTime();

						if(connect_play_log.LogType == PlayLogInfo.TYPE.SKILL)
						{
							PlayLogInfo = connect_play_log;

							// 対立ポジガード、該当チェック
							switch((CardInfo.POSITION)PlayLogInfo.Param[(int)SKILL_PARAM_0728.SEELCT_POSITION])
							{
							case CardInfo.POSITION.HERO:
								m_SelectCard = current_player.HeroCard.Card;
								break;
							case CardInfo.POSITION.CHARACTER:
								int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0728.SELECT_INDEX];
								if(select_index >= 0 && select_index < current_player.CharacterCard.Count)
								{
									m_SelectCard = current_player.CharacterCard[select_index].Card;
								}
								break;
							}
							// Any other position, or an index out of range, leaves no card; the
							// run ends at EXEC without a bonus.
							if(m_SelectCard == null)
							{
								Debug.LogError("NotFound Skill0224 SelectCard");
								m_State = STATE.EXEC;
							}
							else
							{
								m_State = STATE.DECIDE;
							}
						}
						else
						{
							// 共通プレイログ判定
							phase.CommonPlayLogSetting(connect_play_log);
						}
						break;
					}
					break;
				case STATE.SELECT:
					// チェスクロック動作開始
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					TouchScreen.TouchInfo ti;
					// Only a touch release (Ended) is acted on, so presses and drags are ignored.
					TouchScreen.TouchState state;

					// タッチ情報取得
					ti		= TouchScreen.Instance.GetTouchInfo();

					// タッチ、クリック状態取得
					state	= ti.state;

					// 終了以外不許可
					if(state == TouchScreen.TouchState.Ended)
					{
						Card touch_card = GetTouchCard(ti.pos);
						// 暗転中は不許可
						if(touch_card != null && !touch_card.Info.IsState(CardInfo.STATE.DIM))
						{
							//英雄
							if(touch_card.Info.UID == current_player.HeroCard.UID)
							{
								// Touching a different card moves the selection and hides the old
								// frame; touching the selected card again clears the selection.
								if(m_SelectCard == null ||
									m_SelectCard.Info.UID != touch_card.Info.UID)
								{
									// 前回選択しているカードのマーカーを非表示に
									// 選択したUIDに差し替える
									if(m_SelectCard != null)
									{
										SetSelectFrame( false, m_SelectCard );
									}
									m_SelectCard = touch_card;
								}
								// 同じカードを選択したら非選択にする
								else
								{
									SetSelectFrame( false, m_SelectCard );
									m_SelectCard = null;
								}
							}
							// 場のキャラクター
							for(int i=0; i<current_player.CharacterCard.Count; i++)
							{
								if(touch_card.Info.UID == current_player.CharacterCard[i].UID)
								{
									if(m_SelectCard == null ||
										m_SelectCard.Info.UID != touch_card.Info.UID)
									{
										// 前回選択しているカードのマーカーを非表示に
										// 選択したUIDに差し替える
										if(m_SelectCard != null)
										{
											SetSelectFrame( false, m_SelectCard );
										}
										m_SelectCard = touch_card;
									}
									// 同じカードを選択したら非選択にする
									else
									{
										SetSelectFrame( false, m_SelectCard );
										m_SelectCard = null;
									}
									break;
								}
							}
							// The frame is shown and DECIDE is enabled only while a card is
							// selected; otherwise the button goes back to INVALID.
							if(m_SelectCard != null)
							{
								SetSelectFrame( true, m_SelectCard );
								Field.Instance.m_FieldUI.SetNextButtonType
								(
									FieldUI.NEXT_TYPE.DECIDE
								);
							}
							else
							{
								Field.Instance.m_FieldUI.SetNextButtonType
								(
									FieldUI.NEXT_TYPE.INVALID
								);
							}
						}
					}
					// Confirming needs the Next click and a current selection; the state check
					// keeps a click from moving on from any other state.
					if( Field.Instance.m_IsNextClick &&
						m_SelectCard != null &&
						m_State == STATE.SELECT )
					{
						// 確認ウィンドウを非表示に
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

						// チェスクロック動作停止
						ChessClock.Instance.StopTime();

						m_State = STATE.DECIDE;
					}
					break;
				case STATE.DECIDE:
					// フェードアウト開始
					Field.Instance.m_FieldUI.FadeOut(
					()=>
					{
						// Hero
						current_player.HeroCard.Card.SetLayer( LayerMask.NameToLayer("Default"));
						current_player.HeroCard.SetState(CardInfo.STATE.DIM,false);
						current_player.HeroCard.IsUpdateParam = true;

						// 場のキャラクター
						for(int i=0; i<current_player.CharacterCard.Count; i++)
						{
							current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
							current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM,false);
							current_player.CharacterCard[i].IsUpdateParam = true;
						}

						SetSelectFrame( false, m_SelectCard );

						// フェードを非表示にする
						Field.Instance.m_FieldUI.SetFadeActive(false);
					},
					0.0f);

					// プレイログ更新
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						// The position and PosIndex saved here are what CONNECT_WAITING reads back
						// to find the same card on the other side.
						PlayLogInfo.Param[ (int)SKILL_PARAM_0728.SEELCT_POSITION ]	= (int)m_SelectCard.Info.Position;
						PlayLogInfo.Param[ (int)SKILL_PARAM_0728.SELECT_INDEX ] = m_SelectCard.Info.PosIndex;

						// プレイログに追加
						PlayLog.Instance.AddLog(PlayLogInfo);
					}

					m_State = STATE.UP_PARAM;
					break;
				case STATE.UP_PARAM:

					// The bonus is recorded as RUN so that the exit check or a turn-end PowerReset
					// can later remove the same 5000.
					ExecutedInfo ulti_info = new ExecutedInfo();
					ulti_info.CardInfo	= m_SelectCard.Info;
					ulti_info.State	= (int)EXE_STATE.RUN;
					ExecutedList.Add(ulti_info);

					BattleFieldPowerUp(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, m_SelectCard);
					m_State = STATE.EXEC;
					break;
				case STATE.EXEC:
					is_done = true;
					break;
				}
				return is_done;
			}

			public override void Stop()
			{
				// Jumping to EXEC makes the next Update report done without applying a bonus.
				m_State = STATE.EXEC;
			}

			public override void Reset()
			{
				// Reset leaves ExecutedList alone, so bonuses already applied stay tracked for
				// later removal.
				m_State = STATE.NONE;
			}

			public override bool IsPowerUpTarget(CardInfo info)
			{
				return IsExecutedListTarget(info, (int)EXE_STATE.RUN);
			}

			/// <summary>
			/// Removes 5000 from each RUN entry's card, then empties the whole list so the next
			/// turn starts with nothing tracked.
			/// </summary>
			private void PowerReset()
			{
				for(int i=0; i<ExecutedList.Count; i++)
				{
					switch(ExecutedList[i].State)
					{
					case (int)EXE_STATE.RUN:
						BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, ExecutedList[i].CardInfo.Card);
						break;
					}
				}
				ExecutedList.Clear();
			}
		}
	}
}
