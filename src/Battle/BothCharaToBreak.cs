/*
 * Runs a skill step in which character cards from either side are chosen and sent to their owners'
 * energy area, optionally limited by a cost budget. StartFlow resets the selection, then
 * UpdateFlow is called repeatedly, running one STATE case per call and returning true only from
 * END. With m_IsPlay set, touches fill m_SelectCard through AddSelectCard and SelectCardCancel,
 * and the result is written to the public m_SelectCharaIndex and m_BreakPlayer. Without it, those
 * public fields are read as the picks. The chosen cards are then animated one after another, and
 * the flow waits on m_BreakCnt and on the cards' MOVE state before it ends.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    public class BothCharaToBreak : SkillFlowBase
    {
        /// <summary>
        /// Steps of UpdateFlow; SELECT_BREAK is the touch-input path and SELECT_BREAK_WAITING the
        /// path where the picks come through the public fields.
        /// </summary>
        enum STATE
        {
            NONE,
            SELECT_BREAK_IN,        //ブレイク選択開始
            SELECT_BREAK_WAITING,   //ブレイク選択待ち
            SELECT_BREAK,           //ブレイク選択
            BREAK_DECIDE,           //ブレイク決定
            BREAK_MOVE,             //ブレイク発動演出
            DETAIL,
            END_MOVE,               //ブレイク終了移動
            END,                    //破壊終了
        }
        /// <summary>
        /// StartFlow sets this to SELECT_BREAK_IN, and each UpdateFlow call runs only the case for
        /// the current value.
        /// </summary>
        STATE m_State;

        /// <summary>
        /// True when the picks come from touch input; false when they are read from
        /// m_SelectCharaIndex.
        /// </summary>
        bool m_IsPlay;
        /// <summary>
        /// When false, the cards still go to energy, but the barricade branch, break effect, sound,
        /// action logs and the 1.5 second wait are all skipped.
        /// </summary>
        bool m_IsBreak;     //false = 対象のみ
        /// <summary>
        /// Character cards of both players gathered in SELECT_BREAK_IN; only these can be picked,
        /// and END_MOVE resets the dim, move and pressure state of each one.
        /// </summary>
        List<CardInfo> m_CardList = new List<CardInfo>();
        /// <summary>
        /// SelectCardCancel checks this so that cards already dimmed when the flow began stay
        /// dimmed after a cancel.
        /// </summary>
        List<int> m_DIMTrueCardUID = new List<int>(); // 選択対象になるのにダーケンで無効なカードのUID.
        /// <summary>
        /// Bounds the loops over the four-slot selection arrays and the number of picks allowed.
        /// </summary>
        int m_SelectMaxNum;
        /// <summary>
        /// Picks packed from slot 0 in pick order; SelectCardCancel shifts later picks down so no
        /// gap remains, and BREAK_DECIDE re-sorts them by PosIndex.
        /// </summary>
        public Card[] m_SelectCard;
        /// <summary>
        /// Board position of each pick, or -1 for an empty slot; written when the local player
        /// confirms and read in SELECT_BREAK_WAITING.
        /// </summary>
        public int[] m_SelectCharaIndex;
        /// <summary>
        /// Counts finished cards: each barricade callback or energy tween completion adds one, and
        /// BREAK_MOVE waits for it to reach m_SelectNum.
        /// </summary>
        int m_BreakCnt;
        /// <summary>
        /// When true, END_MOVE does not set MOVE on the gathered cards, so END does not wait on a
        /// MOVE state set by this flow.
        /// </summary>
        bool m_IsBattleChange;
        /// <summary>
        /// UIDs whose PRESSURE state was cleared in SELECT_BREAK_IN so the card could be picked;
        /// END_MOVE sets PRESSURE back and removes each UID as it does so.
        /// </summary>
        List<int> m_PressuredUID = new List<int>();
        //セレクト
        int m_TotalCost;        //合計コストの値
        /// <summary>
        /// A m_TotalCost of -1 means there is no budget; otherwise a card can be picked only while
        /// m_TotalCost - m_SelectCost is at least its Cost.
        /// </summary>
        int m_SelectCost;       //合計コストの中の選択コストの値
        /// <summary>
        /// When false, the next button stays INVALID until m_SelectMaxNum cards are picked.
        /// </summary>
        bool m_EnableSkip;
        /// <summary>
        /// Player whose CharacterCard list SELECT_BREAK_WAITING indexes with m_SelectCharaIndex;
        /// set from the first pick on local confirm.
        /// </summary>
        public Player m_BreakPlayer;

        /// <summary>
        /// Number of filled slots at the front of m_SelectCard.
        /// </summary>
        int m_SelectNum = 0;

        /// <summary>
        /// Both arrays are fixed at four slots for the object's lifetime; StartFlow clears the
        /// cards but leaves the indices unchanged.
        /// </summary>
        public BothCharaToBreak()
        {
            m_SelectCard = new Card[4];
            m_SelectCharaIndex = new int[4];
        }

        /// <summary>
        /// Resets the per-run state and arms the first step; a select_total_cost of -1 turns the
        /// budget off. m_CardList is cleared here because SELECT_BREAK_IN appends to it.
        /// </summary>
        public void StartFlow(bool is_play, int select_max_num, bool enable_skip, bool is_battle_change, int select_total_cost, bool is_break = true)
        {
            m_IsPlay = is_play;
            m_IsBattleChange = is_battle_change;
            m_EnableSkip = enable_skip;
            m_IsBreak = is_break;
            //作成
            m_SelectMaxNum = select_max_num;
            m_SelectNum = 0;
            m_BreakCnt = 0;
            //セレクトの更新
            m_TotalCost = select_total_cost;
            m_SelectCost = 0;
            for (int i = 0; i < 4; i++)
            {
                m_SelectCard[i] = null;
            }
            m_CardList.Clear();
            m_State = STATE.SELECT_BREAK_IN;
        }


        /// <summary>
        /// Advances one step per call and returns true only from END; the two players are used to
        /// gather the pickable cards and, by PlayerID, to find each card's owner.
        /// </summary>
        public bool UpdateFlow(CardInfo current_info, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.SELECT_BREAK_IN:
                    //テキスト
                    if (m_IsPlay)
                    {
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                        Field.Instance.m_FieldUI.SetConfirmWindowPos(254f);
                        string key_str = (m_IsBreak) ? "Battle_Confirm_Select_Break" : "Battle_Confirm_Select_Target";
                        string str = StringTable.Instance.GetText(key_str);
                        // The remaining-level text is added only when a budget is active; at this
                        // point m_SelectCost is 0, so it shows 0 against the total.
                        if (m_TotalCost != -1)
                        {
                            str += StringTable.Instance.GetFormat("Battle_Confirm_Remain_Level", m_SelectCost, m_TotalCost);
                        }
                        Field.Instance.m_FieldUI.SetConfirmText(str);
                        // The button is first set to DECIDE and then at once to INVALID when
                        // skipping is off, so without skip an empty choice cannot be confirmed.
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
                    // This snapshot is taken before any pick, so it records only the dimming
                    // present when the flow began.
                    for (int i = 0; i < m_CardList.Count; ++i)
                    {
                        // ダーケンでグレーアウトは対象にできるべきだった。
                        if (m_CardList[i].IsState(CardInfo.STATE.DIM)) {
                            m_DIMTrueCardUID.Add(m_CardList[i].UID);
                        }
                        // 重圧で無効化中は対象にできない為、無効化しておく。
                        if (m_CardList[i].IsState(CardInfo.STATE.PRESSURE)) {
                            m_PressuredUID.Add(m_CardList[i].UID);
                            // Clearing PRESSURE keeps the card pickable during selection; the UID
                            // list is how END_MOVE knows which cards to restore.
                            m_CardList[i].SetState(CardInfo.STATE.PRESSURE, false);
                            m_CardList[i].IsUpdateParam = true;
                        }
                    }
                    // Without m_IsPlay, touch input is skipped and the picks come from
                    // m_SelectCharaIndex.
                    m_State = (m_IsPlay) ? STATE.SELECT_BREAK : STATE.SELECT_BREAK_WAITING;
                    break;

                case STATE.SELECT_BREAK_WAITING:
                    // Counts the non-negative indices among the first m_SelectMaxNum slots, then
                    // reads the first m_SelectNum slots, so the valid indices are expected at the
                    // front, as the confirm step writes them. For example, {2, 0, -1, -1} with a
                    // maximum of 2 gives two picks: slots 2 and 0 of m_BreakPlayer.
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
                            // Every pick here is looked up in m_BreakPlayer's CharacterCard, so in
                            // this path all picks come from that one player.
                            m_SelectCard[i] = m_BreakPlayer.CharacterCard[select_index].Card;
                            if (m_SelectCard == null)
                            {
                                Debug.LogError("NotFound TargetCharaToEnergy Character SelectCard");
                            }
                        }
                        m_State = STATE.BREAK_DECIDE;
                    }
                    else
                    {
                        // With no picks, the animation is skipped and the flow goes straight to
                        // restoring card states.
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        m_State = STATE.END_MOVE;
                    }
                    break;

                case STATE.SELECT_BREAK:
                    //CHESSTIMER
                    if (ChessClock.Instance.IsStop() == true)
                    {
                        // The clock is started for the acting side only when it is stopped, so
                        // repeated frames do not restart it.
                        ChessClock.Instance.CountStart(current_info.PlayerType);
                    }

                    TouchScreen.TouchInfo touch_infoA = TouchScreen.Instance.GetTouchInfo(0);
                    TouchScreen.TouchState stateA = touch_infoA.state;
                    // Only a touch that ended this frame is handled; on any other frame the case
                    // exits here, so the next-button check below also runs only on such a frame.
                    if (stateA != TouchScreen.TouchState.Ended)
                    {
                        break;
                    }

                    Card select_cardA = GetTouchCard(touch_infoA.pos);
                    if (select_cardA != null)
                    {
                        for (int i = 0; i < m_CardList.Count; i++)
                        {
                            // A card counts only if it is one of the gathered cards and is not
                            // dimmed; the break ends the scan once the matching card has been
                            // handled.
                            if (select_cardA.Info.UID == m_CardList[i].UID && !m_CardList[i].IsState(CardInfo.STATE.DIM))
                            {
                                // Tapping a picked card again removes it; otherwise it is added
                                // only while slots remain and its Cost fits the budget. With
                                // m_TotalCost 5 and m_SelectCost 3, a Cost 2 card is accepted and
                                // a Cost 3 card is ignored.
                                int index = IsExistCard(select_cardA.Info);
                                if (index >= 0)
                                {
                                    SelectCardCancel(index, select_cardA.Info, m_CardList);
                                }
                                else if (m_SelectNum < m_SelectMaxNum && (m_TotalCost == -1 || m_TotalCost - m_SelectCost >= select_cardA.Info.Cost))
                                {
                                    AddSelectCard(select_cardA.Info, m_CardList);
                                }
                                break;
                            }
                        }
                        // The text is rebuilt after each handled tap so the shown m_SelectCost
                        // follows adds and cancels.
                        if(m_TotalCost != -1)
                        {
                            string key_str = (m_IsBreak) ? "Battle_Confirm_Select_Break" : "Battle_Confirm_Select_Target";
                            string str = StringTable.Instance.GetText(key_str);
                            str += StringTable.Instance.GetFormat("Battle_Confirm_Remain_Level", m_SelectCost, m_TotalCost);
                            Field.Instance.m_FieldUI.SetConfirmText(str);
                        }
                        //nextボタン
                        if(m_EnableSkip == false)
                        {
                            // Without skip, confirming needs a full selection; the button turns
                            // back to INVALID when a cancel drops the count below it.
                            if(m_SelectNum >= m_SelectMaxNum)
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
                    if (Field.Instance.m_IsNextClick && m_State == STATE.SELECT_BREAK)
                    {
                        //CHESSTIMER
                        ChessClock.Instance.StopTime();
                        // Writes each pick's PosIndex, in the same form the waiting step reads,
                        // and -1 for unused slots.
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

                            // The owner is taken from the first pick only; the energy append and
                            // character trim later run on each card's own player.
                            m_BreakPlayer = (m_SelectCard[0].Info.PlayerID == current_player.Info.ID ? current_player : target_player);
                            m_State = STATE.BREAK_DECIDE;
                        }
                        else
                        {
                            // Confirming with nothing picked ends the effect without moving any
                            // card.
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                            for (int i = 0; i < m_SelectMaxNum; i++)
                            {
                                m_SelectCharaIndex[i] = -1;
                            }
                            m_State = STATE.END_MOVE;
                        }
                    }
                    break;

                case STATE.BREAK_DECIDE:
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(false);  //選択せずに進むと出たままになるので
                    Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);   //選択肢が消えたら押せないように。
                    
                    //ブレイクアクトログ格納
                    if(m_IsBreak)
                    {
                        current_info.AddActionLog(current_info, CardInfo.ACT_TYPE.BREAKING);
                    }

                    // Sorts the picks by board position with empty slots last, so the stagger
                    // below runs in PosIndex order rather than pick order; PosIndex values from
                    // both players are compared directly.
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
                    // Each card starts 0.6 seconds after the previous one. With break on and three
                    // cards, the moves begin at 1.5, 2.1 and 2.7 seconds, and each scale-out ends
                    // 0.5 seconds after its move starts.
                    float delay = 0;
                    for (int i = 0; i < m_SelectNum; ++i)
                    {
                        Card select_card = m_SelectCard[i];
                        //枠消し
                        SetSelectFrame(false, select_card);

                        //ブレイク処理
                        if (select_card.Info.IsBarricadeEffected()
                            && m_IsBreak
                            )
                        {
                            select_card.Info.BarricadeDamage(1, delay, delay + Defines.BARRICADE_BREAK_TIME, () =>
                            {
                                m_BreakCnt++;
                            });
                        }
                        else
                        {
                            // Drops any attack or target reference to this card on either player,
                            // since the card is leaving the character area.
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
                            //エフェクト
                            if (m_IsBreak)
                            {
                                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_BREAK, select_card.gameObject.transform.position, 
                                    select_card.GetCardEffectRot(), 1f, LayerMask.NameToLayer("BattleTop"), delay);
                                DSM.PlayDelayed("SE", "22_skill_attack", 0.3f + delay);
                            }

                            //移動
                            select_card.Info.Position = CardInfo.POSITION.ENERGY;
                            if (m_IsBreak)
                            {
                                //選択したカードのアクト情報になる
                                select_card.Info.AddActionLog(current_info, CardInfo.ACT_TYPE.BREAK);
                            }
                            //ブレイク演出はブレイクのみで対象の場合は行わない
                            float move_delay = (m_IsBreak) ? 1.5f : 0.0f;  //ブレイク演出分の待ち時間
                            // The target is the energy slot for the card's own side, so picks from
                            // the two players fly to different places.
                            Vector3 energy_pos = Field.Instance.m_FieldUI.GetEnergyPos(select_card.Info.PlayerType);
                            LeanTween.move(select_card.gameObject, new Vector3(energy_pos.x, energy_pos.y, 0), 0.3f).setEase(LeanTweenType.easeOutSine).setDelay(move_delay + delay);
                            // Runs after the scale-out. It finds the owner of this card by
                            // PlayerID, appends the card info to that player's energy list, trims
                            // the character list, hides the card and counts one completion.
                            LeanTween.scale(select_card.gameObject, new Vector3(0, 0, 0), 0.2f).setDelay(move_delay + 0.3f + delay).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
                            {
                                Player break_player = (select_card.Info.PlayerID == current_player.Info.ID) ? current_player : target_player;
                                break_player.AppendList(break_player.EnergyCard, select_card.Info);
                                break_player.TrimList(break_player.CharacterCard, CardInfo.POSITION.CHARACTER);

                                //制御状態を戻す
                                select_card.Info.SetState(CardInfo.STATE.CONTROL, false);
                                select_card.Info.SetState(CardInfo.STATE.HIDE, true);
                                select_card.Info.SetState(CardInfo.STATE.REST, false);
                                select_card.SetLayer(LayerMask.NameToLayer("Default"));

                                Field.Instance.m_FieldUI.SetEnergyNumber(break_player.EnergyCard, select_card.Info.PlayerType);
                                m_BreakCnt++;
                            });
                        }
                        delay += 0.6f;
                    }
                    m_State = STATE.BREAK_MOVE;
                    break;

                case STATE.BREAK_MOVE:
                    // Waits until every pick has reported its completion through m_BreakCnt.
                    if (m_BreakCnt >= m_SelectNum)
                    {
                        m_State = STATE.END_MOVE;
                    }
                    break;

                case STATE.END_MOVE:
                    //重圧解除
                    for (int i = 0; i < m_SelectNum; ++i)
                    {
                        // Picked cards that were recorded as pressured get PRESSURE back. The
                        // break right after Remove leaves the foreach before its enumerator
                        // advances, which List<T> does not allow after a change.
                        if(m_SelectCard[i] != null)
                        {
                            foreach (int uid in m_PressuredUID)
                            {
                                if (m_SelectCard[i].Info.UID == uid)
                                {
                                    m_SelectCard[i].Info.SetState(CardInfo.STATE.PRESSURE, true);
                                    m_SelectCard[i].Info.IsUpdateParam = true;
                                    m_PressuredUID.Remove(uid);
                                    break;
                                }
                            }
                        }
                    }

                    // Every gathered card has its dim cleared, including cards that were dimmed
                    // before the flow began, and any recorded PRESSURE still left is restored.
                    for (int i = 0; i < m_CardList.Count; i++)
                    {
                        // MOVE is set on all gathered cards unless m_IsBattleChange is true; END
                        // then waits for it to be cleared.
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
                    m_State = STATE.END;
                    break;

                case STATE.END:
                    // The flow finishes only once no gathered card is still in MOVE state; this
                    // step only polls that state and never clears it.
                    bool end_move = false;
                    for (int i = 0; i < m_CardList.Count; i++)
                    {
                        if (m_CardList[i].IsState(CardInfo.STATE.MOVE))
                        {
                            end_move = true;
                        }
                    }
                    if (end_move)
                    {
                        break;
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
        /// Removes the pick at index, returns its Cost to the budget and shifts later picks down
        /// one slot, so slots 0 to m_SelectNum-1 stay filled. It then undims gathered cards that
        /// are not selected, were not dimmed at the start and now fit the budget. With m_TotalCost
        /// 5 and picks costing 2 and 3, cancelling the 3 leaves 3 remaining, so cards up to Cost 3
        /// become pickable again.
        /// </summary>
        void SelectCardCancel(int index, CardInfo info, List<CardInfo> target_card_list)
        {
            m_SelectCost -= info.Cost;  //セレクトコストの処理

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
                if (m_TotalCost == -1 || m_TotalCost - m_SelectCost >= target_card_list[i].Cost)
                {
                    target_card_list[i].SetState(CardInfo.STATE.DIM, false);
                    target_card_list[i].IsUpdateParam = true;
                }
            }

            // Guarded so the count never goes below zero.
            if (m_SelectNum > 0)
            {
                m_SelectNum--;
            }
        }

        /// <summary>
        /// Places the card in the next free slot and charges its Cost. When the selection becomes
        /// full, every gathered card that is not selected is dimmed; then any card whose Cost
        /// exceeds the remaining budget is dimmed too. With m_TotalCost 5 and a first pick of Cost
        /// 3, cards of Cost 3 or more are dimmed because only 2 remain.
        /// </summary>
        void AddSelectCard(CardInfo info, List<CardInfo> target_card_list)
        {
            m_SelectCard[m_SelectNum] = info.Card;
            m_SelectCost += info.Cost;  //セレクトコストの処理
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

            for (int i = 0; i < target_card_list.Count; ++i)
            {
                if (target_card_list[i].IsState(CardInfo.STATE.SELECT))
                {
                    continue;
                }
                //セレクトコストに基づいた処理
                bool check_bit = false;

                if(m_TotalCost != -1 && m_TotalCost - m_SelectCost < target_card_list[i].Cost)
                {
                    check_bit = true;
                }
                if(check_bit)
                {
                    target_card_list[i].SetState(CardInfo.STATE.DIM, true);
                    target_card_list[i].IsUpdateParam = true;
                }
            }
        }


    }
}
