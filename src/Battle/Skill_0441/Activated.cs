/*
 * Runs a main-phase activated skill as a state machine that advances one step per Update call:
 * IsExecute decides when it can start, and Start sets up the hand-discard flow and moves to FADE.
 * The sequence discards a hand card, drops one life card, then lets the player take up to two deck
 * cards matching the listed character names. Each taken card is animated into the hand one at a
 * time, and the deck is then shuffled. The local player's choices are written into
 * PlayLogInfo.Param, and a replay reads them back in CONNECT_MOVE; the AI methods score the skill
 * and fill the log for AI players.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0441
{
    /// <summary>
    /// スキル0441：起動メイン
    /// </summary>
    public class Activated : SkillBase
    {
        // 起動メインスキル0441のデータ配置
        public enum SKILL_PARAM_0441
        {
            /// <summary>
            /// Values are slot indexes into PlayLogInfo.Param, so the four entries use slots 3 to
            /// 6: the discarded hand index, the number of deck cards taken, and up to two deck
            /// PosIndex values in consecutive slots.
            /// </summary>
            SELECT_HAND_INDEX = 3,
            SELECT_DECK_NUM,
            SELECT_DECK_INDEX_1,
            SELECT_DECK_INDEX_2
        }

        // 状態
        private enum STATE
        {
            NONE = 0,

            FADE,
            HAND_DROP,
            LIFE_DROP,
            DECK_SELECT,
            /// <summary>
            /// DECK_SELECT_OUT and DECK_FOCUS_WAIT have no case in Update, so Update does nothing
            /// and returns false in them until a completion callback sets the next state: the
            /// list's Out callback or the move tween's callback.
            /// </summary>
            DECK_SELECT_OUT,
            DECK_FOCUS,
            DECK_FOCUS_WAIT,
            DECK_MOVE,
            DECK_MOVE_WAIT,
            CONNECT_MOVE,
            EXEC,
        }

        // パラメータ
        private const int SELECT_NUM = 2;
        /// <summary>
        /// Each name is added as a selection condition with the argument 1 for the player, and both
        /// names must be found in the deck for IsUseAISkill to approve the skill.
        /// </summary>
        private readonly string[] TARGET_CHARA_NAME = { "グレゴリー", "バブルス" };

        // 内部変数
        private STATE m_State = STATE.NONE;
        /// <summary>
        /// Turn stored by IsExecute when it reports the skill ready; while the skill is running,
        /// IsExecute refuses during this same turn.
        /// </summary>
        private int m_ExecTurn = 0;
        /// <summary>
        /// Number of deck cards actually taken, from 0 to SELECT_NUM; it bounds every loop over
        /// m_SelectCard.
        /// </summary>
        private int m_SelectNum = 0;
        private Card[] m_SelectCard = new Card[SELECT_NUM];
        /// <summary>
        /// Index into m_SelectCard of the card currently being animated; Start resets it to 0 and
        /// DECK_MOVE_WAIT advances it.
        /// </summary>
        private int m_MoveIndex = 0;
        private HandToDrop m_HandToDrop = new HandToDrop();
        private LifeToDrop m_LifeToDrop = new LifeToDrop();

        /// <summary>
        /// 実行生成
        /// </summary>
        public Activated()
        {
        }

        public static SkillBase Create()
        {
            return new Activated();
        }

        // スキルの種別取得
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        // エフェクト再生
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, (this.Card.gameObject), (this.Card.GetCardEffectRot()));
        }

        /// <summary>
        /// エフェクトを再生するかどうか
        /// </summary>
        public override bool IsPlayEffect()
        {
            return false;
        }

        /// <summary>
        /// スキルの発動中判定
        /// </summary>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            // Every state other than NONE counts as running, including EXEC after the work is
            // done, until Stop or Reset sets NONE.
            if(m_State!=STATE.NONE){
            	return true;
            }
            return false;
        }

        /// <summary>
        /// スキルの発動チェック
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // While idle, all four conditions must hold for the skill to be ready; while running,
            // only the turn check applies.
            if (m_State == STATE.NONE)
            {
            	if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
            		return SetReady(false);
            	}
            	if (!IsCurrentTurn(state_info, current_player))
                {
            		return SetReady(false);
            	}
            	// キャラクターエリアにある場合のみ
            	if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
            		return SetReady(false);
            	}
            	// 手札の枚数が0以上
            	if (current_player.HandCard.Count > 0)
                {
                    // The turn is stored only when the check succeeds, before Start runs.
                    m_ExecTurn = state_info.Turn;
                    return SetReady(true);
            	}
                return SetReady(false);
            }
            else
            {
                // 発動したターンは発動できない
                if (m_ExecTurn == state_info.Turn)
                {
            		return SetReady(false);
            	}
            }
            // A running skill outside its activation turn reports true without calling SetReady.
            return true;
        }

        /// <summary>
        /// スキルの実行開始
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // A second Start while the skill is already running stops it and returns false instead
            // of restarting it.
            if (m_State == STATE.NONE)
            {
                m_MoveIndex = 0;

                // Must be set before SetAILog, which writes the AI's choices through
                // this.PlayLogInfo rather than through log.
                this.PlayLogInfo = log;

            	// AIでプレイするパターン
            	SetAILog(current_player, target_player, log);

            	// ログの値から探す
            	bool sel_flag = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
            	// When the log is not the local player's, the hand index is taken from the log,
            	// and the discard flow receives false.
            	if (!sel_flag)
                {
            		m_HandToDrop.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0441.SELECT_HAND_INDEX];
            	}

            	m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
            	m_HandToDrop.StartFlow(sel_flag);

            	// 現在の状態から
            	m_State = STATE.FADE;
            	SetReady(false);
            	return true;
            }

            Stop();
            return false;
        }

        /// <summary>
        /// スキルのメイン処理更新
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;
            switch (m_State)
            {
                case STATE.FADE:
                    {
            		    // FADE lasts a single frame: it starts a 0.4-second fade-in and moves
            		    // straight on to the discard step.
            		    Field.Instance.m_FieldUI.FadeIn(0.4f);
                        m_State = STATE.HAND_DROP;
                    }
                    break;
                case STATE.HAND_DROP:
                    {
                        // UpdateFlow is polled every frame until it reports the discard finished;
                        // only then is the chosen index logged and the life drop started.
                        if (m_HandToDrop.UpdateFlow(Info, current_player))
                        {
                            // フェードアウト
                            Field.Instance.m_FieldUI.FadeOut();

                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                // For the local player, the index chosen during the flow is
                                // stored; for a replay, the value already came from the log in
                                // Start.
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0441.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                            }

                            // ライフが1枚の場合はドロップで0になりデッキ選択へ進めないため、ここでログを確定させる
                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) && current_player.LifeCard.Count == 1)
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0441.SELECT_DECK_NUM] = 0;
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0441.SELECT_DECK_INDEX_1] = -1;
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0441.SELECT_DECK_INDEX_2] = -1;

                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }

                            // ライフを1枚ドロップ
                            m_LifeToDrop.StartFlow(1);
                            m_State = STATE.LIFE_DROP;
                        }
                    }
                    break;
                case STATE.LIFE_DROP:
                    {
            		    // Once the life card has been dropped, the local player gets the deck
            		    // selection list; a replay skips all of the UI and rebuilds the selection
            		    // from the log.
            		    if (m_LifeToDrop.UpdateFlow(phase, current_player, target_player))
                        {
    		                if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                // デッキから2枚選択
                                Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                                Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                                // 選択リストの初期化
                                Field.Instance.m_SelectCardListFlow.TypeClear();
                                // 枚数指定の条件を追加
                                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                                // 指定キャラの条件を追加
                                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                                // 効果が発動できないときは選択不可
                                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);

                                // 条件を指定(枚数, キャラ名)
                                Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                                // MinNum 0 lets the player confirm without taking any card, and
                                // DECK_FOCUS then goes straight to EXEC.
                                Field.Instance.m_SelectCardListFlow.MinNum = 0;
                                for (int i = 0; i < TARGET_CHARA_NAME.Length; i++)
                                {
                                    Field.Instance.m_SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_NAME[i],1);
                                }
                                // 次へボタンを決定に変更
                                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);

                                // リストを閲覧
                                Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK);

                                // デッキ閲覧開始
                                m_State = STATE.DECK_SELECT;
                            }
                            else
                            {
                                // ログの値から探す
                                m_State = STATE.CONNECT_MOVE;

                            }
            		    }
                    }
                    break;
                case STATE.DECK_SELECT:
                    {
            		    // The chess clock for this card's owner is started on the first frame it
            		    // is found stopped while the list is open, and stopped again once the list
            		    // completes.
            		    if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop()){
            			    SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
            		    }
                        // デッキ選択
                        if (Field.Instance.m_SelectCardListFlow.Update())
                        {
            			    SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                            // 正しい結果を取得
               				Field.Instance.m_SelectCardListFlow.Out(delegate()
               				{
            	               	// Inside the Out callback, every selection slot is first reset to
            	               	// 0 or -1, so a single pick leaves SELECT_DECK_INDEX_2 at -1.
            	               	// Example: picking deck cards at PosIndex 7 and 12 gives Param[4]
            	               	// = 2, Param[5] = 7 and Param[6] = 12.
            	               	this.PlayLogInfo.Param[(int)SKILL_PARAM_0441.SELECT_DECK_NUM] = 0;
            		            this.PlayLogInfo.Param[(int)SKILL_PARAM_0441.SELECT_DECK_INDEX_1] = -1;
            		            this.PlayLogInfo.Param[(int)SKILL_PARAM_0441.SELECT_DECK_INDEX_2] = -1;

            			        m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
            			        this.PlayLogInfo.Param[(int)SKILL_PARAM_0441.SELECT_DECK_NUM] = m_SelectNum;
            			        for (int i = 0; i < m_SelectNum; i++)
            			        {
            				        m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                    Debug.Log("SetLogIndex:" + m_SelectCard[i].Info.PosIndex);
            				        this.PlayLogInfo.Param[(int)SKILL_PARAM_0441.SELECT_DECK_INDEX_1 + i] = m_SelectCard[i].Info.PosIndex;
            			        }
            			        // The log is added only after every slot is filled, so the
            			        // recorded entry already holds the final choice.
            			        PlayLog.Instance.AddLog(this.PlayLogInfo);

                                m_State = STATE.DECK_FOCUS;
                            });
                            m_State = STATE.DECK_SELECT_OUT;
                        }
                    }
                    break;
                case STATE.CONNECT_MOVE:
                    {
                        // Replay path: the logged PosIndex values are used directly as indexes
                        // into the current deck list, so they must match that list's order.
                        m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0441.SELECT_DECK_NUM];
                        List<CardInfo> card_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                        for (int i = 0; i < m_SelectNum; i++)
                        {
                            int index = PlayLogInfo.Param[(int)SKILL_PARAM_0441.SELECT_DECK_INDEX_1 + i];

                            m_SelectCard[i] = card_list[index].Card;
                        }

                        m_State = STATE.DECK_FOCUS;
                    }
                    break;
                case STATE.DECK_FOCUS:
                    {
                        // With nothing selected there is no card to animate, and the machine goes
                        // straight to EXEC.
                        if (m_SelectNum > 0)
                        {
        		            m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
        	            }
                        if (m_SelectNum > 0)
                        {
        	                // The card is marked CONTROL and given the hand position before its
        	                // tweens start. The move tween brings it to (0, 0, -300) in 0.5
        	                // seconds, and its completion callback is what moves the machine on to
        	                // DECK_MOVE.
        	                m_SelectCard[m_MoveIndex].Info.SetState(CardInfo.STATE.CONTROL, true);
        
           	                m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
       		                m_SelectCard[m_MoveIndex].SetMoveTween(new Vector3(0.0f, 0.0f, -300.0f), 0.5f, 0.0f, true, delegate() {
                                    m_State = STATE.DECK_MOVE;
                       		    });
        	                m_SelectCard[m_MoveIndex].SetRotateTween(new Vector3(0.0f, 0.0f, 0.0f), 0.5f, 0.0f);
        		            m_SelectCard[m_MoveIndex].SetScaleTween(new Vector3(1.0f, 1.0f, 1.0f), 0.5f, 0.0f);
        
                            m_State = STATE.DECK_FOCUS_WAIT;
                        }
                        else
                        {
                             // 移動終了
                            m_State = STATE.EXEC;
                        }
                    }
                    break;
                case STATE.DECK_MOVE:
                    {
                        m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
                        // Only the card at m_MoveIndex is appended here; any other selected card
                        // is handled on a later pass through DECK_FOCUS.
                        current_player.AppendList(current_player.HandCard, m_SelectCard[m_MoveIndex].Info);

        		        // Every hand card is renumbered and flagged MOVE so the whole hand is laid
        		        // out around the new count. Example: a 4-card hand becomes 5 cards, with
        		        // PosIndex 0 to 4 and PosNum 5 on each.
        		        for (int i = 0; i < current_player.HandCard.Count; i++)
                        {
            		        current_player.HandCard[i].PosIndex = i;
            		        current_player.HandCard[i].PosNum = current_player.HandCard.Count;
            		        current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
        			        current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
        		        }
        
        		        // The cards still positioned in the deck are renumbered the same way,
        		        // because the taken card's Position is now HAND.
        		        List<CardInfo> deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
        		        for (int i = 0; i < deck_list.Count; i++)
                        {
        			        deck_list[i].PosIndex = i;
        			        deck_list[i].PosNum = deck_list.Count;
        			        deck_list[i].SetState(CardInfo.STATE.CONTROL, false);
        			        deck_list[i].SetState(CardInfo.STATE.MOVE, true);
        		        }
        
        		        Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);
                        // The deck-out check runs after each card leaves the deck, so an emptied
                        // deck is detected at once.
                        phase.CheckDeckOut(current_player, target_player);

                        m_State = STATE.DECK_MOVE_WAIT;
                    }
                    break;
                case STATE.DECK_MOVE_WAIT:
                    {
        		        // 移動待ち
        		        bool is_move = false;
        		        // Waits until none of the selected cards is still flagged MOVE, not just
        		        // the current one.
        		        for (int i = 0; i < m_SelectNum; i++)
                        {
        			        if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                            {
        				        is_move = true;
        				        break;
        			        }
        		        }
        		        if (!is_move)
                        {
        			        // 終了
        			        m_MoveIndex++;
        			        // Example with two picks: after the first card settles, m_MoveIndex
        			        // becomes 1 and DECK_FOCUS runs again; after the second card settles
        			        // it becomes 2, equal to m_SelectNum, and EXEC follows.
        			        if (m_MoveIndex >= m_SelectNum)
                            {
                                // 終了
                                m_State = STATE.EXEC;
        			        }
                            else
                            {
                                // 次へ
                                m_State = STATE.DECK_FOCUS;
        			        }
        		        }
                    }
                    break;
                case STATE.EXEC:
        		    // デッキのシャッフル
        		    current_player.Deck.Shuffle();

                    // m_State stays EXEC and returns to NONE only through Stop or Reset; until
                    // then, each Update shuffles again and returns true.
                    ret = true;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// スキルの実行停止
        /// </summary>
        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        /// <summary>
        /// スキルのリセット処理
        /// </summary>
        public override void Reset()
        {
            Stop();
        }

        /// <summary>
        /// AI評価値の処理
        /// ※溜めトリガー思考から呼び出される
        /// </summary>
        public override void AutoSkillEvaluationData(Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data)
        {
            // Adds a fixed 5 points when IsUseAISkill approves, and otherwise leaves data
            // unchanged.
            if (IsUseAISkill(ai_player, target_player))
            {
                data.card_point += 5f;
            }
        }

        /// <summary>
        /// AI評価値の配列を生成
        /// ※思考ルーチンから呼び出される
        /// </summary>
        public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList(Player ai_player, Player target_player, bool is_last)
        {
            // Returns a single entry worth 5 points when the skill is approved, and null rather
            // than an empty list otherwise.
            if (IsUseAISkill(ai_player, target_player))
            {
                List<ThinkingRoutineBase.EvaluationData> data_list = new List<ThinkingRoutineBase.EvaluationData>();

                // 起動スキルを追加
                ThinkingRoutineBase.EvaluationData data = new ThinkingRoutineBase.EvaluationData();
                data.SetDefault(ai_player);
                data.card_point = 5f;
                data_list.Add(data);

                return data_list;
            }
            return null;
        }

        /// <summary>
        /// Approves the skill for the AI only when life is exactly 2 or at least 4, both listed
        /// characters are somewhere in the deck, and the hand holds an unused cost-0 card to
        /// discard. Example: with 3 life cards it returns false whatever the deck and hand hold.
        /// </summary>
        private bool IsUseAISkill(Player ai_player, Player target_player)
        {
            // ライフが4枚以上, または2枚の時
            if (ai_player.LifeCard.Count >= 4 ||ai_player.LifeCard.Count == 2)
            {
                List<CardInfo> deck_list = ai_player.Deck.GetCard(CardInfo.POSITION.DECK);
                bool[] is_contain = new bool[TARGET_CHARA_NAME.Length];
                for (int i = 0; i < deck_list.Count; i++)
                {
                    for (int j = 0; j < TARGET_CHARA_NAME.Length; j++)
                    {
                        // The break stops at the first name a card matches, so one card marks at
                        // most one name.
                        if (CardTable.IsContainChar(deck_list[i].CharaID, TARGET_CHARA_NAME[j]))
                        {
                            is_contain[j] = true;
                            break;
                        }
                    }
                }
                // num counts how many listed names were found; with two names, num >= 2 means both
                // were found.
                int num = 0;
                for (int i = 0; i < is_contain.Length; i++)
                {
                    if (is_contain[i])
                    {
                        num++;
                    }
                }

                // 指定キャラが2種類ともデッキにいる
                if (num >= 2)
                {
                    // コスト0の奴がいたら捨てられる
                    bool is_thrown_away = false;
                    for (int i = 0; i < ai_player.HandCard.Count; i++)
                    {
                        // Only a cost-0 card that is not already in use counts as discardable.
                        if (!ai_player.HandCard[i].IsUse() && ai_player.HandCard[i].Cost == 0)
                        {
                            is_thrown_away = true;
                            break;
                        }
                    }

                    if (is_thrown_away)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// AI用のログ生成
        /// </summary>
        private void SetAILog(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Runs only when this log's acting player is the current player and that player is AI;
            // otherwise the log is left for the player or the replay to fill.
            if (log.LogStateInfo.PlayPlayerID == current_player.Info.ID && current_player.IsAI())
            {
                // コスト0のカードを選択(必ずいる)
                for (int i = 0; i < current_player.HandCard.Count; i++)
                {
                    // The first qualifying hand card is chosen; if none qualifies, the hand slot
                    // keeps whatever value the log already held.
                    if (!current_player.HandCard[i].IsUse() && current_player.HandCard[i].Cost == 0)
                    {
                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0441.SELECT_HAND_INDEX] = i;
                        break;
                    }
                }

                // デッキから1枚指定キャラで取得
                int[] target_index = new int[TARGET_CHARA_NAME.Length];
                for (int i = 0; i < target_index.Length; i++)
                {
                    target_index[i] = -1;
                }
                // For each name, a later matching deck card overwrites an earlier one, so the
                // stored PosIndex is that of the last match in list order.
                List<CardInfo> deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                for (int i = 0; i < deck_list.Count; i++)
                {
                    for (int j = 0; j < TARGET_CHARA_NAME.Length; j++)
                    {
                        // 指定したキャラのカード
                        if (CardTable.IsContainChar(deck_list[i].CharaID, TARGET_CHARA_NAME[j]))
                        {
                            target_index[j] = deck_list[i].PosIndex;
                        }
                    }
                }

                // ターゲット分の配列をログに保存
                int num = 0;
                // Found indexes are packed into consecutive slots starting at SELECT_DECK_INDEX_1.
                // Example: if only the second name is found, at PosIndex 9, the result is Param[5]
                // = 9 and Param[4] = 1, and Param[6] is left unchanged.
                for (int i = 0; i < target_index.Length; i++)
                {
                    if (target_index[i] != -1)
                    {
                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0441.SELECT_DECK_INDEX_1 + num] = target_index[i];

                        num++;
                    }
                }
                this.PlayLogInfo.Param[(int)SKILL_PARAM_0441.SELECT_DECK_NUM] = num;
            }
        }
    }
}
