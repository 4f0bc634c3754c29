using UnityEngine;

namespace Battle
{
    namespace Skill_0129
    {

        /// <summary>
        /// ATTACK
        /// </summary>
        public class Attack : DefaultAttack
        {
            /// <summary> 引くカードの枚数 </summary>
            private const int DRAW_PARAM = 1;

            /// <summary> パワーアップのパラメータ </summary>
            private const int POWER_UP_PARAM = 5000;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public Attack() : base() { }

            //**************************************************
            // SkillBase override
            //**************************************************
            /// <summary>
            /// SkillBase 生成
            /// </summary>
            /// <returns>生成したもの</returns>
            public static SkillBase Create()
            {
                // Draws one card and, per the base attack, adds 5000 power with the leader as
                // target; the meaning of the three arguments is fixed by DefaultAttack.SetParam.
                Attack ret = new Attack();
                ret.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER);
                return ret;
            }
        }
    }
}
