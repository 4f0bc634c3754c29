/*
 * Applies a cost reduction of 2 through DefaultCostDown, active only while the owner's leader is
 * red and the opponent has no characters on the field.
 */
using UnityEngine;

namespace Battle.Skill_0605
{
	public class Eternity : DefaultCostDown
	{
		//----------------------------------
		// プロトタイプ形式
		//----------------------------------
		//【恒常】:自分のリーダーが赤で、相手の場にキャラがいない時、キャラをプレイする時のコストー２
		//
		//----------------------------------
		



		private const int COST_DOWN		= 2;


		public Eternity()
		{
		}
		
		public static SkillBase Create()
		{
			Eternity aInstance	= new Eternity();
			aInstance.SetParam		( COST_DOWN );
			return aInstance;
		}

		
		protected override bool IsSkillTrigger( StateInfo state_info, Player current_player, Player target_player )
		{
			//赤単色か
			if ( current_player.HeroCard.Color != GameDefine.CARD_COLOR_RED )
			{
				return false;
			}
			
			//キャラカードが０枚
			if ( target_player.CharacterCard.Count > 0 )
			{
				return false;
			}
			
			return true;
		}
	}
}
