/*
 * Sets up a level 0 pressure skill that targets TARGET instead of the default leader only.
 */
using UnityEngine;

namespace Battle.Skill_0030
{
	//「気功弾!!」のスキル処理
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
}
