/*
 * Reuses the NA_0095 Activated state machine unchanged and only swaps its counts. The player may
 * pick up to 2 rested energy cards instead of 1, with 1 drop and 1 draw as before.
 */
namespace Battle.Skill_NA_0096
{
    //===========================================================================
    /// <summary>
    /// J.עX 
    /// </summary>
    //===========================================================================
    public class Activated : Battle.Skill_NA_0095.Activated
    {
        // p[^.
        private const int NEW_SELECT_DROP_NUM = 1;
        private const int NEW_SELECT_ENERGY_NUM = 2;
        private const int NEW_DRAW_NUM = 1;

        /// <summary>
        /// RXgN^.
        /// </summary>
        //--------------------------------------------------------------------------
        public Activated()
        {
        }

        /// <summary>
        /// ̐.
        /// </summary>
        /// <returns>X^.</returns>
        //--------------------------------------------------------------------------
        public new static SkillBase Create()
        {
            Activated skill = new Activated();
            // The new modifier hides the base Create, so calling Create through this type gives
            // the changed counts, while the base Create still builds an NA_0095 instance. The
            // counts are set before the skill first runs.
            skill.SetParam(NEW_SELECT_DROP_NUM, NEW_SELECT_ENERGY_NUM, NEW_DRAW_NUM);
            return skill;
        }
    }
}
