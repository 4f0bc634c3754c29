/*
 * Configures the shared DefaultAttack behaviour through SetParam with a draw count of 1, a power
 * bonus of 5000, leader targeting, a 0 argument and hand draw type.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0508
    {
        // root 0508       : 攻撃 自分のパワー+5000 カード1枚を手札に加える
        public class Attack : DefaultAttack
        {
            private const int DRAW_PARAM      = 1;
            private const int POWER_UP_PARAM  = 5000;
            
            public static SkillBase Create()
            {
                Attack skill = new Attack();
                skill.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );
                return skill;
            }
        }
    }
}
