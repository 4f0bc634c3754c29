/*
 * Runs a main-phase activated skill of a character card. It sends one life card to the drop area,
 * moves up to two cards chosen from the drop area into the energy zone, and then draws one card if
 * the energy zone holds both of two named characters. IsExecute readies the skill, Start records
 * the log and begins the life drop, and Update advances m_State once per call until it returns
 * true. The acting player picks cards through the shared selection list and logs them in
 * PlayLogInfo.Param, while the other side reads them from the log given to Start. For AI players,
 * SetAILog fills that log in advance, and IsUseAISkill scores the skill for the AI.
 */
using Battle;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Battle
{
	namespace Skill_0464
	{

		public class Activated : SkillBase
		{
			/// <summary>
			/// Param slots for this skill: the chosen count sits at 3, and chosen drop-area
			/// positions run from 4 onward, one per card.
			/// </summary>
			public enum SKILL_PARAM_0464
			{
				SELECT_NUM							= 3,
				SELECT_CHARACTER_INDEX_1			= 4,
				SELECT_CHARACTER_INDEX_2			= 5,
				SELECT_CHARACTER_INDEX_3			= 6,
			}

			enum STATE
			{
				NONE ,
				LIFE_DROP ,
				SELECT_IN ,
				DROP_SELECT ,
				DROP_SELECT_OUT ,
				ENERGY_MOVE ,
				MOVE_WAIT ,
				CONNECT_WAITING ,
				DRAW ,
				DRAW_WAIT ,
				END ,
			};

			/// <summary>
			/// Upper limit on cards moved, and also the size of m_SelectCard.
			/// </summary>
			const int						SELECT_NUM		= 2;

			STATE							m_State			= STATE.NONE;
			StateInfo						m_StateInfo		= null;

			int								m_SelectNum		= 0;

			/// <summary>
			/// Flow that sends life cards to the drop area; Start asks it for one card.
			/// </summary>
			LifeToDrop						m_LifeToDrop	= new LifeToDrop();

			int								m_MoveIndex		= 0;
			/// <summary>
			/// Counts finished energy-zone tweens; MOVE_WAIT compares it with m_SelectNum.
			/// </summary>
			int								m_SelectCnt		= 0;

			/// <summary>
			/// Reused between runs. Only the first m_SelectNum entries belong to the current run.
			/// </summary>
			Card[]							m_SelectCard	= new Card[ SELECT_NUM ];

			public Activated()
			{
			}

			public static SkillBase Create()
			{
				return new Activated();
			}

			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.ACTIVATED_MAIN;
			}

			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
			}
			
			public override bool IsPlayEffect()
			{
				return false;
			}
			
			public override bool IsRunning( Player current_player, Player target_player )
			{
				// Any state other than NONE, including END, counts as running until Stop or Reset.
				if( m_State == STATE.NONE )
				{
					return false;
				}
				return true;
			}
			
			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				// From NONE, the skill is ready only in the main phase, on its owner's turn, with
				// this card in the character zone. The state info is kept for later.
				if( m_State == STATE.NONE )
				{
					if( state_info.Phase != StateInfo.PHASE.MAIN )
					{	// フェイズが違う
						return SetReady( false );
					}
					if( !IsCurrentTurn( state_info, current_player ) )
					{	// ターンプレイヤーが違う
						return SetReady( false );
					}
					if( Info.Position != CardInfo.POSITION.CHARACTER )
					{	// キャラカード以外
						return SetReady( false );
					}
					
					m_StateInfo	= state_info;
					return SetReady( true );
				}
				
				// スキル終了フェイズかチェック
				if( !IsEndTurn( state_info ) )
				{
					// Once the skill has left NONE, IsExecute returns true only while IsEndTurn
					// holds for the state info; otherwise it clears readiness.
					return SetReady( false );
				}
				return true;
			}

			public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
			{
				if( m_State == STATE.NONE )
				{
					PlayLogInfo						= log;
					// For an AI acting player, its choices are written into the log here, before
					// any step reads Param.
					SetAILog( current_player, target_player, log );

					m_MoveIndex						= 0;

					SetReady( false );

					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						// With exactly one life card left, an empty choice is logged right away,
						// before the life drop: count 0 and all three index slots invalid.
						if( current_player.LifeCard.Count == 1 )
						{
							PlayLogInfo.Param[ (int)SKILL_PARAM_0464.SELECT_NUM							]	= 0;
							PlayLogInfo.Param[ (int)SKILL_PARAM_0464.SELECT_CHARACTER_INDEX_1			]	= CardInfo.INDEX_INVALID;
							PlayLogInfo.Param[ (int)SKILL_PARAM_0464.SELECT_CHARACTER_INDEX_2			]	= CardInfo.INDEX_INVALID;
							PlayLogInfo.Param[ (int)SKILL_PARAM_0464.SELECT_CHARACTER_INDEX_3			]	= CardInfo.INDEX_INVALID;
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
					}

					// Exactly one life card goes to the drop area before any card is chosen.
					m_LifeToDrop.StartFlow( 1 );
					m_State							= STATE.LIFE_DROP;
					return true;
				}
				// If Start is called while the skill is already running, it stops the skill and
				// refuses.
				Stop();
				return false;
			}
		
			public override bool Update( PhaseBase phase, Player current_player, Player target_player )
			{
				bool				ret	= false;

				switch( m_State )
				{
				case STATE.LIFE_DROP:
					if( m_LifeToDrop.UpdateFlow( phase, current_player, target_player ) )
					{
						m_State						= STATE.SELECT_IN;

						// Only the player who owns the log chooses; the other side takes its
						// choices from PlayLogInfo.
						if( !PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							m_State					= STATE.CONNECT_WAITING;
						}
					}
					break;

				case STATE.SELECT_IN:
					{
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

						{
							Field.Instance.m_SelectCardListFlow.TypeClear();
							// Between 0 and SELECT_NUM drop-area cards may be picked, restricted
							// by TARGET_IS_NOSKILL, so choosing none is allowed.
							Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
							Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_IS_NOSKILL );
							Field.Instance.m_SelectCardListFlow.MaxNum	= SELECT_NUM;
							Field.Instance.m_SelectCardListFlow.MinNum	= 0;
						}

						Field.Instance.m_HandScrollList.End();

						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );

						Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.DROP, null );
						
						m_State						= STATE.DROP_SELECT;
					}
					break;

				case STATE.DROP_SELECT:
					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
					}

					if( Field.Instance.m_SelectCardListFlow.Update() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

						Field.Instance.m_SelectCardListFlow.Out( () =>
						{
							// Both index slots are reset to INDEX_INVALID before the real choices
							// are written, so picking one card leaves slot 5 invalid.
							PlayLogInfo.Param[ (int)SKILL_PARAM_0464.SELECT_NUM							]	= 0;
							for( int i=0; i<SELECT_NUM; i++ )
							{
								PlayLogInfo.Param[ (int)SKILL_PARAM_0464.SELECT_CHARACTER_INDEX_1 + i	]	= CardInfo.INDEX_INVALID;
							}

							m_SelectNum	= Field.Instance.m_SelectCardListFlow.GetSelectNum();
							PlayLogInfo.Param[ (int)SKILL_PARAM_0464.SELECT_NUM ]		= m_SelectNum;

							for( int i=0; i<m_SelectNum; i++ )
							{
								m_SelectCard[ i ]	= Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
								Debug.Log( "SetLogIndex:" + m_SelectCard[ i ].Info.PosIndex );
								// PosIndex is the card's drop-area index, which CONNECT_WAITING
								// uses to find the same card.
								PlayLogInfo.Param[ (int)SKILL_PARAM_0464.SELECT_CHARACTER_INDEX_1 + i ]	= m_SelectCard[ i ].Info.PosIndex;
							}
							PlayLog.Instance.AddLog( PlayLogInfo );

							m_State	= STATE.ENERGY_MOVE;
						} );
						
						// No case handles DROP_SELECT_OUT, so Update returns false until the close
						// callback sets ENERGY_MOVE.
						m_State					= STATE.DROP_SELECT_OUT;
					}
					break;

				// 対人戦時のログ待ち
				case STATE.CONNECT_WAITING:
					{
						// Does not wait for a new log. It reads the log passed to Start at once,
						// clamping the count to 0..SELECT_NUM and skipping indices outside the
						// drop area.
						int		log_select_num	= Mathf.Clamp( PlayLogInfo.Param[ (int)SKILL_PARAM_0464.SELECT_NUM ], 0, SELECT_NUM );
						m_SelectNum				= 0;
						for( int i=0; i<log_select_num; i++ )
						{
							int		sel_idx			= PlayLogInfo.Param[ (int)SKILL_PARAM_0464.SELECT_CHARACTER_INDEX_1 + i ];
							if( sel_idx < 0 || sel_idx >= current_player.DropCard.Count ) continue;
							Card	card			= current_player.DropCard[ sel_idx ].Card;
							// IndexOf only looks at entries filled in this run. A card named twice
							// is taken once, and entries left from earlier runs are ignored.
							if( Array.IndexOf( m_SelectCard, card, 0, m_SelectNum ) >= 0 ) continue;
							m_SelectCard[ m_SelectNum ]	= card;
							m_SelectNum++;
						}
					}
					m_State						= STATE.ENERGY_MOVE;
					break;

				case STATE.ENERGY_MOVE:
					{
						m_SelectCnt				= 0;

						for( int i=0; i<m_SelectNum; i++ )
						{
							CardInfo	card	= m_SelectCard[ i ].Info;
							// Position is set immediately, while list membership changes only in
							// the tween callback. TrimList on the drop list runs after the whole
							// loop.
							card.Position		= CardInfo.POSITION.ENERGY;

							Vector3		pos		= Field.Instance.m_FieldUI.GetEnergyPos( m_SelectCard[ i ].Info.PlayerType );

							// Cards move one after another: card i starts at 0.2·i s, travels for
							// 0.3 s, then shrinks for 0.2 s. So the second card moves from 0.2 to
							// 0.5 s and finishes shrinking at 0.7 s.
							float		delay	= i * 0.2f;

							LeanTween.move( card.Card.gameObject, new Vector3( pos.x, pos.y, 0.0f ), 0.3f )
							.setDelay( delay )
							.setEase( LeanTweenType.easeOutQuad );

							LeanTween.scale( card.Card.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), 0.2f )
							.setDelay( 0.3f + delay )
							.setEase( LeanTweenType.easeOutQuad )
							.setOnComplete( () => {
								// Each callback captures its own card variable; it hides the card,
								// appends it to the energy list and counts one finished move.
								card.SetState( CardInfo.STATE.CONTROL, false );
								card.SetState( CardInfo.STATE.HIDE, true );
								card.Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
								current_player.AppendList( current_player.EnergyCard, card, null );
								Field.Instance.m_FieldUI.SetEnergyNumber( card.PosNum, card.PlayerType );
								m_SelectCnt++;
							});
						}

						current_player.TrimList( current_player.DropCard, CardInfo.POSITION.DROP );
						Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );

						m_State	= STATE.MOVE_WAIT;
					}
					break;

				case STATE.MOVE_WAIT:
					// Waits for every tween callback. With nothing chosen, m_SelectCnt and
					// m_SelectNum are both 0, and the step passes at once.
					if( m_SelectCnt >= m_SelectNum )
					{
						// The counter is set again from the full energy list once all moves are
						// done, since each callback only passed its own card's PosNum.
						Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, Info.PlayerType );
						m_State	= STATE.DRAW;
					}
					break;

				case STATE.DRAW:
					{
						// 条件確認
						bool		is_cond	= false;
						// エネルギーがいるかチェック
						{
							// The draw needs both named characters somewhere in the energy zone,
							// possibly on different cards. The scan stops as soon as both are
							// found.
							bool		is_energy_0	= false;
							bool		is_energy_1	= false;

							for( int i=0; i<current_player.EnergyCard.Count; i++ )
							{
								// 悟天
								if( CardTable.IsContainChar( current_player.EnergyCard[ i ].CharaID, "孫悟天" ) )
								{
									is_energy_0	= true;
								}
								// トランクス
								if( CardTable.IsContainChar( current_player.EnergyCard[ i ].CharaID, "トランクス" ) )
								{
									is_energy_1	= true;
								}

								if( is_energy_0 && is_energy_1 )
								{
									is_cond	= true;
									break;
								}
							}
						}
							
						if( is_cond )
						{
							// After one card is drawn, every hand card is renumbered and flagged
							// MOVE, and DRAW_WAIT waits for all of those flags to clear.
							current_player.Deck.Draw( current_player.HandCard, 1 );

							for( int i=0; i<current_player.HandCard.Count; i++ )
							{
								current_player.HandCard[ i ].PosIndex			= i;
								current_player.HandCard[ i ].PosNum				= current_player.HandCard.Count;
								current_player.HandCard[ i ].SetState( CardInfo.STATE.CONTROL, false );
								current_player.HandCard[ i ].SetState( CardInfo.STATE.MOVE, true );
							}
						
							Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType );

							// デッキチェック
							phase.CheckDeckOut( current_player, target_player );

							m_State			= STATE.DRAW_WAIT;
						}
						else
						{
							// Without both characters there is no draw, and END returns true on
							// the next call.
							m_State						= STATE.END;
						}
					}
					break;

				case STATE.DRAW_WAIT:
					{
						bool						is_in = false;
						for( int i=0; i<current_player.HandCard.Count; i++ )
						{
							if( current_player.HandCard[ i ].IsState( CardInfo.STATE.MOVE ) )
							{
								is_in = true;
								break;
							}
						}

						// 終了
						if( !is_in )
						{
							ret					= true;
							m_State				= STATE.END;
						}
					}
					break;

				case STATE.END:
					// END keeps returning true until Stop or Reset returns the skill to NONE.
					ret							= true;
					break;
				}

				return ret;
			}

			public override void Stop()
			{
				m_State							= STATE.NONE;
			}
			
			public override void Reset()
			{
				Stop();
			}

			public override void AutoSkillEvaluationData( Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data )
			{
				// Adds 5 points to the AI's card score when IsUseAISkill approves.
				if( IsUseAISkill( ai_player, target_player ) )
				{
					data.card_point	+= 5f;
				}
			}

			public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList( Player ai_player, Player target_player, bool is_last )
			{
				// Returns one evaluation entry worth 5 points, or null when IsUseAISkill rejects
				// the skill.
				if( IsUseAISkill( ai_player, target_player ) )
				{
					List<ThinkingRoutineBase.EvaluationData>	ret = new List<ThinkingRoutineBase.EvaluationData>();

					ThinkingRoutineBase.EvaluationData							data = new ThinkingRoutineBase.EvaluationData();
					data.SetDefault( ai_player );
					data.card_point	= 5f;
					ret.Add( data );

					return ret;
				}
				return null;
			}

			bool IsUseAISkill( Player ai_player, Player target_player )
			{
				int		count		= 0;
				// Drop-area cards are counted only when the AI has 6, 4 or 2 life cards. Any other
				// count, such as 5, leaves count at 0 and returns false. Otherwise at least two
				// cards with no skills are needed.
				switch( ai_player.LifeCard.Count )
				{
				case 6	: case 4	: case 2	:
					for( int i=0; i<ai_player.DropCard.Count; i++ )
					{
						if( ai_player.DropCard[ i ].SkillList.Count == 0 )
						{
							count++;
						}
					}
					break;
				}
				if( count >= 2 )
				{
					return true;
				}
				return false;
			}

			void SetAILog( Player current_player, Player target_player, PlayLogInfo log )
			{
				// Only fills the log when this player is the log's acting player and is
				// AI-controlled.
				if( log.LogStateInfo.PlayPlayerID == current_player.Info.ID )
				{
					if( current_player.IsAI() )
					{
						bool		sel_0	= false;
						bool		sel_1	= false;
						// カードチェック
						{
							// Records which of the two named characters already sit in the energy
							// zone. Because of the else-if, a card matching both names only sets
							// sel_0.
							for( int i=0; i<current_player.EnergyCard.Count; i++ )
							{
								// 悟天
								if( CardTable.IsContainChar( current_player.EnergyCard[ i ].CharaID, "孫悟天" ) )
								{
									sel_0	= true;
								}
								// トランクス
								else if( CardTable.IsContainChar( current_player.EnergyCard[ i ].CharaID, "トランクス" ) )
								{
									sel_1	= true;
								}
							}
						}
						int			count	= 0;
						{
							// For each name missing from energy, a drop card with no skills and
							// that name is written. The first name stops at its first match, while
							// the second loop writes every match.
							if( !sel_0 )
							{
								for( int i=0; i<current_player.DropCard.Count; i++ )
								{
									if( current_player.DropCard[ i ].SkillList.Count == 0 )
									{
										if( CardTable.IsContainChar( current_player.DropCard[ i ].CharaID, "孫悟天" ) )
										{
											log.Param[ (int)SKILL_PARAM_0464.SELECT_CHARACTER_INDEX_1 + count ]	= current_player.DropCard[ i ].PosIndex;
											count++;
											break;
										}
									}
								}
							}
							if( !sel_1 )
							{
								for( int i=0; i<current_player.DropCard.Count; i++ )
								{
									if( current_player.DropCard[ i ].SkillList.Count == 0 )
									{
										if( CardTable.IsContainChar( current_player.DropCard[ i ].CharaID, "トランクス" ) )
										{
											log.Param[ (int)SKILL_PARAM_0464.SELECT_CHARACTER_INDEX_1 + count ]	= current_player.DropCard[ i ].PosIndex;
											count++;
										}
									}
								}
							}
						}
						// 残りの選択
						if( count < SELECT_NUM )
						{
							// Remaining slots up to SELECT_NUM are filled with other drop cards
							// that have no skills, skipping positions already written.
							for( int i=0; i<current_player.DropCard.Count; i++ )
							{
								// 既に登録されている場合は飛ばす
								bool		is_param	= false;
								{
									for( int j=0; j<count; j++ )
									{
										if( log.Param[ (int)SKILL_PARAM_0464.SELECT_CHARACTER_INDEX_1 + j ] == current_player.DropCard[ i ].PosIndex )
										{
											is_param	= true;
											break;
										}
									}
								}
								if( is_param )
								{
									continue;
								}

								if( current_player.DropCard[ i ].SkillList.Count == 0 )
								{
									log.Param[ (int)SKILL_PARAM_0464.SELECT_CHARACTER_INDEX_1 + count ]		= current_player.DropCard[ i ].PosIndex;
									count++;
								}

								if( count == SELECT_NUM )
								{
									break;
								}
							}
						}

						// The logged count is always SELECT_NUM, even if fewer positions were
						// written.
						log.Param[ (int)SKILL_PARAM_0464.SELECT_NUM ]		= SELECT_NUM;
					}
				}
			}
		}
	}
}
