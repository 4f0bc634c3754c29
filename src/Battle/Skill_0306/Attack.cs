/*
 * Configures a DefaultAttack with the constants below and overrides IsExecute as a small flag
 * machine. With m_DefState 0, the first passing attack check sets m_IsAttackDone and fires only
 * when the current player has at least three characters, storing the state info and player. While
 * firing it keeps returning true until IsEffectExitPos is true for the card, then stops. Stop
 * clears both flags before the base stop.
 */
using UnityEngine;
using Battle;

namespace Battle
{
	namespace Skill_0306
	{
		public class Attack : DefaultAttack
		{
			private const int DRAW_PARAM = 0;
			private const int POWER_UP_PARAM = 10000;

			public static SkillBase Create()
			{
				Attack instance = new Attack();
				instance.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
				return instance;
			}

			private bool m_IsAttackDone = false;
			private bool m_IsExecute = false;

			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				if (m_DefState == 0 && !m_IsAttackDone)
				{
					if (!IsExecuteAttackSkill(state_info, current_player))
					{
						return false;
					}

					if (!IsEnableSkill(current_player,target_player))
					{
						return false;
					}

					switch (m_TargetType)
					{
						case TARGET_TYPE.LEADER:
							if (!IsLeaderAttack(current_player, target_player))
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

					m_IsAttackDone = true;
					if (current_player.CharacterCard.Count < 3)
					{//3枚未満ならドロー出来ない
						return false;
					}
					m_IsExecute = true; m_StateInfo = state_info; aip = current_player;
					return true;
				}
				if (m_DefState == 0 && m_IsExecute)
				{
					if (IsEffectExitPos(Info))
					{
						Stop();
						return false;
					}
					return true;
				}

				// Outside the current battle phase the flags stay as they are unless the card is
				// at its exit position; otherwise m_DefState 0 clears them so the next call checks
				// the attack again, and any other m_DefState returns true.
				if (!IsCurrentBattlePhase(state_info, current_player) && !IsEffectExitPos(Info))
				{
					return false;
				}
				if (m_DefState == 0)
				{
					m_IsAttackDone = false;
					m_IsExecute = false;
					return false;
				}
				return true;
			}

			public override void Stop()
			{
				m_IsAttackDone = false;
				m_IsExecute = false;
				base.Stop();
			}
		}
	}
}
