/*
 * Defines two skills that only configure their base classes through SetParam in their Create
 * factories. Attack passes DRAW_PARAM, a POWER_UP_PARAM boost, a LEADER target, 0 and a HAND draw
 * type, and Evolution passes LIFE_BORDER together with one hand draw and one energy draw.
 */
namespace Battle
{
    namespace Skill_0226
    {
        using UnityEngine;
        using System.Collections.Generic;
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

//-------------------------------------------------------------------

        public class Evolution : DefaultEvolution
        {
            private const int LIFE_BORDER = 3;

            /// <summary>
            /// Copied into a new List in each Create, so instances never receive the static array
            /// itself.
            /// </summary>
            private static readonly DrawParam[] DRAW_PARAM = {
                new DrawParam(1, TYPE.HAND),
                new DrawParam(1, TYPE.ENERGY),
            };

            public static SkillBase Create () {
                Evolution evolution = new Evolution ();

                evolution.SetParam(
                    LIFE_BORDER,
                    new List<DrawParam>(DRAW_PARAM));

                return evolution;
            }
        }
    }
}
