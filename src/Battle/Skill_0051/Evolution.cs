/*
 * Creates the default evolution skill for this card, passing SetParam the life border of 3 first,
 * then a draw count of 1 and the hand type.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0051
{
    /// <summary>
    /// 進化スキル
    /// </summary>
    public class Evolution : DefaultEvolution
    {
        private const int DRAW_NUM = 1;
        private const int LIFE_BORDER = 3;

        /// <summary>
        /// インスタンス生成
        /// </summary>
        public static SkillBase Create()
        {
            Evolution evolution = new Evolution();
            evolution.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);
            return evolution;
        }
    }
}
