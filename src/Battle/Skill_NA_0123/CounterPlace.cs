/*
 * Appearance counter (COUNTER_TYPE.APPEAR) that can run when IsEnableSkill passes and the owner's
 * leader feature passes CardTable.IsFeatureFurizaGun. When run, Update takes the last entry in the
 * opponent's CharacterCard list, keeps a copy of its SkillList and empties that list. IsExecute
 * later gives the held skills back to the card, each marked AlreadyDone, when the card leaves its
 * effect position or at turn end, whichever it sees first. m_TargetPlayer stays set after the
 * first run, so these give-back checks keep running on later IsExecute calls.
 */
using System.Collections.Generic;

namespace Battle.Skill_NA_0123
{
	public class CounterPlace : DefaultCounterBase
	{
		//================================================================
		/*!	@brief	フェーズ */
		private enum STATE
		{
			NONE = 0,			//!< なし
			EXEC,				//!< 効果発動
			CONNECT_WAITING,	//!< 通信待ち
			END,				//!< 終了
		}

		//================================================================
		private STATE			m_State = STATE.NONE;	//!< 状態
		/// <summary>
		/// Non-null from the first EXEC onward. It acts only as the switch that turns on the
		/// give-back checks in IsExecute.
		/// </summary>
		private Player			m_TargetPlayer			//!< 対象のプレイヤー
									= null;
		/// <summary>
		/// Nulled once its skills are given back, so the same card is restored only once.
		/// </summary>
		private CardInfo		m_TargetCard			//!< 対象のカード
									= null;
		/// <summary>
		/// Copy of the target card's skills while they are held off the card.
		/// </summary>
		private List<SkillBase>	m_TargetSkillList		//!< 対象のスキルリスト
									= null;


		//================================================================
		/*! @brief	カウンターの種類判定 */
		public override COUNTER_TYPE GetCounterType() { return COUNTER_TYPE.APPEAR; }

		//================================================================
		/*!	@brief		生成
		 *	@param[in]	なし
		 *	@return		スキルのインスタンス
		 */
		public static SkillBase Create()
		{
			return new Skill_NA_0123.CounterPlace();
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
				//=======================
				// カードが不在になる時
				//=======================
				if (IsEffectExitPos(m_TargetCard))
				{
					// After a give-back m_TargetCard is null, so the turn-end branch below skips a
					// card that was already restored on exit.
					if (m_TargetCard != null)
					{
						//=======================
						// スキルの移動
						//=======================
						for (int skill_index = 0; skill_index < m_TargetSkillList.Count; ++ skill_index)
						{
							// AlreadyDone runs before the skill is re-added, so it returns in its
							// finished state. For the Skill_NA_0111 Automatic skill in this
							// document, that means m_State END, which blocks a new trigger.
							m_TargetSkillList[skill_index].AlreadyDone();
							m_TargetCard.SkillList.Add(m_TargetSkillList[skill_index]);
						}
						m_TargetCard = null;
					}
				}

				//=======================
				// 終了時
				//=======================
				if (IsEndTurn(state_info))
				{
					// Same give-back as on exit. It covers the case where the card is still in
					// place when the turn ends.
					if (m_TargetCard != null)
					{
						//=======================
						// スキルの移動
						//=======================
						for (int skill_index = 0; skill_index < m_TargetSkillList.Count; ++ skill_index)
						{
							m_TargetSkillList[skill_index].AlreadyDone();
							m_TargetCard.SkillList.Add(m_TargetSkillList[skill_index]);
						}
						m_TargetCard = null;
					}
				}
			}

			//==============================
			// Updateの実行待ち
			//==============================
			if (m_State != STATE.NONE)
			{
				// While EXEC or END is pending, no new trigger is accepted.
				return false;
			}

			//==============================
			// 実行可能判定
			//==============================
			if (!IsEnableSkill(current_player, target_player)) { return false; }	// 効果処理可能判定

			// リーダー判定
			if (!CardTable.IsFeatureFurizaGun(current_player.HeroCard.FeatureID)) { return false; }
			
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
			if (m_State == STATE.NONE)
			{
				this.PlayLogInfo = log;

				//======================
				// 演出の切り替え
				//======================
				m_State = STATE.EXEC;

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
			// 効果発動
			////////////////////////////////////////
			case STATE.EXEC:
				m_TargetPlayer = target_player;
				// Count - 1 picks the last entry, which assumes the opponent has at least one
				// character card at this point.
				int back_index = target_player.CharacterCard.Count - 1;
				m_TargetCard = target_player.CharacterCard[back_index];

				//=================================
				// 効果を切り離し再帰ループの防止
				//=================================
				m_TargetSkillList = new List<SkillBase>(m_TargetCard.SkillList);
				m_TargetCard.SkillList.Clear();

				m_State = STATE.END;
				break;

			////////////////////////////////////////
			// 終了
			////////////////////////////////////////
			case STATE.END:
				// Returns to NONE on completion, unlike the restore state, so a later trigger can
				// start again.
				m_State = STATE.NONE;
				result = true;
				break;

			}

			return result;
		}
	}
}
