/*
 * Runs the step in which a player picks energy cards to pay a cost, and replays that choice from a
 * play log. Update is called repeatedly and returns the current ENERGY_PAY state. It moves from IN
 * to SELECT once the scroll list has finished appearing, turns taps into selections that toggle on
 * and off, and on decide or cancel parks the state at NONE while the list animates out. The list's
 * completion callback, EnergyListMoveComplete, then copies m_EnergyPayNextState into
 * m_EnergyPayState, so a later Update returns COMPLETE or CANCEL. The chosen UIDs and CardInfos
 * sit in two parallel lists, and every cost recalculation reads them.
 */
using UnityEngine;
using System;
using System.Linq;

namespace Battle
{
    public partial class PhaseBase
    {
        // エネルギーを選択するフロー
        public partial class EnergyPayFlow
        {
            /// <summary>
            /// NONE also serves as the waiting state while the energy list animates out. The caller
            /// sees COMPLETE or CANCEL only after the list-out callback copies the pending next
            /// state.
            /// </summary>
            public enum ENERGY_PAY
            {
                NONE,   // 無い
                IN,     // エネルギー一覧出現演出開始
                SELECT, // カードを選択中
                DETAIL, // カードを確認中
                CANCEL, // キャンセル
                COMPLETE,   // 選択終了
            }
            /// <summary>
            /// next means the decide button was pressed, and cancel counts only together with next.
            /// Both are ignored outside SELECT. While m_PlayLogInfo is set, touches and buttons are
            /// ignored entirely and the recorded selection is applied instead.
            /// </summary>
            public ENERGY_PAY Update(bool next, bool cancel = false)
            {
                if (m_PlayLogInfo == null)
                {
                    switch (m_EnergyPayState)
                    {
                        case ENERGY_PAY.IN:
                            // The state stays IN until the scroll list no longer reports its
                            // appearing animation, and the list is updated on every call
                            // meanwhile. The decide button is enabled up front only when the
                            // current selection already meets the cost; otherwise it starts
                            // invalid.
                            if (!Field.Instance.m_ScrollCardList.IsIn())
                            {
                                // リセット
                                if (IsClearSelectCost(m_NeedCost, m_SelectCost))
                                {
                                    m_Phase.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
                                }
                                else
                                {
                                    m_Phase.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
                                }

                                m_EnergyPayState = ENERGY_PAY.SELECT;
                            }
                            Field.Instance.m_ScrollCardList.Update();
                            break;

                        case ENERGY_PAY.SELECT:
                            // Touches are read only on calls where the decide button was not
                            // pressed, and only the first touch (index 0) is used.
                            if (!next)
                            {
                                TouchScreen.TouchInfo info = TouchScreen.Instance.GetTouchInfo(0);
                                switch (info.state)
                                {
                                    // A touch start only stores when and where it began in
                                    // m_TouchTime and m_TouchStart; selection happens on release.
                                    case TouchScreen.TouchState.Began:
                                        Card card = m_Phase.GetTouchCard(info.pos);
                                        m_TouchTime = Time.time;
                                        m_TouchStart = info.pos;
                                        break;

                                    case TouchScreen.TouchState.Ended:
                                        // On release, the card under the finger must belong to
                                        // m_EnergyPlayerType and pass IsSelectableEnergy. Any
                                        // other tap only resets the scroll list selection.
                                        Card touch_card = m_Phase.GetTouchCard(info.pos);
                                        if (touch_card != null)
                                        {
                                            CardInfo target = touch_card.GetCardInfo();
                                            if (target.PlayerType == m_EnergyPlayerType && target.IsSelectableEnergy())
                                            {
                                                // Tapping the card being paid for backs out of the
                                                // payment, but only outside skills; during a skill
                                                // the tap does nothing. The state becomes NONE with
                                                // CANCEL pending until the list-out animation ends.
                                                if (target.UID == m_EnergyPayCardInfo.UID)
                                                {
                                                    // 使おうとしたカードが選ばれた
                                                    if (m_IsSkill == false)
                                                    {
                                                        EnergyListCancel();
                                                        Field.Instance.BlackBackOut();
                                                        m_EnergyPayState = ENERGY_PAY.NONE;
                                                        m_EnergyPayNextState = ENERGY_PAY.CANCEL;
                                                    }
                                                }
                                                else if (target.Position == CardInfo.POSITION.ENERGY)
                                                {
                                                    // エナジーカードが選ばれた
                                                    m_Phase.SetChoice(touch_card);  // 選択カードをつける
                                                    // Looks up the tapped card's UID among the chosen
                                                    // ones. Entries of 0 or less never match, so index
                                                    // stays -1 for them.
                                                    int index = -1;
                                                    for (int i = 0; i < m_SelectEnergyUID.Count; i++)
                                                    {
                                                        if (m_SelectEnergyUID[i] > 0 &&
                                                            m_SelectEnergyUID[i] == target.UID)
                                                        {
                                                            index = i;
                                                            break;
                                                        }
                                                    }
                                                    // A card that is already chosen is toggled off.
                                                    if (index >= 0)
                                                    {
                                                        RemoveSelectCard(touch_card);   // リストから外れる
                                                    }
                                                    else
                                                    {
                                                        // While fewer than m_NeedEnergyNum cards are chosen,
                                                        // a tap adds the card. Once the count is reached,
                                                        // the oldest choice (index 0) is dropped and the new
                                                        // card appended: with two needed and [A, B] chosen,
                                                        // tapping C gives [B, C]. With m_NeedEnergyNum of 0
                                                        // neither branch runs, so nothing can be added.
                                                        if (m_SelectEnergyUID.Count < m_NeedEnergyNum)
                                                        {
                                                            // リストに入っていない
                                                            AddSelectCard(touch_card);  // リストに入れる
                                                        }
                                                        else if (m_NeedEnergyNum != 0 && m_SelectEnergyUID.Count >= m_NeedEnergyNum)
                                                        {
                                                            RemoveSelectCard(m_SelectEnergyInfo[0].Card);
                                                            AddSelectCard(touch_card);  // リストに入れる
                                                        }
                                                    }

                                                    // After every toggle, the allocation is recomputed
                                                    // and the cost display and decide button are
                                                    // refreshed.
                                                    UpdateSelectCardNum();
                                                }
                                            }
                                        }
                                        // The scroll list selection is reset after every release,
                                        // whether or not a card was hit.
                                        Field.Instance.m_ScrollCardList.SelectReset();
                                        break;
                                }
                            }
                            else if (!cancel)
                            {
                                // エネルギー決定ボタンが押された
                                m_Phase.SetActiveChoice(false);    // 選択カードを外す      
                                // The window shrinks vertically to zero over CLOSE_WINDOW_TIME and
                                // is deactivated only when that tween completes.
                                LeanTween.scale(Field.Instance.m_EnergyWindow, new Vector3(1, 0, 1), CLOSE_WINDOW_TIME).setOnComplete(() =>
                                {
                                    Field.Instance.m_EnergyWindow.SetActive(false);
                                });
                                // When no cards are required, or the selection meets the cost, the
                                // cards that were not chosen leave through OutSelectRest. Its
                                // completion callback later turns the pending COMPLETE into the
                                // returned state.
                                if (m_NeedEnergyNum == 0)
                                {
                                    //必要枚数なし
                                    m_Phase.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
                                    DSM.Play("SE", "15_cardmove");
                                    Field.Instance.m_ScrollCardList.OutSelectRest(m_EnergyPlayer, EnergyListMoveComplete);
                                    m_EnergyPayState = ENERGY_PAY.NONE;
                                    m_EnergyPayNextState = ENERGY_PAY.COMPLETE;
                                }
                                else if (IsClearSelectCost(m_NeedCost, m_SelectCost))
                                {
                                    //選択枚数OK
                                    m_Phase.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
                                    DSM.Play("SE", "15_cardmove");
                                    Field.Instance.m_ScrollCardList.OutSelectRest(m_EnergyPlayer, EnergyListMoveComplete);
                                    m_EnergyPayState = ENERGY_PAY.NONE;
                                    m_EnergyPayNextState = ENERGY_PAY.COMPLETE;
                                }
                                else
                                {
                                    // 必要な枚数分選択されていないのでキャンセルする
                                    EnergyListCancel();
                                    // A selection that falls short becomes a cancel.
                                    // EnergyListCancel has already started the list-out with the
                                    // same callback, which will deliver CANCEL.
                                    m_EnergyPayState = ENERGY_PAY.NONE;
                                    m_EnergyPayNextState = ENERGY_PAY.CANCEL;
                                }
                                // The background dimming is removed for every decide outcome.
                                Field.Instance.BlackBackOut();
                            }
                            else if (cancel)
                            {
                                // エネルギーを置いてカテゴリージャンプを使った場合
                                CancelList();
                            }

                            // The scroll list is updated on every SELECT call, including after
                            // decide. When its Update returns false outside a skill, the payment
                            // is cancelled through CancelList.
                            if (Field.Instance.m_ScrollCardList.Update() == false && m_IsSkill == false)
                            {
                                CancelList();
                            }
                            break;
                    }
                }
                else
                {
                    // エネルギー出現演出開始
                    if (!Field.Instance.m_ScrollCardList.IsIn() &&
                       Field.Instance.m_ScrollCardList.IsView() && // これがないと再生ログ再生時に最初にアビリティが表示されない
                       m_EnergyPayState == ENERGY_PAY.IN)
                    {
                        // Once the list has finished appearing and is visible while the state is
                        // IN, playback closes the window and settles the payment in that one call,
                        // with no SELECT phase.
                        m_Phase.SetActiveChoice(false);    // 選択カードを外す      
                        LeanTween.scale(Field.Instance.m_EnergyWindow, new Vector3(1, 0, 1), CLOSE_WINDOW_TIME).setOnComplete(() =>
                        {
                            Field.Instance.m_EnergyWindow.SetActive(false);
                        });
                        if (m_PlayLogInfo != null)
                        {
                            // 再生ログの場合は記録された選択を復元する
                            m_SelectEnergyUID.Clear();
                            m_SelectEnergyInfo.Clear();
                            // Recorded flags are indexed by position in m_EnergyPlayer.EnergyCard,
                            // the same indexing SetPlayLogSelectEnergy writes, so the energy zone
                            // must hold its cards in the same order as when recording. The
                            // selection is rebuilt from scratch and then allocated to colors.
                            for (int i = 0; i < m_EnergyPlayer.EnergyCard.Count; i++)
                            {
                                if (m_PlayLogInfo.IsFlag(i))
                                {
                                    AddSelectCard(m_EnergyPlayer.EnergyCard[i].Card, false);
                                }
                            }
                            UpdateSelectCardAllocation();
                        }
                        // The remaining cards are sent out only when the restored selection meets
                        // the cost or none is needed. Either way the pending state is COMPLETE.
                        if (m_NeedEnergyNum == 0 || IsClearSelectCost(m_NeedCost, m_SelectCost))
                        {
                            Field.Instance.m_ScrollCardList.OutSelectRest(m_EnergyPlayer, EnergyListMoveComplete);
                        }
                        Field.Instance.BlackBackOut();
                        m_EnergyPayState = ENERGY_PAY.NONE;
                        m_EnergyPayNextState = ENERGY_PAY.COMPLETE;
                    }
                    Field.Instance.m_ScrollCardList.Update();
                }

                // EnergyListComplete runs on every Update call that finds the state at COMPLETE.
                if (m_EnergyPayState == ENERGY_PAY.COMPLETE)
                {
                    // 終了
                    EnergyListComplete();
                }

                return m_EnergyPayState;
            }
            /// <summary>
            /// Writes the current selection into log by setting the flag at each matching card's
            /// index in m_EnergyPlayer.EnergyCard. For example, chosen UIDs that match the cards at
            /// indexes 0 and 2 set flags 0 and 2. Flags are only set here, never cleared.
            /// </summary>
            public void SetPlayLogSelectEnergy(PlayLogInfo log)
            {
                // エナジーを記録する
                for (int i = 0; i < m_SelectEnergyUID.Count; i++)
                {
                    for (int j = 0; j < m_EnergyPlayer.EnergyCard.Count; j++)
                    {
                        if (m_EnergyPlayer.EnergyCard[j].UID == m_SelectEnergyUID[i])
                        {
                            log.SetFlag(j, true);
                        }
                    }
                }
            }
            /// <summary>
            /// Closes the window, removes the choice marker and rolls back card states through
            /// EnergyListCancel. It then leaves the state at NONE with CANCEL pending for the
            /// list-out callback.
            /// </summary>
            private void CancelList()
            {
                LeanTween.scale(Field.Instance.m_EnergyWindow, new Vector3(1, 0, 1), CLOSE_WINDOW_TIME).setOnComplete(() =>
                {
                    Field.Instance.m_EnergyWindow.SetActive(false);
                });
                m_Phase.SetActiveChoice(false);    // 選択カードを外す  
                EnergyListCancel();
                m_EnergyPayState = ENERGY_PAY.NONE;
                m_EnergyPayNextState = ENERGY_PAY.CANCEL;
                Field.Instance.BlackBackOut();
            }
            private void EnergyListCancel()
            {
                // During a skill an error is logged, but the cancel still goes ahead.
                if (m_IsSkill)
                {
                    Debug.LogError("スキルの時はエネルギー支払いをキャンセルすると止まります");
                }
                LeanTween.scale(Field.Instance.m_EnergyWindow, new Vector3(1, 0, 1), CLOSE_WINDOW_TIME).setOnComplete(() =>
                {
                    Field.Instance.m_EnergyWindow.SetActive(false);
                });
                // The card being paid for gives up control and selection and is flagged to move
                // back.
                m_EnergyPayCardInfo.SetState(CardInfo.STATE.CONTROL, false);
                m_EnergyPayCardInfo.SetState(CardInfo.STATE.SELECT, false);
                m_EnergyPayCardInfo.SetState(CardInfo.STATE.MOVE, true);
                DSM.Play("SE", "14_cancel");
                // The next button is changed only outside playback, as in EnergyListMoveComplete.
                if (m_PlayLogInfo == null)
                {
                    m_Phase.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
                }
                for (int i = 0; i < m_EnergyPlayer.EnergyCard.Count; i++)
                {
                    m_EnergyPlayer.EnergyCard[i].SetState(CardInfo.STATE.ENERGY_SELECT, false);
                }
                for (int i = 0; i < m_EnergyPlayer.HandCard.Count; i++)
                {
                    m_EnergyPlayer.HandCard[i].SetState(CardInfo.STATE.LIST_DIM, false);    // リスト暗転フラグを戻す
                    m_EnergyPlayer.HandCard[i].IsUpdateParam = true;
                }
                // Re-lays out the zone the paid card came from: each card gets its index, the zone
                // size and a MOVE flag, so a hand of 4 gets PosIndex 0 to 3 with PosNum 4.
                // Character cards are not re-laid out during a battle change, and other positions
                // are left as they are.
                switch (m_EnergyPayCardInfo.Position)
                {
                    case CardInfo.POSITION.HAND:
                        for (int i = 0; i < m_EnergyPlayer.HandCard.Count; i++)
                        {
                            m_EnergyPlayer.HandCard[i].PosIndex = i;
                            m_EnergyPlayer.HandCard[i].PosNum = m_EnergyPlayer.HandCard.Count;
                            m_EnergyPlayer.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                        }
                        break;
                    case CardInfo.POSITION.DROP:
                        for (int i = 0; i < m_EnergyPlayer.DropCard.Count; i++)
                        {
                            m_EnergyPlayer.DropCard[i].PosIndex = i;
                            m_EnergyPlayer.DropCard[i].PosNum = m_EnergyPlayer.DropCard.Count;
                            m_EnergyPlayer.DropCard[i].SetState(CardInfo.STATE.MOVE, true);
                        }
                        break;
                    case CardInfo.POSITION.CHARACTER:
                        if (!m_Phase.m_StateInfo.IsBattleChange)
                        {
                            for (int i = 0; i < m_EnergyPlayer.CharacterCard.Count; i++)
                            {
                                m_EnergyPlayer.CharacterCard[i].PosIndex = i;
                                m_EnergyPlayer.CharacterCard[i].PosNum = m_EnergyPlayer.CharacterCard.Count;
                                m_EnergyPlayer.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
                            }
                        }
                        break;
                }

                // The completion callback copies the pending state, so callers see the cancel only
                // after this animation ends.
                Field.Instance.m_ScrollCardList.Out(EnergyListMoveComplete);
            }
            private void EnergyPayMoveComplete()
            {
            }
            /// <summary>
            /// Runs when the energy list finishes leaving. Outside playback, it refreshes the
            /// energy count and restores the saved next button type, or sets it invalid when
            /// m_ReturnNextButtonEnable is false. In all cases it then publishes
            /// m_EnergyPayNextState as the current state.
            /// </summary>
            private void EnergyListMoveComplete()
            {
                Field.Instance.m_FieldUI.SetEnergyNumber(m_EnergyPlayer.EnergyCard, m_EnergyPlayerType);
                if (m_PlayLogInfo == null)
                {
                    m_Phase.m_FieldUI.SetNextButtonType(m_ReturnNextButtonType, false);
                    if (!m_ReturnNextButtonEnable)
                    {
                        m_Phase.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
                    }
                }
                m_EnergyPayState = m_EnergyPayNextState;
            }
            /// <summary>
            /// Clears the list dimming and non-selectable flags on every energy card, clears the
            /// dimming on every hand card, and marks hand cards for a parameter refresh.
            /// </summary>
            private void EnergyListComplete()
            {
                for (int i = 0; i < m_EnergyPlayer.EnergyCard.Count; i++)
                {
                    m_EnergyPlayer.EnergyCard[i].SetState(CardInfo.STATE.LIST_DIM, false);
                    m_EnergyPlayer.EnergyCard[i].SetState(CardInfo.STATE.NON_SELECT, false);
                }
                for (int i = 0; i < m_EnergyPlayer.HandCard.Count; i++)
                {
                    m_EnergyPlayer.HandCard[i].SetState(CardInfo.STATE.LIST_DIM, false);    // リスト暗転フラグを戻す
                    m_EnergyPlayer.HandCard[i].IsUpdateParam = true;
                }
            }
            private void AddSelectCard(Card card, bool noSe = false)
            {
                // Cards that are not selectable energy are silently ignored.
                if (!card.Info.IsSelectableEnergy())
                    return;

                // Both lists grow together, keeping one index for a card's UID and its CardInfo;
                // RemoveSelectCard relies on this.
                m_SelectEnergyUID.Add(card.Info.UID);
                m_SelectEnergyInfo.Add(card.Info);
                card.Info.SetState(CardInfo.STATE.SELECT, true);
                if (!noSe)
                    DSM.Play("SE", "13_decide");
            }
            private void RemoveSelectCard(Card card)
            {
                // Removes the first entry with the card's UID from both parallel lists and clears
                // its SELECT state. The cancel sound plays even when no entry matched.
                for (int i = 0; i < m_SelectEnergyUID.Count; i++)
                {
                    if (m_SelectEnergyUID[i] == card.Info.UID)
                    {
                        m_SelectEnergyInfo[i].SetState(CardInfo.STATE.SELECT, false);
                        m_SelectEnergyUID.RemoveAt(i);
                        m_SelectEnergyInfo.RemoveAt(i);
                        break;
                    }
                }
                DSM.Play("SE", "14_cancel");
            }
            private void UpdateSelectCardNum()
            {
                UpdateSelectCardAllocation();

                // Shifts the total number and the color icons left by 14 units per colored cost.
                // ColorCost 2 gives an offset of -28, putting the number at x -36 and the color
                // slots at -1, 25, 51 and onward.
                float my_offset = m_NeedCost.ColorCost * -14;
                Vector3 num_pos = Field.Instance.m_EnergyNumber.transform.localPosition;
                Field.Instance.m_EnergyNumber.transform.localPosition = new Vector3(-8 + my_offset, num_pos.y, num_pos.z);

                // Every slot is hidden first, so only the colors counted below are shown.
                for (int i = 0; i < Defines.COST_COLOR_MAX; i++)
                {
                    Vector3 color_pos = Field.Instance.m_EnergyColor[i].transform.localPosition;
                    Field.Instance.m_EnergyColor[i].transform.localPosition = new Vector3(27 + i * 26 + my_offset, color_pos.y, color_pos.z);
                    Field.Instance.m_EnergyColor[i].enabled = false;
                }

                // Slots are filled in the order of cost keys "1", "2", "3" and "4", one icon per
                // counted card. disp_color_num is always the next free slot.
                int disp_color_num = 0;

                int num = m_SelectCost.Get("1");
                for (int i = 0; i < num; i++)
                {
                    Field.Instance.m_EnergyColor[disp_color_num].sprite = BattleResource.Instance.GetSprite(SPRITE_NAME.Card_Cost_Red);
                    Field.Instance.m_EnergyColor[disp_color_num].enabled = true;
                    disp_color_num++;
                }

                num = m_SelectCost.Get("2");
                for (int i = 0; i < num; i++)
                {
                    Field.Instance.m_EnergyColor[disp_color_num].sprite = BattleResource.Instance.GetSprite(SPRITE_NAME.Card_Cost_Blue);
                    Field.Instance.m_EnergyColor[disp_color_num].enabled = true;
                    disp_color_num++;
                }

                num = m_SelectCost.Get("3");
                for (int i = 0; i < num; i++)
                {
                    Field.Instance.m_EnergyColor[disp_color_num].sprite = BattleResource.Instance.GetSprite(SPRITE_NAME.Card_Cost_Green);
                    Field.Instance.m_EnergyColor[disp_color_num].enabled = true;
                    disp_color_num++;
                }

                num = m_SelectCost.Get("4");
                for (int i = 0; i < num; i++)
                {
                    Field.Instance.m_EnergyColor[disp_color_num].sprite = BattleResource.Instance.GetSprite(SPRITE_NAME.Card_Cost_Yellow);
                    Field.Instance.m_EnergyColor[disp_color_num].enabled = true;
                    disp_color_num++;
                }

                Field.Instance.m_EnergyNumber.text = m_SelectCost.TotalCost.ToString();

                // When the selection meets the cost, the fill message is shown and the decide
                // button is enabled; the fill message uses its own text key when the paid card's
                // Type is "3". Otherwise the lack message is shown and the button is invalid.
                if (IsClearSelectCost(m_NeedCost, m_SelectCost))
                {
                    string key = m_EnergyPayCardInfo.Type == "3" ? "Battle_Energy_Fill_Extra" : "Battle_Energy_Fill";
                    Field.Instance.m_EnergyText.text = StringTable.Instance.GetText(key);
                    m_Phase.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
                }
                else
                {
                    Field.Instance.m_EnergyText.text = StringTable.Instance.GetText("Battle_Energy_Lack");
                    m_Phase.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
                }
            }
            /// <summary>
            /// Rebuilds m_SelectCost from scratch. Each chosen card counts toward its own color
            /// while that color is still needed, and any surplus counts under "0". Needing one "1"
            /// and choosing two "1" cards gives "1" = 1 and "0" = 1.
            /// </summary>
            private void UpdateSelectCardAllocation()
            {
                if (!SelectMixColorCard())
                {
                    m_SelectCost.Clear();
                    string color = string.Empty;
                    for (int i = 0; i < m_SelectEnergyInfo.Count; i++)
                    {
                        color = m_SelectEnergyInfo[i].Color;
                        if (m_NeedCost.Get(color) > m_SelectCost.Get(color))
                        {
                            m_SelectCost.Add(color, 1);
                        }
                        else
                        {
                            m_SelectCost.Add("0", 1);
                        }
                    }
                }
                else
                {
                    // 自動配分の無いマルチカラーのクリアのみ
                    m_SelectCost.Clear();
                    string color = string.Empty;
                    // Cards of color "5" are skipped in this first pass, so cards of the other
                    // colors fill their own needs first.
                    foreach (CardInfo info in m_SelectEnergyInfo)
                    {
                        if (info.Color == "5") continue;

                        color = info.Color;
                        if (m_NeedCost.Get(color) > m_SelectCost.Get(color))
                        {
                            m_SelectCost.Add(color, 1);
                        }
                        else
                        {
                            m_SelectCost.Add("0", 1);
                        }
                    }

                    // Each "5" card then fills a remaining "1" need, else a remaining "3" need,
                    // else counts as "0". Needing one "1" and one "3" with a "1" and a "5" chosen,
                    // the first pass sets "1" = 1 and the "5" card goes to "3".
                    foreach (CardInfo info in m_SelectEnergyInfo)
                    {
                        switch (info.Color)
                        {
                            case "5":
                                color = "1";
                                if (m_NeedCost.Get(color) > m_SelectCost.Get(color))
                                {
                                    m_SelectCost.Add(color, 1);
                                    break;
                                }

                                color = "3";
                                if (m_NeedCost.Get(color) > m_SelectCost.Get(color))
                                {
                                    m_SelectCost.Add(color, 1);
                                    break;
                                }

                                m_SelectCost.Add("0", 1);
                                break;
                        }
                    }
                }
            }
            /// <summary>
            /// Returns true when any chosen card has color "5", which selects the two-pass
            /// allocation.
            /// </summary>
            private bool SelectMixColorCard()
            {
                foreach (CardInfo info in m_SelectEnergyInfo)
                {
                    if (info.Color == "5") return true;
                }
                return false;
            }
            /// <summary>
            /// Uses the upgrade rule when m_IsUpgrade is set, otherwise the normal rule. The decide
            /// button, the display text and playback all depend on this check.
            /// </summary>
            private bool IsClearSelectCost(CardInfo.CostInfo needCost, CardInfo.CostInfo selectCost)
            {
                if (m_IsUpgrade)
                {
                    return BattleUtility.IsUpgradeOKSelectCost(needCost, selectCost);
                }
                else
                {
                    return BattleUtility.IsOKSelectCost(needCost, selectCost);
                }
            }
        }

    }
}
