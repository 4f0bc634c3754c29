/*
 * An automatic skill that acts after an attack ends. If its own card is rested and this
 * namespace's Blocker skill on that card has executed, it clears the card's REST state. IsExecute
 * checks those conditions and Start moves from idle to ACTIVATE_IN. Update, called repeatedly,
 * clears REST and CONTROL and sets MOVE, then waits until MOVE has been cleared before finishing
 * and going back to idle. It records no play log and asks the player for no choice.
 */
namespace Battle.Skill_NA_0103
{
    //===========================================================================
    /// <summary>
    /// W.ŗs OhIuZbg 
    /// </summary>
    //===========================================================================
    public class Automatic : SkillBase
    {
        /// <summary>
        /// Idle, then the state change, then the wait for it to complete, then the final step that
        /// returns to idle.
        /// </summary>
        private enum STATE
        {
            NONE = 0,
            ACTIVATE_IN,
            ACTIVATE,
            END
        }
        private STATE m_State = STATE.NONE;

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
            return new Automatic();
        }

        //------------------------------------------------------------
        /// <summary>
        /// ½ʒuX^Cv.
        /// </summary>
        /// <returns>X^.</returns>
        //------------------------------------------------------------
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        //------------------------------------------------------------
        /// <summary>
        /// ̏ŃXLTƶɍsĈǂ.
        /// </summary>
        /// <returns>TtO.</returns>
        //------------------------------------------------------------
        public override bool IsPlayEffect()
        {
            return true;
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
        }

        //------------------------------------------------------------
        /// <summary>
        /// 
        /// </summary>
        /// <param name="state_info">ԏ.</param>
        /// <param name="current_player">vC[.</param>
        /// <param name="target_player">Ύ.</param>
        /// <returns></returns>
        //------------------------------------------------------------
        public override bool IsExecute(StateInfo state_info,
                                        Player current_player,
                                        Player target_player)
        {
            // Checked only when idle, so a running activation is never offered again.
            if (m_State == STATE.NONE)
            {
                // Xp[ƗL سȂ for Z[u[h.
                if (!IsEnableSkill(current_player, target_player))
                {
                    return false;
                }

                // ȔI.
                if (!IsEndAttack(state_info))
                {
                    return false;
                }

                // ̃[DAPĂ.
                if (!Info.IsState(CardInfo.STATE.REST))
                {
                    return false;
                }

                // ONJuzuIĂꍇ battle_over = false.
                bool has_blocker_skill = false;
                // The as cast matches only Battle.Skill_NA_0103.Blocker from this namespace, so
                // blocker skills of other types do not count. Its flag is true from a successful
                // Start until Stop, and the loop stops at the first one set.
                foreach (SkillBase skill in Info.SkillList)
                {
                    Blocker blocker_skill = skill as Blocker;
                    if (blocker_skill != null)
                    {
                        if (blocker_skill.IsExecutedBlocker())
                        {
                            has_blocker_skill = true;
                            break;
                        }
                    }
                }

                if (!has_blocker_skill)
                {
                    return false;
                }

                return true;
            }

            return false;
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
            // Start stores no log and leaves readiness alone. A second Start while running is
            // refused, and the current run continues.
            if (m_State == STATE.NONE)
            {
                m_State = STATE.ACTIVATE_IN;
                return true;
            }

            return false;
        }

        //------------------------------------------------------------
        /// <summary>
        /// XVG.
        /// </summary>
        /// <param name="phase">݂̃Xe[Y.</param>
        /// <param name="current_player">vC[.</param>
        /// <param name="target_player">Ύ.</param>
        /// <returns>XL.</returns>
        //------------------------------------------------------------
        public override bool Update(PhaseBase phase,
                                    Player current_player,
                                    Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
            case STATE.ACTIVATE_IN:
            {
                // KR[hsԂ .
                Info.SetState(CardInfo.STATE.REST, false);
                // REST and CONTROL are cleared and MOVE is set in one step, and ACTIVATE then
                // waits on MOVE.
                Info.SetState(CardInfo.STATE.CONTROL, false);
                Info.SetState(CardInfo.STATE.MOVE, true);

                m_State = STATE.ACTIVATE;
            }
            break;

            case STATE.ACTIVATE:
            {
                // XƂp\񂓂Ă
                if (!Info.IsState(CardInfo.STATE.MOVE))
                {
                    m_State = STATE.END;
                }
            }
            break;

            case STATE.END:
            {
                // END goes back to NONE before reporting completion, so the skill is idle again
                // and IsExecute can fire it after a later attack.
                m_State = STATE.NONE;
                is_end = true;
            }
            break;
            }

            return is_end;
        }

        //------------------------------------------------------------
        /// <summary>
        /// .
        /// </summary>
        //------------------------------------------------------------
        public override void Stop()
        {
            // Stop and Reset only return to idle and leave the card's states alone, so a run
            // stopped after ACTIVATE_IN leaves MOVE set.
            m_State = STATE.NONE;
        }

        //------------------------------------------------------------
        /// <summary>
        /// Zbg.
        /// </summary>
        //------------------------------------------------------------
        public override void Reset()
        {
            m_State = STATE.NONE;
        }
    }
}
