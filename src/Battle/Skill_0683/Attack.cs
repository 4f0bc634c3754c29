/*
 * Attack skill set up with draw 1, power-up 4000, target type NONE and hand as the draw
 * destination. Before activation it runs the common attack checks. It also requires the player's
 * hero card to contain the character named by TARGET_CHARA_ID. Once active, its result depends on
 * the configured end type.
 */
using Battle;
using UnityEngine;

namespace Battle.Skill_0683
{
	public class Attack : DefaultAttack
	{
		private const int	DRAW_PARAM		= 1;
		private const int	POWER_UP_PARAM	= 4000;
		private readonly string TARGET_CHARA_ID = "魔人ブウ";

		public static SkillBase Create()
		{
			Attack entity = new Attack();
			entity.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND );
			return entity;
		}
		
		//====================================================================================
		//
		//	スキル発動条件判定
		//
		//------------------------------------------------------------------------------------
		//	aState_info		状態情報
		//	aCurrent_player	状態情報
		//	aTarget_player	状態情報
		//====================================================================================
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Not yet active: all activation conditions must pass before the state info and player
			// are stored.
			if( m_DefState == DEF_STATE.NONE )
			{
				if( IsExecuteAttackSkill( state_info, current_player ) == false ) return false;
				if( IsEnableSkill( current_player, target_player ) == false ) return false;
				switch( m_TargetType )
				{
				case TARGET_TYPE.LEADER:
					if( IsLeaderAttack( current_player, target_player ) == false ) return false;	// LEADER攻撃
					break;
				case TARGET_TYPE.BATTLE:
					if( IsBattleAttack( current_player, target_player ) == false ) return false;	// BATTLE攻撃
					break;
				}
				// Card-specific condition: CardTable must report that the hero card's CharaID
				// contains TARGET_CHARA_ID.
				if( CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID) == false ) return false;

				m_StateInfo		= state_info;
				aip		= current_player;				
				return true;
			}
			else
			{
				// Already active: false comes back only when the end-type check and
				// IsEffectExitPos both fail; any other combination returns true.
				switch( m_EndType )
				{
					case END_TYPE.BATTLE_END:
						if( IsCurrentBattlePhase( state_info, current_player ) == false ) if( IsEffectExitPos( Info ) == false ) return false;
						break;
					case END_TYPE.TURN_END:
						if( IsEndTurn( state_info ) == false ) if( IsEffectExitPos( Info ) == false ) return false;
						break;
				}
			}
			return true;
		}
	}
}
