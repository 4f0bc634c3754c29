/*
 * Create configures DefaultQuickPlace with a cost-down parameter of 2 through SetParam.
 */
using UnityEngine;

namespace Battle.Skill_0706
{
	//配置
	public class QuickPlace : DefaultQuickPlace
	{
		private const int COST_DOWN_PARAM = 2;
		
		public new static SkillBase Create()
		{
			QuickPlace obj = new QuickPlace();
			obj.SetParam(COST_DOWN_PARAM);
			
			return (obj);
		}
	}
}
