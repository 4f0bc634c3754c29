/*
 * Skill factory whose behaviour comes entirely from DefaultCritical.
 */
using UnityEngine;

namespace Battle.Skill_NA_0176 {
	public class Critical : DefaultCritical {
		public Critical() {
		}
		
		public static SkillBase Create( ) {
			Critical skill  = new Critical( );

			return skill;
		}
	}
}
