/*
 * Adds 10000 field power for a player once ExtraKameExecute has armed the skill, and later takes
 * all of it back off. ExtraKameExecute sets the flag that IsExecute requires. Start records the
 * player and moves to UP_PARAM. Update applies the boost on its first call, then clears the flag
 * and finishes on its second call. After a boost has been applied, IsExecute calls Stop when
 * IsCurrentBattlePhase reports true, and Stop removes every boost counted since the last reset.
 */
using UnityEngine;

namespace Battle.Skill_0693
{
    public class Automatic2 : SkillBase
    {
        protected enum STATE
        {
            NONE,
            UP_PARAM,
            UP_WAITING,
        };

        const string TARGET_CARD_CHARAID = "クリリン";
        const int UP_PARAM = 10000;

        STATE m_State;
        Player m_CurrentPlayer;
        /// <summary>
        /// Counts the boosts applied since the last Stop. Stop multiplies it by UP_PARAM, so two
        /// applications are undone by a single 20000 power-down.
        /// </summary>
        int m_UpCnt;
        /// <summary>
        /// Set only by ExtraKameExecute and cleared when a boost cycle finishes, so each arming
        /// allows one trigger through IsExecute.
        /// </summary>
        bool m_IsExtraKameExec;

        public Automatic2()
        {
            
        }

        public void ExtraKameExecute()
        {
            m_IsExtraKameExec = true;
        }

        public static SkillBase Create()
        {
            return new Automatic2();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        public override bool IsPlayEffect()
        {
            // True only between Start and the first Update, because Update leaves UP_PARAM on its
            // first call.
            return m_State == STATE.UP_PARAM;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0.0f, 0.0f, 0.0f));
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // This check runs before the NONE test, so an applied boost is removed once
            // IsCurrentBattlePhase reports true; nothing triggers on that call.
            if(m_UpCnt > 0 && IsCurrentBattlePhase(state_info, current_player))
            {
                Stop();
                return false;
            }
            
            if(m_State == STATE.NONE)
            {
                if(!IsEnableSkill(current_player, target_player))
                {
                    return false;
                }
                if (!m_IsExtraKameExec)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;
            if (m_State == STATE.NONE)
            {
                m_State = STATE.UP_PARAM;
                return true;
            }

            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;
            switch (m_State)
            {
                case STATE.UP_PARAM:
                    // Each pass adds a fixed UP_PARAM and counts it, so Stop can remove the whole
                    // total at once.
                    CommonFieldPowerUp(m_CurrentPlayer, UP_PARAM);
                    m_UpCnt++;
                    m_State = STATE.UP_WAITING;
                    break;
                case STATE.UP_WAITING:
                    // Clearing the flag here means a later boost needs a fresh ExtraKameExecute
                    // call.
                    m_IsExtraKameExec = false;
                    m_State = STATE.NONE;
                    is_end = true;
                    break;
            }
            
            return is_end;
        }

        public override void Stop()
        {
            if(m_UpCnt > 0)
            {
                CommonFieldPowerDown(m_CurrentPlayer, UP_PARAM * m_UpCnt);
            }
            
            m_UpCnt = 0;
            m_State = STATE.NONE;
        }
    }

    public class ResetCoop : DefaultResetCoop
    {
        public static SkillBase Create()
        {
            return new ResetCoop();
        }
    }
}
