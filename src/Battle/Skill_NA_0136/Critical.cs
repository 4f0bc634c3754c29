/*
 * Critical skill with no behaviour of its own; Create returns a plain instance, so all handling
 * comes from DefaultCritical.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_NA_0136
    {
        // クリティカルスキル
        public class Critical : DefaultCritical
        {

            //-------------------------------------------------------------------------
			// static関数
			//-------------------------------------------------------------------------
			public static SkillBase Create()
            {
                Critical skill = new Critical();
                return (skill);
            }
        }
    }
}
