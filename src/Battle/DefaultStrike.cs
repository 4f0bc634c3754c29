/*
 * Gives a card the STRIKE skill type and plays the standard activation effect on it; all other
 * behaviour comes from SkillBase.
 */
namespace Battle
{
	//-----------------------
	// スキル：ストライク
	//-----------------------
	public class DefaultStrike : SkillBase
	{
		//===========================================================
		// スキル情報
		//===========================================================

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.STRIKE;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot());
		}
	}
}
