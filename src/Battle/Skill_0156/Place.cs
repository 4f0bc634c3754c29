/*
 * Runs a place skill for a current player whose hero card's feature passes
 * CardTable.IsFeatureOozaru. A DeckToEnergy flow handles the choice of deck cards. IsExecute
 * advances the state from NONE to PLACE_EXEC, and Start branches on IsActiveTurnPlayer. Update
 * then either configures the selection locally or waits in CONNECT_WAITING for a SKILL log and
 * replays the indexes it carries. After the flow ends, the side whose log IsPlayPlayerLog accepts
 * writes the count and indexes into PlayLogInfo.Param and adds the log, in the same slot layout
 * the replay branch reads.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0156
{
    public class Place : DefaultPlace
    {
        //=======================================================
        public enum SKILL_PARAM_0156
        {
            /// <summary>
            /// Slot 3 holds the count and slots 4 to 8 hold up to five indexes, matching MaxNum of
            /// 5; a count of n uses slots 4 through 3 + n.
            /// </summary>
            SELECT_DECK_NUM = 3, //選択したデッキの枚数
            SELECT_DECK_INDEX_1 = 4, //選択したデッキの1枚目のインデックス
            SELECT_DECK_INDEX_2 = 5, //選択したデッキの2枚目のインデックス
            SELECT_DECK_INDEX_3 = 6, //選択したデッキの3枚目のインデックス
            SELECT_DECK_INDEX_4 = 7, //選択したデッキの4枚目のインデックス
            SELECT_DECK_INDEX_5 = 8, //選択したデッキの5枚目のインデックス
        };

        private enum STATE
        {
            NONE,
            PLACE,
            PLACE_EXEC,
            DECK_TO_ENERGY_IN,
            CONNECT_WAITING,
            DECK_TO_ENERGY,
            EXEC,
        };

       

        //=======================================================
        //定数
        //-------------------------------------------------------
        private const int HEAD_DRAW_NUM = 5;

        //=======================================================
        //プライベート変数

        //----------------------------
        //状態
        private STATE m_State;
        /// <summary>
        /// Set in Start and read by IsSkillExecute for the hero feature check.
        /// </summary>
        private Player m_CurrentPlayer;

        //----------------------------
        //クラス
        private DeckToEnergy m_DeckToEnergy = new DeckToEnergy();



        //=======================================================
        //メソッド

        public Place()
            : base()
        {

        }

        //-----------------------------------------------------------------------
        //生成
        //-----------------------------------------------------------------------
        public static SkillBase Create()
        {
            return new Place();
        }
        protected override bool IsSkillExecute()
        {

            //バトルスキルから発動ではない場合
            if (!IsPlaceSkill(StateInfo))
            {
                return false;
            }

            //自身のキャラクターが対象のキャラではない場合
            if (!CardTable.IsFeatureOozaru(m_CurrentPlayer.HeroCard.FeatureID))
            {
                return false;
            }

            return true;
        }

        protected override bool IsPlayEffectState()
        {
            return true;
        }

        //-----------------------------------------------------------------------
        // 実行可能状態か返す
        //-----------------------------------------------------------------------
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {

            if (m_State == STATE.NONE)
            {
                //バトルスキルから発動ではない場合
                if (!IsPlaceSkill(state_info))
                {
                    return false;
                }

                // PLACE is stored before the hero check. If that check fails, the state stays at
                // PLACE, where neither branch below matches, and IsExecute keeps returning false
                // until Stop or Reset sets NONE.
                m_State = STATE.PLACE;

                //自身のキャラクターが対象のキャラではない場合
                if (!CardTable.IsFeatureOozaru(current_player.HeroCard.FeatureID))
                {
                    return false;
                }

                m_State = STATE.PLACE_EXEC;
                return true;
            }
            else if (m_State == STATE.PLACE_EXEC)
            {
                // Once accepted, repeated calls keep returning true until Start moves the state
                // on.
                return true;
            }

            return false;
        }

        //-----------------------------------------------------------------------
        // 実行開始
        //-----------------------------------------------------------------------
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {

            m_CurrentPlayer = current_player;

            if (m_State == STATE.PLACE_EXEC)
            {
                // The side for which IsActiveTurnPlayer holds makes the choice itself; the other
                // side waits for a log carrying that choice.
                m_State = IsActiveTurnPlayer(StateInfo, current_player) ? STATE.DECK_TO_ENERGY_IN : STATE.CONNECT_WAITING;

                return true;
            }

            return false;
        }

        //-----------------------------------------------------------------------
        // 更新
        //-----------------------------------------------------------------------
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {

            bool is_end = false;

            switch (m_State)
            {

                case STATE.DECK_TO_ENERGY_IN:
                    {

                        //初期化
                        m_DeckToEnergy.TypeClear();

                        //プレイヤーのカードを選ぶ
                        bool is_second = IsActiveTurnPlayer(StateInfo, current_player);

                        // This is the same test as in Start, so a side that arrives here from
                        // CONNECT_WAITING takes the replay branch below.
                        if (is_second)
                        {

                            // A fresh log is created so the selection can be written into its
                            // Param slots once the flow finishes.
                            PlayLogInfo = new PlayLogInfo(StateInfo);
                            PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                            // The selection is configured with HEAD_DRAW and a HeadDrawNum of
                            // HEAD_DRAW_NUM (5), a count range from 0 to 5, and a feature filter.
                            m_DeckToEnergy.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
                            m_DeckToEnergy.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                            m_DeckToEnergy.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_FEATURE);

                            m_DeckToEnergy.SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;

                            m_DeckToEnergy.SelectCardListFlow.MinNum = 0;
                            m_DeckToEnergy.SelectCardListFlow.MaxNum = 5;


                            // Only cards carrying this feature ID pass the TARGET_FEATURE filter.
                            m_DeckToEnergy.SelectCardListFlow.AddTargetFeatureID("大猿");

                        }
                        else
                        {
                            // Replay path: the count and indexes come from the log adopted in
                            // CONNECT_WAITING. For example, a count of 2 reads Param[4] and
                            // Param[5].
                            int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0156.SELECT_DECK_NUM];

                            m_DeckToEnergy.m_SelectNum = select_num;
                            for (int i = 0; i < select_num; i++)
                            {
                                m_DeckToEnergy.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0156.SELECT_DECK_INDEX_1 + i]);
                            }
                        }

                        m_DeckToEnergy.StartFlow(is_second, current_player, target_player);

                        m_State = STATE.DECK_TO_ENERGY;
                    }
                    break;

                case STATE.CONNECT_WAITING:
                    {

                        // Outside PvP, each Update spent in this state adds a SKILL log for the
                        // current player with a count of 0, which the replay branch reads as no
                        // cards chosen.
                        if (!Setting.Instance.m_IsPvp)
                        {
                            PlayLogInfo info = new PlayLogInfo(StateInfo.Clone());
                            info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                            info.LogType = PlayLogInfo.TYPE.SKILL;
                            info.Param[(int)SKILL_PARAM_0156.SELECT_DECK_NUM] = 0;
                            PlayLog.Instance.AddLog(info);
                        }



                        //プレイヤーの処理を待つ
                        if (ChessClock.Instance.IsStop())
                        {
                            ChessClock.Instance.CountStart(Info.PlayerType);
                        }
                        PlayLogInfo log = PlayLog.Instance.GetLog();
                        if (log != null)
                        {
                            // Any received log stops the clock, but only a SKILL log ends the
                            // wait. Other types go to phase.CommonPlayLogSetting, and polling
                            // continues on the next Update.
                            ChessClock.Instance.StopTime();
                            if (log.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = log;

                                // Returning to DECK_TO_ENERGY_IN replays the selection from this
                                // log, because IsActiveTurnPlayer is still false for this side.
                                m_State = STATE.DECK_TO_ENERGY_IN;
                            }
                            else
                            {
                                phase.CommonPlayLogSetting(log);
                            }
                        }



                    }
                    break;

                case STATE.DECK_TO_ENERGY:
                    {


                        if (m_DeckToEnergy.UpdateFlow(phase, StateInfo, Info))
                        {
                            // The selection is recorded only when IsPlayPlayerLog accepts the log,
                            // and it goes into the same slots the replay branch reads.
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                int select_num = m_DeckToEnergy.m_SelectNum;
                                PlayLogInfo.Param[(int)SKILL_PARAM_0156.SELECT_DECK_NUM] = select_num;
                                for (int i = 0; i < select_num; i++)
                                {
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0156.SELECT_DECK_INDEX_1 + i] = m_DeckToEnergy.m_SelectIndex[i];
                                }

                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }


                            // EXEC makes the next Update return true.
                            m_State = STATE.EXEC;
                        }


                    }
                    break;

                case STATE.EXEC:
                    {
                        is_end = true;
                    }
                    break;
            }

            return is_end;
        }

        //-----------------------------------------------------------------------
        // 中断
        //-----------------------------------------------------------------------
        public override void Stop()
        {
            // Stop returns to NONE rather than a finished state, so the skill can pass IsExecute
            // again right away.
            m_State = STATE.NONE;
        }

        //-----------------------------------------------------------------------
        // リセット
        //-----------------------------------------------------------------------
        public override void Reset()
        {
            Stop();
        }

        //-----------------------------------------------------------------------
        // スキル終了時に呼ばれる
        //-----------------------------------------------------------------------
        public override void AlreadyDone()
        {
            // Forcing EXEC makes the next Update report completion, whatever step the flow had
            // reached.
            m_State = STATE.EXEC;
        }
    }
}
