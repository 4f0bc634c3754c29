/*
 * A main-phase activated skill. It drops one life card through LifeToDrop, then lets the owner
 * pick up to SELECT_NUM cards from the deck whose IDs are in TARGET_CHARA_ID, moves each chosen
 * card to the hand and shuffles the deck. m_State drives Update from LIFE_DROP, through either
 * selection or CONNECT_WAITING, to DECK_FOCUS, DECK_MOVE and EXEC. The local player writes the
 * selection count and deck indexes into PlayLogInfo.Param and adds the log. The other side reads
 * the same slots in CONNECT_WAITING, so both sides move the same cards.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace Battle.Skill_0209
{
    /// <summary>
    /// 『超サイヤ人4』孫悟空(GD)のスキル処理.
    /// ライフをドロップし、デッキから対象キャラを1枚手札に加える.
    /// </summary>
    public class Activated : SkillBase
    {
        /// <summary>
		/// ステート.
		/// </summary>
		private enum STATE
        {
            NONE = 0,       // なし.
            LIFE_DROP,      // ライフドロップフロー.
            SELECT_IN,      // デッキから選択開始.
            DECK_SELECT,    // デッキ対象選択.
            DECK_SELECT_OUT,// デッキ対象選択終了.
            DECK_FOCUS,     // デッキから選択表示.
            DECK_FOCUS_WAIT,// デッキから選択表示.
            DECK_MOVE,      // デッキから手札へ移動.
            CONNECT_WAITING,// 通信待ち.
            EXEC,           // 実行中.
        }

        /// <summary>
        /// Slots in PlayLogInfo.Param. The count goes in slot 3, and the deck index of chosen card
        /// n goes in slot 4 + n. With SELECT_NUM at 1, only slots 3 and 4 are used.
        /// </summary>
        public enum SKILL_PARAM_0209
        {
            SELECT_DECK_NUM = 3,    // 選んだ枚数.
            SELECT_DECK_INDEX_1,    // 選んだカード.
        }

        /// <summary>
        /// 選択枚数.
        /// </summary>
        private const int SELECT_NUM = 1;

        /// <summary>
        /// ステート.
        /// </summary>
        private STATE m_State = STATE.NONE;

        /// <summary>
        /// 選択枚数.
        /// </summary>
        private int m_SelectNum = 0;

        /// <summary>
        /// セレクト対象カード.
        /// </summary>
        private Card[] m_SelectCard = new Card[SELECT_NUM];

        /// <summary>
        /// ライフドロップクラス.
        /// </summary>
        private LifeToDrop m_LifeToDrop = new LifeToDrop();

        /// <summary>
        /// 連続移動判定用.
        /// </summary>
        private int m_MoveIndex = 0;
        /// <summary>
        /// Character IDs given to the selection list, each allowed up to SELECT_NUM picks.
        /// </summary>
        private string[] TARGET_CHARA_ID = { "セリパ", "パンブーキン", "トテッポ" };

        /// <summary>
		/// キャラベースを生成する.
		/// </summary>
		/// <returns>キャラクターベースのインスタンス.</returns>
		public static SkillBase Create()
        {
            return new Activated();
        }

        /// <summary>
        /// スキルタイプを返す.
        /// </summary>
        /// <returns>The skill type.</returns>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        /// <summary>
        /// スキルエフェクトの再生.
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        /// <summary>
        /// エフェクト再生フラグ.
        /// </summary>
        public override bool IsPlayEffect()
        {
            return false;
        }

        /// <summary>
        /// スキルが動作中かを返す.
        /// </summary>
        /// <param name="current_player">カレントプレイヤー.</param>
        /// <param name="target_player">ターゲットプレイヤー.</param>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            // 準備状態.
            if (m_State != STATE.NONE)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// スキルが実行可能かを返す.
        /// </summary>
        /// <param name="state_info">ステート情報.</param>
        /// <param name="current_player">カレントプレイヤー.</param>
        /// <param name="target_player">ターゲットプレイヤー.</param>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // 準備状態.
            if (m_State == STATE.NONE)
            {
                // メインフェイズか.
                if( state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    // Outside the main phase, outside the owner's turn, or when the card is not on
                    // the field as a character, activation is refused.
                    return SetReady(false);//あてはまらない。
                }

                // ターンプレイヤーかどうか.
                if (IsCurrentTurn(state_info, current_player) == false)
                {
                    return SetReady(false);//あてはまらない。
                }

                // キャラクターに出ているか.
                if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return SetReady(false);//あてはまらない。
                }

                // チャージ状態.
                return SetReady(true);
            }
            // 終了判定.
            else
            {
                // ターンの終了確認.
                if (IsEndTurn(state_info))
                {
                    // Once activated, the skill never becomes ready again. At turn end its state
                    // is also reset to NONE.
                    Stop();

                    // 以降発動しない.
                    return SetReady(false);
                }

                return SetReady(false);
            }
        }

        /// <summary>
        /// 効果の開始.
        /// </summary>
        /// <param name="current_player">カレントプレイヤー.</param>
        /// <param name="target_player">ターゲットプレイヤー.</param>
        /// <param name="log">The log.</param>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // 準備状態なら.
            if (m_State == STATE.NONE)
            {
                // Kept so that Update and the selection callback can fill in and add this log.
                PlayLogInfo = log;
                // 初期化.
                m_MoveIndex = 0;

                if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                {
                    // With exactly one life card left, a log with count 0 and index -1 is added
                    // before the drop flow starts. Otherwise the log is added only in the
                    // selection callback.
                    if (current_player.LifeCard.Count == 1)
                    {
                        PlayLogInfo.Param[(int)SKILL_PARAM_0209.SELECT_DECK_NUM]    = 0;  //　選択枚数.
                        PlayLogInfo.Param[(int)SKILL_PARAM_0209.SELECT_DECK_INDEX_1] = -1;   // 指定カード.
                        PlayLog.Instance.AddLog(PlayLogInfo);
                    }
                }

                // ライフフロー開始.
                m_LifeToDrop.StartFlow(1);
                // The drop flow starts with 1. Update advances only once UpdateFlow reports that
                // it has finished.
                m_State = STATE.LIFE_DROP;

                // 準備完了.
                SetReady(false);

                // フェイズに発動を知らせる.
                return true;
            }

            // A call made while the skill is already running is ignored.
            return false;
        }

        /// <summary>
        /// スキルの更新.
        /// </summary>
        /// <param name="phase">ベース.</param>
        /// <param name="current_player">カレントプレイヤー.</param>
        /// <param name="target_player">ターゲットプレイヤー.</param>
        /// <returns>処理が実行中なら true を返す.</returns>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool isEnd  = false;

            switch (m_State)
            {
                // ライフドロップ.
                case STATE.LIFE_DROP:
                    // After the drop, the player who owns the log chooses cards on screen, and the
                    // other side waits to read the logged choice.
                    if (m_LifeToDrop.UpdateFlow(phase, current_player, target_player))
                    {
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            m_State = STATE.SELECT_IN;
                        }
                        else
                        {
                            m_State = STATE.CONNECT_WAITING;
                        }
                    }
                    break;


                // 山札から選択開始.
                case STATE.SELECT_IN:
                    //「対象を選んでください。(丸括弧つき)」
                    Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true, null);


                    // Old select types are cleared before adding the count limits, the
                    // character-ID filter and the no-skill filter.
                    Field.Instance.m_SelectCardListFlow.TypeClear();
                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);
                    Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                    // A minimum of 0 lets the player choose nothing. The count is then 0, and
                    // DECK_FOCUS goes straight to EXEC.
                    Field.Instance.m_SelectCardListFlow.MinNum = 0;
                    for (int i = 0; i < TARGET_CHARA_ID.Length; i++)
                    {
                        Field.Instance.m_SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID[i], SELECT_NUM);
                    }
                    
                    // スクロールを停止.
                    Field.Instance.m_HandScrollList.End();
                    Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
                    // Opens the selection list over the current player's cards in the DECK
                    // position.
                    Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info .PlayerType, CardInfo.POSITION.DECK);
                    m_State = STATE.DECK_SELECT;
                    break;

                // 山札からの選択を待つ.
                case STATE.DECK_SELECT:
                    // The owner's chess clock runs while choosing and is stopped again once the
                    // choice is confirmed.
                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                    }

                    if (Field.Instance.m_SelectCardListFlow.Update())
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
                        // DECK_SELECT_OUT has no case in the switch, so Update idles until this
                        // callback sets DECK_FOCUS.
                        Field.Instance.m_SelectCardListFlow.Out(() =>
                        {
                            // 選択枚数を得る.
                            PlayLogInfo.Param[(int)SKILL_PARAM_0209.SELECT_DECK_NUM] = 0;  //　選択枚数.
                            PlayLogInfo.Param[(int)SKILL_PARAM_0209.SELECT_DECK_INDEX_1] = -1;   // 指定カード.

                            m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                            PlayLogInfo.Param[(int)SKILL_PARAM_0209.SELECT_DECK_NUM] = m_SelectNum;

                            for (int i = 0; i < m_SelectNum; i++)
                            {
                                m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);

                                Debug.Log("SetLogIndex:" + m_SelectCard[i].Info.PosIndex);
                                // Each card's PosIndex in the deck is logged. CONNECT_WAITING uses
                                // it as an index into the same deck list.
                                PlayLogInfo.Param[(int)SKILL_PARAM_0209.SELECT_DECK_INDEX_1 + i] = m_SelectCard[i].Info.PosIndex;
                            }
                            // The log is added only after every chosen index has been written.
                            PlayLog.Instance.AddLog(PlayLogInfo);

                            m_State = STATE.DECK_FOCUS;
                        });

                        m_State = STATE.DECK_SELECT_OUT;
                    }
                    break;

                // 通信待ち.
                case STATE.CONNECT_WAITING:
                    //カードの数を取得.
                    int selectCount = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_0209.SELECT_DECK_NUM], 0, SELECT_NUM);
                    // The count was clamped to 0..SELECT_NUM above so m_SelectCard cannot overrun.
                    // For example, a logged count of 3 becomes 1.
                    List<CardInfo> list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);

                    m_SelectNum = 0;
                    for (int i = 0; i < selectCount; i++)
                    {
                        //選択したインデックスからCardを選出.
                        int index = PlayLogInfo.Param[(int)SKILL_PARAM_0209.SELECT_DECK_INDEX_1 + i];
                        // A missing list, or an index out of range such as the -1 default, stops
                        // the loop, so m_SelectNum counts only cards that were found.
                        if (list == null || index < 0 || index >= list.Count)
                        {
                            break;
                        }
                        m_SelectCard[i] = list[index].Card;
                        m_SelectNum++;

                    }

                    m_State = STATE.DECK_FOCUS;
                    break;

                // スクロールから出てくるカード表示.
                case STATE.DECK_FOCUS:
                    // With no card chosen, the flow skips to EXEC, which finishes on its next
                    // pass.
                    if (m_SelectNum > 0)
                    {
                        // The card is marked as in the hand and under control before its tween
                        // starts.
                        m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
                        m_SelectCard[m_MoveIndex].Info.SetState(CardInfo.STATE.CONTROL, true);
                        m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
                        // The tween's completion callback advances the flow. DECK_FOCUS_WAIT has
                        // no case, so Update idles until the tween completes.
                        m_SelectCard[m_MoveIndex].SetMoveTween(new Vector3(0f, 0f, -300f), 0.5f, 0.0f, true, () =>
                        {
                            m_State = STATE.DECK_MOVE;
                        });
                        m_SelectCard[m_MoveIndex].SetRotateTween(new Vector3(0f, 0f, 0f), 0.5f, 0.0f, false);
                        m_SelectCard[m_MoveIndex].SetScaleTween(new Vector3(1f, 1f, 1f), 0.5f, 0.0f);
                        m_State = STATE.DECK_FOCUS_WAIT;
                    }
                    else
                    {
                        m_State = STATE.EXEC;
                    }
                    break;
                case STATE.DECK_MOVE:
                    m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
                    // The card joins the hand list, and then the whole hand is renumbered.
                    current_player.AppendList(current_player.HandCard, m_SelectCard[m_MoveIndex].Info);

                    // Each hand card gets its index and the hand size, and is flagged as moving.
                    // Example: a 5-card hand plus the new card gives PosIndex 0 to 5 with PosNum
                    // 6.
                    for (int i = 0; i < current_player.HandCard.Count; i++)
                    {
                        current_player.HandCard[i].PosIndex = i;
                        current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                        current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                        current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                    }

                    // The remaining deck cards are renumbered the same way, since taking a card
                    // out leaves a gap in their indexes.
                    List<CardInfo> d = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                    for (int i = 0; i < d.Count; i++)
                    {
                        d[i].PosIndex       = i;
                        d[i].PosNum         = d.Count;
                        d[i].SetState(CardInfo.STATE.MOVE, true);
                        d[i].SetState(CardInfo.STATE.CONTROL, false);
                    }

                    // The deck count is refreshed and a deck-out check runs after each card leaves
                    // the deck.
                    Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);
                    phase.CheckDeckOut(current_player, target_player);

                    m_MoveIndex++;
                    // With SELECT_NUM at 1, a single pass reaches EXEC.
                    if (m_MoveIndex >= m_SelectNum)
                    {
                        m_State = STATE.EXEC;
                    }
                    else
                    {
                        m_State = STATE.DECK_FOCUS;
                    }
                    break;

                // 実行.
                case STATE.EXEC:
                    // 移動完了判定.
                    bool isUpdate = false;
                    for (int i = 0; i < m_SelectNum; i++)
                    {
                        // The flow waits until no chosen card still carries the MOVE flag.
                        if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE) == true)
                        {
                            isUpdate = true;
                        }
                    }

                    // 全移動完了.
                    if(isUpdate == false)
                    {
                        // The deck is shuffled only after every chosen card has finished moving.
                        // Then Update reports the end.
                        current_player.Deck.Shuffle();
                        isEnd = true;
                    }
                    break;
            }

            return isEnd;
        }

        /// <summary>
        /// スキルの停止.
        /// </summary>
        public override void Stop()
        {
            // Stop only returns to NONE, because this skill keeps no applied value that would need
            // to be undone.
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }
    }
} // namespace Battle.Skill_0209
