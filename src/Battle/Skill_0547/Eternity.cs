/*
 * Defines two skills for one card. Eternity is a DefaultCostDown with a reduction of 2 that
 * triggers only while its owner has fewer life cards than the opponent. Activated is a main-phase
 * activated skill: IsExecute checks its conditions and records the turn, and Start begins a
 * hand-discard flow. Update then fades the field in, discards one hand card, rests this card, and
 * may deal one life damage; it finishes once the fade has ended. The discarded hand index travels
 * between players in PlayLogInfo.Param[3].
 */
using System;
using System.Linq;
using UnityEngine;

namespace Battle.Skill_0547
{
    // 永劫の繰り返し(Xa01-033)

    public class Eternity : DefaultCostDown
    {
        const int COST_DOWN = 2;

        public Eternity() : base()
        {

        }

        new public static SkillBase Create()
        {
            Eternity skill = new Eternity();
            skill.SetParam(COST_DOWN);
            return skill;
        }

        protected override bool IsSkillTrigger(StateInfo state_info, Player current_player, Player target_player)
        {
            // Example: 3 life cards against 4 triggers; 4 against 4, or 5 against 4, does not.
            if(current_player.LifeCard.Count >= target_player.LifeCard.Count)
            {
                return false;
            }

            return true;
        }
    }





    public class Activated : SkillBase
    {
        /// <summary>
        /// Param slot 3 carries the index of the hand card chosen for discard.
        /// </summary>
        public enum SKILL_PARAM_0547
        {
            SELECT_HAND_INDEX = 3,
        }


        enum STATE
        {
            NONE,
            FADE,
            HAND_DROP,
            OWN_REST,
            LIFE_DAMAGE,

            EXEC,
        }

        const int           LIFE_DAMAGE = 1;

        STATE               m_State;
        HandToDrop          m_HandToDrop = new HandToDrop();
        LifeDamage          m_LifeDamage = new LifeDamage();
        /// <summary>
        /// Turn in which IsExecute last readied the skill; a later call in that same turn clears
        /// readiness.
        /// </summary>
        int                 m_ExecTurn;
        
        public Activated()
        {

        }

        new public static SkillBase Create()
        {
            return new Activated();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        public override bool IsPlayEffect()
        {
            return false;
        }

        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// From NONE every condition must hold: skill enabled, main phase, own turn, card in the
        /// character area, at least one hand card, and card not rested. Any failure after the
        /// enable check clears the ready flag. Once the state has left NONE, a call in the turn
        /// stored in m_ExecTurn clears readiness, and any other turn returns true.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (!IsEnableSkill(current_player, target_player))
                {
                    return false;
                }

                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return SetReady(false);
                }

                if (!IsCurrentTurn(state_info, current_player))
                {
                    return SetReady(false);
                }

                if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return SetReady(false);
                }

                if (current_player.HandCard.Count < 1)
                {
                    return SetReady(false);
                }

                if (Info.IsState(CardInfo.STATE.REST))
                {
                    return SetReady(false);
                }

                m_ExecTurn = state_info.Turn;
                return SetReady(true);

            }
            else
            {
                if (m_ExecTurn == state_info.Turn)
                {
                    return SetReady(false);
                }

                return true;
            }    
        }

        /// <summary>
        /// For a replayed log the hand index comes from Param[3]. For the player's own log the flow
        /// starts interactive (is_play true), and the index is captured later in HAND_DROP. A call
        /// outside NONE stops the skill and reports failure.
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                PlayLogInfo = log;

                bool is_play = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                if (!is_play)
                {
                    m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0547.SELECT_HAND_INDEX];
                }

                m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                m_HandToDrop.StartFlow(is_play);
                m_State = STATE.FADE;
                SetReady(false);

                return true;
            }

            Stop();
            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                // FadeIn is issued once, one Update before the hand-drop flow is first polled.
                case STATE.FADE:
                    Field.Instance.m_FieldUI.FadeIn();
                    m_State = STATE.HAND_DROP;
                    break;

                case STATE.HAND_DROP:
                    if( m_HandToDrop.UpdateFlow(Info, current_player) )
                    {
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_0547.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        Field.Instance.m_FieldUI.FadeOut();

                        // REST and MOVE are both set; the next state waits for MOVE to be cleared
                        // before continuing.
                        Card.Info.SetState(CardInfo.STATE.REST, true);
                        Card.Info.SetState(CardInfo.STATE.MOVE, true);
    
                        m_State = STATE.OWN_REST;
                    }
                    break;

                case STATE.OWN_REST:
                    if(Card.Info.IsState(CardInfo.STATE.MOVE))
                    {
                        // Returns early without changing state, so Update is polled again until
                        // the card's MOVE state is cleared.
                        return false;
                    }

                    // Only a hero card whose Color is "1" adds the LIFE_DAMAGE step (LIFE_DAMAGE =
                    // 1); any other color goes straight to EXEC.
                    if( current_player.HeroCard.Color == "1")
                    {
                        m_LifeDamage.StartFlow(LIFE_DAMAGE);
                        m_State = STATE.LIFE_DAMAGE;
                    }
                    else
                    {
                        m_State = STATE.EXEC;
                    }
                    break;

                case STATE.LIFE_DAMAGE:
                    if (m_LifeDamage.UpdateFlow(phase, Info, current_player, target_player))
                    {
                        m_State = STATE.EXEC;
                    }
                    break;

                case STATE.EXEC:
                    // Finishes only once the FadeOut started in HAND_DROP has ended; the state
                    // stays EXEC, so later calls also return true until Stop.
                    if (!Field.Instance.m_FieldUI.IsFadeActive())
                    {
                
                        ret = true;
                    }
                    break;
            }


            return ret;
        }

        /// <summary>
        /// Returning to NONE makes IsRunning false and lets IsExecute check its conditions again.
        /// </summary>
        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }

    }
}
