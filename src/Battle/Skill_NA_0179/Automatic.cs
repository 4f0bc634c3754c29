/*
 * Implements an automatic skill that lets its player move one or two life cards to hand and then
 * raises field power by POWER_UP_PARAM. It triggers when the card is in the character position,
 * the attack-skill check passes and more than one life card is left. IsExecute arms the skill,
 * Start chooses either the confirm window for the operating player or a wait for a log entry, and
 * Update advances the STATE machine once per call. The power bonus stays applied until IsExecute
 * sees the end of the turn and calls Stop, which removes the same amount only if it was added.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Battle.Skill_NA_0179
{
    public class Automatic : SkillBase
    {
        /// <summary>
        /// Upper bound for the on-screen life selection; FADE_IN sets the lower bound to 1, so the
        /// player takes one or two cards.
        /// </summary>
        private const int LIFE_DRAW_MAX_NUM = 2;
        /// <summary>
        /// Added by CommonFieldPowerUp in POWER_UP and subtracted by CommonFieldPowerDown in Stop,
        /// so both sides use this one constant and the net change is zero.
        /// </summary>
        private const int POWER_UP_PARAM = 5000;
        /// <summary>
        /// Seconds that ACTIVATE accumulates from Time.deltaTime before it starts moving the card.
        /// </summary>
        private const float EFFECT_WAIT_TIME = 1.0f;

        public enum SKILL_PARAM_SUB
        {
            /// <summary>
            /// Param index holding how many life cards to draw on the waiting path; -1 means the
            /// skill was declined, which sends CONNECT_WAITING straight to END.
            /// </summary>
            SELECT_LIFE_NUM = 3,
        }

        private enum STATE
        {
            NONE,

            CONFIRM,
            /// <summary>
            /// No Update case handles this state; it stays here until a confirm button callback
            /// sets FADE_IN or END.
            /// </summary>
            CONFIRM_WAIT,

            FADE_IN,
            LIFE_TO_HAND,
            LIFE_TO_HAND_AI,

            POWER_UP,

            CONNECT_WAITING,

            FADE_OUT,
            ACTIVATE,

            END,
        }

        private STATE m_State = STATE.NONE;
        /// <summary>
        /// Set only in POWER_UP. Stop checks it so that a declined run, which reaches END without
        /// POWER_UP, never subtracts power that was never added.
        /// </summary>
        private bool m_IsExecute = false;

        private Player m_CurrentPlayer = null;
        private LifeToHand m_LifeToHand = new LifeToHand();
        private LifeDrawToHand m_LifeDrawToHand = new LifeDrawToHand();

        private float m_WaitTime = 0.0f;

        public Automatic()
        {

        }
        public static SkillBase Create()
        {
            return new Automatic();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        /// <summary>
        /// While idle, each failed check returns SetReady(false); the last check needs at least two
        /// life cards, so one life card blocks the skill. Once started, the method does nothing
        /// until IsEndTurn is true, then calls Stop to revert the bonus and return to NONE.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (!IsEnableSkill(current_player, target_player))
                {
                    return (SetReady(false));
                }
                if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return (SetReady(false));
                }
                if (!IsExecuteAttackSkill(state_info, current_player))
                {
                    return (SetReady(false));
                }
                if (current_player.LifeCard.Count <= 1)
                {
                    return (SetReady(false));
                }
                return (SetReady(true));
            }
            else
            {
                if (!IsEndTurn(state_info))
                {
                    return (SetReady(false));
                }
                Stop();
                return (false);
            }
        }
        /// <summary>
        /// Starts only from NONE. m_WaitTime is cleared here because ACTIVATE adds to it. The
        /// operating player gets the confirm window and the other side waits for a log entry. A
        /// Start while the skill is already running stops it instead.
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                PlayLogInfo = log;
                m_CurrentPlayer = current_player;
                m_WaitTime = 0.0f;
                if (IsOperationPlayer(StateInfo, current_player))
                {
                    m_State = STATE.CONFIRM;
                }
                else
                {
                    m_State = STATE.CONNECT_WAITING;
                }
                SetReady(false);
                return (true);
            }
            else
            {
                Stop();
                return (false);
            }
        }
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.CONFIRM:

                    Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_147"));
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                    Field.Instance.m_FieldUI.SetConfirmButtonActive(true);

                    // Red declines: the clock stops, the UI fades out and the state jumps to END,
                    // skipping POWER_UP so m_IsExecute stays false.
                    Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack
                    (
                        () =>
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            Field.Instance.m_FieldUI.FadeOut();
                            m_State = STATE.END;
                        }
                    );

                    // Blue accepts and continues to the life selection in FADE_IN.
                    Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack
                    (
                        () =>
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            Field.Instance.m_FieldUI.FadeOut();
                            m_State = STATE.FADE_IN;
                        }
                    );

                    m_State = STATE.CONFIRM_WAIT;
                    break;

                case STATE.FADE_IN:
                {
                    bool is_log = (PlayLogInfo != null) ? PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) : true;

                    Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                    m_LifeToHand.TypeClear();
                    // NUM_MIN_MAX with MinNum 1 and MaxNum LIFE_DRAW_MAX_NUM makes the player pick
                    // one or two life cards.
                    m_LifeToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                    m_LifeToHand.SelectCardListFlow.MinNum = 1;
                    m_LifeToHand.SelectCardListFlow.MaxNum = LIFE_DRAW_MAX_NUM;

                    m_LifeToHand.StartFlow(true, current_player, target_player);
                    m_State = STATE.LIFE_TO_HAND;
                    break;
                }

                case STATE.LIFE_TO_HAND:
                    // UpdateFlow returns true once the selection flow is finished; the on-screen
                    // path and the logged path both lead to POWER_UP.
                    if (m_LifeToHand.UpdateFlow(phase, StateInfo, Info))
                    {
                        m_State = STATE.POWER_UP;
                    }
                    break;

                case STATE.LIFE_TO_HAND_AI:
                    if (m_LifeDrawToHand.UpdateFlow(phase, current_player, target_player))
                    {
                        m_State = STATE.POWER_UP;
                    }
                    break;

                // Runs for a single Update: it applies the bonus, plays the effect and sound, then
                // hands over to ACTIVATE.
                case STATE.POWER_UP:
                    m_IsExecute = true;

                    CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM, Card);

                    EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_UPPDER_FIELD, Info.Card.gameObject, Info.Card.GetCardEffectRot());
                    DSM.Play("SE", "20_skill_powerup");

                    m_State = STATE.ACTIVATE;
                    break;

                // On each call, outside PvP the thinking routine may queue a log, and the clock
                // runs for the target player's side while it is stopped. A queued SKILL log
                // decides the outcome; any other log type goes to phase.CommonPlayLogSetting so
                // that play keeps moving.
                case STATE.CONNECT_WAITING:
                    if (!Setting.Instance.m_IsPvp)
                    {
                        PlayLogInfo ai_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                        if (ai_log != null)
                        {
                            PlayLog.Instance.AddLog(ai_log);
                        }
                    }
                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(target_player.HeroCard.PlayerType);
                    }
                    {
                        PlayLogInfo log_info = PlayLog.Instance.GetLog();
                        if (log_info != null)
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                            if (log_info.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = log_info;
                                // A logged value such as 1 draws that many life cards through
                                // m_LifeDrawToHand; -1 ends without the bonus.
                                if (PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_LIFE_NUM] != -1)
                                {
                                    m_LifeDrawToHand.StartFlow(PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_LIFE_NUM]);
                                    m_State = STATE.LIFE_TO_HAND_AI;
                                }
                                else
                                {
                                    m_State = STATE.END;
                                }
                            }
                            else
                            {
                                phase.CommonPlayLogSetting(log_info);
                            }
                        }
                    }
                    break;

                case STATE.ACTIVATE:
                    // Example: at 60 frames per second, about 60 calls pass before the 1.0 second
                    // wait is met; after that the state also waits for the UI fade to finish.
                    m_WaitTime += Time.deltaTime;
                    if (m_WaitTime < EFFECT_WAIT_TIME)
                    {
                        break;
                    }
                    if (!Field.Instance.m_FieldUI.IsFadeActive())
                    {
                        // Clears REST and CONTROL and sets MOVE on this card; FADE_OUT then waits
                        // until MOVE clears.
                        Info.SetState(CardInfo.STATE.REST, false);
                        Info.SetState(CardInfo.STATE.CONTROL, false);
                        Info.SetState(CardInfo.STATE.MOVE, true);
                        m_State = STATE.FADE_OUT;
                    }
                    break;

                case STATE.FADE_OUT:
                    if (!Info.IsState(CardInfo.STATE.MOVE))
                    {
                        m_State = STATE.END;
                    }
                    break;

                // Reports completion on every call until Stop or Reset returns the state to NONE.
                case STATE.END:
                    is_end = true;
                    break;

                default:
                    break;
            }

            return (is_end);
        }
        /// <summary>
        /// Removes the bonus only when the skill finished after POWER_UP, then always returns to
        /// NONE; Reset goes through this same path.
        /// </summary>
        public override void Stop()
        {
            if ((m_State == STATE.END) &&
                (m_IsExecute))
            {
                CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, Card);
                m_IsExecute = false;
            }
            m_State = STATE.NONE;
        }
        public override void Reset()
        {
            Stop();
        }

        /// <summary>
        /// Fills the logged life count for the waiting side. It is -1 (declined) by default. It is
        /// 1 when the opponent has one life or fewer while this player has two or more, or when
        /// this player has four or more. Example: 3 own life and 2 opposing life gives -1, while 4
        /// own life gives 1. The AI never picks two cards.
        /// </summary>
        public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
        {
            base.AIPlayLog(ai_log, current_player, target_player);

            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_LIFE_NUM] = -1;

            if ((target_player.LifeCard.Count <= 1) && (current_player.LifeCard.Count >= 2))
            {
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_LIFE_NUM] = 1;
            }
            else if (current_player.LifeCard.Count >= 4)
            {
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_LIFE_NUM] = 1;
            }
        }
    }
}
