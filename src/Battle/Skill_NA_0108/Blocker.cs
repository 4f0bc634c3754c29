/*
 * A blocker skill with no changes of its own. It derives from DefaultBlocker, adds no fields or
 * overrides, and its Create factory returns a new instance, so all of its blocking behaviour is
 * inherited. Unlike the NA_0103 Blocker it keeps no executed flag.
 */
namespace Battle.Skill_NA_0108
{
    //===========================================================================
    /// <summary>
    /// G.Iu bJ[ 
    /// </summary>
    //===========================================================================
    public class Blocker : DefaultBlocker
    {
        /// <summary>
        /// RXgN^.
        /// </summary>
        //--------------------------------------------------------------------------
        public Blocker()
        {
        }

        /// <summary>
        /// ̐.
        /// </summary>
        /// <returns>X^.</returns>
        //--------------------------------------------------------------------------
        public static SkillBase Create()
        {
            return new Blocker();
        }
    }
}
