/*
 * Sets up a DefaultAttack that draws one card into the hand and raises power by 5000 with a leader
 * target.
 */
using UnityEngine;

namespace Battle.Skill_0287
{
	public class Attack : DefaultAttack
	{
		private const int DRAW_PARAM		=    1;	// ドロー数
		private const int POWER_UP_PARAM	= 5000;	// パワー上昇値

		public Attack()
		{
		}

		public static SkillBase Create()
		{
			Attack newSk = new Attack();
			newSk.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND );
			return newSk;
		}
	};
}	// namespace Battle.Skill_0287
