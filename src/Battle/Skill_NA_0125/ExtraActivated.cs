/*
 * Extra skill, usable from hand or the extra area during its owner's main phase, that places at
 * most one deck card onto the battle field. The card must carry TARGET_FEATURE_ID and pass a level
 * border of TARGET_ENERGY_COST. On the active turn player's side the choice is made through
 * DeckToBattle. Otherwise the skill waits for a SKILL play log whose Param holds the count and
 * deck index, and replays the same DeckToBattle flow from it. A placed character is set to REST
 * and MOVE, SkillFlow then runs any interrupting appear counters, and the deck is shuffled at END.
 * AIPlayLog fills the same two Param slots for computer play.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_NA_0125
{
	public class ExtraActivated : SkillBase
	{
        /// <summary>
        /// Indexes into PlayLogInfo.Param. Slot 0 holds how many cards are placed and slot 3 the
        /// deck position index; CONNECT_WAITING and AIPlayLog must use the same slots.
        /// </summary>
        public enum SKILL_PARAM_SUB
        {
            SELECT_DECK_NUM = 0,
            SELECT_DECK_INDEX = 3,
        };

		//================================================================
		private const int		SELECT_NUM				= 1;				//!< 選択できる数
		/// <summary>
		/// Passed to the selection filter as TargetLevelBorder.
		/// </summary>
		private const int       TARGET_ENERGY_COST      = 2;                //!< 基準になるエナジーコスト
        /// <summary>
        /// Passed to the selection filter through AddTargetFeatureID.
        /// </summary>
        private const string    TARGET_FEATURE_ID       = "フリーザ軍";     //!< 対象のフィーチャー


		//================================================================
		/*!	@brief	メインのフェーズ */
		private enum STATE
		{
			NONE = 0,				//!< なし
			IN,						//!< スキル発動
			DECK_TO_BATTLE,			//!< デッキからのサーチ
			/// <summary>
			/// Waiting for the other side's SKILL play log.
			/// </summary>
			CONNECT_WAITING,		//!< コネクト稼働待ち
			/// <summary>
			/// Entered only after a character was actually placed.
			/// </summary>
			SKILL_CHECK,            //!< スキル効果発生の割り込みチェック
			SKILL_UPDATE,           //!< スキル効果発動中
			END,					//!< 終了
		}


		//================================================================
		private DeckToBattle	m_DeckToBattle		= new DeckToBattle();	//!< デッキからバトル場への情報クラス
		private STATE			m_State				= STATE.NONE;           //!< 現在の状態
        /// <summary>
        /// Runs counters triggered by the placement, between SKILL_CHECK and SKILL_UPDATE.
        /// </summary>
        private SkillFlow       m_SkillFlow         = new SkillFlow();      //!< スキル発動管理


		//================================================================
		/*! @brief		生成
		 *	@param[in]	なし
		 *	@return		スキルのインスタンス
		 */
		public static SkillBase Create()
		{
			return new ExtraActivated();
		}


		//================================================================
		/*! @brief	スキルの種類判定 */
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.EXTRA; }


		//================================================================
        /*! @brief	演出再生 */
        public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(
				EffectManager.EFFECT.SKILL_EXEC,
				Card.gameObject, Card.GetCardEffectRot()
			);
		}
		/*! @brief	演出再生するかの判定 */
        public override bool IsPlayEffect() { return true; }


        //================================================================
        /*!	@brief		実行可能状態かの判定
         *	@param[in]	current_player	現在のプレイヤーのパラメータ
         *	@param[in]	target_player	相手プレイヤーのパラメータ
         *	@retval		true	実行中
		 *	@retval		false	待機状態
		 */
        public override bool IsRunning(Player current_player, Player target_player)
		{
			//==============================
			// Updateの実行待ち
			//==============================
			if (m_State != STATE.NONE)
			{
				// END is not reset by Update, so the skill reports running after it finishes until
				// Stop or Reset sets NONE.
				return true;
			}

			return false;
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
				//==============================
				// 基本実行不可
				//==============================
				if (current_player.HeroCard.SysID == "135"
				&&  current_player.GetCharacterCardCount() >= 2)
				{
					// Checked before the other conditions. When the leader's SysID equals the
					// listed value and GetCharacterCardCount is two or more, the skill is never
					// ready.
					return SetReady(false);
				}

				//==============================
				// 実行可能判定
				//==============================
				if (!IsEnableSkill(current_player, target_player)) { return SetReady(false); }	// 効果処理可能判定

				//==============================
				// プレイヤーカードにのみ適用
				//==============================
				if (Info.Position != CardInfo.POSITION.HAND &&
					Info.Position != CardInfo.POSITION.EXTRA) { return SetReady(false); }

				//==============================
				// キャラクターが上限
				//==============================
				if (current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX) { return SetReady(false); }

				//==============================
				// メインフェイズかの判定
				//==============================
				if (!IsMainPhase(state_info, current_player)) { return SetReady(false); }

				// Every exit of this method goes through SetReady, so the ready flag always
				// matches the returned value.
				return SetReady(true);
			}

			//==============================
			// 実行条件取得
			//==============================
			return SetReady(false);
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

				// Ready is cleared as the run begins, consistent with IsExecute reporting false
				// while m_State is not NONE.
				SetReady(false);
				m_State = STATE.IN;

				return true;
			}
			// A Start while already running calls Stop, which resets to NONE. The pending flow is
			// dropped and a later Start can begin fresh.
			Stop();
			return false;
		}

		//================================================================
		/*! @brief		スキルの更新
		 *  @param[in]	phase			フェーズの参照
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
			// スキル発動
			////////////////////////////////////////
			case STATE.IN:
				//============================
				// 自分のターンの起動か
				//============================
				if (IsActiveTurnPlayer(StateInfo, current_player))
				{
					//============================
					// プレイログ生成
					//============================
					this.PlayLogInfo = new PlayLogInfo(StateInfo);
					// The log given to Start is replaced by a new SKILL log built from StateInfo.
					this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;


					// TypeClear runs first, then three selection types are set. With MinNum 0 and
					// MaxNum SELECT_NUM, the player may choose 0 or 1 card.
					m_DeckToBattle.TypeClear();
					//================================================
					// 配置する枚数0～1へ
					// 配置条件の判定を同じ機構で判定するため
					//================================================
					m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);

					//============================
					// 対象カードの判定
					//============================
					m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_FEATURE);

					//============================
					// エナジーコストの判定
					//============================
					m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL);

					//============================
					// 設定
					//============================
					m_DeckToBattle.SelectCardListFlow.MinNum = 0;
					m_DeckToBattle.SelectCardListFlow.MaxNum = SELECT_NUM;
					m_DeckToBattle.SelectCardListFlow.AddTargetFeatureID(TARGET_FEATURE_ID);
					m_DeckToBattle.SelectCardListFlow.TargetLevelBorder = TARGET_ENERGY_COST;

					//============================
					// バトル場にセットする
					//============================
					m_DeckToBattle.StartFlow(true, current_player, target_player);
					// The replay path also enters DECK_TO_BATTLE, through StartFlow(false) with
					// the received index, so both sides finish through the same code.
					m_State = STATE.DECK_TO_BATTLE;
				}
				//============================
				// 他のプレイヤーのターン
				//============================
				else
				{
					m_State = STATE.CONNECT_WAITING;
				}
				break;

			////////////////////////////////////////
			// デッキからバトル場へ
			////////////////////////////////////////
			case STATE.DECK_TO_BATTLE:
				//============================
				// 選択
				//============================
				if (m_DeckToBattle.UpdateFlow(phase, StateInfo, Card.Info))
				{
					//============================
					// キャラクターを出すか
					//============================
					if (m_DeckToBattle.m_SelectNum > 0)
					{
						//==========================
						// バトル中
						//==========================
						int back_index = current_player.CharacterCard.Count - 1;
						// When UpdateFlow returns true the selection is done. If m_SelectNum is
						// above 0, the placed card is taken to be the last CharacterCard entry and
						// gets REST and MOVE set, CONTROL cleared.
						current_player.CharacterCard[back_index].SetState(CardInfo.STATE.REST		, true);
						current_player.CharacterCard[back_index].SetState(CardInfo.STATE.CONTROL	, false);
						current_player.CharacterCard[back_index].SetState(CardInfo.STATE.MOVE		, true);
						m_State	= STATE.SKILL_CHECK;
					}
					//============================
					// 出さない場合は終了
					//============================
					else
					{
						// With nothing chosen, SKILL_CHECK is skipped, but END still shuffles the
						// deck.
						m_State = STATE.END;
					}
				}
				break;

			////////////////////////////////////////
			// コネクト稼働待ち
			////////////////////////////////////////
			case STATE.CONNECT_WAITING:
				//==========================
				// 思考ルーチン
				//==========================
				if (!Setting.Instance.m_IsPvp)
				{
					// Outside PvP the thinking routine produces the other side's choice and adds
					// it to PlayLog, the same store GetLog reads below.
					PlayLogInfo think_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
					if (think_log != null)
					{
						PlayLog.Instance.AddLog(think_log);
					}
				}

				//==========================
				// チェス時計稼働
				//==========================
				if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
				{
					// The clock is started only when stopped, so repeated waiting Updates do not
					// restart it.
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
				}

				//==========================
				// プレイログを待つ
				//==========================
				PlayLogInfo log = PlayLog.Instance.GetLog();
				// With no log yet, the state stays CONNECT_WAITING and the next Update checks
				// again.
				if (log != null)
				{
					//==========================
					// 受信できたらチェスクロック停止
					//==========================
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

					//==========================
					// 別プレイヤーの届いた
					//==========================
					if (log.LogType == PlayLogInfo.TYPE.SKILL)
					{
						this.PlayLogInfo = log;

						//====================
						// 配置判定
						//====================
						int place_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM];
						// For example, Param[0]=1 and Param[3]=12 replay placing the deck card
						// with position index 12. Param[0]=0 ends without placing.
						if (place_num > 0)
						{
							m_DeckToBattle.m_SelectNum = place_num;
							m_DeckToBattle.AddSelectIndex(this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX]);
							m_DeckToBattle.StartFlow(false, current_player, target_player);
							m_State = STATE.DECK_TO_BATTLE;
						}
						//==============================
						// 出さない場合は終了
						//==============================
						else
						{
							m_State = STATE.END;
						}
					}
					//==========================
					// 別プレイヤーの共通処理
					//==========================
					else
					{
						// A non-SKILL log is handed to the phase's common handling, and waiting
						// continues.
						phase.CommonPlayLogSetting(log);
					}
				}
				break;

            ////////////////////////////////////////
            // スキル効果発生の割り込みチェック
            ////////////////////////////////////////
            case STATE.SKILL_CHECK:
                //==========================
                // 中断するスキルの判定
                //==========================
                if (m_SkillFlow.CheckInterruptSkill(StateInfo, current_player, target_player))
                {
                    // If an interrupting skill is found, appear counters run in SKILL_UPDATE
                    // before END.
                    m_SkillFlow.StartAppearCounter(phase, StateInfo, current_player, target_player);
                    m_State = STATE.SKILL_UPDATE;
                }
                //==========================
                // 終了
                //==========================
                else
                {
                    m_State = STATE.END;
                }
                break;

            ////////////////////////////////////////
            // スキル効果発動中
            ////////////////////////////////////////
            case STATE.SKILL_UPDATE:
                //==========================
                // スキル演出待ち
                //==========================
                if (m_SkillFlow.UpdateCounter())
                {
                    // Leaves only once UpdateCounter reports the counters done.
                    m_State = STATE.END;
                }
                break;

			////////////////////////////////////////
			// 終了
			////////////////////////////////////////
			case STATE.END:
				// Shuffles on every finish, whether or not a card was placed and on either side.
				current_player.Deck.Shuffle();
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
			// 停止
			//==============================
			m_State = STATE.NONE;
		}

		//================================================================
		/*! @brief	状態のリセット */
		public override void Reset()
		{
			//==============================
			// 停止
			//==============================
			Stop();
		}


		//================================================================
		/*! @brief		自動処理の演算
		 *  @param[in]	ai_log          自動操作用のプレイログ
		 *  @param[in]	current_player  現在のプレイヤーの情報
		 *  @param[in]	target_player   相手プレイヤーの情報
		 */
		public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
		{
			// The base fills the common fields first. Param[0]=0 and Param[3]=-1 then mean no
			// choice.
			base.AIPlayLog(ai_log, current_player, target_player);

			//=========================
			// 初期化
			//=========================
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM]		= 0;
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX]	= -1;

			//=========================
			// 初期化
			//=========================
			List<CardInfo> deck_list = new List<CardInfo>(current_player.Deck.GetCard(CardInfo.POSITION.DECK));
			// find_index indexes the copied deck_list, but the log stores that card's PosIndex,
			// which the replay path passes to AddSelectIndex.
			int find_index = -1;


			//=========================
			// ライフ残り4枚以上の時は
			// 優先のキャラを狙う
			//=========================
            if (current_player.LifeCard.Count >= 4)
            {
                // SysIDs are tried in a fixed order. The first one is tried only with 4 or more
                // life cards; each later one is tried only while Param[3] is still -1. For
                // example, with 3 life cards and no card of the second SysID in the deck, the
                // third SysID is searched next.
                find_index = deck_list.FindIndex(x => x.SysID == "147");
				if (find_index != -1)							{ ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX] = deck_list[find_index].PosIndex; }
			}

			//=========================
			// 各キャラループ
			//=========================
			{
                if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX] == -1)
                {
                    find_index = deck_list.FindIndex(x => x.SysID == "139");
					if (find_index != -1)							{ ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX] = deck_list[find_index].PosIndex; }
				}
			}
			if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX] == -1)
			{
                find_index = deck_list.FindIndex(x => x.SysID == "140");
				if (find_index != -1)							{ ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX] = deck_list[find_index].PosIndex; }
			}
			if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX] == -1)
			{
                find_index = deck_list.FindIndex(x => x.SysID == "141");
				if (find_index != -1)							{ ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX] = deck_list[find_index].PosIndex; }
			}
			if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX] == -1)
			{
                find_index = deck_list.FindIndex(x => x.SysID == "148");
				if (find_index != -1)							{ ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX] = deck_list[find_index].PosIndex; }
			}


			//==============================
			// プレイログ
			//==============================
			if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX] != -1)
			{
                // The count is set only when some card was found. A deck with none of the listed
                // SysIDs leaves count 0, which ends the replay without placing.
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = SELECT_NUM;
			}
        }


		//================================================================
		/*!	@brief		現在のフェーズがメインフェーズか
		 *	@param[in]	state_info		状態情報
		 *	@param[in]	current_player	現在のプレイヤー
		 *	@retval		true	メインフェーズ
		 *	@retval		false	非メインフェーズ
		 */
		private bool IsMainPhase(StateInfo state_info, Player current_player)
		{
			// Both must hold: IsCurrentTurn for this player, and the phase equal to MAIN.
			if (!IsCurrentTurn(state_info, current_player))	{ return false; }	// 効果処理可能判定
			if (state_info.Phase != StateInfo.PHASE.MAIN)	{ return false; }	// メインフェイズの判定

			return true;
		}
	}
}
