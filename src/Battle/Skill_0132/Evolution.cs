/*
 * Builds the evolution skill by passing a life border of 3, zero draws and TYPE.HAND to the
 * DefaultEvolution setup.
 */
using UnityEngine;

namespace Battle.Skill_0132
{
	//進化
	public class Evolution : DefaultEvolution
	{
		//ダイスからのドロー枚数
		private const int DRAW_NUM = 0;
		//ヘラクレスの体力
		private const int LIFE_BORDER = 3;
		
		
		static public SkillBase Create()
		{
			Evolution skill_base = new Evolution();
			skill_base.SetParam(LIFE_BORDER, DRAW_NUM, TYPE.HAND);
			
			return skill_base;
		}
	}
	
};
