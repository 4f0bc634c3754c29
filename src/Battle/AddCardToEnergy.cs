/*
 * Sends the selected cards to the current player's energy zone by one of three paths, chosen in
 * StartFlow. The break path, used after SetPlayEffect, plays effects and handles barricades. The
 * focus path, used for deck targets, shows each card one at a time before moving it. The direct
 * path moves all cards with staggered delays. Every path ends in MOVE_WAIT, which waits until
 * m_SelectCnt reaches m_SelectNum, then refreshes the list and waits for movement in EXEC and END.
 * MoveEnergy's tween callback and the barricade callback increment m_SelectCnt.
 */
using UnityEngine;

namespace Battle
{
    public class AddCardToEnergy : AddSelectCardToList
    {
        private enum STATE
        {
            NONE,                   // 何もしない
            ENERGY_MOVE,            // エネルギーに移動
            FOCUS,                  // フォーカス位置に移動
            FOCUS_WAIT,             // フォーカス位置待ち
            FOCUS_COMP,             // フォーカス完了
            BREAK,                  // 破壊
            MOVE_WAIT,              // 移動完了待ち
            EXEC,                   // 実行中
            END,                    // 終了
        }
        private STATE m_State;
        /// <summary>
        /// Counts the cards whose energy move or barricade hit has completed. MOVE_WAIT compares it
        /// with m_SelectNum.
        /// </summary>
        private int m_SelectCnt;
        /// <summary>
        /// Index of the card currently being shown in the focus path.
        /// </summary>
        private int m_MoveIndex;
        private bool m_IsBreak;
        /// <summary>
        /// True when the focus path has already called m_ListUpdateProc for each card, so MOVE_WAIT
        /// must not call it again.
        /// </summary>
        private bool m_IsFocus;

        public AddCardToEnergy()
        {
        }

        public override void Clear()
        {
            // Resets the counters used by MOVE_WAIT and by the focus path.
            m_SelectCnt = 0;
            m_MoveIndex = 0;
            m_IsFocus = false;
        }

        public void StartFlow(CardInfo info, bool is_play, int select_num, Card[] card_list, CardInfo.POSITION target_pos)
        {
            BaseStartFlow(info, is_play, select_num, card_list, target_pos);

            // Break takes priority over focus: after SetPlayEffect, the cards go through the break
            // effects whatever the target position.
            if (m_IsBreak == false)
            {
                if (IsOpenPosition(target_pos) == true)
                {
                    m_IsFocus = true;
                    m_State = STATE.FOCUS;
                }
                else
                {
                    m_State = STATE.ENERGY_MOVE;
                }
            }
            else
            {
                m_State = STATE.BREAK;
            }
        }

        public override bool UpdateFlow(PhaseBase phase, StateInfo state_info, CardInfo info, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.ENERGY_MOVE:
                    for (int i=0; i<m_SelectNum; i++)
                    {
                        // Each card starts 0.2 s after the previous one, so cards 0, 1 and 2 begin
                        // at 0, 0.2 and 0.4 s.
                        float move_delay = i * 0.2f;
                        MoveEnergy(current_player, m_SelectCard[i].Info, move_delay);
                    }

                    m_State = STATE.MOVE_WAIT;
                    break;

                case STATE.FOCUS:
                    // When no cards are selected, the focus path goes straight to EXEC.
                    if (m_SelectNum > 0)
                    {
                        m_SelectCard[m_MoveIndex].Info.SetState(CardInfo.STATE.CONTROL, true);
                        m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.ENERGY;
                        // The focus point depends on the card's side: y -80 for the PLAY side and
                        // y 150 for the other, both at z -220.
                        if (m_SelectCard[m_MoveIndex].Info.PlayerType == Defines.PLAYER.PLAY)
                        {
                            m_SelectCard[m_MoveIndex].SetMoveTween(new Vector3(0.0f, -80.0f, -220.0f), 0.8f, 0.0f, true, () =>
                            {
                                // FOCUS_WAIT has no case, so the state machine idles until this
                                // tween callback moves it on.
                                m_State = STATE.FOCUS_COMP;
                            });
                        }
                        else
                        {
                            m_SelectCard[m_MoveIndex].SetMoveTween(new Vector3(0.0f, 150.0f, -220.0f), 0.8f, 0.0f, true, () =>
                            {
                                m_State = STATE.FOCUS_COMP;
                            });
                        }
                        m_SelectCard[m_MoveIndex].SetRotateTween(new Vector3(0.0f, 0.01f, 0.0f), 0.6f, 0.1f, false, null);
                        m_SelectCard[m_MoveIndex].SetScaleTween(new Vector3(0.8f, 0.8f, 1.0f), 0.6f, 0.1f, null);
                        m_ListUpdateProc(phase, state_info, current_player, target_player);
                        m_State = STATE.FOCUS_WAIT;
                    }
                    else
                    {
                        m_State = STATE.EXEC;
                    }
                    break;

                case STATE.FOCUS_COMP:
                    // The focused card now shrinks into the energy zone. Advancing m_MoveIndex
                    // makes the next FOCUS call show the next card.
                    MoveEnergy(current_player, m_SelectCard[m_MoveIndex].Info, 0.0f);
                    m_MoveIndex++;
                    if (m_MoveIndex >= m_SelectNum)
                    {
                        m_State = STATE.MOVE_WAIT;
                    }
                    else
                    {
                        m_State = STATE.FOCUS;
                    }
                    break;

                case STATE.BREAK:
                    info.AddActionLog(info, CardInfo.ACT_TYPE.BREAKING);
                    float delay = 0.0f;
                    for (int i=0; i<m_SelectNum; i++)
                    {
                        Card target = m_SelectCard[i];
                        SetSelectFrame(false, target, 0);
                        target.SetLayer(LayerMask.NameToLayer("BattleTop"));
                        // A barricade-protected card is not moved to energy. It takes one
                        // barricade damage instead, and it still counts toward m_SelectCnt when
                        // that finishes, so MOVE_WAIT can proceed.
                        if (target.Info.IsBarricadeEffected() == false)
                        {
                            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_BREAK, target.gameObject.transform.position, target.GetCardEffectRot(), 1.0f, LayerMask.NameToLayer("BattleTop"), delay);
                            DSM.PlayDelayed("SE", "22_skill_attack", 0.3f + delay, false);
                            target.Info.AddActionLog(info, CardInfo.ACT_TYPE.BREAK);
                            // The energy move starts 1.5 s after the card's effect. Because delay
                            // steps by 0.6 s, the second card's effect starts at 0.6 s and its
                            // move at 2.1 s.
                            MoveEnergy(current_player, target.Info, delay + 1.5f);
                        }
                        else
                        {
                            target.Info.BarricadeDamage(1, delay, delay + Defines.BARRICADE_BREAK_TIME, () =>
                            {
                                m_SelectCnt++;
                            });
                        }
                        delay += 0.6f;
                    }
                    m_State = STATE.MOVE_WAIT;
                    break;

                case STATE.MOVE_WAIT:
                    // Waits until every selected card has either landed in energy or finished its
                    // barricade hit.
                    if (m_SelectCnt >= m_SelectNum)
                    {
                        if (m_IsFocus == false)
                        {
                            m_ListUpdateProc(phase, state_info, current_player, target_player);
                        }
                        m_State = STATE.EXEC;
                    }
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

        public override void SetPlayEffect()
        {
            m_IsBreak = true;
        }

        private bool IsOpenPosition(CardInfo.POSITION pos)
        {
            // Only cards from the deck get the one-by-one focus display.
            return (pos == CardInfo.POSITION.DECK);
        }

        /// <summary>
        /// Puts one card into the energy zone. It sets the card's state, tweens it to the field's
        /// energy position and shrinks it. When the tween finishes, it hides the card, appends it
        /// to EnergyCard, updates the energy counter and increments m_SelectCnt.
        /// </summary>
        private void MoveEnergy(Player current_player, CardInfo card, float delay)
        {
            card.Position = CardInfo.POSITION.ENERGY;
            card.SetState(CardInfo.STATE.CONTROL, true);
            card.SetState(CardInfo.STATE.HIDE, false);
            // REST is cleared here and set again only if the card has an ENERGYREST skill, so a
            // card enters energy rested only through that skill.
            card.SetState(CardInfo.STATE.REST, false);
            foreach (SkillBase skill in card.SkillList)
            {
                if (skill.GetSkillType() == SKILL_TYPE.ENERGYREST)
                {
                    card.SetState(CardInfo.STATE.REST, true);
                    break;
                }
            }
            Vector3 pos = Field.Instance.m_FieldUI.GetEnergyPos(card.PlayerType);
            card.Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
            LeanTween.move(card.Card.gameObject, new Vector3(pos.x, pos.y, 0.0f), 0.3f).setDelay(delay).setEase(LeanTweenType.easeOutQuad);
            // カード縮小終了
            LeanTween.scale(card.Card.gameObject, new Vector3(0.0f, 0.0f, 0.0f), 0.2f).setDelay(0.3f + delay).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
            {
                // 表示終了
                card.SetState(CardInfo.STATE.CONTROL, false);
                card.SetState(CardInfo.STATE.HIDE, true);
                card.Card.SetLayer(LayerMask.NameToLayer("Default"));
                current_player.AppendList(current_player.EnergyCard, card, null);
                Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard, card.PlayerType);
                m_SelectCnt++;
            });
        }
    }
}
