/*
 * Defines an evolution skill with no behavior of its own. Create passes LIFE_BORDER 3, a draw
 * count of 1 and TYPE.HAND to DefaultEvolution.SetParam, which carries out the life condition and
 * the draw.
 */
using UnityEngine;

namespace Battle.Skill_0481
{
    public class Evolution : DefaultEvolution
    {
        private const int DRAW_NUM = 1;         // ドロー枚数
        private const int LIFE_BORDER = 3;     // ライフ条件

        //--------------------------------------------------------------------
        /**
         * @brief       コンストラクタ
         */
        public Evolution()
        {
        }
        //--------------------------------------------------------------------
        /**
         * @brief       使用クラスの生成
         */
        public static SkillBase Create()
        {
            Skill_0481.Evolution effect = new Skill_0481.Evolution();
            effect.SetParam(LIFE_BORDER, DRAW_NUM, TYPE.HAND);
            return effect;
        }
    }
}
