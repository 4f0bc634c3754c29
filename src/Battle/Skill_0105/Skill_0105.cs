/*
 * Configures an attack with no power gain, reuses DefDropActivated from Skill_0104 with level
 * border 2, so opponent characters of cost 2 or lower can be dropped, and sets up an automatic
 * target-area drop aimed at TARGET_TYPE.BATTLE.
 */
using UnityEngine;

namespace Battle.Skill_0105 {
	/**
	 * @brief アタック:04弾(リコリス)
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
	 * @brief 起動:04弾(リコリス)
	 */
	public class Activated : Battle.Skill_0104.DefDropActivated {
		private const int LEVEL_BORDER = 2;
		
		public Activated() {
		}
		public static SkillBase Create() {
			Activated _obj = new Activated();
			_obj.SetParam( LEVEL_BORDER );
			return _obj;
		}
	}	//class Activated

	/**
	 * @brief 自動:04弾(リコリス)
	 */
	public class Automatic : DefaultTargetAreaDrop {
		
		public Automatic() {
			
		}
		
		public static SkillBase Create() {
			Automatic _obj = new Automatic();
			_obj.SetParam( TARGET_TYPE.BATTLE );
			return _obj;
		}
	}	//class Automatic
	
}	//namespace Battle.Skill_0105
