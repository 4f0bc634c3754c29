/*
 * Automatic skill that, once started, gives a bonus to each of its owner's cards that is in the
 * CHARACTER position and passes CardTable.IsFeatureGinyu. The bonus is BattleFieldPowerUp with
 * POWER_UP_PARAM (10000) plus an attached AddedDoubleStrike skill, and it is taken back later.
 * Start records the players and log, and a single Update sweeps the owner's character cards.
 * IsExecute removes the bonus from any recorded card that leaves its effect position, and from all
 * recorded cards at turn end. ExecutedList ties each card, matched by UID, to an EXE_STATE, so a
 * bonus is granted only from NONE and revoked only from EXEC.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_NA_0111
{
    public class Automatic : DefaultPlace
    {
		//================================================================
		/*!	@brief	効果演出状態
		 *	@see	SkillBase::StateInfo::m_ExecutedEffect
		*/
		private enum EXE_STATE
		{
			/// <summary>
			/// Stored as an int in ExecutedInfo.State. NONE means recorded but no bonus yet, EXEC
			/// means power and skill applied, and END means both removed.
			/// </summary>
			NONE,	//!< なし
			EXEC,	//!< 効果演出中
			END,	//!< 終了
		}


		//================================================================
		/*!	@brief	メインのフェーズ */
		private enum STATE
		{
			NONE = 0,           //!< なし
			TARGET_ADD_EFFECT,  //!< 対象にエフェクト付与
			END,                //!< 終了
		}

		//================================================================
		/*!	@brief	上昇するパワー値 */
		private const int POWER_UP_PARAM	= 10000;
		/*!	@brief	対象のキャラクター */
		private const string TARGET_CHARA_FEATURE = "ギニュー特戦隊";

		//================================================================
		private STATE	m_State = STATE.NONE;	//!< 状態
		/// <summary>
		/// Refreshed at the top of every IsExecute. Both the power-up in Update and the power-down
		/// in the removal paths use whatever state info the latest IsExecute stored.
		/// </summary>
		private StateInfo m_StateInfo;			//!< ステート情報
		/// <summary>
		/// Set only in Start. The sweep in Update takes its card list from its own current_player
		/// argument, but the power calls use these stored fields.
		/// </summary>
		private Player m_CurrentPlayer;			//!< カレントプレイヤー
		private Player m_TargetPlayer;			//!< 敵プレイヤー


		//================================================================
		/*! @brief		生成
		*	@param[in]	なし
		*	@return		スキルのインスタンス
		*/
		public static SkillBase Create()
		{
			return new Skill_NA_0111.Automatic();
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
		/*! @brief		実行できる状況かの取得
		 *	@param[in]	state_info		プレイヤー情報
		 *	@param[in]	current_player	カレントプレイヤー
		 *	@param[in]	target_player	相手プレイヤー
		 *	@retval		true	実行条件を満たしている
		 *	@retval		false	実行条件を満たしていない
		 */
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// Stored before the removal checks below, because RemoveExecutedSkillEffect calls
			// BattleFieldPowerDown with m_StateInfo.
			m_StateInfo = state_info;

			//==============================
			// 実行リストの終了判定
			//==============================
			if (ExecutedList.Count > 0)
			{
				//==========================
				// 相手の変更の終了判定
				//==========================
				for (int i = ExecutedList.Count - 1; i >= 0; --i)
				{
					// The loop walks backwards because RemoveExecutedList deletes entries during
					// the loop. The effect must be removed before the entry, since
					// RemoveExecutedSkillEffect looks its EXEC entry up in ExecutedList.
					CardInfo info = ExecutedList[i].CardInfo;

					//======================
					// 効果演出の必要判定
					//======================
					if (IsEffectExitPos(info))
					{
						RemoveExecutedSkillEffect(info);
						RemoveExecutedList(info);
					}
				}

				//==========================
				// ターンの終了判定
				//==========================
				if (IsEndTurn(state_info))
				{
					for (int i = ExecutedList.Count - 1; i >= 0; --i)
					{
						// At turn end every remaining entry is dropped. Only entries still in EXEC
						// get power and skill removed; NONE or END entries are just deleted.
						RemoveExecutedSkillEffect(ExecutedList[i].CardInfo);
						RemoveExecutedList(ExecutedList[i].CardInfo);
					}
				}
			}

			//==============================
			// Updateの実行待ち
			//==============================
			if (m_State != STATE.NONE)
			{
				//==========================
				// カードが不在になったら終了
				//==========================
				if (IsEffectExitPos(Info))
				{
					// Stop only resets m_State. Bonuses already granted stay tracked in
					// ExecutedList and are still removed by the checks above. The method returns
					// false either way.
					Stop();
				}

				//==========================
				// 実行条件取得
				//==========================
				return false;
			}

			//==============================
			// 実行可能判定
			//==============================
			if (!IsEnableSkill(current_player, target_player)) { return false; }	//!< 効果処理可能判定
			if (!IsPlaceSkill(state_info)) { return false; }	// 配置スキルの必要判定

			return true;
		}

		//================================================================
		/*!	@brief		スキルの起動
		 *	@param[in]	current_player	カレントプレイヤー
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
				// Only from NONE. A Start while a run is pending returns false and keeps the
				// players and log stored by the first Start.
				this.PlayLogInfo = log;
				m_CurrentPlayer = current_player;
				m_TargetPlayer = target_player;
				m_State = STATE.TARGET_ADD_EFFECT;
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
			// 対象にエフェクト付与
			////////////////////////////////////////
			case STATE.TARGET_ADD_EFFECT:
				// Each qualifying card first gets a NONE entry. AppendExecutedSkillEffect then
				// finds the latest NONE entry for that UID, applies the bonus and moves the entry
				// to EXEC.
				for (int i = 0; i < current_player.CharacterCard.Count; ++i)
				{
					CardInfo info = current_player.CharacterCard[i];
					//==========================
					// 対象の判定
					//==========================
					if (IsExecutedTarget(info))
					{
						AppendExecutedList(info);
						AppendExecutedSkillEffect(info);
					}
				}
				// The whole sweep happens in one Update. The next Update returns true from END.
				m_State = STATE.END;
				break;

			////////////////////////////////////////
			// 終了
			////////////////////////////////////////
			case STATE.END:
				// m_State is not reset here. It stays END until Stop, Reset or the card-exit check
				// in IsExecute, and IsExecute returns false all that time.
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
			Stop();
		}

		//================================================================
		/*!	@brief	すでに実行済みにする */
		public override void AlreadyDone()
		{
			// Marks the skill finished without sweeping, so no bonus is granted. IsExecute then
			// keeps returning false until something resets m_State to NONE.
			m_State = STATE.END;	//!< 終了にする
		}


		//================================================================
		/*!	@brief	効果の対象かを取得
		 *	@param[in]	info	対象のカード情報
		 *	@retval		true	対象
		 *	@retval		false	対象外
		 */
		protected bool IsExecutedTarget(CardInfo info)
		{
			// Both tests must pass. A card with the right feature outside the CHARACTER position
			// is not a target.
			if (!CardTable.IsFeatureGinyu (info.FeatureID))
			{
				return false; //!< キャラの一致判定
			}
			if (info.Position != CardInfo.POSITION.CHARACTER)
			{
				return false; //!< キャラクター中心判定
			} 

			return true;
		}
		

		/*!	@brief	実行リストに追加
		 *	@param	info		カードの情報
		 *	@param	exe_state	効果演出ステート
		 *	@param	exe_turn	実行ターン(例.相手ターン終了時を引数に持たせる)
		 *	@retval			追加した情報のインスタンス
		 */
		protected SkillBase.ExecutedInfo AppendExecutedList(CardInfo info, int exe_state = (int)EXE_STATE.NONE, int exe_turn = 0)
		{
			// The only caller here uses the defaults, so new entries start in NONE with Turn 0.
			SkillBase.ExecutedInfo exe = new SkillBase.ExecutedInfo();
			exe.State		= exe_state;
			exe.Turn		= exe_turn;
			exe.CardInfo	= info;
			ExecutedList.Add(exe);
			return exe;
		}

		/*!	@brief	実行リストから削除
		 *	@param	info	カードの情報
		 *	@retval	削除した情報のインスタンス
		 */
		protected SkillBase.ExecutedInfo RemoveExecutedList(CardInfo info)
		{
			// Removes only the first entry whose UID matches. If one card has two entries, one
			// call removes one of them.
			SkillBase.ExecutedInfo exe = ExecutedList.Find(e => e.CardInfo.UID == info.UID);
			if (exe != null)
			{
				ExecutedList.Remove(exe);
			}
			return exe;
		}

		//================================================================
		/*!	@brief	スキルの追加
		 *	@param[in]	info		対象のカード情報
		 */
		protected void AppendExecutedSkillEffect(CardInfo info)
		{
			//==============================
			// 効果演出が実行中かを取得
			//==============================
			SkillBase.ExecutedInfo exe = ExecutedList.FindLast(e => (e.CardInfo.UID == info.UID) && (e.State == (int)EXE_STATE.NONE));
			// Without a NONE entry for this card nothing is applied, so power and skill are
			// granted at most once per entry.
			if (exe == null)
			{
				return;
			}

			//==============================
			// パワー値
			//==============================
			BattleFieldPowerUp(m_StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, info.Card);
			// AppendCardSkill adds nothing if the card already holds an AddedDoubleStrike.
			AppendCardSkill<Skill_NA_0111.AddedDoubleStrike>(info, "Battle_Skill_0111_AddSkillText");

			//==============================
			// 効果演出中
			//==============================
			exe.State = (int)EXE_STATE.EXEC;
		}

		//================================================================
		/*!	@brief	スキルの削除
		 *	@param[in]	info		対象のカード情報
		 */
		protected void RemoveExecutedSkillEffect(CardInfo info)
		{
			//==============================
			// 効果演出が未実行かを取得
			//==============================
			SkillBase.ExecutedInfo exe = ExecutedList.Find(e => (e.CardInfo.UID == info.UID) && (e.State == (int)EXE_STATE.EXEC));
			// Only an EXEC entry is reverted, so each applied bonus is lowered once. The entry is
			// set to END and left in the list for the caller to delete.
			if (exe == null)
			{
				return;
			}

			//==============================
			// パワー値
			//==============================
			BattleFieldPowerDown(m_StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, info.Card);
			// Removes the first AddedDoubleStrike found on the card, mirroring the single one
			// AppendCardSkill allows.
			RemoveCardSkill<Skill_NA_0111.AddedDoubleStrike>(info);

			//==============================
			// 効果演出終了
			//==============================
			exe.State = (int)EXE_STATE.END;
		}


		//================================================================
		/*!	@brief	スキルを追加
		 *	@param[in]	info		追加先のカード
		 *	@param[in]	skill_text_label	スキル文章のラベル
		*/
		protected void AppendCardSkill<T>(CardInfo info, string skill_text_label) where T : SkillBase, new()
		{
			//==============================
			// スキルを追加済みかを取得
			//==============================
			if (info.SkillList.Exists(s => s as T != null))
			{
				return;
			}

			// Presence is tested by type with as T, so a card holds at most one skill of type T.
			// The new skill copies this skill's ID and gets Index = SkillList.Count + 1; for
			// example, a card with 2 skills gives it Index 3.
			T skill = new T();
			skill.ID		= ID;
			skill.Card		= info.Card;
			skill.Index		= info.SkillList.Count + 1;
			skill.TextLabel	= skill_text_label;

			// Info is set to the target card's info, so the added skill's Strike changes apply to
			// that card.
			skill.Info = info;

			info.SkillList.Add(skill);
		}

		//================================================================
		/*!	@brief	スキルを削除
		 *	@param[in]	info		削除先のカード
		*/
		protected void RemoveCardSkill<T>(CardInfo info)
			where T : SkillBase
		{
			//==============================
			// 要素数分検索
			//==============================
			for (int i = 0; i < info.SkillList.Count; ++i)
			{
				//==========================
				// 削除可能な状態かをTypeチェック
				//==========================
				T target = info.SkillList[i] as T;
				// Stops after the first match, so only one T instance is removed and the list is
				// not iterated after it has shifted.
				if (target != null)
				{
					info.SkillList.Remove(target);
					break;
				}
			}
		}
    }
}
