/*
 * Defines a skill whose behaviour all comes from DefaultAttack, configured only in Create.
 */
using UnityEngine;
//============================================================================
// スキル : 対キャラバトルによる攻撃発生時、相手のパワーをー5000し、自分のデッキから1枚手札にする
//============================================================================

namespace Battle.Skill_0124
{
	public class Attack : DefaultAttack
	{
		const int DRAW_PARAM		= 1;					// ドローする枚数
		const int POWER_UP_PARAM	= 5000;					// パワー上昇値
		//========================================================================
		// 生成
		//========================================================================
		public Attack()
		{
		}
	
		//========================================================================
		// 生成
		//========================================================================
		public static SkillBase Create()
		{
			Attack			attack			= new Attack();
			// Settings passed: a draw count of 1, the value 5000 from POWER_UP_PARAM, target
			// LEADER, 0, and DRAW_TYPE.HAND. A bare constructor call skips SetParam.
			attack.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );
			return attack;
		}
	}
}
