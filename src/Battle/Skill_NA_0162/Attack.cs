/*
 * Leader-targeting attack that adds STRIKE_UP_PARAM to this card's Strike when its effect plays
 * and takes the same amount off in Stop, so those two calls have to stay paired.
 */
namespace Battle.Skill_NA_0162
{
	public class Attack : DefaultAttack
	{
		private const int STRIKE_UP_PARAM = 1;

		public static SkillBase Create()
		{
			Attack attack = new Attack();
			attack.SetParam(0, 0, DefaultAttack.TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND);
			return attack;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, base.Card.gameObject, base.Card.GetCardEffectRot(), 0f);
			this.CheckUpdateStrikeParam(this.aip, STRIKE_UP_PARAM);
			this.Info.Strike++;
			this.Info.IsUpdateParam = true;
		}

		public override void Stop()
		{
			this.CheckUpdateStrikeParam(this.aip, STRIKE_UP_PARAM);
			this.Info.Strike--;
			this.Info.IsUpdateParam = true;
			base.Stop();
		}

		/// <summary>
		/// Reports the same bonus ahead of the attack.
		/// </summary>
		public override int ExpectationStrike()
		{
			return STRIKE_UP_PARAM;
		}
	}
}
