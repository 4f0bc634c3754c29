/*
 * Runs a bullet skill that raises this card's power by 9000 through BattleFieldPowerUp, with
 * IsSkillExecute requiring the current player's hero Color to be "1". Start and Update move it
 * from BULLET_EXEC through UP_PARAM to END, counting each raise in m_UpCnt. IsExecute runs in
 * every state and undoes all counted raises once a current battle phase is reached or the card
 * leaves its effect position.
 */
using UnityEngine;

namespace Battle.Skill_0551
{
    public class Bullet : DefaultBullet
    {
        enum STATE
        {
            NONE,
            BULLET_PLACE,
            BULLET_EXEC,
            UP_PARAM,
            END,
        }

        const int POWER_UP_PARAM = 9000;

        STATE         m_State;
        Player        m_CurrentPlayer;
        Player        m_TargetPlayer;
        /// <summary>
        /// Number of 9000 raises applied and not yet undone; a non-zero value also makes
        /// IsPowerUpTarget report this card.
        /// </summary>
        int           m_UpCnt;

        public Bullet()
        {

        }

        public static SkillBase Create()
        {
            return new Bullet();
        }

        protected override bool IsSkillExecute()
        {
            if (!IsBulletSkill(StateInfo))
            {
                return false;
            }

            if( m_CurrentPlayer.HeroCard.Color != "1")
            {
                return false;
            }

            return true;
        }

        protected override bool IsPlayEffectState()
        {
            return m_State == STATE.UP_PARAM;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Runs before the state checks, so the cleanup also happens after the skill has
            // reached END.
            if (m_UpCnt > 0)
            {
                if (IsCurrentBattlePhase(state_info, current_player) || IsEffectExitPos(Info))
                {
                    PowerReset();
                }
            }

            if (m_State == STATE.NONE)
            {
                if (!IsBulletSkill(state_info))
                {
                    return false;
                }
                m_State = STATE.BULLET_EXEC;

                return true;
            }
            else if (m_State == STATE.BULLET_EXEC)
            {
                return true;
            }

            return false;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;
            m_TargetPlayer = target_player;

            if (m_State == STATE.BULLET_EXEC)
            {
                m_State = STATE.UP_PARAM;
                return true;
            }

            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch( m_State )
            {
                case STATE.UP_PARAM:

                    // Raises once per pass through UP_PARAM, then moves straight to END.
                    BattleFieldPowerUp(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, Card);
                    m_UpCnt++;
                    m_State = STATE.END;
                    break;

                case STATE.END:

                    ret = true;
                    break;
            }

            return ret;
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
        /// Only this skill's own card counts as a power-up target, and only while a raise is
        /// outstanding.
        /// </summary>
        public override bool IsPowerUpTarget(CardInfo info)
        {
            if(m_UpCnt > 0)
            {
                return (Card.Info.UID == info.UID);
            }

            return false;
        }

        /// <summary>
        /// Undoes each raise separately; with m_UpCnt 2 this makes two BattleFieldPowerDown calls
        /// of 9000, 18000 in all, and then the count returns to zero.
        /// </summary>
        private void PowerReset()
        {
            for (int i = 0; i < m_UpCnt; i++)
            {
                BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, Card, false);
            }
           
            m_UpCnt = 0;
        }
    }

}
