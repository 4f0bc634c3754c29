/*
 * Permanent skill that, the first time this card is a character on its owner's turn, gives it
 * CAN_ATTACK_ACTIVE and KO_DISABLED in a single Update. m_IsExecute is set in Start and never
 * cleared in this class, so each instance applies the states only once.
 */
namespace Battle.Skill_NA_0162
{
	public class Eternity : SkillBase
	{
		private bool m_IsExecute;

		public static SkillBase Create()
		{
			return new Eternity();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ETERNITY;
		}

		public override bool IsPlayEffect()
		{
			return true;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, base.Card.gameObject, base.Card.GetCardEffectRot(), 0f);
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			return this.Info.Position == CardInfo.POSITION.CHARACTER && base.IsCurrentTurn(state_info, current_player) && !this.m_IsExecute;
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			this.m_IsExecute = true;
			return true;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			this.Info.SetState(CardInfo.STATE.CAN_ATTACK_ACTIVE, true, true);
			this.Info.SetState(CardInfo.STATE.KO_DISABLED, true, true);
			return true;
		}
	}
}
