/*
 * Attack skill passing a draw parameter of 0, a 4000 power-up and no target type to DefaultAttack.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0723
{
	/// <summary>
	/// (アタック時)：味方フィールド＋4000
	/// </summary>
	public class Attack : DefaultAttack
	{
		private const int POWER_UP_PARAM = 4000;

		public static SkillBase Create()
		{
			Attack attack = new Attack();
			attack.SetParam(0, POWER_UP_PARAM, TARGET_TYPE.NONE);
			return attack;
		}
	};
}
