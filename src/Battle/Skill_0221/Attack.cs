/*
 * An attack skill built on DefaultAttack. Create configures it with POWER_UP_PARAM 4000, no draw
 * and no target type. It activates only when the owner's drop zone holds at least DROP_BORDER_NUM
 * cards that pass CardTable.IsFeatureSaiyajin. While the base state is UP, each Update adds 1
 * Strike before the base update runs. Stop takes 1 back only when the base state is UP_WAITING.
 * m_IsAttack keeps the skill from being tried again after a failed check.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0221
{
    /// <summary>
    /// 攻撃スキル処理.
    /// </summary>
    public class Attack : DefaultAttack
    {
        /// <summary>
		/// ドロー枚数.
		/// </summary>
		private const int DRAW_PARAM = 0;
        /// <summary>
        /// パワーアップ数値.
        /// </summary>
        private const int POWER_UP_PARAM = 4000;
        /// <summary>
        /// ストライクアップ数値.
        /// </summary>
        private const int STRIKE_UP_PARAM = 1;
        /// <summary>
        /// ドロップボーダー.
        /// </summary>
        private const int DROP_BORDER_NUM = 5;

        /// <summary>
        /// 攻撃フラグ.
        /// </summary>
        private bool m_IsAttack;

        /// <summary>
		/// キャラベースを生成する.
		/// </summary>
		/// <returns>キャラクターベースのインスタンス.</returns>
		public static SkillBase Create()
        {
            Attack skill = new Attack();
            skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
            return skill;
        }

        /// <summary>
        /// スキルが実行可能かを返す.
        /// </summary>
        /// <param name="state_info">ステート情報.</param>
        /// <param name="current_player">カレントプレイヤー.</param>
        /// <param name="target_player">ターゲットプレイヤー.</param>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // 準備中.
            if (m_DefState == DEF_STATE.NONE && m_IsAttack == false)
            {
                // m_IsAttack is set before the drop-zone count. If the count falls short, the flag
                // stays true, so later calls take the else branch. There, the first call that
                // passes the range check clears the flag and returns false, which reopens the
                // preparing branch.
                if (IsExecuteAttackSkill(state_info, current_player))
                {
                    // 攻撃フラグ.
                    m_IsAttack = true;
                    // ドロップゾーン判定.
                    if (!IsDropFeatureBorder(current_player, DROP_BORDER_NUM))
                    {
                        return false;
                    }
                    // With the border met, the flag is cleared straight away and the base attack
                    // flow takes over.
                    m_IsAttack = false;
                    return true;
                }
            }
            // 実行中.
            else
            {
                // 攻撃範囲のチェック.
                if (IsCurrentBattlePhase(state_info, current_player) || IsEffectExitPos(Info))
                {
                    if (m_IsAttack)
                    {
                        // 攻撃フラグを解除.
                        m_IsAttack = false;
                        // This call only clears a leftover failure flag and does not approve the
                        // skill.
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// スキルの更新.
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            switch (m_DefState)
            {
                case DEF_STATE.UP:
                    // 1 is added on every Update call made while m_DefState is UP.
                    Info.Strike += 1;
                    Info.IsUpdateParam = true;
                    break;
            }
            return base.Update(phase, current_player, target_player);
        }

        private bool IsDropFeatureBorder(Player current_player, int border)
        {
            // Counting stops at the border. With a border of 5, the fifth matching card returns
            // true without scanning the rest.
            int num = 0;

            // ドロップゾーンに「超サイヤ人」があるか.
            for (int i = 0; i < current_player.DropCard.Count; i++)
            {
                if (CardTable.IsFeatureSaiyajin(current_player.DropCard[i].FeatureID) == true)
                {
                    num++;
                    if (num >= border)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// スキルの停止.
        /// </summary>
        public override void Stop()
        {// 上昇待機中.
            // Only in UP_WAITING is one Strike removed and base Stop called. In any other state,
            // Stop leaves everything unchanged.
            if (m_DefState == DEF_STATE.UP_WAITING)
            {
                // インパクトを減らす.
                Info.Strike -= 1;
                Info.IsUpdateParam = true;
                m_IsAttack = false;
                base.Stop();
            }
        }
        public override void Reset()
        {
            // Reset follows the same rule as Stop, so it also does nothing outside UP_WAITING.
            Stop();
        }
    }
} // namespace Battle.Skill_0221
