/*
 * Implements a place skill that draws DRAW_NUM card from the deck when IsPlaceSkill holds, then
 * waits for the hand to settle. IsExecute moves the state from NONE to PLACE_EXEC, and Start moves
 * it from there to DRAW. Update draws, lays out the hand again and finishes once no hand card is
 * moving. The state then stays EXEC until the end of the turn, when IsExecute returns true again;
 * a Start in that state calls Stop, leaving END until Reset.
 */
using UnityEngine;

namespace Battle.Skill_NA_0182
{
    public class Place : DefaultPlace
    {
        private const int DRAW_NUM = 1;

        private enum STATE
        {
            NONE,

            PLACE,
            PLACE_EXEC,
            DRAW,
            EXEC,

            END,
        }
        private STATE m_State = STATE.NONE;

        protected Player m_CurrentPlayer = null;

        public Place()
        {
        }
        public static SkillBase Create()
        {
            return (new Place());
        }

        protected override bool IsSkillExecute()
        {
            if (!IsPlaceSkill(StateInfo))
            {
                return (false);
            }
            return (true);
        }
        protected override bool IsPlayEffectState()
        {
            // The play effect is tied to the DRAW state only.
            return (m_State == STATE.DRAW);
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (!IsPlaceSkill(state_info))
                {
                    return (false);
                }

                // PLACE is passed through within this same call, so the skill is armed directly in
                // PLACE_EXEC.
                m_State = STATE.PLACE;

                m_State = STATE.PLACE_EXEC;
                return (true);
            }
            else if (m_State == STATE.PLACE_EXEC)
            {
                return (true);
            }
            else if (m_State == STATE.EXEC)
            {
                if (IsEndTurn(state_info))
                {
                    return (true);
                }
            }
            return (false);
        }
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            if (m_State == STATE.PLACE_EXEC)
            {
                m_State = STATE.DRAW;
                return (true);
            }
            else if (m_State == STATE.EXEC)
            {
                Stop();
                return (false);
            }
            else
            {
                return (false);
            }
        }
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.DRAW:
                    current_player.Deck.Draw(current_player.HandCard, DRAW_NUM);
                    // Every hand card is re-indexed after the draw, so a hand of 4 becomes 5 with
                    // PosIndex 0 to 4 and PosNum 5. Each card is also set to MOVE, which EXEC then
                    // waits on.
                    for (int i = 0; i < current_player.HandCard.Count; i++)
                    {
                        current_player.HandCard[i].PosIndex = i;
                        current_player.HandCard[i].PosNum = current_player.HandCard.Count;

                        current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                        current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                    }
                    // The deck count display is updated and deck-out is checked right after the
                    // draw.
                    Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType);
                    phase.CheckDeckOut(current_player, target_player);

                    m_State = STATE.EXEC;
                    break;

                // Finishes once no hand card is in MOVE, but leaves the state at EXEC for the
                // end-of-turn check.
                case STATE.EXEC:
                    bool is_card_move = false;
                    for (int i = 0; i < current_player.HandCard.Count; i++)
                    {
                        if (current_player.HandCard[i].IsState(CardInfo.STATE.MOVE))
                        {
                            is_card_move = true;
                            break;
                        }
                    }
                    if (!is_card_move)
                    {
                        is_end = true;
                    }
                    break;
            }

            return (is_end);
        }
        /// <summary>
        /// Stop and AlreadyDone both park the skill in END, where IsExecute returns false until
        /// Reset.
        /// </summary>
        public override void Stop()
        {
            m_State = STATE.END;
        }
        public override void Reset()
        {
            m_State = STATE.NONE;
        }
        public override void AlreadyDone()
        {
            m_State = STATE.END;
        }
    }
}
