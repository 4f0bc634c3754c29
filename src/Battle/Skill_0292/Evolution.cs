/*
 * Create builds a DefaultEvolution and calls SetParam with a life border of 4, a draw count of 0
 * and the HAND type.
 */
namespace Battle
{
    namespace Skill_0292
    {
        // 【DS-VS01】ザーボン(Sec.17)
        public class Evolution : DefaultEvolution
        {
            private const int DRAW_NUM = 0;
            private const int LIFE_BORDER = 4;

            public static SkillBase Create()
            {
                Evolution skill = new Evolution();
                skill.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);
                return skill;
            }
        }
    }
}
