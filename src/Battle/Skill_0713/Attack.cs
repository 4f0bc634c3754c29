/*
 * Create configures DefaultAttack to draw one card into the hand and add 5000 power, with no
 * target, through SetParam.
 */
using UnityEngine;

namespace Battle.Skill_0713
{
	//必殺
	//攻撃力が＋５０００され、1枚ドローする。
	public class Attack : DefaultAttack
	{
		private const int DRAW_PARAM = 1;	//指定枚数
		private const int POWER_UP_PARAM = 5000;

		public new static SkillBase Create()
		{
			Attack obj = new Attack();

			//DRAW_TYPE.HANDドローが手札
			obj.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);

			return (obj);
		}
	}
}
