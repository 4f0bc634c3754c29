/*
 * Runs an automatic skill that fires at the end of a turn, if enabled, and runs an EvertHeroCard
 * flow for the current player with the COOPERATION state. Start moves the state from NONE to
 * UP_PARAM and starts the flow. Update polls the flow until it finishes, spends one more call in
 * END, then returns to NONE and reports done. The effect is played while the state is UP_PARAM.
 */
using UnityEngine;

namespace Battle {
	public class DefaultResetCoop : SkillBase {
		//-------------------------------------------------------
		// ローカル列挙型
		//-------------------------------------------------------
		protected enum STATE {
			NONE,
			UP_PARAM,
			END,
		}

		//-------------------------------------------------------
		// メンバ変数
		//-------------------------------------------------------
		protected const string TARGET_CARD_CHARAID = "トランクス";
		protected const int		UP_PARAM = 5000;

		protected STATE				m_State;
		protected int				m_PlaceTurn;
		
		protected Player			m_CurrentPlayer;

		protected CardInfo			m_TargetCard;

		//-------------------------------------------------------
		// メンバ関数
		//-------------------------------------------------------
		/// <summary>スキルタイプ取得</summary>
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.AUTOMATIC; }

		/// <summary>エフェクトを再生するタイミングかどうか</summary>
		public override bool IsPlayEffect() { return (m_State == STATE.UP_PARAM); }

		/// <summary>エフェクト再生</summary>
		public override void PlaySkillEffect() {
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0.0f, 0.0f, 0.0f), 0.0f );
		}

		/// <summary>スキル発動条件</summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ) {
			// The state info is stored on every poll, whether or not the skill fires.
			m_StateInfo = state_info;
			if( m_State == STATE.NONE ) {
				if( !IsEnableSkill( current_player, target_player ) ) {
					return false;
				}

				// Only the end-of-turn check decides, beyond IsEnableSkill.
				if( !IsEndTurn( state_info ) ) {
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>スキル開始</summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ) {
			m_CurrentPlayer = current_player;
			// A Start while a flow is in progress returns false without restarting it.
			if( m_State == STATE.NONE ) {
				m_State = STATE.UP_PARAM;
				m_EvertHeroCard.StartFlow(current_player, Info.PlayerType, Info,CardInfo.STATE.COOPERATION, false );
				return true;
			}
			return false;
		}

		/// <summary>
		/// Created once with the skill and reused by every activation.
		/// </summary>
		protected EvertHeroCard	m_EvertHeroCard = new EvertHeroCard();
		/// <summary>スキル処理の更新</summary>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player ) {
			bool ret = false;
			switch( m_State ) {
				case STATE.UP_PARAM:
					if(m_EvertHeroCard.UpdateFlow( current_player, target_player ) ){
						m_State = STATE.END;
					}
					break;
				// END adds one extra Update call before the skill reports done.
				case STATE.END:
					m_State = STATE.NONE;
					ret = true;
					break;
			}
			return ret;
		}

		/// <summary>スキル停止</summary>
		public override void Stop() {
			m_State = STATE.NONE;
		}

		/// <summary>戦闘シーンスキルのリセット処理</summary>
		public override void Reset() {
			Stop();
		}

		protected StateInfo m_StateInfo;
	}
}
