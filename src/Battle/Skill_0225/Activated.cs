/*
 * Runs an activated skill in the main phase of the owner's turn while its card sits on the
 * character position. Start begins a LifeToDrop flow, and Update then walks m_State through a deck
 * pick of at most SELECT_NUM cards. On the side that owns the log, the player picks a card that
 * has the given feature and no skill, and the choice is written into the play log by deck index;
 * the other side reads that choice back from the log. Each chosen card is animated into the hand,
 * hand and deck indexes are renumbered, deck-out is checked, and the deck is shuffled once no
 * chosen card is still moving. The selection Out callback and the move tween callback advance
 * m_State from outside Update, and only Stop returns it to NONE.
 */
namespace Battle
{
    namespace Skill_0225
    {
        using System.Collections.Generic;
        using UnityEngine;

        //-------------------------------------------------------------------
        /// <summary>
        /// スキル効果定義.
        /// </summary>
        public class Activated : Battle.SkillBase
        {
            //-------------------------------------------------------------------
            //!< スキルパラメータ
            //-------------------------------------------------------------------
            public enum SKILL_PARAM_0225
            {
                /// <summary>
                /// Param 3 holds how many cards were taken (0 or 1), and params from 4 on hold
                /// their deck indexes.
                /// </summary>
                SELECT_DECK_NUM = 3,
                /// <summary>
                /// Takes the value 4 implicitly; index i of the choice is stored at param 4 + i, so
                /// with SELECT_NUM of 1 only param 4 is written or read.
                /// </summary>
                SELECT_DECK_INDEX,
            }

            //-------------------------------------------------------------------
            //!< 引数
            //-------------------------------------------------------------------
            private const int SELECT_NUM = 1;

            //-------------------------------------------------------------------
            //!< 制御変数
            //-------------------------------------------------------------------
            private enum STATE
            {
                NONE,       //!< 無し
                LIFE_DROP,  //!< ライフを0にするときの画像演出
                SELECT_IN,  //!< デッキ選択開始
                DECK_SELECT,//!< デッキ選択
                DECK_SELECT_OUT,//!< デッキ選択終了
                DECK_MOVE,  //!< デッキを選択中からデッキにもどっていく演出
                DECK_FOCUS, //!< カードのピックアップ演出開始
                DECK_FOCUS_WAIT,//!< カードのピックアップ演出
                CONNECT_WAITING,//!< 通信待ち
                EXEC,       //!< 実行
            }
            /// <summary>
            /// Drives the switch in Update and the result of IsRunning; only Start moves it out of
            /// NONE and only Stop sets it back.
            /// </summary>
            private STATE m_State;                  //!< ステート変数

            //-------------------------------------------------------------------
            //!< ローカル変数
            //-------------------------------------------------------------------
            private StateInfo m_StateInfo;
            /// <summary>
            /// Number of cards actually taken, 0 or 1; it comes from the selection UI on the acting
            /// side or from the clamped log on the other, and it bounds the loops in DECK_MOVE and
            /// EXEC.
            /// </summary>
            private int m_SelectNum;
            /// <summary>
            /// Sized by SELECT_NUM, so any logged count must be clamped to that size before
            /// indexing this array.
            /// </summary>
            private Card[] m_SelectCard = new Card[SELECT_NUM];
            /// <summary>
            /// Runs first in LIFE_DROP; its UpdateFlow returning true is the point where the deck
            /// pick may begin.
            /// </summary>
            private LifeToDrop m_LifeToDrop = new LifeToDrop();
            /// <summary>
            /// Which entry of m_SelectCard is being moved; Start resets it to 0 and DECK_MOVE
            /// advances it after each card.
            /// </summary>
            private int m_MoveIndex;

            //-------------------------------------------------------------------
            //!< 各種メソッド.
            //-------------------------------------------------------------------
            /// <summary>
            /// 生成.
            /// </summary>
            public static Battle.SkillBase Create()
            {
                Activated obj = new Activated();

                return obj;
            }

            /// <summary>
            /// 種類を取得.
            /// </summary>
            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

            /// <summary>
            /// スキルが効果を演出するか.
            /// </summary>
            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(
                EffectManager.EFFECT.SKILL_EXEC,
                Card.gameObject,
                Card.GetCardEffectRot());
            }

            /// <summary>効果演出するか</summary>
            public override bool IsPlayEffect()
            {
                // Always false, whatever m_State holds.
                return false;
            }


            /// <summary>
            /// スキル処理が実行中か.
            /// </summary>
            /// <returns>true : 実行中, false : 終了</returns>
            public override bool IsRunning(Player current_player, Player target_player)
            {
                // Stays true from Start until Stop, including after Update has returned true in
                // EXEC, because nothing but Stop resets m_State.
                if (m_State != STATE.NONE)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// スキルを実行するか.
            /// </summary>
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                
                // Readiness is only checked while idle; when not idle, the flow is stopped at turn
                // end, which clears a stuck state.
                if (m_State == STATE.NONE)
                {
                    // No deck size is checked here, because MinNum 0 later lets the pick end with
                    // no card.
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

                    m_StateInfo = state_info;
                    return SetReady(true);
                }

                if ( IsEndTurn( state_info ) )
                {
                    Stop();
                    return SetReady(false);
                }

                // While the flow is running and the turn has not ended, the skill reports not
                // ready so it cannot be started again mid-flow.
                return SetReady(false);
            }

            /// <summary>
            /// スキル処理の実行.
            /// </summary>
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // Start acts only from NONE; a Start while running returns false and changes no
                // state.
                if (m_State == STATE.NONE)
                {
                    // The stored log is what IsPlayPlayerLog checks in later states to decide
                    // whether this side chooses or reads the choice.
                    PlayLogInfo = log;
                    // A new run always begins moving from the first selected card.
                    m_MoveIndex = 0;

                    // 自分なら先に登録しておく
                    if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) == true)
                    {
                        // With one life left, the log entry records a choice of nothing (count 0,
                        // index -1), written before the life is given up.
                        if ( current_player.LifeCard.Count == 1 )
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_0225.SELECT_DECK_NUM] = 0;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0225.SELECT_DECK_INDEX] = -1;
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }
                        
                    }

                    // Giving up a life comes first, then the deck choice, matching the
                    // cost-then-effect order in the replay.
                    m_LifeToDrop.StartFlow(SELECT_NUM);
                    m_State = STATE.LIFE_DROP;

                    // Readiness is cleared, so from here IsExecute takes its not-idle branch until
                    // Stop.
                    SetReady(false);
                    return true;
                }

                // Already running: nothing is restarted.
                return false;
            }

            /// <summary>
            /// スキル処理の更新.
            /// </summary>
            /// <returns>true : 更新完了</returns>
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                // Stays false in every state except EXEC once no chosen card is moving, so Update
                // keeps being called until then.
                bool ret = false;

                switch (m_State)
                {
                    case STATE.LIFE_DROP:
                        {
                            if ( m_LifeToDrop.UpdateFlow(phase, current_player, target_player) )
                            {
                                // The acting player picks a card from the deck; the other side
                                // waits and reads the choice from the log.
                                m_State = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) ? STATE.SELECT_IN : STATE.CONNECT_WAITING;
                            }
                        }
                        break;

                    case STATE.SELECT_IN:
                        {
                            // The prompt text is looked up from the string table; the confirm
                            // window opened here is closed again when the pick completes.
                            Field.Instance.m_FieldUI.SetConfirmText(
                                StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                            // Clears the shared field selection flow before this skill configures
                            // it, then limits the pick to 0..SELECT_NUM deck cards.
                            Field.Instance.m_SelectCardListFlow.TypeClear();
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_FEATURE);
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);
                            Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                            // Min 0 lets the player take no card; only deck cards with the given
                            // feature and no skill can be chosen.
                            Field.Instance.m_SelectCardListFlow.MinNum = 0;
                            Field.Instance.m_SelectCardListFlow.AddTargetFeatureID("大猿");
                            // The hand scroll list is ended before the deck list opens, and the
                            // next button is switched to DECIDE for confirming the pick.
                            Field.Instance.m_HandScrollList.End();
                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
                            // Opens the list over the deck of this card's player; DECK_SELECT then
                            // polls it each frame.
                            Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK);
                            m_State = STATE.DECK_SELECT;
                        }
                        break;
                    case STATE.DECK_SELECT:
                        {
                            // If the clock is stopped, it is restarted for this card's player so
                            // the pick time counts against them; it is stopped again when the pick
                            // completes.
                            if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                            {
                                SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                            }
                            if ( Field.Instance.m_SelectCardListFlow.Update() )
                            {
                                SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                                Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                                Field.Instance.m_SelectCardListFlow.Out( ()=>
                                {
                                    // ログを登録
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0225.SELECT_DECK_NUM] = 0;
                                    // Count and every index slot are reset first so unused slots
                                    // never keep stale values; choosing nothing logs count 0 and
                                    // index -1.
                                    for (int i = 0; i < SELECT_NUM; i++)
                                    {
                                        PlayLogInfo.Param[(int)SKILL_PARAM_0225.SELECT_DECK_INDEX + i] = -1;
                                    }

                                    // The count comes from the flow, whose MaxNum was set to
                                    // SELECT_NUM, and sizes the loop into m_SelectCard.
                                    m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0225.SELECT_DECK_NUM] = m_SelectNum;
                                    for (int i = 0; i < m_SelectNum; i++)
                                    {
                                        m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                               Debug.Log("SetLogIndex:" + m_SelectCard[i].Info.PosIndex);
                                        // The card's PosIndex in the deck is logged so the other
                                        // side can find the same card by index in its own deck
                                        // list.
                                        PlayLogInfo.Param[(int)SKILL_PARAM_0225.SELECT_DECK_INDEX + i] = m_SelectCard[i].Info.PosIndex;
                                    }

                                    // The log entry is added inside the callback, after the pick
                                    // closes and before the state moves to DECK_FOCUS.
                                    PlayLog.Instance.AddLog(PlayLogInfo);
                                    m_State = STATE.DECK_FOCUS;
                                });
                                // Out finishes asynchronously; DECK_SELECT_OUT does nothing in
                                // Update until the callback moves the state to DECK_FOCUS.
                                m_State = STATE.DECK_SELECT_OUT;
                            }
                        }
                        break;

                    // 通信待ち
                    case STATE.CONNECT_WAITING:
                        {
                            // Clamped so a bad count from the log cannot overrun m_SelectCard; an
                            // invalid index cuts the count down to the cards read so far.
                            m_SelectNum = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_0225.SELECT_DECK_NUM], 0, SELECT_NUM);
                            // Logged indexes are checked against this player's deck list; for
                            // example, count 1 with index 5 on a deck of 3 fails the range check,
                            // sets m_SelectNum to 0, and DECK_FOCUS then goes straight to EXEC.
                            System.Collections.Generic.List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                            for (int i = 0; i < m_SelectNum; i++)
                            {
                                int index = PlayLogInfo.Param[(int)SKILL_PARAM_0225.SELECT_DECK_INDEX + i];
                                if (index < 0 || index >= deck.Count)
                                {
                                    Debug.LogError("NotFound Skill0225 SelectCard");
                                    m_SelectNum = i;
                                    break;
                                }
                                m_SelectCard[i] = deck[index].Card;
                            }
                            m_State = STATE.DECK_FOCUS;
                        }
                        break;

                    case STATE.DECK_FOCUS:
                        {
                            if (m_SelectNum > 0)
                            {
                                // Position is set to HAND before the card moves so anything that
                                // checks it during the tween already sees a hand card.
                                m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;          // まだ移動していないのでポジションを考慮しておく
                                // The card is given the CONTROL state before its move, rotate and
                                // scale tweens start.
                                m_SelectCard[m_MoveIndex].Info.SetState(CardInfo.STATE.CONTROL);
                                m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;          // まだ移動していないのでポジションを考慮しておく

                                // 上に移動
                                m_SelectCard[m_MoveIndex].SetMoveTween(
                                new Vector3(0.0f, 0.0f, -300.0f), 0.5f, 0.0f, true,
                                ()=>
                                {
                                    // The tween callback moves on to DECK_MOVE; DECK_FOCUS_WAIT
                                    // just idles until then.
                                    m_State = STATE.DECK_MOVE;
                                }
                                );

                                // 回転
                                m_SelectCard[m_MoveIndex].SetRotateTween(
                                new Vector3(0.0f, 0.0f, 0.0f), 0.5f, 0.0f);

                                // 拡大
                                m_SelectCard[m_MoveIndex].SetScaleTween(
                                new Vector3(1.0f, 1.0f, 1.0f), 0.5f, 0.0f);

                                m_State = STATE.DECK_FOCUS_WAIT;
                            }
                            else
                            {
                                // Nothing was chosen, so the flow goes straight to the shuffle.
                                m_State = STATE.EXEC;
                            }
                        }
                        break;

                    // 移動
                    case STATE.DECK_MOVE:
                        {
                            // Position is set again before the card's info is appended to the hand
                            // list.
                            m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;

                            // After the append, every hand card is renumbered; a hand that reaches
                            // 4 cards gets PosIndex 0 to 3 with PosNum 4, control is restored and
                            // MOVE is set so each card slides to its new slot.
                            current_player.AppendList(
                                current_player.HandCard,
                                m_SelectCard[m_MoveIndex].Info);

                            // HandIndex更新
                            for (int i = 0; i < current_player.HandCard.Count; i++)
                            {
                                current_player.HandCard[i].PosIndex = i;
                                current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                                current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);                         //コントロール復帰
                                current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);                             // 位置更新
                            }

                            // デッキIndex更新
                            System.Collections.Generic.List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                            // Deck cards are renumbered from 0 in list order with PosNum set to
                            // the list size and flagged to move to their new slots.
                            for (int i = 0; i < deck.Count; i++)
                            {
                                deck[i].PosIndex = i;
                                deck[i].PosNum = deck.Count;
                                deck[i].SetState(CardInfo.STATE.MOVE, true);                                 // 位置更新
                                deck[i].SetState(CardInfo.STATE.CONTROL, false);
                            }

                            // Updates the field's display of remaining deck cards for this card's
                            // player.
                            Field.Instance.DeckParamUpdate(
                                                current_player.Deck.GetRestNum(),
                                                Info.PlayerType);

                            // Taking a card from the deck can leave it empty, so deck-out is
                            // checked after each move.
                            phase.CheckDeckOut(current_player, target_player);

                            // With m_SelectNum of 1, m_MoveIndex becomes 1 after the first move
                            // and the flow goes on to EXEC.
                            m_MoveIndex++;
                            if (m_MoveIndex >= m_SelectNum)
                            {
                                m_State = STATE.EXEC;
                            }
                            else
                            {
                                m_State = STATE.DECK_FOCUS;
                            }
                        }
                        break;

                    // 実行
                    case STATE.EXEC:
                        {
                            bool is_moving = false;
                            // Waits until each moved card finishes its MOVE animation before
                            // shuffling, so the shuffle does not disturb cards that are still
                            // tweening.
                            for (int i = 0; i < m_SelectNum; i++)
                            {
                                if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                                {
                                    is_moving = true;
                                }
                            }

                            if (is_moving == false)
                            {
                                // デッキをシャッフル
                                current_player.Deck.Shuffle();

                                // Returns true only once the shuffle has run; m_State stays EXEC,
                                // so IsRunning keeps returning true until Stop.
                                ret = true;
                            }
                        }
                        break;
                }

                return ret;
            }

            /// <summary>
            /// スキル処理が停止.
            /// </summary>
            public override void Stop()
            {
                // Only the state is reset; any moved card, dropped life or written log entry stays
                // as it is.
                m_State = STATE.NONE;
            }

            /// <summary>
            /// スキル処理が停止.
            /// </summary>
            public override void Reset()
            {
                // Reset does the same as Stop.
                Stop();
            }
        }
    }
}
