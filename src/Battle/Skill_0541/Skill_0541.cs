/*
 * Holds three battle skills for one card: an activated skill, an attack and a cooperation. The
 * activated skill can be used in the battle phase on the current player's turn, or in the defense
 * phase on the target player's turn, while the card sits in the hero position and the hand is not
 * empty. IsExecute gates use, and Start records the log and starts the hand-drop flow. Update then
 * steps through FADE, HAND_DROP, UP_PARAM and EXEC, and UP_PARAM adds 5000 battle power. Each
 * raise is counted in m_ContinueCnt so that Stop, also reached through BattleEndCheck, can take
 * back exactly as much power as was added. Attack and Cooperation only pass fixed settings to
 * their default base classes.
 */
namespace Battle.Skill_0541
{
    public class Activated : SkillBase
    {
        /// <summary>
        /// Added once in UP_PARAM and removed once per counted raise in Stop; both sides use this
        /// constant, so changing it keeps the raise and its removal equal.
        /// </summary>
        private const int POWER_UP_PARAM = 5000;

        /// <summary>
        /// Index into PlayLogInfo.Param where the chosen hand index is saved after a live choice
        /// and read back on replay.
        /// </summary>
        public enum SKILL_PARAM_0541
        {
            SELECT_HAND_INDEX = 3,
        }

        /// <summary>
        /// NONE is the idle state that IsRunning and IsExecute test; Update moves FADE to
        /// HAND_DROP, HAND_DROP to UP_PARAM once the drop finishes, then UP_PARAM to EXEC and EXEC
        /// back to NONE.
        /// </summary>
        private enum STATE
        {
            NONE,
            FADE,
            HAND_DROP,
            UP_PARAM,
            EXEC,
        };

        private STATE m_State;
        private HandToDrop m_HandToDrop = new HandToDrop();

        private Player m_CurrentPlayer;
        private Player m_TargetPlayer;
        /// <summary>
        /// Number of power raises currently in effect; it outlives the run, so after EXEC returns
        /// to NONE the power stays until Stop or BattleEndCheck removes it.
        /// </summary>
        private int m_ContinueCnt;

        public static SkillBase Create()
        {
            Activated is_skill = new Activated();
            return is_skill;
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_BATTLE;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC,
                Card.gameObject, Card.GetCardEffectRot());
        }

        public override bool IsPlayEffect()
        {
            return (false);
        }

        /// <summary>
        /// True from Start until Update's EXEC step or Stop returns the state to NONE.
        /// </summary>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE)
            {
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Checks run only while idle, and every failing check first lets BattleEndCheck remove a
        /// raise left from an earlier use before readiness is cleared; only the success path skips
        /// BattleEndCheck. Example: in the DEFENSE phase the turn test is made against
        /// target_player, not current_player.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (IsEnableSkill(current_player, target_player) == false)
                {
                    BattleEndCheck(state_info, current_player);
                    return (SetReady(false));
                }

                if (state_info.Phase != StateInfo.PHASE.BATTLE &&
                    state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    BattleEndCheck(state_info, current_player);
                    return (SetReady(false));
                }

                if (state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    if (IsCurrentTurn(state_info, current_player) == false)
                    {
                        BattleEndCheck(state_info, current_player);
                        return (SetReady(false));
                    }
                }
                else
                {
                    if (IsCurrentTurn(state_info, target_player) == false)
                    {
                        BattleEndCheck(state_info, current_player);
                        return (SetReady(false));
                    }
                }

                if (Info.Position != CardInfo.POSITION.HERO)
                {
                    BattleEndCheck(state_info, current_player);
                    return (SetReady(false));
                }

                // The hand-drop step needs at least one hand card, so an empty hand makes the
                // skill unavailable.
                if (current_player.HandCard.Count < 1)
                {
                    BattleEndCheck(state_info, current_player);
                    return (SetReady(false));
                }

                return (SetReady(true));
            }

            // While a run is under way the skill is never offered again.
            return (SetReady(false));
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // The players are stored on every call because UP_PARAM, Stop and BattleEndCheck later
            // use these fields instead of their own arguments.
            m_CurrentPlayer = current_player;
            m_TargetPlayer = target_player;

            if (m_State == STATE.NONE)
            {
                PlayLogInfo = log;
                // When this side does not own the log, the hand index is taken from the log
                // instead of being chosen, and is_select tells the flow which path to take.
                bool is_select = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                if (is_select == false)
                {
                    m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0541.SELECT_HAND_INDEX];
                }
                m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                m_HandToDrop.StartFlow(is_select);

                m_State = STATE.FADE;

                // Readiness is cleared as soon as the run starts, so the skill is not offered
                // again while it runs.
                SetReady(false);

                return (true);
            }

            // Starting while a run is already in progress cancels it through Stop, which also
            // removes any counted raise.
            Stop();

            return (false);
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.FADE:
                    {
                        // The state moves on in the same call, so the hand-drop flow starts
                        // without waiting for the fade.
                        Field.Instance.m_FieldUI.FadeIn(0.4f);
                        m_State = STATE.HAND_DROP;
                        break;
                    }

                case STATE.HAND_DROP:
                    {
                        // The state stays HAND_DROP and Update returns false until UpdateFlow
                        // reports the drop is done.
                        if (m_HandToDrop.UpdateFlow(Info, current_player) != false)
                        {
                            Field.Instance.m_FieldUI.FadeOut(null);

                            // Only the side that owns the log writes back the chosen index and
                            // adds the log, so a replay does not log a second time.
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) != false)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0541.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }

                            m_State = STATE.UP_PARAM;
                        }
                        break;
                    }

                case STATE.UP_PARAM:
                    {
                        BattleFieldPowerUp(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM);
                        // The count must rise exactly once per BattleFieldPowerUp, or Stop would
                        // remove too little or too much.
                        ++m_ContinueCnt;

                        m_State = STATE.EXEC;
                        break;
                    }

                case STATE.EXEC:
                    {
                        // Returns to NONE and ends the run, but the raise and its count stay in
                        // place.
                        m_State = STATE.NONE;
                        is_end = true;

                        break;
                    }
            }

            return (is_end);
        }

        public override void Stop()
        {
            // One power-down per counted raise: with m_ContinueCnt at 2, two calls remove 5000
            // each, 10000 in all, before the count is set back to 0.
            for (int i = 0; i < m_ContinueCnt; ++i)
            {
                BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM);
            }

            m_ContinueCnt = 0;
            SetReady(false);

            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }

        /// <summary>
        /// Removes the raise only when one is counted and IsCurrentBattlePhase holds for
        /// current_player; in any other case the power is left as it is.
        /// </summary>
        private void BattleEndCheck(StateInfo state_info, Player current_player)
        {
            if (m_ContinueCnt > 0)
            {
                if (IsCurrentBattlePhase(state_info, current_player) != false)
                {
                    Stop();
                }
            }
        }
    }

    public class Attack : DefaultAttack
    {
        private const int POWER_UP_PARAM = 5000;
        private const int DRAW_PARAM = 1;

        public static SkillBase Create()
        {
            Attack is_skill = new Attack();
            // The attack draws 1 card and adds 5000 power with the leader as target, all through
            // DefaultAttack's parameters.
            is_skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER);
            return is_skill;
        }

    }

    public class Cooperation : DefaultCooperation
    {
        public const int DRAW_NUM = 0;

        public static SkillBase Create()
        {
            Cooperation is_skill = new Cooperation();
            // Passes a draw count of 0 together with TYPE.HAND to the default cooperation.
            is_skill.SetParam(DRAW_NUM, TYPE.HAND);
            return is_skill;
        }
    }

}
