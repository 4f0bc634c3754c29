/*
 * Defines two skills for one card. Attack extends DefaultAttack: in its UP state it raises power
 * for aip by 5000 through CommonFieldPowerUp and lowers aip.TargetCard by 5000, recording that
 * card in ExecutedList with state 1. IsExecute restores each recorded card when it leaves its
 * effect position or the turn ends, and Stop removes the raises. Automatic fires after an attack
 * in the result phase. The active player confirms, discards one hand card and runs a
 * BattleToActive flow on this card, while the other side replays the choice from PlayLogInfo.Param
 * slots 3 and 4.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Battle.Skill_0558
{
    /// <summary>
    /// 攻撃スキル
    /// </summary>
    public class Attack : DefaultAttack
    {
        const int POWER_DOWN_PARAM = 5000;
        const int POWER_UP_PARAM = 5000;

        /// <summary>
        /// Count of CommonFieldPowerUp raises not yet undone; Stop removes one 5000 step per count.
        /// </summary>
        int     m_UpCnt;
        Player  m_TargetPlayer;

        public Attack() : base()
        {

        }

        new public static SkillBase Create()
        {
            Attack skill = new Attack();
            skill.SetParam(0, 0, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
            return skill;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Entries with State 1 match EXE_STATE.EXEC. Each is restored once, when its card
            // leaves its effect position or the turn is ending, and is then marked 2
            // (EXE_STATE.END) so it is not restored again.
            if(ExecutedList.Count > 0)
            {
                bool is_end_turn = IsEndTurn(state_info);

                for (int i = 0; i < ExecutedList.Count; i++)
                {
                    if (ExecutedList[i].State == 1)
                    {
                        if (IsEffectExitPos(ExecutedList[i].CardInfo) || is_end_turn)
                        {
                            PowerReset(ExecutedList[i].CardInfo);
                            ExecutedList[i].State = 2;
                        }
                    }
                }

                // At the end of turn the list is emptied only after the restore loop, so every
                // entry still at State 1 has already been restored.
                if (is_end_turn)
                {
                    ExecutedList.Clear();
                }
            }
            

            // If this skill has acted (a recorded card or an outstanding raise) and the turn is
            // ending or this card has left its effect position, Stop undoes the raises and resets
            // the state, and nothing fires in that call.
            if( (ExecutedList.Count > 0 || m_UpCnt > 0) && (IsEndTurn(state_info) || IsEffectExitPos(Info) ))
            {
                Stop();
                return false;
            }

    
            // From NONE the skill fires only for an attack-skill trigger in a battle attack by a
            // player whose hero passes CardTable.IsFeatureJinzouningen. aip and m_TargetPlayer are
            // kept for Update, Stop and PowerReset.
            if (m_DefState == DEF_STATE.NONE)
            {
                if (!IsExecuteAttackSkill(state_info, current_player))
                {
                    return false;
                }

                if (!IsBattleAttack(current_player, target_player))
                {
                    return false;
                }

                if (!CardTable.IsFeatureJinzouningen(current_player.HeroCard.FeatureID))
                {
                    return false;
                }

                aip = current_player;
                m_TargetPlayer = target_player;

                return true;

            }
            else 
            {
                // Any non-NONE state reports false; reaching the current battle phase again resets
                // m_DefState to NONE so a later attack can fire the skill once more.
                if (IsCurrentBattlePhase(state_info, current_player))
                {
                    m_DefState = DEF_STATE.NONE;
                    return false;
                }
                return false;
            }
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_DefState)
            {
                // Each pass through UP adds one raise to m_UpCnt and one ExecutedList entry for
                // aip.TargetCard. That card is lowered by POWER_UP_PARAM (5000, equal to
                // POWER_DOWN_PARAM), and moving to UP_WAITING keeps this case from running twice.
                case DEF_STATE.UP:
                    {
                        m_UpFlag = true;

                        CommonFieldPowerUp(aip, POWER_UP_PARAM);
                        m_UpCnt++;

                        ExecutedInfo info = new ExecutedInfo();
                        info.CardInfo = aip.TargetCard;
                        info.State = 1; 
                        CommonFieldPowerDownTarget(StateInfo, aip, m_TargetPlayer, POWER_UP_PARAM, info.CardInfo.Card, true);
                        ExecutedList.Add(info);

                        ret = true;
                        m_DefState = DEF_STATE.UP_WAITING;
                    }
                    break;

                default:
                    {
                        // Every other state is handled by DefaultAttack.
                        ret = base.Update(phase, current_player, target_player);
                    }
                    break;
            }

            return ret;
        }


        /// <summary>
        /// Undoes raises one call at a time; with m_UpCnt 2 this makes two CommonFieldPowerDown
        /// calls of 5000 for aip.
        /// </summary>
        public override void Stop()
        {
            for (int i = 0; i < m_UpCnt; i++)
            {
                CommonFieldPowerDown(aip, POWER_UP_PARAM, null, false);
            }

            m_UpCnt = 0;
            
            m_DefState = DEF_STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }

        /// <summary>
        /// Cards in ExecutedList whose entry is still EXEC (State 1) count as power-down targets;
        /// restored entries (State 2) do not.
        /// </summary>
        public override bool IsPowerDownTarget(CardInfo info)
        {
            return IsExecutedListTarget(info, (int)EXE_STATE.EXEC);
        }

        private enum EXE_STATE
        {
            NONE,
            EXEC,
            END,
        }

        /// <summary>
        /// Gives POWER_UP_PARAM back to the recorded card through TargetUpAttackParam and
        /// AddUpPower, and sets IsUpdateParam true.
        /// </summary>
        private void PowerReset(CardInfo info)
        {
            TargetUpAttackParam(aip, POWER_UP_PARAM, info);

            info.AddUpPower(POWER_UP_PARAM);
            info.IsUpdateParam = true;
        }
    }


    
    /// <summary>
    /// 自動発動スキル
    /// </summary>
    public class Automatic : SkillBase
    {
        /// <summary>
        /// Param slot 3 holds the answer as SELECT_TYPE (NO 0, YES 1), and slot 4 holds the
        /// discarded hand index.
        /// </summary>
        public enum SKILL_PARAM_0558
        {
            SELECT_CONFIRM = 3,
            SELECT_HAND_INDEX = 4,
        }

        protected enum STATE
        {
            NONE,

            ATTACK_END_WAIT,

            FADE,
            CONFIRM,
            CONFIRM_WAIT,

            HAND_DROP_IN,
            HAND_DROP,

            OWN_ACTIVE,

            CONNECT_WAITING,

            CLOSE,
            END,
        }

        private enum SELECT_TYPE
        {
            NO,
            YES,
        }

        STATE           m_State;
        HandToDrop      m_HandToDrop = new HandToDrop();
        BattleToActive  m_OwnActive = new BattleToActive();

        public Automatic()
        {

        }

        new public static SkillBase Create()
        {
            return new Automatic();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        public override bool IsPlayEffect()
        {
            // True in FADE and CONNECT_WAITING, the first Update state on the active side and the
            // waiting side respectively.
            return m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0, 0, 0));
        }

        /// <summary>
        /// From NONE the card must be in the character area during the result phase of an attack
        /// (IsAttack and IsBattleAttack), with at least one hand card. It then waits in
        /// ATTACK_END_WAIT and reports ready only once IsCurrentBattlePhase holds. Every later
        /// state reports true.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return false;
                }

                if (state_info.Phase != StateInfo.PHASE.RESULT)
                {
                    return false;
                }

                if (!IsAttack(current_player))
                {
                    return false;
                }
                if (!IsBattleAttack(current_player, target_player))
                {
                    return false;
                }

                if (current_player.HandCard.Count < 1)
                {
                    return false;
                }

                m_State = STATE.ATTACK_END_WAIT;
            }

            if (m_State == STATE.ATTACK_END_WAIT)
            {
                if(!IsCurrentBattlePhase(state_info, current_player))
                {
                    return false;
                }

                return true;
            }

            
            return true;
        }

        /// <summary>
        /// The active turn player gets the confirm dialog, and the other side waits for the log.
        /// Starting from any other state stops the skill and fails.
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.ATTACK_END_WAIT)
            {
                m_State = IsActiveTurnPlayer(StateInfo, current_player) ? STATE.FADE : STATE.CONNECT_WAITING;

                return true;
            }

            Stop();
            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                case STATE.FADE:
                    {
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
                        Field.Instance.m_FieldUI.FadeIn();
                        // A fresh SKILL log is created here. The NO answer publishes it at once,
                        // while YES publishes it only after the hand index is added in HAND_DROP.
                        PlayLogInfo = new PlayLogInfo(StateInfo);  
                        PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                        m_State = STATE.CONFIRM;
                    }
                    break;
                
                case STATE.CONFIRM:
                    Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_Confirm"));
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                    Field.Instance.m_FieldUI.SetConfirmButtonActive(true);
                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                    }
                    // Both callbacks stop the clock and set the state from the UI. Until one
                    // fires, CONFIRM_WAIT has no case below, so Update keeps returning false.
                    Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() =>
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                        PlayLogInfo.Param[(int)SKILL_PARAM_0558.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
                        PlayLog.Instance.AddLog(PlayLogInfo);

                        m_State = STATE.CLOSE;
                    });

                    Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() =>
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                        PlayLogInfo.Param[(int)SKILL_PARAM_0558.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;

                        m_State = STATE.HAND_DROP_IN;
                    });

                    m_State = STATE.CONFIRM_WAIT;

                    break;

                case STATE.HAND_DROP_IN:

                    Field.Instance.m_FieldUI.SetConfirmButtonActive(false);

                    m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                    m_HandToDrop.StartFlow(true);
                    
                    m_State = STATE.HAND_DROP;
                    break;

                case STATE.HAND_DROP:

                    if (m_HandToDrop.UpdateFlow(Info, current_player))
                    {
                        Field.Instance.m_FieldUI.FadeOut();

                        // Only the owner of PlayLogInfo adds the hand index and publishes; on the
                        // replaying side the log came from GetLog and is not added again.
                        bool is_play = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                        if (is_play)
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_0558.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        // The BattleToActive flow targets this card by its index in the current
                        // player's character list.
                        m_OwnActive.m_SelectCharaIndex = current_player.CharacterCard.IndexOf(Info);
                        m_OwnActive.StartFlow(false, false);
                        m_State = STATE.OWN_ACTIVE;
                    }
                    break;

                case STATE.OWN_ACTIVE:
                    if (m_OwnActive.UpdateFlow(Info, current_player, target_player))
                    {
                        m_State = STATE.END;
                    }
                    break;
                
                case STATE.CONNECT_WAITING:

                    // Outside PvP a NO answer is queued, so the GetLog below returns it and the
                    // waiting side ends without discarding.
                    if ( !Setting.Instance.m_IsPvp )
                    {
                        var log = new PlayLogInfo(StateInfo.Clone());
                        log.LogStateInfo.PlayPlayerID = current_player.Info.ID;

                        log.LogType = PlayLogInfo.TYPE.SKILL;
                        log.Param[(int)SKILL_PARAM_0558.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
                        PlayLog.Instance.AddLog(log);
                    }

                    if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                    }

                    var get_log = PlayLog.Instance.GetLog();
                    if (get_log != null)
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                        // A YES log replays the discard with the index from Param[4] without input
                        // and rejoins the active side's path at HAND_DROP; a NO log ends.
                        // Non-SKILL logs cause no state change.
                        if (get_log.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            PlayLogInfo = get_log;
                            if(PlayLogInfo.Param[(int)SKILL_PARAM_0558.SELECT_CONFIRM] == (int)SELECT_TYPE.YES)
                            {

                                m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0558.SELECT_HAND_INDEX];
                                m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                                m_HandToDrop.StartFlow(false);

                                m_State = STATE.HAND_DROP;
                            }
                            else
                            {
                                m_State = STATE.END;
                            }
                        }
                    }
                    break;     

                case STATE.CLOSE:

                    // CLOSE is reached only from the NO button; it hides the dialog and fades out
                    // with 0.2f.
                    Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
                    Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                    m_State = STATE.END;
                    break;

                case STATE.END:

                    ret = true;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Returning to NONE lets IsExecute check the trigger conditions again.
        /// </summary>
        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }
    }
}
