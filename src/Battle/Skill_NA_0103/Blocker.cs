/*
 * Adds an executed flag to the inherited DefaultBlocker. The flag turns true when the base Start
 * reports that the block began and false again on Stop. The NA_0103 Automatic reads it through
 * IsExecutedBlocker to decide whether to fire after an attack.
 */
namespace Battle.Skill_NA_0103
{
    //===========================================================================
    /// <summary>
    /// G.u bJ[ 
    /// </summary>
    //===========================================================================
    public class Blocker : DefaultBlocker
    {
        /// <summary>
        /// Stays false whenever the base Start refuses, so a block that did not start never enables
        /// the Automatic.
        /// </summary>
        private bool m_IsExecutedBlocker = false;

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

        //------------------------------------------------------------
        /// <summary>
        /// J.
        /// </summary>
        /// <param name="current_player">vC[.</param>
        /// <param name="target_player">Ύ.</param>
        /// <param name="log">Oȗp.</param>
        /// <returns>sǂ.</returns>
        //------------------------------------------------------------
        public override bool Start(Player current_player,
                                   Player target_player,
                                   PlayLogInfo log)
        {
            bool is_start = base.Start(current_player, target_player, log);
            if (is_start)
            {
                // blocker ̏ONtO.
                m_IsExecutedBlocker = true;
            }

            return is_start;
        }

        //------------------------------------------------------------
        /// <summary>
        /// ~.
        /// </summary>
        //------------------------------------------------------------
        public override void Stop()
        {
            // The base Stop runs first and the flag is cleared afterwards. From then on the
            // Automatic's blocker check fails until the next successful Start.
            base.Stop();

            m_IsExecutedBlocker = false;
        }

        /// <summary>
        /// blocker ̏O쐬ȂuďIȢt̗B.
        /// </summary>
        /// <returns>s킸true.</returns>
        public bool IsExecutedBlocker()
        {
            // A plain read with no side effects, so it can be called any number of times.
            return m_IsExecutedBlocker;
        }
    }
}
