/*
 * Base for bullet skills: the execution effect plays only when both hooks return true, and both
 * return false here.
 */
namespace Battle
{
	/// <summary>
	/// スキル効果　バレット
	/// </summary>
	public class DefaultBullet : SkillBase
	{
		/// <summary>
		/// スキル種別取得
		/// </summary>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.BULLET;
		}

		/// <summary>
		/// スキル効果演出再生
		/// </summary>
		/// <returns></returns>
		public override bool IsPlayEffect()
		{
			return IsPlayEffectState() && IsSkillExecute();
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}

		/// <summary>
		/// Subclasses override these two hooks to enable the effect.
		/// </summary>
		protected virtual bool IsPlayEffectState()
		{
			return false;
		}

		protected virtual bool IsSkillExecute()
		{
			return false;
		}
	}
}
