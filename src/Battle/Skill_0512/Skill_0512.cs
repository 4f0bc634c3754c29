/*
 * Runs a battle skill and sets up a fixed evolution. Activated is a state machine advanced by
 * Update. The player first sends one energy card to the drop. If no card matching
 * TARGET_CHARA_NAME is then in energy or drop, the player may pick at most one matching deck card,
 * limited by POWER_BORDER, and put it in the bullet zone. The power of each picked card is then
 * added to the attack or the target side. The local side writes its choices into PlayLogInfo.Param
 * at the SKILL_PARAM_0512 slots, and the opponent's side replays them through the CONNECT_*
 * states. IsExecute, then Start, then repeated Update calls drive it, and Stop returns it to NONE.
 */
using System.Collections.Generic;

namespace Battle.Skill_0512
{
    public class Activated : SkillBase
    {
        // 通常パラメータ
        private const int DROP_NUM = 1;
        /// <summary>
        /// Passed to the deck selection as TargetPowerBorder, so it limits which deck cards can be
        /// chosen by their power.
        /// </summary>
        private const int POWER_BORDER = 10000;     // 選択可能なパワーの境界
        private const int SELECT_NUM = 1;

        // スキルごとのパラメータ
        public enum SKILL_PARAM_0512 : int
        {
            /// <summary>
            /// Param slot for how many energy cards were dropped; the replay side clamps it to
            /// 0..DROP_NUM before using it.
            /// </summary>
            E2D_SELECT_NUM = 3,                     // エネルギーからドロップ　選択数
            /// <summary>
            /// First energy index slot; the replay reads slot E2D_SELECT_INDEX + i for each dropped
            /// card.
            /// </summary>
            E2D_SELECT_INDEX = 4,                   // エネルギーからドロップ　選択カードのindex

               // デッキからバレットの処理に使うパラメータここから
            SELECT_NUM = 5,                         // デッキ選択時　選択数
            /// <summary>
            /// First deck index slot; since SELECT_NUM is 1, only this single slot is ever written
            /// or read.
            /// </summary>
            SELECT_DECK_INDEX = 6,                  // デッキ選択時　選択カードのindex
        }

        // スキル状態
        private enum STATE : int
        {
            NONE = 0,
            CONNECT_WAITING,                        // (対戦相手)通信待ち状態
            E2D_CONNECT_MOVE,                       // (対戦相手)エネからのドロップ移動
            E2D_IN,                                 // エネルギーからドロップ処理
            /// <summary>
            /// Waits for the energy selection UI; only the callback given to OutDrop moves on to
            /// ENERGY_TO_DROP.
            /// </summary>
            E2D_SELECT,
            ENERGY_TO_DROP,                         // エナジーをドロップへ移動
            DECK_SELECT_IN,                         // デッキから選択処理
            /// <summary>
            /// The local player picks from the deck while the chess clock runs.
            /// </summary>
            DECK_SELECT,
            /// <summary>
            /// Has no case in Update, so Update does nothing here until the Out callback sets
            /// DECK_MOVE.
            /// </summary>
            DECK_SELECT_OUT,                        // デッキから選択を終了後移動
            DECK_MOVE,                              // デッキから移動
            CONNECT_MOVE,                           // (対戦相手)移動
            EXEC,                                   // エフェクト発動
        }
        /// <summary>
        /// Current step of the skill; NONE means idle, and IsRunning reports true for any other
        /// value.
        /// </summary>
        private STATE m_State;

        private int m_ExecTurn;                         // スキルを実行したターン

        // エナジーからドロップへのパラメータここから
        private int m_E2D_SelectNum;
        /// <summary>
        /// Last energy card chosen. On replay, E2D_CONNECT_MOVE waits on its MOVE flag, and it
        /// stays null when no valid index was logged.
        /// </summary>
        private Card m_E2D_SelectCard;
        // エナジーからドロップへのパラメータここまで

        private readonly string TARGET_CHARA_NAME = "孫悟空";

        // デッキからバレットのためのカード
        private Card[] m_SelectCard = new Card[SELECT_NUM];
        /// <summary>
        /// Number of deck cards actually chosen, taken from the UI on the local side or from the
        /// count of valid log indices on replay; DECK_MOVE and EXEC loop over this many entries of
        /// m_SelectCard.
        /// </summary>
        private int m_SelectNum;
        // デッキからバレットの処理に使うパラメータここまで


        public Activated() { }
        public static SkillBase Create() { return new Activated(); }

        // スキルエフェクト発動タイミングの検査
        public override bool IsPlayEffect(){ return (m_State == STATE.E2D_IN); }

        // スキルタイプの取得
        public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ACTIVATED_BATTLE; }

        // スキルのエフェクト発動
        public override void PlaySkillEffect()
        {
            // Plays only in E2D_IN, the first state of the local path, matching IsPlayEffect; the
            // replay path starts in CONNECT_WAITING instead.
            if (m_State == STATE.E2D_IN)
            {
                EffectManager.Instance.Play(
                    EffectManager.EFFECT.SKILL_EXEC,
                    Card.gameObject, Card.GetCardEffectRot(), 0f);
            }
        }


        // スキル実行中判知
        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE) { return true; }

            return false;
        }

        // スキル実行検査
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Start checks: the skill can run only in the battle or defense phase, when this card
            // is attacking or targeted, and on the owning side's turn (the target player's turn
            // during defense). The card must also be in the hero position and its owner must hold
            // at least DROP_NUM energy cards. Each failed check clears the ready flag through
            // SetReady(false).
            if (m_State == STATE.NONE)
            {
                // 自然条件検査
                if (!IsEnableSkill(current_player, target_player)) { return SetReady(false); }

                // フェーズ検査
                if (state_info.Phase != StateInfo.PHASE.BATTLE &&
                   state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    return SetReady(false);
                }

                // 攻撃時　ターゲット時　のみ検査
                if (!IsAttack(current_player, Card.Info) && !IsTarget(target_player, Card.Info))
                {
                    return SetReady(false);
                }

                // 所属のターン検査
                if (state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    if (!IsCurrentTurn(state_info, current_player)) { return SetReady(false); }
                }
                else
                {
                    if (!IsCurrentTurn(state_info, target_player)) { return SetReady(false); }
                }
                
                // カードがヒーローにいる検査
                if (Info.Position != CardInfo.POSITION.HERO)
                {
                    return SetReady(false);
                }

                // エナジーに1枚いる検査
                if (current_player.EnergyCard.Count < DROP_NUM)
                {
                    return SetReady(false);
                }

                // ターン保持
                m_ExecTurn = state_info.Turn;
                return SetReady(true);
            }
            else
            {
                // ターン終了検査
                if(!IsEndTurn(state_info)) { return SetReady(false); }

                // Reached only while running and after IsEndTurn holds; before that, the else
                // branch returns false with the ready flag cleared.
                return true;
            }
        }
        // ロジック開始
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // A second start is refused: a skill that is already running is stopped and false is
            // returned.
            if (m_State == STATE.NONE)
            {
                SetReady(false);

                PlayLogInfo = log;

                // IsPlayPlayerLog picks the path: true enters the interactive E2D_IN flow, false
                // enters CONNECT_WAITING to replay the logged choices.
                m_State = (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) ? 
                    STATE.E2D_IN : STATE.CONNECT_WAITING;

                return true;
            }
            else
            {
                Stop();
                return false;
            }
        }
        // ロジック更新
        public override bool Update(
            PhaseBase phase, Player current_player, Player target_player)
        {
            bool isStop = false;

            switch (m_State)
            {
                case STATE.CONNECT_WAITING:
                    // エナジーからドロップへのカードの取得
                    m_E2D_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0512.E2D_SELECT_NUM];
                    if (m_E2D_SelectNum < 0) { m_E2D_SelectNum = 0; }
                    else if (m_E2D_SelectNum > DROP_NUM) { m_E2D_SelectNum = DROP_NUM; }
                    m_E2D_SelectCard = null;
                    for (int i = 0; i < m_E2D_SelectNum; ++i)
                    {
                        int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0512.E2D_SELECT_INDEX + i];
                        // Out-of-range indices are skipped. If none is valid, m_E2D_SelectCard
                        // stays null and E2D_CONNECT_MOVE moves on at once.
                        if (select_index < 0 || select_index >= current_player.EnergyCard.Count) { continue; }
                        m_E2D_SelectCard = current_player.EnergyCard[select_index].Card;

                        // ドロップへの移動
                        m_E2D_SelectCard.Info.Position = CardInfo.POSITION.DROP;
                        // The card is placed after the current drop pile, so with 4 drop cards the
                        // first dropped card gets PosIndex 4.
                        m_E2D_SelectCard.Info.PosIndex = current_player.DropCard.Count + i;
                        m_E2D_SelectCard.Info.SetState(CardInfo.STATE.CONTROL, false);
                        m_E2D_SelectCard.Info.SetState(CardInfo.STATE.HIDE, false);
                        // MOVE starts the card's animation; E2D_CONNECT_MOVE polls this flag
                        // before going on.
                        m_E2D_SelectCard.Info.SetState(CardInfo.STATE.MOVE, true);
                    }
                    m_State = STATE.E2D_CONNECT_MOVE;
                    break;
                
                // エナジーからドロップへの移動
                case STATE.E2D_CONNECT_MOVE:

                    // 移動終了待ち
                    if(m_E2D_SelectCard != null && m_E2D_SelectCard.Info.IsState(CardInfo.STATE.MOVE)) { break; }
                        
                    // Reached once the chosen card's MOVE flag has cleared, or straight away when
                    // no card was chosen.
                    m_State = STATE.ENERGY_TO_DROP;
                    break;
                
                // スキル状態
                case STATE.E2D_IN:

                    if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                    {
                        // The local side first resets the log slots to a zero count and -1
                        // indices, so a choice that is never filled in is logged as nothing
                        // chosen.
                        PlayLogInfo.Param[(int)SKILL_PARAM_0512.E2D_SELECT_NUM] = 0;
                        for (int i = 0; i < SELECT_NUM; ++i)
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_0512.E2D_SELECT_INDEX + i] = -1;
                        }

                        PlayLogInfo.Param[(int)SKILL_PARAM_0512.SELECT_NUM] = 0;
                        for (int i = 0; i < SELECT_NUM; ++i)
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_0512.SELECT_DECK_INDEX + i] = -1;
                        }
                    }

                    Field.Instance.m_FieldUI.SetConfirmText(
                        StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true, null);

                    Field.Instance.m_SelectCardListFlow.TypeClear();
                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                    // NUM_NEED together with NeedNum set to DROP_NUM asks for exactly one energy
                    // card.
                    Field.Instance.m_SelectCardListFlow.NeedNum = DROP_NUM;
                    Field.Instance.m_SelectCardListFlow.In(phase, current_player,
                        Info.PlayerType, CardInfo.POSITION.ENERGY,
                        null);

                    // リスト操作不可
                    Field.Instance.m_HandScrollList.End();

                    m_State = STATE.E2D_SELECT;
                    break;
                case STATE.E2D_SELECT:

                    // Update returns true once the selection is confirmed; the state changes only
                    // inside the OutDrop callback.
                    if (Field.Instance.m_SelectCardListFlow.Update())
                    {
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
                        Field.Instance.m_SelectCardListFlow.OutDrop(() =>
                        {
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                // エナジーのカードの取得

                                m_E2D_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                // The chosen count and energy index are written to the log params
                                // here, before ENERGY_TO_DROP records the log.
                                PlayLogInfo.Param[(int)SKILL_PARAM_0512.E2D_SELECT_NUM] = m_E2D_SelectNum;

                                for (int i = 0; i < m_E2D_SelectNum; ++i)
                                {
                                    m_E2D_SelectCard =
                                        Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0512.E2D_SELECT_INDEX] =
                                        Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
                                }
                            }
                            m_State = STATE.ENERGY_TO_DROP;
                        });
                    }
                    break;
                // エナジーからドロップへ移動
                case STATE.ENERGY_TO_DROP:
                    // Brings the drop and energy lists up to date, then refreshes the on-field
                    // energy and drop counters from the new list counts.
                    int dropNum = current_player.AppendList(
                        current_player.DropCard, current_player.EnergyCard,
                        CardInfo.POSITION.DROP, null);
                    int energyNum = current_player.TrimList(
                        current_player.EnergyCard, CardInfo.POSITION.ENERGY);
                    Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, Info.PlayerType);
                    Field.Instance.DropParamUpdate(
                        current_player.DropCard.Count, Info.PlayerType);

                    // The deck search runs only when no TARGET_CHARA_NAME card is in energy or
                    // drop after the move. If one is found, the log is recorded here and the skill
                    // goes straight to EXEC.
                    if (IsCharaExistInList(TARGET_CHARA_NAME, current_player.EnergyCard) ||
                       IsCharaExistInList(TARGET_CHARA_NAME, current_player.DropCard))
                    {
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            // ログの記録
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }
                        m_State = STATE.EXEC;
                    }
                    else
                    {
                        // 孫悟空がエナジーにもドロップにもいない場合
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            // キャラを引く処理
                            Field.Instance.m_FieldUI.SetConfirmText(
                                StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(true, null);

                            Field.Instance.m_SelectCardListFlow.TypeClear();
                            // NUM_MIN_MAX with MinNum 0 lets the player confirm without taking a
                            // card. TARGET_CHARA and TARGET_POWER_BORDER narrow the list to
                            // TARGET_CHARA_NAME cards bounded by POWER_BORDER.
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                            Field.Instance.m_SelectCardListFlow.SetSelectType(
                                SelectCardList.TYPE.TARGET_POWER_BORDER);
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.ACTIVE_PRESSURE);

                            Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                            Field.Instance.m_SelectCardListFlow.MinNum = 0;
                            Field.Instance.m_SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_NAME, SELECT_NUM);
                            Field.Instance.m_SelectCardListFlow.TargetPowerBorder = POWER_BORDER;

                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
                            Field.Instance.m_SelectCardListFlow.In(phase, current_player,
                                Info.PlayerType, CardInfo.POSITION.DECK,
                                null);

                            m_State = STATE.DECK_SELECT;
                        }
                        else
                        {
                            // The remote side shows no UI here and reads the deck choice from the
                            // log in CONNECT_MOVE.
                            m_State = STATE.CONNECT_MOVE;
                        }
                    }
                    break;

                // デッキから選択
                // デッキから選択する処理
                case STATE.DECK_SELECT:
                    // The owner's chess clock is started if it is stopped, so selection time
                    // counts against that player; it is stopped again once the choice is
                    // confirmed.
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }
                    if (Field.Instance.m_SelectCardListFlow.Update())
                    {
                        ChessClock.Instance.StopTime();
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
                        Field.Instance.m_SelectCardListFlow.Out(() =>
                        {
                            m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();

                            PlayLogInfo.Param[(int)SKILL_PARAM_0512.SELECT_NUM] = m_SelectNum;
                            for (int i = 0; i < m_SelectNum; ++i)
                            {
                                m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                // Each chosen card's deck position index is logged so the replay
                                // side can find the same card in its deck list.
                                PlayLogInfo.Param[(int)SKILL_PARAM_0512.SELECT_DECK_INDEX + i] = m_SelectCard[i].Info.PosIndex;
                            }

                            m_State = STATE.DECK_MOVE;
                        });

                        // Set right after Out is called. Because DECK_SELECT_OUT has no case,
                        // Update idles until the callback sets DECK_MOVE.
                        m_State = STATE.DECK_SELECT_OUT;
                    }
                    break;

                // デッキから選択後の移動(通信コネクト用)
                case STATE.CONNECT_MOVE:
                    // The logged count is clamped to 0..SELECT_NUM, and each index is checked
                    // against the deck list. m_SelectNum counts only valid indices, so a logged -1
                    // yields zero cards.
                    int logSelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0512.SELECT_NUM];
                    if (logSelectNum < 0) { logSelectNum = 0; }
                    else if (logSelectNum > SELECT_NUM) { logSelectNum = SELECT_NUM; }

                    // カードの取得
                    var deckCards = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                    m_SelectNum = 0;
                    for (int i = 0; i < logSelectNum; ++i)
                    {
                        int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0512.SELECT_DECK_INDEX + i];
                        if (select_index < 0 || select_index >= deckCards.Count) { continue; }
                        m_SelectCard[m_SelectNum] = deckCards[select_index].Card;
                        ++m_SelectNum;
                    }

                    m_State = STATE.DECK_MOVE;
                    break;

                // デッキから選択後の移動
                case STATE.DECK_MOVE:
                    // Only the local side records the log, after the deck choice has been written
                    // into the params.
                    if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                    {
                        // ログの記録
                        PlayLog.Instance.AddLog(PlayLogInfo);
                    }

                    // デッキからバレットへ
                    for (int i = 0; i < m_SelectNum; ++i)
                    {
                        m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
                        m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
                        m_SelectCard[i].Info.Position = CardInfo.POSITION.BULLET;
                        m_SelectCard[i].Info.PosIndex = current_player.BulletCard.Count + i;
                        // Each card gets a slot after the existing bullets, and PosNum is the
                        // bullet count after the move; with 2 bullets and one chosen card this
                        // gives PosIndex 2 and PosNum 3.
                        m_SelectCard[i].Info.PosNum = current_player.BulletCard.Count + m_SelectNum;

                        // 移動時間を遅らせる
                        float delay = i * 0.5f;
                        m_SelectCard[i].SetDelay(delay);
                        current_player.AppendList(
                            current_player.BulletCard, m_SelectCard[i].Info, null);
                    }

                    // プレイヤーのチェック
                    if (m_SelectNum > 0)
                    {
                        // Deck-out is checked only when a card actually left the deck.
                        phase.CheckDeckOut(
                            current_player, target_player);
                    }

                    // ディッキのシャッフル
                    current_player.Deck.Shuffle();
                    // After the shuffle, every deck card is renumbered 0..Count-1, gets PosNum
                    // equal to Count, and is marked MOVE so it animates into its new slot.
                    var cardInfos = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                    for (int i = 0; i < cardInfos.Count; ++i)
                    {
                        cardInfos[i].PosIndex = i;
                        cardInfos[i].PosNum = cardInfos.Count;
                        cardInfos[i].SetState(CardInfo.STATE.MOVE, true);
                        cardInfos[i].SetState(CardInfo.STATE.CONTROL, false);
                    }
                    // フィールドデッキ数の更新
                    Field.Instance.DeckParamUpdate(
                        current_player.Deck.GetRestNum(true), Info.PlayerType);


                    m_State = STATE.EXEC;
                    break;

                // スキル処理
                case STATE.EXEC:

                    // エフェクト状態
                    bool isPlayEffect = false;

                    // Waits until every moved card has finished its MOVE animation; with
                    // m_SelectNum at 0 the check passes at once.
                    for (int i = 0; i < m_SelectNum; ++i)
                    {
                        // エフェクト終了判知
                        if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                        {
                            isPlayEffect = true;
                        }
                    }

                    if (!isPlayEffect)
                    {
                        // Each chosen card's Power goes to the attack side outside the defense
                        // phase and to the target side during defense; returning true then ends
                        // Update.
                        if (StateInfo.Phase != StateInfo.PHASE.DEFENSE)
                        {
                            for (int i = 0; i < m_SelectNum; ++i)
                            {
                                UpAttackParam(current_player, m_SelectCard[i].Info.Power, m_SelectCard[i].Info);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < m_SelectNum; ++i)
                            {
                                UpTargetParam(target_player, m_SelectCard[i].Info.Power, m_SelectCard[i].Info);
                            }
                        }
                        isStop = true;
                    }
                    break;
            }
            return isStop;
        }
        // ロジック停止
        public override void Stop()
        {
            // Returns to idle, so IsExecute runs its start checks again on the next call.
            m_State = STATE.NONE;
        }
        // 孫悟空特性の検査
        private bool IsCharaExistInList(string TargetCharaName, List<CardInfo> check_list)
        {
            // Returns true at the first card whose CharaID matches the name according to
            // CardTable.IsContainChar, and false for an empty list.
            for (int i = 0; i < check_list.Count; ++i)
            {
                if (CardTable.IsContainChar(check_list[i].CharaID, TargetCharaName, null))
                {
                    return true;
                }
            }
            return false;
        }
    }


    // 進化
    public class Evolution : DefaultEvolution
    {
        public const int DRAW_NUM = 1;                  // 引く枚数

        // ライフボーダー
        public const int LIFE_BORDER = 3;

        public Evolution() { }
        /// <summary>
        /// Configures the shared evolution behaviour from DefaultEvolution with LIFE_BORDER 3,
        /// DRAW_NUM 1 and the HAND type.
        /// </summary>
        public static SkillBase Create()
        {
            Evolution evoluti = new Evolution();
            evoluti.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);
            return evoluti;
        }
    }

}
