/*
 * Moves the selected cards onto the current player's drop pile, as a state machine that UpdateFlow
 * advances once per call. StartFlow stores the selection through BaseStartFlow and picks the first
 * state. CONNECT_WAITING gives the cards drop slots and can play break effects. PARAM_UPDATE waits
 * until every card has stopped, then appends them and runs the list refresh. EXEC and END wait for
 * movement to finish and then report the end.
 */
using UnityEngine;

namespace Battle
{
    public class AddCardToDrop : AddSelectCardToList
    {
        private enum STATE
        {
            NONE,               // 何もしない
            CONNECT_WAITING,    // コネクト待ち
            PARAM_UPDATE,       // パラメータ反映
            EXEC,               // 実行中
            END,                // 終了
        }
        private STATE m_State;
        private bool m_IsPlayEffect;

        public AddCardToDrop()
        {
        }

        public void StartFlow(CardInfo info, bool is_play, int select_num, Card[] card_list, CardInfo.POSITION target_pos)
        {
            BaseStartFlow(info, is_play, select_num, card_list, target_pos);
            // A played move without the break effect skips slot assignment and goes straight to
            // the waiting state. Any other move first gives the cards their drop positions.
            m_State = (m_IsPlay == true && m_IsPlayEffect == false) ? STATE.PARAM_UPDATE : STATE.CONNECT_WAITING;
        }

        public override bool UpdateFlow(PhaseBase phase, StateInfo state_info, CardInfo info, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.CONNECT_WAITING:
                    float delay = 0.0f;
                    for (int i = 0; i < m_SelectNum; i++)
                    {
                        m_SelectCard[i].Info.Position = CardInfo.POSITION.DROP;
                        // Slots follow the current pile. With 4 cards already dropped and 2
                        // selected, the indices become 4 and 5 and PosNum becomes 6, which matches
                        // where the cards sit once PARAM_UPDATE appends them.
                        m_SelectCard[i].Info.PosIndex = current_player.DropCard.Count + i;
                        m_SelectCard[i].Info.PosNum = current_player.DropCard.Count + m_SelectNum;
                        m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
                        m_SelectCard[i].Info.SetState(CardInfo.STATE.HIDE, false);
                        m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
                        // Effects are staggered by 0.6 s per card. For three cards, the delayed
                        // sound and card delay fall at 0.3, 0.9 and 1.5 s, and the immediate sound
                        // plays once per card.
                        if (m_IsPlayEffect == true)
                        {
                            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_BREAK, m_SelectCard[i].gameObject.transform.position, m_SelectCard[i].GetCardEffectRot(), 1.0f, LayerMask.NameToLayer("BattleTop"), delay);
                            DSM.Play("SE", "22_skill_attack");
                            DSM.PlayDelayed("SE", "22_skill_attack", 0.3f + delay, false);
                            m_SelectCard[i].SetDelay(0.3f + delay);
                            delay += 0.6f;
                        }
                    }
                    m_State = STATE.PARAM_UPDATE;
                    break;

                case STATE.PARAM_UPDATE:
                    int move_cnt = 0;
                    for (int i = 0; i < m_SelectNum; i++)
                    {
                        // Counts the cards that have stopped. MOVE was set true in
                        // CONNECT_WAITING, so the cards must clear it before they are appended.
                        if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE) == false)
                        {
                            move_cnt++;
                        }
                    }
                    // Some cards are still moving, so the flow stays in this state and checks
                    // again on the next call.
                    if (move_cnt < m_SelectNum)
                    {
                        break;
                    }

                    for (int i = 0; i < m_SelectNum; i++)
                    {
                        current_player.AppendList(current_player.DropCard, m_SelectCard[i].Info, null);
                    }
                    Field.Instance.DropParamUpdate(current_player.DropCard.Count, current_player.HeroCard.PlayerType);

                    // カードリスト更新
                    m_ListUpdateProc(phase, state_info, current_player, target_player);
                    m_State = STATE.EXEC;
                    break;

                case STATE.EXEC:
                    // m_MoveComplete is set only for a deck target, and its result can end the
                    // flow here. Otherwise END waits once more for movement to settle.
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

        public override void SetPlayEffect()
        {
            m_IsPlayEffect = true;
        }
    }
}
