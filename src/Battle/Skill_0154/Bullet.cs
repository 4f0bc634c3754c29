/*
 * A bullet skill that draws DRAW_NUM card from the deck to the hand. IsExecute arms it when a
 * bullet skill applies, Start launches the draw flow, and Update reports completion once the draw
 * finishes. IsSkillExecute adds stricter conditions: it must be the owner's turn and the hero card
 * must have Color "1".
 */
using Battle;
using UnityEngine;

namespace Battle.Skill_0154
{
    public class Bullet : DefaultBullet
    {
        private enum STATE
        {
            NONE,
            BULLET_PLACE,
            BULLET_EXEC,
            DECK_DRAW,
            END
        };

        private const int DRAW_NUM = 1;

        private STATE m_State;

        private Player m_CurrentPlayer;

        private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();

        public Bullet() { }

        public static SkillBase Create()
        {
            return new Bullet();
        }

        /// <summary>
        /// m_CurrentPlayer is assigned only in Start, so this check needs Start to have run first.
        /// </summary>
        protected override bool IsSkillExecute()
        {
            if( !IsBulletSkill( StateInfo ) )
            {
                return false;
            }
            if( !IsCurrentTurn( StateInfo, m_CurrentPlayer ) )
            {
                return false;
            }
            if ( m_CurrentPlayer.HeroCard.Color != "1") {
            	return false;
            }
            return true;
        }

        protected override bool IsPlayEffectState()
        {
            // The effect plays while the draw is in progress.
            return m_State == STATE.DECK_DRAW;
        }

        public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
        {
            if( m_State == STATE.NONE )
            {
                if( !IsBulletSkill( state_info ) )
                {
                    return false;
                }
                // IsExecute itself moves NONE to BULLET_EXEC, so later calls keep returning true
                // until Start takes it into DECK_DRAW.
                m_State = STATE.BULLET_EXEC;
                return true;
            }
            else if( m_State == STATE.BULLET_EXEC )
            {
                return true;
            }
            return false;
        }

        public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
        {
            m_CurrentPlayer = current_player;
            // Only an armed skill starts; otherwise Start refuses without changing the state.
            if( m_State == STATE.BULLET_EXEC )
            {
                m_DeckDrawToHand.StartFlow( DRAW_NUM );
                m_State = STATE.DECK_DRAW;
                return true;
            }
            return false;
        }

        public override bool Update( PhaseBase phase, Player current_player, Player target_player )
        {
            bool    result = false;
            switch( m_State )
            {
                case STATE.DECK_DRAW:
                    if( m_DeckDrawToHand.UpdateFlow( phase, current_player, target_player ) == true )
                    {
                        m_State = STATE.END;
                    }
                    break;
				case STATE.END:
                    result = true;
					break;

            }
            return result;
        }

        public override void Stop()
        {
            // Stop parks the skill in END, where IsExecute returns false. Only Reset returns it to
            // NONE so it can be armed again.
            m_State = STATE.END;
        }

        public override void Reset()
        {
            m_State = STATE.NONE;
        }
    };
}
