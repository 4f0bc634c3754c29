/*
 * An automatic placement skill. It shows the top DECK_PREVIEW_NUM cards of the player's deck, lets
 * the player take up to DECK_SELECT_NUM of those that pass the feature and level filters into
 * hand, or none, and then shuffles the deck. IsExecute fires when the skill is idle and
 * IsPlaceSkill accepts the state, and Start chooses between acting now and waiting for a log.
 * Update steps through configuring the DeckToHand flow, running it, logging, shuffling and END.
 * The operating side records its choice in a PlayLogInfo; the other side replays a received log,
 * which outside PvP the AI builds through AIPlayLog.
 */
using System;
using System.Collections.Generic;

namespace Battle.Skill_NA_0105
{
    //===========================================================================
    /// <summary>
    /// C.XD\̂ 
    /// </summary>
    //===========================================================================
    public class Automatic : DefaultPlace
    {
        /// <summary>
        /// Preview 3 cards, pick between 0 and 1, with a border of 2. The flow uses the border as
        /// TargetLevelBorder, while AIPlayLog compares FreeCost against it.
        /// </summary>
        private const int DECK_PREVIEW_NUM = 3;
        private const int DECK_SELECT_NUM = 1;
        private const int TARGET_CHARA_COST = 2;
        /// <summary>
        /// Given to the flow as a target feature ID, whereas AIPlayLog tests the feature with
        /// CardTable.IsFeatureFurizaGun.
        /// </summary>
        private const string TARGET_CHARA_FEATURE = "フリーザ軍";

        // m[h.
        private enum STATE
        {
            /// <summary>
            /// NONE is idle. END is held until Stop or Reset, and AlreadyDone can jump straight to
            /// it.
            /// </summary>
            NONE = 0,
            CONNECT_WAITING,
            DECK_TO_HAND_IN,
            DECK_TO_HAND,
            DECK_SHUFFLE,
            END
        }
        private STATE m_State = STATE.NONE;

        // Iڂg.
        private DeckToHand m_DeckToHand = new DeckToHand();

        // X^gp[^ZbgpT_C.
        public enum SKILL_PARAM_SUB
        {
            /// <summary>
            /// Log slots: the pick count goes in 3 and the card indexes from 4 upward. With
            /// DECK_SELECT_NUM 1 only slot 4 is used.
            /// </summary>
            SELECT_DECK_NUM = 3,
            SELECT_DECK_INDEX_1,
        }

        /// <summary>
        /// RXgN^.
        /// </summary>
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

        /// <summary>
        /// ½ʒuX^Cv.
        /// </summary>
        /// <returns>X^.</returns>
        //------------------------------------------------------------
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        /// <summary>
        /// ̏ŃXLTƶɍsĈǂ.
        /// </summary>
        /// <returns>TtO.</returns>
        //------------------------------------------------------------
        public override bool IsPlayEffect()
        {
            return true;
        }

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

        /// <summary>
        /// ׂĎgXB[Xs.
        /// </summary>
        /// <param name="state_info">ԏ.</param>
        /// <param name="current_player">vC[.</param>
        /// <param name="target_player">Ύ.</param>
        /// <returns>TtO.</returns>
        //------------------------------------------------------------
        public override bool IsExecute(StateInfo state_info,
                                       Player current_player,
                                       Player target_player)
        {
            // Only an idle skill is offered. No turn is recorded, so readiness depends on
            // IsEnableSkill and IsPlaceSkill alone.
            if (m_State == STATE.NONE)
            {
                // Xp[ƗL س獑.
                if (!IsEnableSkill(current_player, target_player))
                {
                    return false;
                }

                // C`FbNč磒.
                if (!IsPlaceSkill(state_info))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// ׂĎgXJ.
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
            if (m_State == STATE.NONE)
            {
                // Readiness is left alone here. A Start while running is refused and leaves that
                // run as it is.
                this.PlayLogInfo = log;

                // ԏ, 삵Ă̂vC[ ƌʎZ.
                if (IsOperationPlayer(this.StateInfo, current_player))
                {
                    // The operating player goes straight to the selection. The other side waits
                    // for the log that carries the choice.
                    m_State = STATE.DECK_TO_HAND_IN;
                }
                else
                {
                    m_State = STATE.CONNECT_WAITING;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// 悭swXVG.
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
            case STATE.CONNECT_WAITING:
            {
                // Outside PvP, the thinking routine supplies the other side's log. It is queued so
                // that GetLog below reads it like any other log.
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
                    // The current player's clock runs while waiting if it was stopped, and it
                    // stops as soon as any log is read.
                    ChessClock.Instance.CountStart(current_player.HeroCard.PlayerType);
                }

                PlayLogInfo log = PlayLog.Instance.GetLog();
                if (log != null)
                {
                    // GsςglAZbgԂЂ fb.
                    ChessClock.Instance.StopTime();

                    // A skill log resumes this skill with its recorded choice. Other logs go to
                    // the phase's common handling, and the wait continues.
                    if (log.LogType == PlayLogInfo.TYPE.SKILL)
                    {
                        this.PlayLogInfo = log;
                        m_State = STATE.DECK_TO_HAND_IN;
                    }
                    else
                    {
                        phase.CommonPlayLogSetting(log);
                    }
                }
            }
            break;

            case STATE.DECK_TO_HAND_IN:
            {
                bool is_operation_player = IsOperationPlayer(this.StateInfo, current_player);

                // TypeClear drops earlier settings, then the same filters are applied on every run
                // and on both sides, so the chooser and the replayer configure the flow
                // identically.
                m_DeckToHand.TypeClear();
                m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
                m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_FEATURE);
                m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL);
                m_DeckToHand.SelectCardListFlow.HeadDrawNum = DECK_PREVIEW_NUM;
                // MinNum 0 allows taking nothing, and MaxNum allows at most DECK_SELECT_NUM cards.
                m_DeckToHand.SelectCardListFlow.MinNum = 0;
                m_DeckToHand.SelectCardListFlow.MaxNum = DECK_SELECT_NUM;
                m_DeckToHand.SelectCardListFlow.AddTargetFeatureID(TARGET_CHARA_FEATURE);
                m_DeckToHand.SelectCardListFlow.TargetLevelBorder = TARGET_CHARA_COST;


                // The operator starts a fresh skill log. The other side loads the count and the
                // indexes from the received log.
                if (is_operation_player)
                {
                    this.PlayLogInfo = new PlayLogInfo(this.StateInfo);
                    this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                }
                else
                {
                    // OȗpɑIdclZbgȂ psB.
                    int num = this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM];
                    m_DeckToHand.m_SelectNum = num;

                    // For example, a log with count 1 and index 2 in slot 4 adds selection index
                    // 2, while a count of 0 adds nothing.
                    for (int i = 0; i < num; i++)
                    {
                        int index = this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + i];
                        m_DeckToHand.AddSelectIndex(index);
                    }
                }

                m_DeckToHand.StartFlow(is_operation_player, current_player, target_player);

                m_State = STATE.DECK_TO_HAND;
            }
            break;

            case STATE.DECK_TO_HAND:
            {
                // UpdateFlow is polled until it is done. The operating side then writes its picks
                // into the log and sends it, before the shuffle.
                if (m_DeckToHand.UpdateFlow(phase, this.StateInfo, Info))
                {
                    bool is_play = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);

                    // J.
                    if (is_play)
                    {
                        int num = m_DeckToHand.m_SelectNum;
                        this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = num;

                        for (int i = 0; i < num; i++)
                        {
                            int index = m_DeckToHand.m_SelectIndex[i];
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + i] = index;
                        }

                        // Sent once, after the picks are written, so the received log holds the
                        // final choice.
                        PlayLog.Instance.AddLog(this.PlayLogInfo);
                    }

                    m_State = STATE.DECK_SHUFFLE;
                }
            }
            break;

            case STATE.DECK_SHUFFLE:
            {
                // AO Ɏd lI
                current_player.Deck.Shuffle();

                m_State = STATE.END;
            }
            break;

            case STATE.END:
            {
                // END keeps returning true until Stop or Reset puts the skill back to NONE.
                is_end = true;
            }
            break;
            }

            return is_end;
        }

        /// <summary>
        /// .
        /// </summary>
        //------------------------------------------------------------
        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        /// <summary>
        /// Zbg.
        /// </summary>
        //------------------------------------------------------------
        public override void Reset()
        {
            m_State = STATE.NONE;
        }

        /// <summary>
        /// ׂēKp.
        /// </summary>
        //------------------------------------------------------------
        public override void AlreadyDone()
        {
            // Skips every step: the next Update returns true at once, with no selection, log or
            // shuffle.
            m_State = STATE.END;
        }

        //============================================================================
        /// <summary>
        /// AIG[XLʂ̃O\z.
        /// </summary>
        /// <param name="ai_log">Of[^.</param>
        /// <param name="current_player">vC[.</param>
        /// <param name="target_player">Ύ.</param>
        //============================================================================
        public override void AIPlayLog(PlayLogInfo ai_log,
                                       Player current_player,
                                       Player target_player)
        {
            // Defaults first to no pick, count 0 and index -1, so an empty candidate list still
            // leaves a complete log.
            base.AIPlayLog(ai_log, current_player, target_player);

            // OChʏA.
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = 0;
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = -1;

            List<CardInfo> card_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
            // Keeps only the first num cards of the deck list. For example, with 10 cards listed
            // and 10 remaining, num is 3 and RemoveRange drops the other 7.
            int num = Math.Min(DECK_PREVIEW_NUM, current_player.Deck.GetRestNum(false));
            card_list.RemoveRange(num, card_list.Count - num);

            // Then removes every previewed card that IsSelectableCard rejects. The first card
            // left, if any, becomes the pick.
            card_list.RemoveAll(delegate (CardInfo info)
            {
                return !IsSelectableCard(info);
            });

            int select_num = UnityEngine.Mathf.Min(card_list.Count, DECK_SELECT_NUM);
            for (int i = 0; i < select_num; i++)
            {
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + i] = card_list[i].PosIndex;
            }

            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = select_num;
        }

        /// <summary>
        /// Accepts a card only if its FreeCost is at most 2 and IsFeatureFurizaGun accepts its
        /// feature. For example, a card with FreeCost 3 is rejected before the feature is checked.
        /// </summary>
        protected bool IsSelectableCard(CardInfo info)
        {
            // T̃Rst TR[hL此.
            if (info.CostColor.FreeCost > TARGET_CHARA_COST)
            {
                return false;
            }

            //  ݒ button.
            if (!CardTable.IsFeatureFurizaGun(info.FeatureID))
            {
                return false;
            }

            return true;
        }
    }
}
