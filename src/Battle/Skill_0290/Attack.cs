/*
 * Attack skill that only configures DefaultAttack: a draw of 1, a 5000 power-up, the leader as
 * target, 0, and drawing to the hand. It uses the base Update unchanged.
 */
namespace Battle.Skill_0290
{
    //----------------------------------------------
    // アタック
    //----------------------------------------------
    public class Attack : DefaultAttack
    {
        private const int DRAW_PARAM = 1;
        private const int POWER_UP_PARAM = 5000;

        //----------------------------------------------
        // 初期化
        //----------------------------------------------
        public Attack() : base()
        {
        }

        //----------------------------------------------
        // 作成
        //----------------------------------------------
        public static SkillBase Create()
        {
            Attack skill = new Attack();
            skill.SetParam(
                DRAW_PARAM,
                POWER_UP_PARAM,
                TARGET_TYPE.LEADER,
                0,
                DRAW_TYPE.HAND
            );
            return skill;
        }
    }
}
