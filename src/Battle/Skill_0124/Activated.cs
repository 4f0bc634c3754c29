/*
 * Defines a skill that takes all its behaviour from EnergyDropActivate and only supplies its
 * settings in Create.
 */
using UnityEngine;
//============================================================================
// スキル : エネルギーをドロップすることで、パワーを+5000
//============================================================================

namespace Battle.Skill_0124
{
	public class Activated : EnergyDropActivate
	{
		
		const int DROP_NUM		= 1;					// エネルギーをドロップする枚数
		const int POWER_UP_PARAM	= 5000;					// パワー上昇値
		//========================================================================
		// 生成
		//========================================================================
		public Activated()
		{
		}

		//========================================================================
		// 生成
		//========================================================================
		public static SkillBase Create()
		{
			Activated		activated	= new Activated();
			// Settings passed: the MAIN phase, DROP_NUM of 1, POWER_UP_PARAM of 5000,
			// END_TYPE.TURN and false. A bare constructor call skips SetParam.
			activated.SetParam( StateInfo.PHASE.MAIN, DROP_NUM, POWER_UP_PARAM, END_TYPE.TURN, false );
			return activated;
		}
	}
}
