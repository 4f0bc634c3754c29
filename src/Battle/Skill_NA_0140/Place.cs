/*
 * Runs a place skill that draws one card when its place condition holds, then waits for the hand
 * to settle. IsExecute moves NONE to PLACE_EXEC and Start turns that into DRAW. Update then draws,
 * renumbers the hand and moves to EXEC, finishing once no hand card is in the MOVE state. END is a
 * parking state reached through Stop or AlreadyDone and left only through Reset.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_NA_0140
    {
        public class Place : DefaultPlace
        {
            //-------------------------------------------------------------------------
            // 定数定義
            //-------------------------------------------------------------------------
            const int DRAW_NUM = 1;	// ドロー数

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
            protected Player m_CurrentPlayer;
            //-------------------------------------------------------------------------
            // static関数
            //-------------------------------------------------------------------------
            public static SkillBase Create()
            {
                return new Place();
            }
            protected override bool IsSkillExecute()
            {
                if (!IsPlaceSkill(this.StateInfo))
                {
                    return false;
                }
                return true;
            }
            protected override bool IsPlayEffectState()
            {
                // The effect state is reported only while the draw step is pending.
                return m_State == STATE.DRAW;
            }

            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                if (m_State == STATE.NONE)
                {
                    if (!IsPlaceSkill(state_info))
                    {
                        return false;
                    }
                    // PLACE is overwritten at once, so after a passing check the state is always
                    // PLACE_EXEC.
                    this.m_State = STATE.PLACE;
                    this.m_State = STATE.PLACE_EXEC;
                    return true;
                }
                else if (m_State == STATE.PLACE_EXEC)
                {
                    // Stays ready until Start consumes PLACE_EXEC.
                    return true;
                }
                else if (m_State == STATE.EXEC)
                {
                    // After the draw, EXEC is ready again only at end of turn, where Start then
                    // parks the skill in END.
                    if (IsEndTurn(state_info))
                    {
                        return true;
                    }
                }
                // DRAW, PLACE and END never report ready.
                return false;
            }

            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                m_CurrentPlayer = current_player;
                if (m_State == STATE.PLACE_EXEC)
                {
                    m_State = STATE.DRAW;
                    return true;
                }
                else if (m_State == STATE.EXEC)
                {
                    // Stop moves the state to END, so the end-of-turn call closes the skill
                    // instead of drawing again.
                    Stop();
                    return false;
                }
                return false;
            }


            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool is_finish = false;
                switch (m_State)
                {
                    case STATE.DRAW:
                        // Draws one card, then renumbers the whole hand. With 3 cards before the
                        // draw, the four cards get PosIndex 0 to 3 and PosNum 4; each loses
                        // CONTROL and gains MOVE.
                        current_player.Deck.Draw(current_player.HandCard, DRAW_NUM);
                        for (int i = 0; i < current_player.HandCard.Count; i++)
                        {
                            current_player.HandCard[i].PosIndex = i;
                            current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                            current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                            current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                        }
                        // The deck display uses GetRestNum(false), and the deck-out check runs
                        // because the deck has just shrunk.
                        Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);
                        phase.CheckDeckOut(current_player, target_player);
                        // DRAW completes within a single Update call that returns false; EXEC is
                        // checked from the next call.
                        m_State = STATE.EXEC;
                        break;
                    case STATE.EXEC:
                        bool flg = false;
                        // Finishes only when every hand card has left the MOVE state set during
                        // the draw; nothing in this class clears MOVE.
                        for (int i = 0; i < current_player.HandCard.Count; i++)
                        {
                            if (current_player.HandCard[i].IsState(CardInfo.STATE.MOVE))
                            {
                                flg = true;
                                break;
                            }
                        }
                        if (!flg)
                        {
                            is_finish = true;
                        }
                        break;
                }
                return is_finish;
            }
            public override void Stop()
            {
                // Stop parks the skill in END, where IsExecute returns false, rather than
                // returning it to NONE.
                this.m_State = STATE.END;
            }
            public override void Reset()
            {
                // Only Reset brings the skill back to NONE so it can trigger again.
                this.m_State = STATE.NONE;
            }
            public override void AlreadyDone()
            {
                // Marks the skill as done without drawing.
                m_State = STATE.END;
            }
        }
    }
}
