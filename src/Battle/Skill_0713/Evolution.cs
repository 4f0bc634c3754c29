/*
 * Builds a DefaultEvolution skill with fixed parameters: Create passes a life border of 2, a draw
 * count of 1 and DefaultEvolution.TYPE.HAND to SetParam, and no behaviour is added beyond the base
 * class.
 */
using UnityEngine;

using LitJson;

namespace Battle {
	namespace Skill_0713{
		//=============================================================================
		/* 基本戦闘スキルクラス */
		//=============================================================================
		public class Evolution : DefaultEvolution {
			private const int DRAW_NUM = 1;		// 引く枚数
			private const int LIFE_BORDER = 2;		// ライフ境界値
			//=============================================================================
			/**
			 * 初期化処理
			 */
			//=============================================================================
			public static SkillBase Create() {
				Evolution ret = new Evolution();
				ret.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);
				return( ret );
			}
		}
	}
}
