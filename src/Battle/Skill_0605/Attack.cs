/*
 * Grants a constant 4000 power bonus by configuring the shared DefaultAttack behaviour through
 * SetParam.
 */
using UnityEngine;

namespace Battle.Skill_0605
{
	// プロトタイプ形式
	//【常時】:パワー＋４０００

	public class Attack : DefaultAttack
	{
		private const int POWER_UP_PARAM = 4000;
		
		public Attack()
		{
		}
		
		public static SkillBase Create()
		{
			Attack aInstance	= new Attack();
			aInstance.SetParam	( 0, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND );
			return aInstance;
		}
	}
}
