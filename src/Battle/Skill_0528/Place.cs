/*
 * Runs a placement skill as a frame-driven state machine. IsExecute arms it when the placed skill
 * matches, Start picks the local or remote path by comparing the acting player's ID, and Update
 * advances one state per call until it returns true. On the local path the player confirms,
 * discards a hand card, picks up to three matching deck cards, and drops battle characters when
 * the picks would exceed four; each choice is written into PlayLogInfo parameters. On the remote
 * path the same choices are read back from a received log and replayed without input. Both paths
 * end by moving the picks to the character area, reshuffling the deck and waiting for the moves to
 * finish.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Battle;
using System;

namespace Battle
{
    namespace Skill_0528
    {
        // 設置.
        public class Place : DefaultPlace
        {
            /// <summary>
            /// Indices into PlayLogInfo.Param. Numbering starts at 3 and runs on consecutively, so
            /// SELECT_HAND_INDEX is 4 and SELECT_DECK_NUM is 5. The deck indices are 6 to 8,
            /// SELECT_DROP_NUM is 9 and the drop indices are 10 to 12. The code reaches the _2 and
            /// _3 entries as SELECT_DECK_INDEX + i and SELECT_DROP_INDEX + i, so these members must
            /// stay contiguous.
            /// </summary>
            public enum SKILL_PARAM_0528
            {
                SELECT_CONFIRM = 3,
                SELECT_HAND_INDEX,
                SELECT_DECK_NUM,
                SELECT_DECK_INDEX,
                SELECT_DECK_INDEX_2,
                SELECT_DECK_INDEX_3,
                SELECT_DROP_NUM,
                SELECT_DROP_INDEX,
                SELECT_DROP_INDEX_2,
                SELECT_DROP_INDEX_3,
            }

            /// <summary>
            /// Value stored in the SELECT_CONFIRM parameter: NO is 0 and YES is 1.
            /// </summary>
            private enum SELECT_TYPE
            {
                NO = 0,
                YES,
            }
    
            /// <summary>
            /// Update states. CONFIRM_WAIT, SELECT_OUT and CANCEL_WAIT have no case in Update, so
            /// the machine idles there until a UI callback changes m_State.
            /// </summary>
            private enum STATE
            {
                NONE = 0,
                PLACE,
                PLACE_EXEC,
                FADE,
                CONFIRM,
                CONFIRM_WAIT,
                HAND_DROP_IN,
                HAND_DROP,
                SELECT_IN,
                SELECT,
                SELECT_OUT,
                BATTLE_DROP_CHECK,   // バトルからドロップするカード.
                BATTLE_DROP,         // バトルからドロップするカード.
                DECK_MOVE,
                CONNECT_WAITING,
                CONNECT_MOVE,
                CANCEL,
                CANCEL_WAIT,
                EXEC,
            }

            /// <summary>
            /// Current step. NONE means idle and ready to be armed by IsExecute.
            /// </summary>
            private STATE m_State = STATE.NONE;
            /// <summary>
            /// Set in Start and read by IsSkillExecute, which therefore needs Start to have run
            /// first.
            /// </summary>
            private Player m_CurrentPlayer = null;
            //--------------------------------------------------------------
            // Data.
            private const int SELECT_NUM = 3;
            /// <summary>
            /// Limit for the character area. Picks that push the count above it send the surplus to
            /// the drop.
            /// </summary>
            private const int BATTLE_CHARA_CARD_MAX = 4;

            /// <summary>
            /// Card IDs passed to the selection list as TARGET_ID filters, so only matching deck
            /// cards can be picked.
            /// </summary>
            private readonly string[] TARGET_SYS_ID = {
                "530",
                "531",
                "529",
            };  

            //--------------------------------------------------------------

            private int m_SelectNum = 0;
            /// <summary>
            /// Cards chosen from the deck. Only the first m_SelectNum entries are valid.
            /// </summary>
            private Card[] m_SelectCard = new Card[SELECT_NUM];
            /// <summary>
            /// Records, per pick, whether the landing effect has played. Start resets it so each
            /// card plays the effect once.
            /// </summary>
            private bool[] m_MoveEnd = new bool[SELECT_NUM];
            private int m_DropNum = 0;
            private int m_DropCnt = 0;
            /// <summary>
            /// Drop slot indices read from a received log. On the remote path they are consumed in
            /// order by m_DropCnt.
            /// </summary>
            private int[] m_DropIndex = new int[SELECT_NUM];
            /// <summary>
            /// Helper flows for discarding a hand card and for dropping a battle card. Each is
            /// started with a local or replay flag and polled until UpdateFlow returns true.
            /// </summary>
            private HandToDrop m_HandToDrop = new HandToDrop();
            private BattleToDrop m_BattleToDrop = new BattleToDrop();

            public Place()
            {
            }

            /// <summary>
            /// Factory returning a fresh instance in the NONE state.
            /// </summary>
            public static SkillBase Create()
            {
                return new Place();
            }

            /// <summary>
            /// Gate for the skill. It returns false unless the state is a placed skill, the player
            /// in m_CurrentPlayer still holds a hand card, and the hero's Color equals "4".
            /// </summary>
            protected override bool IsSkillExecute()
            {
                if (IsPlaceSkill(StateInfo) == false)
                {
                    return false;
                }

                // 手札がない.
                if (m_CurrentPlayer.HandCard.Count <= 0)
                {
                    return false;
                }

                if(m_CurrentPlayer.HeroCard.Color != "4") {
                    return false;
                }

                return true;
            }

            protected override bool IsPlayEffectState()
            {
                return true;
            }

            /// <summary>
            /// 実行判定.
            /// </summary>
            /// <param name="state_info">ステートインファ\.</param>
            /// <param name="current_player">実行プレイヤー.</param>
            /// <param name="target_player">相手プレイヤー.</param>
            /// <returns>true : 実行.</returns>
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // From NONE the skill is armed only for a placed skill. PLACE_EXEC keeps reporting
                // true until Start moves on, and every later state returns false, so the flow
                // cannot restart until Stop or Reset returns it to NONE.
                if (m_State == STATE.NONE)
                {
                    if (IsPlaceSkill(state_info) == false)
                    {
                        return false;
                    }

                    m_State = STATE.PLACE_EXEC;
                    return true;
                }
                else if (m_State == STATE.PLACE_EXEC)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// 実行開始.
            /// </summary>
            /// <param name="current_player">実行プレイヤー.</param>
            /// <param name="target_player">相手プレイヤー.</param>
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // Stored before the state check so IsSkillExecute can read it.
                m_CurrentPlayer = current_player;

                // Proceeds only once IsExecute has armed the skill. The player whose ID matches
                // StateInfo.PlayPlayerID drives the UI from FADE; any other player waits for that
                // player's log in CONNECT_WAITING.
                if (m_State == STATE.PLACE_EXEC)
                {
                    // Clears the per-card effect flags and the pick count so EXEC starts fresh.
                    for (int i = 0; i < SELECT_NUM; ++i)
                    {
                        m_MoveEnd[i] = false;
                    }
                    m_SelectNum = 0;
                    // とりあえず確認開いてみる.
                    m_State = (StateInfo.PlayPlayerID == current_player.Info.ID) ? STATE.FADE : STATE.CONNECT_WAITING;
                    
                    return true;
                }

                return false;
            }

            /// <summary>
            /// 実行.
            /// </summary>
            /// <param name="current_player">実行プレイヤー</param>
            /// <param name="target_player">相手プレイヤー</param>
            /// <returns>true : 完了.</returns>
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                // Stays false until EXEC finds no picked card still moving. Every other state
                // returns false, so the caller keeps polling.
                bool ret = false;

                switch (m_State)
                {
                    // Blocks the next button, fades in over 0.4 seconds and opens a fresh SKILL
                    // log that the later states fill in.
                    case STATE.FADE:
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
                        Field.Instance.m_FieldUI.FadeIn(0.4f);
                        PlayLogInfo = new PlayLogInfo(StateInfo);
                        PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                        m_State = STATE.CONFIRM;
                        break;

                    case STATE.CONFIRM:
                        Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_Confirm"));
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                        Field.Instance.m_FieldUI.SetConfirmButtonActive(true);
                        // The chess clock runs only while the player must decide; both buttons
                        // stop it again.
                        if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                        }
                        // Blue accepts and leads to the hand discard; red leads to CANCEL. Until
                        // either fires, the machine sits in CONFIRM_WAIT.
                        Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() => {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            m_State = STATE.HAND_DROP_IN;
                        });
                        Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() => {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            m_State = STATE.CANCEL;
                        });
                        m_State = STATE.CONFIRM_WAIT;
                        break;

                    case STATE.HAND_DROP_IN:
                        Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                        // Records acceptance before the discard so the log sent later carries YES.
                        PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;
                        // Passing true starts the interactive discard. The replay path passes
                        // false with a logged index instead.
                        m_HandToDrop.StartFlow( true );

                        m_State = STATE.HAND_DROP;
                        break;

                    case STATE.HAND_DROP:
                        // Shared by both paths. After the discard, the owner of PlayLogInfo opens
                        // the deck selection, and the other side goes straight to CONNECT_MOVE
                        // with the received log.
                        if (m_HandToDrop.UpdateFlow(Info, current_player))
                        {
                            Field.Instance.m_FieldUI.FadeOut(null, 0f);
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                // Saves the discarded hand slot so the other side can repeat the
                                // same discard.
                                PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                                // カードを選択.
                                Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                                Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                                // 固有選択肢数.
                                Field.Instance.m_SelectCardListFlow.TypeClear();
                                // Allows 0 to 3 picks, restricted to deck cards whose ID is in
                                // TARGET_SYS_ID. Picking none is valid.
                                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
                                Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                                Field.Instance.m_SelectCardListFlow.MinNum = 0;
                                for (int i = 0; i < TARGET_SYS_ID.Length; ++i)
                                {
                                    Field.Instance.m_SelectCardListFlow.AddTargetID(TARGET_SYS_ID[i]);
                                }
                                Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK);
                                Field.Instance.m_HandScrollList.End();
                                m_State = STATE.SELECT;
                            }
                            else
                            {
                                m_State = STATE.CONNECT_MOVE;
                            }
                        }
                        break;

                    case STATE.SELECT:
                        if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                        }
                        // Update returns true when the player finishes. The list is then closed,
                        // and SELECT_OUT idles until the Out callback fills the log and moves on.
                        if (Field.Instance.m_SelectCardListFlow.Update() == true)
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                            Field.Instance.m_SelectCardListFlow.Out(() => {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_DECK_NUM] = 0;
                                PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_DROP_NUM] = 0;

                                // Every deck and drop slot starts at -1, so unused slots hold an
                                // index that the receiving side's range check skips.
                                for (int i = 0; i < SELECT_NUM; ++i)
                                {
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_DECK_INDEX + i] = -1;
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_DROP_INDEX + i] = -1;
                                }
                                m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_DECK_NUM] = m_SelectNum;
                                for (int i = 0; i < m_SelectNum; ++i)
                                {
                                    m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                    // Logs each pick by its deck position, the form that
                                    // CONNECT_MOVE resolves back into cards.
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_DECK_INDEX + i] = m_SelectCard[i].Info.PosIndex;
                                }
                                // あとでログをとして保存.
                                // あふれた分をドロップへ送る.
                                if (m_SelectNum + current_player.CharacterCard.Count > BATTLE_CHARA_CARD_MAX)
                                {
                                    // Example: 3 picks with 3 characters already placed gives 6 -
                                    // 4 = 2 logged drops. With 1 character the total is 4, which
                                    // is not above the limit, so nothing is dropped.
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_DROP_NUM] = m_SelectNum + current_player.CharacterCard.Count - BATTLE_CHARA_CARD_MAX;
                                }

                                // The drop counter restarts so drop indices are logged from slot
                                // 0.
                                m_DropCnt = 0;
                                m_State = STATE.BATTLE_DROP_CHECK;
                            });
                            m_State = STATE.SELECT_OUT;
                        }
                        break;

                    case STATE.CONNECT_WAITING:
                        // 相手の行動を受信済み.
                        if (Setting.Instance.m_IsPvp == false)
                        {
                            // ログ追加.
                            PlayLogInfo cpl = new PlayLogInfo(StateInfo.Clone());
                            // Outside PvP, a cloned log carrying this player's ID and a NO answer
                            // is added to PlayLog ahead of the read below.
                            cpl.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                            cpl.LogType = PlayLogInfo.TYPE.SKILL;
                            cpl.Param[(int)SKILL_PARAM_0528.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
                            PlayLog.Instance.AddLog(cpl);
                        }
                        if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                        }

                        // Polled every frame. A null result means nothing has been received yet,
                        // and the state stays.
                        PlayLogInfo recv_log = PlayLog.Instance.GetLog();
                        if (recv_log != null)
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                            if (recv_log.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = recv_log;
                                // YES replays the discard non-interactively with the logged hand
                                // slot. NO skips straight to EXEC with no picks.
                                if (PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_CONFIRM] == (int)SELECT_TYPE.YES)
                                {
                                    m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_HAND_INDEX];
                                    m_HandToDrop.StartFlow(false);
                                    m_State = STATE.HAND_DROP;
                                }
                                else
                                {
                                    m_State = STATE.EXEC;
                                }
                            }
                            else
                            {
                                // Logs of other types go to the phase's common handling, and
                                // waiting continues.
                                phase.CommonPlayLogSetting(recv_log);
                            }
                        }
                        break;

                    case STATE.CONNECT_MOVE:
                        // Rebuilds the picks from the log. The count is clamped to 0..3, and any
                        // deck index outside the current deck list is skipped, so m_SelectNum
                        // counts only resolvable cards. Example: a logged count of 2 with indices
                        // 5 and -1 yields one card, taken from deck slot 5.
                        int log_select_num = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_DECK_NUM], 0, SELECT_NUM);
                        List<CardInfo> dec = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                        
                        m_SelectNum = 0;
                        for (int i = 0; i < log_select_num; ++i)
                        {
                            int deck_index = PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_DECK_INDEX + i];
                            if (deck_index < 0 || deck_index >= dec.Count)
                            {
                                continue;
                            }
                            m_SelectCard[m_SelectNum++] = dec[deck_index].Card;
                        }
                        // Copies drop indices for at most three drops. BATTLE_DROP_CHECK reads
                        // them in m_DropCnt order.
                        int log_drop_num = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_DROP_NUM], 0, m_DropIndex.Length);
                        for (int i = 0; i < log_drop_num; ++i)
                        {
                            m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_DROP_INDEX + i];
                        }

                        // あとでログをとして保存.
                        // あふれた分をドロップへ送る.
                        m_DropCnt = 0;
                        m_State = STATE.BATTLE_DROP_CHECK;
                        break;

                    case STATE.BATTLE_DROP_CHECK:
                        // Re-evaluated after every single drop, using the character count at that
                        // moment. Each pass performs one drop, and the loop ends once picks plus
                        // characters no longer exceed four.
                        if (m_SelectNum + current_player.CharacterCard.Count > BATTLE_CHARA_CARD_MAX)
                        {
                            m_DropNum = m_SelectNum + current_player.CharacterCard.Count - BATTLE_CHARA_CARD_MAX;
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                // The log owner chooses the card interactively, starting from slot
                                // 0. The other side replays the logged index for this round.
                                m_BattleToDrop.StartFlow(true, 0, StateInfo.IsBattleChange);
                            }
                            else
                            {
                                m_BattleToDrop.StartFlow(false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange);
                            }
                            m_State = STATE.BATTLE_DROP;
                        }
                        else
                        {
                            m_State = STATE.DECK_MOVE;
                        }
                        break;

                    case STATE.BATTLE_DROP:
                        // Each finished drop advances m_DropCnt. The owner records the chosen slot
                        // into the next SELECT_DROP_INDEX entry.
                        if (m_BattleToDrop.UpdateFlow(Info, current_player))
                        {
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
                            }
                            m_DropCnt++;
                            m_State = STATE.BATTLE_DROP_CHECK;
                        }
                        break;

                    case STATE.DECK_MOVE:
                        // スキルログ追加.
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            // Only the log owner sends the completed log, which by now holds the
                            // confirm, hand, deck and drop choices.
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        // 移動始めます.
                        int chara_count = current_player.CharacterCard.Count;
                        // The count is read once before appending, so positions continue after the
                        // existing characters. Example: 2 characters and 2 picks give PosIndex 2
                        // and 3, PosNum 4, and delays of 0 and 0.5 seconds.
                        for (int i = 0; i < m_SelectNum; ++i)
                        {

                            m_SelectCard[i].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
                            
                            // Flagged MOVE and not CONTROL so EXEC can wait until each card's move
                            // ends.
                            m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
                            m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
                            m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
                            m_SelectCard[i].Info.PosIndex = chara_count + i;
                            m_SelectCard[i].Info.PosNum = chara_count + m_SelectNum;

                            // ばらばら出していく.
                            float delay = (i * 0.5f);
                            m_SelectCard[i].SetDelay(delay);
                            current_player.AppendList(current_player.CharacterCard, m_SelectCard[i].Info);
                        }

                        // デッキアウトチェック.
                        if (m_SelectNum > 0)
                        {
                            // Deck-out is checked only when cards actually left the deck.
                            phase.CheckDeckOut(current_player, target_player);
                        }

                        // シャッフル移動が終わっていればシャッフル.
                        current_player.Deck.Shuffle();

                        // シャッフルされた後はPosを更新.
                        List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                        // After the shuffle, each remaining deck card gets its new slot and the
                        // new total, and is marked MOVE without CONTROL, like the placed cards.
                        for (int i = 0; i < deck.Count; ++i)
                        {
                            deck[i].PosIndex = i;
                            deck[i].PosNum = deck.Count;
                            deck[i].SetState(CardInfo.STATE.MOVE, true);
                            deck[i].SetState(CardInfo.STATE.CONTROL, false);
                        }

                        // Open,Energyは変わらないので、書く必要なし.
                        Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(), Info.PlayerType);
                        // Goes straight to EXEC; the per-card waiting happens there.
                        m_State = STATE.EXEC;
                        break;

                    case STATE.CANCEL:
                        // Closes the confirm UI and logs NO for the other side. EXEC is reached
                        // only when the 0.5-second fade-out finishes, and CANCEL_WAIT idles until
                        // then.
                        Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        Field.Instance.m_FieldUI.FadeOut(() => {
                            m_State = STATE.EXEC;
                        }, 0.5f);
                        PlayLogInfo.Param[(int)SKILL_PARAM_0528.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
                        PlayLog.Instance.AddLog(PlayLogInfo);

                        m_State = STATE.CANCEL_WAIT;
                        break;

                    case STATE.EXEC:
                        // Despite its name, all_end turns true when any picked card is still
                        // moving, and the result stays false in that case.
                        bool all_end = false;
                        for (int i = 0; i < m_SelectNum; ++i)
                        {
                            // A card still moving keeps the skill running. Once it stops, the aura
                            // effect and the sound play a single time, guarded by m_MoveEnd.
                            if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                            {
                                all_end = true;
                            }
                            else if (m_MoveEnd[i] == false)
                            {
                                // 移動が終わったら＆バトル中だったら演出更新.
                                EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot());
								DSM.Play("SE", "18_cardset");

                                m_MoveEnd[i] = true;
                            }
                        }

                        // With no picks, as after a cancel or a NO replay, the loop does nothing
                        // and the skill completes on the first EXEC frame.
                        if (all_end == false)
                        {
                            ret = true;
                        }
                        break;
                }

                return ret;
            }

            /// <summary>
            /// 実行を止める.
            /// </summary>
            public override void Stop()
            {
                // Returning to NONE lets IsExecute arm the skill again.
                m_State = STATE.NONE;
            }

            /// <summary>
            /// 状態をリセット.
            /// </summary>
            public override void Reset()
            {
                Stop();
            }

            public override void AlreadyDone()
            {
                // Skips all choices and goes to the completion wait. The cards checked are
                // whatever m_SelectNum and m_SelectCard hold at that point.
                m_State = STATE.EXEC;
            }
        }
    }
}
