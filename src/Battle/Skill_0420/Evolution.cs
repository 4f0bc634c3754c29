/*
 * Builds an evolution skill on DefaultEvolution, passing a life border of 3, a draw count of 1 and
 * TYPE.HAND to SetParam.
 */
namespace Battle.Skill_0420
{
    public class Evolution : DefaultEvolution
    {
        // Param
        private const int LIFE_BORDER = 3;
        private const int DRAW_NUM = 1;

        public Evolution()
        {

        }

        public new static SkillBase Create()
        {
            Evolution skill = new Evolution();
            skill.SetParam(LIFE_BORDER, DRAW_NUM, TYPE.HAND);
            return skill;
        }
    }
}
