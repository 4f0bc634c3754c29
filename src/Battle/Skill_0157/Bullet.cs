/*
 * Runs a bullet skill in which one of the target player's bullet cards with cost at most
 * TARGET_LEVEL_BORDER is chosen and passed to a BulletToEnergy flow in BREAK mode. Start moves the
 * state from NONE to BULLET_BREAK_IN. The first Update ends at once if the target has no bullets;
 * otherwise it configures the choice locally or moves to CONNECT_WAITING to wait for a SKILL log.
 * The count and indexes travel in PlayLogInfo.Param: the choosing side writes them, and the
 * waiting side reads them before starting the same flow in replay mode. When the flow finishes,
 * every target bullet card is set back to the Default layer, and END reports completion on the
 * next Update.
 */
using UnityEngine;
using Battle;


namespace Battle.Skill_0157
{
    public class Bullet : DefaultBullet
    {

        //=======================================================
        public enum SKILL_PARAM_0157
        {
            /// <summary>
            /// Slot 3 holds the count and the indexes run upward from slot 4, so a count of 1 uses
            /// only Param[4].
            /// </summary>
            SELECT_BULLET_NUM = 3, //選択したバレットの枚数
            SELECT_BULLET_INDEX = 4,
        };

        private enum STATE
        {
            NONE,
            BULLET_BREAK_IN,
            BULLET_BREAK,

            CONNECT_WAITING,//通信待ち

            END,
        };

        //=======================================================
        //定数
        //-------------------------------------------------------
        //対象とするバレットのLv
        private const int TARGET_LEVEL_BORDER = 3;

        private const int BREAK_NUM = 1;

        //=======================================================
        //プライベート変数

        //----------------------------
        //状態
        private STATE m_State;


        //----------------------------
        //クラス
        private BulletToEnergy m_BulletToBreak = new BulletToEnergy();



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
            // True only between Start and the first Update, which leaves BULLET_BREAK_IN on every
            // branch.
            return m_State == STATE.BULLET_BREAK_IN;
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
                m_State = STATE.BULLET_BREAK_IN;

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

                case STATE.BULLET_BREAK_IN:
                    {

                        // If the target has no bullets, the skill skips both selection and
                        // waiting, logs nothing and finishes on the next Update.
                        if (target_player.BulletCard.Count > 0)
                        {
                            Field.Instance.m_FieldUI.FadeOut(null, 0.2f);

                            // The flow object lives as long as the skill, so its selection types
                            // are cleared before each activation configures them again.
                            m_BulletToBreak.TypeClear();

                            bool is_second = IsActiveTurnPlayer(StateInfo, current_player);

                            if (is_second)
                            {
                                PlayLogInfo = new PlayLogInfo(StateInfo);
                                PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                                // Counts the target bullets at or below the cost border; for costs
                                // 2, 3 and 5 the count is 2.
                                int target_level_num = 0;
                                for (int i = 0; i < target_player.BulletCard.Count; ++i) {
                                    if (target_player.BulletCard[i].Cost <= TARGET_LEVEL_BORDER) {
                                        target_level_num += 1;
                                    }
                                }
                                
                                m_BulletToBreak.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                                m_BulletToBreak.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL);
                                
                                // Requires exactly one card when any bullet qualifies and zero
                                // otherwise. For costs 4 and 6 the count is 0, so NeedNum is 0.
                                m_BulletToBreak.SelectCardListFlow.NeedNum = (target_level_num >= 1) ? 1 : target_level_num;
                                
                                m_BulletToBreak.SelectCardListFlow.TargetLevelBorder = TARGET_LEVEL_BORDER;
                                
                                m_BulletToBreak.StartFlow(is_second, current_player, target_player, SelectCardToEnergy.TYPE.BREAK);

                                m_State = STATE.BULLET_BREAK;
                            }
                            else
                            {
                                // This side neither configures nor starts the flow here; it does
                                // so in CONNECT_WAITING from the indexes it receives.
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
                        // player with a count of 0, which the code below reads back as no indexes.
                        if (!Setting.Instance.m_IsPvp)
                        {
                            PlayLogInfo info = new PlayLogInfo(StateInfo.Clone());
                            info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                            info.LogType = PlayLogInfo.TYPE.SKILL;
                            info.Param[(int)SKILL_PARAM_0157.SELECT_BULLET_NUM] = 0;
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
                            // Any received log stops the clock; only a SKILL log carries the
                            // selection forward.
                            ChessClock.Instance.StopTime();
                            if (log.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = log;
                                //選択済みの値を反映
                                int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0157.SELECT_BULLET_NUM];
                                m_BulletToBreak.m_SelectNum = select_num;
                                for (int i = 0; i < select_num; i++)
                                {
                                    m_BulletToBreak.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0157.SELECT_BULLET_INDEX + i]);
                                }

                                // Passing false makes the flow replay the received indexes instead
                                // of asking for a choice, and the BREAK type matches the choosing
                                // side.
                                m_BulletToBreak.StartFlow(false, current_player, target_player, SelectCardToEnergy.TYPE.BREAK);

                                m_State = STATE.BULLET_BREAK;
                            }
                            else
                            {
                                // Logs of other types go to the phase, and the wait continues on
                                // the next Update.
                                phase.CommonPlayLogSetting(log);
                            }
                        }



                    }
                    break;

                case STATE.BULLET_BREAK:
                    {
                        if (m_BulletToBreak.UpdateFlow(phase, StateInfo, Info))
                        {
                            // The count is read on both sides, but it is written out only when
                            // IsPlayPlayerLog accepts the log.
                            int select_num = m_BulletToBreak.m_SelectNum;

                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0157.SELECT_BULLET_NUM] = select_num;

                                for (int i = 0; i < select_num; i++)
                                {
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0157.SELECT_BULLET_INDEX + i] = m_BulletToBreak.m_SelectIndex[i];
                                }

                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }

                            // Once the flow is done, every target bullet card is set back to the
                            // Default layer, whichever side ran the flow.
                            for (int i = 0; i < target_player.BulletCard.Count; ++i) {
                                target_player.BulletCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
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
            // Stop ends the skill at once; only Reset returns it to NONE for another activation.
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
