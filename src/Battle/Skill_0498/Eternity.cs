
/*
 * Defines a skill that only supplies a factory and reports SKILL_TYPE.ETERNITY; it adds no state
 * or logic of its own, so everything else it does comes from SkillBase.
 */
namespace Battle
{
	namespace Skill_0498
	{
		//=====================================================
		/// <summary>
		/// 不滅の
		/// </summary>
		public class Eternity : SkillBase
		{
			//=========================================================
			/// <summary>
			/// 生成
			/// </summary>
			public static SkillBase Create()
			{
				return new Eternity();
			}
			
			//=========================================================
			// SkillBase
			//=========================================================
			/// <summary>
			/// スキルタイプを返す
			/// </summary>
			public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ETERNITY; }
		}
	}
}
