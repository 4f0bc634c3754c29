namespace Battle.Skill_00040
{
	// クリティカル.
	public class Critical : DefaultCritical
	{
		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			// A critical skill with default behaviour.
			Critical t_skillBase = new Critical();
			return t_skillBase;
		}
	}
}
