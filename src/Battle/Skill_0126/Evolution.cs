using UnityEngine;
using Battle.Skill_0008;
using Battle.Skill_0029;

namespace Battle.Skill_0126
{
	/// <summary>
	/// 進化時0126の実装
	/// </summary>
	public class Evolution : DefaultEvolution
	{
		/// <summary>
		/// ドロー枚数
		/// </summary>
		public const int DRAW_NUM = 1;
		/// <summary>
		/// ライフ条件枚数
		/// </summary>
		public const int LIFE_BORDER = 3;
		
		/// <summary>
		/// 生成
		/// </summary>
		/// <returns>生成したスキルのインスタンス</returns>
	    public static SkillBase Create() {
			Evolution instance = new Evolution();
			// LIFE_BORDER (3) is the life threshold for the draw condition, and one card goes to
			// hand.
			instance.SetParam( LIFE_BORDER, DRAW_NUM, TYPE.HAND );
	        return instance;
	    }
	}
}
