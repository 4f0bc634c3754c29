/*
 * Serves as the base for counter skills: it reports the COUNTER skill type and fires whenever
 * IsEnableSkill passes. IsPlayEffect is always false. Subclasses override GetCounterType and
 * IsExecuteTiming, which default to ATTACK and false.
 */
using UnityEngine;

namespace Battle {
	public class DefaultCounterBase : SkillBase {

		/// <summary>カウンター系タイプ</summary>
		public enum COUNTER_TYPE {
			ATTACK,				// 攻撃カウンター
			BATTLE_CARD_ATTACK,	// 戦闘カードが行う攻撃カウンター
			APPEAR,				// 場に出現した時のカウンター
			COUNTER,			//カウンターカウンター
		}

		public DefaultCounterBase() { }

		/// <summary>カウンタータイプ取得</summary>
		public virtual COUNTER_TYPE GetCounterType() { return COUNTER_TYPE.ATTACK; }

		/// <summary>スキルタイプ取得</summary>
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.COUNTER; }

		/// <summary>エフェクト再生</summary>
		public override void PlaySkillEffect() {
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f );
		}

		/// <summary>エフェクトを再生するタイミングかどうか</summary>
		public override bool IsPlayEffect() { return false; }

		/// <summary>スキル発動条件</summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ) {
			// No phase or position checks are made here; only IsEnableSkill decides.
			if( !IsEnableSkill( current_player, target_player ) ) {
				return false;
			}
			return true;
		}

		/// <summary>カウンター発動条件</summary>
		public virtual bool IsExecuteTiming() { return false; }
	}
}
