/*
 * Defines an attack skill with fixed settings and a break skill that boosts power until the turn
 * ends. Once IsAttackBreakSkill holds, Update marks the card as moving, waits for MOVE to clear
 * and then adds 5000 through CommonFieldPowerUp. After that, IsExecute returns true again once
 * IsEndTurn holds. The second Start then sees a state other than NONE and calls Stop, which
 * removes the same amount from the player stored at activation.
 */
using UnityEngine;

namespace Battle.Skill_0101 {
	/**
	 * @brief アタック:04弾(ユイ&シノン)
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
	 * @brief 破壊:04弾(ユイ&シノン)
	 */
	public class Break : SkillBase {
		/// <summary>
		/// One constant feeds both CommonFieldPowerUp and CommonFieldPowerDown, so the removal
		/// cancels the boost exactly.
		/// </summary>
		private const int POWER_UP_PARAM = 5000;
		
		//制御状態
		private enum STATE {
			NONE = 0 ,						//使用しない
			ACTIVE ,						//スキル発動
			UP_PARAM ,						//パラメータ増加
		}
		
		private STATE		m_State;		//制御管理
		private Player		m_CurrentPlayer;
		
		public Break() {
			
		}
		public static SkillBase Create() {
			Break _obj = new Break();
			return _obj;
		}
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.BREAK; }
		public override bool IsPlayEffect() { return ( m_State == STATE.ACTIVE ); }
		public override void PlaySkillEffect() {
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC , Card.gameObject , new Vector3(0,0,0) , 0.0f );
		}
		public override bool IsExecute( StateInfo state_info , Player current_player , Player target_player ) {
			if( m_State == STATE.NONE ) {
				//発動判定
				if( IsAttackBreakSkill( state_info , current_player , target_player ) == false ) {
					return false;
				}
				return true;
			}
			else {
				//ターン終了したらパラメータ解除
				if( IsEndTurn( state_info ) ) {
					return true;
				}
				return false;
			}
		}
		public override bool Start( Player current_player , Player target_player , PlayLogInfo log ) {
			if( m_State == STATE.NONE ) {
				// Stored only at activation so Stop removes the boost from the same player it was
				// given to.
				m_CurrentPlayer = current_player;
				//多重起動防止
				m_State = STATE.ACTIVE;
				
				//起動スキルはゲージアップ
				return true;
			}
			// Second Start of one use: removes the boost and returns to NONE.
			Stop();
			return false;
		}
		public override bool Update( PhaseBase phase, Player current_player , Player target_player ) {
			bool result = false;
			switch( m_State ) {
			case STATE.ACTIVE:
				Info.SetState( CardInfo.STATE.REST , false );
				Info.SetState( CardInfo.STATE.CONTROL , false );
				Info.SetState( CardInfo.STATE.MOVE , true );
				
				m_State = STATE.UP_PARAM;
				break;
			case STATE.UP_PARAM:
				// Waits while MOVE is set; state stays UP_PARAM after the boost, which Reset
				// relies on.
				if( Info.IsState( CardInfo.STATE.MOVE ) == false ) {
					//@memo アタックカードの移動が終わったらパラメータ演出
					CommonFieldPowerUp( m_CurrentPlayer , POWER_UP_PARAM );
					result = true;
				}
				break;
			}
			return result;
		}
		public override void Stop() {
			CommonFieldPowerDown( m_CurrentPlayer , POWER_UP_PARAM , null , false );
			m_State = STATE.NONE;
		}
		public override void Reset() { 
			// UP_PARAM marks that the boost path was reached, so only then is it taken off.
			if( m_State == STATE.UP_PARAM ) {
				Stop();
			}
			m_State = STATE.NONE;
		}
	}	//class Break
}	//namespace Battle.Skill_0101
