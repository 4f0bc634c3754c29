/*
 * Attack skill on DefaultAttack with a draw parameter of 1 and no power-up. It activates on an
 * attack only when the hero card's color is "2" and the player holds at least three energy cards.
 * Once active it stays active until the card leaves through an effect exit, and both flags reset
 * when the attack state is back to none in a battle phase.
 */
using UnityEngine;
using System;
using Battle;

// Leisure Wear (1)
namespace Battle.Skill_0031
{
public class Attack : DefaultAttack
{
	private const int		DRAW_PARAM							= 1;
	
	private const int		POWER_UP_PARAM						= 0;

	private const int		ENERGY_BORDER						= 3;

	private bool	m_IsAttackDone;
	private bool	m_IsExecute;
	
	public static SkillBase Create()
	{
		Attack attack = new Attack();
		attack.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0 );
		return attack;
	}

	public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
	{
		if( m_DefState == DEF_STATE.NONE && m_IsAttackDone == false ){
			if( IsExecuteAttackSkill( state_info, current_player ) == false ){
				return false;
			}
			// Latched before the color and energy checks, so a failed check is not retried until
			// the flags reset; e.g. with two energy cards, 2 < 3 fails and the attack goes on
			// without the skill.
			m_IsAttackDone = true;
			if( current_player.HeroCard.Color != "2" ){
				return false;
			}
			if( current_player.EnergyCard.Count < ENERGY_BORDER ){
				return false;
			}
			m_IsExecute = true;
			return true;
		}
		else if( m_DefState == DEF_STATE.NONE && m_IsExecute == true ){
			// アタック確定後、退場した場合は実行フラグをクリアっ！
			if( IsEffectExitPos( Info ) ){
				Stop();
				return false;
			}
			return true;
		}

		// アタックが終了で次のバトルフェイズへ
		if( IsCurrentBattlePhase( state_info, current_player ) == false ){
			return false;
		}
		if( m_DefState == DEF_STATE.NONE ){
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
