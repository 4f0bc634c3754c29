/*
 * Defines an attack skill entirely through DefaultAttack. Create configures a draw of 1 card to
 * hand and a 5000 power increase, with TARGET_TYPE.LEADER and 0 as the other settings.
 */
using UnityEngine;

namespace Battle.Skill_0481
{
    public class Attack : DefaultAttack
    {
        private const int DRAW_PARAM = 1;        // ドロー枚数
        private const int POWER_UP_PARAM = 5000; // パワー上昇値

        //--------------------------------------------------------------------
        /**
         * @brief       コンストラクタ
         */
        public Attack()
        {
        }

        public static SkillBase Create()
        {
            Skill_0481.Attack info = new Skill_0481.Attack();
            info.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0,DRAW_TYPE.HAND);
            return info;
        }
    }
}
