/*
 * Configures an attack skill through DefaultAttack.SetParam, passing a DRAW_PARAM draw to the
 * hand, a POWER_UP_PARAM boost, a LEADER target and 0 as the fourth argument.
 */
namespace Battle
{
    namespace Skill_0228
    {
        using UnityEngine;
        using LitJson;

        public class Attack : DefaultAttack
        {
            private const int DRAW_PARAM = 1;
            private const int POWER_UP_PARAM = 5000;

            public static SkillBase Create () {
                Attack attack = new Attack ();

                attack.SetParam(
                    DRAW_PARAM,
                    POWER_UP_PARAM,
                    TARGET_TYPE.LEADER,
                    0,
                    DRAW_TYPE.HAND);

                return attack;
            }
        }
    }
}
