/*
 * Factory for an automatic skill that reuses DefaultAttack, configured through SetParam with a
 * hand limit of 6, the SPARKING target type ending at turn end, the HAND_LIMIT draw type and a
 * sparking display limit of 7.
 */
using UnityEngine;

namespace Battle {
	namespace Skill_NA_0135 {
		public class Automatic : DefaultAttack {
			//-------------------------------------------------------------------------
			// 定数
			//-------------------------------------------------------------------------
			private const int HAND_LIMIT_NUM = 6;	// 手札の枚数制限
            private const int SPARKING_NUM = 7;     // スパーキング表示の枚数制限

			//-------------------------------------------------------------------------
			// static関数
			//-------------------------------------------------------------------------
			// カードインスタンスものを作る
			public static SkillBase Create()
			{
				Automatic skill = new Automatic();
				skill.SetParam(HAND_LIMIT_NUM, 0, TARGET_TYPE.SPARKING, END_TYPE.TURN_END, 0, DRAW_TYPE.HAND_LIMIT, SPARKING_NUM);
				return skill;
			}

		}
	}
}
