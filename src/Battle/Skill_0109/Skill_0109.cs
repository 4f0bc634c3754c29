/*
 * Registers this card's skills. Attack sets DefaultAttack to draw 1 and add 5000 power to the
 * leader. Eternity reuses Skill_0108.EternityBase without changes, so its tracking and raises are
 * the same as that card's.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_0109
	{
		public class Attack : DefaultAttack
		{
			private const int DRAW_PARAM = 1;		//ドローする数
			private const int POWER_UP_PARAM = 5000;		//パワーアップする量

			//---------------------------------------------------------------
			public Attack()
			{
			}

			//---------------------------------------------------------------
			public static new SkillBase Create()
			{
				Attack skill = new Attack();
				skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0);
				return skill;
			}
		}
		public class Eternity : Skill_0108.EternityBase
		{
			//---------------------------------------------------------------
			public Eternity()
			{
			}

			//---------------------------------------------------------------
			public static new SkillBase Create() { return new Eternity(); }
		}
	}
}
