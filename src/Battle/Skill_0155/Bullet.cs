/*
 * Runs a bullet skill that, once started, asks a DeckDrawToEnergy flow for DRAW_NUM cards. Start
 * moves the state from NONE to DRAW_ENERGY. Each Update then drives the flow until it reports
 * done, and the END state makes the following Update return true. Stop forces END and Reset
 * returns to NONE, the only state in which IsExecute accepts the skill again.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0155
{
    public class Bullet : DefaultBullet
    {
        private enum STATE
        {
            NONE,

            DRAW_ENERGY,

            END,
        }

        private const int DRAW_NUM = 1;

        /// <summary>
        /// Starts at NONE, the default enum value, so a fresh instance can pass IsExecute.
        /// </summary>
        private STATE m_State;

        private DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();

        public Bullet()
            : base()
        {

        }

        //-----------------------------------------------------------------------
        // 生成
        //-----------------------------------------------------------------------
        public static SkillBase Create()
        {
            return new Bullet();
        }

        protected override bool IsSkillExecute()
        {

            if (!IsBulletSkill(this.StateInfo))
            {
                return false;
            }

            return true;
        }

        protected override bool IsPlayEffectState()
        {
            // True only between Start and the Update in which the draw flow reports done.
            return m_State == STATE.DRAW_ENERGY;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {

            // Only a skill that has not started can execute; after Stop it stays at END and
            // returns false here until Reset.
            if (m_State == STATE.NONE)
            {
                if (!IsBulletSkill(state_info))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        //-----------------------------------------------------------------------
        // 実行開始
        //-----------------------------------------------------------------------
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if(m_State == STATE.NONE)
            {

                // Passes DRAW_NUM, which is 1, as the number of cards the flow handles.
                m_DeckDrawToEnergy.StartFlow(DRAW_NUM);
                m_State = STATE.DRAW_ENERGY;

                return true;
            }

            return false;
        }

        //-----------------------------------------------------------------------
        // 更新
        //-----------------------------------------------------------------------
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {

            bool is_end = false;

            switch (m_State)
            {
                case STATE.DRAW_ENERGY:
                    {   

                        if (m_DeckDrawToEnergy.UpdateFlow(phase, current_player, target_player))
                        {
                            // Completion is reported one Update later through the END case, not in
                            // the same call in which the flow finishes.
                            m_State = STATE.END;
                        }
                    }
                    break;

                case STATE.END:
                    {
                        is_end = true;
                    }
                    break;
            }

            return is_end;
        }

        //-----------------------------------------------------------------------
        // 中断
        //-----------------------------------------------------------------------
        public override void Stop()
        {
            // Jumps straight to END, so the next Update reports completion without driving the
            // flow any further.
            m_State = STATE.END;
        }

        //-----------------------------------------------------------------------
        // リセット
        //-----------------------------------------------------------------------
        public override void Reset()
        {
            m_State = STATE.NONE;
        }
    }
}
