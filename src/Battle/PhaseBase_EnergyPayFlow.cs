/*
 * Sets up paying a card's energy cost. InitCombo and the public Init overloads all forward to one
 * protected Init, differing only in the skill, combo, cost-list and upgrade flags. Init stores the
 * payer and card, saves and replaces the next button when no play log drives the payment, and
 * tweens the card to a fixed spot. It dims the other hand cards, re-lays out the list the card
 * came from, works out the energy needed, opens the energy window for the FRONT player and marks
 * which energy cards can be picked. It returns the amount needed and leaves the state at IN for
 * the per-frame Update that CounterSkillFlow polls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public partial class PhaseBase
    {
        public partial class EnergyPayFlow
        {
            // コスト支払い
            private const float CLOSE_WINDOW_TIME = 0.1f;

            private PhaseBase m_Phase;                              // 現フロー
            private ENERGY_PAY m_EnergyPayState;                    // エネルギー支払いステータス
            private ENERGY_PAY m_EnergyPayNextState;
            private Player m_EnergyPlayer;   // エネルギー支払いプレイヤー 
            private Defines.PLAYER m_EnergyPlayerType;
            private CardInfo m_EnergyPayCardInfo;
            private Card m_EnergyPayCard;
            private int m_NeedEnergyNum;
            private PlayLogInfo m_PlayLogInfo;
            /// <summary>
            /// The chosen energy is tracked both by UID and by card. Both lists are cleared on
            /// every Init, so a reused instance starts empty.
            /// </summary>
            private List<int> m_SelectEnergyUID = new List<int>();
            private List<CardInfo> m_SelectEnergyInfo = new List<CardInfo>();
            private Vector2 m_TouchStart;
            private float m_TouchTime;
            private Vector3 m_EnergyRetPos;
            private bool m_IsSkill;
            private bool m_IsCombo;
            private CardInfo.CostInfo m_NeedCost;
            private CardInfo.CostInfo m_SelectCost;
            private bool m_IsUpgrade;
            /// <summary>
            /// Next-button type and enabled flag as they were before payment; they are saved only
            /// when Init runs without a play log.
            /// </summary>
            private FieldUI.NEXT_TYPE m_ReturnNextButtonType;
            private bool m_ReturnNextButtonEnable = true;


            public EnergyPayFlow()
            {
            }

            /// <summary>
            /// Same as Init but with is_combo set. Without a cost list, the needed energy becomes
            /// the card's ComboCost, recorded through m_NeedCost.Set("0", ComboCost).
            /// </summary>
            public int InitCombo(PhaseBase phase, Player player, Defines.PLAYER player_type, CardInfo info, Card card, bool is_skill, PlayLogInfo log = null)
            {
                return this.Init(phase, player, player_type, info, card, is_skill, true, null, false, log);
            }

            public int Init(PhaseBase phase, Player player, Defines.PLAYER player_type, CardInfo info, Card card, bool is_skill = false, PlayLogInfo log = null)
            {
                return this.Init(phase, player, player_type, info, card, is_skill, false, null, false, log);
            }

            /// <summary>
            /// A non-null costList takes the place of the card's own cost, and its TotalCost
            /// becomes the energy needed.
            /// </summary>
            public int Init(PhaseBase phase, Player player, Defines.PLAYER player_type, CardInfo info, Card card, bool is_skill, CardInfo.CostInfo costList, PlayLogInfo log = null)
            {
                return this.Init(phase, player, player_type, info, card, is_skill, false, costList, false, log);
            }

            public int Init(PhaseBase phase, Player player, Defines.PLAYER player_type, CardInfo info, Card card, bool is_skill, CardInfo.CostInfo costList, bool is_upgrade, PlayLogInfo log = null)
            {
                return this.Init(phase, player, player_type, info, card, is_skill, false, costList, is_upgrade, log);
            }
            /// <summary>
            /// Every overload ends here. All fields from any earlier payment are overwritten, so
            /// one instance can be reused for successive payments.
            /// </summary>
            protected int Init(PhaseBase phase, Player player, Defines.PLAYER player_type, CardInfo info, Card card, bool is_skill, bool is_combo, CardInfo.CostInfo costList, bool is_upgrade, PlayLogInfo log = null)
            {
                m_Phase = phase;
                m_EnergyPlayer = player;
                m_EnergyPlayerType = player_type;
                m_EnergyPayCardInfo = info; //使用カード情報
                m_IsSkill = is_skill;
                m_IsCombo = is_combo;
                m_NeedCost = costList;
                m_PlayLogInfo = log;
                m_IsUpgrade = is_upgrade;
                m_SelectEnergyInfo.Clear();
                m_SelectEnergyUID.Clear();

                // Only a locally driven payment saves the current next-button type and enabled
                // flag, then switches the button to DECIDE.
                if (m_PlayLogInfo == null)
                {
                    m_ReturnNextButtonType = phase.m_FieldUI.GetNextButtonType(true);
                    m_ReturnNextButtonEnable = phase.m_FieldUI.IsEnableNextButton();
                    phase.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
                }

                //使用カードをにカード操作状態にする
                m_EnergyPayCardInfo.SetState(CardInfo.STATE.CONTROL, true);
                m_EnergyPayCardInfo.SetState(CardInfo.STATE.SELECT, false);

                //使用カードを移動させる
                card.SetMoveTween((player_type == 0) ? new Vector3(-90.0f, 70.0f, -251.0f) : new Vector3(0.0f, -70.0f, -251.0f), 0.3f, 0, true, EnergyPayMoveComplete);
                card.SetRotateTween(new Vector3(0.0f, 0.0f, (player_type == 0) ? 0.0f : 180.0f), 0.3f, 0, false);
                card.SetScaleTween(new Vector3(0.9f, 0.9f, 0.9f), 0.3f, 0);
                card.SetSortingLayer("SelectCard");
                m_EnergyPayCard = card;
                m_EnergyRetPos = m_EnergyPayCard.transform.position;

                //使用カード以外のカードを半透明させる
                for (int i = 0; i < m_EnergyPlayer.HandCard.Count; i++)
                {
                    // Cards are matched by UID, so only the paying card stays undimmed.
                    if (m_EnergyPlayer.HandCard[i].UID != m_EnergyPayCardInfo.UID)
                    {
                        m_EnergyPlayer.HandCard[i].SetState(CardInfo.STATE.LIST_DIM, true);
                        m_EnergyPlayer.HandCard[i].IsUpdateParam = true;
                    }
                }

                //使用カード以外のカードを戻す位置に合わせてカード位置を更新する
                bool isHandOnly = false;
                // cardPosIndex packs the remaining cards into consecutive slots. For example, in a
                // hand of 5 with the paying card third, the other four get PosIndex 0 to 3 and
                // PosNum 4.
                int cardPosIndex = 0;
                switch (m_EnergyPayCardInfo.Position)
                {
                    case CardInfo.POSITION.HAND:
                        for (int i = 0; i < m_EnergyPlayer.HandCard.Count; i++)
                        {
                            if (m_EnergyPlayer.HandCard[i].UID != m_EnergyPayCardInfo.UID)
                            {
                                m_EnergyPlayer.HandCard[i].PosIndex = cardPosIndex++;
                                m_EnergyPlayer.HandCard[i].PosNum = Math.Max(0, m_EnergyPlayer.HandCard.Count - 1);
                                m_EnergyPlayer.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                            }
                        }
                        break;
                    case CardInfo.POSITION.DROP:
                        for (int i = 0; i < m_EnergyPlayer.DropCard.Count; i++)
                        {
                            if (m_EnergyPlayer.DropCard[i].UID != m_EnergyPayCardInfo.UID)
                            {
                                m_EnergyPlayer.DropCard[i].PosIndex = cardPosIndex++;
                                m_EnergyPlayer.DropCard[i].PosNum = Math.Max(0, m_EnergyPlayer.DropCard.Count - 1);
                                m_EnergyPlayer.DropCard[i].SetState(CardInfo.STATE.MOVE, true);
                            }
                        }
                        break;
                    case CardInfo.POSITION.CHARACTER:
                        // バトルチェンジのスキルでキャラが入れ替わるときはキャラが移動するアニメーションを偽装する為
                        // コスト支払い時にキャラカードの移動処理を行わないようにする
                        if (!m_Phase.m_StateInfo.IsBattleChange)
                        {
                            for (int i = 0; i < m_EnergyPlayer.CharacterCard.Count; i++)
                            {
                                m_EnergyPlayer.CharacterCard[i].PosIndex = cardPosIndex++;
                                m_EnergyPlayer.CharacterCard[i].PosNum = Math.Max(0, m_EnergyPlayer.CharacterCard.Count - 1);
                                m_EnergyPlayer.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
                            }
                        }
                        break;
                }
                
                // Without a cost list, the cost comes from the card: ComboCost for a combo,
                // otherwise Cost with the card's CostColor.
                if(m_NeedCost == null)
                {
                    m_NeedCost = new CardInfo.CostInfo();
                    if (isHandOnly)
                    {
                        m_NeedEnergyNum = 0;
                    }
                    else if (m_IsCombo)
                    {
                        m_NeedEnergyNum = m_EnergyPayCardInfo.ComboCost;
                        m_NeedCost.Set("0", m_NeedEnergyNum);
                    }
                    else
                    {
                        m_NeedEnergyNum = m_EnergyPayCardInfo.Cost;
                        m_NeedCost.Set(m_EnergyPayCardInfo.CostColor);
                    }
                }
                else
                {
                    if (isHandOnly) m_NeedEnergyNum = 0;
                    else m_NeedEnergyNum = m_NeedCost.TotalCost;
                }
                // Clamped so a negative cost counts as zero; for example, -1 becomes 0.
                m_NeedEnergyNum = Math.Max(0, m_NeedEnergyNum);
                
                //支払い情報を初期化↓
                if (m_SelectCost == null)
                {
                    // The selected-cost object is created on the first Init and only cleared on
                    // later ones.
                    m_SelectCost = new CardInfo.CostInfo();
                }
                else
                {
                    m_SelectCost.Clear();
                }

                //支払いウィンドウを出す
                if (m_EnergyPlayerType == Defines.PLAYER.FRONT)
                {
                    // Only the FRONT player gets the energy window. It opens by scaling its height
                    // from 0 to 1 over Defines.UI_OPEN_TIME.
                    Field.Instance.m_EnergyWindow.SetActive(true);
                    UpdateSelectCardNum();

                    Field.Instance.m_EnergyWindow.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
                    LeanTween.scale(Field.Instance.m_EnergyWindow, new Vector3(1.0f, 1.0f, 1.0f), Defines.UI_OPEN_TIME);
                }

                // The next button is disabled during payment, whatever was saved above.
                m_Phase.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);

                Field.Instance.BlackBackIn();
                
                for (int i = 0; i < m_EnergyPlayer.EnergyCard.Count; i++)
                {
                    // Energy cards that cannot be selected are locked and dimmed, and selectable
                    // ones are undimmed. Every energy card then enters ENERGY_SELECT and is
                    // flagged for refresh.
                    if (!m_EnergyPlayer.EnergyCard[i].IsSelectableEnergy())
                    {
                        m_EnergyPlayer.EnergyCard[i].SetState(CardInfo.STATE.NON_SELECT, true);
                        m_EnergyPlayer.EnergyCard[i].SetState(CardInfo.STATE.LIST_DIM, true);
                    }
                    else
                    {
                        m_EnergyPlayer.EnergyCard[i].SetState(CardInfo.STATE.LIST_DIM, false);
                    }
                    m_EnergyPlayer.EnergyCard[i].SetState(CardInfo.STATE.ENERGY_SELECT, true);
                    m_EnergyPlayer.EnergyCard[i].IsUpdateParam = true;
                }
                

                // Opens the scroll list on this player's ENERGY cards. The last argument is true
                // when nothing needs paying.
                Field.Instance.m_ScrollCardList.In(m_Phase.m_CardList, m_EnergyPlayerType, CardInfo.POSITION.ENERGY, (m_NeedEnergyNum == 0));
                // Update carries on from the IN state.
                m_EnergyPayState = ENERGY_PAY.IN;

                return m_NeedEnergyNum;
            }

        }
    }
}
