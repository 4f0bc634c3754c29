/*
 * Applies a cost reduction of 2 through DefaultCostDown whenever the opponent's life count exceeds
 * the owner's by at least LIFE_DIFF_BORDER.
 */
using UnityEngine;

namespace Battle.Skill_0609
{
	public class Eternity : DefaultCostDown
	{
		//----------------------------------
		// プロトタイプ形式
		//----------------------------------
		//【恒常】：相手のライフが自分よりも２以上ある場合、
		//        　相手のキャラ（またはキャラの復活）
		//　　　　　をプレイする時のコスト－２
		//
		//----------------------------------
		



		private const int LIFE_DIFF_BORDER	= 2;
		private const int COST_DOWN			= 2;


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
			//ライフの数を比較
			int cmp = target_player.LifeCard.Count - current_player.LifeCard.Count;
			// For example, 5 opponent lives against 3 gives 2 and triggers, while 4 against 3
			// gives 1 and does not; a larger own life count gives a negative value.
			if ( cmp < LIFE_DIFF_BORDER )
			{
				return false;
			}
			
			return true;
		}
	}
}
