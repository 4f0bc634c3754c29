/*
 * Create builds a DefaultAttack that draws 1 card to hand and gives the LEADER target a 5000
 * power-up.
 */
namespace Battle
{
    namespace Skill_0294
    {
		// 【DS-VS01】こころを合わせて闘おう(Sec.17)
		public class Attack : DefaultAttack
		{
			private const int DRAW_PARAM = 1;
			private const int POWER_UP_PARAM = 5000;

			//	生成
			public static SkillBase Create()
			{
				Attack skill = new Attack();
				skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
				return skill;
			}
		}
	}
}
