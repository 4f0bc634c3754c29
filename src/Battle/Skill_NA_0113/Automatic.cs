using UnityEngine;

namespace Battle.Skill_NA_0113
{
    /// <summary>
    /// At turn end, switches a resting character card to the moving state, then waits until the
    /// move finishes.
    /// </summary>
    public class Automatic : SkillBase
    {
		//================================================================
		/*!	@brief	メインのフェーズ */
		private enum STATE
		{
			NONE = 0,       //!< なし
			ACTIVATE_IN,	//!< 移動状態発動時
			ACTIVATE,		//!< 移動状態
			END,			//!< 終了
		}

		//================================================================
		private STATE m_State = STATE.NONE;		//!< 状態


		//================================================================
		/*! @brief		生成
		*	@param[in]	なし
		*	@return		スキルのインスタンス
		*/
		public static SkillBase Create()
		{
			return new Skill_NA_0113.Automatic();
		}


		//================================================================
		/*! @brief	スキルの種類判定 */
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.AUTOMATIC; }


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
			if (m_State == STATE.NONE)
			{
				//==========================
				// 実行可能判定
				//==========================
				if (!IsEnableSkill(current_player, target_player))
				{
					return false;	//!< 効果処理可能判定
				}

				//==========================
				// ターン終了時に発動
				//==========================
				if (!IsEndTurn(state_info)) { return false; }

				//==========================
				// キャラクターカードの判定
				//==========================
				if (Info.Position != CardInfo.POSITION.CHARACTER) { return false; }

				//==========================
				// 停止中か
				//==========================
				if (!Info.IsState(CardInfo.STATE.REST)) { return false; }

				return true;
			}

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
			//==============================
			// スキルの重複起動は防止
			//==============================
			if (m_State == STATE.NONE)
			{
				m_State = STATE.ACTIVATE_IN;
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
			// 移動状態発動時
			////////////////////////////////////////
			case STATE.ACTIVATE_IN:
				// Clear REST and CONTROL before setting MOVE, so the card holds only the moving
				// state.
				Info.SetState(CardInfo.STATE.REST		,false);
				Info.SetState(CardInfo.STATE.CONTROL	,false);
				Info.SetState(CardInfo.STATE.MOVE		,true);
				m_State = STATE.ACTIVATE;
				break;

			////////////////////////////////////////
			// 移動状態
			////////////////////////////////////////
			case STATE.ACTIVATE:
				//==========================
				// 効果終了判定
				//==========================
				if (!Info.IsState (CardInfo.STATE.MOVE))
				{
					m_State = STATE.END;
				}
				break;

			////////////////////////////////////////
			// 終了
			////////////////////////////////////////
			case STATE.END:
				// Goes back to NONE, so the skill can fire again at the next turn end.
				m_State = STATE.NONE;
				result = true;
				break;
			}

			return result;
		}

		//================================================================
		/*! @brief	スキルの停止 */
		public override void Stop()
		{
			//==============================
			// 起動時のスキルの停止は
			// スキルの強制的な停止扱い
			//==============================
			m_State = STATE.NONE;
		}

		//================================================================
		/*!	@brief	状態のリセット */
		public override void Reset()
		{
			//==============================
			// リセットは停止と同じ
			//==============================
			m_State = STATE.NONE;
		}
	}
}
