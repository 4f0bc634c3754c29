/*
 * An activated skill used from the hero zone during its owner's main phase, with at least two life
 * cards. It moves one life card to the hand, then takes at most SELECT_NUM card that passes the
 * filters from the top HEAD_DRAW_NUM deck cards. The rest of those cards go to the bottom and the
 * deck is shuffled. The active turn player's side builds a new skill log and chooses through a
 * select list; the other side waits for that log and replays the indices it carries. AIPlayLog
 * produces that choice for the CPU by filtering, scoring and special-casing the top cards.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	namespace Skill_NA_0168
	{
		/****************************************************************//**
		 *
		 * 起動
		 *
		**********************************************************************/
		public class Activated : SkillBase
		{
			// 命から移す枚数
			private const int LIFE_NUM = 1;
			// 山札の上から見る枚数
			public const int HEAD_DRAW_NUM = 5;
			/// <summary>
			/// SysID treated specially: IsSelectableCard always accepts it, GetCardScore gives it
			/// MAX_SCORE, and AIPlayLog takes it only when the player holds none in the character
			/// zone or hand.
			/// </summary>
			private const string FIELD_ID = "174";
			// スコアの最大値
			private const int MAX_SCORE = 15;

			// スキルパラメータのサブ
			//
			public enum SKILL_PARAM_SUB
			{
				/// <summary>
				/// The log carries a count in slot 3 and the chosen deck PosIndex in slot 4.
				/// </summary>
				SELECT_DECK_NUM			= 3,			// 山札から選んだ枚数
				SELECT_DECK_INDEX_1		= 4,			// 山札から選んだカードのIndex
			}

			// 選択枚数
			private const int SELECT_NUM = 1;

			// ステータス
			private enum STATE
			{
				NONE = 0,			// 何もしていない

				LIFE_TO_HAND,		// 命 → 手札
				CONNECT_WAITING,	// ひとまず命を移すところまでを同期待ち

				DECK_TO_HAND,		// 山札 → 手札
				DECK_SHUFFLE,		// 山札シャッフル

				END,				// 終了
			}

			// 現在のステータス
			private STATE		m_State = STATE.NONE;

			// 命を移動する共通処理
			private LifeDrawToHand	m_LifeDrawToHand = new LifeDrawToHand();
			// 山札から手札に加える
			private DeckToHand	m_DeckToHand = new DeckToHand();
			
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
				// Unlike the other skills shown, this one reports that no effect is played.
				return false;
			}

			// スキルの計算中かチェック(true:計算中、false:終了)
			//
			public override bool IsRunning( Player current_player, Player target_player )
			{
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
					// ヒーローゾーンに存在しなければ実行しない
					if( Info.Position != CardInfo.POSITION.HERO ){
						return SetReady( false );
					}

					// At least 2 life cards are needed. Example: with 1 card the skill is not
					// offered.
					if( current_player.LifeCard.Count <= 1 ){
						return SetReady( false );
					}

					return SetReady( true );
				}
				// 実行終了
				else {
					// After use, the skill stays not ready until the end of the turn. At that
					// point true is returned, with no state change here.
					if( IsEndTurn( state_info ) == false ){
						return SetReady( false );
					}
				}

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
				if( m_State == STATE.NONE ){
					PlayLogInfo = log;

					// Mathf.Min caps the count at the life cards available; since IsExecute
					// requires 2 or more, this is LIFE_NUM.
					m_LifeDrawToHand.StartFlow( Mathf.Min( current_player.LifeCard.Count, LIFE_NUM ) );

					m_State = STATE.LIFE_TO_HAND;
					SetReady( false );
					return true;
				}else {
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
				// 命から手札へ
				case STATE.LIFE_TO_HAND:
					if( m_LifeDrawToHand.UpdateFlow( phase, current_player, target_player ) ){
						// Clears earlier selection settings before the select list is configured
						// again.
						m_DeckToHand.TypeClear();  

						bool	is_play_log_send = IsActiveTurnPlayer( StateInfo, current_player );

						if( is_play_log_send ){
							// The sending side starts a fresh SKILL log; the select flow
							// configured below runs with is_play_log_send set to true.
							PlayLogInfo = new PlayLogInfo( StateInfo );
							PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

							m_DeckToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.HEAD_DRAW );
							m_DeckToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
							m_DeckToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_FEATURE );
							m_DeckToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_NO_EXCLUDE );
							m_DeckToHand.SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;
							m_DeckToHand.SelectCardListFlow.MinNum = 0;
							m_DeckToHand.SelectCardListFlow.MaxNum = SELECT_NUM;
							m_DeckToHand.SelectCardListFlow.AddTargetFeatureID( "サイヤ人" );
							m_DeckToHand.SelectCardListFlow.AddTargetColor( "3" );
							m_DeckToHand.SelectCardListFlow.AddTargetColor( "1" );
							m_DeckToHand.SelectCardListFlow.AddNoExcludeCharaID( FIELD_ID );
							m_DeckToHand.StartFlow( is_play_log_send, current_player, target_player );

							m_State = STATE.DECK_TO_HAND;
						}else {
							m_State = STATE.CONNECT_WAITING;
						}
					}
					break;

				// 相手の動向を待つ(ひとまず命を移すところまで)
				case STATE.CONNECT_WAITING:
					// 思考ルーチン(自動スキル)
					if( !Setting.Instance.m_IsPvp ){
						PlayLogInfo ai_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill( current_player, this );
						if( ai_log != null ){
							PlayLog.Instance.AddLog( ai_log );
						}
					}
					
					if( ChessClock.Instance.IsStop() ){
						// 自動スキルプレイヤー側の時間計測を開始
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					PlayLogInfo connect_waiting_log = PlayLog.Instance.GetLog();
					if( connect_waiting_log != null ){
						ChessClock.Instance.StopTime();

						// スキル
						if( connect_waiting_log.LogType == PlayLogInfo.TYPE.SKILL ){
							PlayLogInfo = connect_waiting_log;

							// The replaying side takes the count and the consecutive indices from
							// slot 4 onwards, then runs the flow without a select list.
							int	select_num = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM];
							m_DeckToHand.m_SelectNum = select_num;
							// 選択したカードを加える
							for( int i=0; i<select_num; i++ ){
								m_DeckToHand.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + i] );
							}
							
							m_DeckToHand.StartFlow( false, current_player, target_player );

							m_State = STATE.DECK_TO_HAND;
						}
						// その他
						else {
							// チャットなど処理を受けとる
							phase.CommonPlayLogSetting( connect_waiting_log );
						}
					}
					break;

				// カードを手札に加える
				case STATE.DECK_TO_HAND:
					if( m_DeckToHand.UpdateFlow( phase, StateInfo, Info ) == true ){
						m_State = STATE.DECK_SHUFFLE;
					}
					break;

				// 山札シャッフル
				case STATE.DECK_SHUFFLE:
					{
						// 手札に加えなかったカードを山札の下へ
						for( int i=0; i<HEAD_DRAW_NUM - m_DeckToHand.m_SelectNum; i++ ){
							current_player.Deck.TailAddCard( current_player.Deck.GetDeckTop() );
						}

						current_player.Deck.Shuffle();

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
				Stop();
			}


			//----------------------------------------------------------------
			/**
			 * 初期のみ沸く完成系用
			 *
			 * @param    無し
			 * @return   無し
			 */
			//----------------------------------------------------------------
			public override void AlreadyDone()
			{
				// Jumps straight to END, so IsRunning reports true and Update returns true on its
				// first call.
				m_State = STATE.END;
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


				// Defaults mean "nothing taken": a count of 0 and the index slot -1.
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = 0;
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = -1;

				List<CardInfo>		deckCard = current_player.Deck.GetCard( CardInfo.POSITION.DECK );

				// 引いたカード
				// ロード中にシャッフルされる場合があるので必要な枚数だけ取り出す
				int	select_num = Mathf.Min( deckCard.Count, HEAD_DRAW_NUM );
				// Keeps only the first HEAD_DRAW_NUM cards. Example: with a 3-card deck,
				// select_num is 3 and RemoveRange(3, 0) removes nothing.
				deckCard.RemoveRange( select_num, deckCard.Count - select_num );


				// 絞り込み
				deckCard.RemoveAll(( CardInfo info ) => {
					return IsSelectableCard( info ) == false;
				});

				// ソート
				deckCard.Sort((CardInfo x, CardInfo y)=>{
					// Negating CompareTo sorts by descending score. List.Sort is unstable, so
					// cards with equal scores may come out in any order.
					return -GetCardScore( x, current_player.LifeCard.Count ).CompareTo( GetCardScore( y, current_player.LifeCard.Count ) );
				} );


				// キャラクターゾーンか手札にフィールドがあるかどうか
				bool	is_exist_field_no_10 = false;
				// Checks the character zone first and the hand only when the character zone holds
				// no FIELD_ID card.
				foreach( CardInfo check_card in current_player.CharacterCard ){
					if( check_card.SysID == FIELD_ID ){
						is_exist_field_no_10 = true;
						break;
					}
				}
				if( is_exist_field_no_10 == false ){
					foreach( CardInfo check_card in current_player.HandCard ){
						if( check_card.SysID == FIELD_ID ){
							is_exist_field_no_10 = true;
							break;
						}
					}
				}

				// 一番スコアの高いカードを取る
				foreach( CardInfo card in deckCard ){
					// フィールドを持っていなければ
					if( card.SysID == FIELD_ID && is_exist_field_no_10 == false ){
						ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = card.PosIndex;
						ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = SELECT_NUM;
						break;
					}else if( card.SysID != FIELD_ID ){
						ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = card.PosIndex;
						ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = SELECT_NUM;
						break;
					}
				}

				// With the field held and at most one energy card, the earlier pick may be
				// overridden. If the energy can pay a cost of 1 under key "1", the code looks for
				// "182"; otherwise it looks for "177". The earlier pick stands when no match is
				// found.
				if( is_exist_field_no_10 && current_player.EnergyCard.Count <= 1 ){
					bool	is_exist_energy = false;
					CardInfo.CostInfo	cost = new CardInfo.CostInfo();
					cost.Set( "1", 1 );

					// 支払いが出来るかどうか
					if( BattleUtility.IsExistPayCost( current_player.EnergyCard, cost, true ) ){
						is_exist_energy = true;
					}

					foreach( CardInfo check_card in deckCard ){
						if( is_exist_energy ){
							if( check_card.SysID == "182" ){
								ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = check_card.PosIndex;
								ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = SELECT_NUM;
								break;
							}
						}else {
							if( check_card.SysID == "177" ){
								ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = check_card.PosIndex;
								ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = SELECT_NUM;
								break;
							}
						}
					}
				}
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
				// Cards pass when CardTable.IsFeatureSaiyajin accepts their FeatureID, or when
				// IsContainChar matches their SysID against FIELD_ID.
				if( CardTable.IsFeatureSaiyajin( info.FeatureID ) ){
					return true;
				}

				if( CardTable.IsContainChar( info.SysID, FIELD_ID ) ){
					return true;
				}

				return false;
			}

			//----------------------------------------------------------------
			/**
			 * カードのスコアを取得
			 *
			 * @param    CardInfo	card_info		カード情報
			 * @param    int		current_life	現在の命の数
			 * @return   int		スコア
			 */
			//----------------------------------------------------------------
			private int	GetCardScore( CardInfo card_info, int current_life )
			{
				// IDs not listed score 0 and sort last.
				int		score = 0;

				switch( card_info.SysID )
				{
				case FIELD_ID:	score = MAX_SCORE;	break;
				case "172":	score = 14;	break;
				case "173":	score = 13;	break;
				// "171" scores 12 only with 5 or more life cards; with fewer, it falls through
				// with a score of 0.
				case "171":	if( current_life >= 5 ){
								score = 12;
							}
							break;

				case "182":	score = 11;	break;
				case "177":	score = 10;	break;
				case "170":	score =  9;	break;
				case "176":	score =  8;	break;
				case "180":	score =  7;	break;
				case "179":	score =  6;	break;
				case "178":	score =  5;	break;
				}

				return score;
			}


		}
	}
}
