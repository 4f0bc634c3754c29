/*
 * Provides an attack-time skill made entirely of DefaultAttack behaviour, configured to draw one
 * card into the hand and use a 5000 power value aimed at the leader.
 */
using UnityEngine;
using Battle;

//--------------------------------------------------------------------------------------
// ＜スキル概要＞
//  アタック時効果（DefaultAttackのパラメータ指定）
//--------------------------------------------------------------------------------------
namespace Battle.Skill_0288
{
    //--------------------------------------------------------------------------------------
    //  ＜Attackクラス＞ ：特定カードのスキル１種類分を実装
    //--------------------------------------------------------------------------------------
	public class Attack : Battle.DefaultAttack
	{
		// 定数
		private const int DRAW_PARAM	= 1; // ドロー枚数
		private const int POWER_UP_PARAM = 5000;	// パワーアップ値

		//--------------------------------------------------------------------------------------
		//  ＜Create＞ ：スキルクラス生成
		//  【戻り値】(SkillBase)           スキルクラスインスタンス
		//--------------------------------------------------------------------------------------
		new public static SkillBase Create()
		{
			Attack obj = new Attack();
			// The argument order follows DefaultAttack.SetParam: draw count, power value, target
			// type, 0, then draw destination.
			obj.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );
			
			return obj;
		}

	}	// Attackクラス
} // Battle.Skill_0288
