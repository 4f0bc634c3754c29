/*
 * Configures two base skills from constants alone: Attack as a +5000 leader power-up with one hand
 * draw, and Evolution with a life border of 3 and a draw list of one card to hand followed by one
 * card to energy.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace Battle.Skill_0452 {
	// 攻撃：効果
	// 指定したカードにパワーアップ
	// ドローする。
	public class Attack: DefaultAttack {
		private const int DRAW_PARAM			= 1;
		private const int POWER_UP_PARAM		= 5000;

		public static SkillBase Create() {
			Attack inst = new Attack();
			inst.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
			return inst;
		}
    }
	
	// 進化：自分のライフが３枚以下の場合
	// カードを1枚引き、デッキから1枚をエナジーに置く。
	public class Evolution: DefaultEvolution {
		private const int LIFE_BORDER = 3;
		
		private static readonly DrawParam[] DRAW_PARAM = new DrawParam[] {
			new DrawParam(1, TYPE.HAND),
			new DrawParam(1, TYPE.ENERGY),
		};
		
		public static SkillBase Create() {
			Evolution inst = new Evolution();
			inst.SetParam(LIFE_BORDER, new List<DrawParam>(DRAW_PARAM));
			return inst;
		}
	}
}
