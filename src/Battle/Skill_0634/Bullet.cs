/*
 * Runs a card skill as a per-frame state machine. When IsBulletSkill accepts the state, the turn
 * player confirms, discards one hand card, and may then pick up to one deck card matching a fixed
 * target id to put into battle. IsExecute arms the skill by moving NONE to BULLET_EXEC. Start
 * sends the active turn player to the interactive FADE path and the other side to CONNECT_WAITING,
 * where choices are replayed from the play log. Update moves one step per call and returns true
 * once END is reached. Every choice goes into PlayLogInfo.Param slots named by SKILL_PARAM_0634,
 * so HandToDrop and DeckToBattle can run either interactively or from a received log.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0634
    {
        public class Bullet : DefaultBullet
        {
            /// <summary>
            /// Slot indices into PlayLogInfo.Param, numbered consecutively from 3: confirm 3, hand
            /// 4, deck count 5, deck index 6, drop count 7, drop index 8. The index loops in Update
            /// write at base + i, so each list fills consecutive slots starting at its base.
            /// </summary>
            public enum SKILL_PARAM_0634
            {
                SELECT_CONFIRM = 3,
                SELECT_HAND_INDEX,
                SELECT_DECK_NUM,
                SELECT_DECK_INDEX,
                SELECT_DROP_NUM,
                SELECT_DROP_INDEX
            };

            /// <summary>
            /// Values stored in the SELECT_CONFIRM slot: NO is 0 and YES is 1. The literal 0
            /// written in CONNECT_WAITING therefore means NO.
            /// </summary>
            enum SELECT_TYPE
            {
                NO,   //NO
                YES,  //YES
            };

            /// <summary>
            /// Update has no case for CONFIRM_WAIT. While that step is active, Update does nothing
            /// and returns false until a confirm-button callback moves the state on.
            /// </summary>
            enum STATE
            {
                NONE,
                BULLET_PLACE,
                BULLET_EXEC,
                FADE,
                CONFIRM,
                CONFIRM_WAIT,
                HAND_DROP_IN,
                HAND_DROP,
                DECK_TO_BATTLE,
                CONNECT_WAITING,
                CANCEL,
                END,
            };

            /// <summary>
            /// IsSkillExecute passes only while the current player has at most this many character
            /// cards. For example, 3 cards pass and 4 fail.
            /// </summary>
            const int PLACE_BORDER_NUM = 3;

            /// <summary>
            /// Used twice: as the minimum hand size in IsSkillExecute and as MaxNum for the deck
            /// selection list, so 0 or 1 card can be chosen.
            /// </summary>
            const int SELECT_NUM = 1;

            STATE m_State;

            /// <summary>
            /// Assigned in Start and read by IsSkillExecute, which therefore relies on Start having
            /// run first.
            /// </summary>
            Player m_CurrentPlayer;

            /// <summary>
            /// Passed to the deck selection list through AddTargetID, so only cards matching this
            /// id are offered.
            /// </summary>
            readonly string TARGET_SYS_ID = "635";

            /// <summary>
            /// Kept across Update calls so its flow state persists between frames. It is restarted
            /// by StartFlow on both the interactive path and the replay path.
            /// </summary>
            HandToDrop m_HandToDrop = new HandToDrop();

            /// <summary>
            /// Cleared with TypeClear before each use, then configured either as a selection list
            /// or with indices taken from the log.
            /// </summary>
            DeckToBattle m_DeckToBattle = new DeckToBattle();

            public static SkillBase Create()
            {
                return new Bullet();
            }

            /// <summary>
            /// Requires three conditions: the bullet trigger applies, the current player has no
            /// more than PLACE_BORDER_NUM character cards, and the hand holds at least SELECT_NUM
            /// cards.
            /// </summary>
            protected override bool IsSkillExecute()
            {
                if (IsBulletSkill(StateInfo) == false) return false;

                if (m_CurrentPlayer.CharacterCard.Count > PLACE_BORDER_NUM) return false;

                if (m_CurrentPlayer.HandCard.Count < SELECT_NUM) return false;

                return true;
            }

            //スキル効果演出中
            protected override bool IsPlayEffectState()
            {
                // Reports the effect as playing during the single FADE step, or during the whole
                // time spent polling in CONNECT_WAITING.
                return m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING;
            }

            /// <summary>
            /// In NONE, checks the trigger and arms the skill by moving to BULLET_EXEC. In
            /// BULLET_EXEC it keeps returning true. In every later state it returns false, so a
            /// running skill is not re-triggered.
            /// </summary>
            public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
            {
                if (m_State == STATE.NONE)
                {
                    if (IsBulletSkill(state_info) == false) return false;
                    m_State = STATE.BULLET_EXEC;
                }
                else if (m_State == STATE.BULLET_EXEC)
                {
                    return true;
                }
                else
                {
                    return false;
                }

                return true;
            }

            public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
            {
                // Stored before the state check, so IsSkillExecute sees the player even when Start
                // returns false.
                m_CurrentPlayer = current_player;

                if (m_State == STATE.BULLET_EXEC)
                {
                    // Only the active turn player drives the UI. The opponent waits in
                    // CONNECT_WAITING for that player's log.
                    m_State = IsActiveTurnPlayer(StateInfo, current_player) ? STATE.FADE : STATE.CONNECT_WAITING;

                    return true;
                }
                else
                {
                    return false;
                }
            }


            /// <summary>
            /// Advances at most one step per call and returns true only in END. Button callbacks
            /// registered in CONFIRM change m_State outside this method.
            /// </summary>
            public override bool Update( PhaseBase phase, Player current_player, Player target_player )
            {
                bool result = false;

                switch (m_State)
                {
                    case STATE.FADE:
                        {
                            // Disables the next button and fades in, then creates a fresh SKILL
                            // log from StateInfo. That log collects every later choice.
                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);

                            Field.Instance.m_FieldUI.FadeIn();

                            PlayLogInfo = new PlayLogInfo(StateInfo);
                            PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                            m_State = STATE.CONFIRM;
                        }
                        break;

                    case STATE.CONFIRM:
                        {
                            // Shows the confirm window, starts the chess clock if it is stopped,
                            // and registers both callbacks before moving to CONFIRM_WAIT. Nothing
                            // advances until a button is pressed.
                            Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_Confirm"));
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                            Field.Instance.m_FieldUI.SetConfirmButtonActive(true);

                            if (ChessClock.Instance.IsStop())
                            {// 時計作動
                                ChessClock.Instance.CountStart(Info.PlayerType);
                            }

                            // Decline: stops the clock, fades out and moves to CANCEL. The NO
                            // result is logged on the next Update.
                            Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() =>
                                {
                                    ChessClock.Instance.StopTime();

                                    Field.Instance.m_FieldUI.FadeOut(null);

                                    m_State = STATE.CANCEL;
                                }
                            );

                            // Accept: records YES but does not add the log yet. The log is sent
                            // only in DECK_TO_BATTLE, once the hand and deck choices are stored in
                            // it. StartFlow(true) lets this player pick the hand card.
                            Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() =>
                                {
                                    ChessClock.Instance.StopTime();

                                    PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;

                                    m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                                    m_HandToDrop.StartFlow(true);

                                    m_State = STATE.HAND_DROP_IN;

                                }
                            );

                            m_State = STATE.CONFIRM_WAIT;
                        }
                        break;


                    case STATE.HAND_DROP_IN:
                        {
                            // Hides the confirm buttons one step before the hand flow starts being
                            // polled.
                            Field.Instance.m_FieldUI.SetConfirmButtonActive(false);

                            m_State = STATE.HAND_DROP;
                            break;
                        }

                    case STATE.HAND_DROP:
                        // UpdateFlow returns true once the hand card has been dropped.
                        if (m_HandToDrop.UpdateFlow(Info, current_player))
                        {
                            // Only the player who owns the log writes the chosen hand index. The
                            // replaying side already received that index from the log.
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                            }

                            Field.Instance.m_FieldUI.FadeOut(null);

                            //デッキからバトルへ出す処理
                            m_DeckToBattle.TypeClear();
                            // Picks between interactive selection and replay. It uses the same
                            // turn-player test that Start used to choose FADE or CONNECT_WAITING.
                            bool is_exec_player = IsActiveTurnPlayer(StateInfo, current_player);
                            if (is_exec_player)
                            {
                                PhaseBase.SelectCardListFlow select_card_list_flow = m_DeckToBattle.SelectCardListFlow;
                                // Two select types are set: a count range of MinNum to MaxNum (0
                                // to 1), and a filter on TARGET_SYS_ID.
                                select_card_list_flow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                                select_card_list_flow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
                                select_card_list_flow.MinNum = 0;
                                select_card_list_flow.MaxNum = SELECT_NUM;
                                select_card_list_flow.AddTargetID(TARGET_SYS_ID);
                            }
                            else
                            {
                                // Replay rebuilds the selection from the log. For example, deck
                                // count 1 with slot 6 holding 12 adds index 12; drop count 0 adds
                                // no drop indices.
                                int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_DECK_NUM];
                                m_DeckToBattle.m_SelectNum = select_num;
                                for (int i = 0; i < select_num; i++)
                                {
                                    m_DeckToBattle.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_DECK_INDEX + i]);
                                }

                                int drop_num = PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_DROP_NUM];
                                for (int i = 0; i < drop_num; i++)
                                {
                                    m_DeckToBattle.AddDropIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_DROP_INDEX + i]);
                                }
                            }
                            // Started on both paths. is_exec_player decides whether the player
                            // selects cards or the stored indices are applied.
                            m_DeckToBattle.StartFlow(is_exec_player, current_player, target_player);

                            m_State = STATE.DECK_TO_BATTLE;
                        }
                        break;

                    case STATE.DECK_TO_BATTLE:
                        {
                            //選択リストが正常に終了していない場合
                            if (Field.Instance.m_FieldUI.IsFadeActive()) break;

                            // Once the flow finishes, the log owner stores the deck count and
                            // indices, and the drop count and indices. It then adds a single log
                            // that also carries the confirm and hand choices.
                            if (m_DeckToBattle.UpdateFlow(phase, StateInfo, Info))
                            {
                                if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                                {
                                    //山札からバトルへ出す結果を格納
                                    int select = m_DeckToBattle.m_SelectNum;
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_DECK_NUM] = select;
                                    for (int i = 0; i < select; i++)
                                    {
                                        //プレイログ格納
                                        PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_DECK_INDEX + i] = m_DeckToBattle.m_SelectIndex[i];
                                    }
                                    int drop = m_DeckToBattle.m_DropNum;
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_DROP_NUM] = drop;
                                    for (int i = 0; i < drop; i++)
                                    {
                                        //プレイログ格納
                                        PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_DROP_INDEX + i] = m_DeckToBattle.m_DropIndex[i];
                                    }

                                    PlayLog.Instance.AddLog(PlayLogInfo);
                                }

                                m_State = STATE.END;
                            }
                            break;
                        }


                    // Entered by the non-turn side. It runs on every Update until a log arrives.
                    case STATE.CONNECT_WAITING:
                        {
                            // Outside PvP, a SKILL log with SELECT_CONFIRM 0 (NO) is added before
                            // polling.
                            if(Setting.Instance.m_IsPvp == false)
                            {
                                //非対戦の場合プレイログ格納処理
                                PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
                                log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                                log.LogType = PlayLogInfo.TYPE.SKILL;
                                log.Param[(int)SKILL_PARAM_0634.SELECT_CONFIRM] = 0;
                                PlayLog.Instance.AddLog(log);
                            }

                            if (ChessClock.Instance.IsStop())
                            {// 時計作動
                                ChessClock.Instance.CountStart(Info.PlayerType);
                            }

                            
                            // A null result means nothing has arrived yet, so the state stays and
                            // polling repeats on the next Update.
                            PlayLogInfo log_wait = PlayLog.Instance.GetLog();
                            if(log_wait != null)
                            {
                                ChessClock.Instance.StopTime();

                                if (log_wait.LogType == PlayLogInfo.TYPE.SKILL)
                                {
                                    // On YES, the received log becomes PlayLogInfo and its hand
                                    // index is preloaded. The hand flow then starts
                                    // non-interactively, and HAND_DROP later reads the deck
                                    // choices from the same log.
                                    if (log_wait.Param[(int)SKILL_PARAM_0634.SELECT_CONFIRM] == (int)SELECT_TYPE.YES)
                                    {
                                        PlayLogInfo = log_wait;

                                        m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_HAND_INDEX];

                                        m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                                        m_HandToDrop.StartFlow(false);

                                        m_State = STATE.HAND_DROP_IN;

                                    }
                                    else
                                    {
                                        m_State = STATE.END;
                                    }
                                }
                                else
                                {
                                    // Logs that are not SKILL logs are handed to the phase. The
                                    // state is unchanged, so polling continues.
                                    phase.CommonPlayLogSetting(log_wait);
                                }
                            }
                            break;
                        }



                    // Reached only from the red button. It hides the confirm UI and logs NO before
                    // ending.
                    case STATE.CANCEL:
                        {
                            Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                            PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
                            PlayLog.Instance.AddLog(PlayLogInfo);

                            m_State = STATE.END;
                        }

                        break;

                    case STATE.END:
                        // Keeps returning true on every call until Reset moves the state back to
                        // NONE.
                        result = true;
                        break;
                }

                return result;
            }

            public override void Stop()
            {
                // Forces END, so the next Update returns true without running any further steps.
                m_State = STATE.END;
            }

            public override void Reset()
            {
                // Returns to NONE so IsExecute can arm the skill again.
                m_State = STATE.NONE;
            }
        }
    }
}
