/*
 * Sets up the on-attack skill to draw one card into the hand and two into the energy zone, with a
 * power-up value of zero. The draw settings are passed as a new list built from the static
 * DRAW_PARAM array.
 */
using System.Collections.Generic;

namespace Battle.Skill_0127 {
	/// <summary>
	/// アタック時0127の実装
	/// </summary>
	public class Attack : DefaultAttack {
		/// <summary>
		/// ドローパラメータ
		/// </summary>
		private static readonly DefaultAttack.DrawParam[] DRAW_PARAM = { new DefaultAttack.DrawParam(1, DefaultAttack.DRAW_TYPE.HAND),
																		 new DefaultAttack.DrawParam(2, DefaultAttack.DRAW_TYPE.ENERGY) };
		/// <summary>
		/// パワー上昇値
		/// </summary>
		private const int POWER_UP_PARAM = 0;
		
		/// <summary>
		/// 生成
		/// </summary>
		/// <returns>生成したクラス</returns>
		public static SkillBase Create()
		{
			Attack instance = new Attack();
			instance.SetParam( new List<DefaultAttack.DrawParam>(DRAW_PARAM), 0, TARGET_TYPE.LEADER, 0 );
			return instance;
		}
	}
}
