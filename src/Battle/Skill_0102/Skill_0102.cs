/*
 * Configures three skills purely through base-class parameters: an attack with draw 1 and power
 * 5000, a main-phase energy drop activation with drop 1 and power 5000 ended by turn, and an
 * evolution with life border 3 and draw 1 to hand.
 */
using UnityEngine;

namespace Battle.Skill_0102 {
	/**
	 * @brief アタック:04弾(リーファ)
	 */
	public class Attack : DefaultAttack {
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 5000;
		public Attack() {
			
		}
		public static SkillBase Create() {
			Attack _obj = new Attack();
			_obj.SetParam( DRAW_PARAM , POWER_UP_PARAM , TARGET_TYPE.LEADER , 0 , DRAW_TYPE.HAND );
			return _obj;
		}
	}	//class Attack

	/**
	 * @brief 起動:04弾(リーファ)
	 */
	public class Activated : EnergyDropActivate {
		private const int DROP_NUM = 1;
		private const int POWER_UP_PARAM = 5000;
		
		public Activated() {
			
		}
		public static SkillBase Create() {
			Activated _obj = new Activated();
			// END_TYPE.TURN is passed so the base class ends the effect by turn.
			_obj.SetParam( StateInfo.PHASE.MAIN , DROP_NUM , POWER_UP_PARAM , END_TYPE.TURN );
			return _obj;
		}
	}	//class Activated
	
	/**
	 * @brief 進化:04弾(リーファ)
	 */
	public class Evolution : DefaultEvolution {
		private const int DRAW_NUM = 1;
		private const int LIFE_BORDER = 3;
		
		public Evolution() {
			
		}
		
		public static SkillBase Create() {
			Evolution _obj = new Evolution();
			_obj.SetParam( LIFE_BORDER , DRAW_NUM , TYPE.HAND );
			return _obj;
		}
	}	//class Evolution
}	//namespace Battle.Skill_0102
