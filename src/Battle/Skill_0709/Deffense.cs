/*
 * Uses DefaultDeffense behaviour unchanged; Create only returns a new instance.
 */
using UnityEngine;

namespace Battle.Skill_0709
{
	//防御
	public class Deffense : DefaultDeffense
	{
		public new static SkillBase Create()
		{
			return (new Deffense());
		}
	}
}
