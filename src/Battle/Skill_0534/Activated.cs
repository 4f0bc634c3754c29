/*
 * Runs an activated skill as a state machine advanced one step per Update call. The skill first
 * moves its own card from the character area to the drop, then sends energy cards to the drop. If
 * the hero's color matches, it puts up to SELECT_NUM deck cards with TARGET_CARD_ID onto the
 * battle field, first dropping characters when the field would overflow. When IsPlayPlayerLog is
 * true, choices come from the shared selection UI and are written into PlayLogInfo.Param;
 * otherwise the same slots are read back and replayed. Start must move m_State off NONE before
 * Update does anything, and Update returns true once every placed card has stopped moving.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0534
{
    public class Activated : SkillBase
    {
        // パラメータ定義
        public enum SKILL_PARAM_0534
        {
            /// <summary>
            /// Indices into PlayLogInfo.Param, running 3 to 7, so each index list has room for
            /// exactly one entry; with more than one selection, SELECT_INDEX + i would write into
            /// SELECT_DROP_NUM and later slots.
            /// </summary>
            E2D_SELECT_INDEX = 3,
            SELECT_NUM,
            SELECT_INDEX,
            SELECT_DROP_NUM,
            SELECT_DROP_INDEX,
        }

        // 定数
        private const int E2D_SELECT_NUM = 1;
        /// <summary>
        /// Sizes m_SelectCard, m_MoveEnd and m_DropIndex, and is the maximum the deck selection UI
        /// allows.
        /// </summary>
        private const int SELECT_NUM = 1;
        /// <summary>
        /// Card ID that the deck selection is restricted to; the AI helpers also search the deck
        /// for it.
        /// </summary>
        private readonly string TARGET_CARD_ID = "518";

        // 変数
        private enum STATE
        {
            NONE = -1,
            OWN_DROP_IN,
            OWN_DROP,  //自身をドロップ
            E2D_CONNECT_WAITING,
            E2D_CONNECT_MOVE,
            E2D_IN,
            E2D_SELECT,
            E2D_SELECT_OUT,
            CONNECT_DECK_MOVE,
            DECK_SELECT_IN,
            DECK_SELECT,
            DECK_SELECT_OUT,
            BATTLE_DROP_CHECK,
            BATTLE_DROP,
            DECK_MOVE,
            EXEC  //処理実行中
        }
        /// <summary>
        /// NONE means idle, and IsRunning, Start and Reset all key off it; every other value is a
        /// step of the Update switch.
        /// </summary>
        private STATE m_State = STATE.NONE;
        
        /// <summary>
        /// Filled either by the UI callback in DECK_SELECT or from logged deck indices in
        /// CONNECT_DECK_MOVE, and read again in DECK_MOVE and EXEC.
        /// </summary>
        private Card[] m_SelectCard = new Card[SELECT_NUM];             // 選択中のカード
        private Card m_E2D_SelectCard = null;                           // 選択中のカード
        /// <summary>
        /// Marks, per placed card, that its landing effect and sound have already played, so EXEC
        /// triggers them only once; Start clears it.
        /// </summary>
        private bool[] m_MoveEnd = new bool[SELECT_NUM];                // 演出用
        private int m_SelectNum = 0;                                    // 選択したカードの枚数
        private BattleToDrop m_ThisToDrop = new BattleToDrop();         // バトル場からドロップに移動するクラス
        /// <summary>
        /// Counts overflow drops done so far, and is also the offset into the SELECT_DROP_INDEX
        /// slots and m_DropIndex.
        /// </summary>
        private int m_DropCnt = 0;
        private int m_DropNum = 0;
        /// <summary>
        /// Drop positions read from the log for replay; only SELECT_NUM entries exist, so the
        /// logged SELECT_DROP_NUM must not exceed that.
        /// </summary>
        private int[] m_DropIndex = new int[SELECT_NUM];
        private BattleToDrop m_BattleToDrop = new BattleToDrop();       // バトル場からドロップに移動するクラス

        public Activated()
        {
        }

        // このクラス生成（ファクトリから呼ばれる）
        public static SkillBase Create()
        {
            return new Activated();
        }

        // スキルタイプの取得（継承先で個別に実装する必要あり）
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        // 使用時のスキルエフェクト再生
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        // 内部で使用エフェクトを再生するか
        public override bool IsPlayEffect()
        {
            return false;
        }

        // 動作中か
        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE) return true;
            return false;
        }

        // 実行可能か
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // ステートチェック
            if (m_State == STATE.NONE)
            {
                // While idle, readiness needs the main phase, the owner's turn, this card sitting
                // in the character area and at least E2D_SELECT_NUM energy cards to pay with.
                if (state_info.Phase != StateInfo.PHASE.MAIN) return SetReady(false);
                if (!IsCurrentTurn(state_info, current_player)) return SetReady(false);
                if (Info.Position != CardInfo.POSITION.CHARACTER) return SetReady(false);
                if (current_player.EnergyCard.Count < E2D_SELECT_NUM) return SetReady(false); // エナジーが足りない

                return SetReady(true);
            }
            // While running, it reports true only when IsEndTurn holds, and otherwise clears
            // readiness.
            if (!IsEndTurn(state_info)) { return SetReady(false); }
            return true;
        }

        // 実行開始
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                // 初期化
                for (int i = 0; i < SELECT_NUM; i++) m_MoveEnd[i] = false;

                // The log is kept for the whole run because every later step reads or writes its
                // Param slots.
                PlayLogInfo = log;
                // For an AI owner, this prefills the Param slots before any state runs, so the AI
                // is then replayed through the same log-reading path.
                SetAILog(current_player, target_player, log);
                SetReady(false);
                m_State = STATE.OWN_DROP_IN;
                
                return true;
            }
            // A Start while already running aborts the current run instead of restarting it.
            Stop();
            return false;
        }

        // 実行更新
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;

            switch (m_State)
            {
                case STATE.OWN_DROP_IN:
                    // Drops this skill's own card, found by its index in the character list.
                    m_ThisToDrop.StartFlow(false, current_player.CharacterCard.IndexOf(Info), this.StateInfo.IsBattleChange, true, false);
                    m_State = STATE.OWN_DROP;
                    break;

                case STATE.OWN_DROP:
                    if (m_ThisToDrop.UpdateFlow(Info, current_player))
                    {
                        // Once the own drop finishes, the local log owner picks energy cards
                        // through the UI (E2D_IN), and any other log is replayed from the stored
                        // index (E2D_CONNECT_WAITING).
                        m_State = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) ? STATE.E2D_IN : STATE.E2D_CONNECT_WAITING;
                    }
                    break;

                // コネクトからドロップ
                case STATE.E2D_CONNECT_WAITING:
                    for (int i = 0; i < E2D_SELECT_NUM; i++)
                    {
                        // Replay path: the energy index comes from slot E2D_SELECT_INDEX, whether
                        // it was written by the UI callback or by SetAILog.
                        int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0534.E2D_SELECT_INDEX + i];
                        m_E2D_SelectCard = current_player.EnergyCard[select_index].Card;

                        m_E2D_SelectCard.Info.Position = CardInfo.POSITION.DROP;
                        // Places the card after the cards already in the drop; for example, with 5
                        // drop cards the first chosen card gets PosIndex 5.
                        m_E2D_SelectCard.Info.PosIndex = current_player.DropCard.Count + i;
                        m_E2D_SelectCard.Info.SetState(CardInfo.STATE.CONTROL, false);
                        m_E2D_SelectCard.Info.SetState(CardInfo.STATE.HIDE, false);
                        m_E2D_SelectCard.Info.SetState(CardInfo.STATE.MOVE, true);
                    }

                    m_State = STATE.E2D_CONNECT_MOVE;
                    break;

                case STATE.E2D_CONNECT_MOVE:

                    bool is_move = false;
                    // The cards stay in EnergyCard with Position DROP until DECK_SELECT_IN
                    // rebuilds the lists, so this waits until none of them is still flagged MOVE.
                    for (int i = 0; i < current_player.EnergyCard.Count; i++)
                    {
                        if (current_player.EnergyCard[i].Position == CardInfo.POSITION.DROP && current_player.EnergyCard[i].IsState(CardInfo.STATE.MOVE))
                        {
                            is_move = true;
                            break;
                        }
                    }

                    if (!is_move)
                        m_State = STATE.DECK_SELECT_IN;
                    break;

                // コネクトからドロップ
                case STATE.E2D_IN:
                    // Sets up the shared selection list so that exactly E2D_SELECT_NUM energy
                    // cards must be picked.
                    Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                    Field.Instance.m_SelectCardListFlow.TypeClear();
                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                    Field.Instance.m_SelectCardListFlow.NeedNum = E2D_SELECT_NUM;

                    Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY);
                    Field.Instance.m_HandScrollList.End();

                    m_State = STATE.E2D_SELECT;
                    break;

                case STATE.E2D_SELECT:
                    if (Field.Instance.m_SelectCardListFlow.Update())
                    {
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        // Update idles in E2D_SELECT_OUT, which has no case, until this callback
                        // records the chosen energy index and moves on to DECK_SELECT_IN.
                        Field.Instance.m_SelectCardListFlow.OutDrop(delegate
                        {
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                for (int i = 0; i < E2D_SELECT_NUM; i++)
                                {
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0534.E2D_SELECT_INDEX + i] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
                                }
                            }

                            m_State = STATE.DECK_SELECT_IN;
                        });
                        m_State = STATE.E2D_SELECT_OUT;
                    }
                    break;

                // デッキから召喚へ
                case STATE.DECK_SELECT_IN:
                    // Both paths meet here; the list helpers are called with the DROP and ENERGY
                    // positions set earlier, and the energy and drop counters are then refreshed
                    // from the resulting lists.
                    int deck_num = current_player.AppendList(current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP);
                    int energy_num = current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY);
                    Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, Info.PlayerType);
                    Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);

                    // Only this hero color goes on to the deck placement; every other color ends
                    // the skill after the energy drop.
                    if (current_player.HeroCard.Color == "4")
                    {
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                            Field.Instance.m_SelectCardListFlow.TypeClear();
                            // Lets the player take between 0 and SELECT_NUM deck cards, limited to
                            // cards matching TARGET_CARD_ID.
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
                            Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                            Field.Instance.m_SelectCardListFlow.MinNum = 0;
                            Field.Instance.m_SelectCardListFlow.AddTargetID(TARGET_CARD_ID);
                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);

                            Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK);
                            m_State = STATE.DECK_SELECT;
                        }
                        else
                        {
                            m_State = STATE.CONNECT_DECK_MOVE;
                        }
                    }
                    else
                    {
                        // The local owner logs an empty selection (count 0, index -1) and sends
                        // the log here, because DECK_MOVE, which normally sends it, is skipped.
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_NUM] = 0;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_INDEX] = -1;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_DROP_NUM] = 0;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_DROP_INDEX] = -1;
                            PlayLog.Instance.AddLog(PlayLogInfo);
                            Debug.LogWarning("LogSend");
                        }
                        m_State = STATE.EXEC;
                    }
                    break;

                case STATE.DECK_SELECT:
                    // Keeps the owner's chess clock running while the deck choice is open, then
                    // stops it once the choice is made.
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }

                    if (Field.Instance.m_SelectCardListFlow.Update())
                    {
                        // カードを選択した後の挙動
                        ChessClock.Instance.StopTime();
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        Field.Instance.m_SelectCardListFlow.Out(delegate
                        {
                            // The four slots are reset first, so a choice of zero cards leaves
                            // count 0 and index -1 in the log.
                            PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_NUM] = 0;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_INDEX] = -1;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_DROP_NUM] = 0;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_DROP_INDEX] = -1;
                            m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                            PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_NUM] = this.m_SelectNum;

                            for (int i = 0; i < m_SelectNum; i++)
                            {
                                m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                // The card's PosIndex is logged, and CONNECT_DECK_MOVE later uses
                                // it as a position in the deck list.
                                PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_INDEX + i] = m_SelectCard[i].Info.PosIndex;
                            }


                            // The overflow is logged in advance; for example, picking 1 card when
                            // the field is already at CHARA_PLACE_MAX gives 1 + max - max = 1
                            // drop.
                            if (m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_DROP_NUM] = (m_SelectNum + current_player.CharacterCard.Count) - Defines.CHARA_PLACE_MAX;
                            }

                            m_DropCnt = 0;
                            m_State = STATE.BATTLE_DROP_CHECK;
                        });
                        m_State = STATE.DECK_SELECT_OUT;
                    }
                    break;

                case STATE.CONNECT_DECK_MOVE:

                    // Replay of the deck choice: reads the count, the deck indices and the drop
                    // indices written by the owner, or by SetAILog.
                    m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_NUM];

                    List<CardInfo> deck_card_info = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                    for (int i = 0; i < m_SelectNum; i++)
                    {
                        int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_INDEX + i];
                        // This relies on PosIndex matching list position, which the renumbering in
                        // DECK_MOVE keeps true after each shuffle.
                        m_SelectCard[i] = deck_card_info[select_index].Card;
                    }

                    for (int i = 0; i < PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_DROP_NUM]; i++)
                    {
                        // Only SELECT_DROP_NUM entries are copied; m_DropIndex holds SELECT_NUM of
                        // them.
                        m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_DROP_INDEX + i];
                    }

                    m_DropCnt = 0;
                    m_State = STATE.BATTLE_DROP_CHECK;

                    break;

                case STATE.BATTLE_DROP_CHECK:

                    // This runs again after every drop with the live character count, so drops
                    // repeat until the field has room for m_SelectNum cards.
                    if (m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
                    {
                        m_DropNum = (m_SelectNum + current_player.CharacterCard.Count) - Defines.CHARA_PLACE_MAX;

                        // 自分以外はあらかじめ保存した値を渡してあげる
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            // The local owner chooses the character to drop in the flow itself,
                            // while replay passes the logged position for this drop.
                            m_BattleToDrop.StartFlow(true, 0, this.StateInfo.IsBattleChange, false, false);
                        }
                        else
                        {
                            m_BattleToDrop.StartFlow(false, m_DropIndex[m_DropCnt], this.StateInfo.IsBattleChange, false, false);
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
                            // Records the position actually dropped, so that replay can reproduce
                            // each drop in order.
                            PlayLogInfo.Param[(int)SKILL_PARAM_0534.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
                        }

                        m_DropCnt++;
                        m_State = STATE.BATTLE_DROP_CHECK;
                    }
                    break;

                // デッキからドロー
                case STATE.DECK_MOVE:
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                    if ( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                    {
                        // Sends one log after all choices and drops are recorded, so the receiver
                        // sees the full set of Param slots.
                        PlayLog.Instance.AddLog(PlayLogInfo);
                    }


                    // カードを戦場へ
                    for (int i = 0; i < m_SelectNum; i++)
                    {
                        m_SelectCard[i].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);

                        m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
                        m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
                        m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
                        // Appends after the existing characters; for example, with 3 on the field
                        // and 1 selected, PosIndex is 3 and PosNum is 4.
                        m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
                        m_SelectCard[i].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;

                        // 演出用
                        float delay = i * 0.5f;
                        // Staggers the arrivals by 0.5 s per card: 0, 0.5, 1.0 and so on.
                        m_SelectCard[i].SetDelay(delay);

                        // バトル場
                        current_player.AppendList(current_player.CharacterCard, m_SelectCard[i].Info);
                    }
 

                     //デッキアウトチェック
                    if (m_SelectNum > 0) phase.CheckDeckOut(current_player, target_player);

                    // デッキをシャッフル
                    current_player.Deck.Shuffle();

                    // After the shuffle, each deck card's PosIndex is set to its list position,
                    // and the whole deck is flagged to move and refreshed.
                    List<CardInfo> deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                    for (int i = 0; i < deck_list.Count; i++)
                    {
                        deck_list[i].PosIndex = i;
                        deck_list[i].PosNum = deck_list.Count;
                        deck_list[i].SetState(CardInfo.STATE.MOVE, true);
                        deck_list[i].SetState(CardInfo.STATE.CONTROL, false);
                    }

                    Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);

                    m_State = STATE.EXEC;

                    break;
                case STATE.EXEC:
                    // Despite its name, this becomes true while any placed card is still moving; a
                    // card that has stopped plays its effect and sound on the first pass where
                    // m_MoveEnd is unset.
                    bool all_move_end = false;
                    for (int i = 0; i < m_SelectNum; i++)
                    {
                        if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                        {
                            all_move_end = true;
                        }
                        else if (!m_MoveEnd[i])
                        {
                            EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot());
                            DSM.Play("SE", "18_cardset");
                            m_MoveEnd[i] = true;
                        }
                    }
                    // Finishes only when no placed card is moving; with m_SelectNum at 0 the loop
                    // does nothing, so it finishes at once.
                    if (!all_move_end) result = true;  //終了
                    break;
                default: break;
            }

            return result;
        }

        // 中断
        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        // リセット
        public override void Reset()
        {
            // Only a running skill is stopped and has its readiness cleared; an idle one is left
            // untouched.
            if (m_State != STATE.NONE)
            {
                Stop();
                SetReady(false);
            }
        }

        // 【AI用】カードの評価を記入
        public override void AutoSkillEvaluationData(Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data)
        {
            // Adds 5 points when the target card is in the deck and there are at least 2 energy
            // cards (the non-main check).
            if (IsUseAISkill(ai_player, target_player))
            {
                data.card_point += 5f;
            }
        }

        // 【AI用】評価データリストの取得（自身の情報を行動ごとに返す）
        public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList(Player ai_player, Player target_player, bool is_last)
        {
            // Returns a single 5-point entry when the target card is in the deck and there is at
            // least 1 energy card, and null otherwise.
            if (IsUseAISkill(ai_player, target_player, true))
            {
                List<ThinkingRoutineBase.EvaluationData> data_list = new List<ThinkingRoutineBase.EvaluationData>();
                ThinkingRoutineBase.EvaluationData data = new ThinkingRoutineBase.EvaluationData();
                data.SetDefault(ai_player);

                data.card_point = 5f;

                data_list.Add(data);

                return data_list;
            }
            return null;
        }

        // 【AI用】AIの処理で使ったスキルか
        private bool IsUseAISkill(Player ai_player, Player target_player, bool is_main = false)
        {
            // Both checks first need a deck card with TARGET_CARD_ID; the hero color is not
            // checked here.
            bool is_target = false;

            // デッキにコネクトがあるか
            List<CardInfo> deck_card_info = ai_player.Deck.GetCard(CardInfo.POSITION.DECK);
            for (int i = 0; i < deck_card_info.Count; i++)
            {
                if (deck_card_info[i].SysID == TARGET_CARD_ID)
                {
                    is_target = true;
                    break;
                }
            }

            if (is_target)
            {
                // 召喚の時は(自分を捨てて)エナジーが1以上
                if (is_main)
                {
                    // Main use needs only E2D_SELECT_NUM energy cards.
                    if (ai_player.EnergyCard.Count >= E2D_SELECT_NUM)
                    {
                        return true;
                    }
                }
                else
                {
                    // 芝生の時は(自分と捨てて)エナジーが2以上
                    if (ai_player.EnergyCard.Count >= (1 + E2D_SELECT_NUM))
                    {
                        return true;
                    }
                }
            }


            return false;
        }

        /// <summary>
        /// Fills Param for an AI owner only when the log belongs to the current player: it chooses
        /// the energy card, the deck card and the drop index.
        /// </summary>
        private void SetAILog(Player current_player, Player target_player, PlayLogInfo log)
        {
            // AIの処理
            if (log.LogStateInfo.PlayPlayerID == current_player.Info.ID && current_player.IsAI())
            {
                // 捨てるカード
                float score = -1;
                // Picks the energy card with the highest energy_score; the strict comparison keeps
                // the earliest one on ties, and index 0 stays if no score beats -1.
                int select_index = 0;
                for (int i = 0; i < current_player.EnergyCard.Count; i++)
                {
                    AICardScoreData score_data = Field.Instance.m_MissionData.GetAICardScore(current_player.EnergyCard[i].SysID);

                    if (score < score_data.energy_score)
                    {
                        score = score_data.energy_score;
                        select_index = i;
                    }
                }
                log.Param[(int)SKILL_PARAM_0534.E2D_SELECT_INDEX] = select_index;


                // 出すカード
                List<CardInfo> deck_card_info = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                for (int i = 0; i < deck_card_info.Count; i++)
                {
                    // Takes the first deck card matching TARGET_CARD_ID, and logs its PosIndex for
                    // CONNECT_DECK_MOVE.
                    if (deck_card_info[i].SysID == TARGET_CARD_ID)
                    {   // コネクト
                        log.Param[(int)SKILL_PARAM_0534.SELECT_NUM] = SELECT_NUM;
                        log.Param[(int)SKILL_PARAM_0534.SELECT_INDEX] = deck_card_info[i].PosIndex;
                        break;
                    }
                }

                // Always logs one drop, at this card's own PosIndex.
                log.Param[(int)SKILL_PARAM_0534.SELECT_DROP_NUM] = 1;
                log.Param[(int)SKILL_PARAM_0534.SELECT_DROP_INDEX] = this.Info.PosIndex;

            }
        }
    }
}
