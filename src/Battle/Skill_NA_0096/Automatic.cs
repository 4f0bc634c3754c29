/*
 * An attack skill built on DefaultAttack that only sets parameters. Create passes DRAW_NUM 1,
 * POWER_UP_PARAM 0, TARGET_TYPE.NONE, 0 and DRAW_TYPE.HAND to SetParam, and all run-time behaviour
 * comes from DefaultAttack.
 */
namespace Battle.Skill_NA_0096
{
    //===========================================================================
    /// <summary>
    /// W.ɍs XU 
    /// </summary>
    //===========================================================================
    public class Automatic : DefaultAttack
    {
        private const int DRAW_NUM = 1; // GzܐŃ[ăpĢ.
        private const int POWER_UP_PARAM = 0;

        /// <summary>
        /// RXgN^.
        /// </summary>
        //--------------------------------------------------------------------------
        public Automatic()
        {
        }

        /// <summary>
        /// ̐.
        /// </summary>
        /// <returns>X^.</returns>
        //--------------------------------------------------------------------------
        public static SkillBase Create()
        {
            Automatic skill = new Automatic();
            // TARGET_TYPE.NONE goes in the position where the strike skills pass LEADER, and
            // DRAW_NUM is the only non-zero count.
            skill.SetParam(DRAW_NUM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
            return skill;
        }
    }
}
