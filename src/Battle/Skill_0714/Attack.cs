/*
 * Builds a DefaultAttack skill with fixed parameters: Create passes a draw count of 1, an ATK rise
 * of 5000, target type NONE with 0, and DRAW_TYPE.HAND to SetParam, and no behaviour is added
 * beyond the base class.
 */
using UnityEngine;

using LitJson;

namespace Battle {
	namespace Skill_0714 {
		//=============================================================================
		/* 基本戦闘スキルクラス */
		//=============================================================================
		public class Attack : DefaultAttack {
			private const int DRAW_PARAM = 1;					// 引く枚数
			private const int POWER_UP_PARAM = 5000;	// 上昇ATK
																				//=============================================================================
																				/**
																				 * 初期化処理
																				 */
																				//=============================================================================
			public static SkillBase Create() {
				Attack ret = new Attack();
				ret.SetParam(DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.NONE, 0, DefaultAttack.DRAW_TYPE.HAND);
				return(ret);
			}
		}
	}
}
