/*
 * Configures two base skills from constants alone: Attack as a +5000 leader power-up with one hand
 * draw, and Evolution with a life border of 4 and a draw count of 0.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0454 {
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
	
	// 進化：自分のライフが4枚以下の場合
	public class Evolution: DefaultEvolution {
		private const int DRAW_NUM = 0;
		private const int LIFE_BORDER = 4;
		
		public static SkillBase Create() {
			Evolution inst = new Evolution();
			inst.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);
			return inst;
		}
	}
}
