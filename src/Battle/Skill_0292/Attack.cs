/*
 * Attack skill built on DefaultAttack. Create configures it through SetParam with a draw count of
 * 1, a power of 5000, a LEADER target, 0, and DRAW_TYPE.HAND.
 */
using UnityEngine;

namespace Battle.Skill_0292
{
	// 0292アタックスキル
	public class Attack : DefaultAttack
	{
		/*------------------------------------------------------------------------*/
		// 定数
		/*------------------------------------------------------------------------*/
		private const int DRAW_PARAM = 1;			// ドロー枚数
		private const int POWER_UP_PARAM = 5000;	// パワーアップ力

		/*------------------------------------------------------------------------*/
		// メンバ関数
		/*------------------------------------------------------------------------*/
		// コンストラクタ
		public Attack()
		{
		}

		public static SkillBase Create()
		{
			Attack instance = new Attack();

			// Every instance gets this configuration as soon as it is created.
			instance.SetParam( DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );

			return instance;
		}

	}
}
