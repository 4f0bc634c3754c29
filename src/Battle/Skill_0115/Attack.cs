/*
 * Configures DefaultAttack for this card without overriding any behaviour: SetParam receives draw
 * 1, 5000, the LEADER target type, 0 and the HAND draw type.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0115
    {
        public class Attack : DefaultAttack
        {
            private const int DRAW_PARAM = 1;
            private const int POWER_UP_PARAM = 5000;
    
            public Attack() {}

            public static SkillBase Create() {
                var skill = new Skill_0115.Attack();

                skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND);

                return skill;
            }
        }
    }
}
