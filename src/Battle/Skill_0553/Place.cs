/*
 * Runs a place skill that draws one card from the deck into hand through DeckDrawToHand.
 * IsSkillExecute requires at least one of the current player's character cards to match
 * TARGET_CHARA_ID via CardTable.IsContainChar. IsExecute arms the skill to PLACE_EXEC, Start
 * begins the draw and moves to DECK_DRAW, and Update reports completion at END. Stop and Reset
 * return to NONE, while AlreadyDone jumps straight to END.
 */
using UnityEngine;

namespace Battle.Skill_0553
{
    // 人造人間１８号
    public class Place : DefaultPlace
    {
        public enum STATE
        {
            NONE,
            PLACE,
            PLACE_EXEC,
            DECK_DRAW,
            END,

        }

        const int DRAW_NUM = 1;

        STATE               m_State;
        Player              m_CurrentPlayer;

        DeckDrawToHand      m_DeckDrawToHand = new DeckDrawToHand();
        readonly string     TARGET_CHARA_ID = "人造人間18号";



        public Place()
        {

        }

        public static SkillBase Create()
        {
            return new Place();
        }

        /// <summary>
        /// Uses m_CurrentPlayer, which only Start assigns. One or more matching character cards
        /// passes; zero fails.
        /// </summary>
        protected override bool IsSkillExecute()
        {
            if (!IsPlaceSkill(StateInfo))
            {
                return false;
            }


            int count = 0;
            for(int i = 0; i < m_CurrentPlayer.CharacterCard.Count; i++)
            {
                if(CardTable.IsContainChar( m_CurrentPlayer.CharacterCard[i].CharaID, TARGET_CHARA_ID))
                {
                    count++;
                }
            }

            if(count < 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The effect state is reported in every state.
        /// </summary>
        protected override bool IsPlayEffectState()
        {
            return true;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        /// <summary>
        /// From NONE it arms only for a place-skill trigger; it stays true while armed and is false
        /// once Start has moved past PLACE_EXEC.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if(m_State == STATE.NONE)
            {
                if (!IsPlaceSkill(state_info))
                {
                    return false;
                }
                m_State = STATE.PLACE_EXEC;

                return true;
            }
            else if(m_State == STATE.PLACE_EXEC)
            {
                return true;
            }

            return false;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            if (m_State == STATE.PLACE_EXEC)
            {
                // The draw flow starts here rather than in Update, so Update begins in DECK_DRAW.
                m_DeckDrawToHand.StartFlow(DRAW_NUM);
                m_State = STATE.DECK_DRAW;

                return true;
            }

            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                case STATE.DECK_DRAW:
                    // Polled on every Update until the draw flow reports completion.
                    if (m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player))
                    {
                        m_State = STATE.END;
                    }
                    break;

                case STATE.END:
                    ret = true;
                    break;
            }



            return ret;
        }

        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }

        /// <summary>
        /// Setting END makes the next Update return true without drawing.
        /// </summary>
        public override void AlreadyDone()
        {
            m_State = STATE.END;
        }
    }
}
