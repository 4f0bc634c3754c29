/*
 * Runs a skill step in which character cards from either side are chosen and returned to their
 * owners' hands. StartFlow resets the selection, then UpdateFlow is called repeatedly, running one
 * STATE case per call and returning true from END. With m_IsPlay set, touches build m_SelectCard
 * through AddSelectCard and SelectCardCancel, and the result is written to the public
 * m_SelectCharaIndex and m_SelectedPlayer; otherwise those fields are read as the picks.
 * HAND_DECIDE moves the picks into both players' hand lists and sets MOVE, HAND_MOVE waits for
 * that state to clear, and END restores the gathered cards.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    public class BothCharaToHand : SkillFlowBase
    {
        /// <summary>
        /// Steps of UpdateFlow; unlike the break flow there is no cost budget, and END returns at
        /// once.
        /// </summary>
        enum STATE
        {
            NONE,
            SELECT_HAND_IN,         //手札に加える選択開始
            SELECT_HAND_WAITING,    //手札に加える選択待ち
            SELECT_HAND,            //手札に加える選択
            HAND_DECIDE,            //手札に加える決定
            HAND_MOVE,              //手札に加える移動演出
            DETAIL,                 //カード詳細表示
            END,                    //手札に加える終了
        }
        STATE m_State;

        bool m_IsPlay;
        List<CardInfo> m_CardList = new List<CardInfo>();
        /// <summary>
        /// UIDs of gathered cards already dimmed when the flow began; SelectCardCancel leaves these
        /// dimmed.
        /// </summary>
        public List<int> m_DIMTrueCardUID = new List<int>();
        int m_SelectMaxNum;
        /// <summary>
        /// Board position of each pick, or -1 for an empty slot; written on local confirm and read
        /// in SELECT_HAND_WAITING.
        /// </summary>
        public int[] m_SelectCharaIndex;
        /// <summary>
        /// Picks packed from slot 0; a cancel shifts later picks down, and HAND_DECIDE sorts them
        /// by PosIndex.
        /// </summary>
        public Card[] m_SelectCard;
        /// <summary>
        /// When true, END does not set MOVE on the gathered cards.
        /// </summary>
        bool m_IsBattleChange;
        /// <summary>
        /// When false, the next button stays INVALID until m_SelectMaxNum cards are picked.
        /// </summary>
        public bool m_EnableSkip;
        /// <summary>
        /// UIDs whose PRESSURE was cleared so the card could be picked; HAND_MOVE and END set it
        /// back and remove each UID.
        /// </summary>
        List<int> m_PressuredUID = new List<int>();

        /// <summary>
        /// Player whose CharacterCard list SELECT_HAND_WAITING indexes; set from the first pick on
        /// local confirm.
        /// </summary>
        public Player m_SelectedPlayer;

        /// <summary>
        /// Number of filled slots at the front of m_SelectCard.
        /// </summary>
        int m_SelectNum = 0;
        Vector3 before_pos;

        /// <summary>
        /// Both arrays are fixed at four slots; StartFlow clears m_SelectCard but leaves
        /// m_SelectCharaIndex unchanged.
        /// </summary>
        public BothCharaToHand()
        {
            m_SelectCharaIndex = new int[4];
            m_SelectCard = new Card[4];
        }

        /// <summary>
        /// Resets the per-run state; m_CardList is cleared because SELECT_HAND_IN appends both
        /// players' characters to it.
        /// </summary>
        public void StartFlow(bool is_play, int select_max_num, bool enable_skip, bool is_battle_change)
        {
            m_IsPlay = is_play;
            m_EnableSkip = enable_skip;
            m_IsBattleChange = is_battle_change;
            //作成
            m_SelectMaxNum = select_max_num;
            m_SelectNum = 0;
            for (int i = 0; i < 4; i++)
            {
                m_SelectCard[i] = null;
            }
            m_CardList.Clear();
            m_State = STATE.SELECT_HAND_IN;
        }


        /// <summary>
        /// Runs one step per call and returns true only from END. The players are used to gather
        /// the pickable cards and, by PlayerID, to find each pick's owner.
        /// </summary>
        public bool UpdateFlow(CardInfo current_info, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.SELECT_HAND_IN:
                    //テキスト
                    if (m_IsPlay)
                    {
                        Field.Instance.m_FieldUI.SetConfirmWindowPos(36f);
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                        string str = StringTable.Instance.GetText("Battle_Confirm_Select_ToHand");
                        Field.Instance.m_FieldUI.SetConfirmText(str);
                        // The button is set to DECIDE and then at once to INVALID when skipping is
                        // off, so without skip an empty choice cannot be confirmed.
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);

                        if (m_EnableSkip == false)
                        {
                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
                        }
                    }
                    // 対象にできる自分のカードをリストに追加。
                    for (int i = 0; i < current_player.CharacterCard.Count; i++)
                    {
                        m_CardList.Add(current_player.CharacterCard[i]);
                    }
                    // 対象にできる対戦相手のカードをリストに追加。
                    for (int i = 0; i < target_player.CharacterCard.Count; i++)
                    {
                        m_CardList.Add(target_player.CharacterCard[i]);
                    }
                    // UID一覧を生成しておく。
                    m_DIMTrueCardUID.Clear();
                    // This snapshot is taken before any pick, so only the dimming present at the
                    // start is recorded; pressured cards are made pickable and remembered so they
                    // can be restored.
                    for (int i = 0; i < m_CardList.Count; ++i)
                    {
                        // ダーケンでグレーアウトは対象にできるべきだった。
                        if (m_CardList[i].IsState(CardInfo.STATE.DIM)) {
                            m_DIMTrueCardUID.Add(m_CardList[i].UID);
                        }
                        // 重圧で無効化中は対象にできない為、無効化しておく。
                        if (m_CardList[i].IsState(CardInfo.STATE.PRESSURE)) {
                            m_PressuredUID.Add(m_CardList[i].UID);
                            m_CardList[i].SetState(CardInfo.STATE.PRESSURE, false);
                            m_CardList[i].IsUpdateParam = true;
                        }
                    }
                    // Without m_IsPlay, the touch step is skipped and the picks come from
                    // m_SelectCharaIndex.
                    m_State = (m_IsPlay) ? STATE.SELECT_HAND : STATE.SELECT_HAND_WAITING;
                    break;

                case STATE.SELECT_HAND_WAITING:
                    // Counts the non-negative entries in the first m_SelectMaxNum slots, then
                    // reads that many slots from the front, so the valid indices are expected
                    // first, as the confirm step writes them. All of them are looked up in
                    // m_SelectedPlayer.
                    for (int i = 0; i < m_SelectMaxNum; i++)
                    {
                        if (m_SelectCharaIndex[i] >= 0)
                        {
                            m_SelectNum++;
                        }
                    }
                    if (m_SelectNum > 0)
                    {
                        for (int i = 0; i < m_SelectNum; i++)
                        {
                            int select_index = m_SelectCharaIndex[i];
                            m_SelectCard[i] = m_SelectedPlayer.CharacterCard[select_index].Card;
                            if (m_SelectCard == null)
                            {
                                Debug.LogError("NotFound TargetCharaToEnergy Character SelectCard");
                            }
                        }
                        m_State = STATE.HAND_DECIDE;
                    }
                    else
                    {
                        // With no picks, the flow goes straight to END, which restores the
                        // gathered cards.
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        m_State = STATE.END;
                    }
                    break;

                case STATE.SELECT_HAND:
                    //CHESSTIMER
                    if (ChessClock.Instance.IsStop() == true)
                    {
                        ChessClock.Instance.CountStart(current_info.PlayerType);
                    }

                    TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo(0);
                    TouchScreen.TouchState state = touch_info.state;
                    if (state != TouchScreen.TouchState.Ended)
                    {
                        // Only a touch that ended this frame is handled; other frames exit here,
                        // so the next-button check below also waits for such a touch.
                        break;
                    }

                    Card select_card = GetTouchCard(touch_info.pos);
                    if (select_card != null)
                    {
                        for (int i = 0; i < m_CardList.Count; i++)
                        {
                            // The card must be gathered and not dimmed; tapping a pick again
                            // cancels it, and otherwise the card is added while slots remain.
                            if (select_card.Info.UID == m_CardList[i].UID && !m_CardList[i].IsState(CardInfo.STATE.DIM))
                            {
                                int index = IsExistCard(select_card.Info);
                                if (index >= 0)
                                {
                                    SelectCardCancel(index, select_card.Info, m_CardList);
                                }
                                else if (m_SelectNum < m_SelectMaxNum)
                                {
                                    AddSelectCard(select_card.Info, m_CardList);
                                }
                                break;
                            }
                        }

                        //nextボタン
                        if (m_EnableSkip == false)
                        {
                            // Without skip, DECIDE appears only for a full selection and returns
                            // to INVALID after a cancel.
                            if (m_SelectNum >= m_SelectMaxNum)
                            {
                                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
                            }
                            else
                            {
                                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
                            }
                        }
                    }
                    //nextボタンが押された場合
                    if (Field.Instance.m_IsNextClick && m_State == STATE.SELECT_HAND)
                    {
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                        //CHESSTIMER
                        ChessClock.Instance.StopTime();
                        // Records each pick's PosIndex, with -1 for unused slots, in the same form
                        // the waiting step reads.
                        if (m_SelectNum > 0)
                        {
                            for (int i = 0; i < m_SelectMaxNum; i++)
                            {
                                if (m_SelectCard[i] != null)
                                {
                                    m_SelectCharaIndex[i] = m_SelectCard[i].Info.PosIndex;
                                }
                                else
                                {
                                    m_SelectCharaIndex[i] = -1;
                                }
                            }

                            // The owner of the first pick; the hand append and character trim
                            // run on both players.
                            m_SelectedPlayer = (m_SelectCard[0].Info.PlayerID == current_player.Info.ID ? current_player : target_player);
                            m_State = STATE.HAND_DECIDE;
                        }
                        else
                        {
                            // Confirming with nothing picked ends the flow without moving a card.
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                            for (int i = 0; i < m_SelectMaxNum; i++)
                            {
                                m_SelectCharaIndex[i] = -1;
                            }
                            m_State = STATE.END;
                        }
                    }
                    break;

                case STATE.HAND_DECIDE:
                    Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);   //選択肢が消えたら押せないように。


                    // Sorts the picks by board position with empty slots last; PosIndex values
                    // from both players are compared directly.
                    System.Array.Sort(m_SelectCard, delegate (Card a, Card b) {
                        if (a == null)
                        {
                            return 1;
                        }
                        else if (b == null)
                        {
                            return -1;
                        }
                        return a.Info.PosIndex.CompareTo(b.Info.PosIndex);
                    });

                    for (int i = 0; i < m_SelectNum; ++i)
                    {
                        //枠消し
                        SetSelectFrame(false, m_SelectCard[i]);

                        //手札に加える処理
                        //制御状態を戻す
                        m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
                        // The renumbering loop below counts only hand cards whose Position is
                        // HAND.
                        m_SelectCard[i].Info.Position = CardInfo.POSITION.HAND;
                        // Gives each pick a hand slot after its owner's current hand. With 3 cards in hand
                        // and 2 picks, they get slots 3 and 4 and both record a hand of 5.
                        Player hand_owner = (m_SelectCard[i].Info.PlayerID == current_player.Info.ID ? current_player : target_player);
                        m_SelectCard[i].Info.PosIndex = hand_owner.HandCard.Count + i;
                        m_SelectCard[i].Info.PosNum = hand_owner.HandCard.Count + m_SelectNum;
                        m_SelectCard[i].Info.SetState(CardInfo.STATE.SELECT, false);
                        m_SelectCard[i].Info.SetState(CardInfo.STATE.REST, false);
                        //一枚ずつ移動させて、カード並び替えの処理と干渉しないように
                        m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
                    }

                    //一枚ずつ移動させて、カード並び替えの処理と干渉しないように
                    foreach (Player player in new Player[] { current_player, target_player })
                    {
                        // Runs for both players, since picks can come from either side; after the
                        // append and trim, the hand is renumbered. With five HAND cards, PosIndex
                        // becomes 0 to 4 and PosNum 5, replacing the values set for each pick
                        // above.
                        player.AppendList(player.HandCard, player.CharacterCard, CardInfo.POSITION.HAND);
                        player.TrimList(player.CharacterCard, CardInfo.POSITION.CHARACTER);
                        int count = 0;
                        for (int i = 0; i < player.HandCard.Count; i++)
                        {
                            if (player.HandCard[i].Position == CardInfo.POSITION.HAND)
                            {
                                player.HandCard[i].PosIndex = count++;
                                player.HandCard[i].PosNum = player.HandCard.Count;
                                //一枚ずつ移動させて、カード並び替えの処理と干渉しないように
                                player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                            }
                        }
                    }
                    m_State = STATE.HAND_MOVE;
                    break;

                case STATE.HAND_MOVE:
                    //移動が終わるまで待ち
                    bool active = false;
                    // Waits until every pick has left MOVE state; this step only polls that state.
                    for (int i = 0; i < m_SelectNum; ++i)
                    {
                        if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                        {
                            active = true;
                        }
                    }
                    if (active)
                    {
                        break;
                    }

                    // After the move, each pick returns to the Default layer, loses any attack or
                    // target reference on either player, and gets PRESSURE back if it was
                    // recorded.
                    for (int i = 0; i < m_SelectNum; ++i)
                    {
                        m_SelectCard[i].SetLayer(LayerMask.NameToLayer("Default"));

                        if (current_player.AttackCard != null && current_player.AttackCard.UID == m_SelectCard[i].Info.UID)
                        {
                            current_player.AttackCard = null;
                        }
                        if (current_player.TargetCard != null && current_player.TargetCard.UID == m_SelectCard[i].Info.UID)
                        {
                            current_player.TargetCard = null;
                        }
                        if (target_player.AttackCard != null && target_player.AttackCard.UID == m_SelectCard[i].Info.UID)
                        {
                            target_player.AttackCard = null;
                        }
                        if (target_player.TargetCard != null && target_player.TargetCard.UID == m_SelectCard[i].Info.UID)
                        {
                            target_player.TargetCard = null;
                        }

                        foreach(int uid in m_PressuredUID)
                        {
                            if (m_SelectCard[i].Info.UID == uid)
                            {
                                m_SelectCard[i].Info.SetState(CardInfo.STATE.PRESSURE, true);
                                m_SelectCard[i].Info.IsUpdateParam = true;
                                // The break right after Remove leaves the foreach before its
                                // enumerator advances, which List<T> does not allow after a
                                // change.
                                m_PressuredUID.Remove(uid);
                                break;
                            }
                        }
                    }
                    m_State = STATE.END;
                    break;

                case STATE.END:
                    // SkillReset is called on each moved card before the gathered cards are
                    // restored.
                    for (int i = 0; i < m_SelectNum; ++i)
                    {
                        m_SelectCard[i].Info.SkillReset();
                    }

                    // Dim is cleared on every gathered card, including those dimmed at the start,
                    // and any recorded PRESSURE still left is restored; unlike the break flow, the
                    // flow ends in this same call without waiting on MOVE.
                    for (int i = 0; i < m_CardList.Count; ++i)
                    {
                        if (!m_IsBattleChange)
                        {
                            //移動状態を戻す
                            m_CardList[i].SetState(CardInfo.STATE.MOVE, true);
                        }
                        m_CardList[i].SetState(CardInfo.STATE.DIM, false);
                        foreach (int uid in m_PressuredUID)
                        {
                            if (m_CardList[i].UID == uid)
                            {
                                m_CardList[i].SetState(CardInfo.STATE.PRESSURE, true);
                                m_PressuredUID.Remove(uid);
                                break;
                            }
                        }
                        m_CardList[i].IsUpdateParam = true;
                    }

                    is_end = true;
                    break;
            }
            return is_end;
        }

        /// <summary>
        /// Linear search of the filled slots by UID; returns the slot, or -1 if the card is not
        /// picked.
        /// </summary>
        int IsExistCard(CardInfo info)
        {
            int index = -1;
            for (int i = 0; i < m_SelectNum; ++i)
            {
                if (m_SelectCard[i].Info.UID == info.UID)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Removes the pick at index and shifts later picks down so the filled slots stay at the
        /// front. Every gathered card that is not selected and was not dimmed at the start is then
        /// undimmed, since the count drops below the maximum.
        /// </summary>
        void SelectCardCancel(int index, CardInfo info, List<CardInfo> target_card_list)
        {
            SetSelectFrame(false, m_SelectCard[index]);
            m_SelectCard[index] = null;
            for (int i = index + 1; i < m_SelectCard.Length; i++)
            {
                m_SelectCard[i - 1] = m_SelectCard[i];
            }
            m_SelectCard[m_SelectCard.Length - 1] = null;

            for (int i = 0; i < target_card_list.Count; ++i)
            {
                if (target_card_list[i].IsState(CardInfo.STATE.SELECT))
                {
                    continue;
                }

                bool is_dim_tarue = false;
                for (int j = 0; j < m_DIMTrueCardUID.Count; ++j)
                {
                    if (target_card_list[i].UID == m_DIMTrueCardUID[j])
                    {
                        is_dim_tarue = true;
                        break;
                    }
                }
                if (is_dim_tarue)
                {
                    // ダーケンでグレーアウトは対象にできるべきだった。
                    continue;
                }

                target_card_list[i].SetState(CardInfo.STATE.DIM, false);
                target_card_list[i].IsUpdateParam = true;
            }

            // Guarded so the count never goes below zero.
            if (m_SelectNum > 0)
            {
                m_SelectNum--;
            }
        }

        /// <summary>
        /// Places the card in the next free slot. Once the selection is full, every unselected
        /// gathered card is dimmed, so only the picks can still be tapped, to cancel them.
        /// </summary>
        void AddSelectCard(CardInfo info, List<CardInfo> target_card_list)
        {
            m_SelectCard[m_SelectNum] = info.Card;
            SetSelectFrame(true, m_SelectCard[m_SelectNum], 0);
            m_SelectNum++;

            if (m_SelectNum >= m_SelectMaxNum)
            {
                for (int i = 0; i < target_card_list.Count; ++i)
                {
                    if (target_card_list[i].IsState(CardInfo.STATE.SELECT))
                    {
                        continue;

                    }
                    if (target_card_list[i].IsState(CardInfo.STATE.DIM))
                    {

                        continue;
                    }
                    target_card_list[i].SetState(CardInfo.STATE.DIM, true);
                    target_card_list[i].IsUpdateParam = true;
                }
            }
        }


    }
}
