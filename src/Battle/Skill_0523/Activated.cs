/*
 * Runs an activated main-phase skill of a character card as a per-frame state machine. The card
 * first drops itself from the battle area and two energy cards go to the drop pile. If the hero
 * card's color is "4", up to one deck card matching a target ID is then placed into the character
 * area. Start puts the machine in FADE, the caller calls Update each frame until it returns true,
 * and Stop or Reset return it to NONE. When IsPlayPlayerLog is true, selection lists are opened
 * and the choices are written into PlayLogInfo.Param; otherwise the same slots are read back to
 * repeat the moves without asking. If the new deck cards would push the character area past four
 * cards, battle cards are dropped first, one per pass through BATTLE_DROP_CHECK and BATTLE_DROP.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Battle;
using System;

namespace Battle
{
    namespace Skill_0523
    {
        public class Activated : SkillBase
        {
            /// <summary>
            /// Slots in PlayLogInfo.Param used by this skill, starting at 3, so E2D_SELECT_INDEX_1
            /// is 4 and SELECT_DROP_INDEX is 9; the writers add the loop counter to the first index
            /// slot of each group.
            /// </summary>
            public enum SKILL_PARAM_0523
            {
                E2D_SELECT_NUM = 3,
                E2D_SELECT_INDEX_1,
                E2D_SELECT_INDEX_2,
                SELECT_DECK_NUM,
                SELECT_DECK_INDEX,
                SELECT_DROP_NUM,
                SELECT_DROP_INDEX,
            }
    
            /// <summary>
            /// Steps of Update; NONE means idle and IsRunning reports true for every other value.
            /// DECK_SELECT_OUT has no case in Update, so the machine only waits there for the
            /// selection list's close callback.
            /// </summary>
            private enum STATE
            {
                NONE = 0,
                FADE,
                THIS_DROP,
                E2D_CONNECT_WAITING, // E2Dの抽選結果待ち.
                E2D_CONNECT_MOVE,    // E2Dの抽選結果.
                E2D_IN,
                E2D_SELECT,
                ENERGY_TO_DROP,
                DECK_SELECT,
                DECK_SELECT_OUT,
                BATTLE_DROP_CHECK,   // バトルからドロップするカード.
                BATTLE_DROP,         // バトルからドロップするカード.
                DECK_MOVE,
                CONNECT_MOVE,        // 抽選結果.
                EXEC,
            }

            //--------------------------------------------------------------
            // Data.
            private const int SELECT_ENERGY_NUM = 2;
            /// <summary>
            /// Upper bound on deck cards taken; it also sizes m_SelectCard, m_MoveEnd and
            /// m_DropIndex, which is why the replayed deck count is clamped to it.
            /// </summary>
            private const int SELECT_NUM = 1;
            /// <summary>
            /// Character-area capacity; with 4 characters and 1 selected card, 4 + 1 &gt; 4 forces
            /// one battle card to be dropped before the deck card moves in.
            /// </summary>
            private const int BATTLE_CHARA_CARD_MAX = 4;

            //--------------------------------------------------------------
            // 属性用.
            private STATE m_State = STATE.NONE;
            /// <summary>
            /// Turn recorded when IsExecute accepts; while the skill runs, IsExecute refuses during
            /// that same turn.
            /// </summary>
            private int m_ExecTurn = 0; // 実行ターン.
            private int m_E2D_SelectNum = 0;
            /// <summary>
            /// Last valid energy card moved on the replay path; E2D_CONNECT_MOVE waits only on this
            /// card's MOVE state, and it stays null when no logged index is in range.
            /// </summary>
            private Card m_E2D_SelectCard = null;
            private Card[] m_SelectCard = new Card[SELECT_NUM];
            /// <summary>
            /// Per selected card, whether its arrival effect and sound have already played in EXEC,
            /// so each plays once; Start clears these flags.
            /// </summary>
            private bool[] m_MoveEnd = new bool[SELECT_NUM];
            private int m_SelectNum = 0;
            private int m_DropNum = 0;
            /// <summary>
            /// Number of battle-drop flows finished so far; it indexes both the replayed
            /// m_DropIndex and the SELECT_DROP_INDEX slot written on the local path.
            /// </summary>
            private int m_DropCnt = 0;
            /// <summary>
            /// Battle-card indices read from the log on the replay path, handed to m_BattleToDrop
            /// in order.
            /// </summary>
            private int[] m_DropIndex = new int[SELECT_NUM];
            /// <summary>
            /// Flow that removes this skill card itself from the character area during FADE and
            /// THIS_DROP.
            /// </summary>
            private BattleToDrop m_ThisDrop = new BattleToDrop();
            /// <summary>
            /// Separate flow, started again for each overflow drop of a battle card.
            /// </summary>
            private BattleToDrop m_BattleToDrop = new BattleToDrop();
            /// <summary>
            /// Target ID handed to the deck selection list as its filter in ENERGY_TO_DROP.
            /// </summary>
            private const string TARGET_SYS_ID = "514";

            public Activated()
            {
            }

            /// <summary>
            /// Factory returning a fresh instance whose state starts at NONE.
            /// </summary>
            public static SkillBase Create()
            {
                return new Activated();
            }

            /// <summary>
            /// スキル種類の取得.
            /// </summary>
            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

            /// <summary>
            /// スキルカード演出再生.
            /// </summary>
            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f);
            }

            /// <summary>
            /// スキルカード演出を再生するか.
            /// </summary>
            public override bool IsPlayEffect()
            {
                return false;
            }

            public override bool IsRunning(Player current_player, Player target_player)
            {
                // Busy from Start until Stop or Reset sets NONE, whatever players are passed.
                if (m_State != STATE.NONE)
                {
                    return true;
                }

                return false;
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
                // Only an idle skill runs the full checks: main phase, the user's turn, at least
                // two energy cards and this card in the character area; any failure returns
                // SetReady(false).
                if (m_State == STATE.NONE)
                {
                    // Phaseチェック.
                    if (state_info.Phase != StateInfo.PHASE.MAIN)
                    {
                        return SetReady(false);
                    }

                    // 使用者のターン.
                    if (IsCurrentTurn(state_info, current_player) == false)
                    {
                        return SetReady(false);
                    }

                    // エネルギー必要枚数以下だったら、スルー.
                    if (current_player.EnergyCard.Count < SELECT_ENERGY_NUM)
                    {
                        return SetReady(false);
                    }

                    // スキル発動はキャラのみ.
                    if (Info.Position == CardInfo.POSITION.CHARACTER)
                    {
                        // Remember the accepting turn so a later call while running can refuse
                        // that same turn.
                        m_ExecTurn = state_info.Turn;
                        return SetReady(true);
                    }

                    return SetReady(false);
                }
                else
                {
                    // 実行したターンと同じターンなら実行しない.
                    if (m_ExecTurn == state_info.Turn)
                    {
                        return SetReady(false);
                    }
                }

                // While running on a different turn, this returns true without calling SetReady.
                return true;
            }

            /// <summary>
            /// 実行開始.
            /// </summary>
            /// <param name="current_player">実行プレイヤー.</param>
            /// <param name="target_player">相手プレイヤー.</param>
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // Start only from idle: clear the per-card move flags, keep the log every later
                // step uses, and enter FADE. Calling it while running stops the skill instead and
                // returns false.
                if (m_State == STATE.NONE)
                {
                    for (int i = 0; i < SELECT_NUM; ++i)
                    {
                        m_MoveEnd[i] = false;
                    }

                    PlayLogInfo = log;

                    m_State = STATE.FADE;

                    SetReady();

                    return true;
                }
                else
                {
                    Stop();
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
                bool ret = false;

                switch (m_State)
                {
                    case STATE.FADE:
                        // Start removing this card from the battle area using its current index in
                        // the character list; THIS_DROP polls the flow each frame until it reports
                        // done.
                        m_ThisDrop.StartFlow(false, current_player.CharacterCard.IndexOf(Info), StateInfo.IsBattleChange);
                        m_State = STATE.THIS_DROP;
                        break;

                    case STATE.THIS_DROP:
                        if (m_ThisDrop.UpdateFlow(Info, current_player))
                        {
                            // When IsPlayPlayerLog is false the energy choice comes from the log
                            // instead of a selection list, so the machine branches to the replay
                            // step.
                            m_State = (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) == false) ? STATE.E2D_CONNECT_WAITING : STATE.E2D_IN;
                        }
                        break;

                    case STATE.E2D_CONNECT_WAITING:
                        // Replay: the logged count is clamped to 0..2 and each logged index
                        // outside the current energy list is skipped, so count 2 with indices 0
                        // and 5 against three energy cards moves only card 0.
                        m_E2D_SelectNum = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_0523.E2D_SELECT_NUM], 0, SELECT_ENERGY_NUM);
                        m_E2D_SelectCard = null;
                        for (int i = 0; i < m_E2D_SelectNum; ++i)
                        {
                            int energy_card_index = PlayLogInfo.Param[(int)SKILL_PARAM_0523.E2D_SELECT_INDEX_1 + i];
                            if (energy_card_index < 0 || energy_card_index >= current_player.EnergyCard.Count)
                            {
                                continue;
                            }
                            m_E2D_SelectCard = current_player.EnergyCard[energy_card_index].Card;
                            // The card's position becomes DROP and its move starts here;
                            // ENERGY_TO_DROP later calls AppendList and TrimList with the DROP and
                            // ENERGY positions.
                            m_E2D_SelectCard.Info.Position = CardInfo.POSITION.DROP;
                            m_E2D_SelectCard.Info.PosIndex = current_player.DropCard.Count;
                            m_E2D_SelectCard.Info.SetState(CardInfo.STATE.CONTROL, false);
                            m_E2D_SelectCard.Info.SetState(CardInfo.STATE.HIDE, false);
                            m_E2D_SelectCard.Info.SetState(CardInfo.STATE.MOVE, true);
                        }
                        m_State = STATE.E2D_CONNECT_MOVE;
                        break;

                    case STATE.E2D_CONNECT_MOVE:
                        // Proceed once the tracked card has stopped moving, or at once when no
                        // logged index was valid.
                        if (m_E2D_SelectCard == null || m_E2D_SelectCard.Info.IsState(CardInfo.STATE.MOVE) == false)
                        {
                            m_State = STATE.ENERGY_TO_DROP;
                        }
                        break;

                    case STATE.E2D_IN:
                        Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                        
                        Field.Instance.m_SelectCardListFlow.TypeClear();
                        Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                        // Asks for SELECT_ENERGY_NUM energy cards, the same count IsExecute
                        // required to be present.
                        Field.Instance.m_SelectCardListFlow.NeedNum = SELECT_ENERGY_NUM;
                        Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY);
                        Field.Instance.m_HandScrollList.End();
                        m_State = STATE.E2D_SELECT;
                        break;

                    case STATE.E2D_SELECT:
                        // Update returns true once the choice is finished; the state only advances
                        // inside the OutDrop callback, so until it fires the machine stays in
                        // E2D_SELECT.
                        if (Field.Instance.m_SelectCardListFlow.Update() == true)
                        {
                            Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
                            
                            Field.Instance.m_SelectCardListFlow.OutDrop(() => {
                                // Records the chosen count and each chosen energy index so the
                                // replay path in E2D_CONNECT_WAITING can repeat the same drop.
                                if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                                {
                                    m_E2D_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0523.E2D_SELECT_NUM] = m_E2D_SelectNum;
                                    for (int i = 0; i < m_E2D_SelectNum; ++i)
                                    {
                                        m_E2D_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                        PlayLogInfo.Param[(int)SKILL_PARAM_0523.E2D_SELECT_INDEX_1 + i] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
                                    }
                                }
                                m_State = STATE.ENERGY_TO_DROP;
                            });
                        }
                        break;

                    case STATE.ENERGY_TO_DROP:
                        {
                            // AppendList on the drop list and TrimList on the energy list use the
                            // DROP and ENERGY positions, after which the on-screen energy and drop
                            // counters are refreshed from the resulting list sizes.
                            int energy_num = current_player.AppendList(current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP);

                            int trim_num = current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY);

                            Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, Info.PlayerType);
                            Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);

                            // With any hero color other than "4" the skill ends after the energy
                            // drop: the log is added here, and EXEC has nothing to wait for when
                            // m_SelectNum is zero.
                            if (current_player.HeroCard.Color != "4")
                            {
                                // エネルギー乗せ換えログ追加.
                                if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                                {
                                    PlayLog.Instance.AddLog(PlayLogInfo);
                                }
                                m_State = STATE.EXEC;
                            }
                            else
                            {
                                // カードを選択.
                                if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                                {
                                    Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                                    // 固有選択肢数.
                                    Field.Instance.m_SelectCardListFlow.TypeClear();
                                    // Allows from zero up to SELECT_NUM deck cards, limited to
                                    // cards matching TARGET_SYS_ID, so the player may also take
                                    // none.
                                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
                                    Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                                    Field.Instance.m_SelectCardListFlow.MinNum = 0;
                                    Field.Instance.m_SelectCardListFlow.AddTargetID(TARGET_SYS_ID);
                                    Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK);
                                    m_State = STATE.DECK_SELECT;
                                }
                                else
                                {
                                    // On the replay path the selection list is skipped and
                                    // CONNECT_MOVE reads the logged deck indices.
                                    m_State = STATE.CONNECT_MOVE;
                                }
                            }
                        }
                        break;

                    case STATE.DECK_SELECT:
                        // Keep the user's chess clock running while the deck selection is open; it
                        // is stopped as soon as the choice is done.
                        if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                        }

                        if (Field.Instance.m_SelectCardListFlow.Update() == true)
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                            // The callback first resets the deck and drop slots to 0 or -1, so
                            // choosing no card leaves no stale values in the log.
                            Field.Instance.m_SelectCardListFlow.Out(() => {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0523.SELECT_DECK_NUM] = 0;
                                PlayLogInfo.Param[(int)SKILL_PARAM_0523.SELECT_DECK_INDEX] = -1;
                                PlayLogInfo.Param[(int)SKILL_PARAM_0523.SELECT_DROP_NUM] = 0;
                                PlayLogInfo.Param[(int)SKILL_PARAM_0523.SELECT_DROP_INDEX] = -1;
                                m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                PlayLogInfo.Param[(int)SKILL_PARAM_0523.SELECT_DECK_NUM] = m_SelectNum;
                                for (int i = 0; i < m_SelectNum; ++i)
                                {
                                    m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                    // Stores the card's deck position, which CONNECT_MOVE looks up
                                    // in the deck card list on replay.
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0523.SELECT_DECK_INDEX + i] = m_SelectCard[i].Info.PosIndex;
                                }
                                // あとでログをとして保存.
                                // あふれた分をドロップへ送る.
                                if (m_SelectNum + current_player.CharacterCard.Count > BATTLE_CHARA_CARD_MAX)
                                {
                                    // Logs how many battle cards will overflow, e.g. one selected
                                    // card beside four characters logs 1; the dropped indices are
                                    // written later in BATTLE_DROP.
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0523.SELECT_DROP_NUM] = m_SelectNum + current_player.CharacterCard.Count - BATTLE_CHARA_CARD_MAX;
                                }
                                
                                m_DropCnt = 0;
                                m_State = STATE.BATTLE_DROP_CHECK;
                            });
                            // Update does nothing in DECK_SELECT_OUT, so the machine waits here
                            // until the Out callback sets BATTLE_DROP_CHECK.
                            m_State = STATE.DECK_SELECT_OUT;
                        }
                        break;

                    case STATE.CONNECT_MOVE:
                        // Replay: the logged count is clamped to 0..1 and only in-range deck
                        // indices are kept, so m_SelectNum counts cards actually found.
                        int log_select_num = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_0523.SELECT_DECK_NUM], 0, SELECT_NUM);
                        List<CardInfo> dec = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                        m_SelectNum = 0;
                        for (int i = 0; i < log_select_num; ++i)
                        {
                            int deck_index = PlayLogInfo.Param[(int)SKILL_PARAM_0523.SELECT_DECK_INDEX + i];
                            if (deck_index < 0 || deck_index >= dec.Count)
                            {
                                continue;
                            }
                            m_SelectCard[m_SelectNum++] = dec[deck_index].Card;
                        }
                        // At most m_DropIndex.Length logged drop indices are copied;
                        // BATTLE_DROP_CHECK consumes them in order through m_DropCnt.
                        int log_drop_num = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_0523.SELECT_DROP_NUM], 0, m_DropIndex.Length);
                        for (int i = 0; i < log_drop_num; ++i)
                        {
                            m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0523.SELECT_DROP_INDEX + i];
                        }

                        // あとでログをとして保存.
                        // あふれた分をドロップへ送る.
                        m_DropCnt = 0;
                        m_State = STATE.BATTLE_DROP_CHECK;
                        break;

                    case STATE.BATTLE_DROP_CHECK:
                        // Checked again after every drop: while the selected cards would not fit
                        // beside the current characters one more battle card is dropped, and once
                        // they fit the deck cards move in.
                        if (m_SelectNum + current_player.CharacterCard.Count > BATTLE_CHARA_CARD_MAX)
                        {
                            m_DropNum = m_SelectNum + current_player.CharacterCard.Count - BATTLE_CHARA_CARD_MAX;
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                // The local path starts the flow with true and index 0 and reads
                                // the chosen index back from m_BattleToDrop.m_DropIndex
                                // afterwards; the replay passes the logged index for this drop
                                // number.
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
                        if (m_BattleToDrop.UpdateFlow(Info, current_player))
                        {
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                // Saves which battle card was dropped into the slot for this drop
                                // number so a replay passes the same index.
                                PlayLogInfo.Param[(int)SKILL_PARAM_0523.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
                            }
                            // Count the finished drop and re-check the overflow, which repeats the
                            // cycle until the characters fit.
                            m_DropCnt++;
                            m_State = STATE.BATTLE_DROP_CHECK;
                        }
                        break;

                    case STATE.DECK_MOVE:
                        // スキルログ追加.
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            // The log is added only now, after the deck and drop slots have all
                            // been filled.
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        // 移動始めます.
                        for (int i = 0; i < m_SelectNum; ++i)
                        {

                            m_SelectCard[i].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
                            
                            m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
                            m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
                            // Each selected card is placed after the existing characters with
                            // PosNum as the new total, then AppendList adds it to the character
                            // list.
                            m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
                            m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
                            m_SelectCard[i].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;

                            // ばらばら出していく.
                            float delay = (i * 0.5f);
                            // Staggers the moves by half a second per card: the first starts at
                            // once, a second would start after 0.5 seconds.
                            m_SelectCard[i].SetDelay(delay);
                            current_player.AppendList(current_player.CharacterCard, m_SelectCard[i].Info);
                        }

                        // デッキアウトチェック.
                        if (m_SelectNum > 0)
                        {
                            // Only taking a card out of the deck can empty it, so deck-out is
                            // checked just in that case.
                            phase.CheckDeckOut(current_player, target_player);
                        }

                        // シャッフル移動が終わっていればシャッフル.
                        current_player.Deck.Shuffle();

                        // シャッフルされた後はPosを更新.
                        List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                        // The shuffle changes the order, so every deck card gets its new index and
                        // the deck count, and is set moving to its new spot.
                        for (int i = 0; i < deck.Count; ++i)
                        {
                            deck[i].PosIndex = i;
                            deck[i].PosNum = deck.Count;
                            deck[i].SetState(CardInfo.STATE.MOVE, true);
                            deck[i].SetState(CardInfo.STATE.CONTROL, false);
                        }

                        // Open,Energyは変わらないので、書く必要なし.
                        Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(), Info.PlayerType);
                        m_State = STATE.EXEC;
                        break;

                    case STATE.EXEC:
                        // all_end becomes true while any selected card still has MOVE set; Update
                        // returns true only when it stays false, i.e. once every card has arrived,
                        // and on the first frame when m_SelectNum is 0.
                        bool all_end = false;
                        for (int i = 0; i < m_SelectNum; ++i)
                        {
                            if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                            {
                                all_end = true;
                            }
                            else if (m_MoveEnd[i] == false)
                            {
                                // 移動が終わったら＆バトル中だったら演出更新.
                                EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot());
                                // Plays the battle aura and card-set sound for a card on the first
                                // frame it is seen stopped; m_MoveEnd then blocks a repeat.
                                DSM.Play("SE", "18_cardset");
                                m_MoveEnd[i] = true;
                            }
                        }

                        if (all_end == false)
                        {
                            // Returning true tells the caller the skill is complete; the state
                            // stays EXEC until Stop or Reset.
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
                // Returning to NONE makes IsRunning false and lets IsExecute run its full checks
                // again.
                m_State = STATE.NONE;
            }

            /// <summary>
            /// 状態をリセット.
            /// </summary>
            public override void Reset()
            {
                // Reset only stops; the other fields keep their values until Start or later steps
                // overwrite them.
                Stop();
            }
        }
    }
}
