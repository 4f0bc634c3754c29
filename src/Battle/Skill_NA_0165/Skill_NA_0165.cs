/*
 * Two skills for one card, each a state machine driven by the same cycle: IsExecute decides
 * whether to fire, Start moves into either a local step or a connection wait, and Update advances
 * one state per call until END makes it return true. Automatic runs in the opponent's turn: it
 * tracks the target player's selectable energy, and when that count rises it drops up to one of
 * that player's energy cards. Activated runs in the owner's main phase: it sends this card to the
 * drop, then returns chosen drop cards to the hand. On the side that is not operating, the choice
 * arrives through PlayLog; outside PvP, the thinking routine fills that log by calling AIPlayLog.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	namespace Skill_NA_0165
	{
		/****************************************************************//**
		 *
		 * 自動
		 *
		**********************************************************************/
		public class Automatic : SkillBase
		{
			// スキルパラメータのサブ
			//
			public enum SKILL_PARAM_SUB
			{
				/// <summary>
				/// PlayLogInfo.Param slot holding the PosIndex of the chosen energy card. AIPlayLog
				/// writes it and the replaying side reads it in ENERGY_SELECT; a value of -1 there
				/// makes ENERGY_CONNECT_WAITING end the skill without selecting.
				/// </summary>
				SELECT_INDEX_1	= 3,	// Index(エナジーを選んだ場合のみ)
			}

			// 選択枚数
			private const int SELECT_NUM = 1;

			// ステータス
			private enum STATE
			{
				/// <summary>
				/// Update handles ENERGY_SELECT, ENERGY_SELECT_WAIT, ENERGY_CONNECT_WAITING and
				/// END; IsExecute sets EXEC and Start leaves it.
				/// </summary>
				NONE = 0,

				EXEC,

				ENERGY_SELECT,
				ENERGY_SELECT_WAIT,

				ENERGY_SELECT_OUT,
				ENERGY_CONNECT_WAITING,

				ENERGY_MOVE,			// エナジーゾーンの整理中

				END,
			}

			// 現在のステータス
			private STATE m_State = STATE.NONE;

			// スキル実行者
			private Player m_CurrentPlayer = null;

			// エナジーを落とす共通処理
			private EnergyToDrop m_EnergyToDrop = new EnergyToDrop();
			// エナジー数
			private int m_EnergyNum;
			// 1ターンのスキル開始時の全エナジー数
			private int m_AllEnergyNum;
			// 逆転モードでスキルが発動されたかどうか
			private bool m_IsEvert = false;

			//----------------------------------------------------------------
			/**
			 * 自動から生成
			 *
			 * @param    無し
			 * @return   作成したクラス
			 */
			//----------------------------------------------------------------
			public static SkillBase Create()
			{
				return new Automatic();
			}

			// スキルタイプを取得する
			//
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.AUTOMATIC;
			}

			// スキルエフェクト
			// スキルの発動時のエフェクトを表示
			//
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(
					EffectManager.EFFECT.SKILL_EXEC,
					Card.gameObject,
					Card.GetCardEffectRot(),
					0.0f );
			}

			public override bool IsPlayEffect()
			{
				return true;
			}

			// 実行可能かチェック
			//
			public override bool IsExecute(
										StateInfo state_info,
										Player current_player,
										Player target_player )
			{
				// This runs before the state checks, so the low-water mark of selectable energy is
				// cleared at every END phase, whatever the state. The next turn's first check then
				// records a fresh mark.
				if( state_info.Phase == StateInfo.PHASE.END ){
					// スキルの条件に使用するエナジー数をターンの最後に初期化
					m_EnergyNum = -1;
				}


				// Only in NONE does the trigger logic run, and only here can the state become
				// EXEC.
				if( m_State == STATE.NONE ){
					// 自分のターンの時は実行しない
					if( IsCurrentTurn( state_info, current_player ) ){
						return false;
					}
					// キャラクターゾーンに存在しなければ実行しない
					if( Info.Position != CardInfo.POSITION.CHARACTER ){
						return false;
					}

					// フェイズで実行可能のもののみ
					switch( state_info.Phase ){
					case StateInfo.PHASE.DRAW:
					case StateInfo.PHASE.CHARGE:
					case StateInfo.PHASE.START:
						return false;
					}

					// 全エナジー数が記録時より増えていれば条件をリセットして実行しない
					int	energeNum = target_player.EnergyCard.Count;
					// -1 means "not recorded", so the current total becomes the baseline. The
					// fields start at 0 rather than -1, so a first check with any energy present
					// takes the branch below, and Reset then sets both marks to -1.
					if( m_AllEnergyNum == -1 ){
						m_AllEnergyNum = energeNum;
					}
					// Example: the baseline is 4 and a charge brings the total to 5, so Reset
					// clears both marks. The next call stores 5 as the new baseline, so added
					// energy never counts as a rise.
					if( energeNum > m_AllEnergyNum ){
						Reset();
						return false;
					}

					// 選択できるエナジー数が前回よりも増えていれば実行する
					int	selectableEnergeNum = target_player.GetSelectableEnergyCount();
					// m_EnergyNum holds the lowest selectable count seen so far. Example: 3
					// selectable gives a mark of 3; after one is used, 2 lowers the mark to 2; if
					// 3 become selectable again while the total stays the same, 3 > 2 fires the
					// skill.
					if( m_EnergyNum == -1 ||
						selectableEnergeNum < m_EnergyNum )
					{
						m_EnergyNum = selectableEnergeNum;
					}
					if( selectableEnergeNum > m_EnergyNum ){
						// A rise is consumed without firing when SetEvertInfo flagged it. The mark
						// goes back to -1, so the next call records the current count as the new
						// minimum, and the flag clears so only one rise is skipped.
						if( m_IsEvert ){
							// 逆転モードだったら条件をリセットする
							m_EnergyNum = -1;
							m_IsEvert = false;
						}else {
							m_State = STATE.EXEC;
							return true;
						}
					}
				}else if( m_State == STATE.EXEC ){
					return true;
				}else {
					// In any running or finished state, only an end-of-turn check returns the
					// skill to NONE; until then it reports false.
					if( IsEndTurn( state_info ) ){
						Reset();
					}
				}

				return false;
			}

			// スキルの開始
			// 実行可能ならtrue、不可能ならfalse
			//
			public override bool Start(
										Player current_player,
										Player target_player,
										PlayLogInfo log )
			{
				m_CurrentPlayer = current_player;

				// Start only proceeds from EXEC. The operating player performs the selection
				// locally, while the other side waits for the log carrying that choice.
				if( m_State == STATE.EXEC ){
					PlayLogInfo = log;

					if( IsOperationPlayer( StateInfo, current_player ) ){
						m_State = STATE.ENERGY_SELECT;
					}else {
						m_State = STATE.ENERGY_CONNECT_WAITING;
					}

					return true;
				}

				return false;
			}

			// スキルのアップデート
			//
			public override bool Update(
										PhaseBase phase,
										Player current_player,
										Player target_player )
			{
				bool	retval = false;

				switch( m_State )
				{
				// エナジー選択
				case STATE.ENERGY_SELECT:
					// If the target player has no energy cards, nothing can be dropped and the
					// skill ends straight away.
					if( target_player.EnergyCard.Count > 0 ){
						m_EnergyToDrop.TypeClear();

						// When IsPlayPlayerLog is true, the selection is made through a select
						// list that allows 0 to SELECT_NUM cards. Otherwise the single index is
						// replayed from the log's SELECT_INDEX_1 slot.
						bool	is_play_log_send = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

						if( is_play_log_send ){
							m_EnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
							m_EnergyToDrop.SelectCardListFlow.MinNum = 0;
							m_EnergyToDrop.SelectCardListFlow.MaxNum = SELECT_NUM;
						}else {
							m_EnergyToDrop.m_SelectNum = SELECT_NUM;
							m_EnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1] );
						}
						m_EnergyToDrop.StartFlow( is_play_log_send, target_player, current_player );

						m_State = STATE.ENERGY_SELECT_WAIT;
					}else {
						m_State = STATE.END;
					}
					break;

				// エナジー選択中
				case STATE.ENERGY_SELECT_WAIT:
					if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Info ) ){
						// Only the last DropCard entry is restated. The count guard avoids
						// indexing an empty drop.
						if( target_player.DropCard.Count > 0 ){
							int	dropCardIndex = target_player.DropCard.Count - 1;
							target_player.DropCard[dropCardIndex].SetState( CardInfo.STATE.REST, false );
							target_player.DropCard[dropCardIndex].SetState( CardInfo.STATE.CONTROL, false );
							target_player.DropCard[dropCardIndex].SetState( CardInfo.STATE.MOVE, true );
						}

						// Refreshes the energy count display for the target player's side after
						// the energy zone has changed.
						Field.Instance.m_FieldUI.SetEnergyNumber(
							target_player.EnergyCard,
							target_player.HeroCard.PlayerType );

						m_State = STATE.END;
					}
					break;

				// 相手の動向を待つ
				case STATE.ENERGY_CONNECT_WAITING:
					// 思考ルーチン(自動スキル)
					if( !Setting.Instance.m_IsPvp ){
						// Outside PvP, the AI answer is generated here and queued, so that GetLog
						// below can pick it up in this same call.
						PlayLogInfo ai_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill( current_player, this );
						if( ai_log != null ){
							PlayLog.Instance.AddLog( ai_log );
						}
					}
					
					// The clock is started only while it is stopped, so repeated waiting frames do
					// not restart it. It is stopped again as soon as any log arrives.
					if( ChessClock.Instance.IsStop() ){
						// 自動スキルプレイヤー側の時間計測を開始
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					// A null result means nothing has arrived yet; the state is unchanged and is
					// polled again on the next Update.
					PlayLogInfo connect_waiting_log = PlayLog.Instance.GetLog();
					if( connect_waiting_log != null ){
						ChessClock.Instance.StopTime();

						// スキル
						if( connect_waiting_log.LogType == PlayLogInfo.TYPE.SKILL ){
							// The received log replaces PlayLogInfo, so ENERGY_SELECT then replays
							// the index it carries.
							PlayLogInfo = connect_waiting_log;

							int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1];

							// スキルをしない
							if( select_index != -1 ){
								m_State = STATE.ENERGY_SELECT;
							}else {
								m_State = STATE.END;
							}
						}
						// その他
						else {
							// チャットなど処理を受けとる
							phase.CommonPlayLogSetting( connect_waiting_log );
						}
					}
					break;

				// スキル終了
				case STATE.END:
					// END returns true on every call until Reset moves the state back to NONE.
					retval = true;
					break;
				}


				return retval;
			}

			//----------------------------------------------------------------
			/**
			 * スキルをリセット
			 *
			 * @param    無し
			 * @return   無し
			 */
			//----------------------------------------------------------------
			public override void Reset()
			{
				// Both marks go to -1 so that the next IsExecute records fresh baselines;
				// m_IsEvert is left as it is.
				m_State = STATE.NONE;

				m_EnergyNum = -1;
				m_AllEnergyNum = -1;
			}

			//----------------------------------------------------------------
			/**
			 * CPU：対戦ログを設定する
			 *
			 * @param    無し
			 * @return   無し
			 */
			//----------------------------------------------------------------
			public override void AIPlayLog(
					PlayLogInfo		ai_log,
					Player			current_player,
					Player			target_player )
			{
				base.AIPlayLog( ai_log, current_player, target_player );

				// The default of -1 survives only when the target has no energy at all, which the
				// waiting side reads as "no selection".
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1] = -1;

				// エナジーゾーンに存在するカードをドロップさせる
				for( int i=0; i<target_player.EnergyCard.Count; i++ ){
					// 選択できるカード ※選択済みは除く
					if( target_player.EnergyCard[i].IsSelectableEnergy() ){
						// Picks the PosIndex of the first energy card that is still selectable, in
						// list order.
						ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1] = target_player.EnergyCard[i].PosIndex;
						break;
					}
				}
				if( ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1] == -1 ){
					// Fallback when no card is selectable: the foreach with break takes just the
					// first energy card, even though it is not selectable. Example: three energy
					// cards, all already selected, gives the PosIndex of the first.
					foreach( CardInfo check_card in target_player.EnergyCard ){
						ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1] = check_card.PosIndex;
						break;
					}
				}
			}

			public override void SetEvertInfo()
			{
				// The flag is set only while the skill is idle; IsExecute consumes it on the next
				// rise in selectable energy.
				if( m_State == STATE.NONE ){
					m_IsEvert = true;
				}
			}


		}

		/****************************************************************//**
		 *
		 * 起動
		 *
		**********************************************************************/
		public class Activated : SkillBase
		{
			/// <summary>
			/// Matched against a card's CharaID through CardTable.IsContainChar in
			/// IsSelectableCard.
			/// </summary>
			private string TARGET_CHARA_ID		= "孫悟空:Br";
			private string TARGET_CHARA_ID_2	= "ベジータ:Br";

			// スキルパラメータのサブ
			//
			public enum SKILL_PARAM_SUB
			{
				/// <summary>
				/// The count is stored in slot 3 and the indices in the consecutive slots 4 and 5.
				/// Readers address them as SELECT_TARGET_INDEX_1 + i, so a count of 2 reads slots 4
				/// and 5.
				/// </summary>
				SELECT_NUM				= 3,	// ドロップから選んだ枚数
				SELECT_TARGET_INDEX_1	= 4,	// ドロップから選んだカードのIndex
				SELECT_TARGET_INDEX_2	= 5,	// ドロップから選んだカードのIndex
			}

			// 選択枚数
			private const int SELECT_NUM = 1;

			// ステータス
			private enum STATE
			{
				/// <summary>
				/// The state moves NONE → THIS_DROP → BATTLE_DROP → DROP_BATTLE → END on the
				/// operating side, or NONE → CONNECT_WAITING → THIS_DROP or END on the waiting
				/// side.
				/// </summary>
				NONE = 0,			// 何もしていない

				THIS_DROP,			// このカードをドロップへ
				BATTLE_DROP,		// このカードのドロップ待ち
				DROP_BATTLE,		// ドロップ → 手札
				CONNECT_WAITING,	// 相手の同期待ち
				FADE_OUT,			// フェード終了待ち

				END,				// 終了
			}

			// 現在のステータス
			private STATE		m_State = STATE.NONE;

			private Player		m_CurrentPlayer = null;
			private Player		m_TargetPlayer = null;

			// バトルゾーンからドロップへ移す共通処理
			private BattleToDrop	m_BattleToDrop = new BattleToDrop();
			// ドロップから手札に加える
			private DropToHand		m_DropToHand = new DropToHand();

			//----------------------------------------------------------------
			/**
			 * 起動から生成
			 *
			 * @param    無し
			 * @return   作成したクラス
			 */
			//----------------------------------------------------------------
			public static SkillBase Create()
			{
				return new Activated();
			}

			// スキルタイプを取得する
			//
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.ACTIVATED_MAIN;
			}

			// スキルエフェクト
			// スキルの発動時のエフェクトを表示
			//
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(
					EffectManager.EFFECT.SKILL_EXEC,
					Card.gameObject,
					Card.GetCardEffectRot(),
					0.0f );
			}

			public override bool IsPlayEffect()
			{
				return true;
			}

			// スキルの計算中かチェック(true:計算中、false:終了)
			//
			public override bool IsRunning( Player current_player, Player target_player )
			{
				// Any state other than NONE counts as running, END included, until Reset or Stop.
				if( m_State != STATE.NONE ){
					return true;
				}
				return false;
			}

			// 実行可能かチェック
			//
			public override bool IsExecute(
										StateInfo state_info,
										Player current_player,
										Player target_player )
			{
				// 実行可能状態
				if( m_State == STATE.NONE ){
					// Every failing check returns the result of SetReady(false), so the ready flag
					// is updated on each evaluation.
					if( IsEnableSkill( current_player, target_player ) == false ){
						return SetReady( false );
					}

					// メインフェイズしか実行しない
					if( state_info.Phase != StateInfo.PHASE.MAIN ){
						return SetReady( false );
					}
					// 自分のターンの時のみ
					if( IsCurrentTurn( state_info, current_player ) == false ){
						return SetReady( false );
					}
					// キャラクターゾーンに存在しなければ実行しない
					if( Info.Position != CardInfo.POSITION.CHARACTER ){
						return SetReady( false );
					}

					// ドロップに選択できるカードがなければ実行しない
					bool	is_exist_selectable = false;
					// One drop card that passes IsSelectableCard is enough for the skill to be
					// offered; the scan stops at the first match.
					for( int i=0; i<current_player.DropCard.Count; i++ ){
						if( IsSelectableCard( current_player.DropCard[i] ) ){
							is_exist_selectable = true;
							break;
						}
					}
					if( is_exist_selectable == false ){
						return SetReady( false );
					}

					return SetReady( true );
				}

				// When IsExecute is called in any state other than NONE, the skill returns to NONE
				// and reports true.
				Reset();
				return true;
			}

			// スキルの開始
			// 実行可能ならtrue、不可能ならfalse
			//
			public override bool Start(
										Player current_player,
										Player target_player,
										PlayLogInfo log )
			{
				// From NONE, the operating player begins by dropping this card; the other side
				// waits for the log. SetReady(false) clears the offer once the skill has started.
				if( m_State == STATE.NONE ){
					PlayLogInfo = log;

					if( IsOperationPlayer( StateInfo, current_player ) ){
						m_State = STATE.THIS_DROP;
					}else {
						m_State = STATE.CONNECT_WAITING;
					}

					SetReady( false );
					return true;
				}else {
					// Starting while already running stops the skill and reports failure.
					Stop();
				}

				return false;
			}

			// スキルのアップデート
			//
			public override bool Update(
										PhaseBase phase,
										Player current_player,
										Player target_player )
			{
				bool	retval = false;

				switch( m_State )
				{
				// このカードをドロップへ
				case STATE.THIS_DROP:
					// Begins moving this card, found by its own PosIndex, from the battle zone to
					// the drop.
					m_BattleToDrop.StartFlow( false, Info.PosIndex, true, false, false );
					m_State = STATE.BATTLE_DROP;
					break;

				// ドロップ待ち
				case STATE.BATTLE_DROP:
					if( m_BattleToDrop.UpdateFlow( Card.Info, current_player ) ){
						// Opened here, before the drop-to-hand selection, and closed by
						// OpponentSelectEnd once that flow completes.
						OpponentSelectIn( current_player, target_player, false );

						// キャラクターゾーンの並びを整える
						for( int i=0; i<current_player.CharacterCard.Count; i++ ){
							current_player.CharacterCard[i].PosIndex = i;
							current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count;
							current_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
							current_player.CharacterCard[i].SetState( CardInfo.STATE.CONTROL, false );
						}

						bool	is_play_log_send = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

						m_DropToHand.TypeClear();

						if( is_play_log_send == false ){
							// When replaying, the count and the consecutive index slots from the
							// log define the selection instead of the select list.
							m_DropToHand.m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_NUM];
							// 選択したカードを加える
							for( int i=0; i<m_DropToHand.m_SelectNum; i++ ){
								m_DropToHand.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + i] );
							}
						}
						m_DropToHand.StartFlow( is_play_log_send, current_player, target_player );

						m_State = STATE.DROP_BATTLE;
					}
					break;

				// ドロップから手札に加える
				case STATE.DROP_BATTLE:
					if( m_DropToHand.UpdateFlow( phase, StateInfo, Info ) ){
						OpponentSelectEnd( current_player, target_player );
						m_State = STATE.END;
					}
					break;

				// 相手の動向を待つ
				case STATE.CONNECT_WAITING:
					// 思考ルーチン(自動スキル)
					if( !Setting.Instance.m_IsPvp ){
						PlayLogInfo ai_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill( current_player, this );
						if( ai_log != null ){
							PlayLog.Instance.AddLog( ai_log );
						}
					}

					if( ChessClock.Instance.IsStop() ){
						// 相手プレイヤー側の時間計測を開始
						ChessClock.Instance.CountStart( target_player.HeroCard.PlayerType );
					}

					PlayLogInfo connect_waiting_log = PlayLog.Instance.GetLog();
					if( connect_waiting_log != null ){
						ChessClock.Instance.StopTime();

						// スキル
						if( connect_waiting_log.LogType == PlayLogInfo.TYPE.SKILL ){
							PlayLogInfo = connect_waiting_log;

							// A count above 0 replays the whole sequence starting from THIS_DROP.
							// A count of 0 ends the skill without this card being dropped.
							if( connect_waiting_log.Param[(int)SKILL_PARAM_SUB.SELECT_NUM] > 0 ){
								m_State = STATE.THIS_DROP;
							}else {
								m_State = STATE.END;
							}
						}
						// その他
						else {
							// チャットなど処理を受けとる
							phase.CommonPlayLogSetting( connect_waiting_log );
						}
					}
					break;

				// フェード終了待ち
				case STATE.FADE_OUT:
					// Finishes only once the field UI reports that no fade is active.
					if( !Field.Instance.m_FieldUI.IsFadeActive() ){
						m_State = STATE.END;
					}
					break;

				// スキル終了
				case STATE.END:
					retval = true;
					break;
				}


				return retval;
			}

			// スキルの停止
			//
			public override void Stop()
			{
				m_State = STATE.NONE;
			}

			//----------------------------------------------------------------
			/**
			 * スキルをリセット
			 *
			 * @param    無し
			 * @return   無し
			 */
			//----------------------------------------------------------------
			public override void Reset()
			{
				// Reset and Stop both just return the state to NONE.
				Stop();
			}

			//----------------------------------------------------------------
			/**
			 * CPU：対戦ログを設定する
			 *
			 * @param    無し
			 * @return   無し
			 */
			//----------------------------------------------------------------
			public override void AIPlayLog(
					PlayLogInfo		ai_log,
					Player			current_player,
					Player			target_player )
			{
				base.AIPlayLog( ai_log, current_player, target_player );

				// Defaults mean "nothing chosen": a count of 0 and both index slots -1.
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_NUM] = 0;
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] = -1;
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_2] = -1;

				// Works on a copy, so that RemoveAll filters candidates without changing the
				// player's DropCard list.
				List<CardInfo>		dropCard = new List<CardInfo>( current_player.DropCard );

				// 絞り込み
				dropCard.RemoveAll(( CardInfo info ) => {
					return IsSelectableCard( info ) == false;
				});

				// 1枚目：優先順に探す
				int		first_index = -1;
				// Goes through the IDs in priority order. The first_index == -1 check keeps the
				// earliest match in that order, not the first match found in the drop.
				foreach( string sys_id in new string[]{ "154", "155", "156" } ){
					int	list_index = dropCard.FindIndex(( CardInfo x ) => {
						return x.SysID == sys_id;
					});
					if( list_index != -1 && first_index == -1 ){
						first_index = dropCard[list_index].PosIndex;
					}
				}

				// 2枚目：優先順に探す
				int		second_index = -1;
				// Looks for the second card in the same way, from a separate ID list.
				foreach( string sys_id in new string[]{ "157", "158", "159", "165" } ){
					int	list_index = dropCard.FindIndex(( CardInfo x ) => {
						return x.SysID == sys_id;
					});
					if( list_index != -1 && second_index == -1 ){
						second_index = dropCard[list_index].PosIndex;
					}
				}

				// Packs the found indices without gaps. Example: only the second is found, so it
				// goes into slot 4 and the count is 1; if both are found, they go into slots 4 and
				// 5 and the count is 2.
				int		select_num = 0;
				if( first_index != -1 ){
					ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + select_num] = first_index;
					select_num++;
				}
				if( second_index != -1 ){
					ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + select_num] = second_index;
					select_num++;
				}
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_NUM] = select_num;
			}

			//----------------------------------------------------------------
			/**
			 * 選択できるカードかどうか
			 *
			 * @param    CardInfo	info
			 * @return   bool		true:選択できる、false:できない
			 */
			//----------------------------------------------------------------
			protected bool IsSelectableCard( CardInfo info )
			{
				// A card is selectable when its CharaID contains either target string; all other
				// cards are rejected.
				if( CardTable.IsContainChar( info.CharaID, TARGET_CHARA_ID ) == false
					&& CardTable.IsContainChar( info.CharaID, TARGET_CHARA_ID_2 ) == false ){
					return false;
				}

				return true;
			}
		}

	}
}
