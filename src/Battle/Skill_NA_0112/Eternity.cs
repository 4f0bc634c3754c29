namespace Battle.Skill_NA_0112
{
	/// <summary>
	/// Lasting skill that adds 6000 battlefield power while its card is a character. Applied during
	/// the opponent's turn and removed at turn end or when the card leaves.
	/// </summary>
	public class Eternity : SkillBase
	{
		//================================================================
		/*!	@brief	上昇するパワー値 */
		private const int	POWER_UP_PARAM = 6000;

		//================================================================
		private bool		m_IsExecute;				//!< 実行中かどうか
		private Player		m_CurrentPlayer;			//!< カレントプレイヤー
		private Player		m_TargetPlayer;				//!< 敵プレイヤー


		//================================================================
		/*! @brief		生成
		 *	@param[in]	なし
		 *	@return		スキルのインスタンス
		 */
		public static SkillBase Create()
		{
			return new Skill_NA_0112.Eternity();
		}


		//================================================================
		/*! @brief	スキルの種類判定 */
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ETERNITY; }


		//================================================================
		/*! @brief	演出再生するかの判定 */
		public override bool IsPlayEffect() { return true; }
		/*! @brief	演出再生 */
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(
				EffectManager.EFFECT.SKILL_EXEC,
				Card.gameObject, Card.GetCardEffectRot()
			);
		}


		//================================================================
		/*!	@brief		実行できる状況かの取得
		 *	@param[in]	state_info		プレイヤー情報
		 *	@param[in]	current_player	カレントプレイヤー
		 *	@param[in]	target_player	相手プレイヤー
		 *	@retval		true	実行条件を満たしている
		 *	@retval		false	実行条件を満たしていない
		 */
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			//==============================
			// Updateの実行待ち
			//==============================
			if (!m_IsExecute)
			{
				//==========================
				// ターン終了時は実行しない
				//==========================
				if (IsEndTurn(state_info))
				{
					return false;
				}

				//==============================
				// 実行可能判定
				//==============================
				if (!IsEnableSkill(current_player, target_player)) { return false; }	//!< 効果処理可能判定

				//==========================
				// キャラにのみ適用
				//==========================
				if (Info.Position != CardInfo.POSITION.CHARACTER) { return false; }
				// Fires only when it is target_player's turn.
				if (!IsCurrentTurn(state_info, target_player)) { return false; }

				return true;
			}

			//==============================
			// 終了
			//==============================
			if (IsEndTurn(state_info) ||
				IsEffectExitPos(Info))
			{
				// Stop removes the power, so the bonus stays in place until turn end or until the
				// card leaves.
				Stop();
			}

			//==============================
			// 実行条件取得
			//==============================
			return false;
		}

		//================================================================
		/*!	@brief		スキルの起動
		 *	@param[in]	current_player	自身のプレイヤー情報
		 *	@param[in]	target_player	相手プレイヤー
		 *	@param[in]	log	プレイログ
		 *	@retval		true	起動完了
		 *	@retval		false	起動失敗
		 */
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// Stored even when Start fails, so Stop uses the most recent players.
			m_CurrentPlayer	= current_player;
			m_TargetPlayer	= target_player;

			//==============================
			// スキルの重複起動は防止
			//==============================
			if (!m_IsExecute)
			{
				m_IsExecute = true;
				return true;
			}
			return false;
		}

		//================================================================
		/*! @brief		スキルの更新
		 *	@param[in]	phase			現在のフェーズの情報
		 *	@param[in]	current_player	カレントプレイヤー
		 *	@param[in]	target_player	相手プレイヤー
		 *	@retval		true	起動による更新終了
		 *	@retval		false	未完了
		 */
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			// Returns true right away. The power-up is applied once for each time Start succeeds.
			BattleFieldPowerUp(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM);
			return true;
		}

		//================================================================
		/*! @brief	スキルの停止 */
		public override void Stop()
		{
			BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM);
			m_IsExecute = false;
		}

		//================================================================
		/*!	@brief	状態のリセット */
		public override void Reset()
		{
			//==========================
			// 停止
			//==========================
			m_IsExecute = false;
		}
	}
}
