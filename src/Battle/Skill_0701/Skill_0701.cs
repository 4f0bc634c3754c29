/*
 * Implements skill 0701 as two state-machine skills driven through IsExecute, Start and Update.
 * Place runs when the card is placed and the hero's SysID equals TARGET_SYS_ID: the active turn
 * player may move at most one TARGET_CHARA_ID card from the drop pile to the hand. The non-active
 * side replays that choice from the SKILL log after checking the indices. Bullet runs when a
 * bullet trap fires and raises the current hero's power by POWER_UP_PARAM through
 * BattleFieldPowerUp, counting each raise. Later IsExecute calls that pass IsCurrentBattlePhase
 * reverse every counted raise. While any raise is outstanding, IsPowerUpTarget reports the hero
 * card as affected.
 */
using UnityEngine;

//====================================
//スキル0701
namespace Battle
{
    namespace Skill_0701
    {
        /** 配置 */
        public class Place : DefaultPlace
        {
            /// <summary>
            /// The count goes in log slot 3 and the i-th drop index in slot 4+i. With a one-card
            /// maximum, only slot 4 holds an index.
            /// </summary>
            private enum SKILL_PARAM_0701
            {
                SELECT_NUM   = 3, //選択枚数
                SELECT_INDEX,     //選択インデックス
            }
            /// <summary>
            /// State path: NONE, then PLACE_EXEC, then IN, then DROP_TO_HAND directly or through
            /// CONNECT_WAITING, then END. PLACE is left in place after a failed hero check, and
            /// EXEC is never assigned.
            /// </summary>
            private enum STATE
            {
                NONE = 0,   //なにもしない
                PLACE,      //配置処理
                PLACE_EXEC, //配置処理実行中
                IN,         //なか

                DROP_TO_HAND,    //手札に加える
         
                CONNECT_WAITING, //通信待ち

                EXEC, //汎用処理のため、実装中は設定
                END,
            }

          
            readonly string TARGET_SYS_ID       = "692";
            readonly string TARGET_CHARA_ID     = "孫悟飯";

            /// <summary>
            /// Cap on a replayed count, matching the flow's MaxNum of 1.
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
            /// Depends on m_CurrentPlayer, which is set only in Start.
            /// </summary>
            protected override bool IsSkillExecute() {

                if(!IsPlaceSkill(StateInfo))   { return false; }

                if(m_CurrentPlayer.HeroCard.SysID != TARGET_SYS_ID) { return false; }
               
                return true;
            }

            protected override bool IsPlayEffectState() {
                return m_State == STATE.IN;
            }

            /// <summary>
            /// A matching place trigger reaches PLACE_EXEC. A wrong hero leaves PLACE, so later
            /// calls return false until Reset.
            /// </summary>
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                if( m_State == STATE.NONE )
                {
                    //配置時処理?
                    if(!IsPlaceSkill(state_info))   { return false; }

                    m_State  = STATE.PLACE;
    
                    if(current_player.HeroCard.SysID != TARGET_SYS_ID) { return false; }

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
                        // An empty drop pile ends the skill at once, with no log written or
                        // awaited.
                        if(current_player.DropCard.Count > 0)
                        {               
                            //初期化
                            m_DropToHand.TypeClear();

                             // The active turn player selects and owns the log, and the other side
                             // waits in CONNECT_WAITING.
                             if( IsActiveTurnPlayer(this.StateInfo, current_player) ) {

                                PlayLogInfo = new PlayLogInfo(this.StateInfo);
                                PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
 
                                m_DropToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                                m_DropToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                                m_DropToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);
                                // MinNum 0 allows choosing no card, and MaxNum 1 allows at most
                                // one.
                                m_DropToHand.SelectCardListFlow.MinNum = 0;
                                m_DropToHand.SelectCardListFlow.MaxNum = 1;
                                m_DropToHand.SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID, 1);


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
                            // Only the log owner records the result, so a replay is not logged
                            // twice. Example: taking drop card 0 writes Param[3]=1 and Param[4]=0.
                            if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) {

                                //ログ記録
                                int select_num = m_DropToHand.m_SelectNum;

                                PlayLogInfo.Param[(int)SKILL_PARAM_0701.SELECT_NUM]  = select_num;

                                for(int i=0; i<select_num; i++) {
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0701.SELECT_INDEX + i] = m_DropToHand.m_SelectIndex[i];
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

                            working_log.Param[(int)SKILL_PARAM_0701.SELECT_NUM]  = 0;
                            PlayLog.Instance.AddLog(working_log);
                        }

                        //時間が止まってれば動くように
                        if(Battle.ChessClock.Instance.IsStop() ) Battle.ChessClock.Instance.CountStart(Info.PlayerType);

                        PlayLogInfo log = PlayLog.Instance.GetLog();
                        if(log != null)
                        {
                            Battle.ChessClock.Instance.StopTime();
                            // A SKILL log is replayed. Other log types go to
                            // phase.CommonPlayLogSetting, and the state keeps waiting.
                            if(log.LogType == PlayLogInfo.TYPE.SKILL) 
                            {
                                PlayLogInfo = log;
                                
                                int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0701.SELECT_NUM] ;
                                // Invalid counts and any out-of-range index reset the count to 0.
                                // Example: a count of 2 exceeds SELECT_NUM and becomes 0.
                                if(select_num < 0 || select_num > SELECT_NUM) { select_num = 0; }

                                for(int i=0; i<select_num; i++) {
                                    int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0701.SELECT_INDEX + i];
                                    if(select_index < 0 || select_index >= current_player.DropCard.Count) {
                                        select_num = 0;
                                        break;
                                    }
                                }

                                m_DropToHand.m_SelectNum = select_num;

                                
                                for(int i=0; i<select_num; i++) {
                                    m_DropToHand.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0701.SELECT_INDEX + i]);
                                }

                                m_DropToHand.StartFlow(false, current_player, target_player);
                                m_State = STATE.DROP_TO_HAND;

                            }else {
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

            public override void Stop()
            {
                m_State = STATE.END;
            }

            /// <summary>
            /// Stop forces END, and then NONE re-arms the skill for the next placement.
            /// </summary>
            public override void Reset()
            {
                Stop();
                m_State = STATE.NONE;
            }

            public override void AlreadyDone()
            {
                m_State = STATE.END;
            }

        }



        /** 弾丸 */
        public class Bullet : DefaultBullet
        {
            /// <summary>
            /// State path: NONE, then BULLET_EXEC, then UP_PARAM, then END. BULLET_PLACE is never
            /// assigned.
            /// </summary>
            private enum STATE
            {
                NONE = 0,   //なにもしない
                BULLET_PLACE, //弾丸トラップ配置
                BULLET_EXEC,  //弾丸トラップ実行中
                UP_PARAM,       //パワーアップ

                END,
            }

            /// <summary>
            /// Applied per raise. The same amount is passed to BattleFieldPowerDown, so each
            /// reversal cancels exactly one raise.
            /// </summary>
            const int POWER_UP_PARAM   = 5000;

            private STATE   m_State;
            private Player  m_CurrentPlayer;
            private Player  m_TargetPlayer;

            /// <summary>
            /// Raises applied and not yet reversed. Reset does not clear it, so raises outlive
            /// Reset until IsExecute reverses them.
            /// </summary>
            int m_UpCnt;

            public Bullet()
            {
            }

            public static SkillBase Create()
            {
                return new Bullet();
            }



            /// <summary>
            /// Reads m_CurrentPlayer from Start. The check passes only when the hero's FeatureID
            /// counts as Saiyajin.
            /// </summary>
            protected override bool IsSkillExecute() {

                if(!IsBulletSkill(StateInfo))   { return false; }

                if(!CardTable.IsFeatureSaiyajin(m_CurrentPlayer.HeroCard.FeatureID)) { return false; }
                
                return true;
            }

            protected override bool IsPlayEffectState() {
                return m_State == STATE.UP_PARAM;
            }

            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // Runs before the state checks on every IsExecute call, so earlier raises are
                // reversed even when the skill does not run again.
                if(m_UpCnt > 0 && IsCurrentBattlePhase(state_info, current_player, null)) {
                    PowerReset();
                }

                if( m_State == STATE.NONE )
                {
                    //配置時処理?
                    if(!IsBulletSkill(state_info))    { return false; }

                    m_State = STATE.BULLET_EXEC;
                    
                    return true;
                }
                else if(m_State == STATE.BULLET_EXEC )
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Both players are stored because the UP_PARAM step and PowerReset use these fields
            /// rather than the arguments passed to Update.
            /// </summary>
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                m_CurrentPlayer = current_player;
                m_TargetPlayer  = target_player;

                if(m_State == STATE.BULLET_EXEC)
                {
                    m_State = STATE.UP_PARAM;
                    return true;
                }

                return false;
            }

            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool is_end = false;

                switch(m_State)
                {
                    //==
                    case STATE.UP_PARAM:
                    {
                        //戦場から離れてもパワーアップは戦場にいるときのみ
                        //終了時に戻す
                        BattleFieldPowerUp(this.StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, m_CurrentPlayer.HeroCard.Card);
                        // Example: a second trigger before any reversal brings the count to 2, so
                        // PowerReset later issues two power-downs of 5000 each.
                        m_UpCnt++;

                        m_State = STATE.END;
                        break;
                    }

                    //終了(後処理)================
                    case STATE.END:
                    {
                        is_end = true;
                        break;
                    }

                }

                return is_end;
            }

            public override void Stop()
            {
                m_State = STATE.END;
            }

            public override void Reset()
            {
                m_State = STATE.NONE;
            }


            /// <summary>
            /// True only for the stored current player's hero, matched by UID, while at least one
            /// raise is outstanding.
            /// </summary>
            public override bool IsPowerUpTarget(CardInfo info) {

                if(m_UpCnt > 0) {
                    return m_CurrentPlayer.HeroCard.UID == info.UID;
                }

                return false;
            }


            /// <summary>
            /// Undoes each counted raise against the hero held by m_CurrentPlayer at call time,
            /// then zeroes the count. With a count of 0 it does nothing.
            /// </summary>
            private void PowerReset() {
                
                //パワーダウン
                for(int i=0; i<m_UpCnt; i++) {
                    BattleFieldPowerDown(this.StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, m_CurrentPlayer.HeroCard.Card, false);
                }
                
                m_UpCnt = 0;
            }
           
        }

    } //Skill_0701
}
