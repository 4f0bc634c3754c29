/*
 * Runs an activated main-phase skill in which the player discards one hand card and then picks one
 * of their own characters or their hero that does not yet carry AddedDoubleStrike, which is then
 * attached to it. The base class drives the flow: IsExecute decides readiness, Start chooses the
 * first state, and Update is called repeatedly until it returns true. The operating player chooses
 * cards on screen, and their choices are written into PlayLogInfo.Param. The other side waits in
 * CONNECT_WAITING for a SKILL log and replays the same slots, so both sides apply the same grant.
 * Each grant is tracked in ExecutedList and revoked at turn end or when IsEffectExitPos reports
 * the card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle.Skill_NA_0002
{
public class Activated : Battle.SkillBase
    {
        /// <summary>
        /// Minimum hand size that IsExecute requires, and the number of hand picks AIPlayLog makes.
        /// </summary>
        const int HAND_SELECT_NUM = 1;
        /// <summary>
        /// Number of targets handed to the selection flow and the cap on targets AIPlayLog records.
        /// </summary>
        const int TARGET_SELECT_NUM= 1;
        
        /// <summary>
        /// Update moves through these states in order: CONNECT_WAITING (non-operating side only),
        /// HAND_TO_DROP_IN, HAND_TO_DROP, TARGET_SELECT_IN, TARGET_SELECT, END. END resets to NONE.
        /// </summary>
        enum STATE
        {
            NONE = 0,
            
            CONNECT_WAITING,
            
            HAND_TO_DROP_IN,
            HAND_TO_DROP,
            
            TARGET_SELECT_IN,
            TARGET_SELECT,
            TARGET_ADD_EFFECT,
            
            END,
            
        }
        
        /// <summary>
        /// NONE means idle. IsRunning reports any other value as running.
        /// </summary>
        STATE m_State;
        
        StateInfo m_StateInfo;
        Player m_CurrentPlayer;
        Player m_TargetPlayer;
        
        /// <summary>
        /// Slot indices into PlayLogInfo.Param. Targets are stored as (position, index) pairs at
        /// 5+2c and 6+2c, so target c=0 uses slots 5 and 6. With TARGET_SELECT_NUM at 1, only that
        /// first pair is written.
        /// </summary>
        public enum SKILL_PARAM_SUB
        {
            SELECT_HAND_INDEX = 3,
            SELECT_TARGET_NUM = 4,
            SELECT_TARGET_POSITION_1 = 5,
            SELECT_TARGET_INDEX_1 = 6,
        }
        
        /// <summary>
        /// Reused across runs. HAND_TO_DROP_IN resets its TargetType and, on the replay side, its
        /// selected index before each start.
        /// </summary>
        HandToDrop  m_HandToDrop = new HandToDrop();
        /// <summary>
        /// Reused across runs. TARGET_SELECT_IN clears it before filling or replaying a selection.
        /// </summary>
        BattleHeroToCallback m_BattleHeroToCallback = new BattleHeroToCallback();
        
        //----------------------------------------------------------------------------
        public static SkillBase Create()
        {
            return new Activated();
        }
        //--ID--------------------------------------------------------------------------
        //   スキルタイプ.
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }
        //------------------------------------------------------------------
        //   効果音再生するか？
        public override bool IsPlayEffect()
        {
            return true;
        }
        //------------------------------------------------------------------
        //   スキル効果再生
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play (
                EffectManager.EFFECT.SKILL_EXEC ,
                Card.gameObject ,
                Card.GetCardEffectRot() ,
                0.0f
                );
        }
        
        //---------------------------------------------------------------------------
        
        //------------------------------------------------------------------
        //   実行中？
        public override bool IsRunning(Player current_player ,Player target_player)
        {
            // Depends only on m_State; the player arguments are ignored.
            return m_State != STATE.NONE; 
        }
        //------------------------------------------------------------------
        //   実行可能？
        public override bool IsExecute( StateInfo state_info , Player current_player ,Player target_player )
        {
            // The grant cleanup runs on every readiness check, whatever m_State is. It walks
            // backwards because RemoveExecutedList deletes entries. The effect is removed before
            // the entry because RemoveExecutedSkillEffect looks the card up in ExecutedList.
            if( ExecutedList.Count > 0 )
            {
                for(int i = ExecutedList.Count-1 ; i >= 0 ; --i )
                {
                    CardInfo info = ExecutedList[i].CardInfo;
                    if( IsEffectExitPos(info) == true )
                    {
                        RemoveExecutedSkillEffect(info);
                        RemoveExecutedList(info);
                    }
                }
                
                // At turn end every remaining grant is revoked and its entry dropped, so
                // AddedDoubleStrike lasts until the turn ends at most.
                if( IsEndTurn(state_info) == true )
                {
                    for( int i = ExecutedList.Count-1 ; i >= 0 ; --i )
                    {
                        RemoveExecutedSkillEffect(ExecutedList[i].CardInfo);
                        RemoveExecutedList(ExecutedList[i].CardInfo);
                    }
                }
            }
            
            if( m_State == STATE.NONE )
            {
                //能動スキル実行可能？
                if( IsEnableSkill( current_player ,target_player ) == false )
                {
                    return SetReady(false);
                }
                //メインフェイズ？
                if( state_info.Phase != Battle.StateInfo.PHASE.MAIN )
                {
                    return SetReady(false);
                }
                //自分のターン？
                if( IsCurrentTurn( state_info , current_player) == false )
                {
                    return SetReady(false);
                }
                //手札枚数OK？
                if( current_player.HandCard.Count < HAND_SELECT_NUM )
                {
                    return SetReady(false);
                }
                // Mirrors IsSelectableCard over the characters and the hero. The skill is offered
                // only if at least one card does not already carry AddedDoubleStrike.
                bool select_flag = false;
                foreach( CardInfo info in current_player.CharacterCard )
                {
                    //リストに追加可能？
                    if( IsSelectableCard(info) )
                    {
                        select_flag = true;
                        break;
                    }
                }

                {
                    //リストに追加可能？
                    if( IsSelectableCard(current_player.HeroCard) )
                    {
                        select_flag = true;
                    }
                }
                if ( !select_flag )
                {
                    return SetReady(false);
                }

                return SetReady(true);
            }
            
            // A run already in progress is reset to NONE here, and the method returns true without
            // calling SetReady.
            Reset();
            return true;
        }
        //------------------------------------------------------------------
        //   実行開始
        public override bool Start( Player current_player ,Player target_player , PlayLogInfo log )
        {
            // Starts only from idle; a second Start during a run returns false and changes
            // nothing.
            if( m_State == STATE.NONE )
            {
                this.PlayLogInfo = log;
                
                m_CurrentPlayer = current_player;
                m_TargetPlayer = target_player;
                
                SetReady(false);
                
                // The operating player goes straight to the discard step. The other side first
                // waits for the matching SKILL log.
                if( IsOperationPlayer(StateInfo,current_player) == true )
                {
                    m_State = STATE.HAND_TO_DROP_IN;
                }
                else
                {
                    m_State = STATE.CONNECT_WAITING;
                }
                
                return true;
            }
            
            return false;
        }
        //------------------------------------------------------------------
        //   実行
        public override bool Update( PhaseBase phase , Player current_player ,Player target_player )
        {
            bool end_flag = false;
            switch( m_State )
            {
                case STATE.CONNECT_WAITING:
                    // Offline, the thinking routine makes the opponent's log locally and queues
                    // it, so the next GetLog can return it.
                    if( Setting.Instance.m_IsPvp == false )
                    {
                        //考える.
                        PlayLogInfo sub_info = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player,this);
                        if( sub_info != null )
                        {
                            PlayLog.Instance.AddLog(sub_info);
                        }
                    }
                    // The chess clock runs for the waiting side while no log has arrived, and it
                    // stops as soon as one is read.
                    if( ChessClock.Instance.IsStop() )
                    {
                        ChessClock.Instance.CountStart(current_player.HeroCard.PlayerType);
                    }
                    
                    PlayLogInfo log = PlayLog.Instance.GetLog();
                    if( log != null )
                    {
                        ChessClock.Instance.StopTime();
                        // Only a SKILL log continues this skill, and the state stays
                        // CONNECT_WAITING until one arrives. Logs of any other type are handed to
                        // the phase.
                        if( log.LogType == PlayLogInfo.TYPE.SKILL )
                        {
                            PlayLogInfo = log;
                            m_State = STATE.HAND_TO_DROP_IN;
                        }
                        else
                        {
                            phase.CommonPlayLogSetting(log);
                        }
                    }
                    break;
                //-------------------------------------------------------------
                //HandToDrop.
                case STATE.HAND_TO_DROP_IN:
                {
                    // The operating player gets a fresh SKILL log and a faded-in UI. The replay
                    // side takes the discard index from slot 3 of the received log.
                    bool operation_player = IsOperationPlayer(StateInfo,current_player) ;
                    m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                    if( operation_player == true )
                    {
                        PlayLogInfo = new PlayLogInfo(StateInfo);
                        PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                        
                        Field.Instance.m_FieldUI.FadeIn(0.4f);
                    }
                    else
                    {
                        int log_select_hand_index = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX];
                        m_HandToDrop.m_SelectHandIndex = log_select_hand_index;
                    }
                    
                    m_HandToDrop.StartFlow(operation_player);
                    m_State = STATE.HAND_TO_DROP;
                    break;
                }
                case STATE.HAND_TO_DROP:
                    // UpdateFlow returns true when the discard has finished. IsPlayPlayerLog gates
                    // the write, so only a log that counts as the player's own records the chosen
                    // index in slot 3.
                    if( m_HandToDrop.UpdateFlow(Info , current_player) )
                    {
                        //プレイログに結果登録.
                        bool return_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                        if( return_log == true )
                        {
                            int select_hand_index = m_HandToDrop.m_SelectHandIndex;
                            PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX] = select_hand_index;
                            
                            Field.Instance.m_FieldUI.FadeOut(null,0.0f);
                        }
                        
                        m_State = STATE.TARGET_SELECT_IN;
                    }
                    break;
                //-------------------------------------------------------------
                //ターゲット選択.
                case STATE.TARGET_SELECT_IN:
                {
                    bool operation_player = IsOperationPlayer(StateInfo,current_player) ;
                    m_BattleHeroToCallback.Clear();
                    if( operation_player == true )
                    {
                        // A fresh log is made for target selection; it carries over the discarded
                        // hand index.
                        PlayLogInfo = new PlayLogInfo(StateInfo);
                        PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                        PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                    }
                    else
                    {
                        // Replays the stored target pairs. A pair whose FindCard lookup returns
                        // null is skipped, so fewer cards than the recorded count can be selected.
                        int select_card_num = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_NUM];
                        for( int c = 0 ; c < select_card_num ; c++ )
                        {
                            CardInfo.POSITION pos = (CardInfo.POSITION)PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_POSITION_1+c*2];
                            int posindex = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1+c*2];
                            CardInfo info = current_player.FindCard(pos,posindex);
                            if( info != null )
                            {
                                m_BattleHeroToCallback.m_SelectCard.Add(info);
                            }
                        }
                    }
                    // Counts candidates by the same rule IsExecute uses. The cards may have
                    // changed since readiness was checked.
                    int selectable_num = 0;
                    foreach( CardInfo info in current_player.CharacterCard )
                    {
                        //リストに追加可能？
                        if( IsSelectableCard(info) )
                        {
                            selectable_num ++;
                        }
                    }
                    
                    {
                        //リストに追加可能？
                        if( IsSelectableCard(current_player.HeroCard) )
                        {
                            selectable_num ++;
                        }
                    }
                     
                    //選択可能なカードがある場合は選択する
                    //なければ選択処理終了する
                    if(selectable_num > 0)
                    {
                        // IsSelectableCard filters what can be picked. TargetCardSelectEndProc
                        // plays the effects once the pick ends.
                        m_BattleHeroToCallback.SetIsSelectableProc(IsSelectableCard);
                        m_BattleHeroToCallback.SetSelectEndProc(TargetCardSelectEndProc);
                        m_BattleHeroToCallback.StartFlow(
                            operation_player,
                            current_player , 
                            true ,
                            TARGET_SELECT_NUM
                            );
                        
                        m_State = STATE.TARGET_SELECT;
                    }
                    else
                    {
                        // With no candidate, the operating log records zero targets and -1 for the
                        // first pair, and the skill ends without a grant.
                        if( operation_player == true )
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_NUM] = 0;
                            PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_POSITION_1] = -1;
                            PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1+0] = -1; 
                        }
                        //選択終了.
                        m_State = STATE.END;   
                    }
                    
                    break;
                }       
                case STATE.TARGET_SELECT:
                    // UpdateFlow returns true once selection ends. The chosen count and (position,
                    // index) pairs are then written to the log, for example a character at
                    // PosIndex 2 gives slot 4 = 1, slot 5 = (int)CHARACTER, slot 6 = 2.
                    if( m_BattleHeroToCallback.UpdateFlow(Info , current_player,target_player ) )
                    {
                        //プレイログに結果登録.
                        bool return_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                        if( return_log == true )
                        {
                            int select_card_num = m_BattleHeroToCallback.m_SelectCard.Count;
                            PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_NUM] = select_card_num;
                            for( int c = 0 ; c < select_card_num ; c++ )
                            {
                                CardInfo select_card = m_BattleHeroToCallback.m_SelectCard[c];
                                PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_POSITION_1+c*2] = (int)select_card.Position;
                                PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1+c*2] = select_card.PosIndex; 
                            }
                        }

                        // Both sides reach this point. Each chosen card gets a NONE entry, which
                        // AppendExecutedSkillEffect then turns into an EXEC grant of
                        // AddedDoubleStrike.
                        foreach( CardInfo info in m_BattleHeroToCallback.m_SelectCard )
                        {
                            AppendExecutedList(info);
                            AppendExecutedSkillEffect(info);
                        }
                        
                        //選択終了.
                        m_State = STATE.END;
                    }

                    break;

                //-------------------------------------------------------------
                case STATE.END:
                    //終了.
                    Reset();
                    
                    return true;
            }
            return end_flag;
        }

        //--ターゲットのカードへの処理------------------------------------------------------------------
        protected bool IsSelectableCard(CardInfo targetCard)
        {
            //すでに対象になっている相手はスキルの対象外
            if (ExistsCardSkill<AddedDoubleStrike>(targetCard))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Plays a field effect and sound for each chosen card, then waits 1.5 s once in total. An
        /// empty selection returns at once.
        /// </summary>
        public IEnumerator TargetCardSelectEndProc( BattleHeroToCallback skillFlow )
        {
            int select_num = skillFlow.m_SelectCard.Count;
            foreach( CardInfo info in skillFlow.m_SelectCard )
            {
                Card card = info.Card;
                EffectManager.Instance.Play(
                    EffectManager.EFFECT.SKILL_UPPDER_FIELD , 
                    card.gameObject , card.GetCardEffectRot() , LayerMask.NameToLayer("BattleTop") , 0.0f );
                    
                DSM.Play("SE","20_skill_powerup");
            }
            
            if( select_num > 0 )
            {
                yield return new WaitForSeconds(1.5f);
            }
        }
        //--Reset------------------------------------------------------------------
        //   中断
        public override void Stop()
        {
            // Only returns to idle. Grants recorded in ExecutedList stay in place until IsExecute
            // clears them.
            m_State= STATE.NONE;
        }
        //------------------------------------------------------------------
        //   リセット
        public override void Reset()
        {
            Stop();
        }
        //------------------------------------------------------------------
        //   既に終了してる.
        public override void AlreadyDone()
        {
            // Jumps to END, so the next Update resets and reports completion without running any
            // step.
            m_State = STATE.END;
        }
        //----------------------------------------------------------
        //   Cpu用のプレイログを追加する.
        public override void AIPlayLog( PlayLogInfo ai_log , Player current_player ,Player target_player )
        {
            // The defaults are hand index 0 and no target, and they remain if the hand or the
            // candidate list is empty.
            base.AIPlayLog( ai_log ,current_player , target_player );
            
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX] = 0;
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_NUM] = 0;
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_POSITION_1] = -1;
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] = -1; 
            
            List<CardInfo> sortHandList = new List<CardInfo>(current_player.HandCard);
            // The final order is by ascending FreeCost. With HAND_SELECT_NUM at 1, the loop writes
            // the PosIndex of the first card, the cheapest by FreeCost.
            sortHandList.Sort((x,y)=>
            {
                return x.Power.CompareTo(y.Power);
            });
            sortHandList.Sort((x,y)=>
            {
                return x.CostColor.FreeCost.CompareTo(y.CostColor.FreeCost);
            });
            for(int i = 0 ; i < Mathf.Min(sortHandList.Count,HAND_SELECT_NUM) ; i++ )
            {
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX] = sortHandList[i].PosIndex;
            }
            
            // Candidates are the hero plus all characters, minus any already holding
            // AddedDoubleStrike.
            List<CardInfo> sortTargetList = new List<CardInfo>();
            sortTargetList.Add( current_player.HeroCard );
            sortTargetList.AddRange( current_player.CharacterCard );
            sortTargetList.RemoveAll(info=>{ return !IsSelectableCard(info);});
            sortTargetList.Sort((x,y)=>
            {
                return -x.Power.CompareTo(y.Power);
            });
            // bool.CompareTo puts false before true, so the final order places non-rested cards
            // first. For example, a rested hero and a non-rested character leave the character at
            // the front, and only that first card is recorded.
            sortTargetList.Sort((x,y)=>
            {
                return x.IsState(CardInfo.STATE.REST).CompareTo( y.IsState(CardInfo.STATE.REST) );
            });
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_NUM] = Mathf.Min(sortTargetList.Count,TARGET_SELECT_NUM);
            for ( int i = 0 ; i < Mathf.Min(sortTargetList.Count,TARGET_SELECT_NUM) ; i++ )
            {
            	ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_POSITION_1 + i*2] = (int)sortTargetList[i].Position;
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + i*2] = sortTargetList[i].PosIndex;
            }
        }
        
        //----------------------------------------------------
        enum EXE_STATE
        {
            NONE = 0 ,
            EXEC ,
            END ,
        }
        
        //実行履歴追加
        protected ExecutedInfo AppendExecutedList( CardInfo info , int exe_state = (int)EXE_STATE.NONE , int exe_turn = 0 )
        {
            // New entries default to state NONE and turn 0, which is the state
            // AppendExecutedSkillEffect looks for.
            ExecutedInfo exe_info = new ExecutedInfo();
            exe_info.State = exe_state;
            exe_info.Turn  = exe_turn;
            exe_info.CardInfo = info;
            ExecutedList.Add(exe_info);
            return exe_info;
        }
        //実行履歴削除
        protected ExecutedInfo RemoveExecutedList( CardInfo info )
        {
            // Removes only the first entry with the card's UID. The cleanup loops therefore call
            // it once per entry.
            ExecutedInfo remove = ExecutedList.Find( exe => { return exe.CardInfo.UID == info.UID; } );
            if( remove != null )
            {
                ExecutedList.Remove(remove);
            }
            return remove;
        }
        //実行履歴
        protected void AppendExecutedSkillEffect( CardInfo info )
        {
            // Uses the latest NONE entry for the card and does nothing if there is none. After
            // granting it marks the entry EXEC, so a repeat call finds nothing.
            ExecutedInfo exe_info = ExecutedList.FindLast( exe => { return exe.CardInfo.UID == info.UID && exe.State == (int)EXE_STATE.NONE; } );
            if( exe_info == null )
            {
                return;
            }

            AppendCardSkill<AddedDoubleStrike>(info, "Battle_Skill_0002_AddSkillText");
            
            exe_info.State = (int)EXE_STATE.EXEC;
        }
        
        protected void RemoveExecutedSkillEffect( CardInfo info )
        {
            // Only an EXEC entry is revoked. It becomes END but stays in the list until
            // RemoveExecutedList drops it.
            ExecutedInfo exe_info = ExecutedList.Find( exe => { return exe.CardInfo.UID == info.UID && exe.State == (int)EXE_STATE.EXEC; } );
            if( exe_info == null )
            {
                return;
            }

            RemoveCardSkill<AddedDoubleStrike>(info);
            
            exe_info.State = (int)EXE_STATE.END;
        }

        protected void AppendCardSkill<T>(CardInfo info, string skill_text_label) where T : SkillBase, new()
        {
            // If any skill of type T is already present, nothing is added. The new skill takes
            // this skill's ID and the next 1-based index, for example index 3 on a list of 2.
            bool exist = info.SkillList.Exists(s => s as T != null);
            if (exist)
            {
                return;
            }

            T skill = new T();
            skill.ID = ID;
            skill.Card = info.Card;
            skill.Index = info.SkillList.Count + 1;
            skill.TextLabel = skill_text_label;
            skill.Info = info;
            info.SkillList.Add(skill);
        }

        protected void RemoveCardSkill<T>(CardInfo info) where T : SkillBase
        {
            // Removes only the first instance of T and stops.
            for (int i = 0; i < info.SkillList.Count; i++)
            {
                T skill = info.SkillList[i] as T;
                if (skill != null)
                {
                    info.SkillList.Remove(skill);
                    break;
                }
            }
        }

        protected bool ExistsCardSkill<T>(CardInfo info) where T : SkillBase
        {
            return info.SkillList.Exists(s => s as T != null);
        }
    }
}
