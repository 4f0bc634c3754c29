using UnityEngine;

namespace Battle
{
	/**
	 * @class DefaultEndTurnHand
	 * @brief	このキャラクターは、【自分のターン終了時】自分のキャラエリアにいる場合、このキャラクターを手札に戻します。[V.1.0]
	 */
	public class DefaultEndTurnHand : SkillBase
	{
		/**	@class	STATE	*/
		private enum STATE
		{
			NONE = 0,
			RETURN_HAND,
			RETURN_HAND_WAIT,
			END,
		};

		/**	@var	m_State			状態	*/
		private STATE					m_State = STATE.NONE;
		/**	@var	m_AlreadyTurn	スキルが実行されたターン数	*/
		private int						m_AlreadyTurn = 0;
		/**	@var	m_StateInfo		StateInfoのポインタ	*/
		private	StateInfo				m_StateInfo;

		/**	@var	m_BattleToHand	ハンドに移動するフロー				*/
		private BattleToHand m_BattleToHand = new BattleToHand();

		/**
		 * @brief	スキルタイプを取得
		 * @retval	スキルタイプ
		 */
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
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
		 * @param	state_info		状態遷移情報
		 * @param	current_player	実行スキルのプレイヤー
		 * @param	target_player	現在のプレイヤーのターゲット
		 * @retval	true……実行OK
		 * @retval	false…実行NG
		 */
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			m_StateInfo = state_info;

			if( m_State == STATE.NONE )
			{
				//	自分のターンでないなら
				if( IsCurrentTurn( state_info, current_player ) == false )
				{
					return false;
				}

				//	キャラエリア外なら
				if (Info.Position != CardInfo.POSITION.CHARACTER)
				{
					return false;
				}

				//	すでに使用済みかどうか
				if (m_AlreadyTurn == m_StateInfo.Turn)
				{
					return false;
				}

				//	ターン終了時なら発動する
				if ( IsEndTurn(state_info) )
				{
					return true;
				}

				return false;
			}

			// Polling while the skill is still running resets it to NONE.
			Stop();
			return false;
		}

		/**
		 * @brief 効果の実行
		 * @param current_player 実行スキルのプレイヤー
		 * @param target_player  現在のプレイヤーのターゲット
		 * @param log		演出ログ情報（nullの場合は生成、演出再生時のみ非nullが入る）
		 * @retval true……成功
		 * @retval false…失敗
		 */
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			PlayLogInfo = log;
			m_State = STATE.RETURN_HAND;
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

			switch (m_State)
			{
				case STATE.RETURN_HAND:
				{
					//	ハンドに移動するフローを開始する
					m_BattleToHand.m_SelectCharaIndex[ 0 ]	= Info.PosIndex;
					m_BattleToHand.StartFlow( false, 1, false, StateInfo.IsBattleChange );
					m_State		= STATE.RETURN_HAND_WAIT;
					break;
				}
				//	ハンドに移動中
				case STATE.RETURN_HAND_WAIT:
				{
					//	ハンドに移動するフローが終了したら
					if (m_BattleToHand.UpdateFlow(Info, current_player, target_player) == true)
					{
						//	残りのキャラクターを左に詰める
						for (int i = 0; i < current_player.CharacterCard.Count; ++i)
						{
							current_player.CharacterCard[ i ].PosIndex	= i;
							current_player.CharacterCard[ i ].PosNum	= current_player.CharacterCard.Count;
							current_player.CharacterCard[ i ].SetState( CardInfo.STATE.CONTROL, false );
							current_player.CharacterCard[ i ].SetState( CardInfo.STATE.MOVE, true );
						}

						m_State = STATE.END;
					}
					break;
				}
				case STATE.END:
				{
					ret		= true;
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
			m_State			= STATE.NONE;
		}

		/**
		 * @brief 効果のリセット
		 */
		public override void Reset()
		{
			Stop();
		}

		/**
		 * @brief	発動済みにする
		 */
		public override void AlreadyDone()
		{
			// Reads m_StateInfo, which is only set by IsExecute, so this must be called after at
			// least one poll.
			m_AlreadyTurn	= m_StateInfo.Turn;
		}
	}
}
