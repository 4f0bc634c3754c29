/*
 * Gives a 5000 power boost to alien-feature characters on its player's field while its own card
 * sits in the CHARACTER position. ExecutedList holds one entry per examined card, moving READY to
 * EXEC to END. END marks cards that are ineligible, already handled or revoked, so they are not
 * examined again. IsExecute does the cleanup and reports true when any card is READY. Start then
 * enters TARGET_ADD_POWER, and Update applies the pending boosts and finishes on its next call.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle.Skill_NA_0009
{
public class Automatic : SkillBase
    {
        const int POWER_UP_PARAM = 5000;
        const string TARGET_CHARA_FEATURE = "異星人";
        /// <summary>
        /// The lifecycle of an entry is READY (eligible, waiting), EXEC (boost applied), then END
        /// (skipped from now on). AppendExecutedList's default of NONE is never passed in the shown
        /// calls.
        /// </summary>
        enum EXE_STATE
        {
            NONE = 0 ,
            READY ,
            EXEC ,
            END ,
        }
        
        enum STATE
        {
            NONE = 0,
            
            TARGET_ADD_POWER,
            
            END,
            
        }
        
        STATE m_State;
        /// <summary>
        /// Zero means the initial marking has not run. It holds the turn of that marking, and Stop
        /// clears it.
        /// </summary>
        int m_PlaceTurn = 0;
        
        StateInfo m_StateInfo;
        Player m_CurrentPlayer;
        Player m_TargetPlayer;
        
        //----------------------------------------------------------------------------
        public static SkillBase Create()
        {
            return new Automatic();
        }
        //--ID--------------------------------------------------------------------------
        //   スキルタイプ.
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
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
        //------------------------------------------------------------------
        //   実行可能？
        public override bool IsExecute( StateInfo state_info , Player current_player ,Player target_player )
        {
            // Stored on every check because the power up and down calls need the current state
            // info.
            m_StateInfo = state_info;
            
            if( ExecutedList.Count > 0 )
            {
                // At turn end every applied boost is revoked. The entries stay as END, so those
                // cards are not boosted again in later turns. The foreach is fine because revoking
                // only changes State.
                if( IsEndTurn(state_info) == true )
                {
                    foreach( ExecutedInfo info in ExecutedList )
                    {
                        if( info.State == (int)EXE_STATE.EXEC )
                        {
                            RemoveExecutedSkillEffect(info.CardInfo);
                        }
                    }
                }
                
                // Walks backwards because entries are removed. A card reported by IsEffectExitPos
                // loses its boost and its entry, so it is evaluated fresh if it returns.
                for(int i = ExecutedList.Count-1 ; i >= 0 ; --i )
                {
                    if( IsEffectExitPos(ExecutedList[i].CardInfo) == true )
                    {
                        RemoveExecutedSkillEffect(ExecutedList[i].CardInfo);
                        RemoveExecutedList(ExecutedList[i].CardInfo);
                    }
                }
            }
            
            // If the skill's own card is reported by IsEffectExitPos, Stop clears m_PlaceTurn, and
            // the next placement repeats the initial marking. Boosts already applied are not
            // revoked here.
            if( m_PlaceTurn > 0 )
            {
	            if( IsEffectExitPos(Info) == true )
	            {
	                Stop();
	            }
            }
            
            if( m_State == STATE.NONE )
            {
                //パッシブ実行可能か？
                if( IsEnableSkill( current_player , target_player ) == false )
                {
                    return false;
                }
                if( Info.Position != CardInfo.POSITION.CHARACTER )
                {
                    return false;
                }
                
                //最初は自身以外を選択不可にして、再実行フラグONにする.
                if( m_PlaceTurn == 0 )
                {
                    foreach( CardInfo info in current_player.CharacterCard )
                    {
                        if( ExistsExecutedList(info) == true )
                        {
                            continue;
                        }
                        
                        if( info.UID == Info.UID )
                        {
                            continue;
                        }
                        
                        AppendExecutedList(info,(int)EXE_STATE.END);
                    }
                    m_PlaceTurn = state_info.Turn;
                }
                
                // True if a new eligible card was found or a READY entry is still pending, for
                // example one that was marked earlier but not yet applied by Update.
                bool exe_flag = false;
                foreach( CardInfo info in current_player.CharacterCard )
                {
                    if( ExistsExecutedList(info) == true )
                    {
                        if( ExistsExecutedList(info,(int)EXE_STATE.READY) == true )
                        {
                            exe_flag = true;
                        }
                        continue;
                    }
                    
                    // Unmarked cards without the alien feature are marked END at once, so the
                    // check runs once per card.
                    if( IsExecutedTarget(info) == false )
                    {
                        AppendExecutedList(info,(int)EXE_STATE.END);
                        continue;
                    }

                    //同期になるキャラがターゲット.
                    AppendExecutedList(info,(int)EXE_STATE.READY);
                    exe_flag = true;
                }
                
                return exe_flag;
            }
            
            return false;
        }
        //------------------------------------------------------------------
        //   実行開始
        public override bool Start( Player current_player ,Player target_player , PlayLogInfo log )
        {
            // Starts only from idle. The players are saved for the power calls made in Update.
            if( m_State == STATE.NONE )
            {
                m_CurrentPlayer = current_player;
                m_TargetPlayer = target_player;
                
                m_State = STATE.TARGET_ADD_POWER;
                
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
                case STATE.TARGET_ADD_POWER:
                    // Boosts each READY entry. Modifying State inside the foreach is allowed
                    // because the list itself is not changed.
                    foreach( var info in ExecutedList )
                    {
                        if( info.State == (int)EXE_STATE.READY )
                        {
                            AppendExecutedSkillEffect(info.CardInfo);
                        }
                    }
                    m_State = STATE.END;
                    break;
                //-------------------------------------------------------------
                case STATE.END:
                    //終了.
                    m_State = STATE.NONE;

                    return true;
            }
            return end_flag;
        }
        //------------------------------------------------------------------
        //   中断
        public override void Stop()
        {
            // Resets both the run state and the placement marker, but leaves ExecutedList and any
            // applied boosts as they are.
            m_State = STATE.NONE;
            m_PlaceTurn = 0;
        }
        //------------------------------------------------------------------
        //   リセット
        public override void Reset()
        {
            Stop();
        }
        //--------------------------------------------------------
        //   ターゲットかどうか？
        protected bool IsExecutedTarget( CardInfo info )
        {
            //異星人人でなければいけない.
            if ( CardTable.IsFeatureAlien(info.FeatureID) == false )
            {
                return false;
            }

            return true;
        }
        //実行履歴追加
        protected ExecutedInfo AppendExecutedList( CardInfo info , int exe_state = (int)EXE_STATE.NONE , int exe_turn = 0 )
        {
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
            ExecutedInfo remove = ExecutedList.Find( exe => { return exe.CardInfo.UID == info.UID; } );
            if( remove == null )
            {
                return null;
            }
            
            ExecutedList.Remove(remove);
            return remove;
        }
        //実行履歴存在チェック
        protected bool ExistsExecutedList( CardInfo info , int exe_state = -1 , int exe_turn = -1 )
        {
            // A value of -1 for state or turn acts as a wildcard. For example, (info) matches any
            // entry for the card, while (info, READY) matches only a READY one.
            return ExecutedList.Exists( (exeInfo)=>
            {
                if( exeInfo.CardInfo.UID != info.UID )
                {
                    return false;
                }
                if( exe_state != -1 && exeInfo.State != exe_state )
                {
                    return false;
                }
                if( exe_turn != -1 && exeInfo.Turn != exe_turn )
                {
                    return false;
                }
                return true;
            } );
        }
        //実行履歴
       	protected void AppendExecutedSkillEffect( CardInfo info )
        {
            // Uses the latest READY entry for the card and does nothing without one. The boost
            // relies on the m_StateInfo and players stored by IsExecute and Start.
            ExecutedInfo exe_info = ExecutedList.FindLast(
                exe=>{ return exe.CardInfo.UID == info.UID && exe.State == (int)EXE_STATE.READY; } );
            if( exe_info == null )
            {
                return;
            }
            
            //強化実行.
            BattleFieldPowerUp( m_StateInfo , m_CurrentPlayer , m_TargetPlayer , POWER_UP_PARAM ,info.Card);
            
            exe_info.State = (int)EXE_STATE.EXEC;
       	}
        //実行解除
       	protected void RemoveExecutedSkillEffect( CardInfo info )
        {
            // Only an EXEC entry is undone. The power is lowered by the same 5000 with is_effect
            // false, and the entry becomes END.
            ExecutedInfo exe_info = ExecutedList.Find( exe => { return exe.CardInfo.UID == info.UID && exe.State == (int)EXE_STATE.EXEC; } );
            if( exe_info == null )
            {
                return;
            }
            
            //強化削除.
            BattleFieldPowerDown ( m_StateInfo , m_CurrentPlayer , m_TargetPlayer , POWER_UP_PARAM ,info.Card ,is_effect:false);
            
            exe_info.State = (int)EXE_STATE.END;
        }
    }
}
