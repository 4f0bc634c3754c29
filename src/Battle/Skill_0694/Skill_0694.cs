/*
 * Three skills for one card. Eternity adds 5000 field power on its owner's turn and removes it
 * when the turn ends or the skill is no longer enabled. Attack sets up DefaultAttack to draw one
 * card. At its UP stage it sends one of the active player's hand cards and one of the opponent's
 * to the drop through HandToDrop. Each choice is exchanged through PlayLog entries: the side that
 * makes a choice records it, and the other side replays it. Evolution only passes a life border of
 * 2 to DefaultEvolution.
 */
using System;
using UnityEngine;

namespace Battle.Skill_0694
{
    public class Eternity : SkillBase
    {
        const int POWER_UP_PARAM = 5000;
        
        /// <summary>
        /// True from Start until Stop. While it is true, IsExecute never fires again, so the 5000
        /// is applied once per activation.
        /// </summary>
        bool m_IsExecute = false;
        Player m_CurrentPlayer;

        public Eternity()
        {
            
        }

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
            return m_IsExecute;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0.0f, 0.0f, 0.0f));
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // While the boost is live, this call only watches for turn end or the skill being
            // disabled, and then undoes the boost through Stop; it never asks to run again.
            if (m_IsExecute)
            {
                if (IsEndTurn(state_info) || !IsEnableSkill(current_player, target_player))
                {
                    Stop();
                    m_IsExecute = false;
                }
                return false;
            }
            
            if(!IsEnableSkill(current_player, target_player))
            {
                return false;
            }
            if(IsEndTurn(state_info))
            {
                return false;
            }
            // When idle, the skill fires only if it is enabled, the turn is not ending and it is
            // the owner's turn.
            return IsCurrentTurn(state_info, current_player);
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;
            
            if (!m_IsExecute)
            {
                m_IsExecute = true;
                return true;
            }

            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            // The boost is applied and the skill finishes in this same call; there are no further
            // stages.
            bool is_end = true;

            CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM);
            
            return is_end;
        }

        public override void Stop()
        {
            // Removes the same POWER_UP_PARAM that Update added and re-arms the skill for a later
            // turn.
            CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM);
            m_IsExecute = false;
        }
    }
    
    public class Attack : DefaultAttack
    {
        /// <summary>
        /// Extra slots in PlayLogInfo.Param after the base slots. They hold the own discard index,
        /// the opponent's discard index and whether a timeout chose the opponent's card at random.
        /// </summary>
        public enum SKILL_PARAM_0694
        {
            SELECT_OWN_HAND_INDEX = STATE_PARAM.SELECT_END,
            SELECT_ENEMY_HAND_INDEX,
            USED_RANDOM,
        }

        /// <summary>
        /// IN and OWN_HAND_DROP cover the owner's discard. ENEMY_IN, ENEMY_HAND_DROP and
        /// TIME_OUT_AFTER cover the opponent's discard. The two CONNECT states poll for the other
        /// side's log, and EXEC fades out and ends.
        /// </summary>
        enum STATE
        {
            IN,
            CONNECT_WAITING,
            ENEMY_CONNECT_WAITING,
            OWN_HAND_DROP,
            ENEMY_IN,
            ENEMY_HAND_DROP,
            TIME_OUT_AFTER,
            EXEC
        }

        enum USED_RANDOM
        {
            NO,
            YES,
        }

        const int DRAW_PARAM = 1;
        /// <summary>
        /// Number of opponent cards taken by a random pick on timeout; it is passed to
        /// RandomSelectIndex.
        /// </summary>
        const int ENEMY_DROP_NUM = 1;

        STATE m_State;
        /// <summary>
        /// One HandToDrop flow is kept for each hand, so the own choice and the opponent's choice
        /// never share selection state.
        /// </summary>
        HandToDrop m_OwnHandToDrop = new HandToDrop();
        HandToDrop m_EnemyHandToDrop = new HandToDrop();

        public Attack()
        {
            
        }

        public static SkillBase Create()
        {
            Attack kienzan = new Attack();
            // One card is drawn to hand, with no power change and no target.
            kienzan.SetParam(DRAW_PARAM, 0, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
            return kienzan;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Only on a fresh start: the active turn player begins choosing at IN, while the other
            // side waits at CONNECT_WAITING for that player's log and then replays the same steps.
            if (m_DefState == DEF_STATE.NONE)
            {
                m_State = IsActiveTurnPlayer(StateInfo, current_player) ? STATE.IN : STATE.CONNECT_WAITING;
            }

            return base.Start(current_player, target_player, log);
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;
            // The custom discard flow runs only at DEF_STATE.UP; every other stage is handled by
            // DefaultAttack.
            if (m_DefState == DEF_STATE.UP)
            {
                switch (m_State)
                {
                    case STATE.IN:
                        // The active player builds a new SKILL log to record its choices. The
                        // waiting side already holds the received log, which CONNECT_WAITING
                        // assigned.
                        if (IsActiveTurnPlayer(StateInfo, current_player))
                        {
                            PlayLogInfo = new PlayLogInfo(StateInfo);
                            PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                        }
                        int own_hand_num = current_player.HandCard.Count;
                        // With an empty hand, or under IsBroryControll, the own discard is skipped
                        // and play moves straight to the opponent's discard.
                        if (own_hand_num > 0 && !current_player.IsBroryControll)
                        {
                            bool is_log_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                            if(is_log_player)
                            {
                                Field.Instance.m_FieldUI.FadeIn(0.4f);
                            }
                            // A replaying side takes the index recorded by the other side, and
                            // StartFlow(false) repeats that choice instead of asking.
                            if (!is_log_player)
                            {
                                m_OwnHandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0694.SELECT_OWN_HAND_INDEX];
                            }
                            
                            m_OwnHandToDrop.TargetType = HandToDrop.TARGET.NONE;
                            m_OwnHandToDrop.StartFlow(is_log_player);
                            m_State = STATE.OWN_HAND_DROP;
                        }
                        else
                        {
                            m_State = STATE.ENEMY_IN;
                        }
                        break;

                    case STATE.OWN_HAND_DROP:
                        // When the flow completes, the choosing side writes its index into the
                        // log; ENEMY_IN then sends that log.
                        if (m_OwnHandToDrop.UpdateFlow(Card.Info, current_player))
                        {
                            bool is_log_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                            if (is_log_player)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0694.SELECT_OWN_HAND_INDEX] = m_OwnHandToDrop.m_SelectHandIndex;
                            }
                            m_State = STATE.ENEMY_IN;
                        }
                        break;

                    case STATE.ENEMY_IN:
                        // The own-discard log goes out before the opponent starts choosing, so the
                        // other side can replay it first.
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }
                        
                        int target_hand_num = target_player.HandCard.Count;
                        if (target_hand_num > 0)
                        {
                            OpponentSelectIn(current_player, target_player);
                            
                            //ドロップ
                            PlayLogInfo = null;
                            bool is_log_player = IsActiveTurnPlayer(StateInfo, current_player);
                            // Roles swap for the second discard: the non-active side chooses from
                            // its own hand, while the active side fades out and waits for that
                            // choice.
                            if (!is_log_player)
                            {
                                Field.Instance.m_FieldUI.FadeIn(0.4f);
                                PlayLogInfo = new PlayLogInfo(StateInfo);
                                PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                                m_EnemyHandToDrop.TargetType = HandToDrop.TARGET.NONE;
                                m_EnemyHandToDrop.StartFlow(true);
                                m_State = STATE.ENEMY_HAND_DROP;
                            }
                            else
                            {
                                Field.Instance.m_FieldUI.FadeOut(null);
                                m_State = STATE.ENEMY_CONNECT_WAITING;
                            }
                        }
                        else
                        {
                            // The opponent has no hand cards, so nothing is discarded and the
                            // skill goes straight to EXEC.
                            m_State = STATE.EXEC;
                        }
                        break;

                    case STATE.ENEMY_HAND_DROP:
                    case STATE.TIME_OUT_AFTER:
                        // On the choosing side, if the target's clock has run out, one index is
                        // drawn with RandomSelectIndex(hand count, 1) and element 0 becomes the
                        // dropped card, and USED_RANDOM is logged. Moving to TIME_OUT_AFTER stops
                        // this from repeating, while both states keep driving the flow.
                        if(m_State != STATE.TIME_OUT_AFTER && SingletonMonoBehaviour<ChessClock>.Instance.IsTimeOut(target_player.HeroCard.PlayerType) && PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            int[] select_index = RandomSelectIndex(target_player.HandCard.Count, ENEMY_DROP_NUM);
                            m_EnemyHandToDrop.SetRandomCard(target_player.HandCard[select_index[0]].Card);
                            PlayLogInfo.Param[(int)SKILL_PARAM_0694.USED_RANDOM] = (int)USED_RANDOM.YES;
                            m_State = STATE.TIME_OUT_AFTER;
                        }

                        // Once the opponent's flow completes, the choosing side records the index
                        // and sends the log before EXEC.
                        if (m_EnemyHandToDrop.UpdateFlow(Info, target_player))
                        {
                            OpponentSelectEnd(current_player, target_player);
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0694.SELECT_ENEMY_HAND_INDEX] = m_EnemyHandToDrop.m_SelectHandIndex;

                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }
                            m_State = STATE.EXEC;
                        }
                        break;

                    case STATE.CONNECT_WAITING:
                        if (!Setting.Instance.m_IsPvp)
                        {
                            // Outside PvP, a SKILL log naming the current player is added locally
                            // before polling.
                            PlayLogInfo log_info = new PlayLogInfo(m_StateInfo.Clone());
                            log_info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                            log_info.LogType = PlayLogInfo.TYPE.SKILL;
                            PlayLog.Instance.AddLog(log_info);
                        }

                        // The clock runs for this card's player while this side waits.
                        if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                        }
                            
                        PlayLogInfo play_log_info = PlayLog.Instance.GetLog();
                        if (play_log_info != null)
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            // A SKILL log restarts the flow at IN as a replay; any other kind of
                            // log is handed to the phase.
                            if (play_log_info.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = play_log_info;
                                m_State = STATE.IN;
                            }
                            else
                            {
                                phase.CommonPlayLogSetting(play_log_info);
                            }
                        }
                        break;

                    case STATE.ENEMY_CONNECT_WAITING:
                        if (!Setting.Instance.m_IsPvp)
                        {
                            PlayLogInfo log_info = new PlayLogInfo(m_StateInfo.Clone());
                            log_info.LogStateInfo.PlayPlayerID = target_player.Info.ID;
                            log_info.LogType = PlayLogInfo.TYPE.SKILL;
                            PlayLog.Instance.AddLog(log_info);
                        }

                        if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                        {
                            // While waiting here, the clock runs for the opponent, who is the one
                            // choosing.
                            SingletonMonoBehaviour<ChessClock>.Instance.CountStart(target_player.HeroCard.PlayerType);
                        }
                            
                        PlayLogInfo enemy_play_log_info = PlayLog.Instance.GetLog();
                        if (enemy_play_log_info != null)
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            if (enemy_play_log_info.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = enemy_play_log_info;
                                // When the chooser fell back to a random pick, the same
                                // RandomSelectIndex call is repeated here and its result is not
                                // used, matching the call made on timeout.
                                if(PlayLogInfo.Param[(int)SKILL_PARAM_0694.USED_RANDOM] == (int)USED_RANDOM.YES)
                                {
                                    RandomSelectIndex(target_player.HandCard.Count, ENEMY_DROP_NUM);
                                }

                                m_EnemyHandToDrop.TargetType = HandToDrop.TARGET.NONE;
                                // The logged opponent index is replayed through StartFlow(false).
                                m_EnemyHandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0694.SELECT_ENEMY_HAND_INDEX];
                                m_EnemyHandToDrop.StartFlow(false);
                                m_State = STATE.ENEMY_HAND_DROP;
                            }
                            else
                            {
                                phase.CommonPlayLogSetting(enemy_play_log_info);
                            }
                        }
                        break;

                    case STATE.EXEC:
                        // Reached after both discards or after a skipped step; it fades the field
                        // out and ends the UP stage.
                        Field.Instance.m_FieldUI.FadeOut(null);
                        is_end = true;
                        break;
                }
            }
            else
            {
                base.Update(phase, current_player, target_player);
            }
            
            return is_end;
        }

        public override void Stop()
        {
            // Returns the discard flow to its first state before the base class resets its own
            // stage.
            m_State = STATE.IN;
            base.Stop();
        }
    }
    
    public class Evolution : DefaultEvolution
    {
        const int DRAW_PARAM = 0;
        const int LIFE_BORDER = 2;

        public Evolution()
        {
            
        }

        public static SkillBase Create()
        {
            Evolution evolution = new Evolution();
            // Only LIFE_BORDER and the hand type are passed to the base class; the evolution
            // behaviour itself comes from DefaultEvolution.
            evolution.SetParam(LIFE_BORDER, 0, TYPE.HAND);
            return evolution;
        }
    }
}
