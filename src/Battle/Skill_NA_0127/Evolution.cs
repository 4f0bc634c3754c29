/*
 * Sets up the stock evolution behaviour with a life threshold of 4 and a draw count of 2, sent to
 * the hand; the class adds no logic of its own.
 */
using UnityEngine;

namespace Battle.Skill_NA_0127
{
	// 自分のライフが4以下
	// 自分のデッキからカード2枚めくり、手札に入れる。
	public class Evolution : DefaultEvolution
	{
		// --------------------------------------------------
		private const int DRAW_PARAM = 2;
		private const int LIFE_BORDER = 4;
		// --------------------------------------------------
		// コンストラクタ
		public Evolution()
		{
		}
		// インスタンス作成
		public static SkillBase Create()
		{
			Evolution inst = new Evolution();
			inst.SetParam(LIFE_BORDER, DRAW_PARAM, DefaultEvolution.TYPE.HAND);
			return inst;
		}
	}
}
