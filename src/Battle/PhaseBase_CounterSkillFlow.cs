/*
 * Runs a counter-skill exchange as a state machine. Start stores the phase, the skill flow, the
 * counter type and the two players. Update is then called once per frame with the next-button flag
 * until it returns CANCEL or SKILL_EXEC. The flow first checks that the countering player holds a
 * usable counter card. The operating player is asked and then drags a card from the hand;
 * otherwise the choice is read from the play log, which the thinking routine fills outside PvP.
 * After the cost is paid, a nested CounterSkillFlow starts with the players swapped, and the skill
 * runs only if that nested flow cancels. END moves any chosen card to the drop pile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public partial class PhaseBase
    {
        public class CounterSkillFlow
        {
            public enum STATE
            {
                NONE = 0, // なし(0)

                SKILL_CHECK,    // スキル使用可かチェック
                LOG_WAIT,       // ログ待ち
                USE_SELECT,     // 使用する確定待ち
                SELECT_CARD,    // カード選択
                PAY_COST,       // コスト支払い

                COUNTER_CHECK,  // カウンターチェック
                COUNTER_INVALID, // カウンター無効
                EXEC_SKILL,     // スキル実行
                END,            // 終了
            }

            public enum FINISH_STATE
            {
                NONE = 0,   // なし
                CANCEL,     // 支払い不能/回答キャンセル
                SKILL_EXEC,     // スキル成功
            }

            /// <summary>
            /// Indexes into PlayLogInfo.Param for a counter entry. LogSkillUse sets EXEC to 1 and
            /// LogSkillNoUse sets it to 0. LOG_WAIT reads POSITION and INDEX to find the chosen
            /// card again.
            /// </summary>
            public enum LOG_SKILL_EXEC
            {
                POSITION = 0,   // 発動位置
                INDEX,          // 発動位置：発動インデックス
                EXEC            // 発動フラグ（0で不発、1で発動）
            }

            /// <summary>
            /// Minimum drop-pile size for the SysID "164" path. That path also needs an operating
            /// user and more than one life card, and it bypasses the normal energy payment.
            /// </summary>
            private int SPARKING_NUM = 5;  // 合体スパーキング
            
            protected PhaseBase m_Phase;
            protected StateInfo m_StateInfo;                            // 状態異常
            protected DefaultCounterBase.COUNTER_TYPE m_CounterType;    // カウンター種別
            protected Player m_CounterTarget;                           // 防御側
            protected Player m_CounterUser;                             // 防御側（発動側）
            protected STATE m_State;
            protected STATE m_NextState;
            protected FINISH_STATE m_FinishState;
            protected bool m_IsInit;

            protected PlayLogInfo m_PlayLogInfo;

            protected SkillFlow m_SkillFlow;                    // スキル実行

            protected PhaseBase.CounterSkillFlow m_CounterSkillFlow;    // カウンター実行

            protected PhaseBase.EnergyPayFlow m_EnergyPayFlow;

            protected List<Card> m_HandCardList;
            protected CardInfo m_SelectCardInfo;
            protected int m_NeedEnergyNum;

            public CounterSkillFlow()
            {
                m_EnergyPayFlow = new EnergyPayFlow();
            }

            /// <summary>
            /// Every state change arms m_IsInit, so the new state's one-time setup runs on the
            /// first Update after the change.
            /// </summary>
            protected void SetState(STATE st)
            {
                m_IsInit = true;
                m_State = st;
            }

            /// <summary>
            /// Returns the flag and clears it in the same call, so a state that tests IsInit runs
            /// its setup on exactly one frame. LOG_WAIT calls it only to discard the flag.
            /// </summary>
            protected bool IsInit()
            {
                bool ret = m_IsInit;
                m_IsInit = false;
                return ret;
            }

            public void Start(PhaseBase phase, SkillFlow skillFlow, StateInfo stateInfo, DefaultCounterBase.COUNTER_TYPE type, Player currentPlayer, Player targetPlayer)
            {
                // Each started flow creates one deeper flow and keeps reusing it. That deeper flow
                // is only started if COUNTER_CHECK is reached.
                if (m_CounterSkillFlow == null)
                {
                    m_CounterSkillFlow = new PhaseBase.CounterSkillFlow();
                }

                m_Phase = phase;
                m_SkillFlow = skillFlow;
                m_StateInfo = stateInfo;
                m_CounterType = type;
                // currentPlayer becomes the counter target and targetPlayer becomes the counter
                // user. COUNTER_CHECK passes them back in the opposite order, so the nested flow
                // gives the other side its turn to counter.
                m_CounterTarget = currentPlayer;
                m_CounterUser = targetPlayer;
                m_PlayLogInfo = null;
                m_SelectCardInfo = null;
                // Defaults to CANCEL, so any path that reaches END without running the skill
                // reports that no counter happened.
                m_FinishState = FINISH_STATE.CANCEL;
                
                // Set through the type name, so this flag is shared by every flow rather than held
                // per instance.
                PhaseBase.m_IsOutsideFlow = true;   //マッチ終了の判定（コスト不足での退場の判定）に影響する
                SetState(STATE.SKILL_CHECK);
            }

            /// <summary>
            /// Advances at most one state step per call and returns NONE while work remains. END
            /// returns the stored finish state once and resets to NONE, after which calls fall
            /// through and return NONE. next is forwarded to the energy payment and to the nested
            /// flow.
            /// </summary>
            public FINISH_STATE Update(bool next)
            {
                switch (m_State)
                {
                    case STATE.SKILL_CHECK:
                        // カウンター用スキル使用可かチェック
                        if (CheckCounterSkill(m_CounterType, m_CounterUser))
                        {
                            // 操作権が相手プレイヤーかつ、使用者が相手プレイヤー＝操作権が自分
                            if (m_CounterUser.IsOperationPlayer())
                            {
                                // 使用しますか？
                                SetState(STATE.USE_SELECT);

                            }
                            else
                            {
                                // ログ待ちへ
                                SetState(STATE.LOG_WAIT);
                            }
                        }
                        else
                        {
                            // No hand card can counter, so the flow finishes at once with CANCEL,
                            // without a prompt or a log entry.
                            SetFinish(false);
                        }
                        break;
                    case STATE.LOG_WAIT:
                        // Discards the setup flag. This state simply polls on every call until a
                        // log entry is available.
                        IsInit();

                        // 手番のプレイヤーが操作プレイヤーでない場合は思考ルーチンへ切り替え
                        if (!Setting.Instance.m_IsPvp)
                        {
                            // Outside PvP, the thinking routine decides for the countering player
                            // and pushes its decision into the play log. That entry is then read
                            // below like any other log. Counter types other than ATTACK and APPEAR
                            // add nothing here.
                            PlayLogInfo logInfo = null;
                            switch (m_CounterType)
                            {
                                case DefaultCounterBase.COUNTER_TYPE.ATTACK:
                                    logInfo = Field.Instance.m_ThinkingRoutineManager.ThinkingCounterAttack(m_CounterUser, m_SkillFlow);
                                    break;
                                case DefaultCounterBase.COUNTER_TYPE.APPEAR:
                                    logInfo = Field.Instance.m_ThinkingRoutineManager.ThinkingCounterPlace(m_CounterUser, m_SkillFlow);
                                    break;
                            }

                            if (logInfo != null)
                            {
                                PlayLog.Instance.AddLog(logInfo);
                            }
                        }

                        // While GetLog returns null, the state stays in LOG_WAIT and tries again
                        // on the next call.
                        var log = PlayLog.Instance.GetLog();
                        if (log != null)
                        {
                            // EXEC 1 means the counter was used, and the card is found from
                            // POSITION and INDEX. For example, INDEX 2 picks the third entry of
                            // the list GetCardList returns for that position. Any other EXEC value
                            // finishes with CANCEL.
                            if (log.Param[(int)LOG_SKILL_EXEC.EXEC] == 1)
                            {
                                m_PlayLogInfo = log;

                                // 位置からカードリストを取得し、使用するカードを取得
                                CardInfo.POSITION position = (CardInfo.POSITION)m_PlayLogInfo.Param[(int)PhaseBase.CounterSkillFlow.LOG_SKILL_EXEC.POSITION];
                                List<CardInfo> useCardList = m_CounterUser.GetCardList(position);
                                m_SelectCardInfo = useCardList[m_PlayLogInfo.Param[(int)PhaseBase.CounterSkillFlow.LOG_SKILL_EXEC.INDEX]];

                                // 支払いへ
                                SetState(STATE.PAY_COST);
                            }
                            else
                            {
                                SetFinish(false);
                            }
                        }

                        break;
                    case STATE.USE_SELECT:
                        // The confirm window and both callbacks are set up once. After that the
                        // state just waits, and the buttons move the flow on from their callbacks.
                        if (IsInit())
                        {
                            // 効果発動しますか？
                            Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Counter_confirm"));
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                            Field.Instance.m_FieldUI.SetConfirmButtonActive(true);
                            // Red declines. An entry with EXEC 0 is logged, which is what LOG_WAIT
                            // reads as a refusal, and the flow finishes with CANCEL.
                            Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(delegate ()
                            {
                                PlayLog.Instance.AddLog(LogSkillNoUse());
                                SetFinish(false);
                            });
                            // Blue accepts and moves on to choosing a hand card.
                            Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(delegate ()
                            {
                                SetState(STATE.SELECT_CARD);
                            });
                        }
                        break;
                    case STATE.SELECT_CARD:
                        if (IsInit())
                        {
                            // The confirm UI is hidden and the next button is made invalid while a
                            // card is being picked.
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                            Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);

                            // カウンター用枠
                            UpdateHintFrame(m_CounterUser, true);
                        }

                        // Restarts the hand scroll list with a fresh card list whenever it is not
                        // already waiting. This includes the return from a cancelled payment.
                        if (!Field.Instance.m_HandScrollList.IsHandWait())
                        {
                            m_HandCardList = m_CounterUser.CreateCardList(m_CounterUser.HandCard);
                            Field.Instance.m_HandScrollList.Start(m_HandCardList, m_CounterUser.IsType(), true);
                        }

                        TouchScreen.TouchInfo tt = TouchScreen.Instance.GetTouchInfo(0);
                        // A card is taken only when a touch ends while a card is being dragged. A
                        // release with nothing dragged leaves the state unchanged.
                        if(tt.state == TouchScreen.TouchState.Ended)
                        {
                            Card dragCard = Field.Instance.m_HandScrollList.GetDragCard();
                            if (dragCard != null)
                            {
                                Field.Instance.m_HandScrollList.End();
                                m_SelectCardInfo = dragCard.GetCardInfo();
                                // カウンター用枠
                                UpdateHintFrame(m_CounterUser, false);
                                SetState(STATE.PAY_COST);
                            }
                        }
                        // The list selection is reset after every frame's check, whether or not a
                        // card was taken.
                        Field.Instance.m_HandScrollList.SelectReset();
                        break;
                    case STATE.PAY_COST:
                        // 合体スパーキング 選択操作かつスパーキングカードがドロップにN枚以上あればスパーキングか分散決められる 念のためLSがなくなったらだめ
                        if (   m_CounterUser.IsOperationPlayer()
                            && m_SelectCardInfo.SysID == "164" 
                            && m_CounterUser.DropCard.Count >= SPARKING_NUM
                            && m_CounterUser.LifeCard.Count > 1)
                        {
                            // On the SysID "164" path, the card goes to EXTRA, is logged and
                            // reaches COUNTER_CHECK in the same frame, without opening the energy
                            // window.
                            m_SelectCardInfo.Position = CardInfo.POSITION.EXTRA;
                            // スキルログ記録
                            PlayLogInfo logInfo = LogSkillUse();
                            if (m_CounterUser.IsOperationPlayer())
                            {
                                PlayLog.Instance.AddLog(logInfo);
                            }

                            m_SelectCardInfo.SetState(CardInfo.STATE.CONTROL, false);
                            m_SelectCardInfo.SetState(CardInfo.STATE.MOVE, true); //最終位置にカードを移動させる

                            // カウンターチェックへ
                            SetState(STATE.COUNTER_CHECK);   
                        }
                        // 通常コスト
                        else
                        {
                            // Payment setup runs once per entry into PAY_COST. m_PlayLogInfo is
                            // null for a local choice and set for a log-driven one.
                            // EnergyPayFlow.Init saves and replaces the next button only when it
                            // is null.
                            if (IsInit())
                            {
                                m_NeedEnergyNum = m_EnergyPayFlow.Init(m_Phase, m_CounterUser, m_CounterUser.IsType(), m_SelectCardInfo, m_SelectCardInfo.Card, false, m_PlayLogInfo);
                            }

                            EnergyPayFlow.ENERGY_PAY state = m_EnergyPayFlow.Update(next);
                            // A cancelled payment sends the dragged card back and returns to card
                            // selection, whose setup runs again because SetState re-arms it.
                            if (state == EnergyPayFlow.ENERGY_PAY.CANCEL)
                            {
                                Field.Instance.m_HandScrollList.ReqDragReturn();
                                // カード選択へ
                                SetState(STATE.SELECT_CARD);
                            }
                            // Once payment completes, the card is placed at EXTRA, logged,
                            // released from control and moved to its final position before the
                            // counter check.
                            if (state == EnergyPayFlow.ENERGY_PAY.COMPLETE)
                            {
                                m_SelectCardInfo.Position = CardInfo.POSITION.EXTRA;

                                // スキルログ記録
                                PlayLogInfo logInfo = LogSkillUse();
                                // Only the operating player writes the use entry. A log-driven
                                // flow has already consumed its entry in LOG_WAIT.
                                if (m_CounterUser.IsOperationPlayer())
                                {
                                    PlayLog.Instance.AddLog(logInfo);
                                }

                                m_SelectCardInfo.SetState(CardInfo.STATE.CONTROL, false);
                                m_SelectCardInfo.SetState(CardInfo.STATE.MOVE, true); //最終位置にカードを移動させる
                                // カウンターチェックへ
                                SetState(STATE.COUNTER_CHECK);
                            }
                        }
                        break;
                    case STATE.COUNTER_CHECK:
                        // The nested flow starts with the COUNTER type and the two players
                        // swapped, so the player this flow was countering now gets the chance to
                        // counter.
                        if (IsInit())
                        {
                            m_CounterSkillFlow.Start(m_Phase, m_SkillFlow, m_StateInfo, DefaultCounterBase.COUNTER_TYPE.COUNTER, m_CounterUser, m_CounterTarget);
                        }

                        FINISH_STATE counterState = m_CounterSkillFlow.Update(next);
                        if (counterState != FINISH_STATE.NONE)
                        {
                            // CANCEL from the nested flow means no one countered this counter, so
                            // the skill runs. SKILL_EXEC means it was countered, so this skill is
                            // voided.
                            if (counterState == FINISH_STATE.CANCEL)
                            {
                                // スキルを実行する
                                SetState(STATE.EXEC_SKILL);
                            }
                            else
                            {
                                // スキルを無効化する
                                SetState(STATE.COUNTER_INVALID);
                            }
                        }
                        break;
                    case STATE.COUNTER_INVALID:
                        // A voided counter finishes as CANCEL, but the chosen card is still moved
                        // to the drop pile in END.
                        SetFinish(false);
                        break;
                    case STATE.EXEC_SKILL:
                        // The target and the selected card's skill are checked and started once.
                        // SkillFlow.Update is then polled every frame until it reports done.
                        if(IsInit())
                        {
                            m_SkillFlow.CheckSkill(m_StateInfo, m_CounterTarget, m_CounterUser);
                            m_SkillFlow.CounterStart(m_SelectCardInfo.Card, m_CounterUser, null);
                        }
                        if(m_SkillFlow.Update(m_Phase))
                        {
                            m_SkillFlow.End();
                            SetFinish(true);
                        }
                        break;
                    case STATE.END:
                        // Only a chosen card is moved. LogSkillNoUse clears m_SelectCardInfo on a
                        // refusal, and Start clears it before any choice is made.
                        if (m_SelectCardInfo != null)
                        {
                            m_SelectCardInfo.Position = CardInfo.POSITION.DROP;
                            m_SelectCardInfo.SetState(CardInfo.STATE.SELECT, false);
                            m_SelectCardInfo.SetState(CardInfo.STATE.MOVE, true); //最終位置にカードを移動させる

                            for (int i = 0; i < m_CounterUser.DropCard.Count; i++)
                            {
                                // Every existing drop card gets a slot count one above the current
                                // pile size, leaving room for the card appended below. For
                                // example, with 3 cards in the pile, each gets PosNum 4.
                                m_CounterUser.DropCard[i].PosNum = m_CounterUser.DropCard.Count + 1;
                                m_CounterUser.DropCard[i].SetState(CardInfo.STATE.MOVE, true); //最終位置にカードを移動させる
                            }

                            // AppendList returns the new card's index in the drop list. That index
                            // and the new count drive the drop display tween for this player.
                            int selectCardIndex = m_CounterUser.AppendList(m_CounterUser.DropCard, m_SelectCardInfo);
                            Field.Instance.DropParamUpdateTween(
                                (int)m_CounterUser.HeroCard.PlayerType,
                                selectCardIndex,
                                m_CounterUser.DropCard.Count);

                            m_CounterUser.TrimListAndMove(m_CounterUser.HandCard, CardInfo.POSITION.HAND);
                        }
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        Field.Instance.m_FieldUI.SetConfirmButtonActive(false);

                        // Resetting to NONE makes this the only call that returns a finish state;
                        // later calls return NONE until Start runs again.
                        SetState(STATE.NONE);
                        return m_FinishState;
                }

                return FINISH_STATE.NONE;
            }

            /// <summary>
            /// Only records the outcome and jumps to END. The caller receives the result on the
            /// Update call that handles END.
            /// </summary>
            protected void SetFinish(bool isExec)
            {
                if (isExec)
                {
                    m_FinishState = FINISH_STATE.SKILL_EXEC;
                }
                else
                {
                    m_FinishState = FINISH_STATE.CANCEL;
                }

                SetState(STATE.END);
            }

            /// <summary>
            /// Returns true at the first hand card that has a counter skill of this type and can be
            /// used. The SysID "183" card also needs its first skill's IsExecute to pass. The SysID
            /// "164" card can qualify through the drop and life conditions even without enough
            /// energy. Any other card needs IsOKPayCost. An empty hand returns false.
            /// </summary>
            public bool CheckCounterSkill(DefaultCounterBase.COUNTER_TYPE counter_type, Player player)
            {
                for (int i = 0; i < player.HandCard.Count; i++)
                {
                    if (player.HandCard[i].IsOwnCounterSkill(counter_type))
                    {
                        // 相手がスキル使用したかどうかの判定を付与
                        if (player.HandCard[i].SysID == "183")
                        {
                            if (!player.HandCard[i].SkillList[0].IsExecute(m_StateInfo, m_CounterUser, m_CounterTarget))
                            {
                                continue;
                            }
                        }

                        // 合体スパーキング 選択操作かつスパーキングカードがドロップにN枚以上あればスパーキングか分散決められる 念のためLSがなくなったらだめ
                        if ( m_CounterUser.IsOperationPlayer()
                            && player.HandCard[i].SysID == "164"
                            && player.DropCard.Count >= SPARKING_NUM
                            && player.LifeCard.Count > 1)
                        {
                            return true;
                        }

                        if (player.IsOKPayCost(player.HandCard[i]))
                            return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Builds a COUNTER_EXEC entry by passing the user, the chosen card and the payment
            /// flow to CommonEnergyDrop, then marks it as used.
            /// </summary>
            protected PlayLogInfo LogSkillUse()
            {
                PlayLogInfo logInfo = new PlayLogInfo(m_StateInfo);

                CommonEnergyDrop(ref logInfo, PlayLogInfo.TYPE.COUNTER_EXEC, m_CounterUser, m_SelectCardInfo, m_EnergyPayFlow);

                logInfo.Param[(int)LOG_SKILL_EXEC.EXEC] = 1;

                return logInfo;
            }

            protected PlayLogInfo LogSkillNoUse()
            {
                PlayLogInfo logInfo = new PlayLogInfo(m_StateInfo);

                logInfo.LogType = PlayLogInfo.TYPE.COUNTER_EXEC;
                logInfo.Param[(int)LOG_SKILL_EXEC.EXEC] = 0;
                // Forgetting the choice here stops END from moving any card after a refusal.
                m_SelectCardInfo = null;

                return logInfo;
            }

            /// <summary>
            /// カウンター用枠の更新
            /// </summary>
            ///<param name="player"> 参照するプレイヤー </param>
            ///<param name="enable"> カウンター用枠を表示させるか </param>
            private void UpdateHintFrame(Player player, bool enable)
            {
                // カードの表示を初期化
                for (int i = 0; i < player.HandCard.Count; i++)
                {
                    // Every hand card is undimmed first, so both showing and hiding start from a
                    // clean hand.
                    player.HandCard[i].SetState(CardInfo.STATE.DIM, false);
                    player.HandCard[i].IsUpdateParam = true;
                }

                if (enable)
                {
                    // いったんその時表示しているものをすべて消す
                    ClearHintFrame();

                    // count is the next free entry in m_HintFrame. Each target card takes one, so
                    // the array must hold at least as many frames as there are target cards.
                    int count = 0;
                    // カウンター対象となるレベルアップできるカードにカウンター用枠を被せる
                    for (int i = 0; i < player.HandCard.Count; i++)
                    {
                        bool isTarget = false;
                        // レベルアップカードか確認
                        if (player.HandCard[i].IsExtraCard())
                        {
                            // An extra card is a target only if it has this counter type's skill
                            // and its cost can be paid. For ATTACK counters, the SysID "164"
                            // conditions override both checks. Cards that are not extra cards, or
                            // are in the TU_NON_SELECT state, are never targets.
                            isTarget = true;
                            // カウンター可能なスキルを持っているか確認
                            if (!player.HandCard[i].IsOwnCounterSkill(m_CounterType))
                                isTarget = false;
                            // エネルギーが足りるか確認
                            if (!player.IsOKPayCost(player.HandCard[i]))
                                isTarget = false;

                            // 合体スパーキングの確認
                            if ( m_CounterType == DefaultCounterBase.COUNTER_TYPE.ATTACK
                                 && m_CounterUser.IsOperationPlayer()
                                 && player.HandCard[i].SysID == "164"
                                 && player.DropCard.Count >= SPARKING_NUM
                                 && player.LifeCard.Count > 1)
                            {
                                isTarget = true; 
                            }

						}
						else
                        {
                            isTarget = false;
                        }

                        if (player.HandCard[i].IsState(CardInfo.STATE.TU_NON_SELECT))
                        {
                            isTarget = false;
                        }

                        if (isTarget)
                        {
                            // カウンター用枠を収得し親子設定
                            Field.Instance.m_HintFrame[count].transform.SetParent(player.HandCard[i].Card.transform, false);
                            Field.Instance.m_HintFrame[count].gameObject.SetActive(true);
                            LeanTween.cancel(Field.Instance.m_HintFrame[count].gameObject);
                            // Any running tween on the frame is cancelled first so fades do not
                            // stack. The frame then fades in from 0 to 1 over 0.2 seconds.
                            LeanTween.value(Field.Instance.m_HintFrame[count].gameObject, 0, 1, 0.2f).setOnUpdate(Field.Instance.m_HintFrame[count].SetAlpha);
                            count++;
                        }
                        else
                        {
                            // Non-targets are dimmed and flagged for a parameter refresh.
                            player.HandCard[i].SetState(CardInfo.STATE.DIM, true);
                            player.HandCard[i].IsUpdateParam = true;
                        }
                    }
                }
                else
                {
                    // Each frame fades from its current alpha to 0 over 0.2 seconds. Only on
                    // completion is it deactivated, set back to the Default layer and reparented
                    // to the root. The index is passed as the completion parameter, so each
                    // callback acts on its own frame.
                    for (int j = 0; j < Field.Instance.m_HintFrame.Length; j++)
                    {
                        LeanTween.cancel(Field.Instance.m_HintFrame[j].gameObject);
                        LeanTween.value(Field.Instance.m_HintFrame[j].gameObject, Field.Instance.m_HintFrame[j].GetAlpha(), 0, 0.2f)
                            .setOnUpdate(Field.Instance.m_HintFrame[j].SetAlpha)
                            .setOnCompleteParam(j)
                            .setOnComplete((object index) =>
                                {
                                    Field.Instance.m_HintFrame[(int)index].gameObject.SetActive(false);
                                    Field.Instance.m_HintFrame[(int)index].SetLayer(LayerMask.NameToLayer("Default"));
                                    Field.Instance.m_HintFrame[(int)index].transform.SetParent(Field.Instance.m_HintFrameRoot.transform, false);
                                }
                            );
                        
                    }
                }
            }

            /// <summary>
            /// すべてのカウンター用枠を消す（表示しない、親子削除、初期化）
            /// </summary>
            private void ClearHintFrame()
            {
                // Unlike the hide path, this resets each frame at once with no fade, so the frames
                // can be reattached in the same call.
                for (int i = 0; i < Field.Instance.m_HintFrame.Length; i++)
                {
                    // 枠を非表示にして
                    LeanTween.cancel(Field.Instance.m_HintFrame[i].gameObject);
                    Field.Instance.m_HintFrame[i].SetAlpha(0.0f);
                    Field.Instance.m_HintFrame[i].gameObject.SetActive(false);
                    Field.Instance.m_HintFrame[i].SetLayer(LayerMask.NameToLayer("Default"));
                    // 親子も解除する
                    Field.Instance.m_HintFrame[i].transform.SetParent(Field.Instance.m_HintFrameRoot.transform, false);
                }
            }
        }
    }
}
