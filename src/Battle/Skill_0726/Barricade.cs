/*
 * Barricade skill that passes 1 as the single parameter of DefaultBarricade.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0726
{
	public class Barricade : DefaultBarricade
	{
		public static SkillBase Create()
		{
			Barricade anti = new Barricade();
			anti.SetParam(1);
			return anti;
		}
	};
}
