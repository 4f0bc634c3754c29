using UnityEngine;

namespace Battle
{
    namespace Skill_0132
    {
        /// <summary>
        /// ATTACK
        /// </summary>
        public class Attack : DefaultAttack
        {
            /// <summary> 引くカードの枚数 </summary>
            private const int DRAW_PARAM = 1;

            /// <summary> パワーアップのパラメータ </summary>
            private const int POWER_UP_PARAM = 0;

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
                Attack ret = new Attack();
                // This only draws one card; with a power value of 0 the base attack adds no power.
                ret.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER);
                return ret;
            }
        }
    }
}
