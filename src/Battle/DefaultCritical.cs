/*
 * Runs a critical skill that starts when IsExecutePreStrikeSkill allows it and stays running while
 * the current player's attack card is this card. Start only sets the running flag, and Update
 * reports done at once. While running, IsExecute never asks to start again. Once the attack card
 * is null or a different card, it calls Stop, so the skill can fire again later.
 */
using UnityEngine;

namespace Battle {
	public class DefaultCritical : SkillBase {

		//-------------------------------------------------------
		// メンバ変数
		//-------------------------------------------------------
		private bool m_IsRunning;

		//-------------------------------------------------------
		// メンバ関数
		//-------------------------------------------------------
		/// <summary>スキルタイプ取得</summary>
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.CRITICAL; }

		/// <summary>エフェクト再生</summary>
		public override void PlaySkillEffect() {
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject.transform.position, Card.GetCardEffectRot(), 1.0f, LayerMask.NameToLayer("BattleTop"), 0.0f );
		}

		/// <summary>エフェクトを再生するタイミングかどうか</summary>
		public override bool IsPlayEffect() { return true; }


		/// <summary>スキル発動条件</summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ) {
			// When idle, the decision rests entirely on the pre-strike check.
			if( !m_IsRunning ) {
				if( !IsExecutePreStrikeSkill(state_info, current_player, target_player ) ) {
					return false;
				}
				return true;
			}

			//実行中に攻撃カードが変わっていたら終了
			if( current_player.AttackCard != null && current_player.AttackCard.UID == Info.UID ) {//実行前と同じ場合はステータスを再設定しない
				return false;
			}
			Stop();
			return false;
		}

		/// <summary>現在のターンで発動中のスキルかどうか</summary>
		public override bool IsRunning( Player current_player, Player target_player ) {
			return m_IsRunning;
		}

		/// <summary>スキル開始</summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ) {
			// A second Start while running returns false and changes nothing.
			if( m_IsRunning ) {
				return false;
			}
			m_IsRunning = true;
			return true;
		}

		/// <summary>スキル処理の更新</summary>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player ) {
			// No per-frame work is needed, so completion is reported on the first call.
			bool ret = true;
			return ret;
		}

		/// <summary>スキル停止</summary>
		public override void Stop() {
			m_IsRunning = false;
		}

		/// <summary>戦闘シーンスキルのリセット処理</summary>
		public override void Reset() {
			Stop();
		}
	}
}
