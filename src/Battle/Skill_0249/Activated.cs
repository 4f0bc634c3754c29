/*
 * Main-phase activated skill that drops one life card through LifeToDrop. If the hero's Color is
 * "2", the player may then pick zero to three different skill-less characters from their drop
 * pile, which are tweened into the energy area. Update runs LIFE_DROP first. The player's own log
 * then goes SELECT_IN, DROP_SELECT, DROP_SELECT_OUT, while other logs go through CONNECT_WAITING;
 * both paths join at ENERGY_MOVE, MOVE_WAIT and END. PlayLogInfo.Param slot 3 holds the count and
 * slots 4 to 6 the drop-pile indexes, with -1 for unused. On the player's own path the log is sent
 * exactly once, from Start, SELECT_IN or the selection's Out callback.
 */
using UnityEngine;
using System;

namespace Battle.Skill_0249
{
	public class Activated : SkillBase
	{
		private enum STATE
		{
			NONE,
			
			LIFE_DROP,
			
			SELECT_IN,
			DROP_SELECT,
			DROP_SELECT_OUT,
			ENERGY_MOVE,
			MOVE_WAIT,
			
			CONNECT_WAITING,
			
			END,
		}
		
		/// <summary>
		/// SELECT_CHARACTER_INDEX_1 + i addresses slots 4, 5 and 6 for i from 0 to 2.
		/// </summary>
		public enum SKILL_PARAM_0249 {
			SELECT_NUM				= 3,
			SELECT_CHARACTER_INDEX_1	= 4,
			SELECT_CHARACTER_INDEX_2	= 5,
			SELECT_CHARACTER_INDEX_3	= 6,
		}
		
		/// <summary>
		/// Upper bound on picks and the length of m_SelectCard. CONNECT_WAITING clamps the logged
		/// count to this value so a larger number cannot overrun the array.
		/// </summary>
		const int SELECT_NUM					= 3;

		STATE						m_State;
		StateInfo					m_StateInfo;
		int							m_SelectNum;
		int							m_MoveIndex;
		/// <summary>
		/// Counts finished tweens. MOVE_WAIT compares it with m_SelectNum to know when every card
		/// has arrived.
		/// </summary>
		int							m_SelectCnt;
		/// <summary>
		/// Set when Start has already sent the log, so LIFE_DROP ends the skill instead of opening
		/// the selection.
		/// </summary>
		bool						m_IsLogSent;
		Card[]						m_SelectCard		= new Card[SELECT_NUM];
		
		LifeToDrop					m_LifeToDrop		= new LifeToDrop();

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
		
		//エフェクト再生
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		public override bool IsPlayEffect()
		{
			return false;
		}

		//発動中
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE ) {
				return true;
			}
			
			return false;
		}
		
		//発動可能
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE ) {
				if( state_info.Phase != global::Battle.StateInfo.PHASE.MAIN ) {
					return SetReady( false );
				}
				
				if( IsCurrentTurn( state_info, current_player ) == false ) {
					return SetReady( false );
				}

				if( Info.Position != CardInfo.POSITION.CHARACTER ) {
					return SetReady( false );
				}
				
				m_StateInfo = state_info;
				
				return SetReady( true );
			}

			// After Start, the skill reports true only once IsEndTurn holds; before that it
			// reports false through SetReady.
			if( IsEndTurn( state_info ) == false ) {
				return SetReady( false );
			}
			
			return true;
		}
		
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE ) {
				
				//プレイログ情報
				PlayLogInfo = log;
				
				// The per-activation counters are reset here because the same instance is reused
				// for later activations.
				m_MoveIndex = 0;
				m_IsLogSent = false;

				SetReady( false );
				
				if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true ) {
					// With one life card, the log is sent right away with no selections, before
					// the life drop; the skill then ends after the drop without SELECT_IN.
					if( current_player.LifeCard.Count == 1 ) {
						PlayLogInfo.Param[ (int)SKILL_PARAM_0249.SELECT_NUM ]			= 0;
						PlayLogInfo.Param[ (int)SKILL_PARAM_0249.SELECT_CHARACTER_INDEX_1 ]	= -1;
						PlayLogInfo.Param[ (int)SKILL_PARAM_0249.SELECT_CHARACTER_INDEX_2 ]	= -1;
						PlayLogInfo.Param[ (int)SKILL_PARAM_0249.SELECT_CHARACTER_INDEX_3 ]	= -1;
						
						PlayLog.Instance.AddLog( PlayLogInfo );
						m_IsLogSent = true;
					}
				}
				
				// Exactly one life card is dropped.
				m_LifeToDrop.StartFlow( 1 );
				
				m_State = STATE.LIFE_DROP;
				
				return true;
			} else {
				Stop();
			}
			
			return false;
		}
		
		
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;
			
			switch( m_State ) {
				
				case STATE.LIFE_DROP:
					if( m_LifeToDrop.UpdateFlow( phase, current_player, target_player ) == true ) {
						
						// A log that is not the player's own skips the UI and rebuilds the
						// selection from the logged parameters in CONNECT_WAITING.
						bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						
						if( is_play_player_log == true ) {
							m_State = m_IsLogSent ? STATE.END : STATE.SELECT_IN;
							
						} else {
							m_State = STATE.CONNECT_WAITING;
						}
					}
				break;
				
				
				case STATE.SELECT_IN:
					// With a hero Color other than "2", the selection is skipped. The log records
					// count 0 and -1 in all three index slots, is sent, and the skill ends.
					if( current_player.HeroCard.Color != "2" ) {
						PlayLogInfo.Param[ (int)SKILL_PARAM_0249.SELECT_NUM ]	= 0;
						for( int i = 0; i < SELECT_NUM; ++i ) {
							PlayLogInfo.Param[ (int)SKILL_PARAM_0249.SELECT_CHARACTER_INDEX_1 + i ]	= -1;
						}

						PlayLog.Instance.AddLog( PlayLogInfo );
						m_State = STATE.END;
						break;
					}
					
					Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( true, null );
					
					// Clears earlier rules, then allows 0 to 3 picks of distinct, skill-less
					// characters from this player's drop pile.
					Field.Instance.m_SelectCardListFlow.TypeClear();
					Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
					Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_DIFF_CHARA );
					Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_IS_NOSKILL );
					Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
					Field.Instance.m_SelectCardListFlow.MinNum = 0;

					Field.Instance.m_HandScrollList.End();
					
					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );

					global::Battle.Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.DROP );

					m_State = STATE.DROP_SELECT;
				break;
				
				
				case STATE.DROP_SELECT:
					//タイマー動作中でないなら開始
					if( SingletonMonoBehaviour< ChessClock >.Instance.IsStop() ) {
						SingletonMonoBehaviour< ChessClock >.Instance.CountStart( Info.PlayerType );
					}
					
					if( Field.Instance.m_SelectCardListFlow.Update() == true ) {
						//タイマーを止める
						SingletonMonoBehaviour< ChessClock >.Instance.StopTime();
		
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false, null );
						
						// The callback first resets every slot so that slots past the pick count
						// hold -1. For example, two picks give count 2, two indexes in slots 4 and
						// 5, and -1 in slot 6. It then copies the picks and sends the log.
						Field.Instance.m_SelectCardListFlow.Out(delegate() {
							PlayLogInfo.Param[ (int)SKILL_PARAM_0249.SELECT_NUM ]	= 0;
							for( int i = 0; i < SELECT_NUM; ++i ) {
								PlayLogInfo.Param[ (int)SKILL_PARAM_0249.SELECT_CHARACTER_INDEX_1 + i ]	= -1;
							}
							
							m_SelectNum	= Field.Instance.m_SelectCardListFlow.GetSelectNum();
							PlayLogInfo.Param[ (int)SKILL_PARAM_0249.SELECT_NUM ]	= m_SelectNum;
							for( int i = 0; i < m_SelectNum; ++i) {
								m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
								Debug.Log( "SetLogIndex:" + m_SelectCard[i].Info.PosIndex );
								
								PlayLogInfo.Param[ (int)SKILL_PARAM_0249.SELECT_CHARACTER_INDEX_1 + i ]	= m_SelectCard[i].Info.PosIndex;
							}
							
							PlayLog.Instance.AddLog( PlayLogInfo );

							m_State = STATE.ENERGY_MOVE;
						});
						
						// DROP_SELECT_OUT has no case in Update, so Update does nothing while in
						// that state.
						m_State = STATE.DROP_SELECT_OUT;
					}
				break;
				
				
				case STATE.CONNECT_WAITING:
					
					// Replays the logged picks, taking at most three and skipping indexes outside
					// DropCard, so m_SelectNum can be smaller than the logged count. For example,
					// a logged count of 2 with indexes 1 and 9 over a 4-card pile yields one card.
					int log_select_num	= PlayLogInfo.Param[ (int)SKILL_PARAM_0249.SELECT_NUM ];
					m_SelectNum	= 0;
					for( int i = 0; i < log_select_num && i < SELECT_NUM; ++i ) {
						int index	= PlayLogInfo.Param[ (int)SKILL_PARAM_0249.SELECT_CHARACTER_INDEX_1 + i ];
						if( index < 0 || index >= current_player.DropCard.Count ) {
							continue;
						}
						
						m_SelectCard[m_SelectNum] = current_player.DropCard[index].Card;
						m_SelectNum ++;
					}
					
					m_State = STATE.ENERGY_MOVE;
				break;
				
				
				case STATE.ENERGY_MOVE:
					
					// Each card is marked ENERGY at once and then tweened: a 0.3s move, then a
					// 0.2s shrink, staggered by 0.2s per card. For example, the third card (i = 2)
					// starts moving at 0.4s, shrinks at 0.7s and finishes near 0.9s, when its
					// callback hides it, appends it to EnergyCard and increments m_SelectCnt.
					m_SelectCnt	= 0;
					
					for( int i = 0; i < m_SelectNum; ++i ) {
					
						//ドロップから移動
						CardInfo info	= m_SelectCard[i].Info;
						info.Position	= CardInfo.POSITION.ENERGY;

						Vector3 pos	= global::Battle.Field.Instance.m_FieldUI.GetEnergyPos( m_SelectCard[i].Info.PlayerType );
						float delay	= i * 0.2f;
						LeanTween.move(		info.Card.gameObject, new Vector3( pos.x, pos.y, 0 ), 0.3f ).setDelay( delay ).setEase( LeanTweenType.easeOutQuad );
						LeanTween.scale(	info.Card.gameObject, new Vector3( 0, 0, 0 ), 0.2f ).setDelay( 0.3f + delay ).setEase( LeanTweenType.easeOutQuad ).setOnComplete(
							delegate() {
								
								info.SetState( CardInfo.STATE.CONTROL, false );
								info.SetState( CardInfo.STATE.HIDE, true );
								info.Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
								
								//エナジーエリアに移動
								current_player.AppendList( current_player.EnergyCard, info );

								//エナジーパラメータ
								Field.Instance.m_FieldUI.SetEnergyNumber( info.PosNum, info.PlayerType );

								m_SelectCnt ++;
							}
						);
					}

					//ドロップ詰め
					current_player.TrimList( current_player.DropCard, CardInfo.POSITION.DROP );
					
					//ドロップパラメータ
					Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );
					
					// MOVE_WAIT polls until every tween callback has fired.
					m_State	= STATE.MOVE_WAIT;
				break;
				
				
				case STATE.MOVE_WAIT:
					//移動完了で処理を抜ける
					if( m_SelectCnt >= m_SelectNum ) {
						// Once all moves are done, the displayed energy number is set from the
						// full EnergyCard count. With zero picks this happens on the first
						// MOVE_WAIT call.
						Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, Info.PlayerType );
						
						m_State = STATE.END;
					}
				break;

				case STATE.END:
					is_end	= true;
				break;
			}
			
			return is_end;
		}
		
		//発動終了
		public override void Stop()
		{
			// Returning to NONE makes IsRunning false and lets IsExecute check its conditions
			// again.
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}
	}
}
