/*
 * Acts as an attack counter: it reports the ATTACK counter type, and its Reset just runs Stop.
 */
using UnityEngine;

namespace Battle {
	public class DefaultCounterAttack : DefaultCounterBase {

		public DefaultCounterAttack() { }

		/// <summary>カウンタータイプ取得</summary>
		public override COUNTER_TYPE GetCounterType() { return COUNTER_TYPE.ATTACK; }

		/// <summary>戦闘シーンスキルのリセット処理</summary>
		public override void Reset() {
			Stop();
		}
	}
}
