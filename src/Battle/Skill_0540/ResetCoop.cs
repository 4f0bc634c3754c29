/*
 * Provides a Create factory for a DefaultResetCoop subclass that adds no behavior.
 */
using UnityEngine;
using Battle;
namespace Battle.Skill_0540
{
	public class ResetCoop : DefaultResetCoop
	{
		public ResetCoop()
		{
		}

		public static new SkillBase Create()
		{
			return new ResetCoop();
		}
	}
}
