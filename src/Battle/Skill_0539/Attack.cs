/*
 * Builds the default attack through Create with draw 1, power-up 5000, a leader target, TURN_END
 * end type, value 0 and hand draw type.
 */
using UnityEngine;
using Battle;
namespace Battle.Skill_0539
{
	// 攻撃
	public class Attack : DefaultAttack
	{
		const int		DRAW_PARAM		 = 1;
		const int		POWER_UP_PARAM	 = 5000;
		
		public Attack()
		{
		}
		
		public static new SkillBase Create()
		{
			Attack	skill = new Attack();
			skill.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, END_TYPE.TURN_END, 0, DRAW_TYPE.HAND );
			return ( skill );
		}
	}
}
