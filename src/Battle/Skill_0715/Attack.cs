/*
 * Attack skill that hands DefaultAttack a draw parameter of 1, a 5000 power-up and no target type.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0715
{
	public class Attack : DefaultAttack
	{
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 5000;

		public static SkillBase Create()
		{
			Attack attack = new Attack();
			attack.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE);
			return attack;
		}
	};
}
