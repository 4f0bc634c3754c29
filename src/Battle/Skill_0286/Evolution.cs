/*
 * Sets up a DefaultEvolution with a life border of 3 and a one-card draw into the hand.
 */
using UnityEngine;

namespace Battle.Skill_0286
{
	public class Evolution : DefaultEvolution
	{
		private const int DRAW_NUM	= 1;
		private const int LIFE_BORDER	= 3;

		public Evolution()
		{
		}

		public static SkillBase Create()
		{
			Evolution newSk = new Evolution();
			newSk.SetParam( LIFE_BORDER, DRAW_NUM, TYPE.HAND );
			return newSk;
		}
	};
}	// namespace Battle.Skill_0286
