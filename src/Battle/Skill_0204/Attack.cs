/*
 * Defines an attack skill that hands fixed parameters to DefaultAttack: draw one card into the
 * hand and add 3000 power to the leader.
 */
using Battle;
using UnityEngine;

namespace Battle.Skill_0204
{
	//=============================================================================
	//--アタック：１枚ドロー、パワー+3000。
	//=============================================================================
	//====================================================================================================
	// アタックスキル
	//====================================================================================================
	public class Attack : DefaultAttack
	{
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 3000;

		//=========================================================================
		// コンストラクタ
		//=========================================================================
		public static SkillBase Create()
		{
			Attack skill = new Attack();
			// Draw 1 card, add 3000 power, target the leader, 0 as the fourth argument, and draw
			// into the hand.
			skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);

			return skill;
		}
	}
}
