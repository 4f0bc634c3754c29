/*
 * Defines a skill with no behaviour of its own. Automatic derives from SkillBase, adds no fields
 * or overrides, and only offers a static Create factory, so everything it does at run time comes
 * from SkillBase.
 */
namespace Battle.Skill_NA_0086
{
    //===========================================================================
    /// <summary>
    /// W.Xp[_[ 
    /// </summary>
    //===========================================================================
    public class Automatic : SkillBase
    {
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
            // No SetParam call is made here, so the instance keeps the settings SkillBase starts
            // with.
            return new Automatic();
        }
    }
}
