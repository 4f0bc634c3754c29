/*
 * Runs an attack-step skill that lets the owner move at most one energy card matching
 * TARGET_CARD_CHARID to the bullet area and raise attack parameters by that card's Power. Start
 * sends the local player's run to IN and any other run to CONNECT_WAITING. The local path builds
 * its own PlayLogInfo and drives the shared SelectCardListFlow. The waiting path reads a SKILL
 * log, synthesised through SetAILog outside PvP, and rebuilds the selection from its indices. Both
 * paths reach ENERGY_MOVE, which moves the cards and tidies the energy list, and then EXEC, which
 * waits for movement to end before calling UpAttackParam. m_SelectNum and m_SelectCard carry the
 * selection from state to state.
 */
using System;
using UnityEngine;

namespace Battle.Skill_0469
{
	//**********************************************************************************
	// 効果: 【攻撃ステップ開始時】自分のエネルギーからヤムチャを1枚まで選び、弾の置き場に置く。そのカードのパワー分、攻撃パラメータを上げる。
	//**********************************************************************************
	public class Attack : SkillBase
	{
		//**********************************************************
		//! @enum SKILL_PARAM_0469
		//@brief スキルで使用するparam配列の要素番号定義
		//**********************************************************
		public enum SKILL_PARAM_0469
		{
			/// <summary>
			/// Param slots: slot 3 holds how many cards were picked, and slot 4+i holds the energy
			/// position of picked card i.
			/// </summary>
			SELECT_CHARA_NUM		= 3,	//!< 選択したカードの数
			SELECT_CHARA_INDEX		= 4,	//!< 選択したカードの位置
		};


		//**********************************************************
		//! @enum STATE
		//@brief スキルのステート定義
		//**********************************************************
		protected enum STATE
		{
			NONE,				//!< 無し
			CONNECT_WAITING,  	//!< 通信での対戦相手の選択を待つ
			CONNECT_MOVE,  		//!< 通信で動かすので終了を待つ
			IN,					//!< 開始
			SELECT,				//!< 選択前処理
			SELECT_OUT,			//!< 選択後処理
			ENERGY_SELECT,			//!< カードの選択フェーズ
			ENERGY_SELECT_WAIT,		//!< カードの選択フェーズ
			ENERGY_SELECT_OUT,		//!< カードの選択フェーズ
			ENERGY_CONNECT_WAITING,  	//!< 通信での対戦相手の選択を待つ
			ENERGY_CONNECT_MOVE,  	//!< 通信で動かすので終了を待つ
			/// <summary>
			/// BATTLE_DROP_CHECK and BATTLE_DROP loop together, dropping one battle card per pass
			/// until the selection plus the characters fit within Defines.CHARA_PLACE_MAX.
			/// </summary>
			BATTLE_DROP_CHECK,  		//!<
			BATTLE_DROP,  		//!<
			ENERGY_MOVE,			//!< カードの移動処理
			EXEC,				//!< 実行
		};


		//----------------------------------------
		// 引き数用
		const int ENERGY_NUM = 2;

		// 選択できるカードの汎用質問条件
		const int SELECT_NUM = 1;

		/// <summary>
		/// Character IDs accepted by the selection filter. SetAILog checks only the first entry.
		/// </summary>
		private string[]	TARGET_CARD_CHARID = new string[]
		{
			"ヤムチャ",
		};

		/// <summary>
		/// Passed to the selection flow as TargetLevelBorder, alongside TYPE.TARGET_LEVEL.
		/// </summary>
		const int LEVEL_BORDER = 1;	// レベルの指定


		//----------------------------------------
		// メンバ変数
		//----------------------------------------
		private STATE m_State = STATE.NONE;
		private StateInfo	m_StateInfo = null;

		/// <summary>
		/// m_SelectNum is how many entries of m_SelectCard are valid. m_DropNum is the overflow
		/// computed in BATTLE_DROP_CHECK, and m_DropCnt counts finished drops.
		/// </summary>
		private int		m_SelectNum = 0;
		private int		m_DropNum = 0;
		private int		m_DropCnt = 0;

		/// <summary>
		/// These arrays are sized SELECT_NUM, so m_SelectNum must never exceed it. This is why
		/// counts read from a log are clamped.
		/// </summary>
		private bool[]		m_MoveEnd = new bool[SELECT_NUM];
		private Card[]		m_SelectCard = new Card[SELECT_NUM];
		private int[]		m_DropIndex = new int[SELECT_NUM];

		/// <summary>
		/// Moves one battle card to drop per StartFlow and is polled in BATTLE_DROP.
		/// </summary>
		private BattleToDrop	m_BattleToDrop	= new BattleToDrop();



		//-----------------------------------------
		// コンストラクタ
		//-----------------------------------------
		public Attack()
		{
		}


		//-----------------------------------------
		// クラス作成
		//-----------------------------------------
		public static SkillBase Create()
		{
			return new Attack();
		}


		//-----------------------------------------
		// スキルのタイプを返す
		//-----------------------------------------
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ATTACK;
		}


		//-----------------------------------------
		// スキルエフェクト
		//-----------------------------------------
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot() );
		}

		//-----------------------------------------
		// 状態：エフェクト再生中か
		//-----------------------------------------
		public override bool IsPlayEffect()
		{
			// Effect playback is reported only in IN or CONNECT_WAITING.
			return ( m_State == STATE.IN || m_State == STATE.CONNECT_WAITING );
		}


		//-----------------------------------------
		// スキル実行中か判定
		//-----------------------------------------
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE ){
				return true;
			}
			return false;
		}


		//-----------------------------------------
		// このスキルを使用できるか判定する
		//-----------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// 実行チェック中
			if( m_State == STATE.NONE ){
				// 攻撃チェック
				if( !IsExecuteAttackSkill( state_info, current_player ) ){
					// From NONE, readiness needs both the attack-skill check and IsEnableSkill.
					return false;
				}
				if( !IsEnableSkill( current_player, target_player ) ){
					return false;	// バトル中のスキル
				}
				// Kept because Start reads its PlayPlayerID to choose the local or waiting path.
				m_StateInfo = state_info;
				return true;
			}
			// Once running, the skill stays valid only while IsCurrentBattlePhase holds.
			if( !IsCurrentBattlePhase( state_info, current_player ) ){
				return false;	// バトル中のスキル
			}
			return true;
		}


		//-----------------------------------------
		// スキル実行開始
		//-----------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE ){

				// Per-run move flags and the selection count are reset before the path is chosen.
				for( int i = 0; i < SELECT_NUM; i++ ){
					m_MoveEnd[i] = false;
				}
				m_SelectNum = 0;
				// The owner's own run goes to IN, which builds a fresh log. Any other run goes to
				// CONNECT_WAITING.
				m_State = ( m_StateInfo.PlayPlayerID == current_player.Info.ID )? STATE.IN: STATE.CONNECT_WAITING;

				return true;
			}
			// 途中からなら正常終了
			Stop();
			return false;
		}


		//-----------------------------------------
		// スキル実行中の状態遷移処理
		//-----------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;

			switch( m_State ){


				//-----------------------------------------
				case STATE.CONNECT_WAITING:
				// Outside PvP, a SKILL log is built here through SetAILog and queued. GetLog below
				// then reads it back.
				if( !Setting.Instance.m_IsPvp ){
					PlayLogInfo play_log = new PlayLogInfo( this.StateInfo.Clone() );
					play_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					play_log.LogType = Battle.PlayLogInfo.TYPE.SKILL;
					SetAILog( current_player, target_player, play_log );
					PlayLog.Instance.AddLog( play_log );
				}
				// コネクション通信で相手の行動を待機
				if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() ){
					// The owner's clock runs while the skill waits for the log.
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart( this.Info.PlayerType );
				}

				PlayLogInfo log = PlayLog.Instance.GetLog();
				if( log != null ){
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					// A log that is not a SKILL log goes to the phase's common handler, and
					// waiting continues on later updates.
					if( log.LogType == Battle.PlayLogInfo.TYPE.SKILL ){
						this.PlayLogInfo = log;

						// 選ばれた数
						m_SelectNum = this.PlayLogInfo.Param[(int)SKILL_PARAM_0469.SELECT_CHARA_NUM];
						// A count outside 0..SELECT_NUM is clamped to 0, so m_SelectCard cannot be
						// overrun.
						if( m_SelectNum < 0 || m_SelectNum > SELECT_NUM ){
							m_SelectNum = 0;
						}
						//  選ばれたカードのリフレクション
						for( int i = 0; i < m_SelectNum; i++ ) {
							int log_index = log.Param[(int)SKILL_PARAM_0469.SELECT_CHARA_INDEX+i];
							// An invalid index cuts the selection down to the cards already read.
							// For example, count 1 with index -1 leaves m_SelectNum at 0.
							if( log_index < 0 || log_index >= current_player.EnergyCard.Count ){
								m_SelectNum = i;
								break;
							}
							m_SelectCard[i] = current_player.EnergyCard[log_index].Card;
						}

						// This path jumps straight to ENERGY_MOVE and skips the battle count
						// check.
						m_State = STATE.ENERGY_MOVE;
					}
					else{
						phase.CommonPlayLogSetting( log );
					}
				}
				break;


				//-----------------------------------------
				case STATE.CONNECT_MOVE:
				bool is_connect_move = false;
				for( int i = 0; i < current_player.EnergyCard.Count; i++ ){
					// CONNECT_MOVE keeps waiting while any energy card tagged DROP is still
					// flagged MOVE.
					if( ( current_player.EnergyCard[i].Position == CardInfo.POSITION.DROP ) && current_player.EnergyCard[i].IsState( CardInfo.STATE.MOVE ) ){
						is_connect_move = true;
						break;
					}
				}

				// Once no such card is moving, control returns to ENERGY_SELECT.
				if( !is_connect_move ){
					m_State = STATE.ENERGY_SELECT;
				}
				break;


				//-----------------------------------------
				case STATE.IN:
				// 自分でプレイログを作成する。
				this.PlayLogInfo = new PlayLogInfo( this.StateInfo );
				// IN builds the local log from the current StateInfo and goes on to selection.
				this.PlayLogInfo.LogType = Battle.PlayLogInfo.TYPE.SKILL;

				m_State = STATE.ENERGY_SELECT;
				break;


				//-----------------------------------------
				case STATE.SELECT:
				m_State = STATE.ENERGY_SELECT;
				break;


				//-----------------------------------------
				// 質問の開始
				case STATE.ENERGY_SELECT:
				// エネルギーがある場合
				if( current_player.EnergyCard.Count > 0 ){
					// ログを作る場合は
					if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) ){

						// Only the log's owner gets the selection dialog. A run that is not local
						// falls back to CONNECT_WAITING.
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText("Battle_Confirm_Select_Target") );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

						Field.Instance.m_SelectCardListFlow.TypeClear();
						// 選択条件の指定
						Field.Instance.m_SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.TARGET_CHARA );
						// Filter: target character IDs, the level border, and 0 to SELECT_NUM
						// cards taken from the ENERGY position.
						Field.Instance.m_SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.TARGET_LEVEL );
						Field.Instance.m_SelectCardListFlow.TargetLevelBorder = LEVEL_BORDER;
						Field.Instance.m_SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.NUM_MIN_MAX );
						Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.MinNum = 0;
						for( int i = 0; i < TARGET_CARD_CHARID.Length; i++ ){
							Field.Instance.m_SelectCardListFlow.AddTargetCharaID( TARGET_CARD_CHARID[i], 1 );
						}
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
						Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY );
						// スクロールリストを禁止
						Field.Instance.m_HandScrollList.End();
						m_State = STATE.ENERGY_SELECT_WAIT;
					}
					else{
						m_State = STATE.CONNECT_WAITING;
					}
				}
				else{
					if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) ){
						// With no energy cards, a zero-selection log (count 0, index -1) is added
						// for the local player and the skill ends without moving anything.
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0469.SELECT_CHARA_NUM] = 0;
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0469.SELECT_CHARA_INDEX] = -1;
						PlayLog.Instance.AddLog( this.PlayLogInfo );
					}

					// 実行
					m_State = STATE.EXEC;
				}
				break;


				//-----------------------------------------
				case STATE.ENERGY_SELECT_WAIT:
				// 持ち時間の計測開始
				if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() ){
					// The owner's clock starts once while the dialog is open and stops when Update
					// reports completion.
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart( this.Info.PlayerType );
				}

				// 質問終了の待ち
				if( Field.Instance.m_SelectCardListFlow.Update() ){
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					// Out runs this callback after closing the list. Until it fires, the state
					// sits in ENERGY_SELECT_OUT, which has no case, so nothing else happens.
					Field.Instance.m_SelectCardListFlow.Out( () => {
						if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) ){
							// The slots are cleared before the real pick is written, so an empty
							// pick logs 0 and -1.
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0469.SELECT_CHARA_NUM] = 0;
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0469.SELECT_CHARA_INDEX] = -1;

							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();

							// 選ばれた数
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0469.SELECT_CHARA_NUM] = m_SelectNum;
							//  選ばれたカードのリフレクション
							for( int i = 0; i < m_SelectNum; i++ ) {
								m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
								// The logged value is the card's PosIndex. The waiting side uses
								// it as an index into EnergyCard and bounds-checks it there.
								this.PlayLogInfo.Param[(int)SKILL_PARAM_0469.SELECT_CHARA_INDEX+i] = m_SelectCard[i].Info.PosIndex;
							}
							// ログ格納
							PlayLog.Instance.AddLog( this.PlayLogInfo );
						}
						m_State = STATE.ENERGY_MOVE;
					});
					m_State = STATE.ENERGY_SELECT_OUT;
				}
				break;


				//-----------------------------------------
				case STATE.ENERGY_CONNECT_WAITING:
				// ENERGY_CONNECT_WAITING simply forwards to the battle count check.
				m_State = STATE.BATTLE_DROP_CHECK;
				break;


				//-----------------------------------------
				// バトル中の枚数チェック
				case STATE.BATTLE_DROP_CHECK:
				// バトル中の枚数が４枚を超えないか
				if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX ){
					// The overflow is how far the selection plus the characters exceed
					// Defines.CHARA_PLACE_MAX. For example, 1 selected with CharacterCard.Count
					// already at the maximum gives m_DropNum 1.
					m_DropNum = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
					m_BattleToDrop.StartFlow( true, 0, StateInfo.IsBattleChange );
					m_State = STATE.BATTLE_DROP;
				}
				// 超えなければ
				else{
					m_State = STATE.ENERGY_MOVE;
				}
				break;


				//-----------------------------------------
				// バトル中のカードをドロップへ
				case STATE.BATTLE_DROP:
				// Each finished drop flow increments m_DropCnt and triggers a recheck, and the
				// loop stops once the count fits.
				if( m_BattleToDrop.UpdateFlow( this.Info, current_player ) ){
					// ドロップにした枚数を記録
					m_DropCnt++;

					// バトル中の枚数が４枚を超えないか
					m_State = STATE.BATTLE_DROP_CHECK;
				}
				break;


				//-----------------------------------------
				// カードの移動
				case STATE.ENERGY_MOVE:

				// 質問を削除したいので全削除で
				Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
				// Each picked card is released from CONTROL and HIDE, flagged MOVE and retagged
				// BULLET. Its PosIndex and PosNum come from BulletCard.Count at that moment, and
				// each card's animation is delayed 0.5 s more than the previous one.
				for( int select=0 ; select<m_SelectNum ; select++ ){
					m_SelectCard[select].Info.SetState( CardInfo.STATE.CONTROL, false );
					m_SelectCard[select].Info.SetState( CardInfo.STATE.HIDE, false );
					m_SelectCard[select].Info.SetState( CardInfo.STATE.MOVE, true );
					m_SelectCard[select].Info.Position = CardInfo.POSITION.BULLET;
					m_SelectCard[select].Info.PosIndex = current_player.BulletCard.Count + select;
					m_SelectCard[select].Info.PosNum = current_player.BulletCard.Count + m_SelectNum;

					float delay = select * 0.5f;
					m_SelectCard[select].SetDelay( delay );
					current_player.AppendList( current_player.BulletCard, m_SelectCard[select].Info, null );
				}

				// エネルギー領域を詰める
				current_player.TrimList( current_player.EnergyCard, CardInfo.POSITION.ENERGY );
				// TrimList runs on the ENERGY list after the cards were retagged BULLET, and then
				// the UI energy count is refreshed.
				Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, Info.PlayerType );

				m_State = STATE.EXEC;
				break;


				//-----------------------------------------
				// 実行
				case STATE.EXEC:
				bool is_move = false;
				for( int i=0 ; i<m_SelectNum ; i++ ){
					// EXEC waits until no picked card is still flagged MOVE. With m_SelectNum 0 it
					// finishes at once.
					if( m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE) ){
						is_move = true;
					}
				}
				// 移動中じゃなくなったら
				if( !is_move ){
					for( int i = 0; i < m_SelectNum; i++ ) {
						 // Attack parameters are raised by each moved card's Power.
						 UpAttackParam( current_player, m_SelectCard[i].Info.Power, m_SelectCard[i].Info );
					}
					is_end = true;
				}
				break;
			}

			return is_end;
		}


		//-----------------------------------------
		// スキル実行終了(途中終了時用)
		//-----------------------------------------
		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		//**************************************************************************
		// AIのログ上書き処理
		private void SetAILog( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Every log gets the defaults of count 0 and index 0. Only an AI owner then gets a
			// real pick.
			log.Param[(int)SKILL_PARAM_0469.SELECT_CHARA_NUM] = 0;
			log.Param[(int)SKILL_PARAM_0469.SELECT_CHARA_INDEX] = 0;
			if( log.LogStateInfo.PlayPlayerID == current_player.Info.ID && current_player.IsAI() ){
				// 元々のAIの特定条件をここで当てはめてあげる。
				for( int i = 0; i < current_player.EnergyCard.Count; i++ ){
					// The first energy card whose CharaID contains the first target ID is logged
					// with count SELECT_NUM and its PosIndex.
					if( CardTable.IsContainChar( current_player.EnergyCard[i].CharaID, TARGET_CARD_CHARID[0] ) ){
						log.Param[(int)SKILL_PARAM_0469.SELECT_CHARA_NUM] = SELECT_NUM;
						log.Param[(int)SKILL_PARAM_0469.SELECT_CHARA_INDEX] = current_player.EnergyCard[i].PosIndex;
						break;
					}
				}
			}
		}

	}
}
