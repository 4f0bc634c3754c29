/*
 * Runs an awaken skill that becomes ready once the player's life cards drop to the border, lets
 * that player optionally pull one matching character card from the drop pile into hand, and then
 * runs the evolution flow. Start picks one of two paths. When the log belongs to the local player,
 * the card is chosen through the select list and the choice is written into PlayLogInfo.Param.
 * Otherwise the choice is read back from those same Param slots. Both paths share the tween,
 * hand-move, drop-trim and EvolutionFlow steps through m_SubState, m_SelectCard and m_MoveIndex.
 * The caller is expected to call IsExecute, then Start, then Update each frame until Update
 * returns true.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0129
    {
        /// <summary>
        /// AWAKE
        /// </summary>
        public class Evolution : DefaultEvolution
        {
            /// <summary>
            /// スキルパラメータ
            /// </summary>
            public enum SKILL_PARAM_0480
            {
                /// <summary> 選択したキャラの数 </summary>
                SELECT_CHARACTER_NUM = DefaultParam.SELECT_CONT,
                /// <summary> 選択したキャラの番号 </summary>
                SELECT_CHARACTER_INDEX,
            }

            //**************************************************
            // サブステート
            //**************************************************
            /// <summary>
            /// サブステート
            /// </summary>
            public enum SUB_STATE
            {
                /// <summary> 無し </summary>
                NONE,
                /// <summary> スキル説明のフェードイン・フェードアウト </summary>
                FADE,
                /// <summary> 選択 </summary>
                SELECT,
                /// <summary> 選択 終了待ち </summary>
                SELECT_OUT,
                /// <summary> 通信待機 </summary>
                CONNECT_WAITING,
                /// <summary> カードを前に出す </summary>
                FOCUS_UP,
                /// <summary> カードを前に出す 終了待ち </summary>
                FOCUS_WAIT,
                /// <summary> 手札へ移動 </summary>
                HAND_MOVE,
                /// <summary> 手札へ移動 終了待ち </summary>
                HAND_MOVE_WAIT,
                /// <summary> 獲得 </summary>
                EVOLUTION,
                /// <summary> 獲得 終了待ち </summary>
                EVOLUTION_WAIT,
            }

            /// <summary> ライフボーダー </summary>
            private const int LIFE_BORDER = 3;
            /// <summary> 選択数 </summary>
            private const int SELECT_NUM = 1;

            /// <summary> サブステート </summary>
            private SUB_STATE m_SubState;
            /// <summary> 選んだ数 </summary>
            private int m_SelectNum;
            /// <summary> 選択したカード </summary>
            private Card[] m_SelectCard = new Card[SELECT_NUM];
            /// <summary> カードを動かしている番号 </summary>
            private int m_MoveIndex;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public Evolution() : base() { }

            /// <summary>
            /// スキル 生成
            /// </summary>
            /// <returns>生成したスキル</returns>
            public static SkillBase Create()
            {
                // No SetParam call is shown for the select limits; SELECT_NUM and the target
                // character are fixed inside Update instead.
                Evolution ret = new Evolution();
                // The life border of 3 is handed to the base setup together with a zero and the
                // HAND type; IsExecute later compares the life card count against m_LifeBorder.
                ret.SetParam(LIFE_BORDER, 0, TYPE.HAND);
                return ret;
            }

            //**************************************************
            // SkillActivated override
            //**************************************************

            /// <summary>
            /// エフェクトの再生がされるかどうか
            /// </summary>
            /// <returns>再生がされるならtrue</returns>
            public override bool IsPlayEffect()
            {
                // The effect plays only in the first sub-state after Start. That is FADE when the
                // local player chooses, or CONNECT_WAITING when the choice comes from the log;
                // both states are left within a single Update.
                return (m_SubState == SUB_STATE.FADE || m_SubState == SUB_STATE.CONNECT_WAITING);
            }

            /// <summary>
            /// スキルの実行中か
            /// </summary>
            /// <param name="currentPlayer">自分</param>
            /// <param name="targetPlayer">相手</param>
            /// <returns>実行中ならtrue</returns>
            public override bool IsRunning(Player currentPlayer, Player targetPlayer)
            {
                // Any sub-state other than NONE counts as running, including the idle wait states
                // SELECT_OUT and FOCUS_WAIT that Update has no case for.
                return (m_SubState != SUB_STATE.NONE);
            }

            /// <summary>
            /// 実行できるかをチェックし、
            /// </summary>
            /// <param name="stateInfo">状態</param>
            /// <param name="currentPlayer">自プレイヤー</param>
            /// <param name="targetPlayer">相手プレイヤー</param>
            /// <returns>実行できるならtrue</returns>
            public override bool IsExecute(StateInfo stateInfo, Player currentPlayer, Player targetPlayer)
            {
                // 実行状態
                if (m_SubState == SUB_STATE.NONE)
                {
                    // スキルが発動できない
                    if (!IsEnableSkill(currentPlayer, targetPlayer))
                    {
                        // When the base enable check fails, readiness is cleared and the value
                        // comes from SetReady.
                        return SetReady(false);
                    }

                    // ライフがボーダー以下になっていない場合
                    if (currentPlayer.LifeCard.Count > m_LifeBorder)
                    {
                        // The life check is strict. With a border of 3, four life cards block the
                        // skill, while three or fewer let it through to the ready branch, which
                        // sends the evolution-possible flag only when IsReady was not yet set.
                        return SetReady(false);
                    }

                    // 準備完了フラグがたっていない場合
                    if (!IsReady)
                    {
                        // エボ可能を送る
                        Card.SetEvolutionPossible(true);
                    }

                    // 準備完了しているを返す
                    return SetReady(true);
                }

                // While the skill is running it never reports ready, so it cannot be triggered
                // again part way through the flow.
                return false;
            }

            /// <summary>
            /// スキル の開始
            /// </summary>
            /// <param name="currentPlayer">起動したプレイヤー</param>
            /// <param name="targetPlayer">相手</param>
            /// <param name="log">実行開始されたログ</param>
            /// <returns>開始に成功した場合 true </returns>
            public override bool Start(Player currentPlayer, Player targetPlayer, PlayLogInfo log)
            {
                // 止まっている
                if (m_SubState == SUB_STATE.NONE)
                {
                    // A new EvolutionFlow is created on every start so nothing carries over from
                    // an earlier run; the EVOLUTION case calls Init on this instance.
                    m_EvolutionFlow = new PhaseBase.EvolutionFlow();
                    PlayLogInfo = log;
                    // Clearing IsReady means the next ready check after this run sends
                    // SetEvolutionPossible(true) again.
                    IsReady = false;
                    // HAND_MOVE_WAIT advances m_MoveIndex through m_SelectCard, so it must begin
                    // at slot 0.
                    m_MoveIndex = 0;
                    // On the local player's own log the choice is made in the UI starting at FADE;
                    // on any other log the choice is rebuilt from PlayLogInfo.Param in
                    // CONNECT_WAITING.
                    m_SubState = (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) ? SUB_STATE.FADE : SUB_STATE.CONNECT_WAITING;
                    return true;
                }

                // A start request while already running is refused and leaves the current state
                // untouched.
                return false;
            }

            /// <summary>
            /// スキル の更新
            /// </summary>
            /// <param name="phase">フェーズ</param>
            /// <param name="currentPlayer">更新するプレイヤー</param>
            /// <param name="targetPlayer">相手</param>
            /// <returns>スキル終了したら true </returns>
            public override bool Update(PhaseBase phase, Player currentPlayer, Player targetPlayer)
            {
                // Only EVOLUTION_WAIT can set this to true; every other case returns false and
                // keeps the skill running.
                bool result = false;

                switch (m_SubState)
                {
                    // フェード
                    case SUB_STATE.FADE:
                        {
                            // 選択肢を下げる
                            phase.SetActiveChoice(false);

                            // ドロップのカードがあるなら
                            if (0 < currentPlayer.DropCard.Count)
                            {
                                // フィールドのUIの更新
                                Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                                // The confirm window stays up for the whole selection and is
                                // closed in SELECT once the list reports it is done.
                                Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

                                // 選ぶカードをドロップにして選択開始
                                Field.Instance.m_SelectCardListFlow.TypeClear();
                                // The two select types are combined, so the list enforces both the
                                // count bounds and the character filter.
                                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                                // With a maximum of 1 and a minimum of 0, the player may confirm
                                // without picking anything. That gives a count of 0, which later
                                // sends FOCUS_UP straight to EVOLUTION.
                                Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                                Field.Instance.m_SelectCardListFlow.MinNum = 0;
                                // Only drop cards matching this fixed character ID string are
                                // offered for selection.
                                Field.Instance.m_SelectCardListFlow.AddTargetCharaID("ヴァドス");
                                Field.Instance.m_HandScrollList.End();
                                // Opens the select list over the current player's drop pile. The
                                // hand scroll list is ended just before this call.
                                Field.Instance.m_SelectCardListFlow.In(phase, currentPlayer, Info.PlayerType, CardInfo.POSITION.DROP);

                                // 選択にする
                                m_SubState = SUB_STATE.SELECT;

                            }
                            // 無い場合
                            else
                            {
                                // パラメータをセット
                                if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                                {
                                    // With an empty drop pile the log records zero picks and index
                                    // -1, so a side replaying this log takes the zero-count branch
                                    // in CONNECT_WAITING.
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_CHARACTER_NUM] = 0;
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_CHARACTER_INDEX] = -1;
                                }
                                // Nothing to choose, so the flow goes straight to the evolution
                                // itself.
                                m_SubState = SUB_STATE.EVOLUTION;
                            }
                            break;
                        }

                    // 選択
                    case SUB_STATE.SELECT:
                        {
                            // 持ち時間を進める
                            if (ChessClock.Instance.IsStop())
                            {
                                // The player's clock runs while they choose. It is started only
                                // when stopped, so calling this every frame does not restart it.
                                ChessClock.Instance.CountStart(Info.PlayerType);
                            }

                            // 選択が終了しているか
                            if (Field.Instance.m_SelectCardListFlow.Update())
                            {
                                // The clock stops as soon as the list reports the selection
                                // finished, before the Out animation.
                                ChessClock.Instance.StopTime();

                                // フィールドのUIの更新
                                Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                                // 選んだパラメータを追加し、終了にしているのかをチェック
                                Field.Instance.m_SelectCardListFlow.Out(
                                    () =>
                                    {
                                        // The defaults are written first, so with zero picks the
                                        // log still ends up holding count 0 and index -1.
                                        PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_CHARACTER_NUM] = 0;
                                        PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_CHARACTER_INDEX] = -1;
                                        // The count comes from the select list and is at most
                                        // SELECT_NUM, so the loop writes at most one index slot.
                                        m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                        PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_CHARACTER_NUM] = m_SelectNum;

                                        // 選択されたカードを
                                        for (int i = 0; i < m_SelectNum; i++)
                                        {
                                            m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                            // The drop-pile PosIndex is logged so that
                                            // CONNECT_WAITING on the other side can find the same
                                            // card by indexing DropCard.
                                            PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_CHARACTER_INDEX + i] = m_SelectCard[i].Info.PosIndex;
                                        }

                                        // スキル発動へ移行
                                        m_SubState = SUB_STATE.FOCUS_UP;
                                    }
                                );

                                // Update has no SELECT_OUT case, so each frame does nothing here.
                                // Only the Out callback moves the state on to FOCUS_UP.
                                m_SubState = SUB_STATE.SELECT_OUT;
                            }
                            break;
                        }

                    // 相手待ち
                    case SUB_STATE.CONNECT_WAITING:
                        {
                            // 選択肢を下げる
                            phase.SetActiveChoice(false);

                            // 選んだ数が0でない場合
                            m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_CHARACTER_NUM];
                            // The logged count is capped at SELECT_NUM so it cannot overrun
                            // m_SelectCard, which has room for exactly one card. For example, a
                            // logged 3 becomes 1.
                            if (m_SelectNum > SELECT_NUM)
                            {
                                m_SelectNum = SELECT_NUM;
                            }
                            // Counts of zero or below skip the card move entirely.
                            if (m_SelectNum > 0)
                            {
                                // 選択されたカードを
                                for (int i = 0; i < m_SelectNum; i++)
                                {
                                    // This reads the base index slot, which holds the single
                                    // possible pick.
                                    int index = PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_CHARACTER_INDEX];
                                    // An index outside the drop pile throws away the whole
                                    // selection. For example, index 5 with 3 drop cards sets the
                                    // count to 0 and sends the flow to EVOLUTION.
                                    if (index < 0 || index >= currentPlayer.DropCard.Count)
                                    {
                                        m_SelectNum = 0;
                                        break;
                                    }
                                    // Holds the Card object so FOCUS_UP can tween it and HAND_MOVE
                                    // can append its Info.
                                    m_SelectCard[i] = currentPlayer.DropCard[index].Card;
                                }

                                // スキル発動へ移行
                                m_SubState = (m_SelectNum > 0) ? SUB_STATE.FOCUS_UP : SUB_STATE.EVOLUTION;
                            }
                            // 否ならそのまま終了
                            else
                            {
                                m_SubState = SUB_STATE.EVOLUTION;
                            }
                            break;
                        }

                    // フォーカスを前に
                    case SUB_STATE.FOCUS_UP:
                        {

                            // 選んだ数が0でない場合
                            if (m_SelectNum > 0)
                            {
                                // フォーカスアップの設定
                                m_SelectCard[m_MoveIndex].Info.SkillReset();
                                // The card is marked CONTROL and its logical position is switched
                                // to HAND before it is appended to the hand list. This is what
                                // separates it from the cards that stay in the drop pile when
                                // TrimList runs.
                                m_SelectCard[m_MoveIndex].Info.SetState(CardInfo.STATE.CONTROL, true);
                                m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
                                // Moves the card to z -300 over 0.5 seconds. Only this move
                                // tween's completion callback advances the state to HAND_MOVE; the
                                // rotate and scale tweens run alongside it with no callback.
                                m_SelectCard[m_MoveIndex].SetMoveTween(new Vector3(0.0f, 0.0f, -300.0f), 0.5f, 0.0f, true, 
                                    () =>
                                    {
                                        m_SubState = SUB_STATE.HAND_MOVE;
                                    }
                                );
                                m_SelectCard[m_MoveIndex].SetRotateTween(new Vector3(0.0f, 0.0f, 0.0f), 0.5f, 0.0f);
                                // Rotation and scale are reset to identity so the card matches the
                                // hand layout before it joins the hand.
                                m_SelectCard[m_MoveIndex].SetScaleTween(new Vector3(1.0f, 1.0f, 1.0f), 0.5f, 0.0f);

                                // 終了待ち
                                m_SubState = SUB_STATE.FOCUS_WAIT;
                            }
                            // 否なら獲得処理へ
                            else
                            {
                                // No picks, so the card move is skipped.
                                m_SubState = SUB_STATE.EVOLUTION;
                            }
                            break;
                        }

                    // 手札へ移動
                    case SUB_STATE.HAND_MOVE:
                        {
                            // Adds the selected card's Info to the end of the hand list.
                            currentPlayer.AppendList(currentPlayer.HandCard, m_SelectCard[m_MoveIndex].Info);
                            for (int i = 0; i < currentPlayer.HandCard.Count; i++)
                            {
                                // Every hand card is renumbered and given the new hand size. For
                                // example, with 4 cards plus the new one, each card gets PosNum 5
                                // and PosIndex 0 to 4.
                                currentPlayer.HandCard[i].PosIndex = i;
                                currentPlayer.HandCard[i].PosNum = currentPlayer.HandCard.Count;
                                // CONTROL is cleared and MOVE set on all hand cards so they
                                // animate into their new slots. HAND_MOVE_WAIT waits for MOVE to
                                // clear.
                                currentPlayer.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                                currentPlayer.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                            }
                            // The drop list is trimmed by the DROP position. The moved card no
                            // longer carries that position after FOCUS_UP.
                            currentPlayer.TrimList(currentPlayer.DropCard, CardInfo.POSITION.DROP);
                            // Refreshes the drop count display after the trim so it shows the
                            // reduced pile.
                            Field.Instance.DropParamUpdate(currentPlayer.DropCard.Count, Info.PlayerType);

                            m_SubState = SUB_STATE.HAND_MOVE_WAIT;
                            break;
                        }

                    // 手札に移動中
                    case SUB_STATE.HAND_MOVE_WAIT:
                        {
                            // 移動中か
                            bool isConnect = false;
                            // Scans until any hand card still has MOVE set; one moving card is
                            // enough to wait another frame.
                            for (int i = 0; i < currentPlayer.HandCard.Count; i++)
                            {
                                // 移動中なら
                                if (currentPlayer.HandCard[i].IsState(CardInfo.STATE.MOVE))
                                {
                                    // 移動中なので、ループから抜ける
                                    isConnect = true;
                                    // Stops scanning at the first moving card, since one is enough
                                    // to keep waiting.
                                    break;
                                }
                            }

                            // 移動が終了しているなら
                            if (!isConnect)
                            {
                                // 番号を進める
                                m_MoveIndex++;

                                // カードを全て動かしているなら
                                if (m_MoveIndex >= m_SelectNum)
                                {
                                    // スキル発動へ移行
                                    m_SubState = SUB_STATE.EVOLUTION;
                                }
                                // 動かせるカードがあるなら
                                else
                                {
                                    // ハンドにセットするステートに設定
                                    m_SubState = SUB_STATE.FOCUS_UP;
                                }
                            }
                            // After all selected cards are placed, the state goes on to EVOLUTION.
                            // Otherwise it loops back to FOCUS_UP for the next m_MoveIndex, which
                            // never happens with SELECT_NUM at 1.
                            break;
                        }

                    // 獲得
                    case SUB_STATE.EVOLUTION:
                        {
                            // エボ可能を戻す
                            Card.SetEvolutionPossible(false);

                            // 獲得の開始
                            m_EvolutionFlow.Init(currentPlayer, Info.PlayerType, Info);
                            // The next button is disabled for the whole evolution flow and is set
                            // back to NEXT only when EVOLUTION_WAIT finishes.
                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);

                            // 獲得の終了待ち
                            m_SubState = SUB_STATE.EVOLUTION_WAIT;
                            break;
                        }

                    // 獲得の終了待ち
                    case SUB_STATE.EVOLUTION_WAIT:
                        {
                            // 出したキャラを自分の記録してるキャラカードにあてる
                            if (m_EvolutionFlow.Update())
                            {
                                // 記録しているカードと同じなら変更
                                if (currentPlayer.AttackCard != null && currentPlayer.AttackCard.UID == Info.UID)
                                {
                                    // Attack and target references in both players that still
                                    // point at this card's old Info, matched by UID, are replaced
                                    // with Card.Info as read after the flow has finished.
                                    currentPlayer.AttackCard = Card.Info;
                                }
                                // 記録しているカードと同じなら変更
                                if (currentPlayer.TargetCard != null && currentPlayer.TargetCard.UID == Info.UID)
                                {
                                    currentPlayer.TargetCard = Card.Info;
                                }

                                // 記録しているカードと同じなら変更
                                if (targetPlayer.AttackCard != null && targetPlayer.AttackCard.UID == Info.UID)
                                {
                                    targetPlayer.AttackCard = Card.Info;
                                }
                                // 記録しているカードと同じなら変更
                                if (targetPlayer.TargetCard != null && targetPlayer.TargetCard.UID == Info.UID)
                                {
                                    targetPlayer.TargetCard = Card.Info;
                                }

                                // ログの保存
                                if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                                {
                                    // Only the side that made the choice stores the log. A
                                    // replaying side already has it.
                                    PlayLog.Instance.AddLog(PlayLogInfo);
                                }

                                // Setting result true makes the caller see the skill as finished.
                                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT);
                                result = true;
                            }
                            break;
                        }
                }

                // Stays false until EvolutionFlow.Update reports completion in EVOLUTION_WAIT.
                return result;
            }
        }
    }
}
