/*
 * Create returns a new Upgrade, and no SkillBase behavior is overridden here.
 */
using UnityEngine;

namespace Battle.Skill_NA_0084
{
	public class Upgrade : SkillBase
	{
		public static new SkillBase Create()
		{
			return new Upgrade();
		}
	}
}
