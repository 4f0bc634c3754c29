/*
 * Three skills set up through their Create factories. The attack draws 1 and gives 5000 to the
 * leader, the pressure uses level 1 on TARGET, and the automatic skill uses the target-area drop
 * base with TARGET_TYPE.ALL instead of the leader only.
 */
using UnityEngine;

namespace Battle.Skill_0027
{
	//「リング・オブ・メビウス!!」のスキル処理
	public class Attack : DefaultAttack
	{
		//上昇するパワー値
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 5000;
		public Attack(){}

		public static SkillBase Create()
		{
			Attack attack = new Attack();
			attack.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
			return attack;
		}
	}

	//「集え!!メビウスのリング達!!」のスキル処理
	public class Pressure : DefaultPressure
	{
		private const int PRESSURE_LEVEL = 1;
		public Pressure(){}

		public static SkillBase Create()
		{
			Pressure pressure = new Pressure();
			//ディフォルトだとリーダーのみだけど変更
			pressure.SetParam(PRESSURE_LEVEL, TARGET_FLAG.TARGET);
			return pressure;
		}
	}

	//「輪廻のリングが7つ揃う頃……」のスキル処理
	public class Automatic : DefaultTargetAreaDrop
	{
		public Automatic(){}

		public static SkillBase Create()
		{
			Automatic automatic = new Automatic();
			//ディフォルトだとリーダーのみだけど変更
			automatic.SetParam(TARGET_TYPE.ALL);
			return automatic;
		}
	}
}
