/*
 * While this card is in its owner's hand and the owner's hero passes CardTable.IsFeatureOozaru,
 * lowers the card's Cost by one. IsExecute approves activation, Start applies the reduction once,
 * and IsExecute calls Stop to restore the cost when the card leaves the hand. m_IsExecute pairs
 * each decrement with exactly one increment through Stop or Reset.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0207
{
    /// <summary>
    /// 孫悟空(巨猿)のスキル.
    /// 手札にある間、コストを下げる.
    /// </summary>
    public class Eternity : SkillBase
    {
        /// <summary>
        /// 発動中フラグ.
        /// </summary>
        private bool m_IsExecute;
        /// <summary>
        /// エフェクト再生.
        /// </summary>
        private bool m_IsEffect;
        /// <summary>
        /// ステート情報.
        /// </summary>
        private StateInfo m_StateInfo = null;

        /// <summary>
        /// 生成.
        /// </summary>
        public static SkillBase Create()
        {
            return new Eternity();
        }

        /// <summary>
        /// スキルタイプを返す.
        /// </summary>
        /// <returns>The skill type.</returns>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ETERNITY;
        }

        /// <summary>
        /// エフェクト再生フラグ.
        /// </summary>
        public override bool IsPlayEffect()
        {
            return m_IsEffect;
        }

        /// <summary>
        /// スキルエフェクトの再生.
        /// </summary>
        public override void PlaySkillEffect()
        {
            if (m_IsEffect)
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Vector3.zero);
            }
        }

        /// <summary>
        /// スキルが動作中かを返す.
        /// </summary>
        /// <param name="current_player">カレントプレイヤー.</param>
        /// <param name="target_player">ターゲットプレイヤー.</param>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            return m_IsExecute;
        }
        
        /// <summary>
        /// スキルが実行可能かを返す.
        /// </summary>
        /// <param name="state_info">ステート情報.</param>
        /// <param name="current_player">カレントプレイヤー.</param>
        /// <param name="target_player">ターゲットプレイヤー.</param>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            m_IsEffect = false;
            m_StateInfo = state_info;

            // Once active, IsExecute only watches for the card leaving the hand and never approves
            // again, so the cost is reduced at most once.
            if(m_IsExecute)
            {
                if (Info.Position != CardInfo.POSITION.HAND)
                {
                    Stop();
                    m_IsExecute = false;
                }

                return false;
            }

            // 手札にいない.
            if (Info.Position != CardInfo.POSITION.HAND)
            {
                return false;
            }

            // ヒーローが大猿の特徴を持っていない.
            if (CardTable.IsFeatureOozaru(current_player.HeroCard.FeatureID) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 効果の開始.
        /// </summary>
        /// <param name="current_player">カレントプレイヤー.</param>
        /// <param name="target_player">ターゲットプレイヤー.</param>
        /// <param name="log">The log.</param>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (!m_IsExecute)
            {
                // The effect plays only when the player in the saved state info is this skill's
                // owner.
                m_IsEffect = m_StateInfo.PlayPlayerID == current_player.Info.ID;

                // Example: a cost of 4 becomes 3, and Stop later returns it to 4. IsUpdateParam is
                // set each time the value changes.
                Info.Cost--;
                Info.IsUpdateParam = true;
                m_IsExecute = true;
            }
            // Start never asks for Update passes, because the cost change takes effect here.
            return false;
        }

        /// <summary>
        /// スキルの停止.
        /// </summary>
        public override void Stop()
        {
            // Stop increments without checking. Its callers in IsExecute and Reset reach it only
            // while m_IsExecute is true.
            Info.Cost++;
            Info.IsUpdateParam = true;
            m_IsExecute = false;
        }

        /// <summary>
        /// スキルのリセット.
        /// </summary>
        public override void Reset()
        {
            if(m_IsExecute)
            {
                Stop();
            }

            // Calling Stop has already cleared this flag when it ran.
            m_IsExecute = false;
        }
    }
} // namespace Battle.Skill_0207
