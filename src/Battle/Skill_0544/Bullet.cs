/*
 * Runs a bullet skill that draws one card and then adds 5000 battle power to the current player's
 * hero card. IsExecute arms the skill when a bullet skill fires, and Start begins the draw. Update
 * then steps through DECK_DRAW, UP_PARAM and END. The separate IsSkillExecute check, read by the
 * DefaultBullet base, also requires the hero card's SysID to match TARGET_SYS_ID. m_UpCnt counts
 * the raises in effect: IsPowerUpTarget reports the hero while it is above zero, and IsExecute
 * removes them all during the current battle phase.
 */
namespace Battle.Skill_0544
{
    /// <summary>
    /// _SKL_パワーの恵み白花_BATTLE移植
    /// </summary>
    public class Bullet : DefaultBullet
    {
        /// <summary>
        /// Compared with the SysID of the current player's hero card in IsSkillExecute.
        /// </summary>
        private readonly string TARGET_SYS_ID = "539"; //CH0254E_SR.xml
        private const int DRAW_NUM = 1;
        private const int POWER_UP_PARAM = 5000;

        private enum STATE
        {
            NONE,
            BULLET_PLACE,
            BULLET_EXEC,
            DECK_DRAW,
            UP_PARAM,
            END,
        };

        private STATE m_State;
        private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();

        private Player m_CurrentPlayer;
        private Player m_TargetPlayer;
        /// <summary>
        /// Number of 5000 raises still in effect on the hero card; PowerReset removes one per
        /// count.
        /// </summary>
        private int m_UpCnt;

        public static SkillBase Create()
        {
            Bullet is_skill = new Bullet();
            return is_skill;
        }

        /// <summary>
        /// Reads m_CurrentPlayer, which only Start sets, so it depends on Start having run before.
        /// </summary>
        protected override bool IsSkillExecute()
        {
            // バレットスキル以外はやらない
            if (IsBulletSkill(StateInfo) == false)
            {
                return (false);
            }

            if (m_CurrentPlayer.HeroCard.SysID != TARGET_SYS_ID)
            {
                return (false);
            }

            return (true);
        }

        protected override bool IsPlayEffectState()
        {
            return (m_State == STATE.DECK_DRAW);
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Runs on every call before the state checks, so a raise left from an earlier run is
            // removed even while the skill is idle.
            if (m_UpCnt > 0)
            {
                if (IsCurrentBattlePhase(state_info, current_player) != false)
                {
                    PowerReset();
                }
            }

            if (m_State == STATE.NONE)
            {
                if (IsBulletSkill(state_info) == false)
                {
                    return (false);
                }

                // The skill is armed as soon as a bullet skill fires; the hero check lives in
                // IsSkillExecute, not here.
                m_State = STATE.BULLET_EXEC;

                return (true);
            }
            else if (m_State == STATE.BULLET_EXEC)
            {
                return (true);
            }

            // バフは戦闘終了後に解除する
            return (false);
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;
            m_TargetPlayer = target_player;

            // Only an armed skill starts the draw, and unlike similar skills a failed Start does
            // not call Stop.
            if (m_State == STATE.BULLET_EXEC)
            {
                m_DeckDrawToHand.StartFlow(DRAW_NUM);

                m_State = STATE.DECK_DRAW;

                return (true);
            }

            return (false);
        }

        /// <summary>
        /// SkillBaseのUpdate
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            // NONE and BULLET_EXEC have no case here, so Update returns false in those states.
            switch (m_State)
            {
                case STATE.DECK_DRAW:
                    {
                        if (m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player) != false)
                        {
                            m_State = STATE.UP_PARAM;
                        }

                        break;
                    }

                case STATE.UP_PARAM:
                    {
                        //戦闘フェーズのパワーを加算する
                        BattleFieldPowerUp(StateInfo,
                            m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, m_CurrentPlayer.HeroCard.Card);
                        ++m_UpCnt;

                        m_State = STATE.END;
                        break;
                    }

                case STATE.END:
                    {
                        is_end = true;
                        break;
                    }
            }

            return (is_end);
        }

        public override void Stop()
        {
            // Stop moves to END rather than NONE and leaves the raise in place, so IsExecute
            // returns false until Reset sets NONE.
            m_State = STATE.END;
        }

        public override void Reset()
        {
            m_State = STATE.NONE;
        }

        /// <summary>
        /// Example: after one raise, the current player's hero card matches by UID and true is
        /// returned; after PowerReset sets the count to 0, every card returns false.
        /// </summary>
        public override bool IsPowerUpTarget(CardInfo info)
        {
            if (m_UpCnt > 0)
            {
                return (m_CurrentPlayer.HeroCard.UID == info.UID);
            }

            return (false);
        }

        private void PowerReset()
        {
            // Each counted raise is removed from the hero card as it is at that moment.
            for (int i = 0; i < m_UpCnt; ++i)
            {
                //戦闘フェーズのパワー値を元に戻す
                BattleFieldPowerDown(StateInfo,
                    m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, m_CurrentPlayer.HeroCard.Card);
            }

            m_UpCnt = 0;
        }

    }

}
