/*
 * Defines a skill whose behaviour all comes from DefaultEvolution, configured only in Create.
 */
using UnityEngine;
//============================================================================
// スキル : 自分のライフが３以下の場合にドローすると、カードを1枚ドローする
//============================================================================

namespace Battle.Skill_0124
{
	public class Evolution : DefaultEvolution
	{
		const int DRAW_NUM			= 1;													// ドロー枚数
		const int LIFE_BORDER		= 3;													// 判定条件
		//========================================================================
		// 生成
		//========================================================================
		public Evolution()
		{
		}
	
		//========================================================================
		// 生成
		//========================================================================
		public static SkillBase Create()
		{
			Evolution		evo	= new Evolution();
			// The argument order is the life border first, then the draw count (3, then 1),
			// followed by TYPE.HAND.
			evo.SetParam( LIFE_BORDER, DRAW_NUM, TYPE.HAND );
			return evo;
		}
	}
}
