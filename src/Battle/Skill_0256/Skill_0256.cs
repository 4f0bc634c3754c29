/*
 * Holds three skills. Attack passes a draw of 1, a power bonus of 5000 and a LEADER target to
 * DefaultAttack, and Evolution configures DefaultEvolution with a life border of 3, a draw of 1
 * and TYPE.HAND. Activated runs in the owner's main phase when at least one energy card exists. It
 * sends one chosen energy card to the drop pile, then offers a break on one target character whose
 * cost, floored at 0, is at most 1. The player's own log takes the ENERGY_IN, ENERGY_SELECT,
 * ENERGY_SELECT_OUT path, while other logs replay through CONNECT_ENERGY_WAITING and
 * CONNECT_ENERGY_MOVE. Both paths reach CHARA_BREAK_IN, which goes on to CHARA_BREAK or straight
 * to EXEC, with slot 3 holding the energy index and slot 4 the character index or -1.
 */
using UnityEngine;

namespace Battle.Skill_0256
{
	public class Attack : DefaultAttack
	{
		private const int	DRAW_PARAM		= 1;
		private const int	POWER_UP_PARAM	= 5000;
		
		public Attack()
		{
		}
		
		public static SkillBase Create()
		{
			Attack attack = new Attack();
			attack.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER );
			
			return attack;
		}
	}
	
	public class Activated : SkillBase
	{
		private enum STATE
		{
			NONE,
			
			CONNECT_ENERGY_WAITING,
			CONNECT_ENERGY_MOVE,
			
			ENERGY_IN,
			ENERGY_SELECT,
			ENERGY_SELECT_OUT,
			
			CHARA_BREAK_IN,
			CHARA_BREAK,
			
			EXEC,
		}
		
		public enum SKILL_PARAM_0256 {
			SELECT_ENERGY_INDEX		= 3,
			SELECT_CHARACTER_INDEX	= 4,
		}
		
		/// <summary>
		/// ENERGY_NUM is both the required energy count and the number of logged energy slots. At
		/// 1, the energy loops run once, on slot 3 only.
		/// </summary>
		public const int ENERGY_NUM				= 1;
		public const int TARGET_LEVEL_BORDER	= 1;
		public const int SELECT_NUM				= 1;
		
		private STATE	m_State;
		private TargetCharaToBreak	m_TargetCharaToBreak	= new TargetCharaToBreak();
		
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
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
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
				
				if( IsEnableSkill( current_player, target_player ) == false ) {
					return SetReady( false );
				}
				
				if( current_player.EnergyCard.Count < ENERGY_NUM ) {
					return SetReady( false );
				}

				return SetReady( true );
			}
			
			// After Start, the skill reports true only once IsEndTurn holds.
			if ( IsEndTurn( state_info ) == false ) {
				return SetReady( false );
			}
			
			return true;
		}
		
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE ) {
				
				//プレイログ情報
				PlayLogInfo = log;
				
				SetReady( false );
				
				// The player's own log opens the selection UI. Any other log replays the stored
				// energy index instead.
				m_State = ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true ) ? STATE.ENERGY_IN : STATE.CONNECT_ENERGY_WAITING;
				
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
				
				//選択結果
				case STATE.CONNECT_ENERGY_WAITING:
					//リモート用処理
					for( int i = 0; i < ENERGY_NUM; ++i ) {
						// Out-of-range indexes are skipped. A valid card is relabeled DROP, given
						// the next index after the current drop pile, and flagged MOVE so it
						// animates.
						int index	= PlayLogInfo.Param[ (int)SKILL_PARAM_0256.SELECT_ENERGY_INDEX + i ];
						if( index < 0 || index >= current_player.EnergyCard.Count ) {
							continue;
						}
						Card select_card	= current_player.EnergyCard[index].Card;
						select_card.Info.Position	= CardInfo.POSITION.DROP;
						select_card.Info.PosIndex	= current_player.DropCard.Count + i;
						
						select_card.Info.SetState( CardInfo.STATE.CONTROL, false );
						select_card.Info.SetState( CardInfo.STATE.HIDE, false );
						select_card.Info.SetState( CardInfo.STATE.MOVE, true );
					}
					
					m_State = STATE.CONNECT_ENERGY_MOVE;
				break;

				
				case STATE.CONNECT_ENERGY_MOVE:
					//移動待ち
					bool is_wait	= false;
					// Waits until no energy card still carries the MOVE flag, stopping at the
					// first one found.
					for( int i = 0; i < current_player.EnergyCard.Count; ++i ) {
						if( current_player.EnergyCard[i].IsState( CardInfo.STATE.MOVE ) == true ) {
							is_wait = true;
							break;
						}
					}
					
					//バトルキャラにブレイク
					if( is_wait == false ) {
						m_State = STATE.CHARA_BREAK_IN;
					}
				break;

				
				//エネルギー選択
				case STATE.ENERGY_IN:
					Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Drop" ) );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( true, null );
					
					Field.Instance.m_SelectCardListFlow.TypeClear();
					Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
					Field.Instance.m_SelectCardListFlow.NeedNum = ENERGY_NUM;
					
					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );
					global::Battle.Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY );
					
					Field.Instance.m_HandScrollList.End();
					
					m_State = STATE.ENERGY_SELECT;
				break;

				
				case STATE.ENERGY_SELECT:
					if( Field.Instance.m_SelectCardListFlow.Update() == true ) {
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false, null );
						// The callback stores the chosen energy index in slot 3 and moves to
						// CHARA_BREAK_IN. The log itself is sent later, together with the
						// character index.
						Field.Instance.m_SelectCardListFlow.OutDrop( delegate() {
							for( int i = 0; i < ENERGY_NUM; ++i ) {
								PlayLogInfo.Param[ (int)SKILL_PARAM_0256.SELECT_ENERGY_INDEX + i ]	= Field.Instance.m_SelectCardListFlow.GetSelectCardIndex( i );
							}
							
							m_State = STATE.CHARA_BREAK_IN;
						});
						
						m_State = STATE.ENERGY_SELECT_OUT;
					}
				break;
				
				
				case STATE.CHARA_BREAK_IN:
					
					//エネルギーからドロップに選択したものを移動
					int one	= current_player.AppendList( current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP );

					//エネルギー詰め
					int comp	= current_player.TrimList( current_player.EnergyCard, CardInfo.POSITION.ENERGY );
					
					//エナジーパラメータ
					Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, current_player.HeroCard.PlayerType );
					
					//ドロップパラメータ
					Field.Instance.DropParamUpdate( current_player.DropCard.Count, current_player.HeroCard.PlayerType );

					// Fades the field in. Characters whose cost, floored at 0, is at most 1 are
					// raised to BattleTop and counted, and the rest are dimmed. For example, costs
					// -1, 1 and 3 make the first two eligible and dim the third.
					Field.Instance.m_FieldUI.FadeIn( 0.4f );
					int pblackCount = 0;
					for( int i = 0; i < target_player.CharacterCard.Count; ++i ) {
						if( System.Math.Max( 0, target_player.CharacterCard[i].Cost ) <= TARGET_LEVEL_BORDER ) {
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
							++pblackCount;
						} else {
							target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, true );
						}
					}
					
					//発動対象が一体以上場に出ているなら続行
					if( pblackCount > 0 ) {
						bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( is_play_player_log == false ) {
							// For a log that is not the player's own, the logged character index
							// is loaded so the break flow replays it.
							m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[ (int)SKILL_PARAM_0256.SELECT_CHARACTER_INDEX ];
						}

						// Starts the break flow for exactly SELECT_NUM (one) character.
						m_TargetCharaToBreak.StartFlow( is_play_player_log, SELECT_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
						m_State = STATE.CHARA_BREAK;
					}
					else {
						//ブレイク出来るキャラがいないので解除
						PlayLogInfo.Param[ (int)SKILL_PARAM_0256.SELECT_CHARACTER_INDEX ] = -1;
						
						// With no eligible character, the log records -1 in slot 4, the fade is
						// closed, and the skill moves straight to EXEC.
						bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( is_play_player_log == true ) {
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						
						Field.Instance.m_FieldUI.FadeOut();
						m_State = STATE.EXEC;
					}
				break;


				case STATE.CHARA_BREAK:
					if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) == true ) {
						
						bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( is_play_player_log == true ) {
							PlayLogInfo.Param[ (int)SKILL_PARAM_0256.SELECT_CHARACTER_INDEX ]	= m_TargetCharaToBreak.m_SelectCharaIndex[0];
							
							PlayLog.Instance.AddLog( PlayLogInfo );
							
						}
						
						Field.Instance.m_FieldUI.FadeOut();
						m_State = STATE.EXEC;
					}
					
				break;
				
				
				case STATE.EXEC:
					// Once the fade ends, every target character goes back to the Default layer
					// and loses DIM, including the ones dimmed in CHARA_BREAK_IN.
					if( Field.Instance.m_FieldUI.IsFadeActive() == false ) {
						
						for( int i = 0; i < target_player.CharacterCard.Count; ++i ) {
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
							target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
						}
						
						is_end = true;
					}
				break;
				
			}
			
			return is_end;
		}
		
		//発動終了
		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}
	}
	
	public class Evolution : DefaultEvolution
	{
		const int DRAW_NUM		= 1;
		const int LIFE_BORDER	= 3;
		
		public Evolution()
		{
		}
		
		public static SkillBase Create()
		{
			Evolution evolution = new Evolution();
			// The evolution uses a life border of 3 and a draw of one card, with TYPE.HAND.
			evolution.SetParam( LIFE_BORDER, DRAW_NUM, TYPE.HAND );
			
			return evolution;
		}
	}
}
