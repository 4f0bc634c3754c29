/*
 * Shared base for flows that move chosen cards into a player list. BaseStartFlow copies the
 * selection and uses target_pos to pick two delegates: a list refresh and an optional completion
 * step. Subclasses call both from their UpdateFlow state machines. IsCardMove tells subclasses
 * when animation has settled by checking the target_pos list and the selected cards. Each refresh
 * method numbers a list again, flags its cards to move and updates the matching field UI.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public abstract class AddSelectCardToList : SkillFlowBase
    {
        /// <summary>
        /// Read by TargetDeckMoveComplete to shuffle the deck once a deck move finishes.
        /// </summary>
        public bool m_IsShuffle;
        public bool m_IsRest;

        /// <summary>
        /// The play flag given to StartFlow. Subclasses use it when choosing their starting state.
        /// </summary>
        protected bool m_IsPlay;
        protected int m_SelectNum;
        /// <summary>
        /// The selected cards, copied from the array given to StartFlow. IsCardMove and
        /// BulletListUpdate skip null entries.
        /// </summary>
        protected List<Card> m_SelectCard = new List<Card>();

        protected CardInfo.POSITION m_TargetPosition;
        protected ListUpdateProc m_ListUpdateProc;
        protected MoveCompleteProc m_MoveComplete;
        /// <summary>
        /// Refreshes a player list after cards change position.
        /// </summary>
        protected delegate void ListUpdateProc(PhaseBase phase, StateInfo state_info, Player current_player, Player target_player);
        /// <summary>
        /// Runs once movement stops, and its return value becomes the subclass's end result.
        /// </summary>
        protected delegate bool MoveCompleteProc(PhaseBase phase, Player current_player, Player target_player);

        protected AddSelectCardToList()
        {
        }

        public virtual void Clear()
        {
        }

        public virtual bool UpdateFlow(PhaseBase phase, StateInfo state_info, CardInfo info, Player current_player, Player target_player)
        {
            return (false);
        }
        public virtual void SetPlayEffect()
        {
        }

        public int GetSelectNum()
        {
            return (m_SelectNum);
        }

        public Card GetSelectCard(int index)
        {
            return (m_SelectCard[index]);
        }

        protected void BaseStartFlow(CardInfo info, bool is_play, int select_num, Card[] card_list, CardInfo.POSITION target_pos)
        {
            Info = info;
            Card = info.Card;
            m_IsPlay = is_play;
            m_SelectNum = select_num;

            // A null array gives an empty selection instead of a null list.
            m_SelectCard = (card_list != null) ? new List<Card>(card_list) : new List<Card>();
            m_TargetPosition = target_pos;
            // Both delegates are chosen on every call, so reusing an instance with another
            // target_pos binds them to the new position.
            m_ListUpdateProc = GetListUpdateProc(target_pos);
            m_MoveComplete = GetMoveCompleteProc(target_pos);
        }

        protected ListUpdateProc GetListUpdateProc(CardInfo.POSITION target_pos)
        {
            switch (target_pos)
            {
                case CardInfo.POSITION.DECK: return new ListUpdateProc(DeckListUpdate);
                case CardInfo.POSITION.CHARACTER: return new ListUpdateProc(CharacterListUpdate);
                case CardInfo.POSITION.ENERGY: return new ListUpdateProc(EnergyListUpdate);
                case CardInfo.POSITION.DROP: return new ListUpdateProc(DropListUpdate);
                case CardInfo.POSITION.BULLET: return new ListUpdateProc(BulletListUpdate);
                case CardInfo.POSITION.HAND: return new ListUpdateProc(HandListUpdate);
                case CardInfo.POSITION.LIFE: return new ListUpdateProc(LifeListUpdate);
            }
            // For an unsupported position, m_ListUpdateProc is left null.
            Debug.Log("GetListUpdateProc() NonSupport Position = " + target_pos);
            return (null);
        }

        protected MoveCompleteProc GetMoveCompleteProc(CardInfo.POSITION target_pos)
        {
            switch (target_pos)
            {
                // Only a deck target gets a completion step. Subclasses check for null and skip it
                // for every other position.
                case CardInfo.POSITION.DECK: return new MoveCompleteProc(TargetDeckMoveComplete);
            }
            return (null);
        }

        protected bool IsSkillReset(CardInfo.POSITION card_pos)
        {
            return ((card_pos == CardInfo.POSITION.ENERGY) ||
                    (card_pos == CardInfo.POSITION.DROP));
        }

        /// <summary>
        /// Returns true while any card in the target_pos list still has MOVE, or while any selected
        /// card has MOVE or CONTROL. Subclasses poll it on each update.
        /// </summary>
        protected bool IsCardMove(Player current_player)
        {
            if (IsMoveCardList(current_player) == true)
            {
                return (true);
            }
            for (int i=0; i<m_SelectCard.Count; i++)
            {
                if (m_SelectCard[i] == null)
                {
                    continue;
                }
                if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE) == true)
                {
                    return (true);
                }
                if (m_SelectCard[i].Info.IsState(CardInfo.STATE.CONTROL) == true)
                {
                    return (true);
                }
            }
            return (false);
        }

        protected void DeckListUpdate(PhaseBase phase, StateInfo state_info, Player current_player, Player target_player)
        {
            List<CardInfo> card_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
        	// Shows the deck's remaining count taken from GetRestNum(true).
        	Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), current_player.HeroCard.PlayerType);
        }

        protected void CharacterListUpdate(PhaseBase phase, StateInfo state_info, Player current_player, Player target_player)
        {
            current_player.TrimList(current_player.CharacterCard, CardInfo.POSITION.CHARACTER);
            for (int i=0; i<current_player.CharacterCard.Count; i++)
            {
                current_player.CharacterCard[i].PosIndex = i;
                current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count;
                // During a battle change, character cards are numbered again but not flagged to
                // move.
                if (state_info.IsBattleChange == false)
                {
                    current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
                }
                current_player.CharacterCard[i].SetState(CardInfo.STATE.CONTROL, false);
            }
        }

        protected void EnergyListUpdate(PhaseBase phase, StateInfo state_info, Player current_player, Player target_player)
        {
            int num = current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY);
            Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard, current_player.HeroCard.PlayerType);
            for (int i = 0; i < current_player.EnergyCard.Count; i++)
            {
                current_player.EnergyCard[i].PosIndex = i;
                current_player.EnergyCard[i].PosNum = current_player.EnergyCard.Count;
                current_player.EnergyCard[i].SetState(CardInfo.STATE.MOVE, true);
                current_player.EnergyCard[i].SetState(CardInfo.STATE.CONTROL, false);
            }
        }

        protected void DropListUpdate(PhaseBase phase, StateInfo state_info, Player current_player, Player target_player)
        {
            int num = current_player.TrimList(current_player.DropCard, CardInfo.POSITION.DROP);
            Field.Instance.DropParamUpdate(current_player.DropCard.Count, current_player.HeroCard.PlayerType);
            for (int i=0; i<current_player.DropCard.Count; i++)
            {
                current_player.DropCard[i].PosIndex = i;
                current_player.DropCard[i].PosNum = current_player.DropCard.Count;
                current_player.DropCard[i].SetState(CardInfo.STATE.MOVE, true);
                current_player.DropCard[i].SetState(CardInfo.STATE.CONTROL, false);
            }
        }

        protected void BulletListUpdate(PhaseBase phase, StateInfo state_info, Player current_player, Player target_player)
        {
            current_player.TrimList(current_player.BulletCard, CardInfo.POSITION.BULLET);
            for (int i=0; i<current_player.BulletCard.Count; i++)
            {
                current_player.BulletCard[i].PosIndex = i;
                current_player.BulletCard[i].PosNum = current_player.BulletCard.Count;
                current_player.BulletCard[i].SetState(CardInfo.STATE.MOVE, true);
                current_player.BulletCard[i].SetState(CardInfo.STATE.CONTROL, false);
            }

            // On the current player's own turn outside the defense phase, removed bullet cards
            // lower the player's AttackTotalPower. Otherwise they lower the other player's
            // TargetTotalPower.
            if (state_info.GetCurrentPlayerID() == current_player.Info.ID)
            {
                if (state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    for (int i=0; (i < m_SelectNum) && (i < m_SelectCard.Count); i++)
                    {
                        if (m_SelectCard[i] == null)
                        {
                            continue;
                        }
                        int power = m_SelectCard[i].Info.Power;
                        // Each pass cancels the previous display tween on the same object, so only
                        // the last tween animates, while the stored total drops by every card.
                        // Starting from 10 with powers 3 and 2, the tweens run 10→7 and then 7→5,
                        // and the total ends at 5.
                        LeanTween.cancel(Info.Card.gameObject);
                        LeanTween.value(Info.Card.gameObject, current_player.AttackTotalPower, (current_player.AttackTotalPower - power), 0.4f).setOnUpdate(Field.Instance.PowerParamUpdate).setOnUpdateParam((int)current_player.HeroCard.PlayerType);
                        current_player.AttackTotalPower -= power;
                    }
                }
            }
            else
            {
                for (int i=0; (i < m_SelectNum) && (i < m_SelectCard.Count); i++)
                {
                    if (m_SelectCard[i] == null)
                    {
                        continue;
                    }
                    int power = m_SelectCard[i].Info.Power;
                    LeanTween.cancel(Info.Card.gameObject);
                    LeanTween.value(Info.Card.gameObject, target_player.TargetTotalPower, (target_player.TargetTotalPower - power), 0.4f).setOnUpdate(Field.Instance.PowerParamUpdate).setOnUpdateParam((int)current_player.HeroCard.PlayerType);
                    target_player.TargetTotalPower -= power;
                }
            }
        }

        protected void HandListUpdate(PhaseBase phase, StateInfo state_info, Player current_player, Player target_player)
        {
            current_player.TrimList(current_player.HandCard, CardInfo.POSITION.HAND);
            for (int i=0; i<current_player.HandCard.Count; i++)
            {
                current_player.HandCard[i].PosIndex = i;
                current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
            }
        }

        protected void LifeListUpdate(PhaseBase phase, StateInfo state_info, Player current_player, Player target_player)
        {
            // Life cards are numbered again but not flagged to move.
            current_player.TrimList(current_player.LifeCard, CardInfo.POSITION.LIFE);
            for (int i=0; i<current_player.LifeCard.Count; i++)
            {
                current_player.LifeCard[i].PosIndex = i;
                current_player.LifeCard[i].PosNum = current_player.LifeCard.Count;
            }

            // UIライフ
            Field.Instance.m_FieldUI.SetLifeNumber(current_player.LifeCard.Count, current_player.HeroCard.PlayerType, false);

            // The phase's life check runs after the new count is shown.
            phase.CheckLifeLess(current_player, target_player);
        }

        /// <summary>
        /// Completion step for a deck target. It checks for deck out and shuffles if m_IsShuffle is
        /// set. It then numbers the remaining deck cards again and flags them to move, so the
        /// subclass's END state waits for them. The deck-out result is returned as the flow's end
        /// flag.
        /// </summary>
        protected bool TargetDeckMoveComplete(PhaseBase phase, Player current_player, Player target_player)
        {
            // デッキアウトチェック
            bool is_result = phase.CheckDeckOut(current_player, target_player);

            // 山札をシャッフルする場合
            if (m_IsShuffle == true)
            {
                current_player.Deck.Shuffle();
            }
            // 山札のカードを移動開始(カードを残しているので)
            List<CardInfo> deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
            for (int i=0; i<deck_list.Count; i++)
            {
                deck_list[i].PosIndex = i;
                deck_list[i].PosNum = deck_list.Count;
                deck_list[i].SetState(CardInfo.STATE.MOVE, true);
                deck_list[i].SetState(CardInfo.STATE.CONTROL, false);
            }
            return (is_result);
        }

        protected bool IsMoveCardList(Player current_player)
        {
            List<CardInfo> card_list = GetTargetList(current_player);

            for (int i=0; i<card_list.Count; i++)
            {
                if (card_list[i].IsState(CardInfo.STATE.MOVE) == true)
                {
                    return (true);
                }
            }
            return (false);
        }

        /// <summary>
        /// Maps m_TargetPosition to the same player list that the refresh delegate works on.
        /// Unsupported positions log an error and return null.
        /// </summary>
        private List<CardInfo> GetTargetList(Player current_player)
        {
            switch (m_TargetPosition)
            {
                case CardInfo.POSITION.DECK: return (current_player.Deck.GetCard(CardInfo.POSITION.DECK));
                case CardInfo.POSITION.ENERGY: return (current_player.EnergyCard);
                case CardInfo.POSITION.DROP: return (current_player.DropCard);
                case CardInfo.POSITION.BULLET: return (current_player.BulletCard);
                case CardInfo.POSITION.CHARACTER: return (current_player.CharacterCard);
                case CardInfo.POSITION.HAND: return (current_player.HandCard);
                case CardInfo.POSITION.LIFE: return (current_player.LifeCard);
            }
            Debug.LogError("Not Support Position !!");
            return (null);
        }
    }
}
