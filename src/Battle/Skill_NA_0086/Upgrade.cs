/*
 * Defines a skill with no behaviour of its own. Upgrade derives from SkillBase, adds no fields or
 * overrides, and only offers a static Create factory, so all of its run-time behaviour is
 * inherited from SkillBase.
 */
namespace Battle.Skill_NA_0086
{
    //===========================================================================
    /// <summary>
    /// W.U[T^ 
    /// </summary>
    //===========================================================================
    public class Upgrade : SkillBase
    {
        /// <summary>
        /// RXgN^.
        /// </summary>
        //--------------------------------------------------------------------------
        public Upgrade()
        {
        }

        /// <summary>
        /// ̐.
        /// </summary>
        /// <returns>X^.</returns>
        //--------------------------------------------------------------------------
        public static SkillBase Create()
        {
            // No SetParam call is made here, so the instance keeps the settings SkillBase starts
            // with.
            return new Upgrade();
        }
    }
}
