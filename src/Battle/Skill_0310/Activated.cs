/*
 * Runs an activated main-phase skill as a per-frame state machine: Start moves it from NONE to
 * FADE, and each Update call advances one step until EXEC returns true. The skill's own character
 * card goes to the drop first, then one energy card is sent to the drop, and then the player may
 * pick a matching deck card to place among the characters. Throughout, IsPlayPlayerLog splits the
 * flow: the recording side drives selection UI and writes choices into PlayLogInfo.Param, while
 * the replay side reads the same slots back. When placing the picked card would exceed
 * CHARA_PLACE_MAX, battle characters are dropped first, one per pass through BATTLE_DROP_CHECK.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    namespace Skill_0310
    {
        /// <summary>
        /// Same flow as Skill_0309, with two differences: it requires at least one energy card, and
        /// the owner first sends one energy card to the drop. The deck pick then targets
        /// TARGET_SYS_ID.
        /// </summary>
        public class Activated : SkillBase
        {
            /// <summary>
            /// Caps the deck pick and sizes m_SelectCard, m_MoveEnd and m_DropIndex, so every
            /// per-pick loop below is bounded by it.
            /// </summary>
            const int SELECT_NUM = 1;
            /// <summary>
            /// Passed to AddTargetID so the deck list offers only cards matching this ID.
            /// </summary>
            const string TARGET_SYS_ID = "311";

            /// <summary>
            /// Slot numbers in PlayLogInfo.Param. The DECK_INDEX and DROP_INDEX slots are base
            /// offsets with "+ i" added. With SELECT_NUM at 1, only i = 0 is used, so the deck
            /// index stays in slot 4 and does not reach the DROP_NUM slot at 5.
            /// </summary>
            public enum SKILL_PARAM_0310
            {
                SELECT_DECK_NUM = 3,
                SELECT_DECK_INDEX = 4,
                SELECT_DROP_NUM = 5,
                SELECT_DROP_INDEX = 6,
                /// <summary>
                /// Energy-drop choice: count, then a single index. Only one index slot exists, so
                /// only the last selected index is kept.
                /// </summary>
                E2D_SELECT_NUM = 7,
                E2D_SELECT_INDEX = 8,
            }

            /// <summary>
            /// Roughly in flow order. DECK_SELECT_OUT has no case in Update and only marks the wait
            /// for the deck list's Out callback.
            /// </summary>
            enum STATE
            {
                NONE = 0,
                FADE,
                HAND_DROP,
                E2D_CONNECT_WAITING,
                E2D_CONNECT_MOVE,
                E2D_IN,
                E2D_SELECT,
                ENERGY_TO_DROP,
                DECK_SELECT,
                DECK_SELECT_OUT,
                BATTLE_DROP_CHECK,
                BATTLE_DROP,
                DECK_MOVE,
                CONNECT_MOVE,
                EXEC,
            }

            /// <summary>
            /// NONE means idle. IsRunning, IsExecute and Start all branch on it.
            /// </summary>
            STATE m_State = STATE.NONE;
            /// <summary>
            /// Turn on which the skill was readied. While running, IsExecute compares it with the
            /// current turn.
            /// </summary>
            int m_ExecTurn;
            /// <summary>
            /// Kept from the IsExecute call that readied the skill.
            /// </summary>
            StateInfo m_StateInfo;

            /// <summary>
            /// Number of deck cards picked, 0 or 1. The recorder sets it in the Out callback and
            /// the replay rebuilds it in CONNECT_MOVE. BATTLE_DROP_CHECK, DECK_MOVE and EXEC all
            /// loop over it.
            /// </summary>
            int m_SelectNum;
            /// <summary>
            /// Deck cards being placed, valid only up to m_SelectNum.
            /// </summary>
            Card[] m_SelectCard = new Card[SELECT_NUM];
            /// <summary>
            /// Per-card flag that EXEC sets once the aura and sound have played. Start clears it.
            /// </summary>
            bool[] m_MoveEnd = new bool[SELECT_NUM];
            /// <summary>
            /// Energy card chosen for the drop. The recorder fills it from the UI and the replay
            /// fills it from the log.
            /// </summary>
            protected int m_E2D_SelectNum;
            protected Card m_E2D_SelectCard;

            /// <summary>
            /// Number of battle characters that must leave, recomputed on each BATTLE_DROP_CHECK
            /// pass.
            /// </summary>
            int m_DropNum;
            /// <summary>
            /// Count of completed battle-drop flows. It indexes both the logged drop slot and
            /// m_DropIndex.
            /// </summary>
            int m_DropCnt;
            /// <summary>
            /// Replay-only: drop positions read from the log in CONNECT_MOVE.
            /// </summary>
            int[] m_DropIndex = new int[SELECT_NUM];
            /// <summary>
            /// Flow that moves this skill's own card from the character zone to the drop.
            /// </summary>
            BattleToDrop m_ThisToDrop = new BattleToDrop();
            /// <summary>
            /// Separate flow for characters displaced by the placed deck card, so its progress does
            /// not mix with m_ThisToDrop.
            /// </summary>
            BattleToDrop m_BattleToDrop = new BattleToDrop();

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public Activated() : base()
            {
            }

            /// <summary>
            /// 生成
            /// </summary>
            /// <returns></returns>
            static public SkillBase Create()
            {
                // Factory that returns a fresh instance, so each instance carries its own state
                // machine and arrays.
                return new Activated();
            }

            /// <summary>
            /// スキルタイプ
            /// </summary>
            /// <returns></returns>
            public override SKILL_TYPE GetSkillType()
            {
                // Main-phase activated skill, matching the MAIN phase check in IsExecute.
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

            /// <summary>
            /// エフェクト再生
            /// </summary>
            public override void PlaySkillEffect()
            {
                // Plays the skill-execution effect on this skill's own card, using the card's
                // effect rotation and no delay.
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f);
            }

            /// <summary>
            /// このスキルでエフェクトが再生される場合に true 
            /// </summary>
            /// <returns></returns>
            public override bool IsPlayEffect()
            {
                // Always false, whatever PlaySkillEffect does.
                return false;
            }

            /// <summary>
            /// 実行中か
            /// </summary>
            /// <returns></returns>
            public override bool IsRunning(Player current_player, Player target_player)
            {
                // Ignores both players; only the state machine decides.
                if (m_State != STATE.NONE)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// 発動可能か
            /// </summary>
            /// <returns></returns>
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // When idle, readiness is checked in order: main phase, then the owner's turn,
                // then energy, then board position. Each failure records SetReady(false).
                if (m_State == STATE.NONE)
                {
                    if (state_info.Phase != StateInfo.PHASE.MAIN)
                    {
                        return this.SetReady(false);
                    }

                    if (!IsCurrentTurn(state_info, current_player))
                    {
                        return this.SetReady(false);
                    }

                    // At least one energy card is needed, because the energy-drop step requires
                    // exactly one.
                    if (current_player.EnergyCard.Count < 1)
                    {
                        return this.SetReady(false);
                    }

                    // Only a card currently in the character zone can activate. Success also
                    // records the turn and state info used later.
                    if (this.Info.Position == CardInfo.POSITION.CHARACTER)
                    {
                        m_ExecTurn = state_info.Turn;
                        m_StateInfo = state_info;
                        return this.SetReady(true);
                    }
                    return this.SetReady(false);
                }
                else
                {
                    // Once running, readiness is refused on the turn it was readied. On any later
                    // turn true is returned directly, without calling SetReady.
                    if (m_ExecTurn == state_info.Turn)
                    {
                        return this.SetReady(false);
                    }

                    return true;
                }
            }

            /// <summary>
            /// 開始
            /// </summary>
            /// <param name="current_player"></param>
            /// <param name="target_player"></param>
            /// <param name="log"></param>
            /// <returns></returns>
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // Starting is only allowed from NONE. Calling Start while already running stops
                // the skill and returns false.
                if (m_State == STATE.NONE)
                {
                    for (int i = 0; i < SELECT_NUM; i++)
                    {
                        // Clears the per-card flags so EXEC plays effects again on this run.
                        m_MoveEnd[i] = false;
                    }

                    // The log object is kept for the whole run. Every later branch reads or writes
                    // its Param slots and checks IsPlayPlayerLog against it.
                    this.PlayLogInfo = log;
                    m_State = STATE.FADE;
                    // Clears readiness so the skill is not offered again while it runs.
                    this.SetReady(false);
                    return true;
                }

                this.Stop();
                return false;
            }

            /// <summary>
            /// 更新処理
            /// </summary>
            /// <returns>スキル処理の完全終了で true</returns>
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                // Stays false on every step except the final EXEC frame with no card still moving.
                bool bRet = false;

                // One case runs per call. NONE and DECK_SELECT_OUT match no case, so Update just
                // returns false for them.
                switch (m_State)
                {
                    case STATE.FADE:
                        {
                            // 自分移動演出
                            m_ThisToDrop.StartFlow(false, current_player.CharacterCard.IndexOf(this.Info), StateInfo.IsBattleChange, true);
                            // The flow is only started here. HAND_DROP then polls UpdateFlow each
                            // frame until the card's move has finished.
                            m_State = STATE.HAND_DROP;

                        }
                        break;
                    case STATE.HAND_DROP:
                        {
                            // UpdateFlow returns true once this card's move to the drop is done.
                            // Only then does the energy step begin.
                            if (m_ThisToDrop.UpdateFlow(this.Info, current_player))
                            {
                                // The recorder picks the energy card through the UI. The replay
                                // reads it from the log and moves it directly.
                                if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                                {
                                    m_State = STATE.E2D_IN;
                                }
                                else
                                {
                                    m_State = STATE.E2D_CONNECT_WAITING;
                                }
                            }
                        }
                        break;
                    case STATE.E2D_CONNECT_WAITING:
                        {
                            // Replay side: the energy-drop count and index come from slots 7 and 8
                            // written by the recorder in E2D_SELECT.
                            m_E2D_SelectNum = this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.E2D_SELECT_NUM];
                            int index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.E2D_SELECT_INDEX];
                            // Clamps the logged index into the current energy list, so a stale
                            // index still names an existing card. Zero energy cards would clamp to
                            // -1.
                            index = Mathf.Clamp(index, 0, current_player.EnergyCard.Count - 1);
                            m_E2D_SelectCard = current_player.EnergyCard[index].Card;
                            // Marks the card as a drop card and places it after the current drop
                            // count. The list transfer itself happens in ENERGY_TO_DROP.
                            m_E2D_SelectCard.Info.Position = CardInfo.POSITION.DROP;
                            // Gives the card the next free drop slot. For example, with 5 cards
                            // already in the drop, PosIndex becomes 5.
                            m_E2D_SelectCard.Info.PosIndex = current_player.DropCard.Count;
                            // Removes control, unhides the card and sets MOVE, which starts its
                            // animation. E2D_CONNECT_MOVE waits on that flag.
                            m_E2D_SelectCard.Info.SetState(CardInfo.STATE.CONTROL, false);
                            m_E2D_SelectCard.Info.SetState(CardInfo.STATE.HIDE, false);
                            m_E2D_SelectCard.Info.SetState(CardInfo.STATE.MOVE, true);
                            m_State = STATE.E2D_CONNECT_MOVE;
                        }
                        break;
                    case STATE.E2D_CONNECT_MOVE:
                        {
                            // Holds here until the card's move animation has cleared MOVE.
                            if (m_E2D_SelectCard.Info.IsState(CardInfo.STATE.MOVE))
                            {
                                break;
                            }

                            // Reached only after MOVE clears, so the list transfer never runs
                            // while the card is still animating.
                            m_State = STATE.ENERGY_TO_DROP;
                        }
                        break;
                    case STATE.E2D_IN:
                        {
                            // Recording side: opens the selection list over this player's energy
                            // cards and closes the hand scroll list so the two do not overlap.
                            Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                            Field.Instance.m_SelectCardListFlow.TypeClear();
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                            // Exactly one energy card must be chosen before the list can be
                            // decided.
                            Field.Instance.m_SelectCardListFlow.NeedNum = 1;
                            Field.Instance.m_SelectCardListFlow.In(phase, current_player, this.Info.PlayerType, CardInfo.POSITION.ENERGY);
                            Field.Instance.m_HandScrollList.End();
                            // From here, E2D_SELECT polls the list every frame until the player
                            // decides.
                            m_State = STATE.E2D_SELECT;
                        }
                        break;
                    case STATE.E2D_SELECT:
                        {
                            // Returns true once the required single card is chosen.
                            if (Field.Instance.m_SelectCardListFlow.Update())
                            {
                                Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                                // Param is written only on the recording side. With NeedNum 1, the
                                // loop runs once and the single index slot holds that card.
                                Field.Instance.m_SelectCardListFlow.OutDrop(() =>
                                {
                                    // プレイヤーなら選択中のカードをログに記録する
                                    if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                                    {
                                        m_E2D_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.E2D_SELECT_NUM] = m_E2D_SelectNum;
                                        for (int i = 0; i < m_E2D_SelectNum; i++)
                                        {
                                            m_E2D_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.E2D_SELECT_INDEX] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
                                        }
                                    }
                                    m_State = STATE.ENERGY_TO_DROP;
                                });
                            }
                        }
                        break;
                    case STATE.ENERGY_TO_DROP:
                        {
                            // ドロップに送る
                            int drop_num = current_player.AppendList(current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP);
                            current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY);
                            // Refreshes the energy and drop counters in the UI from the new list
                            // sizes.
                            Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, this.Info.PlayerType);
                            Field.Instance.DropParamUpdate(current_player.DropCard.Count, this.Info.PlayerType);

                            // The hero-colour check comes after the energy cost. A non-"4" hero
                            // has therefore paid the energy but gets no deck pick.
                            if (current_player.HeroCard.Color != "4")
                            {
                                // 再生ログ記録
                                if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                                {
                                    // On this branch the log is finished now, because no deck pick
                                    // will add anything to it. It holds only the energy-drop
                                    // slots.
                                    PlayLog.Instance.AddLog(this.PlayLogInfo);
                                }

                                m_State = STATE.EXEC;
                            }
                            else
                            {
                                if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                                {
                                    // Recording side: the deck list allows between 0 and
                                    // SELECT_NUM cards matching TARGET_SYS_ID, so the player may
                                    // decline the pick.
                                    Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                                    Field.Instance.m_SelectCardListFlow.TypeClear();
                                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
                                    Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                                    Field.Instance.m_SelectCardListFlow.MinNum = 0;
                                    Field.Instance.m_SelectCardListFlow.AddTargetID(TARGET_SYS_ID);
                                    Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
                                    Field.Instance.m_SelectCardListFlow.In(phase, current_player, this.Info.PlayerType, CardInfo.POSITION.DECK);
                                    m_State = STATE.DECK_SELECT;
                                }
                                else
                                {
                                    // Replay side skips the UI and rebuilds the pick from the log.
                                    m_State = STATE.CONNECT_MOVE;
                                }
                            }
                        }
                        break;
                    case STATE.DECK_SELECT:
                        {
                            // Starts the owner's clock if it is stopped. The check stops it from
                            // being restarted on every frame of the selection.
                            if (ChessClock.Instance.IsStop())
                            {
                                ChessClock.Instance.CountStart(this.Info.PlayerType);
                            }

                            if (Field.Instance.m_SelectCardListFlow.Update())
                            {
                                // The clock is stopped before the list closes, so the closing
                                // animation does not use the player's time.
                                ChessClock.Instance.StopTime();
                                Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                                Field.Instance.m_SelectCardListFlow.Out(() =>
                                {
                                    // Writes defaults first: count 0 and index -1. A pick of zero
                                    // cards therefore still leaves well-defined slots for the
                                    // replay to read.
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.SELECT_DECK_NUM] = 0;
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.SELECT_DECK_INDEX] = -1;
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.SELECT_DROP_NUM] = 0;
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.SELECT_DROP_INDEX] = -1;
                                    // Read inside the Out callback, after the list has closed, and
                                    // before it is used to fill the deck index slots.
                                    m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.SELECT_DECK_NUM] = m_SelectNum;
                                    for (int i = 0; i < m_SelectNum; i++)
                                    {
                                        m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                        // The deck position is logged before the later shuffle,
                                        // matching the replay's lookup in CONNECT_MOVE.
                                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.SELECT_DECK_INDEX + i] = m_SelectCard[i].Info.PosIndex;
                                    }

                                    // For example, one pick with four characters logs one drop.
                                    if (m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
                                    {
                                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.SELECT_DROP_NUM] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
                                    }

                                    m_DropCnt = 0;
                                    m_State = STATE.BATTLE_DROP_CHECK;
                                });
                                // Update idles in DECK_SELECT_OUT, returning false, until the Out
                                // callback moves the state to BATTLE_DROP_CHECK.
                                m_State = STATE.DECK_SELECT_OUT;
                            }
                        }
                        break;
                    case STATE.CONNECT_MOVE:
                        {
                            // Replay side: the deck is re-read in its current order, so the logged
                            // PosIndex values are looked up in the same list the recorder saw.
                            int log_select_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.SELECT_DECK_NUM];
                            List<CardInfo> deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                            m_SelectNum = 0;
                            // Rebuilds the pick from the log. Invalid indexes end the loop early,
                            // leaving m_SelectNum at the valid count.
                            for (int i = 0; i < log_select_num && i < SELECT_NUM; i++)
                            {
                                int deck_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.SELECT_DECK_INDEX + i];
                                if (deck_index < 0 || deck_index >= deck_list.Count)
                                {
                                    break;
                                }
                                m_SelectCard[m_SelectNum] = deck_list[deck_index].Card;
                                m_SelectNum++;
                            }

                            // The drop count was written by the recorder in the DECK_SELECT
                            // callback. The drop indexes were written in BATTLE_DROP.
                            int log_drop_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.SELECT_DROP_NUM];
                            // Only as many drop indexes as m_DropIndex holds are read.
                            for (int i = 0; i < log_drop_num && i < m_DropIndex.Length; i++)
                            {
                                m_DropIndex[i] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.SELECT_DROP_INDEX + i];
                            }

                            // Resets the drop counter so BATTLE_DROP_CHECK reads m_DropIndex from
                            // slot 0.
                            m_DropCnt = 0;
                            m_State = STATE.BATTLE_DROP_CHECK;
                        }
                        break;
                    case STATE.BATTLE_DROP_CHECK:
                        {
                            // ドロップ数確認
                            if (m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
                            {
                                // バトルにいる自分はドロップへ
                                m_DropNum = (m_SelectNum + current_player.CharacterCard.Count) - Defines.CHARA_PLACE_MAX;
                                // The recorder starts the flow with true and index 0, leaving the
                                // choice to the flow. The replay passes the logged index for this
                                // drop instead.
                                if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                                {
                                    m_BattleToDrop.StartFlow(true, 0, StateInfo.IsBattleChange, false);
                                }
                                else
                                {
                                    m_BattleToDrop.StartFlow(false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange, false);
                                }

                                // The check is re-run after every completed drop, so this loop
                                // ends only when the character count falls far enough to fit the
                                // pick.
                                m_State = STATE.BATTLE_DROP;
                            }
                            else
                            {
                                // No room needs to be made, or all required drops are done.
                                m_State = STATE.DECK_MOVE;
                            }
                        }
                        break;
                    case STATE.BATTLE_DROP:
                        {
                            // True once the displaced character has reached the drop.
                            if (m_BattleToDrop.UpdateFlow(this.Info, current_player))
                            {
                                if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                                {
                                    // Records the position the player actually dropped, for
                                    // replay.
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0310.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
                                }
                                // Advances to the next logged drop slot and the next m_DropIndex
                                // entry.
                                m_DropCnt++;

                                m_State = STATE.BATTLE_DROP_CHECK;
                            }
                        }
                        break;
                    case STATE.DECK_MOVE:
                        {
                            // Closes the confirm window in case it is still showing from an
                            // earlier step.
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                            // 再生ログ記録
                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                // On the deck-pick branch the log is added only here, after
                                // BATTLE_DROP has filled the drop indexes. The entry therefore
                                // carries the deck pick and every drop position.
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }

                            // 待機にキャラを移動
                            for (int i = 0; i < m_SelectNum; i++)
                            {
                                // Records the placement on the card's action log, then hands the
                                // card to the move animation under the CHARACTER position.
                                m_SelectCard[i].Info.AddActionLog(this.Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
                                m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
                                m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
                                m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
                                // Placed after the existing characters. For example, two
                                // characters and one pick gives PosIndex 2 and PosNum 3.
                                m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
                                m_SelectCard[i].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;
                                // Staggers placements by 0.5 seconds each. The first card starts
                                // at once.
                                float delay = i * 0.5f;
                                m_SelectCard[i].SetDelay(delay);
                                // Appended after PosIndex and PosNum are computed from the count
                                // taken before this append.
                                current_player.AppendList(current_player.CharacterCard, m_SelectCard[i].Info);
                            }
                            // Deck-out is checked only when a card actually left the deck.
                            if (m_SelectNum > 0)
                            {
                                phase.CheckDeckOut(current_player, target_player);
                            }

                            // 選択が残ったのでシャッフルを行う
                            current_player.Deck.Shuffle();
                            List<CardInfo> deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                            for (int i = 0; i < deck_list.Count; i++)
                            {
                                deck_list[i].PosIndex = i;
                                deck_list[i].PosNum = deck_list.Count;
                                deck_list[i].SetState(CardInfo.STATE.MOVE, true);
                                deck_list[i].SetState(CardInfo.STATE.CONTROL, false);
                            }
                            // Updates the deck counter in the UI from the remaining card count.
                            Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(), this.Info.PlayerType);

                            m_State = STATE.EXEC;
                        }
                        break;
                    case STATE.EXEC:
                        {
                            bool bWait = false;
                            // Completes only when all placed cards have stopped moving. Each
                            // card's aura and sound play exactly once.
                            for (int i = 0; i < m_SelectNum; i++)
                            {
                                if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                                {
                                    bWait = true;
                                }
                                else if (!m_MoveEnd[i])
                                {
                                    // Plays the aura and the card-set sound on the first frame a
                                    // card is seen at rest, then marks it in m_MoveEnd.
                                    EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot(), 0.0f);
                                    DSM.Play("SE", "18_cardset");
                                    m_MoveEnd[i] = true;
                                }
                            }

                            if (!bWait)
                            {
                                // Tells the caller the skill has fully finished. The caller is
                                // expected to stop or reset it.
                                bRet = true;
                            }
                        }
                        break;
                }

                return bRet;
            }

            /// <summary>
            /// 停止
            /// </summary>
            public override void Stop()
            {
                // Returns to NONE, so IsRunning becomes false and Start is accepted again. The
                // selections and logged parameters are left as they are.
                m_State = STATE.NONE;
            }

            /// <summary>
            /// 戦闘再開可能にする
            /// </summary>
            public override void Reset()
            {
                // Resetting does no more than stopping.
                this.Stop();
            }
        }
    }
}
