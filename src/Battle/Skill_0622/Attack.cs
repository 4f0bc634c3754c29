/*
 * Creates the attack skill by configuring DefaultAttack to draw one card into the hand and apply a
 * power change of 5000 to the leader target at row 0; every other behavior is inherited unchanged.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_0622
	{
		public class Attack : DefaultAttack //アタックスキル
        {
			private const int DRAW_PARAM = 1; // デッキから1枚ドロー

            private const int POWER_UP_PARAM = 5000; // パワー増減値

            public Attack()
			{
			}

			static public SkillBase Create()
			{
				Attack ret = new Attack();
                
                // 基底クラスにパラメータを設定する
                ret.SetParam(
                    DRAW_PARAM,              // カードドロー枚数
                    POWER_UP_PARAM,          // パワー増減値
                    TARGET_TYPE.LEADER,      // 対象
                    0,                       // 左から何行目カードを対象とするか
                    DRAW_TYPE.HAND);         // ドロー先

				return ret;
			}

		}
    }
}
