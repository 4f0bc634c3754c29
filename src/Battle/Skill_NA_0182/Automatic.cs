/*
 * Implements an automatic skill that watches the opponent's selectable energy outside this
 * player's own turn. When that count rises above the lowest value seen, the skill drops up to one
 * of the opponent's energy cards. IsExecute keeps two baselines between calls, m_EnergyNum and
 * m_AllEnergyNum; a rise in the opponent's total energy count resets both instead of triggering.
 * SetEvertInfo, which the counter skill in Skill_NA_0183 calls on a dropped character's skills,
 * makes the next rise clear the baseline rather than fire. Start and Update then run the selection
 * either on screen or from a logged index.
 */
namespace Battle.Skill_NA_0182
{
    using UnityEngine;

    public class Automatic : SkillBase
    {
        private const int SELECT_NUM = 1;

        private enum STATE
        {
            NONE,
            EXEC,
            ENERGY_SELECT,
            ENERGY_SELECT_WAIT,
            ENERGY_SELECT_OUT,
            ENERGY_CONNECT_WAITING,
            ENERGY_MOVE,
            END,
        }
        private STATE m_State = STATE.NONE;

        private Player m_CurrentPlayer = null;
        private EnergyToDrop m_EnergyToDrop = new EnergyToDrop();

        /// <summary>
        /// Lowest selectable energy count seen on the opponent since the last reset; -1 means
        /// unset.
        /// </summary>
        private int m_EnergyNum;
        /// <summary>
        /// Opponent's total energy count taken as the baseline; -1 means unset, and any higher
        /// total resets the skill.
        /// </summary>
        private int m_AllEnergyNum;
        /// <summary>
        /// Set by SetEvertInfo and used up by the next rise in selectable energy, which then clears
        /// m_EnergyNum instead of triggering.
        /// </summary>
        private bool m_IsEvert = false;

        public enum SKILL_PARAM_SUB
        {
            /// <summary>
            /// Param index holding the PosIndex of the opposing energy to drop; -1 means none,
            /// which ends the skill without a selection.
            /// </summary>
            SELECT_INDEX_1 = 3,
        }

        public Automatic()
        {
        }
        public static SkillBase Create()
        {
            return (new Automatic());
        }

        public override SKILL_TYPE GetSkillType()
        {
            return (SKILL_TYPE.AUTOMATIC);
        }
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        public override bool IsPlayEffect()
        {
            return (true);
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // 今のターンのプレイヤーが変わったらリセットする
            if (state_info.Phase == StateInfo.PHASE.END)
            {
                // Clearing the minimum in each END phase makes the next idle call record the
                // current count as a fresh baseline.
                m_EnergyNum = -1;
            }

            if (m_State == STATE.NONE)
            {
                if (IsCurrentTurn(state_info, current_player))
                {
                    return (false);
                }

                if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return (false);
                }

                // The skill never triggers during these early phases.
                switch (state_info.Phase)
                {
                    case StateInfo.PHASE.DRAW:
                    case StateInfo.PHASE.CHARGE:
                    case StateInfo.PHASE.START:
                        {
                            return (false);
                        }
                    default:
                        break;
                }

                // EVERTで強力エナジーが出てしまう問題対策
                //   初期エナジーの数までは見る対象にならない
                int phase_energy_num = target_player.EnergyCard.Count;
                if (m_AllEnergyNum == -1)
                {
                    m_AllEnergyNum = phase_energy_num;
                }
                // 相手が新たにエナジーを追加したらリセット
                if (phase_energy_num > m_AllEnergyNum)
                {
                    Reset();
                    return (false);
                }

                int current_num = target_player.GetSelectableEnergyCount();
                // Example: with a total baseline of 3 and a recorded selectable count of 1, a
                // later call that sees selectable 2 with the total still 3 sets EXEC and returns
                // true. A lower count only lowers the recorded minimum, and an equal count changes
                // nothing.
                if ((m_EnergyNum == -1) || (current_num < m_EnergyNum))
                {
                    m_EnergyNum = current_num;
                }
                else if (current_num > m_EnergyNum)
                {
                    if (m_IsEvert)
                    {
                        m_EnergyNum = -1;
                        m_IsEvert = false;
                    }
                    else
                    {
                        m_State = STATE.EXEC;
                        return (true);
                    }
                }
                return (false);
            }
            else if (m_State == STATE.EXEC)
            {
                return (true);
            }

            // Every running or finished state waits for the end of the turn to reset, so the skill
            // fires at most once before the turn ends.
            if (IsEndTurn(state_info))
            {
                Reset();
            }
            return (false);
        }
        /// <summary>
        /// Only an armed skill (EXEC) can start. The operating player selects on screen, and the
        /// other side waits for a log entry.
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            if (m_State == STATE.EXEC)
            {
                PlayLogInfo = log;
                if (IsOperationPlayer(StateInfo, current_player))
                {
                    m_State = STATE.ENERGY_SELECT;
                }
                else
                {
                    m_State = STATE.ENERGY_CONNECT_WAITING;
                }
                return (true);
            }
            return (false);
        }
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.ENERGY_SELECT:
                    if (target_player.EnergyCard.Count > 0)
                    {
                        // When is_log is true, the selection happens on screen with zero or one
                        // card allowed, so the player may pick none; otherwise the logged PosIndex
                        // is applied directly.
                        bool is_log = (PlayLogInfo != null) ? PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) : true;

                        m_EnergyToDrop.TypeClear();

                        if (is_log)
                        {
                            m_EnergyToDrop.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                            m_EnergyToDrop.SelectCardListFlow.MinNum = 0;
                            m_EnergyToDrop.SelectCardListFlow.MaxNum = SELECT_NUM;
                        }
                        else
                        {
                            m_EnergyToDrop.m_SelectNum = SELECT_NUM;
                            m_EnergyToDrop.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1]);
                        }

                        // target_player is passed first because the energy being dropped belongs
                        // to the opponent.
                        m_EnergyToDrop.StartFlow(is_log, target_player, current_player, false);
                        m_State = STATE.ENERGY_SELECT_WAIT;
                    }
                    else
                    {
                        // With no opposing energy there is nothing to drop, so the skill ends at
                        // once.
                        m_State = STATE.END;
                    }
                    break;

                case STATE.ENERGY_SELECT_WAIT:
                    if (m_EnergyToDrop.UpdateFlow(phase, StateInfo, Info))
                    {
                        // 相手のドロップ領域の最新を強制的に動かす
                        if (target_player.DropCard.Count > 0)
                        {
                            // Sets the newest card in the opponent's drop area to MOVE, then
                            // refreshes the opponent's energy counter on the field UI.
                            int last_index = (target_player.DropCard.Count - 1);
                            target_player.DropCard[last_index].SetState(CardInfo.STATE.REST, false);
                            target_player.DropCard[last_index].SetState(CardInfo.STATE.CONTROL, false);
                            target_player.DropCard[last_index].SetState(CardInfo.STATE.MOVE, true);
                        }
                        Field.Instance.m_FieldUI.SetEnergyNumber(target_player.EnergyCard, target_player.HeroCard.PlayerType);

                        m_State = STATE.END;
                    }
                    break;

                case STATE.ENERGY_CONNECT_WAITING:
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
                        // While waiting, the clock counts for this card's owner.
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                    }

                    {
                        PlayLogInfo log_info = PlayLog.Instance.GetLog();
                        if (log_info != null)
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                            if (log_info.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = log_info;
                                int left_num = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1];
                                // -1 from the log means no energy was chosen, so the skill ends.
                                // Any index sends it back to ENERGY_SELECT, which reads that index
                                // from the same log.
                                if (left_num != -1)
                                {
                                    m_State = STATE.ENERGY_SELECT;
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

                case STATE.END:
                    {
                        is_end = true;
                    }
                    break;
            }

            return (is_end);
        }
        /// <summary>
        /// Returns to NONE and clears both baselines, so the next idle IsExecute records fresh
        /// counts.
        /// </summary>
        public override void Reset()
        {
            m_State = STATE.NONE;
            m_EnergyNum = -1;
            m_AllEnergyNum = -1;
        }

        /// <summary>
        /// Picks the first selectable opposing energy in list order. If none is selectable it falls
        /// back to the first energy card of any kind, and with no energy the value stays -1.
        /// Example: energies at PosIndex 0 and 1 where only 1 is selectable give 1.
        /// </summary>
        public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
        {
            base.AIPlayLog(ai_log, current_player, target_player);

            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1] = -1;

            for (int i = 0; i < target_player.EnergyCard.Count; i++)
            {
                if (target_player.EnergyCard[i].IsSelectableEnergy())
                {
                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1] = target_player.EnergyCard[i].PosIndex;
                    break;
                }
            }

            if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1] == -1)
            {
                for (int i = 0; i < target_player.EnergyCard.Count; i++)
                {
                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1] = target_player.EnergyCard[i].PosIndex;
                    break;
                }
            }
        }

        /// <summary>
        /// Sets the flag only while idle, so a skill that has already triggered or is running is
        /// not affected.
        /// </summary>
        public override void SetEvertInfo()
        {
            if (m_State == STATE.NONE)
            {
                m_IsEvert = true;
            }
        }
    }
}
