/*
 * Runs an automatic skill when a character card in battle ends its attack. After confirming, the
 * owner sends one life card to drop, discards one hand card, sends this card from battle to drop,
 * and may return up to two drop cards to battle. Those cards are filtered by a character id list
 * and a total cost of SELECT_TOTAL_COST. Start sends the active turn player to the interactive
 * FADE path and the other side to CONNECT_WAITING, which replays a received log. Update moves one
 * step per call and stores choices in SKILL_PARAM_0636 slots, and Stop returns to NONE.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0636
    {
        public class Automatic : SkillBase
        {
            /// <summary>
            /// Slot indices into PlayLogInfo.Param: confirm 3, hand 4, character count 5, character
            /// indices 6 and 7, drop count 8, drop indices 9 and 10. The loops write at base + i,
            /// so two picks fill slots 6 and 7.
            /// </summary>
            public enum SKILL_PARAM_0636
            {
                SELECT_CONFIRM = 3,
                SELECT_HAND_INDEX,
                SELECT_CHARACTER_NUM,
                SELECT_CHARACTER_INDEX_1,
                SELECT_CHARACTER_INDEX_2,
                SELECT_DROP_NUM,
                SELECT_DROP_INDEX_1,
                SELECT_DROP_INDEX_2
            };

            /// <summary>
            /// Values stored in SELECT_CONFIRM: NO is 0 and YES is 1.
            /// </summary>
            enum SELECT_TYPE
            {
                NO,   //NO
                YES,  //YES
            };

            //ステート
            protected enum STATE
            {
                NONE,
                ATTACK_END,
                FADE,
                CONFIRM,
                CONFIRM_WAIT,
                LIFE_DROP_IN,
                LIFE_DROP,
                HAND_DROP,
                THIS_DROP,
                DROP_TO_BATTLE,
                CONNECT_WAITING,
                CLOSE,
                END,
            };

            /// <summary>
            /// Given to the drop selection list as TotalCost, together with the TARGET_TOTAL_COST
            /// select type.
            /// </summary>
            const int SELECT_TOTAL_COST = 4;

            /// <summary>
            /// MaxNum for the drop selection, which matches the two character index slots.
            /// </summary>
            const int SELECT_NUM = 2;

            STATE m_State;

            /// <summary>
            /// Each id is added to the selection filter with a count of 1 through AddTargetCharaID.
            /// </summary>
            readonly string[] TARGET_CARD_CHARAID = { "トランクス", "孫悟天" };

            /// <summary>
            /// Started with 1, so one life card is moved on both the interactive path and the
            /// replay path.
            /// </summary>
            LifeToDrop m_LifeToDrop = new LifeToDrop();

            HandToDrop m_HandToDrop = new HandToDrop();

            /// <summary>
            /// Moves this skill's own card, found by its index in CharacterCard, from battle to
            /// drop.
            /// </summary>
            BattleToDrop m_ThisToDrop = new BattleToDrop();

            /// <summary>
            /// Cleared with TypeClear before each use, then configured either as a selection list
            /// or with indices taken from the log.
            /// </summary>
            DropToBattle m_DropToBattle = new DropToBattle();

            public static SkillBase Create()
            {
                return new Automatic();
            }

            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.AUTOMATIC;
            }

            //スキル効果演出中
            public override bool IsPlayEffect()
            {
                // Reports the effect as playing during the single FADE step, or during the whole
                // time spent polling in CONNECT_WAITING.
                return m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING;
            }

            /// <summary>
            /// Plays the skill effect on this card's game object with a zero offset.
            /// </summary>
            public override void PlaySkillEffect()
            {
                //effectを再生
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0, 0, 0), 0);
            }

            /// <summary>
            /// In NONE, arms the skill only if the card is in the character position, its attack
            /// has ended and the player holds a hand card. In ATTACK_END it returns true only
            /// during the current battle phase. In every other state it returns true.
            /// </summary>
            public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
            {
                if (m_State == STATE.NONE)
                {
                    if (Info.Position != CardInfo.POSITION.CHARACTER) return false;

                    //戦闘フェイズの場合か
                    if (IsAttackEnd(state_info, current_player, null) == false) return false;

                    //手札を持っているか
                    if (current_player.HandCard.Count < 1) return false;


                    m_State = STATE.ATTACK_END;
                }

                if (m_State == STATE.ATTACK_END)
                {
                    //戦闘フェイズの場合か
                    if (IsCurrentBattlePhase(state_info, current_player, null) == false) return false;

                    return true;
                }

                return true;
            }

            public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
            {
                // Only ATTACK_END starts the skill. Any other state calls Stop, which resets to
                // NONE, and returns false.
                if (m_State == STATE.ATTACK_END)
                {
                    // The active turn player drives the UI, while the opponent waits for that
                    // player's log.
                    m_State = IsActiveTurnPlayer( StateInfo, current_player ) ? STATE.FADE : STATE.CONNECT_WAITING;

                    return true;
                }
                else
                {
                    Stop();

                    return false;
                }
            }


            public override bool Update( PhaseBase phase, Player current_player, Player target_player )
            {
                bool result = false;

                switch (m_State)
                {
                    case STATE.FADE:
                        {

                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
                            Field.Instance.m_FieldUI.FadeIn();


                            // A fresh SKILL log built from StateInfo that collects every choice
                            // made after this point.
                            PlayLogInfo = new PlayLogInfo(StateInfo);
                            PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                            m_State = STATE.CONFIRM;
                        }
                        break;

                    case STATE.CONFIRM:
                        {
                            // Shows the confirm window, starts the clock if it is stopped, and
                            // registers both callbacks. The state then sits in CONFIRM_WAIT, which
                            // has no case, until a button is pressed.
                            Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_Confirm"));
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                            Field.Instance.m_FieldUI.SetConfirmButtonActive(true);

                            if (ChessClock.Instance.IsStop())
                            {// 時計作動
                                ChessClock.Instance.CountStart(Info.PlayerType);
                            }

                            // Decline: logs NO immediately, then CLOSE fades out and hides the
                            // window on the next Update.
                            Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() =>
                                {
                                    ChessClock.Instance.StopTime();

                                    PlayLogInfo.Param[(int)SKILL_PARAM_0636.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
                                    PlayLog.Instance.AddLog(PlayLogInfo);

                                    m_State = STATE.CLOSE;
                                }
                            );

                            // Accept: records YES only. The full log is added after
                            // DROP_TO_BATTLE, or earlier in LIFE_DROP_IN when life is low.
                            Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() =>
                                {
                                    ChessClock.Instance.StopTime();

                                    PlayLogInfo.Param[(int)SKILL_PARAM_0636.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;

                                    m_State = STATE.LIFE_DROP_IN;

                                }
                            );

                            m_State = STATE.CONFIRM_WAIT;
                        }
                        break;

                    case STATE.LIFE_DROP_IN:
                        {
                            // Fades out and hides the confirm UI immediately, with a duration
                            // argument of 0.
                            Field.Instance.m_FieldUI.FadeOut(null, 0);
                            Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                            // With one or no life cards left, the log is added now, before the
                            // life drop, and holds only the YES confirmation.
                            if (current_player.LifeCard.Count <= 1)
                            {
                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }


                            m_LifeToDrop.StartFlow( 1 );
                            m_State = STATE.LIFE_DROP;
                        }
                        break;

                    case STATE.LIFE_DROP:
                        // When the life drop finishes, the screen fades in for the hand discard.
                        if( m_LifeToDrop.UpdateFlow( phase, current_player, target_player ) )
                        {
                            Field.Instance.m_FieldUI.FadeIn();

                            // The log owner picks the hand card interactively. The replaying side
                            // takes the index from slot 4 of the received log.
                            bool is_play_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                            if(!is_play_player)
                            {
                                m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0636.SELECT_HAND_INDEX];
                            }
                            m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                            m_HandToDrop.StartFlow(is_play_player);

                            m_State = STATE.HAND_DROP;
                        }
                        break;

                    case STATE.HAND_DROP:
                        // Once the discard finishes, the log owner stores the chosen hand index.
                        // Then this card is sent to drop by its own index in CharacterCard.
                        if( m_HandToDrop.UpdateFlow( Info, current_player) )
                        {
                            Field.Instance.m_FieldUI.FadeOut(null, 0);
                            //プレイログ格納
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0636.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                            }

                            // The first index argument is this card's position in CharacterCard.
                            // The other arguments are passed through as written.
                            m_ThisToDrop.StartFlow( false , current_player.CharacterCard.IndexOf(Info), StateInfo.IsBattleChange, true, false );

                            m_State = STATE.THIS_DROP;
                        }
                        break;

                    case STATE.THIS_DROP:
                        // Runs after this card has left battle, so the drop list can be built
                        // next.
                        if( m_ThisToDrop.UpdateFlow( Info, current_player) )
                        {
                            //ドロップからバトルへ出す処理
                            m_DropToBattle.TypeClear();
                           
                            // Interactive selection for the log owner, replay otherwise. For
                            // example, a log with count 2 in slot 5 adds the indices stored in
                            // slots 6 and 7.
                            bool is_play_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                            if(is_play_player == true)
                            {
                                PhaseBase.SelectCardListFlow select_card_list_flow = m_DropToBattle.SelectCardListFlow;
                                // Three select types are combined: a count range of 0 to
                                // SELECT_NUM, a character id filter, and a total cost limit.
                                select_card_list_flow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                                select_card_list_flow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                                select_card_list_flow.SetSelectType(SelectCardList.TYPE.TARGET_TOTAL_COST);
                                select_card_list_flow.MinNum = 0;
                                select_card_list_flow.MaxNum  = SELECT_NUM;
                                for (int i = 0; i < TARGET_CARD_CHARAID.Length; i++)
                                {
                                    select_card_list_flow.AddTargetCharaID(TARGET_CARD_CHARAID[i], 1);
                                }
                                select_card_list_flow.TotalCost = SELECT_TOTAL_COST;
                            }
                            else
                            {
                                int select = PlayLogInfo.Param[(int)SKILL_PARAM_0636.SELECT_CHARACTER_NUM];
                                m_DropToBattle.m_SelectNum = select;
                                for (int i = 0; i < select; i++)
                                {
                                    m_DropToBattle.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0636.SELECT_CHARACTER_INDEX_1 + i]);
                                }

                                int drop = PlayLogInfo.Param[(int)SKILL_PARAM_0636.SELECT_DROP_NUM];
                                for (int i = 0; i < drop; i++)
                                {
                                    m_DropToBattle.AddDropIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0636.SELECT_DROP_INDEX_1 + i]);
                                }
                            }
                            // Started on both paths. is_play_player decides whether the player
                            // selects or the preset indices are applied.
                            m_DropToBattle.StartFlow(is_play_player ,current_player, target_player);

                            m_State = STATE.DROP_TO_BATTLE;
                        }
                        break;

                    case STATE.DROP_TO_BATTLE:
                        // When the flow ends, the log owner stores the counts and indices and adds
                        // the log. For example, one pick at index 3 stores 1 in slot 5 and 3 in
                        // slot 6.
                        if (m_DropToBattle.UpdateFlow(phase ,StateInfo, Info))
                        {
                            //プレイログ格納
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                //プレイログ格納
                                int select = m_DropToBattle.m_SelectNum;
                                PlayLogInfo.Param[(int)SKILL_PARAM_0636.SELECT_CHARACTER_NUM] = select;
                                for (int i = 0; i < select; i++)
                                {
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0636.SELECT_CHARACTER_INDEX_1 + i ] = m_DropToBattle.m_SelectIndex[i];
                                }

                                //プレイログ格納
                                int drop = m_DropToBattle.m_DropNum;
                                PlayLogInfo.Param[(int)SKILL_PARAM_0636.SELECT_DROP_NUM] = drop;
                                for (int i = 0; i < drop; i++)
                                {
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0636.SELECT_DROP_INDEX_1 + i] = m_DropToBattle.m_DropIndex[i];
                                }

                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }
                            m_State = STATE.END;
                        }
                        break;

                    // Entered by the non-turn side. It runs on every Update until a SKILL log
                    // arrives.
                    case STATE.CONNECT_WAITING:
                        {
                            // Outside PvP, a SKILL log with SELECT_CONFIRM set to NO is added
                            // before polling.
                            if(Setting.Instance.m_IsPvp == false)
                            {
                                //非対戦の場合プレイログ格納処理
                                PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
                                log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                                log.LogType = PlayLogInfo.TYPE.SKILL;
                                log.Param[(int)SKILL_PARAM_0636.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
                                PlayLog.Instance.AddLog(log);
                            }

                            if (ChessClock.Instance.IsStop())
                            {// 時計作動
                                ChessClock.Instance.CountStart(Info.PlayerType);
                            }

                            // A null result means nothing has arrived yet, so polling repeats on
                            // the next Update.
                            PlayLogInfo log_wait = PlayLog.Instance.GetLog();
                            if (log_wait != null) 
                            {
                                ChessClock.Instance.StopTime();
                                // A SKILL log is adopted as PlayLogInfo. YES jumps straight to
                                // LIFE_DROP, skipping the confirm UI, and later steps replay from
                                // this log. Any other confirm value ends the skill. Logs that are
                                // not SKILL logs leave the state unchanged.
                                if (log_wait.LogType == PlayLogInfo.TYPE.SKILL)
                                {
                                    PlayLogInfo = log_wait;
                                    if (PlayLogInfo.Param[(int)SKILL_PARAM_0636.SELECT_CONFIRM] == (int)SELECT_TYPE.YES)
                                    {
                                        m_LifeToDrop.StartFlow(1);

                                        m_State = STATE.LIFE_DROP;
                                    }
                                    else
                                    {
                                        m_State = STATE.END;
                                    }
                                }
                            }
                        }
                        break;

                    // Reached only from the red button. It fades out and hides the confirm UI
                    // before ending.
                    case STATE.CLOSE:
                        Field.Instance.m_FieldUI.FadeOut(null);
                        Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        m_State = STATE.END;
                        break;

                    case STATE.END:
                        // Keeps returning true on every call until Stop resets the state.
                        result = true;
                        break;
                }

                return result;
            }

            public override void Stop()
            {
                // Returns to NONE instead of END, so IsExecute can arm the skill again and Update
                // returns false.
                m_State = STATE.NONE;
            }
        }
    }
}
