/*
 * Lowers the cost of a card in hand while a trigger condition holds, and restores it when the
 * trigger ends or the card leaves the hand. IsExecute is polled each time; Start applies the
 * reduction once, guarded by m_IsExecute, and Stop adds the same amounts back. The trigger is
 * false here, so a subclass must override IsSkillTrigger and supply the amounts through SetParam.
 */
using UnityEngine;

namespace Battle {
	/// <summary>デフォルトのコスト場ダウン</summary>
	public class DefaultCostDown : SkillBase {
		/// <summary>
		/// True while the reduction is applied; it keeps Start from subtracting twice and Reset
		/// from restoring when nothing was taken.
		/// </summary>
		protected bool m_IsExecute;
		/// <summary>
		/// Set only by Start, and only for the playing player; every IsExecute poll clears it, so
		/// the effect shows just once.
		/// </summary>
		protected bool m_IsEffect;
		protected CardInfo.CostInfo m_CostDownParam;

		protected void SetParam( int cost_down_param) {
		}

		protected void SetParam(CardInfo.CostInfo cost_down_param) {
			m_CostDownParam = cost_down_param;
		}

		/// <summary>スキル発動のタイミングか</summary>
		protected virtual bool IsSkillTrigger( StateInfo state_info, Player current_player, Player target_player ) {
			return false;
		}

		/// <summary>スキルタイプ取得</summary>
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ETERNITY; }

		/// <summary>エフェクトを再生するタイミングかどうか</summary>
		public override bool IsPlayEffect() {
			return m_IsEffect;
		}

		/// <summary>エフェクトの再生</summary>
		public override void PlaySkillEffect() {
			if(m_IsEffect ){
				EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0.0f, 0.0f, 0.0f), 0.0f );
			}
		}

		/// <summary>このスキルが発動中かどうか</summary>
		public override bool IsRunning( Player current_player, Player target_player ) {
			return m_IsExecute;
		}

		/// <summary>スキル発動条件</summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ) {
			// The trigger is read before the effect flag is cleared; the running branch below uses
			// it to decide whether to undo the reduction.
			bool ret = IsSkillTrigger( state_info, current_player, target_player );
			m_IsEffect = false;
			if( m_IsExecute ) {
				// Undoes the reduction when the trigger ends or the card leaves the hand; while
				// applied, this method never asks to start again.
				if( !ret || Info.Position != CardInfo.POSITION.HAND ) {
					Stop();
					m_IsExecute = false;
				}
				return false;
			} else {
				if( Info.Position != CardInfo.POSITION.HAND ) {
					return false;
				}
				if( !ret ) {
					return false;
				}
				return true;
			}
		}

		/// <summary>スキル開始</summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ) {
			if( !m_IsExecute ) {
				m_IsEffect = this.StateInfo.PlayPlayerID == current_player.Info.ID;
				// Example: cost 5 with FreeCost 2 becomes 3, and colour "1" at 2 with an amount of
				// 1 becomes 1. Stop adds the same values back, so m_CostDownParam must not change
				// between Start and Stop. Start always returns false.
				Info.Cost				-= m_CostDownParam.FreeCost;
				Info.CostColor.Set( "0", Info.CostColor.Get( "0" ) - m_CostDownParam.Get( "0" ) );
				Info.CostColor.Set( "1", Info.CostColor.Get( "1" ) - m_CostDownParam.Get( "1" ) );
				Info.CostColor.Set( "2", Info.CostColor.Get( "2" ) - m_CostDownParam.Get( "2" ) );
				Info.CostColor.Set( "3", Info.CostColor.Get( "3" ) - m_CostDownParam.Get( "3" ) );
				Info.CostColor.Set( "4", Info.CostColor.Get( "4" ) - m_CostDownParam.Get( "4" ) );
				Info.IsUpdateParam = true;
				m_IsExecute = true;
			}
			return false;
		}

		/// <summary>スキル終了</summary>
		public override void Stop() {
			// Adds back without checking m_IsExecute; Reset checks it first, so it only restores
			// when a reduction is applied.
			Info.Cost				+= m_CostDownParam.FreeCost;
			Info.CostColor.Set( "0", Info.CostColor.Get( "0" ) + m_CostDownParam.Get( "0" ) );
			Info.CostColor.Set( "1", Info.CostColor.Get( "1" ) + m_CostDownParam.Get( "1" ) );
			Info.CostColor.Set( "2", Info.CostColor.Get( "2" ) + m_CostDownParam.Get( "2" ) );
			Info.CostColor.Set( "3", Info.CostColor.Get( "3" ) + m_CostDownParam.Get( "3" ) );
			Info.CostColor.Set( "4", Info.CostColor.Get( "4" ) + m_CostDownParam.Get( "4" ) );
			Info.IsUpdateParam = true;
			m_IsExecute = false;
		}

		/// <summary>戦闘シーンスキルのリセット処理</summary>
		public override void Reset() {
			if( m_IsExecute ) {
				Stop();
			}
			m_IsExecute = false;
		}
	}
}
