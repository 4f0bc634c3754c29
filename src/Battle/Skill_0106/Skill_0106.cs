/*
 * Defines an attack and an evolution with fixed settings, plus an activated skill that drops one
 * life and then adds 5000 power until the turn ends. It fires in the owner's main phase while the
 * card sits at HERO. Start sends the log at once, runs LifeToDrop and moves to LIFE_DROP; Update
 * then applies the boost and holds END. After IsEndTurn, IsExecute returns true so a second Start
 * calls Stop and removes the boost.
 */
using UnityEngine;

namespace Battle.Skill_0106 {
	/**
	 * @brief アタック:04弾(アリス)
	 */
	public class Attack : DefaultAttack {
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 5000;
		public Attack() {
			
		}
		public static SkillBase Create() {
			Attack _obj = new Attack();
			_obj.SetParam( DRAW_PARAM , POWER_UP_PARAM , TARGET_TYPE.LEADER , 0 , DRAW_TYPE.HAND );
			return _obj;
		}
	}	//class Attack

	/**
	 * @brief 起動:04弾(アリス)
	 */
	public class Activated : SkillBase {
		private const int POWER_UP_PARAM = 5000;
		
		//制御状態
		private enum STATE {
			NONE = 0 ,						//使用しない
			LIFE_DROP ,						//ライフドロップ
			UP_PARAM ,						//パラメータ増加
			END ,							//終了
		}
		
		private STATE			m_State;		//制御管理
		
		private Player			m_CurrentPlayer;
		
		private LifeToDrop		m_LifeToDrop = new LifeToDrop();
		
		public Activated() {
			
		}
		public static SkillBase Create() {
			return new Activated();
		}
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ACTIVATED_MAIN; }
		/**
		 *	@brief	スキルエフェクト演出
		 */
		public override void PlaySkillEffect() {
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC , Card.gameObject , Card.GetCardEffectRot() , 0.0f );
		}
		public override bool IsPlayEffect() { return false; }
		public override bool IsRunning( Player current_player , Player target_player ) {
			if( m_State != STATE.NONE ) {
				return true;
			}
			return false;
		}
		public override bool IsExecute( StateInfo state_info , Player current_player , Player target_player ) {
			if( m_State == STATE.NONE ) {
				//発動判定
				if( IsEnableSkill( current_player , target_player ) == false ) {
					return SetReady( false );
				}
				if( state_info.Phase != StateInfo.PHASE.MAIN ) {
					return SetReady( false );
				}
				if( IsCurrentTurn( state_info , current_player ) == false ) {
					//相手のターンには使えない
					return SetReady( false );
				}
				if( Info.Position != CardInfo.POSITION.HERO ) {
					return SetReady( false );
				}
				
				return SetReady( true );
			}else {
				//ターン終了したらパラメータ解除
				if( IsEndTurn( state_info ) == false ) {
					return SetReady( false );
				}
				return true;
			}
		}
		public override bool Start( Player current_player , Player target_player , PlayLogInfo log ) {
			// Set on every Start, including the removal call, so Stop uses the player passed at
			// that moment.
			m_CurrentPlayer = current_player;
			
			if( m_State == STATE.NONE ) {
				PlayLogInfo = log;
				
				//送信は即行
				if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ) {
					PlayLog.Instance.AddLog( PlayLogInfo );
				}
				
				// Asks LifeToDrop to drop one life.
				m_LifeToDrop.StartFlow( 1 );
				
				//多重起動防止
				m_State = STATE.LIFE_DROP;
				
				//起動スキルはゲージアップ
				SetReady( false );
				return true;
			}
			// Second Start after turn end: removes the 5000 and returns to NONE.
			Stop();
			return false;
		}
		public override bool Update( PhaseBase phase, Player current_player , Player target_player ) {
			bool result = false;
			switch( m_State ) {
			case STATE.LIFE_DROP:
				if( m_LifeToDrop.UpdateFlow( phase , current_player , target_player ) == true ) {
					m_State = STATE.UP_PARAM;
				}
				break;
			case STATE.UP_PARAM:
				// Boost goes to Update's current_player argument, while Stop removes it from
				// m_CurrentPlayer.
				CommonFieldPowerUp( current_player , POWER_UP_PARAM );
				m_State = STATE.END;
				break;
			case STATE.END:
				result = true;
				break;
			}
			return result;
		}
		public override void Stop() {
			CommonFieldPowerDown( m_CurrentPlayer , POWER_UP_PARAM );
			m_State = STATE.NONE;
		}
		public override void Reset() {
			// END is only reached right after CommonFieldPowerUp, so only then is there a boost to
			// remove.
			if( m_State == STATE.END ) {
				Stop();
			}
			m_State = STATE.NONE;
		}
	}	//class Activated
	
	/**
	 * @brief 進化:04弾(アリス)
	 */
	public class Evolution : DefaultEvolution {
		private const int DRAW_NUM = 1;
		private const int LIFE_BORDER = 3;
		
		public Evolution() {
			
		}
		
		public static SkillBase Create() {
			Evolution _obj = new Evolution();
			// Passes life border 3 and draw 1 to hand to the evolution base class.
			_obj.SetParam( LIFE_BORDER , DRAW_NUM , TYPE.HAND );
			return _obj;
		}
	}	//class Evolution
}	//namespace Battle.Skill_0106
