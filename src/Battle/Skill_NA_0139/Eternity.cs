/*
 * Eternity skill with only a factory; everything else is inherited from SkillBase.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_NA_0139
    {
        public class Eternity : SkillBase
        {
            public static SkillBase Create()
            {
                return new Eternity();
            }
        }

    }
}
