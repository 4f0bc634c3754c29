/*
 * Closes out a turn. Init checks whether a skill must fire automatically at this point and, if so,
 * starts it so that Update plays it out first; otherwise Update goes straight to the clock step.
 * That step sets the current player's chess clock to the defense allotment, resets the target
 * player's clock and returns true, after which End sends the battle to the start phase.
 */
using UnityEngine;

namespace Battle
{
    public class PhaseEnd : PhaseBase
    {
        /// <summary>
        /// Cast to int by GetPhaseState, so AUTO_END_SKILL reads as 0 and END as 1.
        /// </summary>
        public enum STATE
        {
            AUTO_END_SKILL = 0,
            END,
        }

        private STATE m_State = STATE.AUTO_END_SKILL;
        private STATE m_NextState;
        private SkillFlow m_SkillFlow;

        public PhaseEnd() : base()
        {
            m_SkillFlow = new SkillFlow();
        }

        public override int GetPhaseState()
        {
            return (int)m_State;
        }

        override public bool Init(bool is_play_player)
        {
            base.Init(is_play_player);

            // END is the default; the skill check below may put AUTO_END_SKILL in front of it.
            m_State = STATE.END;
            m_NextPhase = StateInfo.PHASE.START;

            if (m_SkillFlow.CheckSkill(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
            {
                m_SkillFlow.AutoStart();
                m_NextState = m_State;
                m_State = STATE.AUTO_END_SKILL;
            }

            SetTelopText(string.Empty);
            return true;
        }

        /// <summary>
        /// falseの時処理続行、trueで終了して次のフェーズへ
        /// </summary>
        override public bool Update(bool next = false)
        {
            bool result = false;

            switch (m_State)
            {
                case STATE.AUTO_END_SKILL:
                    // このフェーズで強制発動になったスキルの演出を行い、演出完了後Updateから外れる
                    if (m_SkillFlow.Update(this) == true)
                    {
                        // The skill flow is ended only once its Update reports the presentation
                        // finished, and only then does the phase move to END.
                        m_SkillFlow.End();

                        m_State = STATE.END;
                    }
                    break;
                case STATE.END:
                    SingletonMonoBehaviour<ChessClock>.Instance.SetTime(m_CurrentPlayerType, Defines.DEFENSE_ALLOTTED_TIME);
                    SingletonMonoBehaviour<ChessClock>.Instance.ResetTime(m_TargetPlayerType);
                    result = true;
                    break;
            }

            return result;
        }

        public override StateInfo.PHASE End()
        {
            return m_NextPhase;
        }

        override public void Clear()
        {
            base.Clear();
        }

        protected override bool CheckTutorialDialog(int step)
        {
            return false;
        }

        protected override bool IsDetailDialogClose()
        {
            return true;
        }
    }
}
