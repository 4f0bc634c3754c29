/*
 * Runs a card attack skill as a per-frame state machine. After IsExecute passes its checks, Start
 * moves to DRAW, and Update raises field power by 5000 through CommonFieldPowerUp. The acting
 * player then picks up to one target-ID card from their drop pile, which the other side replays
 * from the play log. Room in the character area is freed if needed and the card is placed there.
 * Update returns true once the card stops moving but never leaves EXEC by itself, so the boost
 * stays until Stop or Reset runs CommonFieldPowerDown.
 */
using UnityEngine;

namespace Battle.Skill_0295
{
	// 《アイン　デス　リッター》
	public class Attack : SkillBase
	{
		// 固有パラメータ
		public enum SKILL_PARAM_0295
		{
			/// <summary>
			/// Log slots in PlayLogInfo.Param with one entry each; this layout holds only while
			/// SELECT_NUM is 1.
			/// </summary>
			SELECT_DECK_NUM = 3,		//!< 選択枚数
			SELECT_DECK_INDEX = 4,		//!< 選択した山札
			SELECT_DROP_NUM = 5,		//!< カセット枚数
			SELECT_DROP_INDEX = 6,		//!< 選択したカセット
		};
		// 処理フェーズ
		protected enum STATE
		{
			NONE = 0,				//!< なにもしない
			DRAW,					//!< ドロー
			DRAW_ENERGY,			//!< エネルギードロー
			MOVE_WAIT,				//!< 移動待機
			/// <summary>
			/// Reset compares states with '&gt;' against UP, so declaration order matters: states
			/// declared before UP count as not yet powered up.
			/// </summary>
			UP,						//!< パワーアップ
			UP_WAITING,				//!< パワーアップ終了待ち
			SELECT_IN,				//!< 選択演出開始
			DECK_SELECT,			//!< (指定したプレイヤーが)選択中
			/// <summary>
			/// No case in Update handles this state; it lasts until the picker's Out callback moves
			/// on to BATTLE_DROP_CHECK.
			/// </summary>
			DECK_SELECT_OUT,		//!< 選択演出終了待ち
			CONNECT_WAITING,		//!< 通信対戦管理中
			CONNECT_SELECT,			//!< (相手プレイヤーが)選択中
			BATTLE_DROP_CHECK,		//!< 場の整理チェック
			BATTLE_DROP,			//!< 場を整理中
			DECK_MOVE,				//!< ドローカード移動
			EXEC,					//!< 演出
		};
		/// <summary>
		/// Added in UP and removed in Stop; both calls must use this same value.
		/// </summary>
		private const int POWER_UP_PARAM = 5000;

		private const int SELECT_NUM = 1;	//!< 選択できる枚数
		protected STATE m_State;
		/// <summary>
		/// The player whose field is powered up, set in IsExecute and Start so Stop undoes the
		/// boost on the same player.
		/// </summary>
		protected Player m_CurrentPlayer = null;
		protected StateInfo m_StateInfo;
		private readonly string[] TARGET_SYS_ID = {
										"322",
										"324"
									};
		private	bool[]				m_MoveEnd = new bool[SELECT_NUM];
		private int					m_SelectNum;
		private int					m_DropNum;
		private int					m_DropCnt;
		/// <summary>
		/// Discard positions read from the log, used only on the non-selecting side.
		/// </summary>
		private int[]				m_DropIndex = new int[SELECT_NUM];
		private Card[]				m_SelectCard = new Card[SELECT_NUM];
		private BattleToDrop		m_BattleToDrop = new BattleToDrop();

		//! コンストラクタ
		public Attack()
		{
		}

		//! スキル作成
		public static SkillBase Create()
		{
			return new Attack();
		}

		//! スキルタイプ
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ATTACK;
		}

		// ! アニメーションを行う
		public override bool IsPlayEffect()
		{
			// True only in DRAW, which lasts a single Update before moving to UP.
			return (m_State == STATE.DRAW);
		}

		//! カードの出現エフェクト設定
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}

		//! スキル発動中かどうか
		public override bool IsRunning(Player current_player, Player target_player)
		{
			// Any state other than NONE counts as running, including EXEC after Update has already
			// returned true.
			if(m_State != STATE.NONE) {
				// 発動中
				return true;
			} else {
				// 発動できない場合
				return false;
			}
		}

		//! スキル発動中かどうか
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// A passing check stores the StateInfo and player but leaves m_State at NONE; all
			// three checks must pass.
			if(m_State == STATE.NONE) {
				if(!IsExecuteAttackSkill(state_info, current_player)) {
					return false;
				}

				// 発動できない場合
				if(!IsEnableSkill(current_player, target_player)) {
					return false;
				}

				// リーダーに攻撃できない
				if(!IsLeaderAttack(current_player, target_player)) {
					return false;
				}

				m_StateInfo = state_info;
				m_CurrentPlayer = current_player;
				return true;
			} else {
				// バトルフェイズ中以外は戻す
				if(!IsCurrentBattlePhase(state_info, current_player, null)) {
					return false;
				}
				return true;
			}
		}

		//! スキル実行
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// Stored before the state check so the Stop below powers down this player.
			m_CurrentPlayer = current_player;

			// Start begins only from NONE; in any other state it calls Stop, removing the boost,
			// and returns false.
			if(m_State == STATE.NONE) {
				for(int i = 0; i < SELECT_NUM; i++) {
					m_MoveEnd[i] = false;
				}

				m_State = STATE.DRAW;
				return true;
			}
			Stop();
			return false;
		}

		//! スキルの更新
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool ret = false;
			bool isSelectPlayer = m_StateInfo.PlayPlayerID == current_player.Info.ID;

			switch(m_State) {

				// DRAW only advances; it exists so IsPlayEffect is true for one update.
				case STATE.DRAW: {
					m_State = STATE.UP;
					break;
				}

				// パワーアップ
				case STATE.UP: {
					// Runs once, since UP is left in the same step.
					CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM);

					// 選択状態開始
					m_State = (m_StateInfo.PlayPlayerID == current_player.Info.ID) ? STATE.SELECT_IN : STATE.CONNECT_WAITING;
					break;
				}

				// 選択中
				case STATE.SELECT_IN: {
					// ログ保存用データ初期化
					PlayLogInfo = new PlayLogInfo(m_StateInfo);
					PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

					// With an empty drop pile, the selecting side logs count 0 and index -1, saves
					// at once and jumps to EXEC with no cards, where Update returns true right
					// away.
					if(current_player.DropCard.Count > 0) {
						// 選択メッセージの表示
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

						// カード選択リスト設定
						Field.Instance.m_SelectCardListFlow.TypeClear();
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
						Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.MinNum = 0;
						
						// 対象のカードかどうか
						foreach(var sys in TARGET_SYS_ID) {
							Field.Instance.m_SelectCardListFlow.AddTargetID(sys);
						}
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);

						// 選択開始
						Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DROP);
						m_State = STATE.DECK_SELECT;
					} else {
						// ログ保存用データ初期化
						PlayLogInfo.Param[(int)SKILL_PARAM_0295.SELECT_DECK_NUM] = 0;
						for(int i = 0; i < SELECT_NUM; i++) {
							PlayLogInfo.Param[(int)SKILL_PARAM_0295.SELECT_DECK_INDEX + i] = -1;
						}
						PlayLog.Instance.AddLog(PlayLogInfo);

						m_SelectNum = 0;
						m_State = STATE.EXEC;
					}

					break;
				}

				// 捨札から選択中
				case STATE.DECK_SELECT: {
					if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop()) {
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}

					if(Field.Instance.m_SelectCardListFlow.Update()) {

						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						// 選択メッセージの非表示
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

						// The Out callback records the pick once the picker closes; PosIndex is
						// the card's place in the drop pile, which the other side uses to index
						// DropCard.
						Field.Instance.m_SelectCardListFlow.Out(() => {
							// ログ保存用データ初期化
							PlayLogInfo.Param[(int)SKILL_PARAM_0295.SELECT_DECK_NUM] = 0;
							for(int i = 0; i < SELECT_NUM; i++) {
								PlayLogInfo.Param[(int)SKILL_PARAM_0295.SELECT_DECK_INDEX + i] = -1;
							}

							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
							PlayLogInfo.Param[(int)SKILL_PARAM_0295.SELECT_DECK_NUM] = m_SelectNum;
							for(int i = 0; i < m_SelectNum; i++) {
								m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
								PlayLogInfo.Param[(int)SKILL_PARAM_0295.SELECT_DECK_INDEX + i] = m_SelectCard[i].Info.PosIndex;
							}

							// 場の整理が必要かどうか
							if(m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX) {
								PlayLogInfo.Param[(int)SKILL_PARAM_0295.SELECT_DROP_NUM] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
							}

							m_DropCnt = 0;
							m_State = STATE.BATTLE_DROP_CHECK;
						});
						m_State = STATE.DECK_SELECT_OUT;
					}
					break;
				}

				// 相手の選択中
				case STATE.CONNECT_WAITING: {
					// 通信対戦では無い
					if(!Setting.Instance.m_IsPvp) {
						// Outside PvP a SKILL entry with no selection is queued, so the replay
						// below reads it and proceeds with nothing picked.
						PlayLogInfo log = new PlayLogInfo(m_StateInfo.Clone());
						log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						log.LogType = PlayLogInfo.TYPE.SKILL;
						log.Param[(int)SKILL_PARAM_0295.SELECT_DECK_NUM] = 0;
						for(int j = 0; j < SELECT_NUM; j++) {
							log.Param[(int)SKILL_PARAM_0295.SELECT_DECK_INDEX + j] = -1;
						}
						// ダミーデータ追加
						PlayLog.Instance.AddLog(log);
					}

					if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop()) {
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}

					PlayLogInfo playLog = PlayLog.Instance.GetLog();
					if(playLog != null) {

						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						// Only a SKILL log carries this choice; other types go to the phase's
						// common handling while waiting continues.
						if(playLog.LogType == PlayLogInfo.TYPE.SKILL) {
							PlayLogInfo = playLog;
							// 選択中
							m_State = STATE.CONNECT_SELECT;
						} else {
							// 共通の通信対応の必要な処理
							phase.CommonPlayLogSetting(playLog);
						}
					}
					break;
				}

				// 相手が選択中
				case STATE.CONNECT_SELECT: {
					// ログ取得
					int logSelectNum = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_0295.SELECT_DECK_NUM], 0, SELECT_NUM);

					// The logged count is clamped to 0..SELECT_NUM and indexes outside DropCard
					// are skipped, so only cards actually found are placed.
					m_SelectNum = 0;
					for(int i = 0; i < logSelectNum; i++) {
						int index = PlayLogInfo.Param[(int)SKILL_PARAM_0295.SELECT_DECK_INDEX + i];
						if(index < 0 || index >= current_player.DropCard.Count) {
							continue;
						}
						m_SelectCard[m_SelectNum] = current_player.DropCard[index].Card;
						m_SelectNum++;
					}

					// The drop count is clamped to the length of m_DropIndex before indexes are
					// copied.
					int logDropNum = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_0295.SELECT_DROP_NUM], 0, m_DropIndex.Length);
					for(int i = 0; i < logDropNum; i++) {
						m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0295.SELECT_DROP_INDEX + i];
					}

					m_DropCnt = 0;
					m_State = STATE.BATTLE_DROP_CHECK;
					break;
				}

				// 場の整理が必要か判定
				case STATE.BATTLE_DROP_CHECK: {
					// Loops with BATTLE_DROP until the picked card plus placed characters fit
					// CHARA_PLACE_MAX; with the area full and one card picked, one discard runs.
					if(m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX) {
						m_DropNum = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;

						if(isSelectPlayer) {
							// The selecting player chooses the discard; the other side replays
							// m_DropIndex[m_DropCnt].
							m_BattleToDrop.StartFlow(true, 0, StateInfo.IsBattleChange, false, false);
						} else {
							m_BattleToDrop.StartFlow(false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange, false, false);
						}

						m_State = STATE.BATTLE_DROP;

					} else {
						m_State = STATE.DECK_MOVE;
					}
					break;
				}

				case STATE.BATTLE_DROP: {
					if(m_BattleToDrop.UpdateFlow(Info, current_player)) {
						// ログ保存用データ保存
						if(isSelectPlayer) {
							// The chosen discard position is logged for the other side to replay.
							PlayLogInfo.Param[(int)SKILL_PARAM_0295.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
						}

						m_DropCnt++;
						m_State = STATE.BATTLE_DROP_CHECK;
					}
					break;
				}

				// 効果発動
				case STATE.DECK_MOVE: {
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

					// ログの保存
					// このスキルが選択したプレイヤー
					if(isSelectPlayer) {
						// The selecting side saves the log here, after any discard indexes were
						// written into it.
						PlayLog.Instance.AddLog(PlayLogInfo);
					}

					for(int i = 0; i < m_SelectNum; i++) {
						m_SelectCard[i].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
						m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
						m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE);
						m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
						// The card goes after existing characters: with 2 placed, PosIndex is 2
						// and PosNum is 3.
						m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
						m_SelectCard[i].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;
						// SkillReset is called on each card coming out of the drop pile.
						m_SelectCard[i].Info.SkillReset();
						float delay = i * 0.5f;
						m_SelectCard[i].SetDelay(delay);

						// プレイヤーのリストに追加
						current_player.AppendList(current_player.CharacterCard, m_SelectCard[i].Info);
					}

					// Runs after the picked cards were retagged as CHARACTER, and the shown drop
					// count is then taken from the trimmed list.
					current_player.TrimList(current_player.DropCard, CardInfo.POSITION.DROP);

					// 残り枚数の更新
					Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);
					m_State = STATE.EXEC;
					break;
				}

				// 演出終了待ち
				case STATE.EXEC: {
					// Each card's aura effect and sound play once its move ends; m_MoveEnd,
					// cleared in Start, stops them from repeating.
					bool moveCheck = false;
					for(int i = 0; i < m_SelectNum; i++) {
						// 移動終了待ち
						if(m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE)) {
							moveCheck = true;
							continue;
						}

						// 移動終了後エフェクト
						if(!m_MoveEnd[i]) {
							EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot());
							DSM.Play("SE", "18_cardset");
							m_MoveEnd[i] = true;
						}
					}

					// 移動が終了した場合
					if(!moveCheck) {
						// The state stays EXEC, so later calls keep returning true until Stop or
						// Reset.
						ret = true;
					}
					break;
				}
			}

			return ret;
		}

		//! スキル停止
		public override void Stop()
		{
			// Removes the same boost from m_CurrentPlayer that UP added.
			CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM);
			m_State = STATE.NONE;
		}

		//! スキル取り消し
		public override void Reset()
		{
			// The power boost is removed if Reset arrives after the power-up step has run; in
			// other states the state is only cleared.
			if(m_State > STATE.UP) {
				Stop();
			}

			m_State = STATE.NONE;
		}
	}
}
