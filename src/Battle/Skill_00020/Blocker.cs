namespace Battle.Skill_00020
{
	// ブロッカー.
	public class Blocker : DefaultBlocker
	{
		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			// A blocker with default behaviour and no parameters.
			Blocker t_skillBase = new Blocker();
			return t_skillBase;
		}
	}
}
