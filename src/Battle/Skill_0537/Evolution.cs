/*
 * Creates the evolution skill, configured with LIFE_BORDER, DRAW_NUM and the HAND type through
 * DefaultEvolution's SetParam; the class adds no behavior of its own.
 */
namespace Battle
{
    namespace Skill_0537
    {
        public class Evolution : DefaultEvolution
        {
            private readonly static int DRAW_NUM = 1;
            private readonly static int LIFE_BORDER = 3;

            public Evolution()
                : base()
            {
            }

            // このクラス生成（ファクトリから呼ばれる）
            public static SkillBase Create()
            {
                Evolution skill = new Evolution();
                skill.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);
                return skill;
            }
        }
    }
}
