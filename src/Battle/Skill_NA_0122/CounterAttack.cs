using UnityEngine;

namespace Battle.Skill_NA_0122
{
	/// <summary>
	/// Counter that negates the attack, then blocks character attacks from the opponent until turn
	/// end. Usable only when the own leader's Color is "4".
	/// </summary>
	public class CounterAttack : DefaultCounterAttackInvalid
	{
		//================================================================
		/*!	@brief	効果ごとのフェーズ */
		private enum STATE_SUB
		{
			NONE = 0,				//!< なし
			EXEC,					//!< 常時効果発動
			ADDITIONAL_EFFECT,		//!< 追加効果発動
			END,                    //!< 終了
		}


		//================================================================
		private STATE_SUB	m_State			= STATE_SUB.NONE;	//!< 状態
		private Player		m_TargetPlayer	= null;				//!< 対象にしたプレイヤー


		//================================================================
		/*! @brief		生成
		*	@param[in]	なし
		*	@return		スキルのインスタンス
		*/
		public static SkillBase Create()
		{
			return new Skill_NA_0122.CounterAttack();
		}


		//================================================================
		/*! @brief	演出再生するかの判定 */
		public override bool IsPlayEffect() { return true; }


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
			//============================
			// 毎ターン終了時に常時効果更新
			//============================
			if (m_TargetPlayer != null)
			{
				// Clears the attack block at the first turn end after it was set.
				if (IsEndTurn(state_info))
				{
					m_TargetPlayer.IsCharacterAttackInvalid = false;
					m_TargetPlayer = null;
				}
			}

			//==============================
			// Updateの実行待ち
			//==============================
			if (m_State != STATE_SUB.NONE)
			{
				return false;
			}

			//==============================
			// 実行可能判定
			//==============================
			if (!IsEnableSkill(current_player, target_player)) { return false; }	// 効果処理可能判定
			// 自分の色判定
			if (current_player.HeroCard.Color != "4") { return false; }
			
			return true;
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
			//==============================
			// スキルの重複起動は防止
			//==============================
			if (m_State == STATE_SUB.NONE)
			{
				this.PlayLogInfo = log;

				// Flags the card for a parameter redraw as soon as the counter starts.
				Info.IsUpdateParam = true;

				//======================
				// 演出の切り替え
				//======================
				m_State = STATE_SUB.EXEC;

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
			bool result = false;

			switch (m_State)
			{

			////////////////////////////////////////
			// 常時効果発動
			////////////////////////////////////////
			case STATE_SUB.EXEC:
				// The one-shot negation comes first. The lasting block is set on the next Update.
				AttackInvalid(target_player);

				m_State = STATE_SUB.ADDITIONAL_EFFECT;
				break;

			////////////////////////////////////////
			// 追加効果発動
			////////////////////////////////////////
			case STATE_SUB.ADDITIONAL_EFFECT:
				// Kept so that IsExecute can lift the block on the same player at turn end.
				m_TargetPlayer = target_player;
				m_TargetPlayer.IsCharacterAttackInvalid = true;

				m_State = STATE_SUB.END;
				break;

			////////////////////////////////////////
			// 終了
			////////////////////////////////////////
			case STATE_SUB.END:
				m_State = STATE_SUB.NONE;
				result = true;
				break;
			}

			return result;
		}
	}
}
