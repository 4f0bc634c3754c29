/*
 * Implements an automatic skill that makes the opponent discard one card from hand, built on a
 * small real-time wait helper. AutomaticCoopWait adds elapsed real time across Update calls
 * through CountTime, pauses with CountStop, and checks the total against a 2-second budget in
 * IsWaitComplete. Automatic is armed in IsExecute and started from EXEC_WAIT. In Update it either
 * waits for a SKILL log carrying the opponent's choice or runs HandToDrop on the target player's
 * hand and sends the chosen index. If the target's chess clock times out, the side owning the log
 * picks a random card and flags this in the log, so the other side repeats the random call.
 */
using System;

namespace Battle.Skill_0594
{
    /// <summary>
    /// 自動スキルの待機処理
    /// </summary>
    public class AutomaticCoopWait : SkillBase
    {
        //自動スキルの待ち時間
        protected const float WAIT_TIME = 2.0f;
        //経過時間
        protected float m_waitTime;
        //計測開始時間
        protected float m_NowTime;
        //計測開始フラグ
        protected bool m_IsCountNow;
        //初回起動時は抜ける
        protected bool m_IsFirstCoop;


        /// <summary>
        /// 処理経過時間をカウント
        /// </summary>
        protected void CountTime()
        {
            // The first call after CountStop, or the first call ever, only records the start time
            // and adds 0; each later call adds the real time since the previous call. Example:
            // calls at 10.0 s and 10.5 s add 0 and then 0.5.
            if (m_IsCountNow == false)
            {
                m_NowTime = UnityEngine.Time.realtimeSinceStartup;
                m_IsCountNow = true;
            }

            m_waitTime += UnityEngine.Time.realtimeSinceStartup - m_NowTime;
            m_NowTime = UnityEngine.Time.realtimeSinceStartup;
        }
        /// <summary>
        /// 処理経過時間をリセット
        /// </summary>
        protected void ResetTime()
        {
            // Stop is virtual and in Automatic sets the state to NONE, so a caller must assign its
            // next state after this call.
            m_NowTime = 0.0f;
            Stop();
        }
        /// <summary>
        /// 処理経過時間のカウントを停止
        /// </summary>
        protected void CountStop()
        {
            // Pauses the count; the next CountTime restarts measuring from its own call time, so
            // the paused interval is not added.
            m_IsCountNow = false;
        }
        /// <summary>
        /// 経過時間が規定量を超えたか
        /// </summary>
        protected bool IsWaitComplete(int div_num = 1)
        {
            // Float division: div_num 2 needs 1.0 s in total, and div_num 1 needs the full 2.0 s.
            return (m_waitTime >= WAIT_TIME / div_num);
        }
    }
    /// <summary>
    /// 自動スキル：相手は手札を１枚選んで捨て札にする。
    /// 
    /// </summary>
    public class Automatic : AutomaticCoopWait
    {
        //ドロー数
        const int DRAW_NUM = 1;

        /// <summary>
        /// スキルのパラメータ順
        /// </summary>
        public enum SKILL_PARAM_0594
        {
            /// <summary>
            /// Slot 3 holds the discarded hand index (-1 in the queued non-PvP log); slot 4 holds a
            /// USED_RANDOM value that says whether a random pick was made on time-out.
            /// </summary>
            SELECT_HAND_INDEX = 3,
            USED_RANDOM,
        }

        public enum USED_RANDOM
        {
            NO = 0,
            YES,
        }

        /// <summary>
        /// CHECK: armed on the opponent's turn and left there; EXEC_WAIT: ready to start; FADE:
        /// setup after the wait; CONNECT_WAITING: waiting for a logged choice; HAND_DROP: discard
        /// flow running; TIME_OUT_AFTER: the same flow after a random pick; EXEC: waits for the
        /// fade-out, then ends.
        /// </summary>
        private enum STATE
        {
            NONE = 0,
            CHECK,
            EXEC_WAIT,
            CONNECT_WAITING,
            FADE,
            HAND_DROP,
            TIME_OUT_AFTER,
            EXEC,
        }
        //状態
        private STATE m_State;
        //手札のカード1枚捨て札へ流れの取得
        private HandToDrop m_HandToDrop = new HandToDrop();

        /// <summary>
        ///	インスタンス取得
        /// </summary>
        public static SkillBase Create()
        {
            return new Automatic();
        }

        /// <summary>
        ///	スキルのタイプを取得
        /// </summary>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        /// <summary>
        /// エフェクト再生フラグを取得
        /// </summary>
        public override bool IsPlayEffect()
        {
            return (m_State == STATE.FADE);
        }

        /// <summary>
        /// エフェクト再生
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(
                EffectManager.EFFECT.SKILL_EXEC,
                Card.gameObject);
        }

        /// <summary>
        ///	スキル発動可能チェック
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (IsEnableSkill(current_player, target_player) == false)
                {
                    return false;
                }

                // On the opponent's turn the skill stays in CHECK, sets m_IsFirstCoop so the timed
                // waits in Update are skipped, and reports not ready. In CHECK, only disablement
                // makes IsExecute return true.
                m_State = STATE.CHECK;
                // 自分のターンでないなら待機
                if (IsCurrentTurn(state_info, current_player) == false)
                {
                    m_IsFirstCoop = true;
                    return false;
                }

                m_State = STATE.EXEC_WAIT;
                return true;
            }

            // EXEC_WAIT keeps returning true until Start consumes it.
            if (m_State == STATE.EXEC_WAIT)
            {
                return true;
            }

            // Other non-idle states return true only once the skill is disabled; a following Start
            // call then finds no EXEC_WAIT and runs Stop.
            if (IsEnableSkill(current_player, target_player) == false)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///	スキル開始
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.EXEC_WAIT)
            {
                // ResetTime calls Stop, which sets NONE, so FADE must be assigned after it.
                ResetTime();
                m_State = STATE.FADE;
                return true;
            }

            Stop();
            return false;
        }

        /// <summary>
        ///	フェーズ更新
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool end = false;

            switch (m_State)
            {
                case STATE.FADE:
                    {
                        bool player_turn = IsActiveTurnPlayer(StateInfo, current_player);

                        {
                            // Before the first completion, and only on the active turn, FADE holds
                            // until IsWaitComplete(2) (1.0 s). The break leaves the switch, Update
                            // returns false, and the wait resumes on the next call. This class
                            // only ever sets m_IsFirstCoop to true.
                            if (m_IsFirstCoop == false && player_turn == true)
                            {
                                if (IsWaitComplete(2) == false)
                                {
                                    CountTime();
                                    break;
                                }
                                CountStop();
                            }
                        }

                        // An opponent with an empty hand skips straight to EXEC; nothing is
                        // logged.
                        if (target_player.HandCard.Count > 0)
                        {
                            OpponentSelectIn(current_player, target_player, m_IsFirstCoop == false);

                            // When StateInfo's play player is the skill owner, this side waits for
                            // a logged choice. Otherwise it disables the next button, fades in,
                            // runs the choice itself with StartFlow(true), and creates the log
                            // that will carry the index.
                            if (StateInfo.PlayPlayerID == current_player.Info.ID)
                            {
                                m_State = STATE.CONNECT_WAITING;
                            }
                            else
                            {
                                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);

                                Field.Instance.m_FieldUI.FadeIn();

                                PlayLogInfo = new PlayLogInfo(StateInfo);
                                PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                                m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                                m_HandToDrop.StartFlow(true);
                                m_State = STATE.HAND_DROP;
                            }
                        }
                        else
                        {
                            m_State = STATE.EXEC;
                        }
                    }
                    break;

                case STATE.CONNECT_WAITING:
                    {
                        bool player_turn = IsActiveTurnPlayer(StateInfo, current_player);

                        {
                            // Holds for the full 2.0 s under the same conditions as in FADE; time
                            // already added up there counts toward it, because m_waitTime is not
                            // cleared in between.
                            if (m_IsFirstCoop == false && player_turn == true)
                            {
                                if (IsWaitComplete(1) == false)
                                {
                                    CountTime();
                                    break;
                                }
                                CountStop();
                            }
                        }

                        // Outside PvP, a log for target_player with hand index -1 is queued each
                        // time this point is reached.
                        if (Setting.Instance.m_IsPvp == false)
                        {
                            PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
                            log.LogStateInfo.PlayPlayerID = target_player.Info.ID;
                            log.LogType = PlayLogInfo.TYPE.SKILL;
                            log.Param[(int)SKILL_PARAM_0594.SELECT_HAND_INDEX] = -1;

                            PlayLog.Instance.AddLog(log);
                        }

                        if (ChessClock.Instance.IsStop() == true)
                        {
                            // The clock runs for the target player's type, because that player
                            // makes the choice.
                            ChessClock.Instance.CountStart(target_player.HeroCard.PlayerType);
                        }
                        
                        PlayLogInfo connect_log = PlayLog.Instance.GetLog();
                        
                        if (connect_log != null)
                        {
                            ChessClock.Instance.StopTime();

                            if (connect_log.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = connect_log;
                                // Repeats the RandomSelectIndex call that the log owner made on
                                // time-out and discards the result, so both sides make the same
                                // calls; the actual index still comes from slot 3.
                                if (PlayLogInfo.Param[(int)SKILL_PARAM_0594.USED_RANDOM] == (int)USED_RANDOM.YES)
                                {
                                    RandomSelectIndex(target_player.HandCard.Count, 1);
                                }
                                m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0594.SELECT_HAND_INDEX];

                                //手札のカード1枚捨て札へ
                                m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                                m_HandToDrop.StartFlow(false);
                                m_State = STATE.HAND_DROP;
                            }
                            else
                            {
                                phase.CommonPlayLogSetting(connect_log);
                            }
                        }
                    }
                    break;

                case STATE.HAND_DROP:
                case STATE.TIME_OUT_AFTER:
                    {                            
                        // The time-out check runs only once, since TIME_OUT_AFTER skips it, and
                        // only the log owner picks. Example: with 4 cards in the target's hand,
                        // the first entry of RandomSelectIndex(4, 1) chooses the card passed to
                        // SetRandomCard.
                        if (m_State != STATE.TIME_OUT_AFTER && ChessClock.Instance.IsTimeOut(target_player.HeroCard.PlayerType) == true)
                        {
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) == true)
                            {
                                int[] index = RandomSelectIndex(target_player.HandCard.Count, 1);
                                m_HandToDrop.SetRandomCard(target_player.HandCard[index[0]].Card);
                                PlayLogInfo.Param[(int)SKILL_PARAM_0594.USED_RANDOM] = (int)USED_RANDOM.YES;
                                m_State = STATE.TIME_OUT_AFTER;
                            }
                        }

                        // Runs on target_player's hand, not on the skill owner's.
                        if (m_HandToDrop.UpdateFlow(Info, target_player) == true)
                        {
                            OpponentSelectEnd(current_player, target_player);

                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) == true)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0594.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }

                            Field.Instance.m_FieldUI.FadeOut();

                            m_State = STATE.EXEC;
                        }
                    }
                    break;

                case STATE.EXEC:
                    // Ends only after the fade-out started above has finished, then sets
                    // m_IsFirstCoop so later runs skip the timed waits.
                    if (Field.Instance.m_FieldUI.IsFadeActive() == false)
                    {
                        m_IsFirstCoop = true;
                        end = true;
                    }
                    break;
            }
            return end;
        }

        /// <summary>
        /// 強制停止
        /// </summary>
        public override void Stop()
        {
            m_State = STATE.NONE;
        }
        /// <summary>
        /// リセット
        /// </summary>
        public override void Reset()
        {
            Stop();
        }
    };
}
