namespace Battle.Skill_0001
{
	// アタック.
	public class Attack : DefaultAttack
	{
		/// <summary>
		/// ドロータイプ数.
		/// </summary>
		private const int DRAW_PARAM = 1;

		/// <summary>
		/// パワーアップ数.
		/// </summary>
		private const int POWER_UP_PARAM = 5000;

		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			// Each card number keeps its own namespace, so several files can all define a class
			// named Attack.
			Attack t_skillBase = new Attack();
			// Only the arguments differ between cards; this card passes the draw and power-up
			// constants and 0 for the fourth argument.
			t_skillBase.SetParam( DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND );
			return t_skillBase;
		}
	}

	// 進化スキル.
	public class Evolution : DefaultEvolution
	{
		/// <summary>
		/// ドロー数.
		/// </summary>
		private const int DRAW_NUM = 2;

		/// <summary>
		/// ライフ境界線.
		/// </summary>
		private const int LIFE_BORDER = 3;
		
		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			// The life border and draw count are this card's own settings for the shared evolution
			// behaviour.
			Evolution t_skillBase = new Evolution();
			t_skillBase.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);
			return t_skillBase;
		}
	}
}
