using UnityEngine;

namespace Battle
{
	/**
	 * @class DefaultDoubleAttack
	 * @brief	連撃　[V.2.1]
	 */
	public class DefaultDoubleAttack : SkillBase
	{
		/**	@class	STATE	*/
		private enum STATE
		{
			NONE = 0,
			START,
			REACTIVATE,
			END,
		};

		/**	@var	m_State		状態		*/
		private STATE		m_State = STATE.NONE;
		/**	@var	m_IsUsed	使用済みフラグ	*/
		private bool		m_IsUsed = false;

		/**	@var	m_BattleToActive	戦闘エリアからアクティブに移動するフロー	*/
		private BattleToActive m_BattleToActive = new BattleToActive();

		/**
		 * @brief	スキルタイプを取得
		 * @retval	スキルタイプ
		 */
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.DOUBLE_ATTACK;
		}

		/**
		 * @brief	スキルエフェクトを再生する
		 */
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		/**
		 * @brief	エフェクトを再生するかどうかを取得
		 * @param	bool
		 * @retval	true……再生する
		 * @retval	false…再生しない
		 */
		public override bool IsPlayEffect()
		{
			return true;
		}

		/**
		 * @brief	実行可否判定
		 * @param	state		状態遷移情報
		 * @param	current_player	実行スキルのプレイヤー
		 * @param	target_player	現在のプレイヤーのターゲット
		 * @retval	true……実行OK
		 * @retval	false…実行NG
		 */
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			//	実行中
			if( m_State != STATE.NONE )
			{
				return false;
			}
			//	使用しているかどうか
			SetReady( !m_IsUsed );

			//	使用していない
			if( m_IsUsed == false )
			{
				//	攻撃していない
				if( IsAttack( current_player, Info ) == false )
				{
					return false;
				}
				//	戦闘フェイズではない
				if( state_info.Phase != StateInfo.PHASE.RESULT )
				{
					return false;
				}
				//	終了ステップに入っていない
				if (state_info.GetPhaseInstance().GetPhaseState() < 13)
				{
					return false;
				}
				return true;
			}
			//	自分のターンかつチャージフェイズ
			if( IsCurrentTurn( state_info, current_player ) == true &&
				state_info.Phase == StateInfo.PHASE.CHARGE )
			{
				// Only the owner's next charge phase clears the used flag, so the double attack
				// works at most once per own turn.
				Reset();
			}
			
			return false;
		}

		/**
		 * @brief	実行開始
		 * @param	current_player	実行スキルのプレイヤー
		 * @param	target_player	現在のプレイヤーのターゲット
		 * @param	log		演出ログ情報（nullの場合は生成、演出再生時のみ非nullが入る）
		 * @retval	true……成功
		 * @retval	false…失敗
		 */
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State != STATE.NONE )
			{
				return false;
			}
			// Marked used before the flow starts, so a later poll cannot fire it again while the
			// card is still returning.
			m_IsUsed	= true;

			m_State		= STATE.START;
			return true;
		}

		/**
		 * @brief 効果の更新
		 * @param phase          フェイズのインスタンス
		 * @param current_player 実行スキルのプレイヤー
		 * @param target_player  現在のプレイヤーのターゲット
		 * @retval true……処理終了
		 * @retval false…処理継続
		 */
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool ret = false;

			switch( m_State )
			{
				case STATE.START:
				{
					// Moves the card from the battle area back to active so it can be chosen to
					// attack again.
					m_BattleToActive.StartFlow( Card );
					m_State		= STATE.REACTIVATE;

					break;
				}
				//	アクティブにカード移動中
				case STATE.REACTIVATE:
				{
					if( m_BattleToActive.UpdateFlow( Card.Info, current_player, target_player ) == true )
					{
						m_State		= STATE.END;
					}
					break;
				}
				case STATE.END:
				{
					// Returning to NONE lets IsExecute poll again, where the used flag then blocks
					// a repeat.
					m_State		= STATE.NONE;
					ret			= true;

					break;
				}
			}
			return ret;
		}

		/**
		 * @brief 効果の停止
		 */
		public override void Stop()
		{
			m_State		= STATE.NONE;

			m_IsUsed	= false;
			SetReady( true );
		}

		/**
		 * @brief 効果のリセット
		 */
		public override void Reset()
		{
			Stop();
		}
	}
}
