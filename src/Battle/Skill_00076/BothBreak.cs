namespace Battle.Skill_00076
{
	// ボース処理同時破壊.
	public class BothBreak : DefaultBothBreak
	{
		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			// Breaks both at once with default behaviour.
			BothBreak t_skillBase = new BothBreak();
			return t_skillBase;
		}
	}
}
