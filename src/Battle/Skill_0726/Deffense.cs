/*
 * Defense skill that uses DefaultDeffense as it is, without setting any parameters.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0726
{
	public class Deffense : DefaultDeffense
	{
		public static SkillBase Create()
		{
			return new Deffense();
		}
	};
}
