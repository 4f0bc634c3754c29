/*
 * Defines two skills for one card: Eternity, which only supplies a factory, and an automatic skill
 * that draws DRAW_NUM card from the deck. The automatic skill triggers while its card is in the
 * BULLET position, the hero's Color is "1" and the player has at most LIFE_BORDER life cards. The
 * operating player draws at once, while the other side waits for a SKILL log entry before drawing.
 * After finishing, the skill stays in END, so it cannot trigger again until the card leaves BULLET
 * or Stop or Reset returns it to NONE.
 */
using UnityEngine;

namespace Battle.Skill_NA_0181
{
    /// <summary>
    /// Adds no behaviour to SkillBase; Create is its factory.
    /// </summary>
    public class Eternity : SkillBase
    {
        public Eternity()
        {
        }
        public static SkillBase Create()
        {
            return (new Eternity());
        }
    }

    public class Automatic : SkillBase
    {
        private const int DRAW_NUM = 1;
        /// <summary>
        /// Inclusive ceiling: 4 life cards still trigger the skill and 5 do not.
        /// </summary>
        private const int LIFE_BORDER = 4;

        private enum STATE
        {
            NONE,
            DRAW,
            CONNECT_WAITING,
            END,
        }

        private STATE m_State = STATE.NONE;

        private Player m_CurrentPlayer = null;
        private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();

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

        public override bool IsPlayEffect()
        {
            return (true);
        }

        /// <summary>
        /// From NONE, all three checks must pass. In any other state the skill never triggers and
        /// only watches for the card leaving BULLET, which resets the state to NONE.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (Info.Position != CardInfo.POSITION.BULLET)
                {
                    return (false);
                }
                if (current_player.HeroCard.Color != "1")
                {
                    return (false);
                }
                if (current_player.LifeCard.Count > LIFE_BORDER)
                {
                    return (false);
                }
                return (true);
            }
            else
            {
                if (Info.Position != CardInfo.POSITION.BULLET)
                {
                    Reset();
                }
                return (false);
            }
        }
        /// <summary>
        /// A Start outside NONE calls Stop, which here only resets, and refuses.
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            if (m_State == STATE.NONE)
            {
                PlayLogInfo = log;
                if (IsOperationPlayer(StateInfo, current_player))
                {
                    m_DeckDrawToHand.StartFlow(DRAW_NUM);
                    m_State = STATE.DRAW;
                }
                else
                {
                    m_State = STATE.CONNECT_WAITING;
                }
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
                case STATE.DRAW:
                {
                    // Stays in DRAW until the draw flow reports that it is done.
                    if (m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player))
                    {
                        m_State = STATE.END;
                    }
                    break;
                }

                // Outside PvP the thinking routine may queue a log. While the clock is stopped it
                // counts for this card's owner (Info.PlayerType), and non-skill logs are passed to
                // phase.CommonPlayLogSetting.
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
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                    }

                    {
                        PlayLogInfo log_info = PlayLog.Instance.GetLog();
                        if (log_info != null)
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                            // The log carries no parameter for this skill, so any SKILL entry
                            // starts the one-card draw.
                            if (log_info.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = log_info;

                                m_DeckDrawToHand.StartFlow(DRAW_NUM);
                                m_State = STATE.DRAW;
                            }
                            else
                            {
                                phase.CommonPlayLogSetting(log_info);
                            }
                        }
                    }
                    break;

                // Returns true on every call until Reset.
                case STATE.END:
                    {
                        is_end = true;
                    }
                    break;

                default:
                    break;
            }

            return (is_end);
        }
        /// <summary>
        /// Stop and Reset both only return the state to NONE, since there is no effect to undo.
        /// </summary>
        public override void Stop()
        {
            Reset();
        }
        public override void Reset()
        {
            m_State = STATE.NONE;
        }

        /// <summary>
        /// Adds nothing to the AI log beyond what the base fills in.
        /// </summary>
        public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
        {
            base.AIPlayLog(ai_log, current_player, target_player);
        }
    }
}
