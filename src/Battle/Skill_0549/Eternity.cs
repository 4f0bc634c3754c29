/*
 * Defines a cost reduction of 2 that applies while the owner has fewer life cards than the
 * opponent. It also defines an attack skill whose behavior comes entirely from DefaultAttack, set
 * up with POWER_UP_PARAM 3000 and DRAW_TYPE.HAND.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Battle.Skill_0549
{
    // 永劫の繰り返し(Xa01-035)

    /// <summary>
    /// 永劫の繰り返し
    /// </summary>
    public class Eternity : DefaultCostDown
    {
        const int COST_DOWN = 2;

        public Eternity() : base()
        {

        }

        new public static SkillBase Create()
        {
            Eternity skill = new Eternity();
            skill.SetParam(COST_DOWN);
            return skill;
        }

        protected override bool IsSkillTrigger(StateInfo state_info, Player current_player, Player target_player)
        {
            // Equal life counts do not trigger; only strictly fewer life cards does.
            if (current_player.LifeCard.Count >= target_player.LifeCard.Count)
            {
                return false;
            }

            return true;
        }
    }
    



    /// <summary>
    /// 永劫の繰り返し
    /// </summary>
    public class Attack : DefaultAttack
    {
        const int POWER_UP_PARAM = 3000;

        public Attack() : base()
        {

        }

        new public static SkillBase Create()
        {
            Attack skill = new Attack();
            skill.SetParam(0, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
            return skill;
        }
    }
}
