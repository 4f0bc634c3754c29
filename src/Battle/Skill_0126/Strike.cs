using UnityEngine;
using Battle.Skill_0028;

namespace Battle.Skill_0126 {
	/// <summary>
	/// ストライク0126の実装
	/// </summary>
	public class Strike : BaseStrike {
		/// <summary>
		/// ドロー枚数
		/// </summary>
		private const int DRAW_NUM = 1;
		
		/// <summary>
		/// 生成
		/// </summary>
		/// <returns>生成したスキルのインスタンス</returns>
	    public static SkillBase Create() {
			Strike instance = new Strike();
			// Draws DRAW_NUM (1) card; all the rest of the behaviour comes from BaseStrike.
			instance.SetParam( DRAW_NUM );
	        return instance;
	    }
	}
}
