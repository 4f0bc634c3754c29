namespace Battle.Skill_NA_0121
{
	/// <summary>
	/// Block skill with the default behaviour only.
	/// </summary>
	public class Blocker : DefaultBlocker
	{
		//================================================================
		/*!	@brief		生成
		 *	@param[in]	なし
		 *	@return		スキルのインスタンス
		 */
		public static SkillBase Create()
		{
			return new Skill_NA_0121.Blocker();
		}
	}
}
