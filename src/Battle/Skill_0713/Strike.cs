/*
 * Runs a strike skill as a state machine shared by IsExecute, Start and Update, all driven by
 * m_State. Once the base strike check passes and at least one energy card exists, the active turn
 * player confirms, drops one energy card, then reveals the top deck card. That card goes into
 * battle if it is not an extra card and costs 3 or less; otherwise it is appended to the deck
 * tail. The other side waits in CONNECT_WAITING for the skill's play log and replays the same
 * choices from its Param slots, and Stop and Reset return everything to NONE.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Battle {
	namespace Skill_0713 {
		//=============================================================================
		/**
		*	概要	強襲
		*	○目的	 -
		*	×問題点 -
		*/
		//=============================================================================
		public class Strike : DefaultStrike {
			//=============================================================================
			/** CONST定数 */
			//=============================================================================
			private const int ENERGY_DROP_NUM = 1;		// 竜力D数
			/// <summary>
			/// Cards revealed per run; EXEC loops back to DRAW until m_DrawCnt reaches this count.
			/// </summary>
			private const int DRAW_NUM = 1;				// 引く枚数
			/// <summary>
			/// Highest Cost a revealed non-extra card may have and still be placed: cost 3 is
			/// placed, cost 4 goes to the deck tail.
			/// </summary>
			private const int TARGET_LEVEL_BORDER = 3;	// 対象レベル境界値

			//=============================================================================
			/** 変数定義 */
			//=============================================================================
			private EnergyToDrop m_EnergyToDrop = new EnergyToDrop();
			/// <summary>
			/// Placement sub-flow reused across runs, which is why MOVE_WAIT calls Clear before
			/// configuring it.
			/// </summary>
			private AddBattlePlace m_AddCardToBattle = new AddBattlePlace();

			//=============================================================================
			/** 変数定義 */
			//=============================================================================
			private STATE m_State;
			/// <summary>
			/// Cards handled in this run; Start zeroes it and EXEC increments it.
			/// </summary>
			private int m_DrawCnt;
			/// <summary>
			/// Drop indices copied into the log so far; it is both the next slot after
			/// SELECT_DROP_INDEX_1 and the count written to SELECT_DROP_NUM.
			/// </summary>
			private int m_DropCnt;
			private Card m_SelectCard;
			/// <summary>
			/// Time.time when the reveal tweens began; MOVE_WAIT waits until more than one second
			/// has passed.
			/// </summary>
			private float m_WaitTime;

			//=============================================================================
			/** 列挙定義 */
			//=============================================================================
			private enum SKILL_PARAM_0713 {
				/// <summary>
				/// Param slots shared by the live writer and the replaying reader, so both must use
				/// this layout: one energy drop puts its index at 5, one placement drop at 7.
				/// </summary>
				SELECT_CONFIRM = 3,
				SELECT_E2D_NUM = 4,
				SELECT_E2D_INDEX = 5,
				SELECT_DROP_NUM = 6,
				SELECT_DROP_INDEX_1 = 7,
			}
			//=============================================================================
			/** 処理フロー*/
			//=============================================================================
			private enum STATE {
				/// <summary>
				/// Update has no case for NONE, EXEC_WAIT, RESULT_CHECK, CONFIRM_WAIT or
				/// TWEEN_WAIT, so in those states it returns false until IsExecute, Start or a
				/// callback changes m_State.
				/// </summary>
				NONE = 0,
				RESULT_CHECK,
				EXEC_WAIT,

				FADE,
				CONFIRM,
				CONFIRM_WAIT,
				E2D_IN,
				E2D,

				DRAW,
				MOVE_WAIT,
				TWEEN_WAIT,
				BATTLE_SET,

				CONNECT_WAITING,
				CLOSE,
				EXEC,
				END
			}

			//=============================================================================
			/** 選択Index */
			//=============================================================================
			private enum SELECT_TYPE {
				/// <summary>
				/// Stored as int in the SELECT_CONFIRM slot, so the order of these values is part
				/// of the log format.
				/// </summary>
				NO,
				YES
			}

			//=============================================================================
			/** コントロール */
			//=============================================================================
			public Strike(){
			}
			// 初期化処理
			public static SkillBase Create() {
				return( new Strike() );
			}
			// 背景エフェクト表示中
			public override bool IsPlayEffect() {
				// The background effect counts as playing during the opening fade and while the
				// passive side waits for the log.
				if (m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING){
					return true;
				}
				return false;
			}
			// 処理開始
			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ){
				if (m_State == STATE.NONE)
				{
					// First call qualifies the skill and moves to EXEC_WAIT, so repeated checks
					// before Start keep answering true.
					if (!IsExecuteStrikeSkill(state_info, current_player, target_player))
					{
						return false;
					}
					// エネルギーが0枚以下の場合、実行できない
					if( current_player.EnergyCard.Count < ENERGY_DROP_NUM ){
						return false;
					}
					m_State = STATE.EXEC_WAIT;
					return true;
				}
				else if (m_State == STATE.EXEC_WAIT)
				{
					return true;
				}

				// 現在のバトルカードの場合は処理を終了する
				if( current_player.AttackCard != null && current_player.AttackCard.UID == Info.UID ){
					return false;
				}

				// RESULT_CHECK resets the skill to NONE and reports it as not executing.
				if (m_State == STATE.RESULT_CHECK)
				{
					Stop();
					return false;
				}

				return true;
			}
			//-----------------------------------------------------
			// 処理開始
			public override bool Start( Player current_player, Player target_player, PlayLogInfo log ){
				// Start proceeds only from EXEC_WAIT; any other state is reset through Stop and
				// refused.
				if (m_State == STATE.EXEC_WAIT)
				{
					m_DrawCnt = 0;
					m_DropCnt = 0;
					// The active turn player makes the choices live; the other side waits for them
					// in the log.
					m_State = IsActiveTurnPlayer(StateInfo, current_player) ?
						STATE.FADE : STATE.CONNECT_WAITING;
					return true;
				}
				Stop();
				return false;
			}
			//-----------------------------------------------------
			// 毎フレーム更新処理
			public override bool Update( PhaseBase phase, Player current_player, Player target_player ){
				bool ret = false;

				switch( m_State ){
				case STATE.FADE:
					// A fresh log for each run; the confirm callbacks and later states write their
					// choices into its Param.
					PlayLogInfo = new PlayLogInfo(StateInfo);
					PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);

					Field.Instance.m_FieldUI.FadeIn(0.4f);
					m_State = STATE.CONFIRM;
					break;

				case STATE.CONFIRM:
					Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_Confirm"));
					Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
					Field.Instance.m_FieldUI.SetConfirmButtonActive(true);
					if (ChessClock.Instance.IsStop())
					{	//時間停止中なら再開
						ChessClock.Instance.CountStart(Info.PlayerType);
					}
					// Red declines by recording NO, submitting the log at once and closing; blue
					// records YES and moves on without submitting, since EXEC adds the log later.
					Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() => {
						ChessClock.Instance.StopTime();
						PlayLogInfo.Param[(int) SKILL_PARAM_0713.SELECT_CONFIRM] = (int) SELECT_TYPE.NO;
						// ログに追加する
						PlayLog.Instance.AddLog(PlayLogInfo);
						m_State = STATE.CLOSE;
					});
					Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() => {
						ChessClock.Instance.StopTime();
						PlayLogInfo.Param[(int) SKILL_PARAM_0713.SELECT_CONFIRM] = (int) SELECT_TYPE.YES;
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
						Field.Instance.m_HandScrollList.End();
						m_State = STATE.E2D_IN;
					});
					// Idles in CONFIRM_WAIT until a button callback sets the next state.
					m_State = STATE.CONFIRM_WAIT;
					break;

				case STATE.E2D_IN:
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
					Field.Instance.m_FieldUI.FadeOut(null, 0f);
					m_EnergyToDrop.TypeClear();
					// When IsPlayPlayerLog is true the player must pick exactly ENERGY_DROP_NUM
					// cards; otherwise the count and indices are read back from Param[4] and
					// Param[5] onward.
					bool select_online = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
					if (select_online)
					{
						m_EnergyToDrop.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
						m_EnergyToDrop.SelectCardListFlow.NeedNum = ENERGY_DROP_NUM;
					}
					else
					{	//ログからセットしちゃう
						int select_num = PlayLogInfo.Param[(int) SKILL_PARAM_0713.SELECT_E2D_NUM];
						m_EnergyToDrop.m_SelectNum = select_num;
						for (int i = 0; i < select_num; ++i)
						{
							m_EnergyToDrop.AddSelectIndex(PlayLogInfo.Param[(int) SKILL_PARAM_0713.SELECT_E2D_INDEX + i]);
						}
					}
					m_EnergyToDrop.StartFlow(select_online, current_player, target_player);
					m_State = STATE.E2D;
					break;

				case STATE.E2D:
					// When the drop flow finishes, the live side copies its selection into the
					// log: one selected index gives Param[4] = 1 and Param[5] = that index.
					if (m_EnergyToDrop.UpdateFlow(phase, StateInfo, Card.Info))
					{	//次のエフェクトへ.
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							int select_num = m_EnergyToDrop.m_SelectNum;
							PlayLogInfo.Param[(int) SKILL_PARAM_0713.SELECT_E2D_NUM] = select_num;
							for (int i = 0; i < select_num; ++i)
							{
								PlayLogInfo.Param[(int) SKILL_PARAM_0713.SELECT_E2D_INDEX + i] = m_EnergyToDrop.m_SelectIndex[i];
							}
						}
						m_State = STATE.DRAW;
					}
					break;

				case STATE.DRAW:
					// Takes the first card at the deck position as the revealed card, marks it
					// CONTROL and tweens it forward over 0.5 seconds.
					List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
					m_SelectCard = deck[0].Card;
					m_SelectCard.Info.SetState(CardInfo.STATE.CONTROL, true);
					m_SelectCard.SetMoveTween(new Vector3(0f, 0f, -300f), 0.5f, 0f, false, null);
					m_SelectCard.SetRotateTween(new Vector3(0f, 0f, 0f), 0.5f, 0f, false, null);
					m_SelectCard.SetScaleTween(new Vector3(1f, 1f, 1f), 0.5f, 0f);
					m_WaitTime = Time.time;
					m_State = STATE.MOVE_WAIT;
					break;

				case STATE.MOVE_WAIT:
					// Judges the card only after the one-second wait, once the reveal tweens have
					// had time to finish.
					if( Time.time - m_WaitTime > 1.0f ){
						// バトルに置けるかチェック
						bool isBattlePlacement = !m_SelectCard.Info.IsExtraCard() && m_SelectCard.Info.Cost <= TARGET_LEVEL_BORDER;
						if (isBattlePlacement)
						{
							// The active turn player chooses placement drops live; otherwise they
							// are replayed from Param[6] and Param[7] onward.
							bool is_select_online = IsActiveTurnPlayer(StateInfo, current_player);
							m_AddCardToBattle.Clear();
							m_AddCardToBattle.m_IsRest = true;
							m_AddCardToBattle.m_IsShuffle = false;
							m_SelectCard.Info.Position = CardInfo.POSITION.CHARACTER;
							if (!is_select_online)
							{
								int num = PlayLogInfo.Param[(int) SKILL_PARAM_0713.SELECT_DROP_NUM];
								m_AddCardToBattle.m_DropNum = num;
								for (int i = 0; i < num; ++i)
								{
									m_AddCardToBattle.AddDropIndex(PlayLogInfo.Param[(int) SKILL_PARAM_0713.SELECT_DROP_INDEX_1 + i]);
								}
							}
							// Places just this one card, with the deck as its source position.
							m_AddCardToBattle.StartFlow(Card.Info, is_select_online, 1, new Card[] { m_SelectCard }, 
								CardInfo.POSITION.DECK);

							// Default next state; overridden just below when the live player's
							// character area is already full.
							m_State = STATE.BATTLE_SET;
							// With CHARA_PLACE_MAX characters already present, the card is lifted
							// and shrunk and the confirm window is moved; TWEEN_WAIT idles until
							// the move tween's callback returns to BATTLE_SET.
							if (is_select_online && current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
							{	//バトルが無くなる
								Field.Instance.m_FieldUI.SetConfirmWindowPos(250f);
								m_SelectCard.SetMoveTween(new Vector3(0f, 50f, -300f), 0.5f, 0f, true, ()=> {
									m_State = STATE.BATTLE_SET;
								});
								m_SelectCard.SetRotateTween(new Vector3(0f, 0f, 0f), 0.5f, 0f, false, null);
								m_SelectCard.SetScaleTween(new Vector3(0.8f, 0.8f, 1f), 0.5f, 0f);
								m_State = STATE.TWEEN_WAIT;
							}
						}
						else
						{
							// Not placeable: appended to the deck tail, released from CONTROL and
							// flagged MOVE so EXEC waits for it, and the remaining deck count is
							// passed to DeckParamUpdate.
							current_player.Deck.TailAddCard(m_SelectCard.Info);
							m_SelectCard.Info.SetState(CardInfo.STATE.CONTROL, false);
							m_SelectCard.Info.SetState(CardInfo.STATE.MOVE, true);
							Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(), Info.PlayerType);
							m_State = STATE.EXEC;
						}
					}
					break;

				case STATE.BATTLE_SET:
					if( m_AddCardToBattle.UpdateFlow( phase, StateInfo, m_SelectCard.Info, current_player, target_player ) ){
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							// Records one drop index per placement at slot 7 + m_DropCnt: a single
							// drop writes Param[7], and EXEC later writes m_DropCnt = 1 into
							// Param[6].
							if (m_AddCardToBattle.GetDropNum() > 0)
							{
								PlayLogInfo.Param[(int) SKILL_PARAM_0713.SELECT_DROP_INDEX_1 + m_DropCnt] = m_AddCardToBattle.m_DropIndex[m_DropCnt];
								++m_DropCnt;
							}
						}
						// Moves the card's GameObject back to the Unity layer named Default.
						m_SelectCard.SetLayer(LayerMask.NameToLayer("Default"));
						m_State = STATE.EXEC;
					}
					break;

				case STATE.CONNECT_WAITING:
					// Outside PvP, a declining SKILL log is built here from a clone of StateInfo,
					// stamped with the current player's ID and added.
					if (!Setting.Instance.m_IsPvp)
					{	//自分のインスタンスはない.
						PlayLogInfo play_log_info = new PlayLogInfo(StateInfo.Clone());
						play_log_info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						play_log_info.LogType = PlayLogInfo.TYPE.SKILL;
						play_log_info.Param[(int) SKILL_PARAM_0713.SELECT_CONFIRM] = (int) SELECT_TYPE.NO;
						// ログに追加する
						PlayLog.Instance.AddLog(play_log_info);
					}
					if (ChessClock.Instance.IsStop())
					{	//時間停止中なら再開
						ChessClock.Instance.CountStart(Info.PlayerType);
					}
					// Checks for one log per Update call: a SKILL log becomes PlayLogInfo, where
					// YES replays from E2D_IN and NO ends; other log types go to
					// phase.CommonPlayLogSetting and waiting continues.
					PlayLogInfo log = PlayLog.Instance.GetLog();
					if (log != null)
					{
						ChessClock.Instance.StopTime();
						if (log.LogType == PlayLogInfo.TYPE.SKILL)
						{
							PlayLogInfo = log;
							if (PlayLogInfo.Param[(int) SKILL_PARAM_0713.SELECT_CONFIRM] == (int) SELECT_TYPE.YES)
							{
								m_State = STATE.E2D_IN;
							}
							else
							{
								m_State = STATE.END;
							}
						}
						else
						{	//それ以外
							phase.CommonPlayLogSetting(log);
						}
					}
					break;

				case STATE.EXEC:
					// Waits while the card still has MOVE set.
					if (m_SelectCard.Info.IsState(CardInfo.STATE.MOVE))
					{	//移動中
						break;
					}
					++m_DrawCnt;
					// With DRAW_NUM 1 the first pass finishes: the live side stores the drop
					// count, submits the log and moves to END.
					if( m_DrawCnt >= DRAW_NUM ){
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							PlayLogInfo.Param[(int) SKILL_PARAM_0713.SELECT_DROP_NUM] = m_DropCnt;
							// ログに追加する
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						m_State = STATE.END;
					}
					else
					{
						m_State = STATE.DRAW;
					}
					break;

				case STATE.CLOSE:
					// Declined path: fades out over 0.2 seconds and hides the confirm window and
					// buttons.
					Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					m_State = STATE.END;
					break;

				case STATE.END:
					// Only END reports completion; every other state returns false.
					ret = true;
					break;
				}

				return( ret );
			}
			//-----------------------------------------------------
			// 処理中断
			public override void Stop(){
				// Returning to NONE makes the next IsExecute run its entry checks again; Reset
				// reuses this each turn.
				m_State = STATE.NONE;
			}
			//-----------------------------------------------------
			// 毎ターンごとのフラグリセット処理.
			public override void Reset() {
				Stop();
			}
		}
	}
}
