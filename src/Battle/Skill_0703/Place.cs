/*
 * On placement, lets a player move at most one card matching target ID 710 from their drop pile to
 * their hand. IsExecute moves the skill from NONE to PLACE_EXEC and Start moves it to IN. Update
 * then lets the active turn player choose through DropToHand and logs the count in Param[3] and
 * the indices from Param[4]. The other side waits in CONNECT_WAITING for a SKILL log from the
 * opponent, checks it, and replays the same selection. An empty drop pile goes straight to END.
 */
using UnityEngine;

//====================================
//スキル0703
namespace Battle
{
    namespace Skill_0703
    {
        /** 配置 */
        public class Place : DefaultPlace
        {
            private enum SKILL_PARAM_0703
            {
                SELECT_NUM   = 3, //選択枚数
                /// <summary>
                /// Takes the value 4, so selected indices start at Param[4]. With the limit of one
                /// card, only Param[4] is used.
                /// </summary>
                SELECT_INDEX,     //選択インデックス
            }
            private enum STATE
            {
                NONE = 0,   //なにもしない
                PLACE_EXEC, //配置処理実行中
                IN,         //なか

                DROP_TO_HAND,    //手札に加える
         
                CONNECT_WAITING, //通信待ち

                EXEC, //汎用処理のため、実装中は設定
                END,
            }

            /// <summary>
            /// Registered as the target ID on the selection list in the IN state.
            /// </summary>
            readonly string TARGET_SYS_ID       = "710";

            /// <summary>
            /// Upper limit used when checking a replayed selection count. Any larger count is
            /// treated as 0.
            /// </summary>
            private const int SELECT_NUM  = 1;


            private STATE   m_State;
            private Player  m_CurrentPlayer;
            DropToHand      m_DropToHand  = new DropToHand();

            public Place()
            {
            }

            public static SkillBase Create()
            {
                return new Place();
            }


            
            /// <summary>
            /// The skill qualifies only when IsPlaceSkill accepts the current StateInfo.
            /// </summary>
            protected override bool IsSkillExecute() {

                if(!IsPlaceSkill(StateInfo))   { return false; }
                
                return true;
            }

            /// <summary>
            /// The skill effect plays only in IN, the state right after Start.
            /// </summary>
            protected override bool IsPlayEffectState() {
                return m_State == STATE.IN;
            }

            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                if( m_State == STATE.NONE )
                {
                    //配置時処理?
                    if(!IsPlaceSkill(state_info))   { return false; }

                    // Set here so that later IsExecute calls keep returning true until Start moves
                    // the skill on to IN.
                    m_State = STATE.PLACE_EXEC;
                    return true;
                }
                else if(m_State == STATE.PLACE_EXEC )
                {
                    return true;
                }

                return false;
            }

            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                
                m_CurrentPlayer = current_player;
                
                 // Start only moves forward from PLACE_EXEC. In any other state it returns false
                 // and leaves the state as it is.
                 if(m_State == STATE.PLACE_EXEC)
                 {
                    m_State = STATE.IN;
                    return true;
                 }

                return false;
            }


            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {                
                bool is_end = false;

                switch(m_State)
                {
                    //なか===============================================================
                    case STATE.IN:
                    {
                        // With an empty drop pile there is nothing to take back, so the skill ends
                        // without writing a log.
                        if(current_player.DropCard.Count > 0)
                        {               
                            //初期化
                            m_DropToHand.TypeClear();

                             // Only the player whose turn is active makes the choice. The other
                             // side waits for that player's log.
                             if( IsActiveTurnPlayer(this.StateInfo, current_player) ) {

                                PlayLogInfo = new PlayLogInfo(this.StateInfo);
                                PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
 
                                // A minimum of 0 and a maximum of 1 let the player pick one card
                                // or none at all.
                                m_DropToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                                m_DropToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
                                m_DropToHand.SelectCardListFlow.MinNum = 0;
                                m_DropToHand.SelectCardListFlow.MaxNum = 1;
                                m_DropToHand.SelectCardListFlow.AddTargetID(TARGET_SYS_ID);


                                m_DropToHand.StartFlow(true, current_player, target_player);
                                m_State = STATE.DROP_TO_HAND;

                            } else {
                                m_State = STATE.CONNECT_WAITING;
                            }
             

                        }else {
                            m_State = STATE.END;
                        }
                        break;
                    }

                    case STATE.DROP_TO_HAND:
                    {
                        if(m_DropToHand.UpdateFlow(phase, this.StateInfo, Card.Info))
                        {      
                            // A log is written only when this is the player's own recorded log,
                            // not a replay.
                            if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) {

                                //ログ記録
                                int select_num = m_DropToHand.m_SelectNum;

                                PlayLogInfo.Param[(int)SKILL_PARAM_0703.SELECT_NUM]  = select_num;

                                // For example, a select_num of 1 writes the chosen drop index to
                                // Param[4].
                                for(int i=0; i<select_num; i++) {
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0703.SELECT_INDEX + i] = m_DropToHand.m_SelectIndex[i];
                                }

                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }
                            
                            
                            m_State = STATE.END;
                        }
                        break;
                    }

                     case STATE.CONNECT_WAITING:
                    {
                        //仮
                        if(!Setting.Instance.m_IsPvp) {

                            PlayLogInfo working_log = new PlayLogInfo(this.StateInfo.Clone());
                            working_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                            working_log.LogType = PlayLogInfo.TYPE.SKILL;

                            working_log.Param[(int)SKILL_PARAM_0703.SELECT_NUM]  = 0;
                            PlayLog.Instance.AddLog(working_log);
                        }

                        //時間が止まってれば動くように
                        if(Battle.ChessClock.Instance.IsStop() ) Battle.ChessClock.Instance.CountStart(Info.PlayerType);

                        PlayLogInfo log = PlayLog.Instance.GetLog();
                        if(log != null)
                        {
                            Battle.ChessClock.Instance.StopTime();
                            if(log.LogType == PlayLogInfo.TYPE.SKILL) 
                            {
                                PlayLogInfo = log;
                                
                                int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0703.SELECT_NUM] ;
                                // A count outside 0 to 1, or any index outside the drop pile's
                                // range, resets the selection to zero cards.
                                if(select_num < 0 || select_num > SELECT_NUM) { select_num = 0; }

                                for(int i=0; i<select_num; i++) {
                                    int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0703.SELECT_INDEX + i];
                                    if(select_index < 0 || select_index >= current_player.DropCard.Count) {
                                        select_num = 0;
                                        break;
                                    }
                                }

                                m_DropToHand.m_SelectNum = select_num;

                                
                                for(int i=0; i<select_num; i++) {
                                    m_DropToHand.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0703.SELECT_INDEX + i]);
                                }

                                // Passing false replays the checked indices instead of asking for
                                // a new choice.
                                m_DropToHand.StartFlow(false, current_player, target_player);
                                m_State = STATE.DROP_TO_HAND;

                            }else {
                                // Logs other than SKILL are passed to the phase, and the skill
                                // keeps waiting.
                                phase.CommonPlayLogSetting(log);
                            }
                        }
                        break;
                    }
            
                    //終わり=============
                    case STATE.END:
                    {
                        is_end = true;
                        break;
                    }
                }

                return is_end;
            }

            /// <summary>
            /// Stop sets END rather than NONE, so the next Update finishes the skill. Reset then
            /// returns it to NONE so it can trigger again.
            /// </summary>
            public override void Stop()
            {
                m_State = STATE.END;
            }

            public override void Reset()
            {
                Stop();
                m_State = STATE.NONE;
            }

            /// <summary>
            /// Jumps to END so the next Update reports the skill as finished without running any
            /// selection.
            /// </summary>
            public override void AlreadyDone()
            {
                m_State = STATE.END;
            }
        }


    } //Skill_0703
}
