/*
 * Runs a main-phase activated skill as a state machine. When the player has at least one character
 * that IsSelectableCharacter accepts, it runs the BattleToDrop flow, then lets the player pick up
 * to SELECT_ENERGY_NUM rested energy cards through EnergyToActive, then draws DRAW_NUM cards
 * through DeckDrawToHand. IsExecute decides readiness, Start picks the first state, and Update is
 * called repeatedly, doing one step per call until it returns true at END. The operating player's
 * choices are written into a PlayLogInfo and sent as one log; the other side replays them from the
 * received log.
 */
using System;
using System.Collections.Generic;

namespace Battle.Skill_NA_0095
{
    //===========================================================================
    /// <summary>
    /// A.LƗ 
    /// </summary>
    //===========================================================================
    public class Activated : SkillBase
    {
        /// <summary>
        /// These are the values Create leaves in place. SetParam overwrites SELECT_DROP_NUM,
        /// SELECT_ENERGY_NUM and DRAW_NUM; the NA_0096 subclass sets them to 1, 2 and 1.
        /// </summary>
        public int SELECT_DROP_NUM = 1;
        public string SELECT_DROP_FEATURE = "フリーザ軍";
        public int SELECT_ENERGY_NUM = 1;
        public int DRAW_NUM = 1;

        /// <summary>
        /// The steps in the order Update walks them. NONE means idle, and IsRunning reports true
        /// for every other value, END included.
        /// </summary>
        private enum STATE
        {
            NONE = 0,
            CONNECT_WAITING,
            BATTLE_DROP_IN,
            BATTLE_DROP,
            ENERGY_SELECT_IN,
            ENERGY_SELECT,
            DRAW_IN,
            DRAW,
            END
        }
        private STATE m_State = STATE.NONE;
        /// <summary>
        /// The turn in which IsExecute last found the skill ready. A check on a different turn
        /// resets the state so the skill can fire again.
        /// </summary>
        private int m_ExecTurn = 0;

        /// <summary>
        /// These helper flows are created once and reused across activations. EnergyToActive is
        /// cleared at the start of each energy step, and all three are restarted through StartFlow.
        /// </summary>
        private BattleToDrop m_BattleToDrop = new BattleToDrop();
        private EnergyToActive m_EnergyToActive = new EnergyToActive();
        private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();

        // X^gp[^ZbgpT_C
        public enum SKILL_PARAM_SUB
        {
            /// <summary>
            /// Slots in PlayLogInfo.Param: the drop index goes in 3, the energy count in 4, and the
            /// energy indexes from 5 upward. With SELECT_ENERGY_NUM 2 the indexes fill slots 5 and
            /// 6.
            /// </summary>
            SELECTED_BATTLE_DROP_INDEX = 3,
            SELECTED_ENERGY_NUM,
            SELECTED_ENERGY_INDEX_1,
        }

        /// <summary>
        /// RXgN^.
        /// </summary>
        //--------------------------------------------------------------------------
        public Activated()
        {
        }

        /// <summary>
        /// ̐.
        /// </summary>
        /// <returns>X^.</returns>
        //--------------------------------------------------------------------------
        public static SkillBase Create()
        {
            return new Activated();
        }

        //------------------------------------------------------------
        /// <summary>
        /// p[^ZbgG.
        /// </summary>
        /// <param name="select_drop_num">IGp[Wl.</param>
        /// <param name="select_energy_num">Iʗp[Wl.</param>
        /// <param name="draw_num">ł[ăp[Wl.</param>
        //--------------------------------------------------------------------------
        protected void SetParam(int select_drop_num,
                                int select_energy_num, int draw_num)
        {
            // Protected so subclasses can change the counts in their own Create. The energy count
            // is read when Update reaches ENERGY_SELECT_IN and the draw count at DRAW_IN, so
            // values set before activation apply to that run.
            SELECT_DROP_NUM = select_drop_num;
            SELECT_ENERGY_NUM = select_energy_num;
            DRAW_NUM = draw_num;
        }

        //------------------------------------------------------------
        /// <summary>
        /// ½ʒuX^Cv.
        /// </summary>
        /// <returns>X^.</returns>
        //------------------------------------------------------------
        public override SKILL_TYPE GetSkillType()
        {
            // Marks this as a main-phase activated skill, which matches the PHASE.MAIN check in
            // IsExecute.
            return SKILL_TYPE.ACTIVATED_MAIN;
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
        /// s.
        /// </summary>
        /// <param name="current_player">vC[.</param>
        /// <param name="target_player">Ύۃvé¥.</param>
        /// <returns>ȂTtO.</returns>
        //------------------------------------------------------------
        public override bool IsRunning(Player current_player,
                                       Player target_player)
        {
            // Every state except NONE counts as running, END included, because Update leaves END
            // in place. Only Stop, Reset or the turn check in IsExecute bring the state back to
            // NONE.
            return (m_State != STATE.NONE);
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
            // Only an idle skill gets the full activation check. A skill that is mid-flow or left
            // in END takes the turn check further down.
            if (m_State == STATE.NONE)
            {
                // Xp[ƗL س획.
                if (!IsEnableSkill(current_player, target_player))
                {
                    return SetReady(false);
                }

                // C[UêƈvȂ fb.
                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return SetReady(false);
                }

                // ݂̃^[ؑւȂ × fb.
                if (!IsCurrentTurn(state_info, current_player))
                {
                    return SetReady(false);
                }

                // Op߂āA[A邩ǂ.
                bool is_selectable = false;

                // Scans the player's character cards and stops at the first one
                // IsSelectableCharacter accepts. With no character cards, or none accepted, the
                // skill is not ready.
                foreach (CardInfo info in current_player.CharacterCard)
                {
                    if (!IsSelectableCharacter(info))
                    {
                        continue;
                    }

                    is_selectable = true;
                    break;
                }

                if (!is_selectable)
                {
                    return SetReady(false);
                }

                // Remembering the turn lets the check below tell an activation finished this turn
                // apart from one left over from an earlier turn.
                m_ExecTurn = state_info.Turn;
                return SetReady(true);
            }

            // The skill has been active since an earlier turn, so it is reset and checked again as
            // a new activation.
            if (m_ExecTurn != state_info.Turn)
            {
                // Reset puts the state back to NONE, so the recursive call takes the full check
                // above and cannot recurse again. For example, activated on turn 5 and left in
                // END: a check on turn 5 returns not ready, while a check on turn 6 resets and
                // re-evaluates.
                Reset();
                return IsExecute(state_info, current_player, target_player);
            }

            return SetReady(false);
        }

        //------------------------------------------------------------
        /// <summary>
        /// J.
        /// </summary>
        /// <param name="current_player">vC[.</param>
        /// <param name="target_player">Ύۃvé¥.</param>
        /// <param name="log">Oȗp.</param>
        /// <returns>sǂ.</returns>
        //------------------------------------------------------------
        public override bool Start(Player current_player,
                                   Player target_player,
                                   PlayLogInfo log)
        {
            // Start only begins from idle. If it is called while a flow is active, it stops the
            // skill instead and returns false.
            if (m_State == STATE.NONE)
            {
                this.PlayLogInfo = log;
                // Readiness is cleared at once, so the activation does not remain ready while it
                // runs.
                SetReady(false);

                // ԏ, 삵Ă̂vC[ ƌʎZ.
                if (IsOperationPlayer(this.StateInfo, current_player))
                {
                    // The operating player goes straight to the drop step. The other side waits in
                    // CONNECT_WAITING for the log that carries the operator's choices.
                    m_State = STATE.BATTLE_DROP_IN;
                }
                else
                {
                    m_State = STATE.CONNECT_WAITING;
                }

                return true;
            }

            Stop();
            return false;
        }

        //------------------------------------------------------------
        /// <summary>
        /// XVG.
        /// </summary>
        /// <param name="phase">݂̃Xe[Y.</param>
        /// <param name="current_player">vC[.</param>
        /// <param name="target_player">Ύۃvé¥.</param>
        /// <returns>XL.</returns>
        //------------------------------------------------------------
        public override bool Update(PhaseBase phase,
                                    Player current_player,
                                    Player target_player)
        {
            // Only the END state returns true. Every other call performs at most one step and
            // returns false.
            bool is_end = false;

            switch (m_State)
            {
            case STATE.CONNECT_WAITING:
            {
                // Outside PvP, the thinking routine produces the other side's choices. Its log is
                // queued so that the same GetLog call below picks it up.
                if (!Setting.Instance.m_IsPvp)
                {
                    // vᶲl.
                    PlayLogInfo ai_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                    if (ai_log != null)
                    {
                        PlayLog.Instance.AddLog(ai_log);
                    }
                }

                // vC[̎ԃXgbv.
                if (ChessClock.Instance.IsStop())
                {
                    // The current player's clock is started while waiting if it was stopped, and
                    // it is stopped as soon as any log is read.
                    ChessClock.Instance.CountStart(current_player.HeroCard.PlayerType);
                }

                PlayLogInfo log = PlayLog.Instance.GetLog();
                if (log != null)
                {
                    // GsςglAZbgԂЂ fb.
                    ChessClock.Instance.StopTime();

                    // Only a skill log resumes this skill. Other log types go to the phase's
                    // common handling, and the wait continues on the next Update.
                    if (log.LogType == PlayLogInfo.TYPE.SKILL)
                    {
                        this.PlayLogInfo = log;
                        m_State = STATE.BATTLE_DROP_IN;
                    }
                    else
                    {
                        phase.CommonPlayLogSetting(log);
                    }
                }
            }
            break;

            case STATE.BATTLE_DROP_IN:
            {
                bool is_operation_player = IsOperationPlayer(this.StateInfo, current_player);

                // Oȗp̃O쐬.
                int drop_index = -1;
                if (is_operation_player)
                {
                    this.PlayLogInfo = new PlayLogInfo(this.StateInfo);
                    this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                }
                else
                {
                    // Oȗp̑ICLZbgȂ fB.
                    drop_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECTED_BATTLE_DROP_INDEX];
                }

                // Dims every character the skill cannot pick and undims the rest, so only valid
                // choices stand out. IsUpdateParam flags each card as changed.
                if (is_operation_player)
                {
                    // IƌC[͏o^[Ald .
                    foreach (CardInfo info in current_player.CharacterCard)
                    {
                        if (IsSelectableCharacter(info))
                        {
                            info.SetState(CardInfo.STATE.DIM, false);
                            info.IsUpdateParam = true;
                        }
                        else
                        {
                            info.SetState(CardInfo.STATE.DIM, true);
                            info.IsUpdateParam = true;
                        }
                    }
                }

                m_BattleToDrop.StartFlow(is_operation_player, drop_index,
                                            this.StateInfo.IsBattleChange,
                                            true, false);

                m_State = STATE.BATTLE_DROP;
            }
            break;

            case STATE.BATTLE_DROP:
            {
                // UpdateFlow is polled on each call until it reports completion. Only the player
                // whose log this is writes the chosen drop index into it.
                if (m_BattleToDrop.UpdateFlow(this.Card.Info, current_player))
                {
                    bool is_play = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);

                    if (is_play)
                    {
                        this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECTED_BATTLE_DROP_INDEX] = m_BattleToDrop.m_DropIndex;
                    }

                    m_State = STATE.ENERGY_SELECT_IN;
                }
            }
            break;

            case STATE.ENERGY_SELECT_IN:
            {
                // Whether this side chooses or replays is decided by whether the current log
                // belongs to the playing player.
                bool is_operation_player = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);

                // p̃Zbg.
                m_EnergyToActive.Clear();

                if (!is_operation_player)
                {
                    // Oȗp𐶐.
                    int num = this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECTED_ENERGY_NUM];
                    m_EnergyToActive.m_SelectNum = num;

                    // Replays the recorded picks. For example, a count of 2 reads the indexes from
                    // Param slots 5 and 6.
                    for (int i = 0; i < num; i++)
                    {
                        int index = this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECTED_ENERGY_INDEX_1 + i];
                        m_EnergyToActive.AddSelectIndex(index);
                    }
                }

                // ejeʏIɏo.
                int energy_num = 0;
                // Only energy cards in the REST state are counted. If there are none, the energy
                // selection is skipped entirely.
                foreach (CardInfo info in current_player.EnergyCard)
                {
                    if (info.IsState(CardInfo.STATE.REST))
                    {
                        ++energy_num;
                    }
                }

                if (energy_num > 0)
                {
                    // SELECT_ENERGY_NUM is handed to the flow as the number of cards to select.
                    m_EnergyToActive.StartFlow(is_operation_player, SELECT_ENERGY_NUM);
                    m_State = STATE.ENERGY_SELECT;
                }
                else
                {
                    // The operator records an empty choice, count 0 and index -1, so the receiving
                    // side replays no energy selection.
                    if (is_operation_player)
                    {
                        // OI0ɐݒ.
                        this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECTED_ENERGY_NUM] = 0;
                        this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECTED_ENERGY_INDEX_1] = -1;
                    }
                    m_State = STATE.DRAW_IN;
                }
            }
            break;

            case STATE.ENERGY_SELECT:
            {
                if (m_EnergyToActive.UpdateFlow(phase, this.Card.Info,
                                                current_player))
                {
                    bool is_play = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);

                    // When the flow finishes, the operator copies the selected count and each
                    // index into the log, in selection order starting at slot 5.
                    if (is_play)
                    {
                        // Iʗ̋LL.
                        int num = m_EnergyToActive.m_SelectNum;
                        this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECTED_ENERGY_NUM] = m_EnergyToActive.m_SelectNum;

                        for (int i = 0; i < num; i++)
                        {
                            int index = m_EnergyToActive.m_SelectIndex[i];
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECTED_ENERGY_INDEX_1 + i] = m_EnergyToActive.m_SelectIndex[i];
                        }
                    }

                    m_State = STATE.DRAW_IN;
                }
            }
            break;

            case STATE.DRAW_IN:
            {
                // Oȗp.
                bool is_play = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                // The log is sent only here, once both the drop index and the energy picks are in
                // it, so the other side receives every choice in one log.
                if (is_play)
                {
                    PlayLog.Instance.AddLog(this.PlayLogInfo);
                }

                // The draw needs no choice and so is not recorded. Both sides draw DRAW_NUM cards.
                m_DeckDrawToHand.StartFlow(DRAW_NUM);
                m_State = STATE.DRAW;
            }
            break;

            case STATE.DRAW:
            {
                if (m_DeckDrawToHand.UpdateFlow(phase, current_player,
                                                target_player))
                {
                    // END is held until Stop or Reset, and Update keeps returning true from it.
                    m_State = STATE.END;
                }
            }
            break;

            case STATE.END:
            {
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
            // Stop and Reset only return the state to idle and leave the helper flows as they are.
            // m_ExecTurn is kept, but it only matters once the state has left NONE again.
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

        //============================================================================
        /// <summary>
        /// AIG[XLʂ̃O\z.
        /// </summary>
        /// <param name="ai_log">Of[^.</param>
        /// <param name="current_player">vC[.</param>
        /// <param name="target_player">Ύۃvé¥.</param>
        //============================================================================
        public override void AIPlayLog(PlayLogInfo ai_log,
                                       Player current_player,
                                       Player target_player)
        {
            // Fills in a log for the AI the way the operating side would. Defaults go in first:
            // with no selectable character the drop index stays 0, and with no rested energy the
            // count stays 0 and the index -1.
            base.AIPlayLog(ai_log, current_player, target_player);

            // OChʏA.
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECTED_BATTLE_DROP_INDEX] = 0;
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECTED_ENERGY_NUM] = 0;
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECTED_ENERGY_INDEX_1] = -1;

            // G.
            CardInfo select_card = current_player.CharacterCard.Find(delegate (CardInfo info)
                                        {
                                            return IsSelectableCharacter(info);
                                        });
            if (select_card != null)
            {
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECTED_BATTLE_DROP_INDEX] = select_card.PosIndex;
            }

            // ARST.
            List<CardInfo> energy_card_list = current_player.EnergyCard.FindAll(delegate (CardInfo info)
                                                {
                                                    return info.IsState(CardInfo.STATE.REST);
                                                });

            int select_num = UnityEngine.Mathf.Min(energy_card_list.Count, SELECT_ENERGY_NUM);
            for (int i = 0; i < select_num; i++)
            {
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECTED_ENERGY_INDEX_1 + i] = energy_card_list[i].PosIndex;
            }
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECTED_ENERGY_NUM] = select_num;
        }

        //------------------------------------------------------------
        /// <summary>
        /// 悭.
        /// </summary>
        /// <param name="targetCard">^[ŎŵJCR[h.</param>
        /// <returns>ӂɑΏۂɈcgǂ\ʂ.</returns>
        //------------------------------------------------------------
        public bool IsSelectableCharacter(CardInfo targetCard)
        {
            // Only the feature test decides; the card's state, cost and position play no part.
            if (!CardTable.IsFeatureFurizaGun(targetCard.FeatureID))
            {
                return false;
            }

            return true;
        }
    }
}
