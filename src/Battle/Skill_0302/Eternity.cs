/*
 * Gives every other matching character on the owner's field UP_PARAM extra power, and takes it
 * back when that card leaves or the skill stops applying. Each target is an ExecutedList entry
 * that moves through EXE_STATE. IsExecute adds newly found targets and reports whether work is
 * pending. Start removes boosts that must go and queues new targets. Update then boosts the queued
 * targets one at a time and returns true once it reaches NONE. IsExecute stores m_StateInfo and
 * m_IsClear, which Start and Update use later, so IsExecute must run first.
 */
using UnityEngine;
using Battle;

namespace Battle
{
    namespace Skill_0302
    {
        /// <summary>
        /// Continuous skill: while this card is on the character field, each other matching
        /// character gets UP_PARAM power, which is removed when it leaves or the skill stops
        /// applying.
        /// </summary>
        public class Eternity : SkillBase
        {
            /// <summary>
            /// Per-target lifecycle kept in ExecutedList: UP_PARAM (found) → EXEC (queued) → RUN
            /// (boosted) → END or DELETE once the boost is removed.
            /// </summary>
            private enum EXE_STATE
            {
                NONE = 0,
                UP_PARAM,
                EXEC,
                RUN,
                END,
                DELETE,
            }

            /// <summary>
            /// The same amount is given to BattleFieldPowerUp and BattleFieldPowerDown, so each
            /// removal takes back exactly what the boost added.
            /// </summary>
            private const int UP_PARAM = 5000;

            private enum STATE
            {
                NONE = 0,
                CHECK,
                UP_PARAM,
            }
            /// <summary>
            /// Drives Update: CHECK picks the next EXEC target, UP_PARAM boosts it, and NONE
            /// reports completion; Start sets CHECK only when it has queued something.
            /// </summary>
            STATE m_State;

            private Player m_CurrentPlayer;
            /// <summary>
            /// Set in CHECK and read in the UP_PARAM pass that follows it.
            /// </summary>
            private CardInfo m_TargetCard;
            /// <summary>
            /// Set by IsExecute when the skill no longer applies; Start then removes every boost
            /// and empties ExecutedList.
            /// </summary>
            private bool m_IsClear;
            /// <summary>
            /// Saved by IsExecute because Start and Update make the power calls later and need it.
            /// </summary>
            private StateInfo m_StateInfo;
            /// <summary>
            /// Cleared on every IsExecute and set by Start only when new targets were queued, so
            /// the effect plays only for new boosts.
            /// </summary>
            private bool m_IsPlayEffect;

            public static SkillBase Create()
            {
                return new Eternity();
            }

            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.ETERNITY;
            }

            public override bool IsPlayEffect()
            {
                return m_IsPlayEffect;
            }

            public override void PlaySkillEffect()
            {
                {
                    var pos = new Vector3(0,0,0);
                    EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, pos);
                }
            }

            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // Reset on every evaluation so values from an earlier call do not carry into
                // Start.
                m_StateInfo = state_info;
                m_IsPlayEffect = false;
                m_IsClear = false;

                // Applies only when the player's leader has the matching feature.
                if (!CardTable.IsFeatureFuriza(current_player.HeroCard.FeatureID))
                {
                    return false;
                }

                // Covers both a disabled skill and this card having left the character zone; in
                // either case no new targets are added.
                if (!IsEnableSkill(current_player, target_player) || Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    // When the skill cannot apply, Start is still needed if any target exists, so
                    // their boosts are removed.
                    m_IsClear = ExecutedList.Count > 0;
                    return(m_IsClear);
                }

                // The loop does not stop at the first match, so two newly arrived matching
                // characters are both listed in the same call.
                bool exec = false;
                for (int i = 0; i < current_player.CharacterCard.Count; ++i)
                {
                    // Each new matching character is added once, so a call counts only newly found
                    // cards.
                    if (CheckExecutedList(current_player.CharacterCard[i], (int)EXE_STATE.UP_PARAM))
                    {
                        exec = true;
                    }
                }
                if (exec)
                {
                    return true;
                }

                // With nothing new found, work is still pending if an entry is still in UP_PARAM
                // or EXEC, for example one left queued by an earlier call.
                for (int i = 0; i < ExecutedList.Count; ++i)
                {
                    switch (ExecutedList[i].State)
                    {
                        case (int)EXE_STATE.UP_PARAM:
                        case (int)EXE_STATE.EXEC:
                        {
                            return true;
                        }
                        case (int)EXE_STATE.RUN:
                        {
                            // A boosted card that has left the field needs Start to take its power
                            // back.
                            if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER)
                            {
                                return true;
                            }
                        }
                        break;
                    }
                }

                // END and DELETE entries never trigger the skill.
                return false;
            }

            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                m_CurrentPlayer = current_player;

                // Only RUN entries hold a boost, so only they can need a power-down.
                for (int i = 0; i < ExecutedList.Count; ++i)
                {
                    if (ExecutedList[i].State == (int)EXE_STATE.RUN)
                    {
                        bool end = false;
                        if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER)
                        {
                            end = true;
                        }
                        // The boost is removed when the target leaves (entry deleted) or the whole
                        // skill clears (entry kept as END until the list is cleared).
                        if (end || m_IsClear)
                        {
                            // Removes UP_PARAM from the card recorded in the entry, matching the
                            // amount added in Update.
                            BattleFieldPowerDown(m_StateInfo, current_player, target_player, UP_PARAM, ExecutedList[i].CardInfo.Card);
                            ExecutedList[i].State = end ? (int)EXE_STATE.DELETE : (int)EXE_STATE.END;
                        }
                    }
                }

                // END entries are dropped along with the rest, so a later IsExecute starts with an
                // empty list and can boost the same cards again.
                if (m_IsClear)
                {
                    ExecutedList.Clear();
                    return false;
                }

                bool exec = false;
                // Every found target is promoted here at once, and Update then boosts them one by
                // one.
                for (int i = 0; i < ExecutedList.Count; ++i)
                {
                    if (ExecutedList[i].State == (int)EXE_STATE.UP_PARAM)
                    {
                        ExecutedList[i].State = (int)EXE_STATE.EXEC;
                        exec = true;
                    }
                }
                if (exec)
                {
                    m_IsPlayEffect = true;
                    m_State = STATE.CHECK;
                }

                // Removed backwards so removal does not skip entries.
                for (int i = ExecutedList.Count - 1; i >= 0; --i)
                {
                    if (ExecutedList[i].State == (int)EXE_STATE.DELETE)
                    {
                        ExecutedList.Remove(ExecutedList[i]);
                    }
                }

                // When nothing was promoted, m_State keeps whatever value it had, so the result
                // depends on where an earlier Update stopped.
                return (m_State == STATE.CHECK);
            }

            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool ret = false;
                switch (m_State)
                {
                    case STATE.CHECK:
                        {
                            m_TargetCard = null;
                            // Moves one EXEC target to RUN per pass; UP_PARAM then boosts it and
                            // CHECK runs again until none are left.
                            for (int i = 0; i < ExecutedList.Count; ++i)
                            {
                                if (ExecutedList[i].State == (int)EXE_STATE.EXEC)
                                {
                                    ExecutedList[i].State = (int)EXE_STATE.RUN;
                                    m_TargetCard = ExecutedList[i].CardInfo;
                                    break;
                                }
                            }
                            // Example with two EXEC entries: CHECK, UP_PARAM, CHECK, UP_PARAM,
                            // CHECK finding none, which sets NONE; the next call returns true.
                            m_State = (m_TargetCard != null) ? STATE.UP_PARAM : STATE.NONE;
                        }
                        break;
                    case STATE.UP_PARAM:
                        // m_TargetCard is non-null here, because CHECK switches to UP_PARAM only
                        // after assigning it.
                        BattleFieldPowerUp( m_StateInfo, current_player, target_player, UP_PARAM, m_TargetCard.Card );
                        m_State = STATE.CHECK;
                        break;
                    case STATE.NONE:
                        // This is the only case that returns true, so the caller sees completion
                        // one call after the last boost.
                        ret = true;
                        break;
                }
                return ret;
            }

            /// <summary>
            /// Adds info with state exe_state and returns true only for another card that has the
            /// matching feature, is in the character zone and is not yet listed by UID. An existing
            /// entry blocks re-adding whatever its state, so a card marked END stays excluded until
            /// the list is cleared.
            /// </summary>
            private bool CheckExecutedList(CardInfo info, int exe_state)
            {
                // Never boosts itself.
                if (info.UID != Info.UID)
                {
                    if ((CardTable.IsFeatureFuriza(info.FeatureID)))
                    {
                        if (info.Position == CardInfo.POSITION.CHARACTER)
                        {
                            bool exec = false;
                            for (int i = 0; i < ExecutedList.Count; ++i)
                            {
                                if (info.UID == ExecutedList[i].CardInfo.UID)
                                {
                                    exec = true;
                                    break;
                                }
                            }

                            if (exec == false)
                            {
                                SkillBase.ExecutedInfo exe_info = new ExecutedInfo();
                                exe_info.State = exe_state;
                                exe_info.CardInfo = info;
                                ExecutedList.Add(exe_info);

                                return true;
                            }
                        }
                    }
                }
                return false;
            }

            public override bool IsPowerUpTarget(CardInfo info)
            {
                // Checks against RUN, the state an entry reaches only once Update has applied its
                // boost.
                return IsExecutedListTarget(info, (int)EXE_STATE.RUN);
            }
        }
    }
}
