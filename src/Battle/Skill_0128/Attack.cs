
namespace Battle.Skill_0128 {
	/// <summary>
	/// アタック時0128の実装
	/// </summary>
	public class Attack : DefaultAttack {
		/// <summary>
		/// ドローパラメータ
		/// </summary>
		private const int DRAW_PARAM = 1;
		/// <summary>
		/// パワー上昇値
		/// </summary>
		private const int POWER_UP_PARAM = 0;
		
		/// <summary>
		/// 生成
		/// </summary>
		/// <returns>生成したクラス</returns>
		public static SkillBase Create()
		{
			Attack instance = new Attack();
			// Draws 1 card into energy, with no power raise and no target.
			instance.SetParam( DRAW_PARAM, 0, TARGET_TYPE.NONE, 0, DRAW_TYPE.ENERGY );
			return instance;
		}
	}
}
