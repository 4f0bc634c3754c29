/*
 * Attack-time skill that raises the card's Strike by STRIKE_UP_PARAM (1) when its effect plays and
 * subtracts the same 1 in Stop, so each effect play must be matched by one Stop to leave Strike
 * where it began.
 */
using UnityEngine;

namespace Battle.Skill_NA_0050
{
	public class Attack : DefaultAttack
	{
		const int STRIKE_UP_PARAM = 1;

		public Attack()
		{
		}

		public static SkillBase Create()
		{
			Attack skill = new Attack();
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

		/// <summary>
		/// Reports the same 1 that PlaySkillEffect adds, so the predicted strike matches the strike
		/// that is applied.
		/// </summary>
		public override int ExpectationStrike()
		{
			return STRIKE_UP_PARAM;
		}
	}
}
