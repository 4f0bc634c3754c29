namespace Battle
{
	// The skills name the first Param index after the common skill entries (position, index,
	// skill index) in several ways; each of them is SkillBase.SKILL_PARAM.ADD_START.

	public static class SkillData
	{
		public const int SKILL_PARAM_NUM = (int)SkillBase.SKILL_PARAM.ADD_START;
	}

	public static class DefaultParam
	{
		public const int SELECT_CONT = (int)SkillBase.SKILL_PARAM.ADD_START;
	}

	public static class SkillParam
	{
		public enum PARAM_SUB
		{
			ADD0 = SkillBase.SKILL_PARAM.ADD_START,
		}
	}

	public enum BASE_PARAM
	{
		LAST = SkillBase.SKILL_PARAM.ADD_START,
	}

	public enum STATE_PARAM
	{
		SELECT_END = SkillBase.SKILL_PARAM.ADD_START,
	}
}
