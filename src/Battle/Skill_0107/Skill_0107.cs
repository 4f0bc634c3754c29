/*
 * Defines an attack with fixed settings and an automatic skill that draws one deck card in the
 * RESULT phase. It fires after the current player's leader attack when attack power is below
 * target power or the target life took no damage. IsExecute moves to EXEC_WAIT when the checks
 * pass, Start moves to DRAW, and Update draws and holds END. A state left in END only returns to
 * NONE once IsCurrentBattlePhase holds.
 */
using UnityEngine;

namespace Battle.Skill_0107 {
	/**
	 * @brief アタック:04弾(アスナ＆キリト＆クライン＆リーファ＆リズ＆シノン＆ユイ＆アリス＆リコリス＆ユージオ＆ティーゼ＆ロニエ)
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
	 * @brief 自動:04弾(アスナ＆キリト＆クライン＆リーファ＆リズ＆シノン＆ユイ＆アリス＆リコリス＆ユージオ＆ティーゼ＆ロニエ)
	 */
	public class Automatic : SkillBase {
		/** 制御状態 */
		protected enum STATE {
			NONE = 0 ,						//使用しない
			EXEC_WAIT ,					 	//実行待ち
			DRAW ,							//デッキからドロー
			END ,							//終了
		}
		
		//ドローパラメータ
		private const int DRAW_CARD_NUM = 1;
		
		
		private STATE		m_State;		//制御管理
		
		private Player		m_CurrentPlayer;
		
		public Automatic() {
			
		}
		
		public static SkillBase Create() {
			return new Automatic();
		}
		
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.AUTOMATIC; }
		public override bool IsPlayEffect() { return ( m_State == STATE.DRAW ); }
		/**
		 *	@brief	スキルエフェクト演出
		 */
		public override void PlaySkillEffect() {
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC , Card.gameObject , new Vector3(0,0,0) , 0.0f );
		}
		public override bool IsExecute( StateInfo state_info , Player current_player , Player target_player ) {
			if( m_State == STATE.NONE ) {
				//発動判定
				if( IsEnableSkill( current_player , target_player ) == false ) {
					return false;
				}
				if( state_info.Phase != StateInfo.PHASE.RESULT ) {
					return false;
				}
				
				// Set before the remaining checks so a failed check still blocks re-evaluation
				// until IsCurrentBattlePhase resets it.
				m_State = STATE.END;
				if( IsAttack( current_player ) == false ) {
					return false;
				}
				if( IsLeaderAttack( current_player , target_player ) == false ) {
					return false;
				}
				// Refuses when the attack reached target power and damage was dealt. Example: 8000
				// against 10000 fires; 12000 against 10000 with life damage does not.
				if( ( current_player.AttackTotalPower >= current_player.TargetTotalPower )&&
					( target_player.IsLifeNoDamage == false ) ) {
					return false;
				}
				m_State = STATE.EXEC_WAIT;
				return true;
			}
			// Keeps returning true until Start consumes the pending trigger.
			if( m_State == STATE.EXEC_WAIT ) {
				return true;
			} else {
				//ターン終了してたら起動しない
				if( IsCurrentBattlePhase( state_info ,current_player ) ) {
					Stop();
					return false;
				}
			}
			return false;
		}
		public override bool Start( Player current_player , Player target_player , PlayLogInfo log ) {
			m_CurrentPlayer = current_player;
			
			// Only a trigger prepared by IsExecute proceeds; any other call resets to NONE.
			if( m_State == STATE.EXEC_WAIT ) {
				m_State = STATE.DRAW;
				return true;
			}
			Stop();
			return false;
		}
		public override bool Update( PhaseBase phase, Player current_player , Player target_player ) {
			bool result = false;
			switch( m_State ) {
			case STATE.DRAW:
				// Draws DRAW_CARD_NUM, which is one card, then holds END so Update returns true.
				CommonDeckDraw( phase , current_player , target_player , DRAW_CARD_NUM );
				m_State = STATE.END;
				break;
			case STATE.END:
				result = true;
				break;
			}
			return result;
		}
		public override void Stop() {
			m_State = STATE.NONE;
		}
		public override void Reset() { 
			Stop();
		}
	}	//class Automatic
}	//namespace Battle.Skill_0107
