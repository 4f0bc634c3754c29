/*
 * Arms opponent character cards and hands them to a TargetCharaToDrop flow; it acts during the
 * owner's turn, outside the end phase. A card is armed when its power is at or below POWER_BORDER
 * and at least one skill of the owner's hero or characters reports it as a power-down target.
 * IsExecute first prunes finished entries whose card has left the character position, then arms
 * qualifying cards in the shared ExecutedList. Start passes every armed card's position index to
 * the flow and marks it END, and Update drives the flow until it reports completion. m_PowerLog
 * keeps the skills that targeted each armed card, so a handled card re-arms only when a new skill
 * starts targeting it.
 */
namespace Battle.Skill_0420
{
    public class Automatic : SkillBase
    {
        // Param
        private const int POWER_BORDER = 0;

        /// <summary>
        /// NONE is idle, DROP runs the drop flow, and END is held for one Update before returning
        /// to NONE.
        /// </summary>
        public enum STATE {
            NONE,
            DROP,
            END
        }

        /// <summary>
        /// These are per-card states stored as ints in ExecutedList: EXEC marks a card waiting to
        /// be dropped, and END marks one already handed to a drop flow.
        /// </summary>
        private enum EXE_STATE {
            NONE,
            EXEC,
            END
        }

        // 機能変数
        private STATE m_State = STATE.NONE;

        /// <summary>
        /// Holds the skills that were targeting one opponent card UID when that card was last
        /// armed.
        /// </summary>
        class TargetSkillLog
        {
            public int uid;
            public System.Collections.Generic.List<SkillBase> target_skill_list;
        }

        /// <summary>
        /// An entry is removed, together with its END ExecutedList entry, when its card leaves the
        /// character position.
        /// </summary>
        System.Collections.Generic.List<TargetSkillLog> m_PowerLog = new System.Collections.Generic.List<TargetSkillLog>();

        //効果の対象にしているTargetCharaToDrop
        private TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();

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

        public override bool IsPlayEffect()
        {
            return m_State == STATE.DROP;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), 0.0f);
        }

        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE)
            {
                return true;
            }

            return false;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // This runs before the state checks, so END entries for cards that left the field are
            // gone before CheckInExecuteList matches UIDs. Without it, a returning card would
            // still match its old entry and would not be armed as new.
            UpdateExecutedList(current_player, target_player);

            if (m_State == STATE.NONE)
            {
                if (!IsEnableSkill(current_player, target_player))
                {
                    return false;
                }

                // 現在のターンではない場合は終了
                if (!IsCurrentTurn(state_info, current_player))
                {
                    return false;
                }

                // ターン終了時は発動不可
                if (state_info.Phase == StateInfo.PHASE.END)
                {
                    return false;
                }

                // Arming happens inside this call, so cards are only armed once the earlier checks
                // have passed.
                if (!CheckInExecuteList(current_player, target_player))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                int endCount = 0;

                // Armed cards are packed from slot 0 upward. For example, EXEC entries at list
                // positions 1 and 3 fill slots 0 and 1 and give endCount 2.
                for (int i = 0; i < ExecutedList.Count; ++i)
                {
                    if (ExecutedList[i].State == (int)EXE_STATE.EXEC)
                    {
                        m_TargetCharaToDrop.m_SelectCharaIndex[endCount] = ExecutedList[i].CardInfo.PosIndex;
                        // Marking the entry END keeps the card from being handed over again on the
                        // next Start. It can only be re-armed through CheckInExecuteList.
                        ExecutedList[i].State = (int)EXE_STATE.END;
                        endCount++;
                    }
                }

                m_TargetCharaToDrop.StartFlow(false, endCount,
                    false, StateInfo.IsBattleChange, false);
                m_State = STATE.DROP;

                return true;
            }

            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool isEnd = false;

            switch (m_State)
            {
                case STATE.DROP:
                    // The state stays DROP until UpdateFlow reports completion.
                    if (m_TargetCharaToDrop.UpdateFlow(Info, current_player, target_player))
                    {
                        m_State = STATE.END;
                    }
                    break;
                // END lasts for one Update, so the caller sees true exactly once and the skill is
                // idle again afterwards.
                case STATE.END:
                    m_State = STATE.NONE;
                    isEnd = true;
                    break;
            }

            return isEnd;
        }

        public override void Stop()
        {
            // Forgets every armed and handed-over card; m_PowerLog is not cleared here.
            ExecutedList.Clear();

            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }

        /// <summary>
        /// Returns true when any ExecutedList entry is EXEC after the scan. This includes entries
        /// armed on an earlier call that Start has not yet taken.
        /// </summary>
        private bool CheckInExecuteList(Player current_player, Player target_player)
        {
            int execCount = 0;

            for (int i = 0; i < target_player.CharacterCard.Count; i++)
            {
                // This is null when the card has never been armed or its log was pruned.
                TargetSkillLog powerLog = m_PowerLog.Find(power_log => power_log.uid == target_player.CharacterCard[i].UID);

                bool isMatch = false;
                System.Collections.Generic.List<SkillBase> targetSkillList = new System.Collections.Generic.List<SkillBase>();

                // Collects every skill of the owner's hero and characters that currently reports
                // this card as a power-down target. A skill that no longer does so, but matches a
                // logged skill, is passed to Remove on the logged list.
                foreach (var skill in current_player.HeroCard.SkillList)
                {
                    if (skill.IsPowerDownTarget(target_player.CharacterCard[i]))
                    {
                        targetSkillList.Add(skill);
                        isMatch = true;
                    }
                    else
                    {
                        if (powerLog != null && powerLog.target_skill_list.Exists(list_skill => IsSameSkill(list_skill, skill)))
                        {
                            powerLog.target_skill_list.Remove(skill);
                        }
                    }
                }

                for (int j = 0; j < current_player.CharacterCard.Count; j++)
                {
                    foreach (var skill in current_player.CharacterCard[j].SkillList)
                    {
                        if (skill.IsPowerDownTarget(target_player.CharacterCard[i]))
                        {
                            targetSkillList.Add(skill);
                            isMatch = true;
                        }
                        else
                        {
                            if (powerLog != null && powerLog.target_skill_list.Exists(list_skill => IsSameSkill(list_skill, skill)))
                            {
                                powerLog.target_skill_list.Remove(skill);
                            }
                        }
                    }
                }

                // Example: a card at power 0, targeted by skill A and not yet listed, gets an EXEC
                // entry and a log of [A]. At power 1000 nothing happens, whatever skills target
                // it.
                if (isMatch && target_player.CharacterCard[i].Power <= POWER_BORDER)
                {
                    bool isHit = false;
                    int index = -1;

                    for (int j = 0; j < ExecutedList.Count; j++)
                    {
                        if (target_player.CharacterCard[i].UID == ExecutedList[j].CardInfo.UID)
                        {
                            index = j;
                            isHit = true;
                            break;
                        }
                    }

                    if (!isHit)
                    {
                        SkillBase.ExecutedInfo setInfo = new SkillBase.ExecutedInfo();
                        setInfo.State = (int)EXE_STATE.EXEC;
                        setInfo.CardInfo = target_player.CharacterCard[i];

                        ExecutedList.Add(setInfo);

                        TargetSkillLog addLog = new TargetSkillLog();
                        addLog.uid = target_player.CharacterCard[i].UID;
                        addLog.target_skill_list = targetSkillList;
                        m_PowerLog.Add(addLog);
                    }
                    else
                    {
                        // An already handled card re-arms only when some targeting skill is
                        // missing from its log. With log [A], a current list of [A] stays END,
                        // while [A, B] turns EXEC and replaces the log.
                        if (powerLog != null && CheckTargetSkillInc(targetSkillList, powerLog.target_skill_list))
                        {
                            ExecutedList[index].State = (int)EXE_STATE.EXEC;
                            powerLog.target_skill_list = targetSkillList;
                        }
                    }
                }
            }

            for (int i = 0; i < ExecutedList.Count; ++i)
            {
                if (ExecutedList[i].State == (int)EXE_STATE.EXEC)
                {
                    execCount++;
                }
            }

            return (execCount > 0);
        }

        private void UpdateExecutedList(Player current_player, Player target_player)
        {
            // The loop walks backwards so that RemoveAt does not shift entries still to be
            // visited.
            for (int i = ExecutedList.Count - 1; i >= 0; i--)
            {
                if (ExecutedList[i].State == (int)EXE_STATE.END)
                {
                    CardInfo info = ExecutedList[i].CardInfo;
                    bool isDelete = false;

                    // Only finished entries whose card has left the character position are
                    // dropped, along with their log. The card then gets a fresh entry if it
                    // qualifies again.
                    if (info.Position != CardInfo.POSITION.CHARACTER)
                    {
                        isDelete = true;
                    }

                    if (isDelete)
                    {
                        ExecutedList.RemoveAt(i);

                        int powerLogIndex = m_PowerLog.FindIndex(power_log => power_log.uid == info.UID);
                        if (powerLogIndex != -1)
                        {
                            m_PowerLog.RemoveAt(powerLogIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when at least one skill in current_skill has no match in log_skill; an empty
        /// current list gives false.
        /// </summary>
        private bool CheckTargetSkillInc(System.Collections.Generic.List<SkillBase> current_skill, System.Collections.Generic.List<SkillBase> log_skill)
        {
            for (int i = 0; i < current_skill.Count; i++)
            {
                if (!log_skill.Exists(skill => (IsSameSkill(current_skill[i], skill))))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Skills match by owning card UID and skill Index, not by object reference.
        /// </summary>
        private bool IsSameSkill(SkillBase skill1, SkillBase skill2)
        {
            return (skill1.Info.UID == skill2.Info.UID) && (skill1.Index == skill2.Index);
        }
    }
}
