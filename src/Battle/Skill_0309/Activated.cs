/*
 * Runs a main-phase activated skill as a state machine that Update advances one step per call.
 * IsExecute arms it when its card sits in the character area on the owner's turn, and Start moves
 * it from NONE to FADE. Update then sends this card to the drop zone. When the hero card's Color
 * is "4", it also lets the acting player pick up to one card with TARGET_SYS_ID from the deck,
 * dropping battle characters to make room, placing the pick and shuffling the deck. Each choice is
 * written into PlayLogInfo.Param so that a replay (the CONNECT_MOVE path) rebuilds the same cards
 * and drops from the log instead of the UI.
 */
using System.Collections.Generic;

namespace Battle
{
    namespace Skill_0309
    {
        public class Activated : SkillBase
        {
            /// <summary>
            /// Caps the deck pick (the selection list's MaxNum) and sizes m_SelectCard, m_MoveEnd
            /// and m_DropIndex, so every per-card loop is bounded by it.
            /// </summary>
            const int SELECT_NUM = 1;
            const string TARGET_SYS_ID = "310";

            /// <summary>
            /// Slot numbers in PlayLogInfo.Param for this skill's choices; the INDEX slots are read
            /// and written with a +i or +m_DropCnt offset, so SELECT_DECK_INDEX + i stays clear of
            /// SELECT_DROP_NUM only while SELECT_NUM is 1.
            /// </summary>
            public enum SKILL_PARAM_0309
            {
                SELECT_DECK_NUM = 3,
                SELECT_DECK_INDEX = 4,
                SELECT_DROP_NUM = 5,
                SELECT_DROP_INDEX = 6,
            }

            /// <summary>
            /// Update advances through FADE and HAND_DROP, then either goes straight to EXEC or
            /// picks a deck card (DECK_SELECT, or CONNECT_MOVE on replay). It then loops
            /// BATTLE_DROP_CHECK and BATTLE_DROP until the board has room, and ends with DECK_MOVE
            /// and EXEC; NONE means idle.
            /// </summary>
            enum STATE
            {
                NONE = 0,
                FADE,
                HAND_DROP,
                DECK_SELECT,
                /// <summary>
                /// Has no case in Update, so the skill idles here until the selection list's Out
                /// callback moves it to BATTLE_DROP_CHECK.
                /// </summary>
                DECK_SELECT_OUT,
                BATTLE_DROP_CHECK,
                BATTLE_DROP,
                DECK_MOVE,
                CONNECT_MOVE,
                EXEC,
            }

            STATE m_State = STATE.NONE;
            /// <summary>
            /// Turn recorded when IsExecute armed the skill; while running, IsExecute reports not
            /// ready for that same turn.
            /// </summary>
            int m_ExecTurn;
            StateInfo m_StateInfo;

            /// <summary>
            /// Number of deck cards actually chosen or rebuilt from the log, from 0 to SELECT_NUM;
            /// it bounds the m_SelectCard entries that DECK_MOVE and EXEC use.
            /// </summary>
            int m_SelectNum;
            Card[] m_SelectCard = new Card[SELECT_NUM];
            /// <summary>
            /// Per selected card, set once its placement effect and sound have played so that EXEC
            /// fires them only once; Start clears it.
            /// </summary>
            bool[] m_MoveEnd = new bool[SELECT_NUM];

            int m_DropNum;
            /// <summary>
            /// Count of battle characters already dropped in this run; it indexes both m_DropIndex
            /// and the SELECT_DROP_INDEX log slots.
            /// </summary>
            int m_DropCnt;
            /// <summary>
            /// Character slots to drop, filled only on replay from the SELECT_DROP_INDEX log slots.
            /// </summary>
            int[] m_DropIndex = new int[SELECT_NUM];
            /// <summary>
            /// m_ThisToDrop moves this skill's own card to the drop zone; m_BattleToDrop drops
            /// battle characters when the chosen card would overflow the character area.
            /// </summary>
            BattleToDrop m_ThisToDrop = new BattleToDrop();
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
                return new Activated();
            }

            /// <summary>
            /// スキルタイプ
            /// </summary>
            /// <returns></returns>
            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

            /// <summary>
            /// エフェクト再生
            /// </summary>
            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f);
            }

            /// <summary>
            /// このスキルでエフェクトが再生される場合に true 
            /// </summary>
            /// <returns></returns>
            public override bool IsPlayEffect()
            {
                return false;
            }

            /// <summary>
            /// 実行中か
            /// </summary>
            /// <returns></returns>
            public override bool IsRunning(Player current_player, Player target_player)
            {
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
                // An idle skill is ready only in the MAIN phase, on the current player's turn,
                // with its card in the CHARACTER position. In that case it remembers the turn and
                // the StateInfo that the drop flows later read IsBattleChange from.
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
                    // A running skill reports not ready in the turn it was armed and returns true
                    // on a later turn without calling SetReady.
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
                // Only an idle skill can start: it clears the per-card effect flags, keeps the log
                // entry that Update fills, and drops its ready flag. A second Start while running
                // stops the skill instead and returns false.
                if (m_State == STATE.NONE)
                {
                    for (int i = 0; i < SELECT_NUM; i++)
                    {
                        m_MoveEnd[i] = false;
                    }

                    this.PlayLogInfo = log;
                    m_State = STATE.FADE;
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
                bool bRet = false;

                // Returns true only from EXEC once every selected card has finished moving; every
                // other state returns false so the caller keeps calling.
                switch (m_State)
                {
                    case STATE.FADE:
                        {
                            // 自分移動演出
                            m_ThisToDrop.StartFlow(false, current_player.CharacterCard.IndexOf(this.Info), StateInfo.IsBattleChange, true);
                            m_State = STATE.HAND_DROP;
                        }
                        break;
                    case STATE.HAND_DROP:
                        {
                            // Waits for this card's move to the drop zone to finish before looking
                            // at the hero card.
                            if (m_ThisToDrop.UpdateFlow(this.Info, current_player))
                            {
                                // For any other Color the skill has no deck pick: it logs its use
                                // (for the acting player's own log) and goes to EXEC, where the
                                // m_SelectNum loop bounds which cards are awaited.
                                if (current_player.HeroCard.Color != "4")
                                {
                                    // 再生ログ記録
                                    if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                                    {
                                        PlayLog.Instance.AddLog(this.PlayLogInfo);
                                    }

                                    m_State = STATE.EXEC;
                                }
                                else
                                {
                                    // The acting player gets the confirm window and a deck
                                    // selection list limited to TARGET_SYS_ID cards, where 0 or 1
                                    // card may be chosen. A replayed log skips the UI and rebuilds
                                    // the choice in CONNECT_MOVE.
                                    if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                                    {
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
                                        m_State = STATE.CONNECT_MOVE;
                                    }
                                }
                            }
                        }
                        break;
                    case STATE.DECK_SELECT:
                        {
                            // Keeps the owner's chess clock running while the selection is open,
                            // restarting it if something stopped it.
                            if (ChessClock.Instance.IsStop())
                            {
                                ChessClock.Instance.CountStart(this.Info.PlayerType);
                            }

                            // The selection is done once the list's Update returns true; the clock
                            // stops and the window closes before the list slides out.
                            if (Field.Instance.m_SelectCardListFlow.Update())
                            {
                                ChessClock.Instance.StopTime();
                                Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                                Field.Instance.m_SelectCardListFlow.Out(() =>
                                {
                                    // Resets all four log slots so that skipped entries read as
                                    // "none" (0 or -1) before the real choice is written in.
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DECK_NUM] = 0;
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DECK_INDEX] = -1;
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DROP_NUM] = 0;
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DROP_INDEX] = -1;
                                    m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DECK_NUM] = m_SelectNum;
                                    for (int i = 0; i < m_SelectNum; i++)
                                    {
                                        m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                        // Logs the card's deck position, which CONNECT_MOVE later
                                        // uses as an index into the deck list.
                                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DECK_INDEX + i] = m_SelectCard[i].Info.PosIndex;
                                    }

                                    // Logs how many characters must be dropped, e.g. 1 selected
                                    // card plus CHARA_PLACE_MAX characters on the board gives 1
                                    // drop; with room left the slot stays 0.
                                    if (m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
                                    {
                                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DROP_NUM] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
                                    }

                                    m_DropCnt = 0;
                                    m_State = STATE.BATTLE_DROP_CHECK;
                                });
                                m_State = STATE.DECK_SELECT_OUT;
                            }
                        }
                        break;
                    case STATE.CONNECT_MOVE:
                        {
                            // Rebuilds the selection from the log and stops at the first index
                            // that is negative or outside the current deck list, so m_SelectNum
                            // counts only the valid leading entries.
                            int log_select_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DECK_NUM];
                            List<CardInfo> deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                            m_SelectNum = 0;
                            for (int i = 0; i < log_select_num && i < SELECT_NUM; i++)
                            {
                                int deck_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DECK_INDEX + i];
                                if (deck_index < 0 || deck_index >= deck_list.Count)
                                {
                                    break;
                                }
                                m_SelectCard[m_SelectNum] = deck_list[deck_index].Card;
                                m_SelectNum++;
                            }

                            int log_drop_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DROP_NUM];
                            // Copies the logged drop slots, at most m_DropIndex.Length of them, so
                            // BATTLE_DROP_CHECK can replay them in order.
                            for (int i = 0; i < log_drop_num && i < m_DropIndex.Length; i++)
                            {
                                m_DropIndex[i] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DROP_INDEX + i];
                            }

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
                                // The acting player's drop flow starts with true and index 0, and
                                // the slot it settles on is logged in BATTLE_DROP. A replay passes
                                // the logged slot for this drop number instead.
                                if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                                {
                                    m_BattleToDrop.StartFlow(true, 0, StateInfo.IsBattleChange, false);
                                }
                                else
                                {
                                    m_BattleToDrop.StartFlow(false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange, false);
                                }

                                m_State = STATE.BATTLE_DROP;
                            }
                            else
                            {
                                m_State = STATE.DECK_MOVE;
                            }
                        }
                        break;
                    case STATE.BATTLE_DROP:
                        {
                            if (m_BattleToDrop.UpdateFlow(this.Info, current_player))
                            {
                                // Stores the slot the drop flow ended with, so that a replay drops
                                // the same character.
                                if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                                {
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
                                }
                                // Advances to the next drop slot, then loops back to recheck
                                // whether the board has room.
                                m_DropCnt++;

                                m_State = STATE.BATTLE_DROP_CHECK;
                            }
                        }
                        break;
                    case STATE.DECK_MOVE:
                        {
                            // Logging here, after the drops, means the entry already holds the
                            // drop slots as well as the deck pick.
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                            // 再生ログ記録
                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }

                            // 待機にキャラを移動
                            for (int i = 0; i < m_SelectNum; i++)
                            {
                                m_SelectCard[i].Info.AddActionLog(this.Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
                                m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
                                m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
                                m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
                                // New cards are placed after the existing characters, e.g. with 2
                                // characters and 1 pick the card gets PosIndex 2 and PosNum 3.
                                // MOVE is set so that EXEC waits for it, and each further card is
                                // delayed by another 0.5.
                                m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
                                m_SelectCard[i].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;
                                float delay = i * 0.5f;
                                m_SelectCard[i].SetDelay(delay);
                                current_player.AppendList(current_player.CharacterCard, m_SelectCard[i].Info);
                            }
                            // The deck-out check runs only when a card actually left the deck.
                            if(m_SelectNum > 0)
                            {
                                phase.CheckDeckOut(current_player, target_player);
                            }

                            // 選択が残ったのでシャッフルを行う
                            current_player.Deck.Shuffle();
                            // After the shuffle every remaining deck card is renumbered 0..Count-1
                            // and flagged to move, so positions match the new order, and the deck
                            // count in the field display is refreshed.
                            List<CardInfo> deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                            for (int i = 0; i < deck_list.Count; i++)
                            {
                                deck_list[i].PosIndex = i;
                                deck_list[i].PosNum = deck_list.Count;
                                deck_list[i].SetState(CardInfo.STATE.MOVE, true);
                                deck_list[i].SetState(CardInfo.STATE.CONTROL, false);
                            }
                            Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(), this.Info.PlayerType);

                            m_State = STATE.EXEC;
                        }
                        break;
                    case STATE.EXEC:
                        {
                            // While any selected card still has MOVE set, the skill keeps waiting.
                            // Each card that has stopped gets its aura effect and sound once,
                            // guarded by m_MoveEnd, and with no selection the skill finishes at
                            // once.
                            bool bWait = false;
                            for (int i = 0; i < m_SelectNum; i++)
                            {
                                if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                                {
                                    bWait = true;
                                }
                                else if (!m_MoveEnd[i])
                                {
                                    EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot(), 0.0f);
                                    DSM.Play("SE", "18_cardset");
                                    m_MoveEnd[i] = true;
                                }
                            }

                            if (!bWait)
                            {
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
                // Returning to NONE makes IsRunning false and lets IsExecute arm the skill again.
                m_State = STATE.NONE;
            }

            /// <summary>
            /// 戦闘再開可能にする
            /// </summary>
            public override void Reset()
            {
                this.Stop();
            }
        }
    }
}
