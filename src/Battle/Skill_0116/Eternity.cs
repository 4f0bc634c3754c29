/*
 * Applies CommonFieldPowerUp with POWER_UP_PARAM (5000) while active and removes the same amount
 * through Stop. IsExecute allows activation on the player's own turn before turn end. Start stores
 * the player and marks the skill active, and Update applies the power. When IsExecute later sees
 * turn end, it calls Stop. The stored player, not the one passed to Update, is the one powered up
 * and down.
 */
using UnityEngine;

namespace Battle.Skill_0116
{
    public class Eternity : SkillBase
    {
        //----------------------------------------------
        // 定数定義
        //----------------------------------------------
        private const int				POWER_UP_PARAM			= 5000;

        //----------------------------------------------
        // 変数定義
        //----------------------------------------------
        private bool					m_IsExecute;
        /// <summary>
        /// Set in Start and used by both Update and Stop, so the power change is undone on the same
        /// player it was applied to.
        /// </summary>
        private Player                  m_CurrentPlayer;

        /// <summary>
        /// 能力を生成
        /// </summary>
        public static SkillBase Create()
        {
            return new Eternity();
        }

        /// <summary>
        /// 能力の種類取得
        /// </summary>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ETERNITY;
        }

        /// <summary>
        /// エフェクトが再生中かを取得する
        /// </summary>
        public override bool IsPlayEffect()
        {
            return m_IsExecute;
        }

        /// <summary>
        /// 能力エフェクトを再生する
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0.0f, 0.0f, 0.0f));
        }

        /// <summary>
        /// 能力が実行可能か
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // While active, IsExecute always returns false. At turn end it calls Stop, which
            // powers down and clears m_IsExecute.
            if (m_IsExecute)
            {
                if (IsEndTurn(state_info))
                {
                    Stop();
                    m_IsExecute = false;
                }
                return false;
            }
            else
            {
                if (!IsEnableSkill(current_player, target_player))  return false;
                if (IsEndTurn(state_info))                          return false;
                return IsCurrentTurn(state_info, current_player);
            }
        }

        /// <summary>
        /// 能力を開始する
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            // A second Start while already active returns false and leaves the flag unchanged.
            if (!m_IsExecute)
            {
                m_IsExecute = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
			// Update finishes in a single call and returns true every time.
			bool is_result					= true;

            CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM);

            return is_result;
        }

        /// <summary>
        /// 能力を止める
        /// </summary>
        public override void Stop()
        {
            CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM);

            m_IsExecute = false;
        }
    }
}
