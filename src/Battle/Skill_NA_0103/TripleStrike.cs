/*
 * Raises the owning card's Strike by a fixed 2 while the skill is in effect, on top of the attack
 * behaviour inherited from DefaultAttack. PlaySkillEffect plays the execution effect and adds the
 * bonus to Info.Strike. Stop subtracts the same 2 before calling the base Stop. ExpectationStrike
 * returns the bonus without applying it.
 */
namespace Battle.Skill_NA_0103
{
    //===========================================================================
    /// <summary>
    /// V.gCvXgCN 
    /// </summary>
    //===========================================================================
    public class TripleStrike : DefaultAttack
    {
        /// <summary>
        /// One value drives both the increase and the decrease, so they cancel out. For example,
        /// Strike 1 becomes 3 on PlaySkillEffect and returns to 1 on Stop.
        /// </summary>
        private const int STRIKE_UP_PARAM = 2;

        /// <summary>
        /// RXgN^.
        /// </summary>
        //--------------------------------------------------------------------------
        public TripleStrike()
        {
        }

        /// <summary>
        /// ̐.
        /// </summary>
        /// <returns>X^.</returns>
        //--------------------------------------------------------------------------
        public static SkillBase Create()
        {
            TripleStrike skill = new TripleStrike();
            // The first two arguments are zero. These are the positions where the NA_0096
            // Automatic passes its DRAW_NUM and POWER_UP_PARAM.
            skill.SetParam(0, 0, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
            return skill;
        }

        //------------------------------------------------------------
        /// <summary>
        /// XLËƶ.
        /// </summary>
        //------------------------------------------------------------
        public override void PlaySkillEffect()
        {
            // G.
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC,
                                        Card.gameObject,
                                        Card.GetCardEffectRot(), 0.0f);

            // Called with the bonus before Strike changes, both here and in Stop.
            CheckUpdateStrikeParam(aip, STRIKE_UP_PARAM);

            // IsUpdateParam is set after the change to flag the card's new value. Stop does the
            // same after lowering it, so each PlaySkillEffect has to be paired with one Stop, or
            // Strike drifts by 2.
            Info.Strike += STRIKE_UP_PARAM;
            Info.IsUpdateParam = true;
        }

        //------------------------------------------------------------
        /// <summary>
        /// ~.
        /// </summary>
        //------------------------------------------------------------
        public override void Stop()
        {
            CheckUpdateStrikeParam(aip, STRIKE_UP_PARAM);

            Info.Strike -= STRIKE_UP_PARAM;
            Info.IsUpdateParam = true;

            base.Stop();
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// \z.
        /// </summary>
        /// <returns>Xgp[U[Wl.</returns>
        //--------------------------------------------------------------------------
        public override int ExpectationStrike()
        {
            return STRIKE_UP_PARAM;
        }
    }
}
