/*
 * Configures the inherited DefaultEvolution behaviour with fixed values and adds nothing else.
 * Create passes LIFE_BORDER 4, DRAW_NUM 2 and TYPE.HAND to SetParam, and DefaultEvolution decides
 * what those values control.
 */
namespace Battle.Skill_NA_0095
{
    //===========================================================================
    /// <summary>
    /// M.i s/ m 
    /// </summary>
    //===========================================================================
    public class Evolution : DefaultEvolution
    {
        private const int DRAW_NUM = 2;
        private const int LIFE_BORDER = 4;

        /// <summary>
        /// RXgN^.
        /// </summary>
        //--------------------------------------------------------------------------
        public Evolution()
        {
        }

        /// <summary>
        /// ̐.
        /// </summary>
        /// <returns>X^.</returns>
        //--------------------------------------------------------------------------
        public static SkillBase Create()
        {
            Evolution skill = new Evolution();
            // Only an instance built by Create carries these values; the plain constructor leaves
            // DefaultEvolution's own settings.
            skill.SetParam(LIFE_BORDER, DRAW_NUM, TYPE.HAND);
            return skill;
        }
    }
}
