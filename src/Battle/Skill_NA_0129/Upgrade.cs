/*
 * Level-up skill onto the character named by TARGET_CHARA_ID, with cost entries "2" set to 3 and
 * "0" set to 2.
 */
namespace Battle.Skill_NA_0129
{
	// 孫悟空へのレベルアップ
	public class Upgrade : DefaultUpgrade
	{
		private const string TARGET_CHARA_ID = "孫悟空";
		public Upgrade()
		{
		}

		public static SkillBase Create()
		{
			Upgrade inst = new Upgrade();
			inst.SetCost("2",3);
			inst.SetCost("0",2);
			inst.SetTargetType( TARGET_TYPE.CHARA_ID);
			inst.SetTargetName( TARGET_CHARA_ID );
			return inst;
		}
	}
}
