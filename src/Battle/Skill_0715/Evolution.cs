/*
 * Evolution skill that configures DefaultEvolution with a life border of 3 and a draw count of 1,
 * in that argument order.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0715
{
	/// <summary>
	/// 進化時、ライフ3枚以下の場合：カードを1枚引く。
	/// </summary>
	public class Evolution : DefaultEvolution
	{
		private const int DRAW_NUM = 1;
		private const int LIFE_BORDER = 3;

		public static SkillBase Create()
		{
			Evolution evo = new Evolution();
			evo.SetParam(LIFE_BORDER, DRAW_NUM);
			return evo;
		}
	};
}
