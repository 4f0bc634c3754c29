/*
 * Builds the default cooperation skill through Create with draw count 0 and hand type.
 */
using UnityEngine;
using Battle;
namespace Battle.Skill_0539
{
	// 協力
	public class Cooperation : DefaultCooperation
	{
		public const int		DRAW_NUM			 = 0;

		public Cooperation()
		{
		}
		
		public static new SkillBase Create()
		{
			Cooperation	skill = new Cooperation();
			skill.SetParam( DRAW_NUM, TYPE.HAND );
			return ( skill );
		}
	}
}
