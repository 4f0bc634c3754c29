/*
 * Attack-time skill that adds STRIKE_UP_PARAM (3) to the card's Strike when its effect plays and
 * subtracts the same 3 in Stop. Each effect play must therefore be matched by one Stop to leave
 * Strike unchanged, and ExpectationStrike reports that same 3.
 */
using UnityEngine;

namespace Battle.Skill_NA_0051
{
	public class QuadrupleStrike : DefaultAttack
	{
		const int STRIKE_UP_PARAM = 3;

		public QuadrupleStrike()
		{
		}

		public static SkillBase Create()
		{
			QuadrupleStrike skill = new QuadrupleStrike();
			skill.SetParam( 0, 0, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );
			return skill;
		}

		// スキルエフェクトを再生
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, Card.GetCardEffectRot() );

			CheckUpdateStrikeParam( aip, STRIKE_UP_PARAM );

			Info.Strike += STRIKE_UP_PARAM;
			Info.IsUpdateParam = true;
		}

		public override void Stop()
		{
			CheckUpdateStrikeParam( aip, STRIKE_UP_PARAM );

			Info.Strike -= STRIKE_UP_PARAM;
			Info.IsUpdateParam = true;

			base.Stop();
		}

		public override int ExpectationStrike()
		{
			return STRIKE_UP_PARAM;
		}
	}
}
