/*
 * Configures a DefaultAttack with this skill's DRAW_PARAM and POWER_UP_PARAM, the LEADER target
 * type, 0 and the HAND draw type; DefaultAttack supplies the attack behaviour.
 */
namespace Battle
{
    namespace Skill_0418
    {
        public class Attack : DefaultAttack
        {
            private const int DRAW_PARAM = 1;
            private const int POWER_UP_PARAM = 0x1388;

            public Attack()
            {
            }

            public static SkillBase Create()
            {
                Attack attack = new Attack();
                attack.SetParam(DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND);
                return attack;
            }
        }
    }
}
