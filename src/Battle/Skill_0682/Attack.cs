/*
 * Attack skill on the default attack; Create passes draw 1, power-up 3000, TARGET_TYPE.NONE, 0 and
 * DRAW_TYPE.HAND to SetParam.
 */
using System.Xml.Serialization;
using LitJson;

namespace Battle.Skill_0682
{
    public class Attack : DefaultAttack
    {
        private const int DRAW_PARAM = 1;
        private const int POWER_UP_PARAM = 3000;

        public Attack()
            : base()
        {

        }

        public new static SkillBase Create()
        {
            Attack skill = new Attack();
            skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
            return skill;
        }
    }
}
