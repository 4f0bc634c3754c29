/*
 * Draws one card from the deck to the hand when a place skill applies, the hero card color is "4"
 * and the card has a PLACE_BATTLE action. IsExecute moves NONE to PLACE_EXEC, and Start begins the
 * draw and enters DRAW. Update polls the draw until it reaches EXEC. In EXEC, IsExecute returns
 * true only at end of turn, and Start then calls Stop to move to END.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0635
    {
        public class Place : DefaultPlace
        {
            enum STATE
            {
                NONE,
                PLACE,
                PLACE_EXEC,
                DRAW,
                EXEC,
                END,
            };

            const int DRAW_NUM = 1;

            STATE m_State;

            protected Player m_CurrentPlayer;

            DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();

            public static SkillBase Create()
            {
                return new Place();
            }

            /// <summary>
            /// Depends on m_CurrentPlayer, which is assigned in Start.
            /// </summary>
            protected override bool IsSkillExecute()
            {
                if (IsPlaceSkill(StateInfo) == false) return false;

                if (m_CurrentPlayer.HeroCard.Color != "4") return false;

                // IsAction returns a CardInfo or null, and null means the card has no PLACE_BATTLE
                // action.
                CardInfo battle = Info.IsAction(CardInfo.ACT_TYPE.PLACE_BATTLE);
                if (battle == null) return false;

                return true;
            }

            //スキル効果演出中
            protected override bool IsPlayEffectState()
            {
                return m_State == STATE.DRAW;
            }

            public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
            {
                if (m_State == STATE.NONE)
                {
                    if (IsPlaceSkill(state_info) == false) return false;
                    m_State = STATE.PLACE_EXEC;
                }
                else if (m_State == STATE.PLACE_EXEC)
                {
                    return true;
                }
                else if (m_State == STATE.EXEC)
                {
                    // A finished skill re-engages only at end of turn, so that Start can close it
                    // through Stop.
                    if(IsEndTurn(state_info) == true) 
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                return true;
            }

            public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
            {
                m_CurrentPlayer = current_player;

                if (m_State == STATE.PLACE_EXEC)
                {
                    // DRAW_NUM is 1, so exactly one card is requested from the deck.
                    m_DeckDrawToHand.StartFlow(DRAW_NUM);

                    m_State = STATE.DRAW;

                    return true;
                }
                else if (m_State == STATE.EXEC)
                {
                    Stop();

                    return false;
                }
                else
                {
                    return false;
                }
            }


            public override bool Update( PhaseBase phase, Player current_player, Player target_player )
            {
                bool result = false;

                switch (m_State)
                {
                    case STATE.DRAW:
                        {
                            // UpdateFlow returns true once the draw completes, which moves the
                            // state to EXEC.
                            if (m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player))
                            {
                                m_State = STATE.EXEC;
                            }
                            break;
                        }

                    // EXEC and END both report completion. EXEC stays open for the end-of-turn
                    // pass in IsExecute.
                    case STATE.EXEC:
                    case STATE.END:
                        result = true;
                        break;
                }

                return result;
            }

            public override void Stop()
            {
                m_State = STATE.END;
            }

            public override void Reset()
            {
                m_State = STATE.NONE;
            }

            /// <summary>
            /// Marks the skill as finished without running it.
            /// </summary>
            public override void AlreadyDone()
            {
                m_State = STATE.END;
            }
        }
    }
}
