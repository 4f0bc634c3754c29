/*
 * Blocker skill whose behavior all comes from DefaultBlocker; Create returns a new instance.
 */
using UnityEngine;

namespace Battle.Skill_NA_0054
{
	public class Blocker : DefaultBlocker
	{
		public static new SkillBase Create()
		{
			return new Blocker();
		}
	}
}
