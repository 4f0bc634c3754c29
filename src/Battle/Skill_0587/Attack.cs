/*
 * Builds an attack skill with no draw, a 3000 power increase, target type NONE and draw type HAND.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0587
{
	//「速水 奏 LV4-2」
	public class Attack : DefaultAttack
	{
		readonly int DRAW_PARAM = 0;
		
		//攻撃上昇値
		readonly int POWER_UP_PARAM = 3000;

		//生成
		public static SkillBase Create()
		{
			Attack skill = new Attack();

			skill.SetParam
			(
				skill.DRAW_PARAM,
				skill.POWER_UP_PARAM,
				DefaultAttack.TARGET_TYPE.NONE,
				0,
				DefaultAttack.DRAW_TYPE.HAND
			);
			
			return skill;
		}
	}
}
