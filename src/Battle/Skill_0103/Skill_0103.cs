/*
 * Configures an attack skill with draw 1 and no power gain, and a main-phase energy drop
 * activation with drop 1 and power 10000 ended by turn, both through base-class parameters.
 */
using UnityEngine;

namespace Battle.Skill_0103 {
	/**
	 * @brief アタック:04弾(クライン)
	 */
	public class Attack : DefaultAttack {
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 0;
		public Attack() {
			
		}
		public static SkillBase Create() {
			Attack _obj = new Attack();
			_obj.SetParam( DRAW_PARAM , POWER_UP_PARAM , TARGET_TYPE.LEADER , 0 , DRAW_TYPE.HAND );
			return _obj;
		}
	}	//class Attack

	/**
	 * @brief 起動:04弾(クライン)
	 */
	public class Activated : EnergyDropActivate {
		private const int DROP_NUM = 1;
		private const int POWER_UP_PARAM = 10000;
		
		public Activated() {
			
		}
		public static SkillBase Create() {
			Activated _obj = new Activated();
			_obj.SetParam( StateInfo.PHASE.MAIN , DROP_NUM , POWER_UP_PARAM , END_TYPE.TURN );
			return _obj;
		}
	}	//class Activated
}	//namespace Battle.Skill_0103
