/*
 * Brings the selected cards into the current player's hand. If target_pos is anything other than
 * CHARACTER or BULLET, cards go one at a time: FOCUS lifts a card to a focus point, and its tween
 * callback switches to MOVE. MOVE then appends the card to HandCard and lays out the whole hand
 * again before returning to FOCUS for the next card. For CHARACTER or BULLET, NON_FOCUS adds all
 * cards at once. Both paths then wait in EXEC and END until nothing is moving.
 */
using UnityEngine;

namespace Battle
{
    public class AddCardToHand : AddSelectCardToList
    {
        private enum STATE
        {
            NONE,           // 何もしない
            FOCUS,          // フォーカス位置に移動中
            FOCUS_WAIT,     // フォーカス位置に移動完了待ち
            MOVE,           // 待機位置に移動
            NON_FOCUS,      // パラメーター反映フォーカス位置なし
            EXEC,           // 実行中
            END,            // 終了
        }
        private STATE m_State;
        /// <summary>
        /// Index of the card currently in the focus path. Clear resets it to 0.
        /// </summary>
        private int m_MoveIndex;

        public AddCardToHand()
        {
        }

        public override void Clear()
        {
            m_MoveIndex = 0;
        }

        public void StartFlow(CardInfo info, bool is_play, int select_num, Card[] card_list, CardInfo.POSITION target_pos)
        {
            BaseStartFlow(info, is_play, select_num, card_list, target_pos);
            m_State = (IsFocusPos(target_pos) == true) ? STATE.FOCUS : STATE.NON_FOCUS;
        }

        public override bool UpdateFlow(PhaseBase phase, StateInfo state_info, CardInfo info, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.FOCUS:
                    if (m_SelectNum > 0)
                    {
                        // Cards coming from energy or drop have their skills reset before they
                        // enter the hand.
                        if (IsSkillReset(m_SelectCard[m_MoveIndex].Info.Position) == true)
                        {
                            m_SelectCard[m_MoveIndex].Info.SkillReset();
                        }
                        m_SelectCard[m_MoveIndex].Info.SetState(CardInfo.STATE.CONTROL, true);
                        m_SelectCard[m_MoveIndex].Info.SetState(CardInfo.STATE.HIDE, false);
                        m_SelectCard[m_MoveIndex].Info.SetState(CardInfo.STATE.REST, false);
                        m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
                        m_SelectCard[m_MoveIndex].SetMoveTween(new Vector3(0.0f, 0.0f, -300.0f), 0.5f, 0.0f, true, () =>
                        {
                            // FOCUS_WAIT has no case, so nothing happens until this callback fires
                            // after the 0.5 s move.
                            m_State = STATE.MOVE;
                        });
                        m_SelectCard[m_MoveIndex].SetRotateTween(new Vector3(0.0f, 0.0f, 0.0f), 0.5f, 0.0f, false, null);
                        m_SelectCard[m_MoveIndex].SetScaleTween(new Vector3(1.0f, 1.0f, 1.0f), 0.5f, 0.0f, null);
                        // The list chosen by target_pos is refreshed once for each focused card,
                        // right after that card's Position becomes HAND.
                        m_ListUpdateProc(phase, state_info, current_player, target_player);
                        m_State = STATE.FOCUS_WAIT;
                    }
                    else
                    {
                        m_State = STATE.EXEC;
                    }
                    break;

                case STATE.MOVE:
                    current_player.AppendList(current_player.HandCard, m_SelectCard[m_MoveIndex].Info, null);
                    // Every hand card is indexed again so that positions stay contiguous. With 3
                    // cards already held, the new card gets index 3 and all four cards get PosNum
                    // 4.
                    for (int i = 0; i < current_player.HandCard.Count; i++)
                    {
                        current_player.HandCard[i].PosIndex = i;
                        current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                        current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                        current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                        current_player.HandCard[i].SetState(CardInfo.STATE.HIDE, false);
                    }
                    m_MoveIndex++;
                    if (m_MoveIndex >= m_SelectNum)
                    {
                        m_State = STATE.EXEC;
                    }
                    else
                    {
                        m_State = STATE.FOCUS;
                    }
                    break;

                case STATE.NON_FOCUS:
                    if (m_SelectNum > 0)
                    {
                        for (int i = 0; i < m_SelectNum; i++)
                        {
                            if (IsSkillReset(m_SelectCard[i].Info.Position) == true)
                            {
                                m_SelectCard[i].Info.SkillReset();
                            }
                            // MOVE is set here and again in the layout loop below, and EXEC waits
                            // until it clears.
                            m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
                            m_SelectCard[i].Info.SetState(CardInfo.STATE.HIDE, false);
                            m_SelectCard[i].Info.SetState(CardInfo.STATE.REST, false);
                            m_SelectCard[i].Info.Position = CardInfo.POSITION.HAND;
                            current_player.AppendList(current_player.HandCard, m_SelectCard[i].Info, null);
                        }
                        // 位置設定
                        for (int i = 0; i < current_player.HandCard.Count; i++)
                        {
                            current_player.HandCard[i].PosIndex = i;
                            current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                            current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                            current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                            current_player.HandCard[i].SetState(CardInfo.STATE.HIDE, false);
                        }
                        // カードリスト更新
                        m_ListUpdateProc(phase, state_info, current_player, target_player);
                    }
                    // This state is also reached with zero cards. EXEC then finishes as soon as
                    // nothing is moving.
                    m_State = STATE.EXEC;
                    break;

                case STATE.EXEC:
                    if (IsCardMove(current_player) == false)
                    {
                        // カード移動完了
                        if (m_MoveComplete != null)
                        {
                            is_end = m_MoveComplete(phase, current_player, target_player);
                        }
                        m_State = STATE.END;
                    }
                    break;

                case STATE.END:
                    if (IsCardMove(current_player) == false)
                    {
                        is_end = true;
                    }
                    break;
            }
            return (is_end);
        }

        /// <summary>
        /// Cards from CHARACTER or BULLET skip the focus display, and every other position uses it.
        /// </summary>
        private bool IsFocusPos(CardInfo.POSITION pos)
        {
            return ((pos != CardInfo.POSITION.CHARACTER) &&
                    (pos != CardInfo.POSITION.BULLET));
        }
    }
}
