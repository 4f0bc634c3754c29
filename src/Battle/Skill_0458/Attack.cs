/*
 * Configures DefaultAttack with no draw, a 9000 power parameter and no target restriction, then
 * gates it per attack. The color and energy checks run once for each attack that
 * IsExecuteAttackSkill accepts. m_IsAttackDone blocks re-checking after that first evaluation,
 * m_IsExecute marks an accepted attack, and Stop clears both before handing off to the base.
 */
using System;
using System.Linq;

namespace Battle.Skill_0458
{
    public class Attack : DefaultAttack
    {
        // ドロー枚数
        private const int DRAW_PARAM = 0;
        private const int POWER_UP_PARAM = 9000;
        private const int ENERGY_BORDER = 3;

        private bool m_IsAttackDone;                        // アタック終了済みか
        private bool m_IsExecute;                           // 実行中

        // 作成用
        public static SkillBase Create()
        {
            Attack skill = new Attack();
            skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE);
            return skill;
        }

        // スキル実行分岐
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_DefState == DEF_STATE.NONE && !m_IsAttackDone)
            {
                if (!IsExecuteAttackSkill(state_info, current_player))
                {
                    return false;
                }
                // Set before the color and energy checks, so a failed check is not retried during
                // the same attack. Example: a matching leader color with 2 energy cards fails the
                // check; with 3 or more the skill executes.
                m_IsAttackDone = true;

                // リーダーの色が条件に合わない時は実行しない
                if (current_player.HeroCard.Color != "2")
                {
                    return false;
                }

                // エネルギーが3枚未満なら実行しない
                if (current_player.EnergyCard.Count < ENERGY_BORDER)
                {
                    return false;
                }

                m_IsExecute = true;
                return true;
            }
            else if (m_DefState == DEF_STATE.NONE && m_IsExecute)
            {
                // When the attack was accepted and the base state is idle, the skill stops if
                // IsEffectExitPos holds and otherwise stays active.
                if (IsEffectExitPos(this.Info))
                {
                    Stop();
                    return false;
                }
                return true;
            }
            else
            {
                // Returns false while the owner's battle phase is over and the card has not left;
                // in that case the flags are kept.
                if (!IsCurrentBattlePhase(state_info, current_player) &&
                    !IsEffectExitPos(this.Info))
                {
                    return false;
                }
            }

            // Both flags are cleared only here, when the base state is NONE, which lets the next
            // attack run the checks again.
            if (m_DefState == DEF_STATE.NONE)
            {
                m_IsAttackDone = false;
                m_IsExecute = false;
                return false;
            }
            else
            {
                return true;
            }
        }

        // 期待値
        public override int ExpectationPower()
        {
            if (this.StateInfo.Phase == StateInfo.PHASE.BATTLE)
            {
                // Reads the owner's energy at call time, so the estimate follows the current
                // energy count rather than the count at trigger time.
                Player player = Field.Instance.GetPlayer(this.Info.PlayerID);
                if (player.EnergyCard.Count >= ENERGY_BORDER)
                {
                    // It only counts during the battle phase.
                    return POWER_UP_PARAM;
                }
            }
            return 0;
        }

        // 終わりの時の処理
        public override void Stop()
        {
            // Clears both flags first, so that after the base Stop the next attack runs the checks
            // again.
            m_IsAttackDone = false;
            m_IsExecute = false;
 	        base.Stop();
        }
    }
}
