/*
 * Three skills, each set up only by its Create factory on a default base. The attack draws 1 and
 * gives 5000 to the leader, the pressure at level 0 targets TARGET instead of the leader only, and
 * the evolution triggers at life 3 and draws 1 to hand.
 */
using UnityEngine;

namespace Battle.Skill_0026
{
	//「気円斬!!」のスキル処理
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

	//「気円波!!」のスキル処理
	public class Pressure : DefaultPressure
	{
		private const int PRESSURE_LEVEL = 0;
		public Pressure(){}

		public static SkillBase Create()
		{
			Pressure pressure = new Pressure();
			//ディフォルトだとリーダーのみだけど変更
			pressure.SetParam(PRESSURE_LEVEL, TARGET_FLAG.TARGET);
			return pressure;
		}
	}

	//「尻尾を直して出直してこい!!」のスキル処理
	public class Evolution : DefaultEvolution
	{
		//進化で引くカード数
		private const int DRAW_NUM = 1;
		//発動するライフ値
		private const int LIFE_BORDER = 3;
		public Evolution(){}

		public static SkillBase Create()
		{
			Evolution evolution = new Evolution();
			// The life value, 3, is passed first and the draw count, 1, second.
			evolution.SetParam(LIFE_BORDER, DRAW_NUM, TYPE.HAND);
			return evolution;
		}
	}
}
