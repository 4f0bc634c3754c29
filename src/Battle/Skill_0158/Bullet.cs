/*
 * Runs a bullet skill that lets zero or one card whose chara ID matches TARGET_CHARA_ID be taken
 * from the current player's drop pile through a DropToHand flow. Start moves the state from NONE
 * to DROP_TO_HAND_IN, and the first Update finishes straight away when the drop pile is empty.
 * Otherwise the side for which IsActiveTurnPlayer holds configures and starts the selection, while
 * the other side waits in CONNECT_WAITING for a SKILL log and replays its count and indexes. When
 * the flow ends, the side whose log IsPlayPlayerLog accepts stores the selection in
 * PlayLogInfo.Param and adds the log, and END reports completion on the next Update.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0158
{
    public class Bullet : DefaultBullet
    {
        //=======================================================
        public enum SKILL_PARAM_0158
        {
            /// <summary>
            /// Slot 3 holds the count and the indexes start at slot 4; with MaxNum of SELECT_NUM
            /// (1), at most Param[4] is used.
            /// </summary>
            SELECT_DROP_NUM = 3, //選択したドロップの枚数
            SELECT_DROP_INDEX = 4,
        };

        private enum STATE
        {
            NONE,
            DROP_TO_HAND_IN,
            DROP_TO_HAND,

            CONNECT_WAITING,//通信待ち

            END,
        };

        //=======================================================
        //定数
        //-------------------------------------------------------
        private const int SELECT_NUM = 1;

        //=======================================================
        //プライベート変数

        //----------------------------
        //状態
        private STATE m_State;

        //----------------------------
        private readonly string[] TARGET_CHARA_ID =
        {
            "メタルクウラ",
        };


        //----------------------------
        //クラス
        private DropToHand m_DropToHand = new DropToHand();

        //=======================================================
        //メソッド

        public Bullet()
            : base()
        {

        }

        //-----------------------------------------------------------------------
        //生成
        //-----------------------------------------------------------------------
        public static SkillBase Create()
        {
            return new Bullet();
        }

        protected override bool IsSkillExecute()
        {

            if (!IsBulletSkill(StateInfo))
            {
                return false;
            }

            return true;
        }

        protected override bool IsPlayEffectState()
        {
            // True only from Start until the first Update, which leaves DROP_TO_HAND_IN on every
            // branch.
            return m_State == STATE.DROP_TO_HAND_IN;
        }

        //-----------------------------------------------------------------------
        // 実行可能状態か返す
        //-----------------------------------------------------------------------
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {

            // Only a skill still at NONE can execute; after Stop it stays at END until Reset.
            if (m_State == STATE.NONE)
            {
                //バトルスキルから発動ではない場合
                if (!IsBulletSkill(state_info))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        //-----------------------------------------------------------------------
        // 実行開始
        //-----------------------------------------------------------------------
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {

            if (m_State == STATE.NONE)
            {
                m_State = STATE.DROP_TO_HAND_IN;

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

                case STATE.DROP_TO_HAND_IN:
                    {
                        // The pile checked is the current player's, not the target's. An empty
                        // pile ends the skill with no selection and no log added.
                        if (current_player.DropCard.Count > 0)
                        {


                            Field.Instance.m_FieldUI.FadeOut(null, 0.2f);

                            // The flow object is kept across activations, so its selection types
                            // are cleared before they are set again.
                            m_DropToHand.TypeClear();

                            //プレイヤーのカードを選ぶ
                            bool is_second = IsActiveTurnPlayer(StateInfo, current_player);

                            if (is_second)
                            {

                                PlayLogInfo = new PlayLogInfo(StateInfo);
                                PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;


                                // NUM_MIN_MAX with a range of 0 to SELECT_NUM lets the chooser
                                // take one matching card or none.
                                m_DropToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                                m_DropToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);

                                m_DropToHand.SelectCardListFlow.MinNum = 0;
                                m_DropToHand.SelectCardListFlow.MaxNum = SELECT_NUM;

                                // Every entry of TARGET_CHARA_ID is registered as a target with a
                                // second argument of 1; with the single listed entry, the loop
                                // runs once.
                                for (int i = 0; i < TARGET_CHARA_ID.Length; ++i)
                                {
                                    m_DropToHand.SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID[i], 1);
                                }

                                m_DropToHand.StartFlow(is_second, current_player, target_player);
                                m_State = STATE.DROP_TO_HAND;

                            }
                            else
                            {
                                // This side starts no flow yet; it waits for a SKILL log instead.
                                m_State = STATE.CONNECT_WAITING;
                            }
                        }
                        else
                        {
                            m_State = STATE.END;
                        }
                    }
                    break;


                case STATE.CONNECT_WAITING:
                    {

                        // Outside PvP, each Update spent waiting adds a SKILL log for the current
                        // player with a count of 0, which the code below replays as taking
                        // nothing.
                        if (!Setting.Instance.m_IsPvp)
                        {
                            PlayLogInfo info = new PlayLogInfo(StateInfo.Clone());
                            info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                            info.LogType = PlayLogInfo.TYPE.SKILL;
                            info.Param[(int)SKILL_PARAM_0158.SELECT_DROP_NUM] = 0;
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
                            // Any received log stops the clock, but only a SKILL log moves the
                            // skill on; other types go to phase.CommonPlayLogSetting, and the wait
                            // continues.
                            ChessClock.Instance.StopTime();
                            if (log.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = log;

                                // A count of 0 adds no indexes, and a count of 1 reads Param[4].
                                int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0158.SELECT_DROP_NUM];
                                m_DropToHand.m_SelectNum = select_num;
                                for (int i = 0; i < select_num; i++)
                                {
                                    m_DropToHand.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0158.SELECT_DROP_INDEX + i]);
                                }

                                // Passing false makes the flow replay the received indexes rather
                                // than ask for a choice.
                                m_DropToHand.StartFlow(false, current_player, target_player);
                                m_State = STATE.DROP_TO_HAND;
                            }
                            else
                            {
                                phase.CommonPlayLogSetting(log);
                            }
                        }

                    }
                    break;

                case STATE.DROP_TO_HAND:
                    {

                        if (m_DropToHand.UpdateFlow(phase, StateInfo, Info))
                        {
                            int select_num = m_DropToHand.m_SelectNum;

                            // The count and indexes are written and the log is added only when
                            // IsPlayPlayerLog accepts PlayLogInfo.
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0158.SELECT_DROP_NUM] = select_num;

                                for (int i = 0; i < select_num; i++)
                                {
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0158.SELECT_DROP_INDEX + i] = m_DropToHand.m_SelectIndex[i];
                                }

                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }


                            m_State = STATE.END;
                        }


                    }
                    break;

                case STATE.END:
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
            // Stop finishes the skill instead of rearming it; Reset is what returns it to NONE.
            m_State = STATE.END;
        }

        //-----------------------------------------------------------------------
        // リセット
        //-----------------------------------------------------------------------
        public override void Reset()
        {
            m_State = STATE.NONE;
        }
    }
}
