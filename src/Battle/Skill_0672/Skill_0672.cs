using UnityEngine;

namespace Battle.Skill_0672
{
    /// <summary>
    /// スキル実装クラス(ドロップ:防御スキル自動で決着)
    /// </summary>
    public class Pressure : PressureDeffenseSkip
    {
        /// <summary>
        /// 生成
        /// </summary>
        /// <returns></returns>
        public static SkillBase Create()
        {
            return new Pressure();
        }
    }

	/// <summary>
	/// スキル実装クラス(ブロック)
	/// </summary>
	public class Barricade : DefaultBarricade
	{
		/// <summary>
		/// 生成
		/// </summary>
		/// <returns></returns>
		public static SkillBase Create()
		{
			var skill = new Barricade();
			// Barricade with parameter 1.
			skill.SetParam(1);
			return skill;
		}
	}
}
