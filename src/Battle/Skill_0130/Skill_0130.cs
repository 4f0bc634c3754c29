/*
 * Runs a main-phase activated skill. The player sends two or three energy cards to the drop pile,
 * then breaks eligible characters in rounds: first the opponent's characters of cost 2 or less,
 * then their own characters of cost 2 or less that pass IsPlayerSkillBreak. Choosing three energy
 * cards repeats both rounds with a cost limit of 4. The local player picks the energy in the
 * select list and writes count and indices into PlayLogInfo.Param; any other side reads those
 * slots back, animates the same cards to the drop pile and joins at ENERGY_MOVE. m_State,
 * m_SelectNum and m_LevelBorder carry the run between Update calls, and TargetCharaToBreak and
 * BattleToBreak run the per-round break flows. The Attack class in the same namespace draws a
 * card, waits for the hand to settle, and then applies a conditional power-up.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0130
    {
        /// <summary>
        /// ACTIVATED MAIN
        /// </summary>
        public class Activated : SkillBase
        {
            /// <summary>
            /// スキルパラメータ
            /// </summary>
            public enum SKILL_PARAM_0130
            {
                /// <summary> 選択したエナジーの数 </summary>
                SELECT_ENERGY_NUM = DefaultParam.SELECT_CONT,
                /// <summary> 選択したエナジーの番号 </summary>
                SELECT_ENERGY_INDEX,
                /// <summary> 選択したエナジーの番号 2枚目 </summary>
                SELECT_ENERGY_INDEX_2,
                /// <summary> 選択したエナジーの番号 3枚目 </summary>
                SELECT_ENERGY_INDEX_3,
            }

            /// <summary>
            /// STATE
            /// </summary>
            private enum STATE
            {
                /// <summary> NONE </summary>
                NONE,
                /// <summary> エナジーが動くの待ち </summary>
                CONNECT_WAITING,
                /// <summary> エナジーが動く </summary>
                CONNECT_MOVE,
                /// <summary> 選択 IN </summary>
                IN,
                /// <summary> 選択 </summary>
                SELECT,
                /// <summary> エナジーが動く </summary>
                ENERGY_MOVE,
                /// <summary> ターゲットキャラ破壊 開始 </summary>
                TARGET_CHARA_BREAK_IN,
                /// <summary> ターゲットキャラ破壊 </summary>
                TARGET_CHARA_BREAK,
                /// <summary> 自分キャラ破壊 開始 </summary>
                CURRENT_CHARA_BREAK_IN,
                /// <summary> 自分キャラ破壊 </summary>
                CURRENT_CHARA_BREAK,
                /// <summary> 破壊後のチェック </summary>
                BREAK_CHECK,
                /// <summary> 終了 </summary>
                OUT,
                /// <summary> 終了 </summary>
                END,
            }

            /// <summary> エナジー最低選ぶ数 </summary>
            private const int ENERGY_MIN_NUM = 2;
            /// <summary> エナジー最大選ぶ数 </summary>
            private const int ENERGY_MAX_NUM = 3;
            /// <summary> レベル 2以下 </summary>
            private const int LEVEL_BORDER = 2;
            /// <summary> レベル 4以下 </summary>
            private const int RISE_LEVEL_BORDER = 4;

            /// <summary> ステート </summary>
            private STATE m_State;
            /// <summary> 消す数選択数 </summary>
            private int m_SelectNum;
            /// <summary> 破壊するレベルのボーダー </summary>
            private int m_LevelBorder;
            /// <summary> 相手のキャラを破壊する </summary>
            private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();
            /// <summary> 自分のキャラを破壊する </summary>
            private BattleToBreak m_BattleToBreak = new BattleToBreak();

            /// <summary>
            /// コンクストラクタ
            /// </summary>
            public Activated() : base() { }

            /// <summary>
            /// スキル 生成
            /// </summary>
            /// <returns>生成したスキル</returns>
            public static SkillBase Create()
            {
                // No SetParam call is made; the energy bounds and cost borders all come from this
                // class's constants.
                Activated ret = new Activated();
                return ret;
            }

            //**************************************************
            // SkillActivated override
            //**************************************************
            public override SKILL_TYPE GetSkillType()
            {
                // Reports the skill as a main-phase activated skill.
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

            /// <summary>
            /// 独自のスキルエフェクト再生
            /// </summary>
            public override void PlaySkillEffect()
            {
                // スキルが使用されたエフェクトの再生
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
            }

            /// <summary>
            /// エフェクトの再生がされるかどうか
            /// </summary>
            /// <returns>再生がされるならtrue</returns>
            public override bool IsPlayEffect()
            {
                // Always false, whatever the current state.
                return false;
            }

            /// <summary>
            /// スキルが実行中か
            /// </summary>
            /// <param name="currentPlayer">プレイヤー</param>
            /// <param name="targetPlayer">相手</param>
            /// <returns>実行中ならtrue</returns>
            public override bool IsRunning(Player currentPlayer, Player targetPlayer)
            {
                // Any state other than NONE counts as running, including the final END fade wait.
                return (m_State != STATE.NONE);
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
                if (m_State == STATE.NONE)
                {
                    // スキルが発動できない
                    if (!IsEnableSkill(currentPlayer, targetPlayer))
                    {
                        // The base enable check fails, so readiness is cleared.
                        return SetReady(false);
                    }

                    // メインフェーズでない
                    if (stateInfo.Phase != StateInfo.PHASE.MAIN)
                    {
                        // Only the main phase qualifies.
                        return SetReady(false);
                    }

                    // 自分のターンでない場合
                    if (!IsCurrentTurn(stateInfo, currentPlayer))
                    {
                        // Only the owner's own turn qualifies.
                        return SetReady(false);
                    }

                    // エナジーが足りないなら
                    if (currentPlayer.EnergyCard.Count < ENERGY_MIN_NUM)
                    {
                        // With fewer than ENERGY_MIN_NUM (2) energy cards the select list could
                        // never reach its minimum, so readiness is refused. Two or three cards are
                        // enough.
                        return SetReady(false);
                    }

                    // 準備完了にしているを返す
                    return SetReady(true);
                }
                // ターンエンド時
                else if (IsEndTurn(stateInfo))
                {
                    // While running, reaching turn end returns true without calling SetReady.
                    return true;
                }

                // Running at any other time clears readiness and reports false.
                return SetReady(false);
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
                if (m_State == STATE.NONE)
                {
                    // The log is kept so SELECT can write the player's choice into it, or
                    // CONNECT_WAITING can read it.
                    PlayLogInfo = log;
                    // Readiness is cleared when the run begins.
                    SetReady(false);
                    // On the local player's own log the choice is made in the UI starting at IN;
                    // on any other log it is taken from PlayLogInfo.Param in CONNECT_WAITING.
                    m_State = (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) ? STATE.IN : STATE.CONNECT_WAITING;
                    return true;
                }

                // A start request while already running resets the state to NONE through Stop and
                // reports failure.
                Stop();

                return false;
            }

            /// <summary>
            /// スキル の更新
            /// </summary>
            /// <param name="phase">フェーズ</param>
            /// <param name="currentPlayer">更新する更新するプレイヤー</param>
            /// <param name="targetPlayer">相手</param>
            /// <returns>スキル終了したら true </returns>
            public override bool Update(PhaseBase phase, Player currentPlayer, Player targetPlayer)
            {
                // Only END sets this to true, once the fade has gone.
                bool result = false;

                switch (m_State)
                {
                    // 相手の移動待ち
                    case STATE.CONNECT_WAITING:
                        {
                            // The logged count is clamped to the range 0 to 3. For example, 5
                            // becomes 3 and -1 becomes 0, so at most three index slots are read.
                            m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0130.SELECT_ENERGY_NUM];
                            if (m_SelectNum < 0)
                            {
                                m_SelectNum = 0;
                            }
                            else if (m_SelectNum > ENERGY_MAX_NUM)
                            {
                                m_SelectNum = ENERGY_MAX_NUM;
                            }

                            // 選ばれたカウントを動かし、カードを取得する
                            for (int i = 0; i < m_SelectNum; i++)
                            {
                                // Indices are read from consecutive slots, SELECT_ENERGY_INDEX
                                // plus i, so three picks use the INDEX, INDEX_2 and INDEX_3 slots.
                                int selectIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0130.SELECT_ENERGY_INDEX + i];
                                // An out-of-range index skips only that one pick. The other picks
                                // still move, and m_SelectNum keeps the logged count.
                                if (selectIndex < 0 || selectIndex >= currentPlayer.EnergyCard.Count)
                                {
                                    continue;
                                }
                                Card card = currentPlayer.EnergyCard[selectIndex].Card;

                                // モーションをセット
                                card.Info.Position = CardInfo.POSITION.DROP;
                                // Each card gets a drop slot after the current drop pile. For
                                // example, with 4 drop cards the picks at i 0 and 1 get PosIndex 4
                                // and 5; a skipped pick leaves its slot unused.
                                card.Info.PosIndex = currentPlayer.DropCard.Count + i;
                                card.Info.SetState(CardInfo.STATE.CONTROL, false);
                                card.Info.SetState(CardInfo.STATE.HIDE, false);
                                // MOVE is set with CONTROL and HIDE cleared, so the card animates
                                // visibly. CONNECT_MOVE waits for that animation to finish.
                                card.Info.SetState(CardInfo.STATE.MOVE, true);
                            }
                            m_State = STATE.CONNECT_MOVE;
                            break;
                        }

                    // カードが移動しているか
                    case STATE.CONNECT_MOVE:
                        {
                            // カードが移動しているか
                            bool connect = false;
                            // The cards are still in EnergyCard at this point. A card counts as
                            // moving only when it is both marked DROP and still in MOVE.
                            for (int i = 0; i < currentPlayer.EnergyCard.Count; i++)
                            {
                                if (currentPlayer.EnergyCard[i].Position == CardInfo.POSITION.DROP
                                   && currentPlayer.EnergyCard[i].IsState(CardInfo.STATE.MOVE))
                                {
                                    connect = true;
                                    // One card still moving is enough to keep waiting another
                                    // frame.
                                    break;
                                }
                            }

                            // カードが移動してないのならエナジーの移動の関数に移行
                            if (!connect)
                            {
                                // Once no card is moving, the state goes to ENERGY_MOVE, the same
                                // state the local side reaches after OutDrop.
                                m_State = STATE.ENERGY_MOVE;
                            }

                            break;
                        }

                    // 選択 IN
                    case STATE.IN:
                        {
                            // フィールドのUIの更新
                            Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
                            // The confirm window stays up during selection and is closed in SELECT
                            // when the list finishes.
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

                            // 選ぶカードをエナジーにして選択開始
                            Field.Instance.m_SelectCardListFlow.TypeClear();
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                            // The list requires between 2 and 3 energy cards, which matches the
                            // count checked in IsExecute.
                            Field.Instance.m_SelectCardListFlow.MaxNum = ENERGY_MAX_NUM;
                            Field.Instance.m_SelectCardListFlow.MinNum = ENERGY_MIN_NUM;
                            // Opens the select list over the current player's energy cards.
                            Field.Instance.m_SelectCardListFlow.In(phase, currentPlayer, Info.PlayerType, CardInfo.POSITION.ENERGY);
                            // Ends the hand scroll list after the select list has opened.
                            Field.Instance.m_HandScrollList.End();

                            // SELECT polls the list every frame from here.
                            m_State = STATE.SELECT;
                            break;
                        }

                    // 選択
                    case STATE.SELECT:
                        {
                            // 選択が終了しているか
                            if (Field.Instance.m_SelectCardListFlow.Update())
                            {
                                // フィールドのUIの更新
                                Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                                // 選んだパラメータを追加し、終了にしているのかをチェック
                                Field.Instance.m_SelectCardListFlow.OutDrop(
                                    () =>
                                    {
                                        // The count is read inside the OutDrop callback.
                                        // BREAK_CHECK later uses it to decide whether a second
                                        // round runs.
                                        m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                        // Only the side whose own log this is writes the count and
                                        // indices and adds the log right away, before any card is
                                        // broken.
                                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                                        {
                                            // ログに保存
                                            PlayLogInfo.Param[(int)SKILL_PARAM_0130.SELECT_ENERGY_NUM] = m_SelectNum;
                                            for (int i = 0; i < m_SelectNum; i++)
                                            {
                                                // Stores each pick's energy index in consecutive
                                                // slots. CONNECT_WAITING reads these back in the
                                                // same order.
                                                PlayLogInfo.Param[(int)SKILL_PARAM_0130.SELECT_ENERGY_INDEX + i] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
                                            }
                                            PlayLog.Instance.AddLog(PlayLogInfo);
                                        }

                                        // 選択カードを動かす
                                        m_State = STATE.ENERGY_MOVE;
                                    }
                                );
                            }
                            // No case for a waiting state exists; until the OutDrop callback
                            // fires, SELECT keeps returning false.
                            break;
                        }

                    // エナジーが移動中
                    case STATE.ENERGY_MOVE:
                        {
                            // ドロップに1枚加えて、エナジーを1枚削る
                            currentPlayer.AppendList(currentPlayer.DropCard, currentPlayer.EnergyCard, CardInfo.POSITION.DROP);
                            // Both list updates are keyed on position, the DROP position for the
                            // drop pile and the ENERGY position for the energy list. On the log
                            // path those positions were set in CONNECT_WAITING.
                            currentPlayer.TrimList(currentPlayer.EnergyCard, CardInfo.POSITION.ENERGY);

                            // エナジーのパラメータをセット
                            Field.Instance.m_FieldUI.SetEnergyNumber(currentPlayer.EnergyCard.Count, Info.PlayerType);
                            // The energy and drop counters are refreshed after both lists have
                            // changed.
                            Field.Instance.DropParamUpdate(currentPlayer.DropCard.Count, Info.PlayerType);

                            // レベルボーダーのセット
                            m_LevelBorder = LEVEL_BORDER;
                            // The first break round uses cost 2 or less; BREAK_CHECK may raise the
                            // border to 4 for a second round.
                            m_State = STATE.TARGET_CHARA_BREAK_IN;
                            break;
                        }

                    // 相手キャラを破壊 IN
                    case STATE.TARGET_CHARA_BREAK_IN:
                        {
                            // 破壊選択可能なカードをセット
                            int num = 0;
                            for (int i = 0; i < targetPlayer.CharacterCard.Count; i++)
                            {
                                // Opponent characters within the cost border are raised to the
                                // BattleTop layer and counted; the rest are dimmed. For example,
                                // costs 1, 3 and 2 with border 2 give num 2, and the cost-3 card
                                // is dimmed.
                                if (targetPlayer.CharacterCard[i].Cost <= m_LevelBorder)
                                {
                                    targetPlayer.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                                    num++;
                                }
                                else
                                {
                                    targetPlayer.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
                                }
                            }

                            // 破壊できるなら
                            if (num > 0)
                            {
                                // フェードの処理を記述
                                Field.Instance.m_FieldUI.FadeIn(0.4f);

                                // 破壊できるカードの番号をセット
                                int index = 0;
                                // Every opponent character not dimmed fills the next slot of
                                // m_SelectCharaIndex with its PosIndex, in list order.
                                for (int i = 0; i < targetPlayer.CharacterCard.Count; i++)
                                {
                                    if (!targetPlayer.CharacterCard[i].IsState(CardInfo.STATE.DIM))
                                    {
                                        m_TargetCharaToBreak.m_SelectCharaIndex[index] = targetPlayer.CharacterCard[i].PosIndex;
                                        index++;
                                    }
                                }

                                // num is passed as the candidate count.
                                m_TargetCharaToBreak.StartFlow(false, num, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
                                m_State = STATE.TARGET_CHARA_BREAK;
                            }
                            // 否なら次へ
                            else
                            {
                                // With no opponent candidates the fade is skipped and the round
                                // moves on to the player's own side.
                                m_State = STATE.CURRENT_CHARA_BREAK_IN;
                            }
                        }
                        break;

                    // 相手キャラを破壊中
                    case STATE.TARGET_CHARA_BREAK:
                        {
                            // フロー更新
                            if (m_TargetCharaToBreak.UpdateFlow(Info, currentPlayer, targetPlayer))
                            {
                                // Waits for the opponent break flow to report completion before
                                // the own-side round.
                                m_State = STATE.CURRENT_CHARA_BREAK_IN;
                            }
                            break;
                        }

                    // 自分キャラを破壊 IN
                    case STATE.CURRENT_CHARA_BREAK_IN:
                        {
                            // 破壊選択可能なカードをセット
                            int num = 0;

                            // エフェクトとレイヤーを戻す
                            for (int i = 0; i < targetPlayer.CharacterCard.Count; i++)
                            {
                                // The opponent's layers and dim flags are restored before the
                                // own-side round, including cards that were never dimmed.
                                targetPlayer.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                targetPlayer.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
                            }

                            for (int i = 0; i < currentPlayer.CharacterCard.Count; i++)
                            {
                                // Own characters must be within the cost border and must also pass
                                // IsPlayerSkillBreak to be offered.
                                if (currentPlayer.CharacterCard[i].Cost <= m_LevelBorder
                                    && IsPlayerSkillBreak(currentPlayer, currentPlayer.CharacterCard[i]))
                                {
                                    currentPlayer.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                                    num++;
                                }
                                else
                                {
                                    currentPlayer.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
                                }
                            }

                            // 破壊できるなら
                            if (num > 0)
                            {
                                // フェードの処理を記述
                                Field.Instance.m_FieldUI.FadeIn(0.4f);

                                // 破壊できるカードの番号をセット
                                int index = 0;
                                for (int i = 0; i < currentPlayer.CharacterCard.Count; i++)
                                {
                                    if (!currentPlayer.CharacterCard[i].IsState(CardInfo.STATE.DIM))
                                    {
                                        // Every own character not dimmed fills the next slot of
                                        // m_SelectCharaIndex with its PosIndex, in list order.
                                        m_BattleToBreak.m_SelectCharaIndex[index] = currentPlayer.CharacterCard[i].PosIndex;
                                        index++;
                                    }
                                }

                                // Starts the own-side break flow over the num collected
                                // candidates.
                                m_BattleToBreak.StartFlow(false, num, false, StateInfo.IsBattleChange);
                                m_State = STATE.CURRENT_CHARA_BREAK;
                            }
                            // 否なら次へ
                            else
                            {
                                // With no own candidates the round goes straight to the repeat
                                // check.
                                m_State = STATE.BREAK_CHECK;
                            }
                        }
                        break;

                    // 自分キャラを破壊中
                    case STATE.CURRENT_CHARA_BREAK:
                        {
                            // フロー更新
                            if (m_BattleToBreak.UpdateFlow(Info, currentPlayer, targetPlayer))
                            {
                                // Waits for the own-side break flow to report completion.
                                m_State = STATE.BREAK_CHECK;
                            }
                            break;
                        }

                    // 破壊したのち、さらなる効果があるのかをチェック
                    case STATE.BREAK_CHECK:
                        // エフェクトとレイヤーを戻す
                        for (int i = 0; i < currentPlayer.CharacterCard.Count; i++)
                        {
                            // The player's own cards are restored to the Default layer with dim
                            // cleared after each round.
                            currentPlayer.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                            currentPlayer.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
                        }

                        // 選択したのが3枚以上で最大値以下のレベルの場合もう一回
                        if (m_SelectNum > ENERGY_MIN_NUM && m_LevelBorder < RISE_LEVEL_BORDER)
                        {
                            // レベルボーダーのセット
                            m_LevelBorder = RISE_LEVEL_BORDER;
                            // Only a three-card pick triggers the second round at border 4. After
                            // it, m_LevelBorder is no longer below 4, so the next check ends. For
                            // example, 2 picks give one round at cost 2; 3 picks give rounds at
                            // cost 2 and cost 4.
                            m_State = STATE.TARGET_CHARA_BREAK_IN;
                        }
                        // 否なら終了
                        else
                        {
                            // Two picks, or a finished second round, end the skill.
                            m_State = STATE.OUT;
                        }

                        break;

                    // OUT
                    case STATE.OUT:
                        {
                            // FadeTex, Back を消す
                            Field.Instance.m_FieldUI.FadeOut();

                            // FadeOut is called once here; END then polls until the fade is no
                            // longer active.
                            m_State = STATE.END;
                        }
                        break;

                    // END
                    case STATE.END:
                        {
                            // The skill keeps running until the fade overlay is gone.
                            if (!Field.Instance.m_FieldUI.IsFadeActive())
                            {
                                // Setting result true makes the caller see the skill as finished.
                                result = true;
                            }
                            break;
                        }
                }

                // Stays false until END sees the fade has gone.
                return result;
            }

            /// <summary>
            /// スキルの停止
            /// </summary>
            public override void Stop()
            {
                // Returning to NONE lets IsExecute and Start treat the skill as idle again.
                m_State = STATE.NONE;
            }

            /// <summary>
            /// リセット
            /// </summary>
            public override void Reset()
            {
                // Reset does the same as Stop.
                Stop();
            }
        }

        /// <summary>
        /// ATTACK
        /// </summary>
        public class Attack : DefaultAttack
        {
            /// <summary> 引くカードの枚数 </summary>
            private const int DRAW_PARAM = 1;

            /// <summary> パワーアップのパラメータ </summary>
            private const int POWER_UP_PARAM = 10000;

            /// <summary> キャラの名前 </summary>
            private const string TARGET_CARD_CHARA = "ヴァドス";

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public Attack() : base() { }

            //**************************************************
            // AttackBase override
            //**************************************************
            /// <summary>
            /// SkillBase 生成
            /// </summary>
            /// <returns>生成したもの</returns>
            public static SkillBase Create()
            {
                // Sets up a one-card draw, a power-up of 10000 and a LEADER target through the
                // shared attack setup.
                Attack ret = new Attack();
                // The draw count, power value and target type passed here are the constants
                // declared above.
                ret.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER);
                return ret;
            }

            //**************************************************
            // SkillActivated override
            //**************************************************
            /// <summary>
            /// 独自の更新
            /// </summary>
            /// <param name="phase">フェーズ</param>
            /// <param name="currentPlayer">自プレイヤー</param>
            /// <param name="targetPlayer">対戦相手のプレイヤー</param>
            /// <returns>終了したらtrue</returns>
            public override bool Update(PhaseBase phase, Player currentPlayer, Player targetPlayer)
            {
                // Set to true only by the UP case.
                bool isEnd = false;

                // DRAW, MOVE_WAIT and UP are handled here. Any other m_DefState leaves the value
                // false.
                switch (m_DefState)
                {
                    case DEF_STATE.DRAW:
                        {
                            // 1枚引く
                            currentPlayer.Deck.Draw(currentPlayer.HandCard, m_DrawParam.m_Card);

                            // ハンドの位置を設定
                            for (int i = 0; i < currentPlayer.HandCard.Count; i++)
                            {
                                // Renumbers every hand card after the draw and marks each one MOVE
                                // so MOVE_WAIT can wait for the layout animation.
                                currentPlayer.HandCard[i].PosIndex = i;
                                currentPlayer.HandCard[i].PosNum = currentPlayer.HandCard.Count;
                                currentPlayer.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                                currentPlayer.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                            }

                            // デッキのカードの残り枚数のパラメータを更新
                            Field.Instance.DeckParamUpdate(currentPlayer.Deck.GetRestNum(), currentPlayer.HeroCard.PlayerType);

                            // デッキアウトのチェック
                            phase.CheckDeckOut(currentPlayer, targetPlayer);

                            // After the draw, the deck count is updated and the deck-out check
                            // runs before waiting.
                            m_DefState = DEF_STATE.MOVE_WAIT;
                            break;
                        }

                    case DEF_STATE.MOVE_WAIT:
                        {
                            // 動作中かどうか
                            bool connect = false;
                            // The whole hand is scanned; any single card still in MOVE keeps the
                            // state waiting.
                            for (int i = 0; i < currentPlayer.HandCard.Count; i++)
                            {
                                if (currentPlayer.HandCard[i].IsState(CardInfo.STATE.MOVE))
                                {
                                    // Sets the flag without stopping the scan, so the rest of the
                                    // hand is still checked.
                                    connect = true;
                                }
                            }

                            // 動作が終わっているなら
                            if (!connect)
                            {
                                // Once no hand card is moving, the power-up step runs on the next
                                // Update.
                                m_DefState = DEF_STATE.UP;
                            }
                            break;
                        }

                    case DEF_STATE.UP:
                        {

                            // 自分のキャラは指定キャラかどうか
                            bool checkFlag = false;
                            // checkFlag is set as soon as any character in aip lacks the target
                            // character, so the power-up needs every character to match. With no
                            // characters at all, checkFlag stays false.
                            for (int i = 0; i < aip.CharacterCard.Count; i++)
                            {
                                // Tests each character's CharaID against the fixed character name
                                // constant.
                                if (!CardTable.IsContainChar(aip.CharacterCard[i].CharaID, TARGET_CARD_CHARA))
                                {
                                    // Once set, the flag stays true for the rest of the loop.
                                    checkFlag = true;
                                }
                            }

                            // 上昇値を代入
                            m_UpFlag = !checkFlag;
                            // The power-up also requires a positive m_UpParam, which SetParam was
                            // given as 10000.
                            if (m_UpParam > 0 && m_UpFlag)
                            {
                                // Applies the power-up to the player held in aip.
                                CommonFieldPowerUp(aip, m_UpParam);
                            }

                            // The attack reports finished in the same call that applies the
                            // power-up.
                            isEnd = true;

                            // The state moves to UP_WAITING, which has no case in this Update.
                            m_DefState = DEF_STATE.UP_WAITING;
                            break;
                        }
                }

                // Stays false until the UP step has run.
                return isEnd;
            }
        }
    }
}
