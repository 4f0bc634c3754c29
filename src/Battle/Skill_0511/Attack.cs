using UnityEngine;

namespace Battle.Skill_0511
{
	public class Attack : DefaultAttack
	{
		private const int DRAW_PARAM		= 1;
		private const int POWER_UP_PARAM	= 0;

		//--------------------------------------------------------
		// C o n s t r u c t o r
		//--------------------------------------------------------
		public Attack()		: base()
		{
		}
		// スキルインスタンスの作成
		public static new SkillBase Create()
		{
			Attack		instance = new Attack();
			// Draws 1 card into the hand and adds no power, targeting the leader.
			instance.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );

			return ( instance );
		}
	}

}
