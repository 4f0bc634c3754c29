/*
 * Builds an evolution skill on DefaultEvolution, giving SetParam a life border of 3, a draw count
 * of 1 and TYPE.HAND.
 */
namespace Battle.Skill_0422
{
    public class Evolution : DefaultEvolution
    {
        private const int DRAW_NUM = 1;
        private const int LIFE_BORDER = 3;   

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
