/*
 * Runs a main-phase activated skill for a card in the character area as a step machine driven by
 * Update. Start first sends one life card to the drop area. If the hero's FeatureID then passes
 * CardTable.IsFeatureFuriza, the acting player may pick up to one deck card carrying
 * TARGET_FEATURE_ID; on other clients that pick is read back from PlayLogInfo.Param. When the pick
 * would overflow the character area, BattleToDrop removes characters first. The pick is then
 * placed as a character, the deck is shuffled and renumbered, and Update returns true once the
 * placed card has stopped moving.
 */
namespace Battle
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    namespace Skill_0331
    {
        public class Activated : SkillBase
        {
            /// <summary>
            /// Upper limit of deck cards that can be picked; it also sizes m_SelectCard, m_MoveEnd
            /// and m_DropIndex, so changing it resizes those buffers too.
            /// </summary>
            private const int SELECT_NUM = 1;
            /// <summary>
            /// Handed to the select list as HeadDrawNum, together with the HEAD_DRAW select type.
            /// </summary>
            private const int HEAD_DRAW_NUM = 3;
            /// <summary>
            /// Feature ID a deck card must carry to be offered in the selection; it is passed to
            /// the select list unchanged.
            /// </summary>
            private readonly string TARGET_FEATURE_ID = "フリーザ一族";
            private STATE m_State;
            /// <summary>
            /// Turn on which IsExecute last armed the skill; while running, IsExecute reports not
            /// ready on that same turn.
            /// </summary>
            private int m_ExecTurn;
            private StateInfo m_StateInfo;
            /// <summary>
            /// Picked cards. The selection callback fills them for the local player, and
            /// CONNECT_MOVE fills them from logged deck indices. DECK_MOVE moves them and EXEC
            /// watches them.
            /// </summary>
            private Card[] m_SelectCard = new Card[SELECT_NUM];
            /// <summary>
            /// Count of picked cards; every loop over m_SelectCard is bounded by this value, not by
            /// the array length.
            /// </summary>
            private int m_SelectNum;
            private int m_DropNum;
            /// <summary>
            /// Number of battle-area drops done so far; it picks both the log slot written in
            /// BATTLE_DROP and the logged index replayed in BATTLE_DROP_CHECK.
            /// </summary>
            private int m_DropCnt;
            /// <summary>
            /// Per picked card, set once its arrival effect and sound have played, so EXEC plays
            /// them only once; Start clears it.
            /// </summary>
            private bool[] m_MoveEnd = new bool[SELECT_NUM];
            /// <summary>
            /// Battle-area indices read from the log in CONNECT_MOVE and fed to BattleToDrop when
            /// replaying another client's choices.
            /// </summary>
            private int[] m_DropIndex = new int[SELECT_NUM];
            private LifeToDrop m_LifeToDrop = new LifeToDrop();
            private BattleToDrop m_BattleToDrop = new BattleToDrop();

            /// <summary>
            /// Indices into PlayLogInfo.Param. The steps below read and write slots 4 to 9 through
            /// these names.
            /// </summary>
            public enum SKILL_PARAM_0331
            {
                /// <summary>
                /// Not read or written by this class; the following members take the next values in
                /// turn.
                /// </summary>
                SELECT_HAND_INDEX = 3,
                SELECT_DECK_NUM,
                SELECT_DECK_INDEX_1,
                SELECT_DECK_INDEX_2,
                SELECT_DROP_NUM,
                SELECT_DROP_INDEX_1,
                SELECT_DROP_INDEX_2
            }

            /// <summary>
            /// Flow: NONE (idle) to LIFE_DROP, then DECK_SELECT for the local player or
            /// CONNECT_MOVE for a replay. DECK_SELECT_OUT waits for the select list to close.
            /// BATTLE_DROP_CHECK and BATTLE_DROP alternate until the character area has room, then
            /// DECK_MOVE and EXEC follow. Without the feature match, LIFE_DROP jumps straight to
            /// EXEC.
            /// </summary>
            private enum STATE
            {
                NONE,
                LIFE_DROP,
                DECK_SELECT,
                DECK_SELECT_OUT,
                BATTLE_DROP_CHECK,
                BATTLE_DROP,
                DECK_MOVE,
                CONNECT_MOVE,
                EXEC
            }

            public Activated()
            {
            }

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
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, base.Card.gameObject, base.Card.GetCardEffectRot(), 0f);
            }

            public override bool IsPlayEffect()
            {
                return false;
            }

            public override bool IsRunning(Player current_player, Player target_player)
            {
                return (this.m_State != STATE.NONE);
            }

            /// <summary>
            /// While idle, the skill arms only in the main phase, on the current player's turn,
            /// with this card in the character area; arming records the turn and the state info.
            /// While running, it reports not ready on the armed turn and returns true on any other
            /// turn without going through SetReady.
            /// </summary>
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                if (this.m_State == STATE.NONE)
                {
                    if (state_info.Phase != StateInfo.PHASE.MAIN)
                    {
                        return base.SetReady(false);
                    }
                    if (!base.IsCurrentTurn(state_info, current_player))
                    {
                        return base.SetReady(false);
                    }
                    if (this.Info.Position == CardInfo.POSITION.CHARACTER)
                    {
                        this.m_ExecTurn = state_info.Turn;
                        this.m_StateInfo = state_info;
                        return base.SetReady(true);
                    }
                    return base.SetReady(false);
                }
                if (this.m_ExecTurn == state_info.Turn)
                {
                    return base.SetReady(false);
                }
                return true;
            }

            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // A call while already running stops the skill and returns false instead of
                // restarting it.
                if (this.m_State != STATE.NONE)
                {
                    this.Stop();
                    return false;
                }
                for (int i = 0; i < SELECT_NUM; i++)
                {
                    this.m_MoveEnd[i] = false;
                }
                this.PlayLogInfo = log;
                // With only one life card left, the local player's log gets an empty deck pick and
                // is committed before the life drop begins.
                if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) && (current_player.LifeCard.Count == 1))
                {
                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DECK_NUM] = 0;
                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DECK_INDEX_1] = -1;
                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DECK_INDEX_2] = -1;
                    PlayLog.Instance.AddLog(this.PlayLogInfo);
                }
                // One life card goes to the drop area first; Update polls this flow in LIFE_DROP.
                this.m_LifeToDrop.StartFlow(1);
                this.m_State = STATE.LIFE_DROP;
                return true;
            }

            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool isEnd = false;
                switch (this.m_State)
                {
                    case STATE.LIFE_DROP:
                        if (this.m_LifeToDrop.UpdateFlow(phase, current_player, target_player))
                        {
                            // The deck search happens only when the hero's FeatureID passes this
                            // check.
                            if (CardTable.IsFeatureFuriza(current_player.HeroCard.FeatureID))
                            {
                                // The local player chooses through the UI; any other client
                                // follows the logged choice in CONNECT_MOVE.
                                if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                                {
                                    Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true, null);
                                    Field.Instance.m_SelectCardListFlow.TypeClear();
                                    // The three select types combine: a count range of MinNum to
                                    // MaxNum (0 to 1 here), the feature filter, and the
                                    // HeadDrawNum limit set below.
                                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_FEATURE);
                                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
                                    Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                                    Field.Instance.m_SelectCardListFlow.MinNum = 0;
                                    Field.Instance.m_SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;
                                    Field.Instance.m_SelectCardListFlow.AddTargetFeatureID(this.TARGET_FEATURE_ID);
                                    Field.Instance.m_HandScrollList.End();
                                    Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
                                    Field.Instance.m_SelectCardListFlow.In(phase, current_player, this.Info.PlayerType, CardInfo.POSITION.DECK, null);
                                    this.m_State = STATE.DECK_SELECT;
                                }
                                else
                                {
                                    this.m_State = STATE.CONNECT_MOVE;
                                }
                            }
                            else
                            {
                                // Without the feature no deck search happens, so DECK_MOVE, which
                                // commits the log in the other paths, is skipped; the local
                                // player's log is committed here instead.
                                if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                                {
                                    PlayLog.Instance.AddLog(this.PlayLogInfo);
                                }
                                this.m_State = STATE.EXEC;
                            }
                        }
                        break;

                    case STATE.DECK_SELECT:
                        // The chess clock runs for this card's owner while the selection is open
                        // and is stopped once a choice is confirmed.
                        if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.CountStart(this.Info.PlayerType);
                        }
                        if (Field.Instance.m_SelectCardListFlow.Update())
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
                            // Out finishes later through this callback, which clears all six
                            // logged slots, records the pick count and each picked card's deck
                            // PosIndex, and precomputes the drop count. Until it runs, the state
                            // is DECK_SELECT_OUT, which has no case below, so Update keeps
                            // returning false.
                            Field.Instance.m_SelectCardListFlow.Out(delegate {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DECK_NUM] = 0;
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DECK_INDEX_1] = -1;
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DECK_INDEX_2] = -1;
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DROP_NUM] = 0;
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DROP_INDEX_1] = -1;
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DROP_INDEX_2] = -1;
                                this.m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DECK_NUM] = this.m_SelectNum;
                                for (int j = 0; j < this.m_SelectNum; j++)
                                {
                                    this.m_SelectCard[j] = Field.Instance.m_SelectCardListFlow.GetSelectCard(j);
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DECK_INDEX_1 + j] = this.m_SelectCard[j].Info.PosIndex;
                                }
                                // Example: one pick while the character area already holds
                                // CHARA_PLACE_MAX cards logs a drop count of 1; with room left,
                                // the count stays 0.
                                if ((this.m_SelectNum + current_player.CharacterCard.Count) > Defines.CHARA_PLACE_MAX)
                                {
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DROP_NUM] = ((this.m_SelectNum + current_player.CharacterCard.Count) - Defines.CHARA_PLACE_MAX);
                                }
                                this.m_DropCnt = 0;
                                this.m_State = STATE.BATTLE_DROP_CHECK;
                            });
                            this.m_State = STATE.DECK_SELECT_OUT;
                        }
                        break;

                    case STATE.CONNECT_MOVE:
                        // Rebuilds the pick from logged deck positions; this needs the local deck
                        // list order to match the PosIndex values the acting client logged.
                        this.m_SelectNum = this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DECK_NUM];
                        List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                        for (int i = 0; i < this.m_SelectNum; i++)
                        {
                            int index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DECK_INDEX_1 + i];
                            this.m_SelectCard[i] = deck[index].Card;
                        }
                        for (int j = 0; j < this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DROP_NUM]; j++)
                        {
                            this.m_DropIndex[j] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DROP_INDEX_1 + j];
                        }
                        this.m_DropCnt = 0;
                        this.m_State = STATE.BATTLE_DROP_CHECK;
                        break;

                    case STATE.BATTLE_DROP_CHECK:
                        // Re-checked after every finished drop, so drops repeat while picks plus
                        // characters still exceed CHARA_PLACE_MAX; once they fit, or when there is
                        // no pick, the flow moves on to DECK_MOVE.
                        if ((this.m_SelectNum + current_player.CharacterCard.Count) > Defines.CHARA_PLACE_MAX)
                        {
                            this.m_DropNum = ((this.m_SelectNum + current_player.CharacterCard.Count) - Defines.CHARA_PLACE_MAX);
                            // The local player chooses which character to drop; a replay passes
                            // the logged index for the current drop count instead.
                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                this.m_BattleToDrop.StartFlow(true, 0, base.StateInfo.IsBattleChange, false, false);
                            }
                            else
                            {
                                this.m_BattleToDrop.StartFlow(false, this.m_DropIndex[this.m_DropCnt], base.StateInfo.IsBattleChange, false, false);
                            }
                            this.m_State = STATE.BATTLE_DROP;
                        }
                        else
                        {
                            this.m_State = STATE.DECK_MOVE;
                        }
                        break;

                    case STATE.BATTLE_DROP:
                        if (this.m_BattleToDrop.UpdateFlow(this.Info, current_player))
                        {
                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                // Stores the index just dropped so other clients can replay the
                                // same drop in CONNECT_MOVE.
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0331.SELECT_DROP_INDEX_1 + this.m_DropCnt] = this.m_BattleToDrop.m_DropIndex;
                            }
                            this.m_DropCnt++;
                            this.m_State = STATE.BATTLE_DROP_CHECK;
                        }
                        break;

                    case STATE.DECK_MOVE:
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
                        // The log is committed only here, after both the pick and all drop indices
                        // are in it.
                        if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                        {
                            PlayLog.Instance.AddLog(this.PlayLogInfo);
                        }
                        for (int j = 0; j < this.m_SelectNum; j++)
                        {
                            this.m_SelectCard[j].Info.AddActionLog(this.Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
                            this.m_SelectCard[j].Info.SetState(CardInfo.STATE.CONTROL, false);
                            this.m_SelectCard[j].Info.SetState(CardInfo.STATE.MOVE, true);
                            this.m_SelectCard[j].Info.Position = CardInfo.POSITION.CHARACTER;
                            // Picked cards are appended after the existing characters; PosNum is
                            // the character count once all picks are added.
                            this.m_SelectCard[j].Info.PosIndex = current_player.CharacterCard.Count + j;
                            this.m_SelectCard[j].Info.PosNum = current_player.CharacterCard.Count + this.m_SelectNum;
                            // Each card is delayed by half a second per position: the first moves
                            // at once, and a second would wait 0.5 s.
                            float delay = j * 0.5f;
                            this.m_SelectCard[j].SetDelay(delay);
                            current_player.AppendList(current_player.CharacterCard, this.m_SelectCard[j].Info, null);
                        }
                        // Deck-out is checked only when a card actually left the deck.
                        if (this.m_SelectNum > 0)
                        {
                            phase.CheckDeckOut(current_player, target_player);
                        }
                        // After shuffling, PosIndex is renumbered 0 to Count-1 and PosNum set to
                        // Count for every remaining deck card, and each is flagged to move so the
                        // deck redraws.
                        current_player.Deck.Shuffle();
                        List<CardInfo> deckCards = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                        for (int k = 0; k < deckCards.Count; k++)
                        {
                            deckCards[k].PosIndex = k;
                            deckCards[k].PosNum = deckCards.Count;
                            deckCards[k].SetState(CardInfo.STATE.MOVE, true);
                            deckCards[k].SetState(CardInfo.STATE.CONTROL, false);
                        }
                        Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), this.Info.PlayerType);
                        this.m_State = STATE.EXEC;
                        break;

                    case STATE.EXEC:
                    {
                        // Polls the picked cards each frame; when a card's MOVE state clears, its
                        // aura effect and placement sound play once.
                        bool isMoving = false;
                        for (int l = 0; l < this.m_SelectNum; l++)
                        {
                            if (this.m_SelectCard[l].Info.IsState(CardInfo.STATE.MOVE))
                            {
                                isMoving = true;
                            }
                            else if (!this.m_MoveEnd[l])
                            {
                                EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, this.m_SelectCard[l].gameObject, this.m_SelectCard[l].GetCardEffectRot(), 0f);
                                DSM.Play("SE", "18_cardset");
                                this.m_MoveEnd[l] = true;
                            }
                        }
                        // Ends only after every picked card has stopped moving; when m_SelectNum
                        // is 0, this happens on the first pass.
                        if (!isMoving)
                        {
                            isEnd = true;
                        }
                        break;
                    }
                }
                return isEnd;
            }

            public override void Reset()
            {
                this.Stop();
            }

            /// <summary>
            /// Only returns the state to idle; picked cards, counters and the log are left as they
            /// are.
            /// </summary>
            public override void Stop()
            {
                this.m_State = STATE.NONE;
            }
        }
    }
}
