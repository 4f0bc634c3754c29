/*
 * Attack skill that raises power by 8000 through DefaultAttack. IsExecute checks its conditions
 * once per attack: the attack skill must be executable, the hero's Color must be "2", and the
 * player needs at least three energy cards. After a pass it stays active until IsEffectExitPos
 * reports the card's exit position, and then Stop clears both flags.
 */
using UnityEngine;

namespace Battle.Skill_0244
{
	public class Attack : DefaultAttack
	{
		const int DRAW_PARAM		= 0;
		const int POWER_UP_PARAM	= 8000;
		
		const int ENERGY_BORDER 	= 3;
		
		bool		m_IsAttackDone;
		bool		m_IsExecute;
		
		public Attack()
		{
		}
		
		public static SkillBase Create()
		{
			Attack attack = new Attack();
			attack.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE );
			return attack;
		}
		
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// m_IsAttackDone is set before the color and energy checks, so a failed check is not
			// retried until the flags are cleared again.
			if( m_DefState == DEF_STATE.NONE && m_IsAttackDone == false ) {
				
				if( IsExecuteAttackSkill( state_info, current_player ) == false ) {
					return false;
				}
				
				m_IsAttackDone = true;
				
				if( current_player.HeroCard.Color != "2" ) {
					return false;
				}
				
				if( current_player.EnergyCard.Count < ENERGY_BORDER ) {
					return false;
				}
				
				m_IsExecute = true;
				
				return true;
				
			} else if( m_DefState == DEF_STATE.NONE && m_IsExecute == true ) {
				
				//効果が有効な間
				if( IsEffectExitPos( Info ) == true ) {
					Stop();
					return false;
				}

				return true;
				
			} else {
				//無効な間、またはバトルフェイズではない場合
				if( IsCurrentBattlePhase( state_info, current_player ) == false && IsEffectExitPos( Info ) == false ) {
					return false;
				}

				// With DEF_STATE.NONE this branch is reached only when this attack's checks
				// already failed. Clearing both flags here lets the next attack run the checks
				// again.
				if( m_DefState == DEF_STATE.NONE ) {
					m_IsAttackDone = false;
					m_IsExecute = false;
					return false;
				}
			}
			
			return true;
		}
		
		public override void Stop()
		{
			m_IsAttackDone = false;
			m_IsExecute = false;
			
			base.Stop();
		}
		
		public override int ExpectationPower()
		{
			// Gives the 8000 bonus in the battle phase when the owner has three or more energy
			// cards, and 0 otherwise. For example, 3 energy cards give 8000 and 2 give 0.
			if( StateInfo.Phase == Battle.StateInfo.PHASE.BATTLE ) {
				
				Player current_player = Field.Instance.GetPlayer( Info.PlayerID );
				
				if( current_player.EnergyCard.Count >= ENERGY_BORDER ) {
					return POWER_UP_PARAM;
				}
			}
			
			return 0;
		}
	}
}
