
/*
 * Makes the card strike twice by adding STRIKE_UP_PARAM to Info.Strike when the skill effect plays
 * and subtracting it again in Stop, on top of the DefaultAttack behaviour set up in Create.
 * Example: Strike 1 becomes 2 while the skill is active and returns to 1 after Stop.
 */
namespace Battle.Skill_NA_0110
{
	//----------------------------------------------------
	//	名称		:	ダブルストライク[２回攻撃]
	//	効果		:	このカードは２回攻撃カードになる
	//	選択方法	:	
	//	補足		:	リーダーを選択したカードは強制リーダーアタック
	//----------------------------------------------------
	public class DoubleStrike : DefaultAttack
	{
		private const int STRIKE_UP_PARAM = 1;

		// 生成
		public static SkillBase Create()
		{
			DoubleStrike skill = new DoubleStrike();
			// Configures DefaultAttack with TARGET_TYPE.LEADER and DRAW_TYPE.HAND; the other
			// arguments are zero.
			skill.SetParam(0,
							0,
							DefaultAttack.TARGET_TYPE.LEADER,
							0,
							DefaultAttack.DRAW_TYPE.HAND);
			return skill;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(
				EffectManager.EFFECT.SKILL_EXEC,
				Card.gameObject,
				Card.GetCardEffectRot());
			
			CheckUpdateStrikeParam(aip, STRIKE_UP_PARAM);
			Info.Strike += STRIKE_UP_PARAM;
			Info.IsUpdateParam = true;
		}

		// 途中停止
		public override void Stop()
		{
			CheckUpdateStrikeParam(aip, STRIKE_UP_PARAM);
			Info.Strike -= STRIKE_UP_PARAM;
			Info.IsUpdateParam = true;
			base.Stop();
		}
		
		// 期待値で扱う攻撃回数を教えてもらう
		public override int ExpectationStrike()
		{
			// Reports STRIKE_UP_PARAM as the strike count used for expectation values.
			return STRIKE_UP_PARAM;
		}
	}
}
