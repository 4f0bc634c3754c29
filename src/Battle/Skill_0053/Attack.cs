/*
 * Creates the default attack skill for this card and configures it through SetParam with a draw
 * parameter of 1, a power-up of 5000, the leader target, 0 and the hand draw type.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0053
{
    /// <summary>
    /// 攻撃スキル
    /// </summary>
    public class Attack : DefaultAttack
    {
        private const int DRAW_PARAM = 1;
        private const int POWER_UP_PARAM = 5000;

        /// <summary>
        /// インスタンス生成
        /// </summary>
        public static SkillBase Create()
        {
            Attack attack = new Attack();
            attack.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
            return attack;
        }
    }
}
