using UnityEngine;
using Battle.Skill_0028;

namespace Battle.Skill_0126 {
	/// <summary>
	/// アタック時0126の実装
	/// </summary>
	public class Attack : DefaultAttack {
		/// <summary>
		/// ドロー枚数
		/// </summary>
		public const int DRAW_PARAM = 1;
		/// <summary>
		/// パワー増加数
		/// </summary>
		public const int POWER_UP_PARAM = 5000;
		
		/// <summary>
		/// 生成
		/// </summary>
		/// <returns>生成したクラス</returns>
		public static SkillBase Create()
		{
			Attack instance = new Attack();
			// Draw 1 card to hand and raise the leader's power by 5000.
			instance.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );
			return instance;
		}
	}
}
