using UnityEngine;

namespace Battle
{
    /// <summary>
	/// 広場スキル初期化
    /// </summary>
    public class DefaultPlace : SkillBase
    {
		public DefaultPlace()
		{
		}
		/// <summary>
		/// スキルタイプ取得
		/// </summary>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.PLACE;
		}

		/// <summary>
		/// エフェクトを再生するか
		/// </summary>
		public override bool IsPlayEffect()
		{
			// Base placement skill. Both hooks return false here, so no effect plays unless a
			// subclass overrides them.
			return ( IsPlayEffectState() && IsSkillExecute() );
		}

		/// <summary>
		/// スキルエフェクト再生
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		/// <summary>
		/// エフェクト再生する状態か
		/// </summary>
		protected virtual bool IsPlayEffectState()
		{
			return ( false );
		}

		/// <summary>
		/// スキル実行できる状態か
		/// </summary>
		protected virtual bool IsSkillExecute()
		{
			return ( false );
		}
    }
}
