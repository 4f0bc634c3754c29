/*
 * An ETERNITY-type skill that gives its card the BARRIER state once the card sits in the CHARACTER
 * position.
 */
namespace Battle.Skill_NA_0165
{
	/// <summary>
	/// バリア
	/// </summary>
	public class Barria : SkillBase
	{
		/// <summary>
		/// Set by Start and never cleared in this class, so IsExecute allows a single run per
		/// instance.
		/// </summary>
		private bool m_IsExecute;

		//永久宣言
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ETERNITY;
		}

		public static SkillBase Create()
		{
			return new Barria();
		}

		public Barria()
		{
		}

		public override bool IsPlayEffect()
		{
			return true;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(
				EffectManager.EFFECT.SKILL_EXEC,
				Card.gameObject,
				Card.GetCardEffectRot()
			);
		}

		public override bool IsExecute(
			StateInfo state_info,
			Player current_player,
			Player target_player
		)
		{
			if (Info.Position != CardInfo.POSITION.CHARACTER)
				return false;

			return !m_IsExecute;
		}

		public override bool Start(
			Player current_player,
			Player target_player,
			PlayLogInfo log
		)
		{
			m_IsExecute = true;

			return true;
		}

		public override bool Update(
			PhaseBase phase,
			Player current_player,
			Player target_player
		)
		{
			//バリアを付与
			Info.SetState(CardInfo.STATE.BARRIER, true);
			// Update finishes in one call, and IsUpdateParam flags the card info after the BARRIER
			// state is set.
			Info.IsUpdateParam = true;

			return true;
		}
	}
}
