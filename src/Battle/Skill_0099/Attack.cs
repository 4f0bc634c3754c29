/*
 * Sets up DefaultAttack with a draw of 1, POWER_UP_PARAM 5000, the LEADER target and the HAND draw
 * type, but overrides IsExecute so the draw count depends on energy cards. While idle, it runs the
 * base attack, prerequisite and target checks before choosing the count and storing state_info and
 * the player. Once active, it only requires IsCurrentBattlePhase to hold.
 */
#region UnityEngine
using UnityEngine;
#endregion

namespace Battle.Skill_0099
{
    public class Attack : DefaultAttack
    {
        private const int DRAW_PARAM        = 1;
        private const int DRAW_PARAM_UP     = 2;
        private const int POWER_UP_PARAM    = 5000;
        private const int ENERGY_BORDER     = 3;

        public Attack()
        {
        }

        public static SkillBase Create()
        {
            Attack skill = new Attack();
            skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, Battle.DefaultAttack.DRAW_TYPE.HAND);
            return skill;
        }
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// 状態：効果発動なし
			if (m_DefState == DEF_STATE.NONE)
			{
				// 自分のリーダーが攻撃しているか
				if (!IsExecuteAttackSkill(state_info, current_player))
				{
					return false;
				}

				// 前提条件が揃っているか
				if(!IsEnableSkill(current_player, target_player))
				{
					return false;
				}

				// 発動条件が揃っているか
				switch (m_TargetType)
				{
					case TARGET_TYPE.LEADER:
						if(!IsLeaderAttack(current_player, target_player))
						{
							return false;
						}
						break;
					case TARGET_TYPE.BATTLE:
						if (!IsBattleAttack(current_player, target_player))
						{
							return false;
						}
						break;
				}
				// Example: 3 or more energy cards sets m_DrawCard to DRAW_PARAM_UP, 2; 2 cards set
				// DRAW_PARAM, 1. The count is chosen again each time the idle skill qualifies.
				if (current_player.EnergyCard.Count >= ENERGY_BORDER)
				{
					m_DrawCard = DRAW_PARAM_UP;
				}
				else
				{
					m_DrawCard = DRAW_PARAM;
				}

				m_StateInfo = state_info;
				aip = current_player;
				
				return true;
			}
			// バトルフェイズか
			if (!IsCurrentBattlePhase(state_info, current_player, null))
			{
				return false;
			}
			return true;
		}
    }
}
