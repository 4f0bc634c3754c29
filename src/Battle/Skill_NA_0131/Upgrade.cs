/*
 * Level-up skill onto the character named by TARGET_CHARA_ID, with one unit each of two cost
 * types.
 */
namespace Battle.Skill_NA_0131
{
	// 孫悟空・超サイヤ人
	public class Upgrade : DefaultUpgrade
	{
		private const string TARGET_CHARA_ID = "孫悟空";
		public Upgrade()
		{
		}

		public static SkillBase Create()
		{
			Upgrade inst = new Upgrade();
			inst.SetCost("2",1);		//アビリティ2
			inst.SetCost("0",1);		//ボム1
			inst.SetTargetType( TARGET_TYPE.CHARA_ID);
			inst.SetTargetName( TARGET_CHARA_ID );
			return inst;
		}
	}
}
