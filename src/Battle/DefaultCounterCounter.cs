/*
 * Acts as a counter against counters: Start moves the state from NONE to EXEC and records the log.
 * The next Update simply returns to NONE and reports done, so no effect is applied in this class.
 * A repeated Start leaves m_State unchanged, while Reset clears it before calling Stop.
 */
using UnityEngine;

namespace Battle {
	public class DefaultCounterCounter : DefaultCounterBase {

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
		/// <summary>カウンタータイプ取得</summary>
		public override COUNTER_TYPE GetCounterType() { return COUNTER_TYPE.COUNTER; }

		/// <summary>スキル開始</summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ) {
			// A Start while still running only runs Stop.
			if( m_State == STATE.NONE ) {
				m_State = STATE.EXEC;
				PlayLogInfo = log;
				IsReady = false;
				// Flags the card info for a parameter update at activation.
				Info.IsUpdateParam = true;
				return true;
			}
			Stop();
			return false;
		}

		/// <summary>更新</summary>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player ) {
			bool ret = false;
			switch( m_State) {
				case STATE.EXEC:
					// One Update is enough: the state returns to idle and completion is reported.
					m_State = STATE.NONE;
					ret = true;
					break;
			}
			return ret;
		}

		/// <summary>戦闘シーンスキルのリセット処理</summary>
		public override void Reset() {
			m_State = STATE.NONE;
			Stop();
		}
	}
}
