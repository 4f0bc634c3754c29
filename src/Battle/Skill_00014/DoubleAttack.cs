namespace Battle.Skill_00014
{
	// ダブルアタック.
	public class DoubleAttack : DefaultDoubleAttack
	{
		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			// No parameters are set; all behaviour comes from the base class.
			DoubleAttack t_skillBase = new DoubleAttack();
			return t_skillBase;
		}
	}
}
