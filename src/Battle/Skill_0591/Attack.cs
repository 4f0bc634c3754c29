/*
 * Builds an attack skill that draws one card to hand and adds 5000 power, with target type LEADER.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0591
{
	//ッ「[ONE'sTwilight]ＮＡＮＡ　ＬＶ６-３」
	public class Attack : DefaultAttack
	{
		readonly int DRAW_PARAM = 1;

		//攻撃上昇値
		readonly int POWER_UP_PARAM = 5000;

		//生成
		public static SkillBase Create()
		{
			Attack skill = new Attack();

			skill.SetParam
			(
				skill.DRAW_PARAM,
				skill.POWER_UP_PARAM,
				DefaultAttack.TARGET_TYPE.LEADER,
				0,
				DefaultAttack.DRAW_TYPE.HAND
			);
			
			return skill;
		}
	}
}
