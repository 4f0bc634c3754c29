/*
 * Acts as an attack counter that, once started, sets the target player's ReqAttackInvalid on the
 * next Update and then finishes. Start moves the state from NONE to EXEC and returns true. Update
 * in EXEC performs the invalidation and reports done. A Start that arrives while the state is
 * still EXEC calls Stop, returns to NONE and returns false.
 */
using UnityEngine;

namespace Battle {
	public class DefaultCounterAttackInvalid : DefaultCounterAttack {

		//-------------------------------------------------------
		// ローカル列挙型
		//-------------------------------------------------------
		private enum STATE {
			NONE,
			EXEC,
		}

		//-------------------------------------------------------
		// メンバ変数
		//-------------------------------------------------------
		STATE m_State;

		//-------------------------------------------------------
		// メンバ関数
		//-------------------------------------------------------
		public DefaultCounterAttackInvalid() { }

		/// <summary>スキル開始</summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ) {
			if( m_State == STATE.NONE ) {
				m_State = STATE.EXEC;
				PlayLogInfo = log;
				IsReady = false;
				Info.IsUpdateParam = true;
				return true;
			}
			Stop();
			m_State = STATE.NONE;
			return false;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player ) {
			bool ret = false;
			switch( m_State) {
				case STATE.EXEC:
					// The target player passed to Update is the one whose attack is invalidated.
					AttackInvalid(target_player);
					m_State = STATE.NONE;
					ret = true;
					break;
			}
			return ret;
		}

		public void AttackInvalid(Player skillTarget){				
			skillTarget.ReqAttackInvalid = true;	
		}
	}
}
