/*
 * Builds a DefaultAttack whose SetParam receives draw 1, power-up 5000, TARGET_TYPE.LEADER, 0 and
 * DRAW_TYPE.HAND.
 */
namespace Battle.Skill_0422
{
    public class Attack : DefaultAttack
    {
        private const int DRAW_PARAM = 1;
        private const int POWER_UP_PARAM = 5000;

        public Attack()
        {

        }

        public new static SkillBase Create()
        {
            Attack skill = new Attack();
            skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
            return skill;
        }
    }
}
