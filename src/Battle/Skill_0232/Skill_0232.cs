/*
 * Declares three skills for one card by passing fixed values to shared base classes: an attack
 * skill configured through DefaultAttack.SetParam, a strike skill built on Skill_0028.BaseStrike
 * with a draw count of 1, and an evolution skill configured through DefaultEvolution.SetParam.
 * Each Create builds its instance and sets the parameters before returning it.
 */
using UnityEngine;

namespace Battle.Skill_0232
{
    public class Attack : DefaultAttack
    {
        private const int DRAW_PARAM = 1;
        private const int POWER_UP_PARAM = 5000; // プラス修正.

        /// <summary>
        /// インスタンスを作成します.
        /// </summary>
        /// <returns> インスタンス.</returns>
        public static SkillBase Create()
        {
            Attack skill = new Attack();

            // Arguments in order: draw count, power bonus, LEADER as target type, 0 for the fourth
            // setting, and HAND as draw type.
            skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND);

            return skill;
        }
    }

    public class Strike : Battle.Skill_0028.BaseStrike
    {
        private const int DRAW_NUM = 1;

        /// <summary>
        /// インスタンスを作成します.
        /// </summary>
        /// <returns> インスタンス.</returns>
        public static SkillBase Create()
        {
            Strike skill = new Strike();

            skill.SetParam(DRAW_NUM);

            return skill;
        }
    }

    public class Evolution : DefaultEvolution
    {
        private const int DRAW_NUM = 0;
        private const int LIFE_BORDER = 4;

        /// <summary>
        /// インスタンスを作成します.
        /// </summary>
        /// <returns> インスタンス.</returns>
        public static SkillBase Create()
        {
            Evolution skill = new Evolution();

            skill.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);

            return skill;
        }
    }
}
