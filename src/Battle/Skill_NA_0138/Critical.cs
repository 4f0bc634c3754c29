/*
 * Critical skill with no overrides; Create returns a plain instance, so it behaves exactly as
 * DefaultCritical.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_NA_0138
    {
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
