/*
 * Exposes DefaultResetCoop unchanged as this card set's battle skill, adding only a Create factory
 * that returns a new instance.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0623
    {
        public class ResetCoop : DefaultResetCoop //バトルスキル
        {
            public ResetCoop()
            {
            }
            static public SkillBase Create()
            {
                return new ResetCoop();
            }
        }
    }
}
