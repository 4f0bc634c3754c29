/*
 * Evolution skill built on DefaultEvolution. Create configures it through SetParam with
 * LIFE_BORDER 3, DRAW_NUM 1 and TYPE.HAND.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0115
{
	public class Evolution : DefaultEvolution
	{
		//----------------------------------------------
		// 定数定義
		//----------------------------------------------
		private const int DRAW_NUM					= 1;
		private const int LIFE_BORDER				= 3;

		/// <summary>
		/// 能力を生成
		/// </summary>
		public static new SkillBase Create()
		{
			Evolution skill		= new Evolution();
			skill.SetParam(LIFE_BORDER, DRAW_NUM, TYPE.HAND);
			return skill;
		}
	}
}
