/*
 * Builds an upgrade skill on DefaultUpgrade with two cost entries of count 1 and a fixed target
 * name.
 */
namespace Battle.Skill_00044
{
	// アップグレード.
	public class Upgrade : DefaultUpgrade
	{
		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			Upgrade t_skillBase = new Upgrade();
			t_skillBase.SetCost( "1", 1 );
			t_skillBase.SetCost( "0", 1 );
			t_skillBase.SetTargetName( "ベジータ" );
			return t_skillBase;
		}
	}
}
