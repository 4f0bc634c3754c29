/*
 * Runs a once-per-attack-phase skill as a state machine. IsExecute offers it only when another
 * character card on the player's side both passes IsPlayerSkillBreak and has the Bo_Jack feature.
 * Start picks the first state. Update then either shows a yes/no confirm to the local player or
 * waits for a skill log from the other side; with no PvP, SetAILog writes that log for an AI
 * player. On "yes", a one-card battle break runs and the field is powered up by the chosen card's
 * original power. Stop undoes that power-up and clears the per-turn flags.
 */
using UnityEngine;
using System;
using Battle;

/*
 * @brief 念動力
 */
namespace Battle.Skill_0517 {
	public class Attack : DefaultAttack {

		//! 実行状態
		public enum STATE {
			NONE,
			FADE,				//! フェードイン
			CONFIRM,			//! スキル実行の確認
			CONFIRM_WAIT,			//! 確認待ち
			CONNECT_WAITING,		//! 通信待機
			BATTLE_BREAK_IN,		//! バトルブレーク開始
			BATTLE_BREAK,			//! バトルブレーク
			POWER_UP,			//! パワーアップ
			CLOSE,				//! 閉じる
			/// <summary>
			/// CONFIRM_WAIT and CLOSE_WAIT have no case in Update, so Update returns false in them
			/// until a button or fade-out callback moves the state on.
			/// </summary>
			CLOSE_WAIT,			//! 閉じ終わるのを待つ
			EXEC,				//! 実行
		}

		//! 確認用
		public enum SELECT_TYPE {
			NO,				//! いいえ
			YES,				//! はい
		}

		//! モード時に利用
		public enum SKILL_PARAM_0517 {
			/// <summary>
			/// Indices into PlayLogInfo.Param. The local player's log and the log received in
			/// CONNECT_WAITING use the same slots, so both sides read the choice and the selected
			/// card the same way.
			/// </summary>
			SELECT_CONFIRM	= 3,		// 選択(0:いいえ、1:はい)
			SELECT_CHARACTER_INDEX = 4,	// 選択したキャラのインデックス
		}

		//! バトルブレーク枚数
		public const int BREAK_NUM = 1;

		private STATE	m_State						= STATE.NONE;	//! ステート
		/// <summary>
		/// Holds the selected card's OriginalPower, for example 3, from BATTLE_BREAK until Stop.
		/// Stop uses the same value to remove exactly what POWER_UP added. Zero means nothing to
		/// remove.
		/// </summary>
		private int	m_PowerUpParam				= 0;			//! パワーアップ量

		/// <summary>
		/// Makes the condition check in IsExecute run at most once until Stop or the reset branch
		/// clears it.
		/// </summary>
		private bool	m_IsAttackDone				= false;		//! このターン、攻撃フェイズが終わったか
		private bool	m_IsExecute					= false;		//! 今回のターンでスキルを使うかどうか

		//! バトルブレーク
		private BattleToBreak m_BattleToBreak		= new BattleToBreak();



		/**
		 * @brief Attackクラスのインスタンス作成
		 *
		 * @return SkillBaseクラスのインスタンス
		 */
		public static SkillBase Create() {
			return new Attack();
		}

		/**
		 * @brief エフェクトを再生するか
		 */
		public override bool IsPlayEffect() {
			// Effects play only while the skill is opening: the fade for the local player, or the
			// wait for the other side's choice.
			return ( m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING );
		}

		/**
		 * @brief 実行中かどうか
		 *
		 * @param current_player 現在のプレイヤー
		 * @param target_player  対戦相手のプレイヤー
		 * @return 実行中かどうか（true:実行中 false:実行されていない）
		 */
		public override bool IsRunning( Player current_player, Player target_player ) {
			// 実行中
			if ( m_State != STATE.NONE ) {
				return true;
			}

			return false;
		}

		/**
		 * @brief 実行可能かどうか
		 *
		 * @param state_info ステート情報
		 * @param current_player 現在のプレイヤー
		 * @param target_player 対戦相手のプレイヤー
		 * @return 実行可能かどうか（true:実行可能 false:実行不可）
		 */
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ) {

			// 実行可能かどうか
			if ( m_State == STATE.NONE && m_IsAttackDone == false ) {

				// スキル実行条件（踏み込みMPチェック）
				if ( IsExecuteAttackSkill(state_info, current_player) == false ) {
					// The flag is not set yet, so a failed MP check is tried again on the next
					// call.
					return false;
				}

				// 攻撃フェイズが終わった
				m_IsAttackDone = true;

				// スキルがすでに使われている
				if ( IsEnableSkill(current_player, target_player) == false ) {
					// m_IsAttackDone is already true here, so this refusal holds for the rest of
					// the phase until the flag is cleared.
					return false;
				}

				// 発動条件を満たすかどうか
				for ( int i = 0; (i < current_player.CharacterCard.Count); i++ ) {
					// 使用カードが対象
					if ( current_player.CharacterCard[i].UID == this.Card.Info.UID ) {
						// The card using this skill can never satisfy its own condition.
						continue;
					}

					// スキル発動条件を満たす
					if ( IsPlayerSkillBreak( current_player, current_player.CharacterCard[i] ) == false ) {
						continue;
					}

					// ボー・ジャックチェック
					if ( CardTable.IsFeatureBo_Jack(current_player.CharacterCard[i].FeatureID) ) {
						// 発動可能
						m_StateInfo = state_info;
						// Keeps the player so that the later power-up and the power-down in Stop
						// act on the same side.
						aip = current_player;

						// The first matching card is enough; later calls then take the m_IsExecute
						// branch below instead of checking again.
						m_IsExecute = true;
						return true;
					}
				}
				return false;

			}
			// After a successful check, keeps reporting the skill as executable until it starts,
			// unless the using card has left the screen.
			if ( m_State == STATE.NONE && m_IsExecute == true ) {

				// 使用カードが画面から消えた
				if ( IsEffectExitPos( Info ) == true ) {
					// スキル中止
					Stop();
					return false;
				}
				// 実行中
				return true;
			}

			// スキルのフェイズかどうか
			if ( (IsCurrentBattlePhase( state_info, current_player ) == false) &&
				(IsEffectExitPos( Info ) == false)
			) {
				// Outside this skill's battle phase, an idle skill keeps its flags, unless the
				// card has left the screen.
				return false;
			}

			// このスキルを攻撃に使用しなかったので
			// スキルも使わない状態にしておく
			if ( m_State == STATE.NONE ) {
				// Back in the phase while still idle means the skill was not used for the attack.
				// Both flags are cleared so the next attack phase can check again.
				m_IsAttackDone = false;

				// 使わない
				m_IsExecute			= false;

				return false;
			}

			// 実行中
			return true;
		}

		/**
		 * @brief スキル開始
		 *
		 * @param current_player 現在のプレイヤー
		 * @param target_player  対戦相手のプレイヤー
		 * @param log プレイログ
		 * @return 開始したかどうか（true:開始した false:開始しなかった）
		 */
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ) {
			// Set again here because Start can follow an IsExecute that returned true on an
			// earlier call.
			aip = current_player;

			// 使われていない
			if ( m_State == STATE.NONE ) {
				// ユーザーが操作する側だったら確認を入れる
				m_State = m_StateInfo.IsPlayPlayer() ? STATE.FADE : STATE.CONNECT_WAITING;

				// 開始
				return true;
			}

			// スキル中止
			Stop();

			// 使用しない
			return false;
		}

		/**
		 * @brief スキル更新
		 *
		 * @param phase フェイズ
		 * @param current_player 現在のプレイヤー
		 * @param target_player 対戦相手のプレイヤー
		 * @return スキルを実行するかどうか（true:実行する false:実行しない）
		 */
		public override bool Update( PhaseBase phase, Player current_player, Player target_player ) {
			// Update returns true only in EXEC; every other state returns false and is polled
			// again.
			bool ret = false;

			switch ( m_State ) {
				case STATE.FADE: {
						// ボタンを押せないように
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						// フェードイン
						Field.Instance.m_FieldUI.FadeIn( 0.4f );

						// プレイログ初期化
						this.PlayLogInfo = new PlayLogInfo( m_StateInfo );
						// The local player's log is created here and filled by the confirm
						// callbacks and the battle break.
						this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

						// 確認
						m_State = STATE.CONFIRM;
					}break;

				case STATE.CONFIRM: {
						// 確認表示
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Skill_Confirm" ) );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
						Field.Instance.m_FieldUI.SetConfirmButtonActive( true );
						// Runs the chess clock while the player decides; both callbacks stop it
						// again.
						if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() ) {
							SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
						}

						Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(
							()=>{
								SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
								this.PlayLogInfo.Param[ (int)SKILL_PARAM_0517.SELECT_CONFIRM ] = (int)SELECT_TYPE.YES;
								m_State = STATE.BATTLE_BREAK_IN;
							}
						);
						Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(
							()=>{
								SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
								this.PlayLogInfo.Param[ (int)SKILL_PARAM_0517.SELECT_CONFIRM ] = (int)SELECT_TYPE.NO;
								// A "no" goes into the log at once, since no battle break follows
								// that could add it later.
								PlayLog.Instance.AddLog( this.PlayLogInfo );

								m_State = STATE.CLOSE;
							}
						);

						// 選択待ち
						m_State = STATE.CONFIRM_WAIT;
					}break;

				case STATE.CONNECT_WAITING: {
						// ★通信
						if(Setting.Instance.m_IsPvp == false) {
							// AIのプレイヤーの場合
							PlayLogInfo sendLog = new PlayLogInfo(m_StateInfo.Clone());
							// The log is attributed to the current player, so SetAILog fills it
							// only when that player is the AI.
							sendLog.LogStateInfo.PlayPlayerID = current_player.Info.ID;
							sendLog.LogType = PlayLogInfo.TYPE.SKILL;

							// AIの判定を決める
							SetAILog( current_player, target_player, sendLog );

							// プレイログを追加
							PlayLog.Instance.AddLog(sendLog);
						}

						// 止まっていたら時計を動かす
						if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() ) {
							SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
						}

						// 通信して確認結果（相手がスキルを使うかどうか）
						PlayLogInfo log = PlayLog.Instance.GetLog();
						// Polled every frame until a log arrives. The clock stops as soon as any
						// log is received.
						if(log != null) {
							SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

							// スキルのログかどうか
							if(log.LogType == PlayLogInfo.TYPE.SKILL) {
								this.PlayLogInfo = log;
								// Any value other than YES skips straight to EXEC with no
								// power-up.
								if(this.PlayLogInfo.Param[ (int)SKILL_PARAM_0517.SELECT_CONFIRM ] == (int)SELECT_TYPE.YES) {
									// 使う
									m_State = STATE.BATTLE_BREAK_IN;
								} else {
									// 使わない
									m_State = STATE.EXEC;
								}
							} else {
								// このスキルのログじゃなかった
								phase.CommonPlayLogSetting(log);
							}
						}
					}break;

				case STATE.BATTLE_BREAK_IN:	{
						// フェードイン
						Field.Instance.m_FieldUI.FadeIn( 0.4f );
						// 確認閉じる
						Field.Instance.m_FieldUI.SetConfirmButtonActive( false );

						// バトルブレークに入る
						for ( int i = 0; i < current_player.CharacterCard.Count; i++ ) {
							CardInfo cardInfo		= current_player.CharacterCard[ i ];

							// 自分以外、スキル発動条件を満たし、ボー・ジャックの場合は最前面に持ってくる
							if(	( this.Card.Info.UID != cardInfo.UID ) &&
								(CardTable.IsFeatureBo_Jack(cardInfo.FeatureID) == true) &&
								( IsPlayerSkillBreak( current_player, cardInfo ) == true ) ) {

								// Only cards that meet the same condition as IsExecute are raised
								// to the top layer; all others, including the using card, are
								// dimmed.
								current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
							} else {
								current_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, true );
							}
						}

						// バトルブレーク開始
						bool isPlayPlayer = m_StateInfo.IsPlayPlayer();
						if ( isPlayPlayer == false ) {
							// 相手が選択したキャラ
							m_BattleToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0517.SELECT_CHARACTER_INDEX ];
						}
						// For the other side, the card index comes from the received log instead
						// of the selection screen. BREAK_NUM limits the selection to one card.
						m_BattleToBreak.StartFlow( isPlayPlayer, BREAK_NUM, false, true );
						m_State = STATE.BATTLE_BREAK;
					}break;

				case STATE.BATTLE_BREAK: {
						// Waits until the battle-break flow reports done. The local player then
						// writes the chosen index into the log and sends it, so the other side
						// replays the same choice.
						if ( m_BattleToBreak.UpdateFlow( Info, current_player, target_player ) == true ) {
							// フェードアウト
							Field.Instance.m_FieldUI.FadeOut(null, 0f);

							// ユーザーが操作する物
							if(m_StateInfo.IsPlayPlayer() == true) {
								// 選択した相手
								this.PlayLogInfo.Param[ (int)SKILL_PARAM_0517.SELECT_CHARACTER_INDEX ] = m_BattleToBreak.m_SelectCharaIndex[0];

								// バトルブレークが終わったのでプレイログに追加
								PlayLog.Instance.AddLog( this.PlayLogInfo );
							}

							// パワーアップを処理するために保存
							m_PowerUpParam	= m_BattleToBreak.m_SelectCard[0].Info.OriginalPower;

							// パワーアップ
							m_State = STATE.POWER_UP;
						}
					}break;

				case STATE.POWER_UP: {
						// バトルブレーク選択していないを元に戻す
						for ( int i = 0; i < current_player.CharacterCard.Count; i++ ) {
							// 最前面レイヤーを元に戻す
							current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );

							// Undoes the layer and dimming for every card from BATTLE_BREAK_IN,
							// whatever branch each card took.
							current_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
						}

						// パワーアップ
						CommonFieldPowerUp( aip, m_PowerUpParam );

						m_State = STATE.EXEC;
					}break;

				case STATE.CLOSE: {
						// 確認閉じる
						Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

						// The state goes to CLOSE_WAIT below first, and only the fade-out callback
						// moves it to EXEC.
						Field.Instance.m_FieldUI.FadeOut(
							() => {
								// 実行する
								m_State = STATE.EXEC;
							}, 0.5f
						);

						// 閉じる
						m_State = STATE.CLOSE_WAIT;
					}break;

				case STATE.EXEC: {
						// スキル実行
						ret = true;
					}break;
			}

			return ret;
		}

		/**
		 * @brief スキル中止
		 */
		public override void Stop() {
			// 使用しない状態に戻す
			m_IsAttackDone			= false;

			// 使わない
			m_IsExecute				= false;

			// パワーアップ解除
			if ( m_PowerUpParam != 0 ) {
				// Removes the power added in POWER_UP and zeroes the amount, so calling Stop a
				// second time does nothing more.
				CommonFieldPowerDown( aip, m_PowerUpParam, null, false );
				m_PowerUpParam = 0;
			}

			// ステートを初期状態に戻しておく
			m_State					= STATE.NONE;
		}

		/**
		 * @brief スキルをリセットする
		 */
		public override void Reset() {

			// スキルを中止する
			Stop();
		}

		/**
		 * @brief 期待率
		 */
		public override int ExpectationPower() {
			// The skill gives no expected power.
			return 0;
		}

		//! AIの行動ログをセットする
		private void SetAILog( Player current_player, Player target_player, PlayLogInfo log ) {
			// Acts only on the AI's own log. The default answer is "no"; it becomes "yes" only
			// when the AI attacks the hero and a weaker card exists.
			if ( (log.LogStateInfo.PlayPlayerID == current_player.Info.ID) &&
				(current_player.IsAI() == true ) ) {
				
				// スキルを使わないと初期値を決めておく
				log.Param[ (int)SKILL_PARAM_0517.SELECT_CONFIRM ] = (int)SELECT_TYPE.NO;

				// 攻撃対象が英雄の時
				if(( current_player.TargetCard != null ) &&
					( current_player.TargetCard.Position == CardInfo.POSITION.HERO ) ) {
					// 相手の英雄よりパワーの低いキャラクターの中から、最もパワーの低いものを選ぶ
					int selectPosIndex	= -1;
					int selectPower		= -1;
					for ( int i = 0; i < current_player.CharacterCard.Count; i++ ) {
						CardInfo cardInfo = current_player.CharacterCard[i];
						// 攻撃に使っておらず、待機状態で、パワーが相手の英雄より低いものを探す
						if ( (cardInfo.IsState(CardInfo.STATE.USE_ATTACK) == false ) &&
							(cardInfo.IsState(CardInfo.STATE.REST) == true) &&
							(cardInfo.Power < target_player.HeroCard.Power)
						) {
							// The strict comparison keeps the first card in list order on a tie.
							// Example: hero power 5, cards with power 3 (rest), 2 (not rest), 4
							// (rest); this pass picks the card with power 3.
							if ( (selectPower == -1) ||
								(cardInfo.Power < selectPower) ) {
								// 選択
								selectPosIndex	= cardInfo.PosIndex;
								selectPower		= cardInfo.Power;
							}
						}
					}

					// 待機状態を見ない条件で探す
					if ( selectPosIndex == -1 ) {
						// Runs only when no resting card qualified. In the example above with no
						// card at rest, it picks the card with power 2.
						for ( int i = 0; i < current_player.CharacterCard.Count; i++ ) {
							CardInfo cardInfo = current_player.CharacterCard[i];
							// 攻撃に使っておらず、パワーが相手の英雄より低いものを探す
							if ( (cardInfo.IsState(CardInfo.STATE.USE_ATTACK) == false ) &&
								(cardInfo.Power < target_player.HeroCard.Power)
							) {
								if ( (selectPower == -1) ||
									(cardInfo.Power < selectPower) ) {
									// 選択
									selectPosIndex	= cardInfo.PosIndex;
									selectPower		= cardInfo.Power;
								}
							}
						}
					}

					// スキルを選択
					if ( selectPosIndex != -1) {
						// PosIndex is stored, not the list index; BATTLE_BREAK_IN copies it into
						// the battle break's selection.
						log.Param[ (int)SKILL_PARAM_0517.SELECT_CONFIRM ]				= (int)SELECT_TYPE.YES;
						log.Param[ (int)SKILL_PARAM_0517.SELECT_CHARACTER_INDEX ]		= selectPosIndex;
					}
				}
			}
		}
	}
}
