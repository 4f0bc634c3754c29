/*
 * Skill type with no behavior of its own; Create only returns a new instance.
 */
using UnityEngine;

namespace Battle.Skill_NA_0051
{
	public class Automatic : SkillBase
	{
		public static new SkillBase Create()
		{
			return new Automatic();
		}
	}
}
