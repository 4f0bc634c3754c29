/*
 * Runs a strike skill in which the choosing player picks at most one deck card through the
 * selection flow, configured with two target character IDs. The card is moved into hand, and the
 * deck is then shuffled. IsExecute arms the skill into EXEC_WAIT, and Start sends the choosing
 * side to SELECT_IN and the other side to CONNECT_WAITING. The choosing side writes the count and
 * deck index into PlayLogInfo.Param slots 3 and 4 and adds the log, and the waiting side reads
 * them back to find the same deck card. Both sides then pass through DECK_FOCUS, DECK_MOVE and
 * EXEC, which raise the card, append it to hand and wait for its movement to end.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace Battle.Skill_0053
{
    /// <summary>
    /// ストライクスキル
    /// </summary>
    public class Strike : SkillBase
    {
        // パラメータ
        public enum SKILL_PARAM_0053
        {
            /// <summary>
            /// PlayLogInfo.Param slots: 3 holds the number chosen, and 4 holds the deck PosIndex of
            /// the chosen card, or -1 when none was chosen.
            /// </summary>
            SELECT_DECK_NUM   = 3,
            SELECT_DECK_INDEX_1 = 4,
            SELECT_DECK_INDEX_2 = 5,
        }

        private string[] TARGET_CHARA_ID = 
        {
            "孫悟天",
            "トランクス",
        };

        /// <summary>
        /// Caps the selection at one card and sizes m_SelectCard, so the DECK_FOCUS and DECK_MOVE
        /// loop runs at most once.
        /// </summary>
        private const int SELECT_NUM       = 1;
        private const int HEAD_DRAW_NUM   = 3;     // 先頭に表示されるカードの数
        
        private Card[] m_SelectCard = new Card[SELECT_NUM];

        private STATE m_State;
        private StateInfo m_StateInfo;

        private int m_SelectNum;
        /// <summary>
        /// Index of the chosen card currently being raised and moved. Start resets it to 0, and
        /// DECK_MOVE advances it.
        /// </summary>
        private int m_MoveIndex;

        enum STATE
        {
            NONE = 0,
            /// <summary>
            /// Set by IsExecute and held until Start moves the skill on. IsExecute keeps returning
            /// true meanwhile.
            /// </summary>
            EXEC_WAIT,
            SELECT_IN,          // 対象カード選択準備
            DECK_SELECT,        // 対象カード選択
            DECK_SELECT_OUT,    // 対象カード選択待ち
            DECK_MOVE,          // 対象カード手札移動
            DECK_FOCUS,         // ドローフォーカス
            /// <summary>
            /// No case in Update handles this state, so only the move tween's completion callback
            /// moves the skill on to DECK_MOVE.
            /// </summary>
            DECK_FOCUS_WAIT,     // ドローフォーカス
            CONNECT_WAITING,
            EXEC,               // 実行中
        }

        /// <summary>
        /// インスタンス生成
        /// </summary>
        public static SkillBase Create()
        {
            return new Strike();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.STRIKE;
        }

        /// <summary>
        /// スロウエフェクトを再生
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot());
        }

        public override bool IsPlayEffect()
        {
            return true;
        }

		/// <summary>
        /// 実行できるかどうか
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (state_info.Phase == StateInfo.PHASE.RESULT)
                {
                    m_State = STATE.EXEC;
                }
                if (!IsExecuteStrikeSkill(state_info, current_player, target_player)) return false;
                m_State = STATE.EXEC_WAIT;
                m_StateInfo = state_info;
                return true;
            }
            else if (m_State == STATE.EXEC_WAIT)
            {
                return true;
            }
            else
            {
                // In any state after EXEC_WAIT the check fails, and reaching the current battle
                // phase again calls Stop so the skill can be re-armed.
                if (IsCurrentBattlePhase(state_info, current_player))
                {
                    Stop();
                }
                return false;
            }
        }

        /// <summary>
        /// 開始時処理
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Only an armed skill starts. m_MoveIndex is reset, then the choosing side is picked
            // by comparing the stored play player ID with current_player.
            if (m_State == STATE.EXEC_WAIT)
            {
                m_MoveIndex = 0;
                m_State = (m_StateInfo.PlayPlayerID == current_player.Info.ID) ? STATE.SELECT_IN : STATE.CONNECT_WAITING;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;
            switch (m_State)
            {
                // Reached only by the choosing side, so this always creates a fresh log and an
                // active Decide button. The limits allow 0 or 1 card.
                case STATE.SELECT_IN:
                    Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                    this.PlayLogInfo = new PlayLogInfo(m_StateInfo);
                    this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                    Field.Instance.m_SelectCardListFlow.TypeClear();
                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);

                    Field.Instance.m_SelectCardListFlow.MaxNum              = SELECT_NUM;
                    Field.Instance.m_SelectCardListFlow.MinNum              = 0;
                    Field.Instance.m_SelectCardListFlow.HeadDrawNum         = HEAD_DRAW_NUM;

                    for (int i = 0; i < TARGET_CHARA_ID.Length; ++i)
                    {
                        Field.Instance.m_SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID[i], 1);
                    }
                    Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
                    Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK);
                    m_State = STATE.DECK_SELECT;
                    break;

                case STATE.DECK_SELECT:
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }
                    if ( Field.Instance.m_SelectCardListFlow.Update() )
                    {
                        ChessClock.Instance.StopTime();
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        // The log is filled and added unconditionally inside the Out callback. For
                        // example, choosing the deck card at PosIndex 5 gives Param[3]=1 and
                        // Param[4]=5, while choosing nothing gives 0 and -1 and sends DECK_FOCUS
                        // straight to EXEC.
                        Field.Instance.m_SelectCardListFlow.Out(delegate() {
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0053.SELECT_DECK_NUM] = 0;
                            for (int i = 0; i < SELECT_NUM; ++i)
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0053.SELECT_DECK_INDEX_1 + i] = -1;
                            }
                            m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();

                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0053.SELECT_DECK_NUM] = m_SelectNum;
                            for (int i = 0; i < m_SelectNum; i++) 
                            {
                                m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);        
                                Debug.Log("SetLogIndex:"+m_SelectCard[i].Info.PosIndex);
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0053.SELECT_DECK_INDEX_1 + i] = m_SelectCard[i].Info.PosIndex;
                            }
                            PlayLog.Instance.AddLog(this.PlayLogInfo);
                            m_State = STATE.DECK_FOCUS;
                        });
                        m_State = STATE.DECK_SELECT_OUT;
                    }
                    break;

                case STATE.CONNECT_WAITING:
                    // Outside PvP, a SKILL log with current_player as play player and a count of 0
                    // is queued on each call before the log is read.
                    if (!Setting.Instance.m_IsPvp)
                    {
                        // ネット対戦の場合は待ち受け用ログを積んでおかない
                        PlayLogInfo wait_log = new PlayLogInfo(m_StateInfo.Clone());
                        wait_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                        wait_log.LogType = PlayLogInfo.TYPE.SKILL;
                        wait_log.Param[(int)SKILL_PARAM_0053.SELECT_DECK_NUM] = 0;
                        PlayLog.Instance.AddLog(wait_log);
                    }
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }
                    // Any arriving log stops the clock. A SKILL log decides the card, and other
                    // types go to the phase's common handling while the wait continues.
                    PlayLogInfo data = PlayLog.Instance.GetLog();
                    if ( data != null )
                    {
                        ChessClock.Instance.StopTime();
                        if (data.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            this.PlayLogInfo = data;
                            // Logged indices are looked up among the cards currently at
                            // POSITION.DECK, and entries beyond SELECT_NUM, negative or past the
                            // list end are skipped. With 10 deck cards, an index of 5 selects
                            // cards[5], while -1 or 10 leaves m_SelectNum at 0.
                            int log_select_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_0053.SELECT_DECK_NUM]; 
                            List<CardInfo> cards = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                            m_SelectNum = 0;
                            for (int i = 0; i < log_select_num && i < SELECT_NUM; i++) 
                            {
                                int index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0053.SELECT_DECK_INDEX_1 + i];
                                if (index < 0 || index >= cards.Count)
                                {
                                    continue;
                                }
                                m_SelectCard[m_SelectNum] = cards[index].Card;
                                ++m_SelectNum;
                            }
                            m_State = STATE.DECK_FOCUS;
                        }
                        else
                        {
                            phase.CommonPlayLogSetting(data);
                        }
                    }
                    break;

                case STATE.DECK_FOCUS:
                    // With nothing chosen, the focus step is skipped. Otherwise the card is set to
                    // HAND and CONTROL, then moved, rotated and scaled over 0.5 seconds, and the
                    // state waits in DECK_FOCUS_WAIT until the move tween's callback sets
                    // DECK_MOVE.
                    if (m_SelectNum > 0)
                    {
                        m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;

                        // ハイライト前準備
                        m_SelectCard[m_MoveIndex].Info.SetState(CardInfo.STATE.CONTROL, true);

                        // 表に変更
                        m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;

                        // ハイライト移動
                        m_SelectCard[m_MoveIndex].SetMoveTween(new Vector3(0f, 0f, -300), 0.5f, 0f, true, delegate() { 
                            m_State = STATE.DECK_MOVE; 
                        });
                        m_SelectCard[m_MoveIndex].SetRotateTween(new Vector3(0f, 0f, 0f), 0.5f, 0f);
                        m_SelectCard[m_MoveIndex].SetScaleTween(new Vector3(1f, 1f, 1f), 0.5f, 0f);
                        m_State = STATE.DECK_FOCUS_WAIT;
                    }
                    else
                    {
                        m_State = STATE.EXEC;
                    }
                    break;

                case STATE.DECK_MOVE:
                    // Appends the card to hand, then renumbers both the hand and the cards still
                    // at POSITION.DECK so each list runs 0..n-1 with PosNum n.
                    m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
                    current_player.AppendList(current_player.HandCard, m_SelectCard[m_MoveIndex].Info);
                    for (int i = 0; i < current_player.HandCard.Count; ++i)
                    {
                        current_player.HandCard[i].PosIndex = i;
                        current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                        current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                        current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                    }

                    {
                        List<CardInfo> cards = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                        for (int i = 0; i < cards.Count; ++i )
                        {
                            cards[i].PosIndex = i;
                            cards[i].PosNum = cards.Count;
                            cards[i].SetState(CardInfo.STATE.MOVE, true);
                            cards[i].SetState(CardInfo.STATE.CONTROL, false);
                        }
                    }

                    // Deck枚数表示更新
                    Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);

                    // Deckが0なら特別フローに入る
                    phase.CheckDeckOut(current_player, target_player);

                    // Returns to DECK_FOCUS for the next chosen card until all m_SelectNum cards
                    // have moved. With SELECT_NUM of 1 this is a single pass.
                    ++m_MoveIndex;
                    if (m_MoveIndex >= m_SelectNum )
                    {
                        m_State = STATE.EXEC;
                    }
                    else 
                    {
                        m_State = STATE.DECK_FOCUS;
                    }
                    break;

                case STATE.EXEC:
                    bool playing = false;

                    // 移動中のカードチェック
                    for (int i = 0; i < m_SelectNum; i++)
                    {
                        // Completion waits until no chosen card is still flagged MOVE. Only then
                        // is the deck shuffled and true returned.
                        if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                        {
                            playing = true;
                        }
                    }

                    if (playing == false)
                    {
                        // デッキシャッフル
                        current_player.Deck.Shuffle();

                        result = true;
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// 停止処理
        /// </summary>
        public override void Stop()
        {
            // Returns to NONE so IsExecute can arm the skill again. Reset does the same.
            m_State = STATE.NONE;
        }

        /// <summary>
        /// リセット処理
        /// </summary>
        public override void Reset()
        {
            Stop();
        }
    }
}
