/*
 * Creates the attack skill, configured with DRAW_PARAM, POWER_UP_PARAM, a leader target, 0 and
 * hand draw through DefaultAttack's SetParam; the class adds no behavior of its own.
 */
namespace Battle
{
    namespace Skill_0537
    {
        public class Attack : DefaultAttack
        {
            private readonly static int DRAW_PARAM = 1;
            private readonly static int POWER_UP_PARAM = 5000;

            public Attack()
                : base()
            {
            }

            // このクラス生成（ファクトリから呼ばれる）
            public static SkillBase Create()
            {
                Attack skill = new Attack();
                skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
                return skill;
            }
        }
    }
}
