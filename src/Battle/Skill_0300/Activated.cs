/*
 * Runs a main-phase activated skill as a state machine that advances one step per Update call.
 * IsExecute arms it and records the turn, Start resets the per-activation state and begins the
 * LifeToDrop flow, and Update then goes through a hand drop. If the leader matches LEADER_NAME, it
 * also picks up to two deck cards onto the character area, drops battle cards while the total
 * would exceed four, and shuffles the deck. The acting player stores every choice in
 * PlayLogInfo.Param at the SKILL_PARAM_0300 slots and adds the log, and the other side reads the
 * same slots to replay the choices without UI. Stop returns to NONE, which IsRunning checks.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace Battle
{
    namespace Skill_0300
    {
        public class Activated : SkillBase
        {
            /// <summary>
            /// Indices into PlayLogInfo.Param; each _1/_2 pair is addressed as base + i, so the two
            /// slots must stay consecutive, e.g. SELECT_DECK_INDEX_1 + 1 is slot 6.
            /// </summary>
            public enum SKILL_PARAM_0300
            {
                SELECT_HAND_INDEX = 3,
                SELECT_DECK_NUM = 4,
                SELECT_DECK_INDEX_1 = 5,
                SELECT_DECK_INDEX_2 = 6,
                SELECT_DROP_NUM = 7,
                SELECT_DROP_INDEX_1 = 8,
                SELECT_DROP_INDEX_2 = 9,
            }

            /// <summary>
            /// Upper bound on deck picks; it sizes the three per-pick arrays and the selector's
            /// MaxNum, and picks are logged as base + i, so a larger value needs more consecutive
            /// log slots too.
            /// </summary>
            private const int SELECT_NUM = 2;
            /// <summary>
            /// Steps of Update; DECK_SELECT_OUT has no case there and only waits for the selector's
            /// Out callback to move on to BATTLE_DROP_CHECK.
            /// </summary>
            private enum STATE
            {
                NONE = 0,
                LIFE_DROP,
                FADE,
                HAND_DROP,
                DECK_SELECT,
                DECK_SELECT_OUT,
                BATTLE_DROP_CHECK,
                BATTLE_DROP,
                DECK_MOVE,
                CONNECT_MOVE,
                EXEC,
            }
            /// <summary>
            /// NONE means idle; IsRunning reports any other value as running, and Start only begins
            /// from NONE.
            /// </summary>
            STATE m_State;

            public static SkillBase Create()
            {
                return new Activated();
            }

            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

            public override void PlaySkillEffect()
            {
                {
                    var pos = Card.GetCardEffectRot();
                    EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, pos);
                }
            }

            public override bool IsPlayEffect()
            {
                return false;
            }

            /// <summary>
            /// Turn when the skill was armed; while running, IsExecute returns true only once the
            /// turn differs from this value.
            /// </summary>
            private int m_ExecTurn;
            private StateInfo m_StateInfo;

            public override bool IsRunning(Player current_player, Player target_player)
            {
                if (m_State != STATE.NONE)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// From NONE it arms only in the current player's main phase, with this card in the
            /// CHARACTER position and at least one hand card, recording the turn and state info
            /// before reporting ready. While running it returns true only after a turn change and
            /// otherwise falls through to SetReady(false).
            /// </summary>
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                if (m_State == STATE.NONE)
                {
                    if (state_info.Phase != StateInfo.PHASE.MAIN)
                    {
                        return SetReady(false);
                    }
                    if (IsCurrentTurn(state_info, current_player) == false)
                    {
                        return SetReady(false);
                    }
                    if (Info.Position != CardInfo.POSITION.CHARACTER)
                    {
                        return SetReady(false);
                    }

                    if (current_player.HandCard.Count > 0)
                    {
                        m_ExecTurn = state_info.Turn;
                        m_StateInfo = state_info;
                        return SetReady(true);
                    }
                }
                else
                {
                    if (m_ExecTurn != state_info.Turn)
                    {
                        return true;
                    }
                }
                return SetReady(false);
            }

            /// <summary>
            /// m_SelectNum is this activation's deck pick count and stays 0 when no deck step runs;
            /// m_DropCnt counts battle drops done so far; m_DropNum holds the excess computed in
            /// BATTLE_DROP_CHECK.
            /// </summary>
            private int m_SelectNum = 0;
            private int m_DropNum = 0;
            private int m_DropCnt = 0;

            /// <summary>
            /// Slots indexed per pick hold the picked deck cards and whether each one's arrival
            /// effect has played; m_DropIndex holds the logged drop positions that the replaying
            /// side consumes one per drop.
            /// </summary>
            private Card[] m_SelectCard = new Card[SELECT_NUM];
            private bool[] m_MoveEnd = new bool[SELECT_NUM];
            private int[] m_DropIndex = new int[SELECT_NUM];

            private BattleToDrop m_BattleToDrop = new BattleToDrop();
            private LifeToDrop m_LifeToDrop = new LifeToDrop();
            private HandToDrop m_HandToDrop = new HandToDrop();

            /// <summary>
            /// The hero card is compared against this name through CardTable.IsContainChar; the two
            /// ID strings are handed to the deck selector as its allowed targets.
            /// </summary>
            private const string LEADER_NAME = "フリーザ";
            private const string TARGET_SYS_1 = "299";
            private const string TARGET_SYS_2 = "301";

            /// <summary>
            /// Starts only from NONE; otherwise it stops the skill and returns false. It clears
            /// m_MoveEnd, keeps the log, resets m_SelectNum so the no-pick path sees zero, and
            /// enters LIFE_DROP.
            /// </summary>
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                if (m_State == STATE.NONE)
                {
                    for (int i = 0; i < SELECT_NUM; ++i)
                    {
                        m_MoveEnd[i] = false;
                    }
                    PlayLogInfo = log;
                    if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                    {
                        // When the acting player has exactly one life card, the log is filled with
                        // hand index 0, no deck picks and -1 deck indices, and it is added at
                        // once, before any flow runs.
                        if (current_player.LifeCard.Count == 1)
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_HAND_INDEX] = 0;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DECK_NUM] = 0;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DECK_INDEX_1] = -1;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DECK_INDEX_2] = -1;
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }
                    }

                    m_LifeToDrop.StartFlow(1);
                    m_State = STATE.LIFE_DROP;
                    SetReady(false);

                    m_SelectNum = 0;
                    return true;
                }
                Stop();
                return false;
            }

            /// <summary>
            /// Returns true only from EXEC, once every picked card has stopped moving; every other
            /// step returns false.
            /// </summary>
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool ret = false;
                switch (m_State)
                {
                    case STATE.LIFE_DROP:
                        if (m_LifeToDrop.UpdateFlow(phase, current_player, target_player))
                        {
                            m_State = STATE.FADE;
                        }
                        break;
                    case STATE.FADE:
                        {
                            Field.Instance.m_FieldUI.FadeIn(0.4f);

                            // Only the acting player picks through the UI; the replaying side is
                            // given the hand index from the log before the flow starts.
                            bool isPlayPlayer = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

                            if (isPlayPlayer == false)
                            {
                                m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_HAND_INDEX];
                            }
                            m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                            m_HandToDrop.StartFlow(isPlayPlayer);
                            m_State = STATE.HAND_DROP;
                        }
                        break;
                    case STATE.HAND_DROP:
                        if (m_HandToDrop.UpdateFlow(Info, current_player))
                        {
                            Field.Instance.m_FieldUI.FadeOut();
                            // The chosen hand index is written on both sides, so the replaying
                            // side's log keeps the value it was given.
                            PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;

                            // Without the leader name the log is already complete and is added
                            // here by the acting player only; EXEC then sees m_SelectNum 0 and
                            // returns true at once.
                            if (!CardTable.IsContainChar(current_player.HeroCard.CharaID, LEADER_NAME, null))
                            {
                                if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                                {
                                    PlayLog.Instance.AddLog(PlayLogInfo);
                                }
                                m_State = STATE.EXEC;
                            }
                            else
                            {
                                // The acting player opens a deck selector that allows 0 to
                                // SELECT_NUM cards limited to the two target IDs; the replaying
                                // side skips the UI and rebuilds the picks from the log in
                                // CONNECT_MOVE.
                                if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                                {
                                    Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                                    Field.Instance.m_SelectCardListFlow.TypeClear();
                                    Field.Instance.m_SelectCardListFlow.SetSelectType(Battle.SelectCardList.TYPE.NUM_MIN_MAX);
                                    Field.Instance.m_SelectCardListFlow.SetSelectType(Battle.SelectCardList.TYPE.TARGET_ID);
                                    Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                                    Field.Instance.m_SelectCardListFlow.MinNum = 0;
                                    Field.Instance.m_SelectCardListFlow.AddTargetID(TARGET_SYS_1);
                                    Field.Instance.m_SelectCardListFlow.AddTargetID(TARGET_SYS_2);
                                    Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
                                    Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK);
                                    m_State = STATE.DECK_SELECT;
                                }
                                else
                                {
                                    m_State = STATE.CONNECT_MOVE;
                                }
                            }
                        }
                        break;
                    case STATE.DECK_SELECT:
                        {
                            // Restarts the player's clock if it is stopped, so selection time is
                            // counted; it is stopped again as soon as the selector finishes.
                            if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                            {
                                SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                            }

                            if (Field.Instance.m_SelectCardListFlow.Update())
                            {
                                SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                                Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                                // Out calls this back after the selector closes; until then
                                // m_State stays DECK_SELECT_OUT, which Update ignores.
                                Field.Instance.m_SelectCardListFlow.Out(delegate ()
                                {
                                    // Clears every pick and drop slot first, so unused slots read
                                    // 0 or -1 in the log.
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DECK_NUM] = 0;
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DECK_INDEX_1] = -1;
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DECK_INDEX_2] = -1;
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DROP_NUM] = 0;
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DROP_INDEX_1] = -1;
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DROP_INDEX_2] = -1;

                                    m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DECK_NUM] = m_SelectNum;
                                    for (int i = 0; i < m_SelectNum; ++i)
                                    {
                                        m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                        // Stores each pick's deck position; the second pick, for
                                        // example, goes to slot SELECT_DECK_INDEX_1 + 1 = 6.
                                        PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DECK_INDEX_1 + i] = m_SelectCard[i].Info.PosIndex;
                                    }

                                    int charaNum = current_player.CharacterCard.Count;
                                    // Logs how many battle cards must go: with 3 characters and 2
                                    // picks, 3 + 2 - 4 = 1 drop.
                                    if (m_SelectNum + charaNum > 4)
                                    {
                                        PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DROP_NUM] = m_SelectNum + charaNum - 4;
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
                            // Rebuilds the picks by indexing the current deck list with the logged
                            // positions, so this deck's order has to match the acting side's order
                            // at selection time.
                            List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);

                            m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DECK_NUM];
                            for (int i = 0; i < m_SelectNum; ++i)
                            {
                                int deckIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DECK_INDEX_1 + i];
                                m_SelectCard[i] = deck[deckIndex].Card;
                            }
                            // Reads as many drop indices as SELECT_DROP_NUM says;
                            // BATTLE_DROP_CHECK consumes them in order through m_DropCnt.
                            for (int i = 0; i < PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DROP_NUM]; ++i)
                            {
                                m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DROP_INDEX_1 + i];
                            }
                        }
                        m_DropCnt = 0;
                        m_State = STATE.BATTLE_DROP_CHECK;
                        break;
                    case STATE.BATTLE_DROP_CHECK:
                        {
                            // Re-evaluated after every drop with the current character count, so
                            // it loops through BATTLE_DROP until picks plus characters no longer
                            // exceed four, then goes to DECK_MOVE.
                            int charaNum = current_player.CharacterCard.Count;
                            if (m_SelectNum + charaNum > 4)
                            {
                                m_DropNum = m_SelectNum + charaNum - 4;

                                if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                                {
                                    // The acting player chooses the card to drop, while the
                                    // replaying side passes the logged index for this drop number.
                                    m_BattleToDrop.StartFlow(true, 0, StateInfo.IsBattleChange, false, false);
                                }
                                else
                                {
                                    m_BattleToDrop.StartFlow(false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange, false, false);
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
                        if (m_BattleToDrop.UpdateFlow(Info, current_player))
                        {
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                // The first drop's index goes to slot 8 and the second to slot 9.
                                PlayLogInfo.Param[(int)SKILL_PARAM_0300.SELECT_DROP_INDEX_1 + m_DropCnt] = m_BattleToDrop.m_DropIndex;
                            }
                            ++m_DropCnt;
                            m_State = STATE.BATTLE_DROP_CHECK;
                        }
                        break;
                    case STATE.DECK_MOVE:
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        // On the leader path the log is added here, after every deck and drop
                        // choice has been filled in.
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        {
                            // Picks are appended after the existing characters: with 3 characters
                            // and 2 picks they get PosIndex 3 and 4, PosNum 5, and delays of 0 and
                            // 0.5 seconds.
                            int baseCharaNum = current_player.CharacterCard.Count;
                            for (int i = 0; i < m_SelectNum; ++i)
                            {
                                m_SelectCard[i].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
                                m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
                                m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
                                m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
                                m_SelectCard[i].Info.PosIndex = baseCharaNum + i;
                                m_SelectCard[i].Info.PosNum = baseCharaNum + m_SelectNum;
                                float wait = i * 0.5f;
                                m_SelectCard[i].SetDelay(wait);

                                current_player.AppendList(current_player.CharacterCard, m_SelectCard[i].Info);
                            }

                            // Deck-out is checked only when cards actually left the deck.
                            if (m_SelectNum > 0)
                            {
                                phase.CheckDeckOut(current_player, target_player);
                            }
                        }

                        // After the shuffle, every remaining deck card is renumbered 0..Count-1
                        // with the new count and flagged to move, so card positions follow the new
                        // list order.
                        current_player.Deck.Shuffle();
                        {
                            List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                            for (int i = 0; i < deck.Count; ++i)
                            {
                                deck[i].PosIndex = i;
                                deck[i].PosNum = deck.Count;
                                deck[i].SetState(CardInfo.STATE.MOVE, true);
                                deck[i].SetState(CardInfo.STATE.CONTROL, false);
                            }
                        }
                        Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);
                        m_State = STATE.EXEC;
                        break;
                    // Plays the aura effect and card-set sound once per pick as its MOVE state
                    // clears, with m_MoveEnd preventing repeats, and finishes when no pick is
                    // still moving; m_State stays EXEC until Stop.
                    case STATE.EXEC:
                        {
                            bool move = false;
                            for (int i = 0; i < m_SelectNum; ++i)
                            {
                                if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                                {
                                    move = true;
                                }
                                else
                                {
                                    if (m_MoveEnd[i] == false)
                                    {
                                        var pos = m_SelectCard[i].GetCardEffectRot();
                                        EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, pos);
                                        DSM.Play("SE", "18_cardset");
                                        m_MoveEnd[i] = true;
                                    }
                                }
                            }
                            if (move == false)
                            {
                                ret = true;
                            }
                        }
                        break;
                }
                return ret;
            }

            /// <summary>
            /// Returning to NONE ends IsRunning and lets IsExecute and Start arm the skill again;
            /// Reset does the same.
            /// </summary>
            public override void Stop()
            {
                m_State = STATE.NONE;
            }

            public override void Reset()
            {
                Stop();
            }
        }
    }
}
