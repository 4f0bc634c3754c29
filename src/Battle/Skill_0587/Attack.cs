using UnityEngine;
using Battle;

namespace Battle.Skill_0587
{
	//「速水 奏 LV4-2」
	public class Attack : DefaultAttack
	{
		/// <summary>
		/// Not passed to SetParam, which receives the draw count 0 directly.
		/// </summary>
		readonly int DRAW_PARAM = 0;
		
		//攻撃上昇値
		readonly int POWER_UP_PARAM = 3000;

		//生成
		public static SkillBase Create()
		{
			Attack skill = new Attack();

			skill.SetParam
			(
				0,
				skill.POWER_UP_PARAM,
				DefaultAttack.TARGET_TYPE.NONE,
				0,
				DefaultAttack.DRAW_TYPE.HAND
			);
			
			return skill;
		}
	}
}
