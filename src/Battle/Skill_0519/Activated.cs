/*
 * Runs an activated main-phase skill as a state machine that the caller drives by calling Update
 * repeatedly until it returns true. Start begins moving one life card to the drop zone. If the
 * hero card passes CardTable.IsFeatureBo_Jack, the playing side then picks up to one deck card
 * through the field's select list, confirms it, pays energy through EnergyPayFlow, discards a
 * character if the field is full, places the card and shuffles the deck. When PlayLog reports the
 * log is not the player's own, the UI is skipped and every choice is read back from
 * PlayLogInfo.Param slots and energy flags. For AI players, IsUseAISkill chooses a target and
 * SetAILog fills the log with those choices before play begins.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Battle
{
	namespace Skill_0519
	{
		/// <summary>
		/// 【起】自分のライフを1枚ドロップゾーンに置く。自分のリーダーが【ボージャック一味】なら、デッキからこのカード以外のエナジー枚数以下のコストの【ボージャック一味】のキャラを1枚まで選び、エナジーを支払って場に出してよい。その後デッキをシャッフルする。
		/// </summary>
		public class Activated : SkillBase
		{
			/// <summary>
			/// Passed to LifeToDrop.StartFlow as the number of life cards sent to the drop zone.
			/// </summary>
			private const int SELECT_NUM = 1;

			/// <summary>
			/// SysID excluded from deck choices, both in the selection list and in the AI candidate
			/// list.
			/// </summary>
			private readonly string IGNORE_CARD_ID = "519";

			/// <summary>
			/// Both flows are held for the object's lifetime and restarted per activation:
			/// StartFlow in Start, and Init in ENERGY_IN.
			/// </summary>
			private LifeToDrop m_LifeToDrop = new LifeToDrop();
			private PhaseBase.EnergyPayFlow m_EnergyPayFlow = new PhaseBase.EnergyPayFlow();

			/// <summary>
			/// Values index PlayLogInfo.Param, so the five slots this skill uses are Param[3] to
			/// Param[7].
			/// </summary>
			public enum SKILL_PARAM_0519
			{
				SELECT_CONFIRM = 3,
				SELECT_CHARACTER_NUM,
				SELECT_CHARACTER_INDEX,
				SELECT_DROP_NUM,
				SELECT_DROP_INDEX,
			}

			/// <summary>
			/// Stored in the SELECT_CONFIRM slot to record the player's answer to the energy-pay
			/// prompt.
			/// </summary>
			private enum SELECT_TYPE
			{
				NO	= 0,
				YES	= 1,
			}

			/// <summary>
			/// NONE means idle and every other value counts as running. TARGET_OUT and CONFIRM_WAIT
			/// have no case in Update, so the machine idles there until a UI callback changes
			/// m_State.
			/// </summary>
			private enum STATE
			{
				NONE = 0,
				LIFE_DROP,				//ライフをドロップゾーンに置く演出
				FADE,					//スキル保有者にスキルが発動したエフェクトを表示
				TARGET_SELECT,				//場に置くキャラカード選択
				TARGET_OUT,
				CONFIRM_FADE,				//確認ウインドウの表示
				CONFIRM,
				CONFIRM_WAIT,
				ENERGY_IN,				//エナジー捨てる演出開始
				ENERGY_SELECT,				//エナジー捨てる枚数選択
				ENERGY_SELECT_OUT,			//選択したエナジー退場演出
				CHARA_SET,				//デッキから場へ出す演出
				CHARA_DROP_WINDOW,
				CHARA_DROP_SELECT,			//摘めるキャラを選択
				CHARA_DROP,				//選択したキャラを摘む演出
				CHARA_DROP_MOVE,			//摘んだキャラの移動演出
				MOVE_WAIT,				//場に特殊キャラが出現する演出を待つ。
				CONNECT_WAITING,
				CLOSE,
				EXEC,					//デッキをシャッフル
				END,					//スキル効果終了
			}

			/// <summary>
			/// スキル状態
			/// </summary>
			private STATE m_State = STATE.NONE;

			/// <summary>
			/// Number of cards chosen from the deck (0 or 1), taken from the select list or from
			/// the log.
			/// </summary>
			private int m_SelectNum = 0;

			/// <summary>
			/// The deck card to put on the field. It is set in the TARGET_SELECT callback or
			/// rebuilt from the logged deck index in CONNECT_WAITING.
			/// </summary>
			private CardInfo m_SelectCard = null;

			/// <summary>
			/// Character chosen to go to the drop zone when the field is full. Taps toggle it, and
			/// it is cleared once the discard completes.
			/// </summary>
			private Card m_DropCard = null;

			/// <summary>
			/// AI用
			/// </summary>
			private int m_SelectDecIndex = 0;

			/// <summary>
			/// Written by IsUseAISkill together with m_SelectDecIndex. SetAILog marks this many
			/// energy cards for payment.
			/// </summary>
			private int m_SelectDecCost = 0;

			/// <summary>
			/// スキルの生成
			/// </summary>
			public static SkillBase Create()
			{
				return new Activated();
			}

			/// <summary>
			/// スキルの強制発動タイプの取得
			/// </summary>
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.ACTIVATED_MAIN;
			}

			/// <summary>
			/// スキルエフェクトの再生開始
			/// </summary>
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot() );
			}

			/// <summary>
			/// スキルエフェクトが再生中かどうか
			/// </summary>
			public override bool IsPlayEffect()
			{
				// True only during FADE, which always leaves on the same Update, so the effect
				// window lasts one step.
				return m_State == STATE.FADE;
			}

			/// <summary>
			/// スキルが実行中かどうか
			/// </summary>
			public override bool IsRunning( Player current_player, Player target_player )
			{
				//実行待ち以外は実行中扱い
				return m_State != STATE.NONE;
			}

			/// <summary>
			/// スキルを実行出来る状態かどうか
			/// </summary>
			public override bool IsExecute( StateInfo state_info,  Player current_player, Player target_player )
			{
				//実行前のみ
				if( m_State == STATE.NONE )
				{
					//メインフェイズ以外では実行出来ない
					if( state_info.Phase != StateInfo.PHASE.MAIN )
					{
						return SetReady( false );
					}

					//自分のターン以外では実行出来ない
					if( IsCurrentTurn( state_info, current_player ) == false )
					{
						return SetReady( false );
					}

					//キャラクター以外では実行出来ない
					if( this.Card.Info.Position != CardInfo.POSITION.CHARACTER )
					{
						return SetReady( false );
					}

					// Idle skills are ready only in the main phase, on the owner's turn, while the
					// card sits in the character zone.
					return SetReady( true );
				}
				else
				{
					//ターン終了以外では実行出来ない
					if( IsEndTurn( state_info ) == false )
					{
						// Once running, the ready flag is cleared unless the turn is ending.
						return SetReady( false );
					}
				}

				// Reached only while running at turn end: true is returned and the ready flag is
				// left as it is.
				return true;
			}

			/// <summary>
			/// スキルの強制発動開始
			/// </summary>
			public override bool Start( Player current_player, Player target_player, PlayLogInfo log)
			{
				// Start works only from NONE. Otherwise the skill is reset to NONE and false is
				// returned.
				if( m_State == STATE.NONE )
				{
					this.PlayLogInfo = log;
					// Must run before the log checks below, because for an AI player it pre-fills
					// the Param slots and energy flags.
					SetAILog(current_player, target_player, log);

					if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
					{
						// With exactly one life card, the player's log is written at once with no
						// character and no drop (indices -1), before the life card moves.
						if(current_player.LifeCard.Count == 1)
						{
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0519.SELECT_CHARACTER_NUM] = 0;
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0519.SELECT_CHARACTER_INDEX] = -1;
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0519.SELECT_DROP_NUM] = 0;
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0519.SELECT_DROP_INDEX] = -1;
							PlayLog.Instance.AddLog(this.PlayLogInfo);
						}
					}

					LifeToDrop _ltd = m_LifeToDrop;
					// Update polls this flow in LIFE_DROP until it reports completion.
					_ltd.StartFlow( SELECT_NUM );

					m_State = STATE.LIFE_DROP;

					// Cleared so the skill is not offered again while it runs.
					SetReady( false );
					return true;
				}

				Stop();
				return false;
			}

			/// <summary>
			/// スキルの更新
			/// </summary>
			public override bool Update( PhaseBase phase, Player current_player, Player target_player )
			{
				// Becomes true only in END, so one activation takes at least several Update calls.
				bool _is_end = false;
				switch( m_State )
				{
					case STATE.LIFE_DROP:
						{
							LifeToDrop _ltd = m_LifeToDrop;
							if(_ltd.UpdateFlow(phase, current_player, target_player) == true)
							{
								// The player's own log goes through the interactive FADE path.
								// Other logs go to CONNECT_WAITING, which replays recorded
								// choices.
								m_State = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) == true ? STATE.FADE : STATE.CONNECT_WAITING;
							}
						}
						break;
					case STATE.FADE:
						{
							if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
							{
								// NO is written first so that any path that logs without reaching
								// the confirm buttons records a refusal.
								this.PlayLogInfo.Param[(int)SKILL_PARAM_0519.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
							}

							// Without the hero feature, the log is written and the skill goes
							// straight to END, skipping the shuffle in EXEC.
							if (CardTable.IsFeatureBo_Jack(current_player.HeroCard.FeatureID) == true)
							{
								//「yesで出す」、「noで出さない」
								Field.Instance.m_FieldUI.SetConfirmWindowActive(true, null);
								Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
								Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
								Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);

								//デッキからの特殊キャラカード選択フローを開始
								Field.Instance.m_SelectCardListFlow.TypeClear();
								Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);					//選べる数
								Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_FEATURE);					//対象の特徴制限
								Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL);						//対象のコスト制限
								Field.Instance.m_SelectCardListFlow.MaxNum = 1;
								// MinNum 0 lets the player confirm with nothing chosen, which
								// leads to EXEC (shuffle only).
								Field.Instance.m_SelectCardListFlow.MinNum = 0;											//0～1から選択
								Field.Instance.m_SelectCardListFlow.AddTargetFeatureID("ボージャック一味");
								int energy = current_player.EnergyCard.Count;
								// Only cards costing at most the current energy count are listed;
								// for example, 3 energy cards allow costs 0 to 3.
								Field.Instance.m_SelectCardListFlow.TargetLevelBorder = current_player.EnergyCard.Count;				//このエナジーカードの枚数以下まで
								Field.Instance.m_SelectCardListFlow.AddIgnoreID(IGNORE_CARD_ID);	//このカードは除外
								// Lists the owner's cards in DECK position. Cards with
								// IGNORE_CARD_ID and cards lacking the feature string are filtered
								// out by the settings above.
								Field.Instance.m_SelectCardListFlow.In(phase, current_player, current_player.HeroCard.PlayerType, CardInfo.POSITION.DECK,null);
								m_State = STATE.TARGET_SELECT;
							}
							else
							{
								if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
								{
									PlayLog.Instance.AddLog(this.PlayLogInfo);
								}
								m_State = STATE.END;
							}
						}
						break;
					case STATE.TARGET_SELECT:
						{
							// Runs the owner's chess clock while the player is choosing. It is
							// stopped once the list reports a decision.
							if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true )
							{
								SingletonMonoBehaviour<ChessClock>.Instance.CountStart( this.Info.PlayerType );
							}

							if (Field.Instance.m_SelectCardListFlow.Update())
							{
								SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
								Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
								// Out runs this callback when the list finishes closing.
								// TARGET_OUT, set right after, keeps Update idle until then.
								Field.Instance.m_SelectCardListFlow.Out(delegate(){
									m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
									this.PlayLogInfo.Param[(int)SKILL_PARAM_0519.SELECT_CHARACTER_NUM] = m_SelectNum;
									if (m_SelectNum > 0)
									{
										m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(0).Info;
										// The deck PosIndex is logged so CONNECT_WAITING can index
										// the deck list with it on replay.
										this.PlayLogInfo.Param[(int)SKILL_PARAM_0519.SELECT_CHARACTER_INDEX] = m_SelectCard.PosIndex;
										m_State = STATE.CONFIRM_FADE;
									}
									else
									{
										if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
										{
											PlayLog.Instance.AddLog(this.PlayLogInfo);
										}
										// Choosing nothing writes the log here and skips straight
										// to the shuffle.
										m_State = STATE.EXEC;
									}
								});
								m_State = STATE.TARGET_OUT;
							}
						}
						break;
					case STATE.CONNECT_WAITING:
						{
							// Replay path. For example, confirm YES, count 1 and index 5 make
							// m_SelectCard deck[5] and go to ENERGY_IN. A NO or a count of 0 only
							// shuffles.
							if (CardTable.IsFeatureBo_Jack(current_player.HeroCard.FeatureID) == true)
							{
								if (this.PlayLogInfo.Param[(int)SKILL_PARAM_0519.SELECT_CONFIRM] == (int)SELECT_TYPE.YES)
								{
									m_SelectNum = this.PlayLogInfo.Param[(int)SKILL_PARAM_0519.SELECT_CHARACTER_NUM];
									if (m_SelectNum > 0)
									{
										List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
										int deck_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0519.SELECT_CHARACTER_INDEX];
										// Assumes the deck list order matches the PosIndex values
										// at recording time.
										m_SelectCard = deck[deck_index];
										m_State = STATE.ENERGY_IN;
									}
									else
									{
										m_State = STATE.EXEC;
									}
								}
								else
								{
									m_State = STATE.EXEC;
								}
							}
							else
							{
								m_State = STATE.END;
							}
						}
						break;
					case STATE.CONFIRM_FADE:
						{
							Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);

							// Dims the field behind the energy-pay confirmation window shown in
							// CONFIRM.
							Field.Instance.m_FieldUI.FadeIn(0.4f);
							m_State = STATE.CONFIRM;
						}
						break;
					case STATE.CONFIRM:
						{
							Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Energy_Pay"));
							Field.Instance.m_FieldUI.SetConfirmWindowActive(true, null);
							Field.Instance.m_FieldUI.SetConfirmButtonActive(true);

                            if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true )
                            {
                                SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
                            }

							// Red button: records NO, writes the log at once and closes via CLOSE.
							// Blue button: records YES, and the log is written later in CHARA_SET.
							Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(delegate(){
								//noで出さない
                                SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
								this.PlayLogInfo.Param[(int)SKILL_PARAM_0519.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
								PlayLog.Instance.AddLog(this.PlayLogInfo);
								m_State = STATE.CLOSE;
							});
							Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(delegate(){
								//yesで出す
                                SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
								Field.Instance.m_FieldUI.FadeOut(null, 0.0f);
								this.PlayLogInfo.Param[(int)SKILL_PARAM_0519.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;
								m_State = STATE.ENERGY_IN;
							});

							// CONFIRM_WAIT has no case, so the buttons are the only way out of it.
							m_State = STATE.CONFIRM_WAIT;
						}
						break;
					case STATE.ENERGY_IN:
						{
							// The playing side hides the confirm UI and passes no log to Init. The
							// other side passes PlayLogInfo to Init.
							if (this.StateInfo.IsPlayPlayer() == true)
							{
								//ボタン非表示にする
								Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
								Field.Instance.m_FieldUI.SetConfirmButtonActive(false);

								m_EnergyPayFlow.Init(phase, current_player, current_player.HeroCard.PlayerType, m_SelectCard, m_SelectCard.Card, true, null);
							}
							else
							{
								m_EnergyPayFlow.Init(phase, current_player, current_player.HeroCard.PlayerType, m_SelectCard, m_SelectCard.Card, true, this.PlayLogInfo);
							}

							m_State = STATE.ENERGY_SELECT;
						}
						break;
					case STATE.ENERGY_SELECT:
						{
							if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true)
							{
								SingletonMonoBehaviour<ChessClock>.Instance.CountStart( this.Info.PlayerType );
							}

							bool _is_next = Field.Instance.m_IsNextClick;

							// The next-button click is forwarded each frame, and the flow reports
							// COMPLETE when payment is finished.
							PhaseBase.EnergyPayFlow.ENERGY_PAY _energy_pay = m_EnergyPayFlow.Update(_is_next, false);
							if (_energy_pay == PhaseBase.EnergyPayFlow.ENERGY_PAY.COMPLETE)
							{
                                SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

								if ( this.StateInfo.IsPlayPlayer() == true )
								{
									//エナジーカードを記録
									for( int i = 0; i < current_player.EnergyCard.Count; i++ )
									{
										if( current_player.EnergyCard[i].Position == CardInfo.POSITION.DROP )
										{
											this.PlayLogInfo.SetFlag(i, true);
										}
									}
								}

								// A full field forces a discard. The playing side picks it through
								// the UI, and the other side uses the logged SELECT_DROP_INDEX.
								if (current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
								{
									if (this.StateInfo.IsPlayPlayer() == true)
									{
										m_State = STATE.CHARA_DROP_WINDOW;
									}
									else
									{
										int drop_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0519.SELECT_DROP_INDEX];
										m_DropCard = current_player.CharacterCard[drop_index].Card;
										m_State = STATE.CHARA_DROP;
									}
								}
								else
								{
									m_State = STATE.CHARA_SET;
								}
							}
						}
						break;
					case STATE.CHARA_DROP_WINDOW:
						{
							//メッセージ
							m_SelectCard.SetState(CardInfo.STATE.SELECT, false);
							// Lifts and shrinks the card being placed so it stays visible while a
							// character is chosen.
							m_SelectCard.Card.SetMoveTween(new Vector3(0.0f, 75.0f, -250.0f), 0.3f);
							m_SelectCard.Card.SetScaleTween(new Vector3(0.7f, 0.7f, 0.7f), 0.3f);

							Field.Instance.m_FieldUI.FadeIn(0.4f);
							Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Drop_Battle"));
							Field.Instance.m_FieldUI.SetConfirmWindowActive( true, null );
							Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false );

							//全キャラを最前列に表示
							for (int i = 0; i < current_player.CharacterCard.Count; i++)
							{
								// Characters are drawn on the BattleTop layer above the fade. They
								// return to Default in CHARA_DROP_MOVE.
								current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
							}
							m_DropCard = null;

							m_State = STATE.CHARA_DROP_SELECT;
						}
						break;
					case STATE.CHARA_DROP_SELECT:
						{
							if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true )
							{
								SingletonMonoBehaviour<ChessClock>.Instance.CountStart( this.Info.PlayerType );
							}

							//カードの選択
							{
								TouchScreen.TouchInfo tinfo = TouchScreen.Instance.GetTouchInfo(0);
								TouchScreen.TouchState state = tinfo.state;

								switch (state)
								{
									case TouchScreen.TouchState.Began: break;
									case TouchScreen.TouchState.Moved: break;
									case TouchScreen.TouchState.Ended:
										{
											Card card = GetTouchCard(tinfo.pos);
											if (card != null)
											{
												for (int i = 0; i < current_player.CharacterCard.Count; i++)
												{
													if (card.Info.UID == current_player.CharacterCard[i].UID)
													{
														// Tapping the currently chosen card again clears the
														// choice. Tapping another character moves the frame
														// to it.
														Card new_card = m_DropCard != null && m_DropCard.Info.UID == card.Info.UID ? null : card;
														if (new_card != null)
														{
															//全てのカードの選択フレーム表示
															if (m_DropCard != null)
															{
																SetSelectFrame(false, m_DropCard);
															}
															SetSelectFrame(true, new_card);
															m_DropCard = new_card;
														}
														else
														{
															//全てのカードの選択フレーム表示
															SetSelectFrame(false, m_DropCard);
															m_DropCard = new_card;
														}
														break;
													}
												}
												// The decide button is usable only while a character
												// is chosen.
												Field.Instance.m_FieldUI.SetNextButtonType(m_DropCard != null ? FieldUI.NEXT_TYPE.DECIDE : FieldUI.NEXT_TYPE.INVALID, false);
											}
										}
										break;
								}
							}

							// Leaving this state needs both a next click and a chosen character.
							if (Field.Instance.m_IsNextClick == true && m_DropCard != null)
							{
								//選択フレーム非表示
								Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
								SetSelectFrame(false, m_DropCard);
								Field.Instance.m_FieldUI.FadeOut(null, 0.0f);
								SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
								m_State = STATE.CHARA_DROP;
							}
						}
						break;
					case STATE.CHARA_DROP:
						{
							//摘んだカードを演出
							m_DropCard.Info.SetState(CardInfo.STATE.CONTROL, false);
							// Appends to the end of the drop pile; for example, with 7 dropped
							// cards it gets PosIndex 7 and PosNum 8.
							m_DropCard.Info.Position = CardInfo.POSITION.DROP;
							m_DropCard.Info.PosIndex = current_player.DropCard.Count;
							m_DropCard.Info.PosNum = current_player.DropCard.Count + 1;
							m_DropCard.Info.SetState(CardInfo.STATE.SELECT, false);
							m_DropCard.Info.SetState(CardInfo.STATE.REST, false);
							m_DropCard.Info.SetState(CardInfo.STATE.MOVE, true);

							int pos_index = 0;
							// Remaining characters are renumbered from 0. PosNum is count minus 1
							// because the discarded card is still in the list.
							for (int i = 0; i < current_player.CharacterCard.Count; i++)
							{
								if (current_player.CharacterCard[i].Position == CardInfo.POSITION.CHARACTER)
								{
									current_player.CharacterCard[i].PosIndex = pos_index++;
									current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count - 1;
									current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
								}
							}

							m_State = STATE.CHARA_DROP_MOVE;
						}
						break;
					case STATE.CHARA_DROP_MOVE:
						{
							//摘んだカードのドロップゾーン移動演出待ち
							bool _is_move = false;
							// Waits until no character is still moving.
							for (int i = 0; i < current_player.CharacterCard.Count; i++)
							{
								if (current_player.CharacterCard[i].IsState(CardInfo.STATE.MOVE))
								{
									_is_move = true;
									break;
								}
							}

							if (_is_move == false)
							{
								//レイヤー戻す
								for (int i = 0; i < current_player.CharacterCard.Count; i++)
								{
									current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
								}

								// For example, 5 listed characters (including the discarded one)
								// and 1 selected card record 2.
								this.PlayLogInfo.Param[(int)SKILL_PARAM_0519.SELECT_DROP_NUM] = current_player.CharacterCard.Count + m_SelectNum - 4;
								// Records the discarded card's index in CharacterCard before it is
								// trimmed out. This is the index the replay branch reads in
								// ENERGY_SELECT.
								for (int i = 0; i < current_player.CharacterCard.Count; i++)
								{
									if (current_player.CharacterCard[i].Position == CardInfo.POSITION.DROP)
									{
										this.PlayLogInfo.Param[(int)SKILL_PARAM_0519.SELECT_DROP_INDEX] = i;
										break;
									}
								}

								// The drop-zone count is pushed to the field UI between the append
								// and the trim of the character list.
								current_player.AppendList(current_player.DropCard, current_player.CharacterCard, CardInfo.POSITION.DROP, null);
								Field.Instance.DropParamUpdate( current_player.DropCard.Count, this.Info.PlayerType );
								current_player.TrimList(current_player.CharacterCard, CardInfo.POSITION.CHARACTER);
								m_DropCard = null;
								m_State = STATE.CHARA_SET;
							}
						}
						break;
					case STATE.CHARA_SET:
						{
							// Steps the payment flow once more with the next flag forced on.
							PhaseBase.EnergyPayFlow.ENERGY_PAY _energy_pay = m_EnergyPayFlow.Update(true, false);

							m_SelectCard.AddActionLog( this.Info, CardInfo.ACT_TYPE.PLACE_BATTLE );

							m_SelectCard.SetState(CardInfo.STATE.CONTROL, false);
							// The card's position changes to CHARACTER before it is appended to
							// the character list.
							m_SelectCard.Position = CardInfo.POSITION.CHARACTER;
							//場に移動
							current_player.AppendList(current_player.CharacterCard, m_SelectCard, null);

							//カードが移動できるようにする
							for (int i = 0; i < current_player.CharacterCard.Count; i++)
							{
								current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
							}

							//デッキが空なら補完
							if (m_SelectNum > 0)
							{
								phase.CheckDeckOut( current_player, target_player );
							}

							//デッキの再配布
							List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
							for (int i = 0; i < deck.Count; i++)
							{
								deck[i].PosIndex = i;
								deck[i].PosNum = deck.Count;
								deck[i].SetState(CardInfo.STATE.MOVE, true);
								deck[i].SetState(CardInfo.STATE.CONTROL, false);
							}
							Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(true), this.Info.PlayerType );
							
							// The playing side writes its log here, on the YES path, after
							// placement.
							if( this.StateInfo.IsPlayPlayer() == true )
							{
								PlayLog.Instance.AddLog(this.PlayLogInfo);
							}

							m_State = STATE.MOVE_WAIT;
						}
						break;
					case STATE.MOVE_WAIT:
						{
							//場が動き終わるまで待ち
							bool _is_move = false;
							for (int i = 0; i < current_player.CharacterCard.Count; i++)
							{
								if (current_player.CharacterCard[i].IsState(CardInfo.STATE.MOVE))
								{
									_is_move = true;
									break;
								}
							}

							if (_is_move == false)
							{
								// After the field settles, paid energy cards in DROP position move
								// to the drop pile, using the same append and trim pattern as the
								// discarded character.
								current_player.AppendList( current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP, null );
								Field.Instance.DropParamUpdate( current_player.DropCard.Count, this.Info.PlayerType );
								current_player.TrimList( current_player.EnergyCard, CardInfo.POSITION.ENERGY );
								Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, this.Info.PlayerType );

								for( int i = 0; i < current_player.DropCard.Count; i++ )
								{
									current_player.DropCard[i].SetState(CardInfo.STATE.MOVE, true);
								}

								//演出
								EffectManager.Instance.Play( EffectManager.EFFECT.AURA_BATTLE, m_SelectCard.Card.gameObject, m_SelectCard.Card.GetCardEffectRot() );
								DSM.Play("SE","18_cardset");

								m_State = STATE.EXEC;
							}
						}
						break;
					case STATE.CLOSE:
						{
							//noで出さない
							Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
							Field.Instance.m_FieldUI.SetConfirmButtonActive( false );	//抜けた後も残ってしまう場合があるので、保険
							Field.Instance.m_FieldUI.SetConfirmWindowActive( false, null );	//抜けた後も残ってしまう場合があるので、保険

							m_State = STATE.EXEC;
						}
						break;
					case STATE.EXEC:
						{
							//デッキ移動をしているなら待つ
							if( IsDeckMove( current_player ) == true )
							{
								break;
							}

							//デッキをシャッフル
							current_player.Deck.Shuffle();
							m_State = STATE.END;
						}
						break;
					case STATE.END:
						{
							//終了
							_is_end = true;
						}
						break;
				}
				// Returns false until END is reached, so the caller keeps calling Update each
				// frame.
				return _is_end;
			}

			/// <summary>
			/// スキルの強制発動停止
			/// </summary>
			public override void Stop()
			{
				// Only the state is reset; the other fields keep stale values until the next
				// activation overwrites them.
				m_State = STATE.NONE;
			}

			/// <summary>
			/// スキルのリセット処理
			/// </summary>
			public override void Reset()
			{
				Stop();
			}

			/// <summary>
			/// AI用のスキル発動時の評価値
			/// </summary>
			public override void AutoSkillEvaluationData(Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data)
			{
				if (IsUseAISkill(ai_player, target_player) == true)
				{
					// Adds one point when the AI rule below would use the skill.
					data.card_point++;
				}
			}

			/// <summary>
			/// AI用のスキル発動時のデータリスト生成
			/// </summary>
			public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList(Player ai_player, Player target_player, bool is_last)
			{
				List<ThinkingRoutineBase.EvaluationData> ed_list = new List<ThinkingRoutineBase.EvaluationData>();
				if (IsUseAISkill(ai_player, target_player) == true)
				{
					ThinkingRoutineBase.EvaluationData add_ed = new ThinkingRoutineBase.EvaluationData();
					add_ed.SetDefault(ai_player);
					// A single entry with a fixed score of 5. When the skill would not be used,
					// null is returned instead of an empty list.
					add_ed.card_point = 5.0f;
					ed_list.Add(add_ed);
					return ed_list;
				}
				return null;
			}

			/// <summary>
			/// Besides the yes/no answer, this sets m_SelectDecIndex and m_SelectDecCost, which
			/// SetAILog later reads.
			/// </summary>
			private bool IsUseAISkill(Player ai_player, Player target_player)
			{
				//もしキャラ場がいっぱいだったら、スキルを使わない
				if (ai_player.CharacterCard.Count == Defines.CHARA_PLACE_MAX)
				{
					return false;
				}

				//ライフが4以上か2ならスキルを使う
				if (ai_player.LifeCard.Count >= 4 ||
					ai_player.LifeCard.Count == 2)
				{
					// Candidates are feature-matching deck cards other than IGNORE_CARD_ID with
					// cost at most the AI's energy count.
					List<CardInfo> good_card_list = new List<CardInfo>();
					List<CardInfo> deck = ai_player.Deck.GetCard(CardInfo.POSITION.DECK);
					for (int i = 0; i < deck.Count; i++)
					{
						if (deck[i].SysID == IGNORE_CARD_ID)
						{
							continue;
						}

						bool _is_feature_ok = false;
						if (CardTable.IsContainFeature(deck[i].FeatureID, "ボージャック一味") == true)
						{
							_is_feature_ok = true;
						}

						if (_is_feature_ok == true &&
							deck[i].Cost <= ai_player.EnergyCard.Count)
						{
							good_card_list.Add(deck[i]);
						}
					}

					bool is_cost2 = false;
					// Tracks the highest power among the opponent's unbroken characters; for
					// example, 3000 and 5000 give 5000. is_cost2 is set if any of them costs 2 or
					// less.
					int is_max_power = 0;
					for (int i = 0; i < target_player.CharacterCard.Count; i++)
					{
						if (target_player.CharacterCard[i].IsState(CardInfo.STATE.BREAK_DONE) == false)
						{
							if (is_max_power == 0 ||
								is_max_power < target_player.CharacterCard[i].Power)
							{
								is_max_power = target_player.CharacterCard[i].Power;
							}

							if (target_player.CharacterCard[i].Cost <= 2)
							{
								is_cost2 = true;
							}
						}
					}

					// Candidates are tried by SysID in fixed order, and the first match wins:
					// "517", then "518" (power at least the opponent's best), then "515" (opponent
					// best power nonzero), then "520" (opponent has a cost-2-or-less character).
					for( int i = 0; i < good_card_list.Count; i++ )
					{
						if (good_card_list[i].SysID == "517" && is_max_power <= good_card_list[i].Power)
						{
							m_SelectDecIndex = good_card_list[i].PosIndex;
							m_SelectDecCost = good_card_list[i].Cost;
							return true;
						}
					}

					for (int i = 0; i < good_card_list.Count; i++)
					{
						if (good_card_list[i].SysID == "518" && is_max_power <= good_card_list[i].Power)
						{
							m_SelectDecIndex = good_card_list[i].PosIndex;
							m_SelectDecCost = good_card_list[i].Cost;
							return true;
						}
					}

					for (int i = 0; i < good_card_list.Count; i++)
					{
						if (good_card_list[i].SysID == "515" && is_max_power != 0)
						{
							m_SelectDecIndex = good_card_list[i].PosIndex;
							m_SelectDecCost = good_card_list[i].Cost;
							return true;
						}
					}

					for (int i = 0; i < good_card_list.Count; i++)
					{
						if (good_card_list[i].SysID == "520" && is_cost2 == true)
						{
							m_SelectDecIndex = good_card_list[i].PosIndex;
							m_SelectDecCost = good_card_list[i].Cost;
							return true;
						}
					}
				}
				return false;
			}

			private void SetAILog(Player current_player, Player target_player, PlayLogInfo log)
			{
				// Applies only when the log belongs to this AI player, and it pre-answers YES with
				// one card.
				if (log.LogStateInfo.PlayPlayerID == current_player.Info.ID && current_player.IsAI() == true)
				{
					log.Param[(int)SKILL_PARAM_0519.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;
					log.Param[(int)SKILL_PARAM_0519.SELECT_CHARACTER_NUM] = 1;
					log.Param[(int)SKILL_PARAM_0519.SELECT_CHARACTER_INDEX] = m_SelectDecIndex;

					// Greedy choice: for each point of cost, flags the unflagged energy card with
					// the highest energy_score. For example, cost 2 and scores [1, 4, 3] flag
					// index 1, then index 2. Ties keep the lower index because the comparison is
					// strict.
					for (int i = 0; i < m_SelectDecCost; i++ )
					{
						//1枚ずつ更新
						float _max_point = -1.0f;
						int _max_point_index = 0;
						for (int j = 0; j < current_player.EnergyCard.Count; j++)
						{
							if (log.IsFlag(j) == true)
							{
								continue;
							}

							AICardScoreData set_data = Field.Instance.m_MissionData.GetAICardScore(current_player.EnergyCard[j].SysID);
							if (_max_point < set_data.energy_score)
							{
								_max_point = set_data.energy_score;
								_max_point_index = j;
							}
						}
						log.SetFlag(_max_point_index, true);
					}
				}
			}
		}
	}
}
