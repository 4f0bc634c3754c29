/*
 * Evolution skill configured with a life border of 4 and a draw of 2 cards to hand; all other
 * behavior comes from DefaultEvolution.
 */
using UnityEngine;

namespace Battle.Skill_NA_0066
{
	public class Evolution : DefaultEvolution
	{
		private const int DRAW_NUM = 2;
		private const int LIFE_BORDER = 4;

		public Evolution()
		{
		}

		public static SkillBase Create()
		{
			Evolution skill = new Evolution();
			skill.SetParam( LIFE_BORDER, DRAW_NUM, TYPE.HAND );
			return skill;
		}
	}
}
