/*
 * Defines two skills for one card. Eternity works as a continuous effect. IsExecute arms it on the
 * owner's turn, before the turn ends, while the opponent has no character cards. Start then
 * latches m_IsExecute and the acting player, Update passes 5000 to CommonFieldPowerUp on every
 * call, and Stop reverses it with CommonFieldPowerDown. Evolution only configures DefaultEvolution
 * with two constants.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0112
    {
        public class Eternity : SkillBase
        {
            /// <summary>
            /// Same amount is handed to CommonFieldPowerUp in Update and to CommonFieldPowerDown in
            /// Stop, so the value applied matches the value removed.
            /// </summary>
            private const int POWER_UP_PARAM = 5000;

            /// <summary>
            /// Player captured in Start; Update and Stop use it rather than their own parameters,
            /// so the power-down targets the same player as the power-up.
            /// </summary>
            private Player m_CurrentPlayer = null;

            /// <summary>
            /// True from Start until Stop; IsRunning reports it, and IsExecute uses it to choose
            /// between arming and watching.
            /// </summary>
            private bool m_IsExecute = false;
            private bool m_IsPlayEffect = false;

            public Eternity() {}

            public static SkillBase Create() {
                return new Skill_0112.Eternity();
            }

            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.ETERNITY;
            }

            public override bool IsPlayEffect()
            {
                return this.m_IsPlayEffect;
            }

            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0f, 0f, 0f), 0f);
            }

            public override bool IsRunning(Player current_player, Player target_player)
            {
                return m_IsExecute;
            }

            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // Arming branch: every condition, including an empty opposing character row, must
                // hold before true is returned.
                if( !m_IsExecute ){
                    if( IsEnableSkill(current_player, target_player) == false )   return false;
                    if( IsCurrentTurn(state_info, current_player) == false )      return false;
                    if( IsEndTurn(state_info) == true )                           return false;

                    if( target_player.CharacterCard.Count > 0 )                   return false;

                    this.m_IsPlayEffect = true;

                    return true;
                }
                else{
                    // While running, the effect ends once this card has evolved, the turn ends, or
                    // the opponent gains any character card; Stop undoes the field change before
                    // the flag is cleared.
                    if( this.Card.IsEvolution() == true || IsEndTurn(state_info) == true || target_player.CharacterCard.Count > 0 ){
                        Stop();
                        m_IsExecute = false;
                    }
                }

                return false;
            }

            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                m_IsExecute = true;
                this.m_CurrentPlayer = current_player;

                return true;
            }

            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool result = true;

                // Reapplied on each Update call with the player saved in Start; the result is
                // always true.
                CommonFieldPowerUp(this.m_CurrentPlayer, POWER_UP_PARAM);

                return result;
            }

            public override void Stop()
            {
                // Guard so that Stop, reached through Reset or IsExecute, only powers down after
                // Start has run.
                if( this.m_IsExecute ){
                    CommonFieldPowerDown(this.m_CurrentPlayer, POWER_UP_PARAM, null, false);

                    this.m_IsExecute = false;
                }
            }

            public override void Reset()
            {
                Stop();
            }
        }

        public class Evolution : DefaultEvolution
        {
            private const int DRAW_NUM = 1;
            private const int LIFE_BORDER = 3;

            public Evolution() {}

            public static SkillBase Create() {
                var skill = new Skill_0112.Evolution();

                // SetParam receives LIFE_BORDER (3) first and DRAW_NUM (1) second.
                skill.SetParam(LIFE_BORDER, DRAW_NUM);

                return skill;
            }
        }
    }
}
