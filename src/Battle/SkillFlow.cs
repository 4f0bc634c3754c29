/*
 * Runs skill resolution for one exchange between two players as a state machine that advances one
 * state per frame. CheckSkill or CheckInterruptSkill fills one candidate list per player with the
 * skills whose BaseIsExecute currently passes. Those skills come from the hero, the evert card and
 * cards in each zone. AutoStart then lets Update walk a fixed order of skill types, the current
 * player's list and then the target's, starting each pending skill, playing its cut-in and ticking
 * BaseUpdate until it reports done. After each skill, END_CHECK re-evaluates both lists and
 * restarts the walk when a new skill has become eligible. CheckSkill must run first, because it
 * sets the players and state info that everything else reads.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;


namespace Battle
{
    public class SkillFlow
    {
        /// <summary>
        /// Rows pairing a card SysID with a skill Index, used only by the interrupt checks. A card
        /// is looked at only when its SysID has a row here, and a skill only when IsInterrupt
        /// accepts its Index.
        /// </summary>
        private static readonly List<SkillInterrupt> m_SkillInterruptList = new List<SkillInterrupt>()
        {
            new SkillInterrupt("123", 1), new SkillInterrupt("183", 1),
        };

        /// <summary>
        /// 状態
        /// </summary>
        public enum STATE
        {
            NONE,
            SKILL_SELECT,
            /// <summary>
            /// Update has no case for this state, so the flow leaves it only when the fade-out
            /// callback set in SKILL_SELECT copies m_NextState into m_State.
            /// </summary>
            SKILL_SELECT_WAIT,
            SKILL_SELECT_EXEC,
            /// <summary>
            /// Each Update call in this state moves m_ExeSkillType one step and counts the pending
            /// skills of that type.
            /// </summary>
            CHECK_CHANGE,
            /// <summary>
            /// Picks and starts the next unused skill of m_ExeSkillType in the active list.
            /// </summary>
            SELECT,
            /// <summary>
            /// Waits until the cut-in text has finished before the skill runs or the flow moves on.
            /// </summary>
            EFFECT,
            EXECUTE,
            /// <summary>
            /// Refreshes the power displays and re-evaluates both candidate lists after a skill has
            /// been handled.
            /// </summary>
            END_CHECK,
            /// <summary>
            /// Update and UpdateInterrupt return true only in this state.
            /// </summary>
            COMPLETE,
        }

        /// <summary>
        /// スキル選択状態
        /// </summary>
        public enum SELECT
        {
            SKILL_1,
            SKILL_2,
        }

        /// <summary>
        /// スキル選択状態
        /// </summary>
        public enum SELECT_STATE
        {
            /// <summary>
            /// The confirm-window button callbacks prepared in Start write this value. SKILL_SELECT
            /// polls it every frame and does nothing while it is WAIT.
            /// </summary>
            WAIT,
            SELECT_1,
            SELECT_2,
            CANCEL,
        }

        /// <summary>
        /// Passed to every BaseIsExecute and IsExecute call. Its Phase also decides whether the
        /// chess clock is touched: nothing happens to the clock in PHASE.END.
        /// </summary>
        private StateInfo m_StateInfo = null;
        /// <summary>
        /// The two sides fixed by CheckSkill. Entries in the current list store this player as
        /// their owner, and checks for the target list swap the two players.
        /// </summary>
        private Player m_CurrentPlayer = null;
        private Player m_TargetPlayer = null;
        private STATE m_State = STATE.NONE;
        /// <summary>
        /// Destination picked in SKILL_SELECT. Only the fade-out callback applies it to m_State.
        /// </summary>
        private STATE m_NextState = STATE.NONE;
        /// <summary>
        /// True while the CHECK_CHANGE walk is working through m_CurrentSkillList. It flips at
        /// AUTOMATIC and at ACTIVATED_BATTLE, and together with ACTIVATED_BATTLE it marks the end
        /// of the flow.
        /// </summary>
        private bool m_IsUpdateCurrent = true;

        /// <summary>
        /// Candidate skills per player, kept in step with BaseIsExecute. An entry is added when its
        /// skill becomes executable and removed when it stops being executable.
        /// </summary>
        private List<SkillFlowInfo> m_CurrentSkillList = new List<SkillFlowInfo>();
        private List<SkillFlowInfo> m_TargetSkillList = new List<SkillFlowInfo>();
        /// <summary>
        /// Refers to one of the two lists above rather than a copy. SELECT, EFFECT and EXECUTE all
        /// index into it with m_ExeIndex.
        /// </summary>
        private List<SkillFlowInfo> m_UpdateSkillList = null;

        private SELECT_STATE m_SelectState = SELECT_STATE.WAIT;

        /// <summary>
        /// The skill type the walk has reached. INVALID means the walk is at its start, and the
        /// next CHECK_CHANGE step turns it into UPGRADE.
        /// </summary>
        private SKILL_TYPE m_ExeSkillType = SKILL_TYPE.INVALID;
        /// <summary>
        /// Number of entries of m_ExeSkillType counted in CHECK_CHANGE. Each SELECT pass lowers it
        /// by one, never below zero, and while it is positive END_CHECK returns to SELECT instead
        /// of moving to the next type. Entries already marked is_already are included in the count,
        /// so a SELECT pass may find nothing and simply use up one count.
        /// </summary>
        private int m_RestSkillNum = 0;
        /// <summary>
        /// Position in m_UpdateSkillList of the skill being handled, or -1 when there is none. When
        /// EXECUTE finds -1, it ends the flow.
        /// </summary>
        private int m_ExeIndex = -1;

        /// <summary>
        /// The player, log and list position saved for the two-choice selection. SKILL_SELECT and
        /// SKILL_SELECT_EXEC read them back.
        /// </summary>
        private Player m_SelectPlayer = null;
		private PlayLogInfo m_SelectLog;
        /// <summary>
        /// Holds up to two ACTIVATED_MAIN skills of the card being started. Slot 0 backs button 1
        /// and slot 1 backs button 2.
        /// </summary>
        private SkillBase[] m_SelectMultiSkill = new SkillBase[2];
        private SkillFlowInfo m_SelectSkillFlowInfo;
        private int m_SelectSkillIndex = -1;
        private int m_SelectListIndex = -1;
        /// <summary>
        /// Records that the chess clock was stopped when an ETERNITY or QUICK_PLACE cut-in began.
        /// EFFECT uses it to stop the clock again once the cut-in ends.
        /// </summary>
        private bool m_IsTimeStop = false;

		/// <summary>
		/// Runs counter skills for StartAppearCounter and UpdateCounter, apart from the state
		/// machine in Update.
		/// </summary>
		private PhaseBase.CounterSkillFlow m_CounterSkillFlow = new PhaseBase.CounterSkillFlow();

        /// <summary>
        /// Once CheckInterruptSkill sets this flag, every check goes through the interrupt-filtered
        /// variants and ResetTelop does nothing. Nothing in this class clears it.
        /// </summary>
        private bool m_IsInterrupt = false;
        /// <summary>
        /// Set by UpgradeStart and UnionStart so that the next END_CHECK does not restart the walk
        /// because of newly added skills. END_CHECK clears it again.
        /// </summary>
        private bool m_IsSkillPlaceSkip = false;

        public SkillFlow()
        {

        }

        /// <summary>
        /// Rebuilds both candidate lists for the given players, current list first, and returns
        /// true when either list has an entry. For example, one executable hand skill for the
        /// target and nothing for the current player still returns true.
        /// </summary>
        public bool CheckSkill(StateInfo state_info, Player current_player, Player target_player)
        {
            m_StateInfo = state_info;
            m_CurrentPlayer = current_player;
            m_TargetPlayer = target_player;
            // Clearing first drops every entry from an earlier exchange, together with its
            // is_already and is_update marks.
            m_CurrentSkillList.Clear();
            m_TargetSkillList.Clear();
            CurrentCheckSkillExecute();
            TargetCheckSkillExecute();
            // Update has no case for NONE, so nothing advances until AutoStart or one of the Start
            // methods sets a working state.
            m_State = STATE.NONE;

            return m_CurrentSkillList.Count > 0 || m_TargetSkillList.Count > 0;
        }

        /// <summary>
        /// Turns on interrupt filtering before the regular check, so only cards and skills listed
        /// in m_SkillInterruptList are gathered.
        /// </summary>
        public bool CheckInterruptSkill(StateInfo state_info, Player current_player, Player target_player)
        {
            m_IsInterrupt = true;
            return this.CheckSkill(state_info, current_player, target_player);
        }

        /// <summary>
        /// Begins the automatic walk from INVALID, so the first CHECK_CHANGE step lands on UPGRADE
        /// in the current player's list. The choice frame is hidden and the hand scroll list closed
        /// before any skill runs.
        /// </summary>
        public void AutoStart()
        {
            m_ExeSkillType = SKILL_TYPE.INVALID;
            m_State = STATE.CHECK_CHANGE;
            Field.Instance.m_ChoiceFrame.gameObject.SetActive(false);
            m_IsUpdateCurrent = true;
            m_UpdateSkillList = m_CurrentSkillList;
            Field.Instance.m_HandScrollList.End();
        }

        /// <summary>
        /// Launches a manual ACTIVATED_MAIN or ACTIVATED_BATTLE skill of a card, searching the
        /// given player's candidate list. A skill_index of -1 accepts any matching skill; any other
        /// value accepts only the skill with that Index. Only the first matching entry is used,
        /// because the loop breaks after it whether or not the skill starts.
        /// </summary>
        public void Start(Card card, int skill_index, Player player, PlayLogInfo log)
        {
            // Any player whose ID differs from the current player's uses the target list.
            List<SkillFlowInfo> list = player.Info.ID == m_CurrentPlayer.Info.ID ? m_CurrentSkillList : m_TargetSkillList;
            CardInfo card_info = card.GetCardInfo();

            // Reset so that a search that finds nothing leaves no earlier index behind.
            m_ExeIndex = -1;
            Field.Instance.m_HandScrollList.End();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].skill.Info.UID == card_info.UID && (list[i].skill.GetSkillType() == SKILL_TYPE.ACTIVATED_MAIN || list[i].skill.GetSkillType() == SKILL_TYPE.ACTIVATED_BATTLE))
                {
                    if (skill_index != -1 && list[i].skill.Index != skill_index)
                        continue;

                    // Param[2] of the log records the chosen skill index. The button callbacks
                    // overwrite it if the player later picks a slot.
                    if (log != null)
                        log.Param[2] = list[i].skill.Index;

                    int count = 0;
                    // The choice dialog is prepared only when PlayLog.IsPlayPlayerLog accepts the
                    // log and the skill IsReady. Otherwise count stays 0 and the matched skill
                    // starts directly.
                    if (PlayLog.Instance.IsPlayPlayerLog(log) && list[i].skill.IsReady)
                    {
                        // The slots are emptied so that a card with fewer ACTIVATED_MAIN skills
                        // does not inherit a skill from an earlier card.
                        for (int j = 0; j < m_SelectMultiSkill.Length; j++)
                            m_SelectMultiSkill[j] = null;

                        int multi_num = 0;
                        // Collects the card's ACTIVATED_MAIN skills in card order, from the card's
                        // own SkillList rather than from the candidate list. The first fills slot
                        // 0 and the text of button 1, the next fills slot 1 and the text of button
                        // 2. ACTIVATED_BATTLE skills are not offered here.
                        for (int j = 0; j < list[i].skill.Info.SkillList.Count; j++)
                        {
                            if (list[i].skill.Info.SkillList[j].GetSkillType() == SKILL_TYPE.ACTIVATED_MAIN)
                            {
                                if (count == 0)
                                {
                                    m_SelectMultiSkill[count] = list[i].skill.Info.SkillList[j];
                                    Field.Instance.m_FieldUI.SetSkillButton1Text(StringTable.Instance.GetText(list[i].skill.Info.SkillList[j].TextLabel));
                                }
                                else
                                {
                                    m_SelectMultiSkill[count] = list[i].skill.Info.SkillList[j];
                                    Field.Instance.m_FieldUI.SetSkillButton2Text(StringTable.Instance.GetText(list[i].skill.Info.SkillList[j].TextLabel));
                                }

                                count++;
                            }
                        }
                    }

                    // Two or more ACTIVATED_MAIN skills open the choice window. With zero or one,
                    // the matched entry starts at once.
                    if (count > 1)
                    {
                        // Both callbacks are reset first, so a button with no executable skill
                        // behind it keeps no handler from an earlier dialog.
                        Field.Instance.m_FieldUI.SetSkillButton1CallBack(null);
                        Field.Instance.m_FieldUI.SetSkillButton2CallBack(null);

                        bool m_Button1 = false;
                        bool m_Button2 = false;
                        // A button gets a handler only when the skill in its slot is also in the
                        // candidate list and IsReady, matched on UID, ID and Index. m_Button1 and
                        // m_Button2 record which buttons end up enabled.
                        for (int j = 0; j < m_SelectMultiSkill.Length; j++)
                        {
                            for (int n = 0; n < list.Count; n++)
                            {
                                if (m_SelectMultiSkill[j].Info.UID == list[n].skill.Info.UID &&
									m_SelectMultiSkill[j].ID == list[n].skill.ID &&
                                    m_SelectMultiSkill[j].Index == list[n].skill.Index &&
                                    list[n].skill.IsReady)
                                {
                                    if (j == 0)
                                    {
                                        // The callback runs later, on click. It reads
                                        // m_SelectMultiSkill at that moment and only sets
                                        // m_SelectState, leaving the actual start of the skill to
                                        // SKILL_SELECT in Update.
                                        Field.Instance.m_FieldUI.SetSkillButton1CallBack(() =>
                                        {
                                            if (log != null)
                                                log.Param[2] = m_SelectMultiSkill[0].Index;

                                            m_SelectState = SELECT_STATE.SELECT_1;
                                        });
                                        m_Button1 = true;
                                    }
                                    else
                                    {
                                        Field.Instance.m_FieldUI.SetSkillButton2CallBack(() =>
                                        {
                                            if (log != null)
                                                log.Param[2] = m_SelectMultiSkill[1].Index;

                                            m_SelectState = SELECT_STATE.SELECT_2;
                                        });
                                        m_Button2 = true;
                                    }
                                }
                            }
                        }

                        // Back sets CANCEL, which SKILL_SELECT turns into COMPLETE without
                        // starting any skill.
                        Field.Instance.m_FieldUI.SetSkillBackCallBack(() =>
                        {
                            m_SelectState = SELECT_STATE.CANCEL;
                        });
                        Field.Instance.m_FieldUI.FadeIn(0.4f);
                        Field.Instance.m_FieldUI.SetSkillConfirmActive(true, m_Button1, m_Button2, true);
                        Field.Instance.m_FieldUI.SetConfirmWindowPos(Defines.CONFRIM_WIN_UP_Y);
                        Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Skill"));
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                        // Saved so Update can find the right list later and pass the same log when
                        // the chosen skill starts.
                        m_SelectPlayer = player;
                        m_SelectLog = log;
                        m_SelectState = SELECT_STATE.WAIT;
                        // Update now waits in SKILL_SELECT until a button callback changes
                        // m_SelectState.
                        m_State = STATE.SKILL_SELECT;
                    }
                    else
                    {
                        // When Start returns false, nothing further happens and the state is left
                        // as it was.
                        if (list[i].skill.Start(list[i].current_player, list[i].target_player, log))
                        {
                            ExecActivatedStart(list[i].skill, list[i], i, player, list[i].current_player, log);
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Shared launch step for a manual skill that has already been started. It hides the skill,
        /// evolution and cooperation buttons and the choice frame, then plays the card effect, the
        /// shine sound and the cut-in. It then points the flow at the skill so EFFECT and EXECUTE
        /// handle it. Because m_ExeSkillType takes the skill's type, a later END_CHECK that falls
        /// through to CHECK_CHANGE continues the walk from the step after that type.
        /// </summary>
        private void ExecActivatedStart(SkillBase skill, SkillFlowInfo info, int index, Player player, Player current_player, PlayLogInfo log)
        {
            Field.Instance.m_FieldUI.SetSkillButtonActive(false);
            Field.Instance.m_FieldUI.SetEvolutionButtonActive(false);
            Field.Instance.m_FieldUI.SetCooperationButtonActive(false);
            Field.Instance.m_ChoiceFrame.gameObject.SetActive(false);
            skill.PlaySkillEffect();
            DSM.Play("SE", "52_ShineCard");
            Field.Instance.m_FieldUI.CutInTextStart(skill.Info.Name + StringTable.Instance.GetText("word_skill_exec"),
                                                    StringTable.Instance.GetText(skill.TextLabel),
                                                    current_player.HeroCard.PlayerType);
            // EFFECT moves to EXECUTE only when is_update is set. Without it the skill would go
            // straight to END_CHECK and BaseUpdate would never run.
            info.is_update = true;
            m_ExeIndex = index;
            m_ExeSkillType = skill.GetSkillType();
            // The active list and m_IsUpdateCurrent follow the starting player, so a target
            // player's skill indexes into m_TargetSkillList.
            m_UpdateSkillList = player.Info.ID == m_CurrentPlayer.Info.ID ? m_CurrentSkillList : m_TargetSkillList;
            m_IsUpdateCurrent = player.Info.ID == m_CurrentPlayer.Info.ID ? true : false;
            m_State = STATE.EFFECT;
        }

        /// <summary>
        /// Each of these wrappers starts the card's candidate skill of one fixed type through
        /// SkillStartBase and discards the returned entry. ExtraStart alone lets the log be
        /// omitted.
        /// </summary>
        public void EvolutionStart(Card card, Player player, PlayLogInfo log)
        {
            this.SkillStartBase(SKILL_TYPE.EVOLUTION, card, player, log);
        }

        public void CooperationStart(Card card, Player player, PlayLogInfo log)
        {
            this.SkillStartBase(SKILL_TYPE.COOPERATION, card, player, log);
        }

        public void ExtraStart(Card card, Player player, PlayLogInfo log = null)
        {
            this.SkillStartBase(SKILL_TYPE.EXTRA, card, player, log);
        }

        public void CounterStart(Card card, Player player, PlayLogInfo log)
        {
            this.SkillStartBase(SKILL_TYPE.COUNTER, card, player, log);
        }

        public void BlockerStart(Card card, Player player, PlayLogInfo log)
        {
            this.SkillStartBase(SKILL_TYPE.BLOCKER, card, player, log);
        }

        /// <summary>
        /// Starts the card's UPGRADE skill and then gives the DefaultUpgrade instance the card it
        /// applies to. flow_info is used directly, so callers must make sure the skill is in the
        /// list and its Start succeeds.
        /// </summary>
        public void UpgradeStart(Card skillCard, Card targetCard, Player player, PlayLogInfo log)
        {
            SkillFlowInfo flow_info = this.SkillStartBase(SKILL_TYPE.UPGRADE, skillCard, player, log);
            DefaultUpgrade dup = flow_info.skill as DefaultUpgrade;
            dup.TargetCard = targetCard;
            m_ExeSkillType = SKILL_TYPE.UPGRADE;
            // Stops the following END_CHECK from restarting the walk, even if the upgrade makes
            // new skills executable.
            m_IsSkillPlaceSkip = true;
        }

        /// <summary>
        /// Works like UpgradeStart for the card's UNION skill, without a target card.
        /// </summary>
        public void UnionStart(Card skillCard, Player player, PlayLogInfo log)
        {
            SkillFlowInfo flow_info = this.SkillStartBase(SKILL_TYPE.UNION, skillCard, player, log);
            DefaultUnion du = flow_info.skill as DefaultUnion;
            m_ExeSkillType = SKILL_TYPE.UNION;
            m_IsSkillPlaceSkip = true;
        }

        /// <summary>
        /// Finds the first entry in the player's list that is on the given card and has exactly
        /// skillType, starts it and, on success, does the same UI and state set-up as
        /// ExecActivatedStart. Returns that entry, or null when nothing matched or Start returned
        /// false. Unlike Start, there is no skill index filter, and only the first match is tried.
        /// </summary>
        private SkillFlowInfo SkillStartBase(SKILL_TYPE skillType, Card card, Player player, PlayLogInfo log)
        {
            SkillFlowInfo StartedInfo = null;
            List<SkillFlowInfo> list = player.Info.ID == m_CurrentPlayer.Info.ID ? m_CurrentSkillList : m_TargetSkillList;
            CardInfo card_info = card.GetCardInfo();

            // Reset so that, when nothing starts, m_ExeIndex does not keep an earlier value.
            m_ExeIndex = -1;
            Field.Instance.m_HandScrollList.End();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].skill.Info.UID == card_info.UID && list[i].skill.GetSkillType() == skillType)
                {
                    if (list[i].skill.Start(list[i].current_player, list[i].target_player, log))
                    {
                        Field.Instance.m_FieldUI.SetSkillButtonActive(false);
                        Field.Instance.m_FieldUI.SetEvolutionButtonActive(false);
                        Field.Instance.m_FieldUI.SetCooperationButtonActive(false);
                        Field.Instance.m_ChoiceFrame.gameObject.SetActive(false);
                        list[i].skill.PlaySkillEffect();
                        DSM.Play("SE", "52_ShineCard");
                        Field.Instance.m_FieldUI.CutInTextStart(list[i].skill.Info.Name + StringTable.Instance.GetText("word_skill_exec"),
                                                                StringTable.Instance.GetText(list[i].skill.TextLabel),
                                                                list[i].current_player.HeroCard.PlayerType);
                        list[i].is_update = true;
                        m_ExeIndex = i;
                        m_ExeSkillType = skillType;
                        m_UpdateSkillList = list;
                        m_IsUpdateCurrent = (player.Info.ID == m_CurrentPlayer.Info.ID) ? true : false;
                        m_State = STATE.EFFECT;
                        StartedInfo = list[i];

                    }
                    break;
                }
            }

            return StartedInfo;

        }

        /// <summary>
        /// Accepts either activated type, so for a card that has both it returns whichever comes
        /// first in the list.
        /// </summary>
        public SkillBase IsExecuteActiveSkill(Card card, Player player)
        {
            SKILL_TYPE[] skill_types = new SKILL_TYPE[] { SKILL_TYPE.ACTIVATED_MAIN, SKILL_TYPE.ACTIVATED_BATTLE };
            return this.IsExecuteSkill_CheckType(card, player, skill_types);
        }

        public SkillBase IsExecuteEvolutionSkill(Card card, Player player)
        {
            SKILL_TYPE[] skill_types = new SKILL_TYPE[] { SKILL_TYPE.EVOLUTION };
            return this.IsExecuteSkill_CheckType(card, player, skill_types);
        }

        public SkillBase IsExecuteCooperationSkill(Card card, Player player)
        {
            SKILL_TYPE[] skill_types = new SKILL_TYPE[] { SKILL_TYPE.COOPERATION };
            return this.IsExecuteSkill_CheckType(card, player, skill_types);
        }

        public SkillBase IsExecuteUpgradeSkill(Card card, Player player)
        {
            SKILL_TYPE[] skill_types = new SKILL_TYPE[] { SKILL_TYPE.UPGRADE };
            return IsExecuteSkill_CheckType(card, player, skill_types);
        }

        public SkillBase IsExecuteUnionSkill(Card card, Player player)
        {
            SKILL_TYPE[] skill_types = new SKILL_TYPE[] { SKILL_TYPE.UNION };
            return IsExecuteSkill_CheckType(card, player, skill_types);
        }

        public SkillBase IsExecuteBlockerSkill(Card card , Player player)
        {
            SKILL_TYPE[] skill_types = new SKILL_TYPE[] { SKILL_TYPE.BLOCKER };
            return this.IsExecuteSkill_CheckType(card, player, skill_types);
        }

        /// <summary>
        /// Searches the given player's list (the target list for any ID other than the current
        /// player's) for entries on the same card UID. It returns the first whose type equals any
        /// element of check_skill_type, so list order wins over the order of the types. It only
        /// tests membership in the list built by the last check, not IsReady or IsRunning, and
        /// returns null when nothing matches.
        /// </summary>
        public SkillBase IsExecuteSkill_CheckType(Card card, Player player, SKILL_TYPE[] check_skill_type)
        {
            List<SkillFlowInfo> list = player.Info.ID == m_CurrentPlayer.Info.ID ? m_CurrentSkillList : m_TargetSkillList;
            CardInfo card_info = card.GetCardInfo();
            for (int i = 0; i < list.Count; i++)
            {
                //スキルリストに同じカードのIDがあるか
                if (list[i].skill.Info.UID != card_info.UID)
                    continue;

                for (int j = 0; j < check_skill_type.Length; j++)
                {
                    if (list[i].skill.GetSkillType() == check_skill_type[j])
                    {
                        return list[i].skill;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Advances the state machine by at most one state per call and returns true once COMPLETE
        /// is reached. Usual path: CHECK_CHANGE finds pending skills of a type, SELECT starts one,
        /// EFFECT waits for its cut-in and EXECUTE ticks BaseUpdate until it is done. END_CHECK
        /// then re-checks and goes to a fresh walk, back to SELECT, to the next type or to
        /// completion. The manual-choice states SKILL_SELECT, SKILL_SELECT_WAIT and
        /// SKILL_SELECT_EXEC lead into EFFECT.
        /// </summary>
        public bool Update(PhaseBase phase)
        {
            switch (m_State)
            {
                case STATE.SKILL_SELECT:
                    // The list of whoever opened the choice window, worked out again each frame
                    // from m_SelectPlayer.
                    List<SkillFlowInfo> m_SelectList = m_SelectPlayer.Info.ID == m_CurrentPlayer.Info.ID ? m_CurrentSkillList : m_TargetSkillList;
                    // On the first frame after a choice, the dialog is hidden and the state is
                    // parked in SKILL_SELECT_WAIT. m_NextState is assigned further down in this
                    // same call, and the fade-out callback copies it into m_State when it runs.
                    if (m_SelectState != SELECT_STATE.WAIT)
                    {
                        Field.Instance.m_FieldUI.SetSkillConfirmActive(false);
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        Field.Instance.m_FieldUI.FadeOut(() =>
                        {
                            m_State = m_NextState;
                        }, 0);
                        m_State = STATE.SKILL_SELECT_WAIT;
                    }
                    switch (m_SelectState)
                    {
                        case SELECT_STATE.SELECT_1:
                            // Finds the candidate entry that matches slot 0 on UID, ID and Index,
                            // to get its players and its position in the list.
                            for (int i = 0; i < m_SelectList.Count; i++)
                            {

                                if (m_SelectMultiSkill[0].Info.UID == m_SelectList[i].skill.Info.UID &&
									m_SelectMultiSkill[0].ID == m_SelectList[i].skill.ID &&
                                    m_SelectMultiSkill[0].Index == m_SelectList[i].skill.Index)
                                {
                                    m_SelectSkillFlowInfo = m_SelectList[i];
                                    m_SelectListIndex = i;
                                    break;
                                }
                            }

                            // If the chosen skill fails to start, the whole flow ends with
                            // COMPLETE rather than going back to the walk.
                            if (m_SelectMultiSkill[0].Start(m_SelectSkillFlowInfo.current_player, m_SelectSkillFlowInfo.target_player, m_SelectLog))
                            {
                                m_SelectSkillIndex = 0;
                                m_NextState = STATE.SKILL_SELECT_EXEC;
                            }
                            else
                            {
                                m_NextState = STATE.COMPLETE;
                            }
                            break;
                        // Same as SELECT_1, for slot 1 and button 2.
                        case SELECT_STATE.SELECT_2:
                            for (int i = 0; i < m_SelectList.Count; i++)
                            {
                                if (m_SelectMultiSkill[1].Info.UID == m_SelectList[i].skill.Info.UID &&
									m_SelectMultiSkill[1].ID == m_SelectList[i].skill.ID &&
                                    m_SelectMultiSkill[1].Index == m_SelectList[i].skill.Index)
                                {
                                    m_SelectSkillFlowInfo = m_SelectList[i];
                                    m_SelectListIndex = i;
                                    break;
                                }
                            }

                            if (m_SelectMultiSkill[1].Start(m_SelectSkillFlowInfo.current_player, m_SelectSkillFlowInfo.target_player, m_SelectLog))
                            {
                                m_SelectSkillIndex = 1;
                                m_NextState = STATE.SKILL_SELECT_EXEC;
                            }
                            else
                            {
                                m_NextState = STATE.COMPLETE;
                            }
                            break;
                        case SELECT_STATE.CANCEL:
                            // Cancel ends the flow without running a skill; the dialog was already
                            // hidden above.
                            m_NextState = STATE.COMPLETE;
                            break;
                    }
                    break;
                // Runs once after the fade. ExecActivatedStart moves the state to EFFECT, so the
                // chosen skill then takes the normal effect and execute path.
                case STATE.SKILL_SELECT_EXEC:
                    ExecActivatedStart(m_SelectMultiSkill[m_SelectSkillIndex], m_SelectSkillFlowInfo, m_SelectListIndex, m_SelectPlayer, m_SelectSkillFlowInfo.current_player, m_SelectLog);
                    break;
                // Each call moves m_ExeSkillType one step along a fixed order. The current list
                // goes through UPGRADE, ETERNITY, QUICK_PLACE, DEFFENSE and AUTOMATIC, and then
                // the target list goes from ETERNITY to AUTOMATIC. After that the current list
                // runs from ATTACK to ACTIVATED_BATTLE, and then the target list runs from ATTACK
                // to ACTIVATED_BATTLE. UPGRADE is visited only for the current player, and a type
                // with nothing pending still costs one frame.
                case STATE.CHECK_CHANGE:
                    switch (m_ExeSkillType)
                    {
                        case SKILL_TYPE.INVALID:
                            m_ExeSkillType = SKILL_TYPE.UPGRADE;
                            break;
                        case SKILL_TYPE.UPGRADE:
                            m_ExeSkillType = SKILL_TYPE.ETERNITY;
                            break;
                        case SKILL_TYPE.ETERNITY:
                            m_ExeSkillType = SKILL_TYPE.QUICK_PLACE;
                            break;
                        case SKILL_TYPE.QUICK_PLACE:
                            m_ExeSkillType = SKILL_TYPE.DEFFENSE;
                            break;
                        case SKILL_TYPE.DEFFENSE:
                            m_ExeSkillType = SKILL_TYPE.AUTOMATIC;
                            break;
                        case SKILL_TYPE.AUTOMATIC:
                            // The first AUTOMATIC step belongs to the current player and hands
                            // over to the target list, which restarts at ETERNITY. After the
                            // target's AUTOMATIC, the walk returns to the current list at ATTACK.
                            if (m_IsUpdateCurrent)
                            {
                                m_IsUpdateCurrent = false;
                                m_UpdateSkillList = m_TargetSkillList;
                                m_ExeSkillType = SKILL_TYPE.ETERNITY;
                            }
                            else
                            {
                                m_IsUpdateCurrent = true;
                                m_UpdateSkillList = m_CurrentSkillList;
                                m_ExeSkillType = SKILL_TYPE.ATTACK;
                            }
                            break;
                        // From ATTACK the order is PRESSURE, PLACE, BARRICADE, COMBO_PLACE,
                        // BULLET, STRIKE, CRITICAL, BREAK, REBATTLE, ATTACK_CHARGE, DOUBLE_ATTACK,
                        // BOTH_BREAK, EVOLUTION, COOPERATION, UNION, ENERGYREST, EXTRA, COUNTER,
                        // BLOCKER, ACTIVATED_MAIN and ACTIVATED_BATTLE, for each side in turn.
                        // Moving a case changes when those skills resolve relative to all the
                        // others.
                        case SKILL_TYPE.ATTACK:
                            m_ExeSkillType = SKILL_TYPE.PRESSURE;
                            break;
                        case SKILL_TYPE.PRESSURE:
                            m_ExeSkillType = SKILL_TYPE.PLACE;
                            break;
                        case SKILL_TYPE.PLACE:
                            m_ExeSkillType = SKILL_TYPE.BARRICADE;
                            break;
                        case SKILL_TYPE.BARRICADE:
                            m_ExeSkillType = SKILL_TYPE.COMBO_PLACE;
                            break;
                        case SKILL_TYPE.COMBO_PLACE:
                            m_ExeSkillType = SKILL_TYPE.BULLET;
                            break;
                        case SKILL_TYPE.BULLET:
                            m_ExeSkillType = SKILL_TYPE.STRIKE;
                            break;
                        case SKILL_TYPE.STRIKE:
                            m_ExeSkillType = SKILL_TYPE.CRITICAL;
                            break;
                        case SKILL_TYPE.CRITICAL:
                            m_ExeSkillType = SKILL_TYPE.BREAK;
                            break;
                        case SKILL_TYPE.BREAK:
                            m_ExeSkillType = SKILL_TYPE.REBATTLE;
                            break;
                        case SKILL_TYPE.REBATTLE:
                            m_ExeSkillType = SKILL_TYPE.ATTACK_CHARGE;
                            break;
                        case SKILL_TYPE.ATTACK_CHARGE:
                            m_ExeSkillType = SKILL_TYPE.DOUBLE_ATTACK;
                            break;
                        case SKILL_TYPE.DOUBLE_ATTACK:
                            m_ExeSkillType = SKILL_TYPE.BOTH_BREAK;
                            break;
                        case SKILL_TYPE.BOTH_BREAK:
                            m_ExeSkillType = SKILL_TYPE.EVOLUTION;
                            break;
                        case SKILL_TYPE.EVOLUTION:
                            m_ExeSkillType = SKILL_TYPE.COOPERATION;
                            break;
                        case SKILL_TYPE.COOPERATION:
                            m_ExeSkillType = SKILL_TYPE.UNION;
                            break;
                        case SKILL_TYPE.UNION:
                            m_ExeSkillType = SKILL_TYPE.ENERGYREST;
                            break;
                        case SKILL_TYPE.ENERGYREST:
                            m_ExeSkillType = SKILL_TYPE.EXTRA;
                            break;
                        case SKILL_TYPE.EXTRA:
                            m_ExeSkillType = SKILL_TYPE.COUNTER;
                            break;
                        case SKILL_TYPE.COUNTER:
                            m_ExeSkillType = SKILL_TYPE.BLOCKER;
                            break;
                        case SKILL_TYPE.BLOCKER:
                            m_ExeSkillType = SKILL_TYPE.ACTIVATED_MAIN;
                            break;
                        case SKILL_TYPE.ACTIVATED_MAIN:
                            m_ExeSkillType = SKILL_TYPE.ACTIVATED_BATTLE;
                            break;
                        case SKILL_TYPE.ACTIVATED_BATTLE:
                            // Only the current player's pass moves on from here, into the target's
                            // ATTACK. With the target list active an error is logged and the type
                            // is left unchanged; the end of the flow is decided by the count
                            // below.
                            if (m_IsUpdateCurrent)
                            {
                                m_IsUpdateCurrent = false;
                                m_UpdateSkillList = m_TargetSkillList;
                                m_ExeSkillType = SKILL_TYPE.ATTACK;
                            }
                            else
                            {
                                Debug.LogError("NotFound Execute SkillList !");
                            }
                            break;
                    }
                    // Counts the entries of the new type in the active list. Manually triggered
                    // types (activated, evolution, cooperation, counter, upgrade, union, blocker
                    // and extra) count only while IsRunning is true. For example, two pending
                    // DEFFENSE entries give a count of 2 and so two SELECT rounds.
                    m_RestSkillNum = 0;
                    for (int i = 0; i < m_UpdateSkillList.Count; i++)
                    {
                        if (m_UpdateSkillList[i].skill.GetSkillType() == m_ExeSkillType)
                        {
                            if ((m_ExeSkillType == SKILL_TYPE.ACTIVATED_MAIN
                                 || m_ExeSkillType == SKILL_TYPE.ACTIVATED_BATTLE
                                 || m_ExeSkillType == SKILL_TYPE.EVOLUTION
                                 || m_ExeSkillType == SKILL_TYPE.COOPERATION
                                 || m_ExeSkillType == SKILL_TYPE.COUNTER
                                 || m_ExeSkillType == SKILL_TYPE.UPGRADE
                                 || m_ExeSkillType == SKILL_TYPE.UNION
                                 || m_ExeSkillType == SKILL_TYPE.BLOCKER
                                 || m_ExeSkillType == SKILL_TYPE.EXTRA)
                                && !m_UpdateSkillList[i].skill.IsRunning(m_UpdateSkillList[i].current_player, m_UpdateSkillList[i].target_player))
                            {
                                continue;
                            }
                            m_RestSkillNum++;
                        }
                    }

                    // The flow completes here only at the target's ACTIVATED_BATTLE with nothing
                    // pending. Any other empty type leaves the state at CHECK_CHANGE, and the next
                    // call advances it.
                    if (m_RestSkillNum > 0)
                    {
                        m_State = STATE.SELECT;
                    }
                    else if (!m_IsUpdateCurrent && m_ExeSkillType == SKILL_TYPE.ACTIVATED_BATTLE)
                    {
                        this.ResetTelop(phase);
                        m_State = STATE.COMPLETE;
                    }
                    else
                    {
                        m_State = STATE.CHECK_CHANGE;
                    }
                    break;
                // Takes the first entry of the current type that is not yet marked is_already. For
                // ACTIVATED_MAIN, ACTIVATED_BATTLE, EVOLUTION and EXTRA, entries whose IsRunning
                // is false are passed over, because continue applies to the for loop, and they
                // stay unmarked. Start gets a null log, and is_update records whether it
                // succeeded.
                case STATE.SELECT:
                    {
                        m_ExeIndex = -1;
                        for (int i = 0; i < m_UpdateSkillList.Count; i++)
                        {
                            if (!m_UpdateSkillList[i].is_already && m_UpdateSkillList[i].skill.GetSkillType() == m_ExeSkillType)
                            {
                                switch (m_ExeSkillType)
                                {
                                    case SKILL_TYPE.ACTIVATED_MAIN:
                                    case SKILL_TYPE.ACTIVATED_BATTLE:
                                    case SKILL_TYPE.EVOLUTION:
                                    case SKILL_TYPE.EXTRA:
                                        if (!m_UpdateSkillList[i].skill.IsRunning(m_UpdateSkillList[i].current_player, m_UpdateSkillList[i].target_player))
                                            continue;

                                        if (m_UpdateSkillList[i].skill.Start(m_UpdateSkillList[i].current_player, m_UpdateSkillList[i].target_player, null))
                                        {
                                            m_UpdateSkillList[i].is_update = true;
                                        }
                                        break;
                                    default:
                                        if (m_UpdateSkillList[i].skill.Start(m_UpdateSkillList[i].current_player, m_UpdateSkillList[i].target_player, null))
                                        {
                                            m_UpdateSkillList[i].is_update = true;
                                        }
                                        break;
                                }
                                m_ExeIndex = i;
                                break;
                            }
                        }

                        // One count is used up even when no entry was found, so the count cannot
                        // keep SELECT looping.
                        if (m_RestSkillNum > 0)
                            m_RestSkillNum--;

                        // Skills without IsPlayEffect go to END_CHECK without BaseUpdate, even
                        // when Start succeeded. Skills with IsPlayEffect but no telop cut-in skip
                        // EFFECT.
                        if (m_ExeIndex != -1 && m_UpdateSkillList[m_ExeIndex].skill.IsPlayEffect())
                        {
                            if (m_UpdateSkillList[m_ExeIndex].skill.IsTelopCutIn())
                            {
                                m_UpdateSkillList[m_ExeIndex].skill.PlaySkillEffect();
                                DSM.Play("SE", "52_ShineCard");

                                // Outside PHASE.END, the skill's ExtraTime is added to its owner's
                                // clock. For ETERNITY and QUICK_PLACE, a stopped clock is
                                // restarted for the counting player while the cut-in plays, and
                                // m_IsTimeStop records that it must be stopped again in EFFECT.
                                if (m_StateInfo.Phase != StateInfo.PHASE.END)
                                {
                                    SingletonMonoBehaviour<ChessClock>.Instance.AddTime(
                                                            m_UpdateSkillList[m_ExeIndex].skill.Info.PlayerType,
                                                            m_UpdateSkillList[m_ExeIndex].skill.ExtraTime);

                                    if (m_ExeSkillType == SKILL_TYPE.ETERNITY || m_ExeSkillType == SKILL_TYPE.QUICK_PLACE)
                                    {
                                        if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                                        {
                                            m_IsTimeStop = true;
                                            SingletonMonoBehaviour<ChessClock>.Instance.CountStart(SingletonMonoBehaviour<ChessClock>.Instance.GetCountPlayer());
                                        }
                                        else
                                        {
                                            m_IsTimeStop = false;
                                        }
                                    }
                                    else
                                    {
                                        m_IsTimeStop = false;
                                    }
                                }

                                // The telop label starts with a fixed name text for DEFFENSE and
                                // QUICK_PLACE and with the card name for every other type, and
                                // always ends with the skill-execution word.
                                string telop_text = StringTable.Instance.GetText("word_skill_exec");
                                switch(m_UpdateSkillList[m_ExeIndex].skill.GetSkillType())
                                {
                                    case SKILL_TYPE.DEFFENSE:
                                        telop_text = StringTable.Instance.GetText("Battle_Skill_Name_Deffense") + telop_text;
                                        break;
                                    case SKILL_TYPE.QUICK_PLACE:
                                        telop_text = StringTable.Instance.GetText("Battle_Skill_Name_QuickPlace") + telop_text;
                                        break;
                                    default:
                                        telop_text = m_UpdateSkillList[m_ExeIndex].skill.Info.Name + telop_text;
                                        break;
                                }

                                Field.Instance.m_FieldUI.CutInTextStart(telop_text,
                                                                        StringTable.Instance.GetText(m_UpdateSkillList[m_ExeIndex].skill.TextLabel),
                                                                        m_UpdateSkillList[m_ExeIndex].current_player.HeroCard.PlayerType);
                                m_State = STATE.EFFECT;
                            }
                            else
                            {
                                // Without a cut-in, the flow goes straight to EXECUTE when Start
                                // succeeded and to END_CHECK when it did not.
                                m_State = m_UpdateSkillList[m_ExeIndex].is_update ? STATE.EXECUTE : STATE.END_CHECK;
                            }
                        }
                        else
                        {
                            m_State = STATE.END_CHECK;
                        }
                        // Marked after the decision, so this entry is not selected again in this
                        // exchange unless a recheck removes it and adds it back as a new entry.
                        if (m_ExeIndex != -1)
                            m_UpdateSkillList[m_ExeIndex].is_already = true;
                    }
                    break;
                // For the phase's playing player, the telop is cleared every frame while the
                // cut-in runs. ResetTelop puts it back at the end of the flow.
                case STATE.EFFECT:
                    {
                        if (phase.IsPlayPlayer())
                        {
                            Field.Instance.m_FieldUI.SetTelopText(string.Empty);
                        }

                        // When the cut-in ends, the clock returns to its earlier state: it is
                        // stopped again when m_IsTimeStop is set, and otherwise restarted for
                        // ETERNITY and QUICK_PLACE. Every path into EFFECT sets m_ExeIndex, so the
                        // indexing below is valid.
                        if (Field.Instance.m_FieldUI.IsCutInTextFinish())
                        {
                            if (m_StateInfo.Phase != StateInfo.PHASE.END)
                            {
                                if (m_IsTimeStop)
                                {
                                    SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                                    m_IsTimeStop = false;
                                }
                                else if (m_ExeSkillType == SKILL_TYPE.ETERNITY || m_ExeSkillType == SKILL_TYPE.QUICK_PLACE)
                                {
                                    SingletonMonoBehaviour<ChessClock>.Instance.CountStart(SingletonMonoBehaviour<ChessClock>.Instance.GetCountPlayer());
                                }

                            }
                            // A skill whose Start failed still plays its cut-in but then skips
                            // EXECUTE.
                            m_State = m_UpdateSkillList[m_ExeIndex].is_update ? STATE.EXECUTE : STATE.END_CHECK;
                        }
                    }
                    break;
                // BaseUpdate is called once per frame and returns true when the skill has
                // finished, and only then does the flow move on. An m_ExeIndex of -1 here ends the
                // flow.
                case STATE.EXECUTE:
                    if (m_ExeIndex != -1)
                    {
                        if (m_UpdateSkillList[m_ExeIndex].is_update && m_UpdateSkillList[m_ExeIndex].skill.BaseUpdate(phase, m_UpdateSkillList[m_ExeIndex].current_player, m_UpdateSkillList[m_ExeIndex].target_player))
                        {
                            m_ExeIndex = -1;
                            m_State = STATE.END_CHECK;
                        }
                    }
                    else
                    {
                        this.ResetTelop(phase);
                        m_State = STATE.COMPLETE;
                    }
                    break;
                // The power and strike displays are refreshed and the phase's target-arrow flag is
                // set. Then both lists are re-evaluated with is_recheck, which leaves ATTACK
                // skills mostly untouched. A newly added skill restarts the walk from INVALID with
                // the current list, unless an upgrade or union has just run. Removals alone never
                // restart the walk.
                case STATE.END_CHECK:
                    this.UpdateAttackParam();
                    this.UpdateTargetParam();
                    phase.IsUpdateTargetArraw = true;
                    bool is_current_update = this.CurrentCheckSkillExecute(true);
                    bool is_target_update = this.TargetCheckSkillExecute(true);

                    if (!m_IsSkillPlaceSkip && (is_current_update || is_target_update))
                    {
                        m_ExeSkillType = SKILL_TYPE.INVALID;
                        m_State = STATE.CHECK_CHANGE;
                        m_IsUpdateCurrent = true;
                        m_UpdateSkillList = m_CurrentSkillList;
                    }
                    else if (m_RestSkillNum > 0)
                    {
                        // Otherwise the remaining entries of the same type are handled before the
                        // walk moves to the next type.
                        m_State = STATE.SELECT;
                    }
                    else if (!m_IsUpdateCurrent && m_ExeSkillType == SKILL_TYPE.ACTIVATED_BATTLE)
                    {
                        this.ResetTelop(phase);
                        m_State = STATE.COMPLETE;
                    }
                    else
                    {
                        m_State = STATE.CHECK_CHANGE;
                    }

                    // Cleared on every pass, so the skip applies only to the END_CHECK right after
                    // UpgradeStart or UnionStart.
                    m_IsSkillPlaceSkip = false;

                    break;
            }
            return m_State == STATE.COMPLETE;
        }

        /// <summary>
        /// Variant of Update for interrupt checks. SELECT and EXECUTE are handled here without
        /// cut-in, sound or clock handling, and every other state goes to Update. In this SELECT
        /// the entry is marked is_already before the IsRunning test, so entries passed over as not
        /// running are also used up, unlike in Update.
        /// </summary>
        public bool UpdateInterrupt(PhaseBase phase)
        {
            switch (m_State)
            {
                case STATE.SELECT:
                    {
                        m_ExeIndex = -1;
                        for (int i = 0; i < m_UpdateSkillList.Count; i++)
                        {
                            if (!m_UpdateSkillList[i].is_already && m_UpdateSkillList[i].skill.GetSkillType() == m_ExeSkillType)
                            {
                                m_UpdateSkillList[i].is_already = true;
                                switch (m_ExeSkillType)
                                {
                                    case SKILL_TYPE.ACTIVATED_MAIN:
                                    case SKILL_TYPE.ACTIVATED_BATTLE:
                                    case SKILL_TYPE.EVOLUTION:
                                    case SKILL_TYPE.EXTRA:
                                        if (!m_UpdateSkillList[i].skill.IsRunning(m_UpdateSkillList[i].current_player, m_UpdateSkillList[i].target_player))
                                            continue;

                                        if (m_UpdateSkillList[i].skill.Start(m_UpdateSkillList[i].current_player, m_UpdateSkillList[i].target_player, null))
                                        {
                                            m_UpdateSkillList[i].is_update = true;
                                        }
                                        break;
                                    default:
                                        if (m_UpdateSkillList[i].skill.Start(m_UpdateSkillList[i].current_player, m_UpdateSkillList[i].target_player, null))
                                        {
                                            m_UpdateSkillList[i].is_update = true;
                                        }
                                        break;
                                }

                                m_ExeIndex = i;
                                break;
                            }
                        }

                        if (m_RestSkillNum > 0)
                            m_RestSkillNum--;

                        // IsPlayEffect still decides whether BaseUpdate runs: without it, the
                        // skill goes straight to END_CHECK.
                        if (m_ExeIndex != -1 && m_UpdateSkillList[m_ExeIndex].skill.IsPlayEffect())
                        {
                            m_State = m_UpdateSkillList[m_ExeIndex].is_update ? STATE.EXECUTE : STATE.END_CHECK;
                        }
                        else
                        {
                            m_State = STATE.END_CHECK;
                        }
                    }
                    break;
                case STATE.EXECUTE:
                    if (m_ExeIndex != -1)
                    {
                        if (m_UpdateSkillList[m_ExeIndex].is_update && m_UpdateSkillList[m_ExeIndex].skill.BaseUpdate(phase, m_UpdateSkillList[m_ExeIndex].current_player, m_UpdateSkillList[m_ExeIndex].target_player))
                        {
                            m_ExeIndex = -1;
                            m_State = STATE.END_CHECK;
                        }
                    }
                    else
                    {
                        this.ResetTelop(phase);
                        m_State = STATE.COMPLETE;
                    }
                    break;
                default:
                    this.Update(phase);
                    break;
            }

            return m_State == STATE.COMPLETE;
        }

        /// <summary>
        /// Clears the action log of every card on the field, for both players, and leaves the
        /// candidate lists and the state untouched.
        /// </summary>
        public void End()
        {
            for (int i = 0; i < Field.Instance.m_CardList.Count; i++)
                Field.Instance.m_CardList[i].Info.ClearActionLog();
        }

        /// <summary>
        /// True only while a skill's BaseUpdate is being ticked, not during selection, cut-in or
        /// checks.
        /// </summary>
        public bool IsUpdatingSkill()
        {
            return m_State == STATE.EXECUTE;
        }

        /// <summary>
        /// Brings m_CurrentSkillList in line with the current player's executable skills. The order
        /// is evert card skills, hero skills, then the character, hand, bullet, energy, drop and
        /// extra zones. Returns true only when some skill was newly added; removals do not count,
        /// and END_CHECK relies on this when deciding whether to restart the walk.
        /// </summary>
        private bool CurrentCheckSkillExecute(bool is_recheck = false)
        {
            bool m_UpdateSkill = false;

            // Interrupt mode replaces the whole check rather than filtering its result afterwards.
            if (m_IsInterrupt)
                return this.CurrentInterruptSkillExecute(is_recheck);

            //イーヴィルフォームスキルチェック
            if (m_CurrentPlayer.HeroCard.IsEvert())
            {
                CardInfo evert_card = m_CurrentPlayer.HeroCard.Card.GetCardInfo(true);
                for (int i = 0; i < evert_card.SkillList.Count; i++)
                {
                    // On recheck, ATTACK skills here are neither added nor removed, so an ATTACK
                    // entry found by the first check stays in the list.
                    if (is_recheck && evert_card.SkillList[i].GetSkillType() == SKILL_TYPE.ATTACK)
                        continue;

                    bool m_Skill_Exist = this.IsExist(m_CurrentSkillList, evert_card.SkillList[i]);
                    // Rule for each skill: if it is executable and absent, it is added and counts
                    // as an update; if it is executable and present, it is left alone. If it is
                    // not executable but present, it is removed; otherwise nothing happens.
                    if (evert_card.SkillList[i].BaseIsExecute(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
                    {
                        if (m_Skill_Exist)
                            continue;

                        m_UpdateSkill = true;
                        this.AddSkillList(ref m_CurrentSkillList, m_CurrentPlayer, m_TargetPlayer, evert_card.SkillList[i]);
                    }
                    else
                    {
                        if (m_Skill_Exist)
                            this.RemoveSkillList(ref m_CurrentSkillList, evert_card.SkillList[i]);
                    }
                }
            }

            if (!m_CurrentPlayer.HeroCard.IsEvert() && m_CurrentPlayer.HeroCard.IsCheckEvertCardSkill())
            {
                CardInfo evert_card = m_CurrentPlayer.HeroCard.Card.GetEvertCardInfo();
                for (int i = 0; i < evert_card.SkillList.Count; i++)
                {
                    if (is_recheck && evert_card.SkillList[i].GetSkillType() == SKILL_TYPE.ATTACK)
                        continue;

                    bool m_Skill_Exist = this.IsExist(m_CurrentSkillList, evert_card.SkillList[i]);
                    if (evert_card.SkillList[i].BaseIsExecute(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
                    {
                        if (m_Skill_Exist)
                            continue;

                        m_UpdateSkill = true;
                        this.AddSkillList(ref m_CurrentSkillList, m_CurrentPlayer, m_TargetPlayer, evert_card.SkillList[i]);
                    }
                    else
                    {
                        if (m_Skill_Exist)
                            this.RemoveSkillList(ref m_CurrentSkillList, evert_card.SkillList[i]);
                    }
                }
            }

            for (int i = 0; i < m_CurrentPlayer.HeroCard.SkillList.Count; i++)
            {
                if (is_recheck && m_CurrentPlayer.HeroCard.SkillList[i].GetSkillType() == SKILL_TYPE.ATTACK)
                    continue;

                bool m_Skill_Exist = this.IsExist(m_CurrentSkillList, m_CurrentPlayer.HeroCard.SkillList[i]);
                if (m_CurrentPlayer.HeroCard.SkillList[i].BaseIsExecute(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
                {
                    if (m_Skill_Exist)
                        continue;

                    m_UpdateSkill = true;
                    this.AddSkillList(ref m_CurrentSkillList, m_CurrentPlayer, m_TargetPlayer, m_CurrentPlayer.HeroCard.SkillList[i]);
                }
                else
                {
                    if (m_Skill_Exist)
                        this.RemoveSkillList(ref m_CurrentSkillList, m_CurrentPlayer.HeroCard.SkillList[i]);
                }
            }

            // Zones are scanned in this order, so within one type the skills of earlier zones come
            // first in the list and SELECT picks them first.
            if (this.CheckSkillExecute(is_recheck, m_CurrentPlayer, m_TargetPlayer, m_CurrentSkillList, CardInfo.POSITION.CHARACTER, m_CurrentPlayer.CharacterCard.Count))
                m_UpdateSkill = true;

            if (this.CheckSkillExecute(is_recheck, m_CurrentPlayer, m_TargetPlayer, m_CurrentSkillList, CardInfo.POSITION.HAND, m_CurrentPlayer.HandCard.Count))
                m_UpdateSkill = true;

            if (this.CheckSkillExecute(is_recheck, m_CurrentPlayer, m_TargetPlayer, m_CurrentSkillList, CardInfo.POSITION.BULLET, m_CurrentPlayer.BulletCard.Count))
                m_UpdateSkill = true;

            if (this.CheckSkillExecute(is_recheck, m_CurrentPlayer, m_TargetPlayer, m_CurrentSkillList, CardInfo.POSITION.ENERGY, m_CurrentPlayer.EnergyCard.Count))
                m_UpdateSkill = true;

            if (this.CheckSkillExecute(is_recheck, m_CurrentPlayer, m_TargetPlayer, m_CurrentSkillList, CardInfo.POSITION.DROP, m_CurrentPlayer.DropCard.Count))
                m_UpdateSkill = true;
            // An EXTRA card keeps the hand PosIndex it had, which gaps left in the hand can put
            // past HandCard.Count, so the EXTRA slots are bounded by the card count instead.
            if (this.CheckSkillExecute(is_recheck, m_CurrentPlayer, m_TargetPlayer, m_CurrentSkillList, CardInfo.POSITION.EXTRA, Field.Instance.m_CardList.Count))
                m_UpdateSkill = true;

			// Re-evaluates the PRESSURE skills of both sides once the lists are in line; see
			// PressureReCheck.
			this.PressureReCheck();

            return m_UpdateSkill;
        }

        /// <summary>
        /// Mirror of CurrentCheckSkillExecute for m_TargetSkillList. The target player is passed as
        /// the acting player and the current player as the opponent, both to BaseIsExecute and to
        /// the stored entries. PressureReCheck runs again at the end, so one full check runs it
        /// twice.
        /// </summary>
        private bool TargetCheckSkillExecute(bool is_recheck = false)
        {
            bool m_UpdateSkill = false;

            if (m_IsInterrupt)
                return this.TargetInterruptSkillExecute(is_recheck);

            //イーヴィルフォームスキルチェック
            if (m_TargetPlayer.HeroCard.IsEvert())
            {
                CardInfo evert_card = m_TargetPlayer.HeroCard.Card.GetCardInfo(true);
                for (int i = 0; i < evert_card.SkillList.Count; i++)
                {
                    if (is_recheck && evert_card.SkillList[i].GetSkillType() == SKILL_TYPE.ATTACK)
                        continue;

                    bool m_Skill_Exist = this.IsExist(m_TargetSkillList, evert_card.SkillList[i]);
                    // The argument order is swapped compared with the current-player check, so
                    // each skill always receives its owner first.
                    if (evert_card.SkillList[i].BaseIsExecute(m_StateInfo, m_TargetPlayer, m_CurrentPlayer))
                    {
                        if (m_Skill_Exist)
                            continue;

                        m_UpdateSkill = true;
                        this.AddSkillList(ref m_TargetSkillList, m_TargetPlayer, m_CurrentPlayer, evert_card.SkillList[i]);
                    }
                    else
                    {
                        if (m_Skill_Exist)
                            this.RemoveSkillList(ref m_TargetSkillList, evert_card.SkillList[i]);
                    }
                }
            }

            if (!m_TargetPlayer.HeroCard.IsEvert() && m_TargetPlayer.HeroCard.IsCheckEvertCardSkill())
            {
                CardInfo evert_card = m_TargetPlayer.HeroCard.Card.GetEvertCardInfo();
                for (int i = 0; i < evert_card.SkillList.Count; i++)
                {
                    if (is_recheck && evert_card.SkillList[i].GetSkillType() == SKILL_TYPE.ATTACK)
                        continue;

                    bool m_Skill_Exist = this.IsExist(m_TargetSkillList, evert_card.SkillList[i]);
                    if (evert_card.SkillList[i].BaseIsExecute(m_StateInfo, m_TargetPlayer, m_CurrentPlayer))
                    {
                        if (m_Skill_Exist)
                            continue;

                        m_UpdateSkill = true;
                        this.AddSkillList(ref m_TargetSkillList, m_TargetPlayer, m_CurrentPlayer, evert_card.SkillList[i]);
                    }
                    else
                    {
                        if (m_Skill_Exist)
                            this.RemoveSkillList(ref m_TargetSkillList, evert_card.SkillList[i]);
                    }
                }
            }

            for (int i = 0; i < m_TargetPlayer.HeroCard.SkillList.Count; i++)
            {
                if (is_recheck && m_TargetPlayer.HeroCard.SkillList[i].GetSkillType() == SKILL_TYPE.ATTACK)
                    continue;

                bool m_Skill_Exist = this.IsExist(m_TargetSkillList, m_TargetPlayer.HeroCard.SkillList[i]);
                if (m_TargetPlayer.HeroCard.SkillList[i].BaseIsExecute(m_StateInfo, m_TargetPlayer, m_CurrentPlayer))
                {
                    if (m_Skill_Exist)
                        continue;

                    m_UpdateSkill = true;
                    this.AddSkillList(ref m_TargetSkillList, m_TargetPlayer, m_CurrentPlayer, m_TargetPlayer.HeroCard.SkillList[i]);
                }
                else
                {
                    if (m_Skill_Exist)
                        this.RemoveSkillList(ref m_TargetSkillList, m_TargetPlayer.HeroCard.SkillList[i]);
                }

            }

            //攻击ターゲットカードチェック
            if (this.CheckSkillExecute(is_recheck, m_TargetPlayer, m_CurrentPlayer, m_TargetSkillList, CardInfo.POSITION.CHARACTER, m_TargetPlayer.CharacterCard.Count))
                m_UpdateSkill = true;
            //手札チェック
            if (this.CheckSkillExecute(is_recheck, m_TargetPlayer, m_CurrentPlayer, m_TargetSkillList, CardInfo.POSITION.HAND, m_TargetPlayer.HandCard.Count))
                m_UpdateSkill = true;
            //バレットチェック
            if (this.CheckSkillExecute(is_recheck, m_TargetPlayer, m_CurrentPlayer, m_TargetSkillList, CardInfo.POSITION.BULLET, m_TargetPlayer.BulletCard.Count))
                m_UpdateSkill = true;
            //エナジーチェック
            if (this.CheckSkillExecute(is_recheck, m_TargetPlayer, m_CurrentPlayer, m_TargetSkillList, CardInfo.POSITION.ENERGY, m_TargetPlayer.EnergyCard.Count))
                m_UpdateSkill = true;
            //ドロップチェック
            if (this.CheckSkillExecute(is_recheck, m_TargetPlayer, m_CurrentPlayer, m_TargetSkillList, CardInfo.POSITION.DROP, m_TargetPlayer.DropCard.Count))
                m_UpdateSkill = true;

            if (this.CheckSkillExecute(is_recheck, m_TargetPlayer, m_CurrentPlayer, m_TargetSkillList, CardInfo.POSITION.EXTRA, Field.Instance.m_CardList.Count))
                m_UpdateSkill = true;

			this.PressureReCheck();

            return m_UpdateSkill;
        }

        /// <summary>
        /// Collects the acting player's cards in one position, ordered by PosIndex from 0 to
        /// check_num inclusive and by field order within a slot. It then applies the add-or-remove
        /// rule to each of their skills. For example, a HandCard.Count of 3 checks slots 0 to 3,
        /// and a hand card with PosIndex 5 would not be evaluated. list is the same object as the
        /// member list passed in, so changes land in it directly.
        /// </summary>
        private bool CheckSkillExecute(bool is_recheck, Player current_player, Player target_player, List<SkillFlowInfo> list, CardInfo.POSITION position, int check_num)
        {
            bool m_UpdateSkill = false;

            List<CardInfo> checkList = new List<CardInfo>();
            // The field card list is scanned once for each slot, which keeps the result ordered by
            // slot.
            for (int i = 0; i <= check_num; i++)
            {
                for (int j = 0; j < Field.Instance.m_CardList.Count; j++)
                {
                    CardInfo card_info = Field.Instance.m_CardList[j].Info;
                    if (card_info.PlayerID != current_player.Info.ID)
                        continue;

                    if (card_info.Position != position)
                        continue;

                    if (card_info.PosIndex != i)
                        continue;

                    checkList.Add(card_info);
                }
            }

            for (int i = 0; i < checkList.Count; i++)
            {
                CardInfo card_info = checkList[i];
                for (int j = 0; j < card_info.SkillList.Count; j++)
                {
                    // During a recheck, ATTACK skills of cards in CHARACTER or BULLET are skipped
                    // unless IsRecheckTarget returns true. ATTACK skills in other positions are
                    // rechecked normally.
                    if (is_recheck && card_info.SkillList[j].GetSkillType() == SKILL_TYPE.ATTACK && (card_info.Position == CardInfo.POSITION.CHARACTER || card_info.Position == CardInfo.POSITION.BULLET) && !card_info.SkillList[j].IsRecheckTarget())
                        continue;

                    bool m_Skill_Exist = this.IsExist(list, card_info.SkillList[j]);
                    if (card_info.SkillList[j].BaseIsExecute(m_StateInfo, current_player, target_player))
                    {
                        if (m_Skill_Exist)
                            continue;

                        m_UpdateSkill = true;
                        this.AddSkillList(ref list, current_player, target_player, card_info.SkillList[j]);
                    }
                    else
                    {
                        if (m_Skill_Exist)
                            this.RemoveSkillList(ref list, card_info.SkillList[j]);
                    }
                }
            }

            return m_UpdateSkill;
        }

        /// <summary>
        /// Follows the same path as CurrentCheckSkillExecute, except that a card is looked at only
        /// when its SysID has rows in m_SkillInterruptList, and each of its skills only when
        /// IsInterrupt accepts it. CheckSkill starts from empty lists, so skills outside the table
        /// never enter the lists in interrupt mode.
        /// </summary>
        private bool CurrentInterruptSkillExecute(bool is_recheck = false)
        {
            bool m_UpdateSkill = false;

            //イーヴィルフォームスキルチェック
            if (m_CurrentPlayer.HeroCard.IsEvert())
            {
                CardInfo evert_card = m_CurrentPlayer.HeroCard.Card.GetCardInfo(true);

                // An empty result means the card has no interrupt row, and its skills are skipped.
                List<SkillInterrupt> interrupt_list = this.GetInterruptSysId(evert_card.SysID);

                if (interrupt_list.Count > 0)
                {
                    for (int i = 0; i < evert_card.SkillList.Count; i++)
                    {
                        if (is_recheck && evert_card.SkillList[i].GetSkillType() == SKILL_TYPE.ATTACK)
                            continue;

                        if (!this.IsInterrupt(interrupt_list, evert_card.SkillList[i]))
                            continue;

                        bool m_Skill_Exist = this.IsExist(m_CurrentSkillList, evert_card.SkillList[i]);
                        if (evert_card.SkillList[i].BaseIsExecute(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
                        {
                            if (m_Skill_Exist)
                                continue;

                            m_UpdateSkill = true;
                            this.AddSkillList(ref m_CurrentSkillList, m_CurrentPlayer, m_TargetPlayer, evert_card.SkillList[i]);
                        }
                        else
                        {
                            if (m_Skill_Exist)
                                this.RemoveSkillList(ref m_CurrentSkillList, evert_card.SkillList[i]);
                        }
                    }
                }
            }

            if (!m_CurrentPlayer.HeroCard.IsEvert() && m_CurrentPlayer.HeroCard.IsCheckEvertCardSkill())
            {
                CardInfo evert_card = m_CurrentPlayer.HeroCard.Card.GetEvertCardInfo();

                List<SkillInterrupt> interrupt_list = this.GetInterruptSysId(evert_card.SysID);

                if (interrupt_list.Count > 0)
                {
                    for (int i = 0; i < evert_card.SkillList.Count; i++)
                    {
                        if (is_recheck && evert_card.SkillList[i].GetSkillType() == SKILL_TYPE.ATTACK)
                            continue;

                        if (!this.IsInterrupt(interrupt_list, evert_card.SkillList[i]))
                            continue;

                        bool m_Skill_Exist = this.IsExist(m_CurrentSkillList, evert_card.SkillList[i]);
                        if (evert_card.SkillList[i].BaseIsExecute(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
                        {
                            if (m_Skill_Exist)
                                continue;

                            m_UpdateSkill = true;
                            this.AddSkillList(ref m_CurrentSkillList, m_CurrentPlayer, m_TargetPlayer, evert_card.SkillList[i]);
                        }
                        else
                        {
                            if (m_Skill_Exist)
                                this.RemoveSkillList(ref m_CurrentSkillList, evert_card.SkillList[i]);
                        }
                    }
                }
            }

            List<SkillInterrupt> current_interrupt_list = this.GetInterruptSysId(m_CurrentPlayer.HeroCard.SysID);
            if (current_interrupt_list.Count > 0)
            {
                for (int i = 0; i < m_CurrentPlayer.HeroCard.SkillList.Count; i++)
                {
                    if (is_recheck && m_CurrentPlayer.HeroCard.SkillList[i].GetSkillType() == SKILL_TYPE.ATTACK)
                        continue;

                    if (!this.IsInterrupt(current_interrupt_list, m_CurrentPlayer.HeroCard.SkillList[i]))
                        continue;

                    bool m_Skill_Exist = this.IsExist(m_CurrentSkillList, m_CurrentPlayer.HeroCard.SkillList[i]);
                    if (m_CurrentPlayer.HeroCard.SkillList[i].BaseIsExecute(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
                    {
                        if (m_Skill_Exist)
                            continue;

                        m_UpdateSkill = true;
                        this.AddSkillList(ref m_CurrentSkillList, m_CurrentPlayer, m_TargetPlayer, m_CurrentPlayer.HeroCard.SkillList[i]);
                    }
                    else
                    {
                        if (m_Skill_Exist)
                            this.RemoveSkillList(ref m_CurrentSkillList, m_CurrentPlayer.HeroCard.SkillList[i]);
                    }
                }
            }

            if (this.InterruptSkillExecute(is_recheck, m_CurrentPlayer, m_TargetPlayer, m_CurrentSkillList, CardInfo.POSITION.CHARACTER, m_CurrentPlayer.CharacterCard.Count))
                m_UpdateSkill = true;

            if (this.InterruptSkillExecute(is_recheck, m_CurrentPlayer, m_TargetPlayer, m_CurrentSkillList, CardInfo.POSITION.HAND, m_CurrentPlayer.HandCard.Count))
                m_UpdateSkill = true;

            if (this.InterruptSkillExecute(is_recheck, m_CurrentPlayer, m_TargetPlayer, m_CurrentSkillList, CardInfo.POSITION.BULLET, m_CurrentPlayer.BulletCard.Count))
                m_UpdateSkill = true;

            if (this.InterruptSkillExecute(is_recheck, m_CurrentPlayer, m_TargetPlayer, m_CurrentSkillList, CardInfo.POSITION.ENERGY, m_CurrentPlayer.EnergyCard.Count))
                m_UpdateSkill = true;

            if (this.InterruptSkillExecute(is_recheck, m_CurrentPlayer, m_TargetPlayer, m_CurrentSkillList, CardInfo.POSITION.DROP, m_CurrentPlayer.DropCard.Count))
                m_UpdateSkill = true;
            if (this.InterruptSkillExecute(is_recheck, m_CurrentPlayer, m_TargetPlayer, m_CurrentSkillList, CardInfo.POSITION.EXTRA, Field.Instance.m_CardList.Count))
                m_UpdateSkill = true;

			this.PressureReCheck();

            return m_UpdateSkill;
        }

        /// <summary>
        /// Mirror of CurrentInterruptSkillExecute with the players swapped, as in
        /// TargetCheckSkillExecute.
        /// </summary>
        private bool TargetInterruptSkillExecute(bool is_recheck = false)
        {
            bool m_UpdateSkill = false;

            //イーヴィルフォームスキルチェック
            if (m_TargetPlayer.HeroCard.IsEvert())
            {
                CardInfo evert_card = m_TargetPlayer.HeroCard.Card.GetCardInfo(true);

                List<SkillInterrupt> interrupt_list = this.GetInterruptSysId(evert_card.SysID);

                if (interrupt_list.Count > 0)
                {
                    for (int i = 0; i < evert_card.SkillList.Count; i++)
                    {
                        if (is_recheck && evert_card.SkillList[i].GetSkillType() == SKILL_TYPE.ATTACK)
                            continue;

                        if (!this.IsInterrupt(interrupt_list, evert_card.SkillList[i]))
                            continue;

                        bool m_Skill_Exist = this.IsExist(m_TargetSkillList, evert_card.SkillList[i]);
                        if (evert_card.SkillList[i].BaseIsExecute(m_StateInfo, m_TargetPlayer, m_CurrentPlayer))
                        {
                            if (m_Skill_Exist)
                                continue;

                            m_UpdateSkill = true;
                            this.AddSkillList(ref m_TargetSkillList, m_TargetPlayer, m_CurrentPlayer, evert_card.SkillList[i]);
                        }
                        else
                        {
                            if (m_Skill_Exist)
                                this.RemoveSkillList(ref m_TargetSkillList, evert_card.SkillList[i]);
                        }
                    }
                }
            }

            if (!m_TargetPlayer.HeroCard.IsEvert() && m_TargetPlayer.HeroCard.IsCheckEvertCardSkill())
            {
                CardInfo evert_card = m_TargetPlayer.HeroCard.Card.GetEvertCardInfo();

                List<SkillInterrupt> interrupt_list = this.GetInterruptSysId(evert_card.SysID);

                if (interrupt_list.Count > 0)
                {
                    for (int i = 0; i < evert_card.SkillList.Count; i++)
                    {
                        if (is_recheck && evert_card.SkillList[i].GetSkillType() == SKILL_TYPE.ATTACK)
                            continue;

                        if (!this.IsInterrupt(interrupt_list, evert_card.SkillList[i]))
                            continue;

                        bool m_Skill_Exist = this.IsExist(m_TargetSkillList, evert_card.SkillList[i]);
                        if (evert_card.SkillList[i].BaseIsExecute(m_StateInfo, m_TargetPlayer, m_CurrentPlayer))
                        {
                            if (m_Skill_Exist)
                                continue;

                            m_UpdateSkill = true;
                            this.AddSkillList(ref m_TargetSkillList, m_TargetPlayer, m_CurrentPlayer, evert_card.SkillList[i]);
                        }
                        else
                        {
                            if (m_Skill_Exist)
                                this.RemoveSkillList(ref m_TargetSkillList, evert_card.SkillList[i]);
                        }
                    }
                }
            }

            List<SkillInterrupt> target_interrupt_list = this.GetInterruptSysId(m_TargetPlayer.HeroCard.SysID);
            if (target_interrupt_list.Count > 0)
            {
                for (int i = 0; i < m_TargetPlayer.HeroCard.SkillList.Count; i++)
                {
                    if (is_recheck && m_TargetPlayer.HeroCard.SkillList[i].GetSkillType() == SKILL_TYPE.ATTACK)
                        continue;

                    if (!this.IsInterrupt(target_interrupt_list, m_TargetPlayer.HeroCard.SkillList[i]))
                        continue;

                    bool m_Skill_Exist = this.IsExist(m_TargetSkillList, m_TargetPlayer.HeroCard.SkillList[i]);
                    if (m_TargetPlayer.HeroCard.SkillList[i].BaseIsExecute(m_StateInfo, m_TargetPlayer, m_CurrentPlayer))
                    {
                        if (m_Skill_Exist)
                            continue;

                        m_UpdateSkill = true;
                        this.AddSkillList(ref m_TargetSkillList, m_TargetPlayer, m_CurrentPlayer, m_TargetPlayer.HeroCard.SkillList[i]);
                    }
                    else
                    {
                        if (m_Skill_Exist)
                            this.RemoveSkillList(ref m_TargetSkillList, m_TargetPlayer.HeroCard.SkillList[i]);
                    }
                }
            }

            //攻撃ターゲットカードチェック
            if (this.InterruptSkillExecute(is_recheck, m_TargetPlayer, m_CurrentPlayer, m_TargetSkillList, CardInfo.POSITION.CHARACTER, m_TargetPlayer.CharacterCard.Count))
                m_UpdateSkill = true;
            //手札チェック
            if (this.InterruptSkillExecute(is_recheck, m_TargetPlayer, m_CurrentPlayer, m_TargetSkillList, CardInfo.POSITION.HAND, m_TargetPlayer.HandCard.Count))
                m_UpdateSkill = true;
            //バレットチェック
            if (this.InterruptSkillExecute(is_recheck, m_TargetPlayer, m_CurrentPlayer, m_TargetSkillList, CardInfo.POSITION.BULLET, m_TargetPlayer.BulletCard.Count))
                m_UpdateSkill = true;
            //エナジーチェック
            if (this.InterruptSkillExecute(is_recheck, m_TargetPlayer, m_CurrentPlayer, m_TargetSkillList, CardInfo.POSITION.ENERGY, m_TargetPlayer.EnergyCard.Count))
                m_UpdateSkill = true;
            //ドロップチェック
            if (this.InterruptSkillExecute(is_recheck, m_TargetPlayer, m_CurrentPlayer, m_TargetSkillList, CardInfo.POSITION.DROP, m_TargetPlayer.DropCard.Count))
                m_UpdateSkill = true;

            if (this.InterruptSkillExecute(is_recheck, m_TargetPlayer, m_CurrentPlayer, m_TargetSkillList, CardInfo.POSITION.EXTRA, Field.Instance.m_CardList.Count))
                m_UpdateSkill = true;

			this.PressureReCheck();

            return m_UpdateSkill;
        }

        /// <summary>
        /// Interrupt version of CheckSkillExecute with the same ordering by slot. It also skips
        /// cards without a table row and skills that IsInterrupt rejects.
        /// </summary>
        private bool InterruptSkillExecute(bool is_recheck, Player current_player, Player target_player, List<SkillFlowInfo> list, CardInfo.POSITION position, int check_num)
        {
            bool m_UpdateSkill = false;

            List<CardInfo> checkList = new List<CardInfo>();
            for (int i = 0; i <= check_num; i++)
            {
                for (int j = 0; j < Field.Instance.m_CardList.Count; j++)
                {
                    CardInfo card_info = Field.Instance.m_CardList[j].Info;
                    if (card_info.PlayerID != current_player.Info.ID)
                        continue;

                    if (card_info.Position != position)
                        continue;

                    if (card_info.PosIndex != i)
                        continue;

                    checkList.Add(card_info);
                }
            }

            for (int i = 0; i < checkList.Count; i++)
            {
                CardInfo card_info = checkList[i];

                List<SkillInterrupt> interrupt_list = this.GetInterruptSysId(card_info.SysID);

                if (interrupt_list.Count > 0)
                {
                    for (int j = 0; j < card_info.SkillList.Count; j++)
                    {
                        // Unlike CheckSkillExecute, there is no IsRecheckTarget exception: on
                        // recheck every ATTACK skill in CHARACTER or BULLET is skipped.
                        if (is_recheck && card_info.SkillList[j].GetSkillType() == SKILL_TYPE.ATTACK && (card_info.Position == CardInfo.POSITION.CHARACTER || card_info.Position == CardInfo.POSITION.BULLET))
                            continue;

                        if (!this.IsInterrupt(interrupt_list, card_info.SkillList[j]))
                            continue;

                        bool m_Skill_Exist = this.IsExist(list, card_info.SkillList[j]);
                        if (card_info.SkillList[j].BaseIsExecute(m_StateInfo, current_player, target_player))
                        {
                            if (m_Skill_Exist)
                                continue;

                            m_UpdateSkill = true;
                            this.AddSkillList(ref list, current_player, target_player, card_info.SkillList[j]);
                        }
                        else
                        {
                            if (m_Skill_Exist)
                                this.RemoveSkillList(ref list, card_info.SkillList[j]);
                        }
                    }
                }
            }

            return m_UpdateSkill;
        }

        /// <summary>
        /// A skill is identified by the triple of card UID, skill ID and skill Index, not by object
        /// identity. Two skill objects with the same triple count as the same entry.
        /// </summary>
        private bool IsExist(List<SkillFlowInfo> list, SkillBase skill)
        {
            for (int i = 0; i < list.Count; i++)
            {
				if (list[i].skill.Info.UID == skill.Info.UID &&
					list[i].skill.ID == skill.ID &&
                    list[i].skill.Index == skill.Index)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends a new entry with is_update and is_already both false, with the owner as
        /// current_player and the opponent as target_player. It also sets IsUpdateParam on the
        /// skill's card info.
        /// </summary>
        private void AddSkillList(ref List<SkillFlowInfo> list, Player current, Player target, SkillBase skill)
        {
            SkillFlowInfo info = new SkillFlowInfo();
            info.skill = skill;
			info.skill.Info.IsUpdateParam = true;
            info.current_player = current;
            info.target_player = target;
            list.Add(info);
        }

        /// <summary>
        /// Removes the first entry with the same UID, ID and Index. list.Remove finds it again by
        /// reference equality, since SkillFlowInfo defines no equality of its own, so exactly that
        /// entry is removed.
        /// </summary>
        private void RemoveSkillList(ref List<SkillFlowInfo> list, SkillBase skill)
        {
            for (int i = 0; i < list.Count; i++)
            {
				if (list[i].skill.Info.UID == skill.Info.UID &&
					list[i].skill.ID == skill.ID &&
					list[i].skill.Index == skill.Index)
                {
                    list.Remove(list[i]);
                    break;
                }
            }
        }

        /// <summary>
        /// Recomputes the current player's attack total as the attack card's Power plus the
        /// ComboPower of each of their bullet cards, and the strike as the attack card's Strike, or
        /// 0 without an attack card. For example, Power 3000 with bullets of 1000 and 500 gives
        /// 4500. If the stored total was 3000, it is updated and the display tweens from 3000 to
        /// 4500 over 0.4 seconds.
        /// </summary>
        private void UpdateAttackParam()
        {
            int tmp_current_total_power = m_CurrentPlayer.AttackTotalPower;
            int tmp_attack_strike = m_CurrentPlayer.AttackStrike;

            int total_power = 0;
            if (m_CurrentPlayer.AttackCard != null)
            {
                total_power += m_CurrentPlayer.AttackCard.Power;
                m_CurrentPlayer.AttackStrike = m_CurrentPlayer.AttackCard.Strike;
            }
            else
            {
                // With no attack card and no candidate attack card either, the targeting arrow is
                // cancelled.
                m_CurrentPlayer.AttackStrike = 0;
                if (m_CurrentPlayer.CandidateAttackCard == null)
                    Field.Instance.m_TargetArrow.Cancel();
            }

            for(int i=0; i<m_CurrentPlayer.BulletCard.Count; i++)
            {
                total_power += m_CurrentPlayer.BulletCard[i].ComboPower;
            }

            // The stored total and the tween change only when the total differs, so an unchanged
            // total causes no animation.
            if (tmp_current_total_power != total_power)
            {
                m_CurrentPlayer.AttackTotalPower = total_power;
                LeanTween.value(Field.Instance.m_PowerParam[(int)m_CurrentPlayer.IsType()].gameObject, tmp_current_total_power, m_CurrentPlayer.AttackTotalPower, 0.4f).setOnUpdate(Field.Instance.PowerParamUpdate).setOnUpdateParam((int)m_CurrentPlayer.IsType());
            }

            // AttackStrike was already written above; this step only animates the display from the
            // old value.
            if (tmp_attack_strike != m_CurrentPlayer.AttackStrike)
            {
                LeanTween.value(Field.Instance.m_StrikeParam[(int)m_CurrentPlayer.IsType()].gameObject, tmp_attack_strike, m_CurrentPlayer.AttackStrike, 0.4f).setOnUpdate(Field.Instance.StrikeParamUpdate).setOnUpdateParam((int)m_CurrentPlayer.IsType());
            }
        }

        /// <summary>
        /// The defending total is the Power of the current player's TargetCard plus the ComboPower
        /// of the target player's bullets. It is stored on m_CurrentPlayer.TargetTotalPower but
        /// animated in the target player's display slot.
        /// </summary>
        private void UpdateTargetParam()
        {
            int tmp_target_total_power = m_CurrentPlayer.TargetTotalPower;

            int total_power = 0;
            if (m_CurrentPlayer.TargetCard != null)
            {
                total_power += m_CurrentPlayer.TargetCard.Power;
            }

            for (int i = 0; i < m_TargetPlayer.BulletCard.Count; i++)
            {
                total_power += m_TargetPlayer.BulletCard[i].ComboPower;
            }

            if (tmp_target_total_power != total_power)
            {
                m_CurrentPlayer.TargetTotalPower = total_power;

                LeanTween.value(Field.Instance.m_PowerParam[(int)m_TargetPlayer.IsType()].gameObject, tmp_target_total_power, m_CurrentPlayer.TargetTotalPower, 0.4f).setOnUpdate(Field.Instance.PowerParamUpdate).setOnUpdateParam((int)m_TargetPlayer.IsType());
            }
        }

        /// <summary>
        /// At the end of the flow, puts the phase's own telop text back when it differs from what
        /// is shown and phase.IsPlayPlayer is true. Does nothing in interrupt mode.
        /// </summary>
        private void ResetTelop(PhaseBase phase)
        {
            if (m_IsInterrupt)
                return;

            string telop = phase.GetNowTelopText();
            if (telop != null && telop != Field.Instance.m_FieldUI.GetTelopText() && phase.IsPlayPlayer())
            {
                Field.Instance.m_FieldUI.SetTelopText(telop);
            }
        }

        /// <summary>
        /// Calls IsExecute on every PRESSURE skill of each field card owned by either player, with
        /// the card's owner as the acting player. The results are discarded, so the call matters
        /// only for whatever the skills change inside IsExecute. Cards with any other owner are
        /// ignored.
        /// </summary>
        private void PressureReCheck()
        {
            for (int i = 0; i < Field.Instance.m_CardList.Count; i++)
            {
                CardInfo card_info = Field.Instance.m_CardList[i].Info;
                if (card_info.PlayerID == m_CurrentPlayer.Info.ID)
                {
                    foreach (var skill in card_info.SkillList)
                    {
                        if (skill.GetSkillType() == SKILL_TYPE.PRESSURE)
                        {
                            skill.IsExecute(m_StateInfo, m_CurrentPlayer, m_TargetPlayer);
                        }
                    }
                }
                else if (card_info.PlayerID == m_TargetPlayer.Info.ID)
                {
                    foreach (var skill in card_info.SkillList)
                    {
                        if (skill.GetSkillType() == SKILL_TYPE.PRESSURE)
                        {
                            skill.IsExecute(m_StateInfo, m_TargetPlayer, m_CurrentPlayer);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns every table row with this SysID, or an empty list when there is none.
        /// </summary>
        private List<SkillInterrupt> GetInterruptSysId(string sysid)
        {
            return m_SkillInterruptList.FindAll(elem => elem.SYSID == sysid);
        }

        /// <summary>
        /// The result depends only on whether some row of the whole static table has a SKILL_INDEX
        /// equal to the skill's Index. With the table as listed, a skill passes when its Index is
        /// 1.
        /// </summary>
        private bool IsInterrupt(List<SkillInterrupt> targetList, SkillBase skill)
        {
            return m_SkillInterruptList.Exists(elem => elem.SKILL_INDEX == skill.Index);
        }

        /// <summary>
        /// One candidate entry. is_update means Start succeeded, so EXECUTE should tick BaseUpdate,
        /// and is_already means SELECT has used the entry. current_player is the skill's owner and
        /// target_player its opponent, both fixed when the entry is added.
        /// </summary>
        private class SkillFlowInfo
        {
            public bool is_update = false;
            public bool is_already = false;
            public SkillBase skill = null;
            public Player current_player = null;
            public Player target_player = null;
        }

        /// <summary>
        /// One row of the interrupt table: a card SysID paired with a skill Index.
        /// </summary>
        private class SkillInterrupt
        {
            public string SYSID = string.Empty;
            public int SKILL_INDEX = 0;

            public SkillInterrupt(string sysid, int skill_index)
            {
                SYSID = sysid;
                SKILL_INDEX = skill_index;
            }
        }

        /// <summary>
        /// Hands counter resolution of the APPEAR type to m_CounterSkillFlow, passing this flow and
        /// both players.
        /// </summary>
        public void StartAppearCounter(PhaseBase phase, StateInfo stateInfo, Player currentPlayer, Player targetPlayer)
		{
            m_CounterSkillFlow.Start(phase, this, stateInfo, DefaultCounterBase.COUNTER_TYPE.APPEAR, currentPlayer, targetPlayer);
		}

        /// <summary>
        /// Ticks the counter flow with the field's next-click flag and returns true once it reports
        /// any finish state other than NONE.
        /// </summary>
        public bool UpdateCounter()
		{
            var isNext = Field.Instance.m_IsNextClick;
            if (m_CounterSkillFlow.Update(isNext) != PhaseBase.CounterSkillFlow.FINISH_STATE.NONE)
                return true;

            return false;
		}
	}
}
