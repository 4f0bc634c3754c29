/*
 * Runs a placement skill that shows the top HEAD_DRAW_NUM deck cards, lets the owner take at most
 * one card matching TARGET_CHARA_ID into hand, and then shuffles the deck. IsExecute moves NONE to
 * PLACE_EXEC on a placement state. Start records current_player, which IsSkillExecute reads, and
 * sends the local player to SELECT_IN and any other run to CONNECT_WAITING. The local path runs
 * SelectCardListFlow over the DECK and logs the pick. The waiting path rebuilds the pick from a
 * SKILL log, and outside PvP it queues an empty log itself. Both paths meet in DECK_FOCUS and
 * DECK_MOVE, which animate and move each card and renumber hand and deck, and EXEC shuffles once
 * every move has settled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0471
{
	//**********************************************************************************
	// 配置: 山札の上から5枚を見て、孫悟天を1枚まで手札に加える。その後、山札をシャッフルする。
	//**********************************************************************************
	public class Place : DefaultPlace
	{
		//**********************************************************
		//! @enum SKILL_PARAM_0471
		//@brief スキルで使用するparam配列の要素番号定義
		//**********************************************************
		public enum SKILL_PARAM_0471
		{
			/// <summary>
			/// Param slots: slot 3 holds the count, and slots 4 and 5 hold deck positions. With
			/// SELECT_NUM 1, only slot 4 is ever written.
			/// </summary>
			SELECT_DECK_NUM	= 3,	//!< 選択したカードの数
			SELECT_DECK_INDEX_1	= 4,//!< 選択したカードの山札での位置
			SELECT_DECK_INDEX_2	= 5,//!< 選択したカードの山札での位置
		};


		//**********************************************************
		//! @enum STATE
		//@brief スキルのステート定義
		//**********************************************************
		private enum STATE
		{
			NONE,				//!< 無し

			PLACE,				//!< 配置時の効果を待つ
			PLACE_EXEC,			//!< 配置時の効果の実行待ち

			SELECT_IN,			//!< カード選択
			DECK_SELECT,		//!< 山札での選択
			DECK_SELECT_OUT,	//!< 山札選択終了
			DECK_MOVE,			//!< 山札から手札へ
			DECK_FOCUS,			//!< 手札がフォーカスする演出
			DECK_FOCUS_WAIT,	//!< フォーカスの終了の待ち

			CONNECT_WAITING,  	//!< 通信での対戦相手の選択を待つ

			EXEC,		//!< 実行
		};


		//----------------------------------------
		// 引数用
		private const int SELECT_NUM = 1;				// 選択できるカードの枚数
		/// <summary>
		/// The selection flow receives this as HeadDrawNum.
		/// </summary>
		private const int HEAD_DRAW_NUM = 5;			// 山札の上から表示する枚数
		/// <summary>
		/// IsSkillExecute requires at least this many energy cards.
		/// </summary>
		private const int ENERGY_NUM = 3;				// 発動に必要なエネルギーの枚数

		// 選択できるカードの汎用質問条件
		private string[]	TARGET_CHARA_ID = new string[]
		{
			"孫悟天",		// キャラクター名「孫悟天」
		};


		//----------------------------------------
		// メンバ変数
		//----------------------------------------
		private STATE		m_State = STATE.NONE;
		/// <summary>
		/// Set in Start and read by IsSkillExecute, so that check relies on Start having already
		/// run.
		/// </summary>
		private Player		m_CurrentPlayer = null;

		private StateInfo		m_StateInfo = null;

		private int		m_SelectNum = 0;
		/// <summary>
		/// Steps through m_SelectCard, one card per DECK_FOCUS/DECK_MOVE cycle.
		/// </summary>
		private int		m_MoveIndex = 0;

		private Card[]	m_SelectCard = new Card[SELECT_NUM];



		//-----------------------------------------
		// コンストラクタ
		//-----------------------------------------
		public Place()
		{
		}


		//-----------------------------------------
		// クラス作成
		//-----------------------------------------
		public static SkillBase Create()
		{
			return new Place();
		}


		//-----------------------------------------
		// スキルの発動条件
		//-----------------------------------------
		protected override bool IsSkillExecute()
		{
			// 配置時かどうか
			if( !IsPlaceSkill(this.StateInfo) ){
				// All three conditions must hold: a placement state, a leader whose FeatureID
				// passes IsFeatureSaiyajin, and at least ENERGY_NUM energy cards.
				return false;
			}

			// リーダーがサイヤ人の特徴を持つかどうか
			if( !CardTable.IsFeatureSaiyajin( m_CurrentPlayer.HeroCard.FeatureID ) ){
				return false;
			}

			// エネルギーが３枚以上あるかどうか
			if( m_CurrentPlayer.EnergyCard.Count < ENERGY_NUM ){
				return false;
			}

			return true;
		}


		//-----------------------------------------
		// エフェクト再生状態か
		//-----------------------------------------
		protected override bool IsPlayEffectState()
		{
			// スキルエフェクト中
			return true;
		}


		//-----------------------------------------
		// このスキルを使用できるか判定する
		//-----------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// 実行チェック中
			if( m_State == STATE.NONE ){

				// 配置時かどうか
				if( !IsPlaceSkill(state_info) ){
					// IsExecute itself checks only IsPlaceSkill.
					return false;
				}

				// 演出開始
				m_State = STATE.PLACE_EXEC;

				// 状態の格納
				m_StateInfo = state_info;

				// Returning true from NONE also moves the skill to PLACE_EXEC, so repeated calls
				// keep returning true until Start moves it on.
				return true;
			}
			if( m_State == STATE.PLACE_EXEC ){
				return true;
			}
			// After Start has left PLACE_EXEC, IsExecute reports false.
			return false;
		}


		//-----------------------------------------
		// バトルスキル実行開始
		//-----------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Assigned before the state check, so m_CurrentPlayer is set even when Start returns
			// false.
			m_CurrentPlayer = current_player;
			if( m_State == STATE.PLACE_EXEC ){

				// 開始
				m_MoveIndex = 0;
				// The owner's run selects for itself. Any other run waits for a log.
				m_State = ( m_StateInfo.PlayPlayerID == current_player.Info.ID )? STATE.SELECT_IN: STATE.CONNECT_WAITING;

				return true;
			}
			return false;
		}


		//-----------------------------------------
		// バトルスキル実行中の状態遷移処理
		//-----------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;
			switch( m_State ){

			//-----------------------------------------
			// 選択の開始
			case STATE.SELECT_IN:
				// 質問
				Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText("Battle_Confirm_Select_Target") );
				Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
				// プレイログの作成
				this.PlayLogInfo	= new PlayLogInfo( m_StateInfo );
				this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

				// 山札の条件をまとめて指定
				Field.Instance.m_SelectCardListFlow.TypeClear();
				// Filter: 0 to SELECT_NUM cards, drawn from the top HEAD_DRAW_NUM of the DECK and
				// containing the target character ID.
				Field.Instance.m_SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.NUM_MIN_MAX );
				Field.Instance.m_SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.HEAD_DRAW );
				Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
				Field.Instance.m_SelectCardListFlow.MinNum = 0;
				Field.Instance.m_SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;

				// 対象のキャラ名を含む
				Field.Instance.m_SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.TARGET_CHARA );

				for( int i = 0; i < TARGET_CHARA_ID.Length; i++ ){
					Field.Instance.m_SelectCardListFlow.AddTargetCharaID( TARGET_CHARA_ID[i], 1 );
				}
				// 山札からの選択肢を表示
				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
				Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK );
				m_State = STATE.DECK_SELECT;
				break;


			//-----------------------------------------
			case STATE.DECK_SELECT:
				// 持ち時間の計測開始
				if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() ){
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart( this.Info.PlayerType );
				}

				// 質問終了の待ち
				if( Field.Instance.m_SelectCardListFlow.Update() ){
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					// Until this callback fires, the state sits in DECK_SELECT_OUT, which has no
					// case.
					Field.Instance.m_SelectCardListFlow.Out( () => {
						// The local path always adds a log, with its slots reset first so an empty
						// pick logs 0 and -1.
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0471.SELECT_DECK_NUM] = 0;
						for( int i = 0; i < SELECT_NUM; i++ ){
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0471.SELECT_DECK_INDEX_1+i] = -1;
						}

						m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();

						// 選ばれた数
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0471.SELECT_DECK_NUM] = m_SelectNum;
						//  選ばれたカードのリフレクション
						for( int i = 0; i < m_SelectNum; i++ ) {
							// The logged value is the card's PosIndex. The waiting side reads it
							// as an index into Deck.GetCard(DECK).
							m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
							Debug.Log( "SetLogIndex:" + m_SelectCard[i].Info.PosIndex );
							// 選択したカードの盤面位置をログに記録する
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0471.SELECT_DECK_INDEX_1+i] = m_SelectCard[i].Info.PosIndex;
						}
						// ログ格納
						PlayLog.Instance.AddLog( this.PlayLogInfo );


						m_State = STATE.DECK_FOCUS;
					});
					m_State = STATE.DECK_SELECT_OUT;
				}
				break;


			//-----------------------------------------
			case STATE.CONNECT_WAITING:
				if( !Setting.Instance.m_IsPvp ){
					// Outside PvP, a log with count 0 is queued, so a run that is not local takes
					// no card.
					PlayLogInfo play_log = new PlayLogInfo( m_StateInfo.Clone() );
					play_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					play_log.LogType = Battle.PlayLogInfo.TYPE.SKILL;
					play_log.Param[(int)SKILL_PARAM_0471.SELECT_DECK_NUM] = 0;
					PlayLog.Instance.AddLog( play_log );
				}
				// コネクション通信で相手の行動を待機
				if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() ){
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart( this.Info.PlayerType );
				}

				PlayLogInfo log = PlayLog.Instance.GetLog();
				if( log != null ){
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					if( log.LogType == Battle.PlayLogInfo.TYPE.SKILL ){
						this.PlayLogInfo = log;

						// 選ばれた数
						m_SelectNum = this.PlayLogInfo.Param[(int)SKILL_PARAM_0471.SELECT_DECK_NUM];
						// A count outside 0..SELECT_NUM is clamped to 0 so that m_SelectCard
						// cannot be overrun.
						if( m_SelectNum < 0 || m_SelectNum > SELECT_NUM ){
							m_SelectNum = 0;
						}
						//  選ばれたカードのリフレクション
						List<CardInfo> select_card_list = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
						// An index outside the deck list cuts the selection down to the cards
						// already read.
						for( int i = 0; i < m_SelectNum; i++ ) {
							int log_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0471.SELECT_DECK_INDEX_1+i];
							if( log_index < 0 || log_index >= select_card_list.Count ){
								m_SelectNum = i;
								break;
							}
							m_SelectCard[i] = select_card_list[log_index].Card;
						}


						m_State = STATE.DECK_FOCUS;
					}
					else{
						phase.CommonPlayLogSetting( log );
					}
				}
				break;


			//-----------------------------------------
			case STATE.DECK_FOCUS:
				// With nothing selected, DECK_FOCUS goes straight to EXEC, which only shuffles.
				if( m_SelectNum > 0 ){
					// 移動
					m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
					m_SelectCard[m_MoveIndex].Info.SetState( CardInfo.STATE.CONTROL, true );

					// 手札にいるように見せる
					m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;

					// フォーカス演出開始
					m_SelectCard[m_MoveIndex].SetMoveTween( new Vector3( 0, 0, -300 ), 0.5f, 0.0f, true, ()=>{
							// The move tween's completion callback advances to DECK_MOVE.
							// DECK_FOCUS_WAIT has no case, so the skill waits here until that
							// callback fires.
							m_State = STATE.DECK_MOVE;
					} );
					// Rotation and scale tweens run alongside the 0.5 s move to (0,0,-300).
					m_SelectCard[m_MoveIndex].SetRotateTween( new Vector3(), 0.5f );
					m_SelectCard[m_MoveIndex].SetScaleTween( new Vector3( 1.0f, 1.0f, 1.0f ), 0.5f );

					m_State = STATE.DECK_FOCUS_WAIT;
				}else{
					// 実行
					m_State = STATE.EXEC;
				}
				break;


			//-----------------------------------------
			case STATE.DECK_MOVE:
				m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
				// The card is appended to HandCard. Every hand card is then renumbered 0..Count-1
				// with PosNum set to Count and flagged MOVE.
				current_player.AppendList( current_player.HandCard, m_SelectCard[m_MoveIndex].Info, null );
				for( int i=0 ; i<current_player.HandCard.Count ; i++ ){
					current_player.HandCard[i].PosIndex = i;
					current_player.HandCard[i].PosNum = current_player.HandCard.Count;
					current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL, false );
					current_player.HandCard[i].SetState( CardInfo.STATE.MOVE, true );
				}

				// 山札内の再ナンバーリング
				List<CardInfo> deck_card_new = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
				// Deck cards are renumbered the same way after the card leaves, so positions stay
				// contiguous.
				for( int i=0 ; i<deck_card_new.Count ; i++ ){
					deck_card_new[i].PosIndex = i;
					deck_card_new[i].PosNum = deck_card_new.Count;
					deck_card_new[i].SetState( CardInfo.STATE.MOVE, true );
					deck_card_new[i].SetState( CardInfo.STATE.CONTROL, false );
				}

				// The deck counter is refreshed and a deck-out check runs after each card moves.
				Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum( true ), Info.PlayerType );

				phase.CheckDeckOut( current_player, target_player );

				m_MoveIndex++;

				// 全部移動終わってたら
				if( m_MoveIndex >= m_SelectNum ){
					// Once m_MoveIndex reaches m_SelectNum every pick has moved. Otherwise the
					// next card is focused.
					m_State = STATE.EXEC;
				}else{
					m_State = STATE.DECK_FOCUS;
				}
				break;


			//-----------------------------------------
			case STATE.EXEC:

				// The shuffle waits until no selected card is flagged MOVE, so it always happens
				// after all animation.
				bool is_move = false;
				for( int i=0 ; i<m_SelectNum ; i++ ){
					if( m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE) ){
						is_move = true;
					}
				}
				// 移動中じゃなくなったら
				if( !is_move ){

					// 使用した山札をシャッフル
					current_player.Deck.Shuffle();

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


		//-----------------------------------------
		// リセット
		//-----------------------------------------
		public override void Reset()
		{
			Stop();
		}


		//-----------------------------------------
		// 使用済みにする
		//-----------------------------------------
		public override void AlreadyDone()
		{
			// すでに使用済みならば動かさない
			m_State = STATE.EXEC;
		}
	}
}
