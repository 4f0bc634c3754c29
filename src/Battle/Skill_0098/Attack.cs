/*
 * Builds a DefaultAttack skill set up by one SetParam call with DRAW_PARAM 1, POWER_UP_PARAM 5000,
 * the LEADER target, 0 and the HAND draw type; DefaultAttack does all the work.
 */
#region UnityEngine
using UnityEngine;
#endregion

namespace Battle.Skill_0098
{
    //アタックした時、自分の手札を1枚引き、リーダーの攻撃力を+5000。
    public class Attack : DefaultAttack
    {
        private const int DRAW_PARAM        = 1;
        private const int POWER_UP_PARAM    = 5000;

        public Attack()
        {
        }

        public static SkillBase Create()
        {
            Attack skill = new Attack();
            skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, Battle.DefaultAttack.DRAW_TYPE.HAND);
            return skill;
        }
    }
}
