/*
 * Runs a card skill as a per-frame state machine. IsExecute arms it by moving NONE to EXEC_WAIT.
 * Start then picks either the on-screen selection path or the log-replay path. Update advances one
 * step per call and returns true at END. The acting player picks up to one matching deck card,
 * which moves into the character area, with forced discards first if that area would exceed
 * CHARA_PLACE_MAX. The deck is then shuffled and a hand card is sent to the drop. The other side
 * rebuilds every choice from PlayLogInfo params.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace Battle.Skill_0294
{
	// 《ストライク》
	public class Strike : SkillBase
	{
		// 固有パラメータ
		public enum SKILL_PARAM_0294
		{
			/// <summary>
			/// Slots in PlayLogInfo.Param, starting at 3, with one entry per range; this only works
			/// while SELECT_NUM is 1, since SELECT_DECK_INDEX + i would otherwise run into
			/// SELECT_DROP_NUM.
			/// </summary>
			SELECT_DECK_NUM = 3,		//!< 選択枚数
			SELECT_DECK_INDEX,			//!< 選択した山札
			SELECT_DROP_NUM,			//!< カセット枚数
			SELECT_DROP_INDEX,			//!< 選択したカセット
			SELECT_HAND_INDEX,			//!< 選択した手札
		};
		// 処理フェーズ
		private enum STATE
		{
			NONE = 0,				//!< なにもしない
			EXEC_WAIT,				//!< 成功待機中
			SELECT_IN,				//!< 選択演出開始
			DECK_SELECT,			//!< 山札から選択
			/// <summary>
			/// No case in Update handles this state; it holds only until the picker's Out callback
			/// moves on to BATTLE_DROP_CHECK.
			/// </summary>
			DECK_SELECT_OUT,		//!< 山札から選択
			CONNECT_WAITING,		//!< 通信対戦管理中
			CONNECT_SELECT,			//!< 選択中
			BATTLE_DROP_CHECK,		//!< 場の整理チェック
			BATTLE_DROP,			//!< 場を整理中
			DECK_MOVE,				//!< 山札からカード移動
			FADE,					//!< フェードイン中
			HAND_DROP,				//!< 手札を捨札中
			EXEC,					//!< 演出
			END,					//!< 終了
		};
		// 選択タイプ
		private enum SELECT_TYPE
		{
			NO,
			YES,
		};
		/// <summary>
		/// Sizes m_MoveEnd, m_DropIndex and m_SelectCard and sets the picker's MaxNum; raising it
		/// also needs the SKILL_PARAM_0294 slots spread apart.
		/// </summary>
		private const int SELECT_NUM = 1;	//!< 選択できる枚数
		private const int HEAD_DRAW_NUM = 4;	//!< 先頭に引く枚数
		private STATE 				m_State;
		private StateInfo			m_StateInfo;

		/// <summary>
		/// Passed to AddTargetID, with TARGET_ID selection enabled on the picker.
		/// </summary>
		private readonly string[]	TARGET_SYS_ID = {
										"322",
										"324"
									};
		/// <summary>
		/// Set per selected card once its post-move effect and sound have played, so EXEC plays
		/// them only once; Start clears it.
		/// </summary>
		private	bool[]				m_MoveEnd = new bool[SELECT_NUM];
		private int					m_SelectNumEtoD = 0;
		private Card				m_SelectCardEtoD = null;
		private int					m_SelectNum;
		private int					m_DropNum;
		/// <summary>
		/// Which discard is in progress, used as the index into m_DropIndex and the
		/// SELECT_DROP_INDEX log slots; reset to 0 before the drop loop starts.
		/// </summary>
		private int					m_DropCnt;
		/// <summary>
		/// Discard positions read from the log, used only on the non-selecting side.
		/// </summary>
		private int[]				m_DropIndex = new int[SELECT_NUM];
		private Card[]				m_SelectCard = new Card[SELECT_NUM];
		private BattleToDrop		m_BattleToDrop = new BattleToDrop();
		private HandToDrop			m_HandToDrop = new HandToDrop();

		//! コンストラクタ
		public Strike()
		{
		}

		//! スキル作成
		public static SkillBase Create()
		{
			return new Strike();
		}

		//! スキルタイプ
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.STRIKE;
		}

		//! カードの出現エフェクト設定
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}

		// ! アニメーションを行う
		public override bool IsPlayEffect()
		{
			return true;
		}

		//! スキル発動中かどうか
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// Only NONE evaluates the trigger; a passing check parks the skill in EXEC_WAIT and
			// keeps the StateInfo that Start and Update read later.
			if(m_State == STATE.NONE) {

				// データのリザルト反映を待つ
				if(state_info.Phase == StateInfo.PHASE.RESULT) {
					m_State = STATE.END;
				}

				// 発動できない場合
				if(!IsExecuteStrikeSkill(state_info, current_player, target_player)) {
					return false;
				}

				m_State = STATE.EXEC_WAIT;
				m_StateInfo = state_info;
				return true;

			} else if(m_State == STATE.EXEC_WAIT) {

				// Armed but not yet started, so the skill keeps reporting that it fires.
				return true;

			} else {
				// In any later state, reaching the current battle phase again resets the skill to
				// NONE and reports it as not executing.
				if(IsCurrentBattlePhase(state_info, current_player, null)) {
					Stop();
				}
				return false;
			}
		}

		//! スキル実行
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// Start proceeds only from EXEC_WAIT; in other states nothing changes and false is
			// returned.
			if(m_State == STATE.EXEC_WAIT) {
				// 移動演出チェック用配列初期化
				for(int i = 0; i < SELECT_NUM; i++) {
					m_MoveEnd[i] = false;
				}

				// The player whose ID matches the StateInfo chooses on screen; the other side
				// waits for that choice to arrive in the play log.
				if(m_StateInfo.PlayPlayerID == current_player.Info.ID) {
					// 選択状態開始
					m_State = STATE.SELECT_IN;
				} else {
					m_State = STATE.CONNECT_WAITING;
				}
				return true;
			}
			return false;
		}

		//! スキルの更新
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool ret = false;
			// True on the side that makes the choices; each step below uses it to decide whether
			// log params are written or read.
			bool isSelectPlayer = m_StateInfo.PlayPlayerID == current_player.Info.ID;

			switch(m_State) {
				// 選択演出開始
				case STATE.SELECT_IN: {
					// ログ保存用データ初期化
					PlayLogInfo = new PlayLogInfo(m_StateInfo);
					PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

					// 選択メッセージの表示
					Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
					Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

					// カード選択リスト設定
					Field.Instance.m_SelectCardListFlow.TypeClear();
					// The picker is reset and configured to take 0 to SELECT_NUM cards filtered by
					// target ID, with HeadDrawNum 4; MinNum 0 lets the player take none.
					Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
					Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
					Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
					Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
					Field.Instance.m_SelectCardListFlow.MinNum = 0;
					Field.Instance.m_SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;
					// 対象のカードかどうか
					foreach(var sys in TARGET_SYS_ID) {
						Field.Instance.m_SelectCardListFlow.AddTargetID(sys);
					}
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);

					// 選択開始
					Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK);
					m_State = STATE.DECK_SELECT;
					break;
				}

				// 山札から選択中
				case STATE.DECK_SELECT: {
					// The chess clock runs for this player while they choose and stops as soon as
					// the picker reports done.
					if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop()) {
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}

					if(Field.Instance.m_SelectCardListFlow.Update()) {

						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						// 選択メッセージの非表示
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

						// The selection is read in the Out callback after the picker closes; until
						// then the state sits in DECK_SELECT_OUT.
						Field.Instance.m_SelectCardListFlow.Out(() => {
							// ログ保存用データ初期化
							PlayLogInfo.Param[(int)SKILL_PARAM_0294.SELECT_DECK_NUM] = 0;
							// Slots are preset to count 0 and index -1 so an empty choice is still
							// logged with those values.
							for(int i = 0; i < SELECT_NUM; i++) {
								PlayLogInfo.Param[(int)SKILL_PARAM_0294.SELECT_DECK_INDEX + i] = -1;
							}

							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
							PlayLogInfo.Param[(int)SKILL_PARAM_0294.SELECT_DECK_NUM] = m_SelectNum;
							for(int i = 0; i < m_SelectNum; i++) {
								m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
								// The card's deck PosIndex is logged so the other side can find it
								// again with deck[index].
								PlayLogInfo.Param[(int)SKILL_PARAM_0294.SELECT_DECK_INDEX + i] = m_SelectCard[i].Info.PosIndex;
							}

							// 場の整理が必要かどうか
							if(m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX) {
								// Example: with the character area already at CHARA_PLACE_MAX and
								// one card picked, an overflow of 1 is logged as the drop count.
								PlayLogInfo.Param[(int)SKILL_PARAM_0294.SELECT_DROP_NUM] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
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
						// Outside PvP no remote log arrives, so a SKILL entry with count 0 and
						// index -1 is queued; GetLog below reads it and the replay proceeds as if
						// nothing was picked.
						PlayLogInfo log = new PlayLogInfo(m_StateInfo.Clone());
						log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						log.LogType = PlayLogInfo.TYPE.SKILL;
						log.Param[(int)SKILL_PARAM_0294.SELECT_DECK_NUM] = 0;
						for(int j = 0; j < SELECT_NUM; j++) {
							log.Param[(int)SKILL_PARAM_0294.SELECT_DECK_INDEX + j] = -1;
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

						// Only a SKILL log carries this skill's choice; other log types go to the
						// phase's common handling while the state keeps waiting.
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
					int logSelectNum = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_0294.SELECT_DECK_NUM], 0, SELECT_NUM);
					// The logged count is clamped to 0..SELECT_NUM and indexes outside the deck
					// list are skipped, so m_SelectNum counts only cards found; e.g. count 1 with
					// index -1 gives m_SelectNum 0.
					List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);

					m_SelectNum = 0;
					for(int i = 0; i < logSelectNum; i++) {
						int index = PlayLogInfo.Param[(int)SKILL_PARAM_0294.SELECT_DECK_INDEX + i];
						if(index < 0 || index >= deck.Count) {
							continue;
						}
						m_SelectCard[m_SelectNum] = deck[index].Card;
						m_SelectNum++;
					}

					// The drop count is clamped to the length of m_DropIndex before its indexes
					// are copied.
					int logDropNum = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_0294.SELECT_DROP_NUM], 0, m_DropIndex.Length);
					for(int i = 0; i < logDropNum; i++) {
						m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0294.SELECT_DROP_INDEX + i];
					}

					m_DropCnt = 0;
					m_State = STATE.BATTLE_DROP_CHECK;
					break;
				}

				// 場の整理が必要か判定
				case STATE.BATTLE_DROP_CHECK: {
					// Each pass through BATTLE_DROP returns here, so discards repeat until the
					// picked cards plus placed characters fit within CHARA_PLACE_MAX.
					if(m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX) {
						m_DropNum = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;

						if(isSelectPlayer) {
							// The selecting player chooses the discard; the other side replays the
							// logged position m_DropIndex[m_DropCnt].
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
							// The chosen discard position goes into its own log slot for the other
							// side to replay.
							PlayLogInfo.Param[(int)SKILL_PARAM_0294.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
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
					// 選択したカードがない場合はここで保存
					if(isSelectPlayer && m_SelectNum <= 0) {
						// With nothing picked, the log is saved here; otherwise it is saved at a
						// later step.
						PlayLog.Instance.AddLog(PlayLogInfo);
					}

					for(int i = 0; i < m_SelectNum; i++) {
						m_SelectCard[i].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
						m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
						m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE);
						m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
						// New cards go after the existing characters: with 3 placed and 1 picked,
						// PosIndex is 3 and PosNum is 4.
						m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
						m_SelectCard[i].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;
						// Each further card starts its move 0.5 seconds after the one before.
						float delay = i * 0.5f;
						m_SelectCard[i].SetDelay(delay);

						// プレイヤーのリストに追加
						current_player.AppendList(current_player.CharacterCard, m_SelectCard[i].Info);
					}

					// 山札を追加した場合はデッキアウト判定
					if(m_SelectNum > 0) {
						// ログの保存
						if(isSelectPlayer && current_player.Deck.GetRestNum() <= m_SelectNum) {
							// If the deck holds no more cards than were taken, the selecting side
							// saves the log now, ahead of CheckDeckOut.
							PlayLog.Instance.AddLog(PlayLogInfo);
						}

						phase.CheckDeckOut(current_player, target_player);
					}

					// The deck is shuffled even when no card was taken, then every remaining deck
					// card is renumbered 0..Count-1 and flagged to move.
					current_player.Deck.Shuffle();
					List<CardInfo> deckCard = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
					for(int i = 0; i < deckCard.Count; i++) {
						deckCard[i].PosIndex = i;
						deckCard[i].PosNum = deckCard.Count;
						deckCard[i].SetState(CardInfo.STATE.MOVE);
						deckCard[i].SetState(CardInfo.STATE.CONTROL, false);
					}

					// 残り枚数の更新
					Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);
					m_State = STATE.EXEC;
					break;
				}

				// 演出終了待ち
				case STATE.EXEC: {
					// The step waits for every selected card to finish moving, and each card's
					// aura effect and sound play as soon as its own move ends.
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

					// Once all moves are done, the hand discard follows only if a card was placed;
					// with none, the skill ends here.
					if(!moveCheck) {
						// スキル発動できる場合
						m_State = (m_SelectNum > 0) ? STATE.FADE : STATE.END;
					}
					break;
				}

				// フェードイン開始
				case STATE.FADE: {
					// With cards in hand the discard flow starts; the non-selecting side first
					// loads the logged hand index to replay.
					if(current_player.HandCard.Count > 0) {

						Field.Instance.m_FieldUI.FadeIn(0.4f);

						if(!isSelectPlayer) {
							m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0294.SELECT_HAND_INDEX];
						}
						
						m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
						m_HandToDrop.StartFlow(isSelectPlayer);

						m_State = STATE.HAND_DROP;

					} else {
						// With an empty hand nothing is discarded; the selecting side logs -1 and
						// saves the log.
						if(isSelectPlayer) {
							PlayLogInfo.Param[(int)SKILL_PARAM_0294.SELECT_HAND_INDEX] = -1;
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						m_State = STATE.END;
					}
					break;
				}

				// 手札を捨札に送る
				case STATE.HAND_DROP: {
					// When the discard finishes, the selecting side records the chosen hand index
					// and saves the log.
					if(m_HandToDrop.UpdateFlow(Info, current_player)) {
						Field.Instance.m_FieldUI.FadeOut();
						// このスキルが選択したプレイヤー
						if(isSelectPlayer) {
							// 選択したカードのインデックス
							PlayLogInfo.Param[(int)SKILL_PARAM_0294.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
							// ログ保存
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						m_State = STATE.END;
					}
					break;
				}

				// 終了
				case STATE.END: {
					// END keeps returning true until Stop or Reset sets NONE.
					ret = true;
					break;
				}
			}

			return ret;
		}

		//! スキル停止
		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		//! スキル取り消し
		public override void Reset()
		{
			Stop();
		}
	}

	// 進化《ストライク》
	public class Evolution : DefaultEvolution
	{
		private const int DRAW_NUM = 1;	//!< ドロー枚数
		private const int LIFE_BORDER = 3;	//!< LIFE判定

		//! コンストラクタ
		public Evolution()
		{
		}

		//! スキル作成
		public static SkillBase Create()
		{
			Evolution skill = new Evolution();
			// Passes LIFE_BORDER 3, DRAW_NUM 1 and the HAND type to DefaultEvolution.SetParam.
			skill.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);
			return skill;
		}
	}
}
