/*
 * Sets up a DefaultAttack variant: Create passes draw 1, power-up 5000, the LEADER target, 0 and
 * the HAND draw type to SetParam.
 */
using UnityEngine;
using LitJson;

namespace Battle.Skill_0296
{
	//《アイン デス ソード》
	public class Attack : DefaultAttack
	{
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 5000;

		//! コンストラクタ
		public Attack()
		{
		}

		//! スキル作成
		public static SkillBase Create()
		{
			Attack skill = new Attack();
			skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND);
			return skill;
		}
	}
}
