/*
 * Runs a place skill that shows the top cards of the current player's deck. It lets at most one
 * card with the TARGET_CHARA_FEATURE feature go to hand and sends the other shown cards to the
 * drop pile. IsExecute arms it on placement, and Start routes the acting side to DECK_SELECT_IN
 * and the other side to CONNECT_WAITING. Update then steps through DECK_TO_HAND and DECK_TO_DROP
 * to END. The choice passes between sides as a count and indices in PlayLogInfo.Param, and
 * m_DropCardList carries the cards to drop from selection into DECK_TO_DROP.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_NA_0177 {
	public class Place : DefaultPlace {
		public enum SKILL_PARAM_SUB
		{
			/// <summary>
			/// Param layout: slot 3 holds how many cards went to hand, and chosen indices start at
			/// slot 4, one slot per card.
			/// </summary>
			SELECT_DECK_NUM		= 3,
			SELECT_DECK_INDEX	= 4,
		}
		const int DECK_PREVIEW_NUM		= 2;
		const int DECK_SELECT_NUM		= 1;

		const string TARGET_CHARA_FEATURE	= "サイヤ人";

		/// <summary>
		/// Score of the top-ranked card in GetCardScore; AIPlayLog favours higher scores.
		/// </summary>
		const int MAX_SCORE				= 11;

		enum STATE
		{
			NONE,
			PLACE,
			PLACE_EXEC,
			DECK_SELECT_IN,
			DECK_TO_HAND,
			DECK_TO_DROP,
			CONNECT_WAITING,
			END,
		}

		private DeckToHand m_DeckToHand		= new DeckToHand();
		private DeckToDrop m_DeckToDrop		= new DeckToDrop();

		STATE m_State;

		/// <summary>
		/// Number of top cards shown: DECK_PREVIEW_NUM, or fewer when the deck runs short, e.g. 1
		/// with one card left and 0 with an empty deck.
		/// </summary>
		int m_DeckDrawNum;
		List<CardInfo> m_DropCardList								= new List<CardInfo>();

		public Place() {
		}

		public static SkillBase Create() {
			return new Place();
		}

		protected override bool IsSkillExecute() {
			if( IsPlaceSkill( StateInfo ) == false ) {
				return false;
			}

			return true;
		}

		public override bool IsPlayEffect() {
			return true;
		}

		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ) {
			if( m_State == STATE.NONE ) {
				if( IsPlaceSkill( state_info ) == false ) {
					return false;
				}

				m_State = STATE.PLACE;

				m_State = STATE.PLACE_EXEC;
				return true;
			}

			if( m_State == STATE.PLACE_EXEC ) {
				return true;
			}

			// While the selection is running, the skill reports itself executable again only at
			// end of turn.
			if( m_State == STATE.DECK_SELECT_IN ) {
				if( IsEndTurn( state_info ) == true ) {
					return true;
				}
			}

			return false;
		}

		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ) {
			if( m_State == STATE.PLACE_EXEC ) {
				if( IsOperationPlayer( StateInfo, current_player ) == true ) {
					m_State		= STATE.DECK_SELECT_IN;
				}
				else {
					m_State		= STATE.CONNECT_WAITING;
				}

				return true;
			}

			return false;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player ) {
			bool ret = false;

			switch( m_State ) {
				case STATE.DECK_SELECT_IN: {
					m_DeckToHand.TypeClear();

					bool IsPlayer		= IsActiveTurnPlayer( StateInfo, current_player );

					//選択モード
					if( IsPlayer == true ) {
						PlayLogInfo			= new PlayLogInfo( StateInfo );
						PlayLogInfo.LogType	= PlayLogInfo.TYPE.SKILL;
							
						// Live choice: zero up to DECK_SELECT_NUM of the shown cards with the
						// target feature, deck order kept.
						m_DeckDrawNum = Math.Min( DECK_PREVIEW_NUM, current_player.Deck.GetRestNum() );

						m_DeckToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.HEAD_DRAW );
						m_DeckToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
						m_DeckToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_FEATURE );

						m_DeckToHand.SelectCardListFlow.HeadDrawNum = m_DeckDrawNum;
						m_DeckToHand.SelectCardListFlow.MinNum = 0;
						m_DeckToHand.SelectCardListFlow.MaxNum = DECK_SELECT_NUM;
						m_DeckToHand.SelectCardListFlow.AddTargetFeatureID( TARGET_CHARA_FEATURE );

						m_DeckToHand.m_IsShuffle	= false;

						m_DeckToHand.StartFlow( IsPlayer, current_player, target_player );
					}
					//見守りモード
					else {
						//デッキの先頭カード情報を設定
						m_DeckDrawNum = Math.Min( DECK_PREVIEW_NUM, current_player.Deck.GetRestNum() );
						m_DeckToHand.m_IsShuffle	= false;

						//保存された選択情報を設定
						int select_num	= PlayLogInfo.Param[ (int)SKILL_PARAM_SUB.SELECT_DECK_NUM ];
						// Replay rebuilds the choice from the log instead of asking, e.g. with
						// cards shown at PosIndex 0 and 1 and a saved index of 1, the drop list
						// keeps only the card at 0; a saved count of 0 drops both.
						m_DeckToHand.m_SelectNum	= select_num;

						// The previewed cards that were not selected are the ones to drop.
						m_DropCardList	= current_player.Deck.GetCard( CardInfo.POSITION.DECK ).GetRange( 0, m_DeckDrawNum );
						if( select_num > 0 ) {
							int select_index	= PlayLogInfo.Param[ (int)SKILL_PARAM_SUB.SELECT_DECK_INDEX ];
							m_DropCardList.RemoveAll( ( CardInfo card ) => { return ( card.PosIndex == select_index ); } );
						}

						m_DeckToHand.AddSelectIndex( PlayLogInfo.Param[ (int)SKILL_PARAM_SUB.SELECT_DECK_INDEX ] );

						m_DeckToHand.StartFlow( IsPlayer, current_player, target_player );
					}

					m_State = STATE.DECK_TO_HAND;
					break;
				}

				case STATE.DECK_TO_HAND:
				if( m_DeckToHand.UpdateFlow( phase, StateInfo, Info ) == true ) {
					//プレイヤーの場合はログ保存
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true ) {
						// Only the local player's log is filled and sent: the count, then one
						// index per selected card from slot 4 on. The unselected shown cards from
						// the shared list flow become the drop list.
						int select_num		= m_DeckToHand.m_SelectNum;

						PlayLogInfo.Param[ (int)SKILL_PARAM_SUB.SELECT_DECK_NUM ]	= select_num;
						for( int i = 0; i < select_num; ++i ) {
							PlayLogInfo.Param[ (int)SKILL_PARAM_SUB.SELECT_DECK_INDEX + i ]	= m_DeckToHand.m_SelectIndex[ i ];
						}
						
						m_DropCardList.Clear();
						m_DropCardList	= Field.Instance.m_SelectCardListFlow.GetNotSelectCard();

						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					m_State = STATE.DECK_TO_DROP;
				}
				break;

				case STATE.DECK_TO_DROP: {
					List<CardInfo> deck		= current_player.Deck.GetCard( CardInfo.POSITION.DECK );

					// A shown card may have left the deck for the hand, so the count is clamped to
					// what remains.
					if( m_DeckDrawNum > deck.Count ) {
						m_DeckDrawNum	= deck.Count;
					}
						
					for( int i = 0; i < m_DeckDrawNum; ++i ) {
						CardInfo deck_card		= deck[i];

						// Cards are matched by UID rather than by position, because the top of the
						// deck may have changed after a card went to hand.
						bool is_find			= m_DropCardList.Exists( ( CardInfo card ) => {
							return ( card.UID == deck_card.UID );
						});

						if( is_find == true ) {
							deck_card.SetState( CardInfo.STATE.CONTROL, false );

							deck_card.Position		= CardInfo.POSITION.DROP;
							// Appends at the end of the drop pile: PosIndex is the old count and
							// PosNum the new one, e.g. 3 and 4 onto a pile of three.
							deck_card.PosIndex		= current_player.DropCard.Count;
							deck_card.PosNum		= current_player.DropCard.Count + 1;

							deck_card.SetState( CardInfo.STATE.SELECT, false );
							deck_card.SetState( CardInfo.STATE.HIDE, false );
							deck_card.SetState( CardInfo.STATE.MOVE, true );

							current_player.AppendList( current_player.DropCard, deck_card, null );
						}
					}

					Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum( true ), Info.PlayerType );
					// The deck-out check follows the deck count refresh, since cards have just
					// left the deck.
					phase.CheckDeckOut( current_player, target_player );

					//ドロップ更新
					Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );

					m_State		= STATE.END;
					break;
				}

				case STATE.CONNECT_WAITING: {
					if( Setting.Instance.m_IsPvp == false ) {
						PlayLogInfo psnl_log	= Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill( current_player, this );

						if( psnl_log != null ) {
							PlayLog.Instance.AddLog( psnl_log );
						}
					}

					if( ChessClock.Instance.IsStop() == true ) {
						ChessClock.Instance.CountStart( current_player.HeroCard.PlayerType );
					}

					PlayLogInfo log	= PlayLog.Instance.GetLog();
					if( log != null ) {
						ChessClock.Instance.StopTime();

						if( log.LogType == PlayLogInfo.TYPE.SKILL ) {
							PlayLogInfo				= log;

							m_State		= STATE.DECK_SELECT_IN;
						}
						else {
							phase.CommonPlayLogSetting( log );
						}
					}
					break;
				}

				case STATE.END:
					ret		= true;
					break;
			}

			return ret;
		}

		public override void Stop() {
			m_State				= STATE.NONE;
		}

		public override void Reset() {
			m_State				= STATE.NONE;
		}

		public override void AlreadyDone() {
			m_State		= STATE.END;
		}

		public override void AIPlayLog( PlayLogInfo ai_log, Player current_player, Player target_player ) {
			base.AIPlayLog( ai_log, current_player, target_player );

			ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_DECK_NUM ]		= 0;
			ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_DECK_INDEX ]		= -1;

			m_DropCardList.Clear();

			List<CardInfo> deck		= current_player.Deck.GetCard( CardInfo.POSITION.DECK );
			m_DeckDrawNum = Math.Min( DECK_PREVIEW_NUM, current_player.Deck.GetRestNum() );
			// Keeps only the shown cards, then orders them by GetCardScore, highest first.
			deck.RemoveRange( m_DeckDrawNum, deck.Count - m_DeckDrawNum );

			deck.Sort( ( CardInfo x, CardInfo y ) => {
				return -( GetCardScore( x, current_player.LifeCard.Count ).CompareTo( GetCardScore( y, current_player.LifeCard.Count ) ) );
			});

			// The first card passing IsSelectableCard becomes the pick, and every other card goes
			// to m_DropCardList. E.g. selectable cards scored 8 and 5 pick the 8 and drop the 5;
			// if neither is selectable the count stays 0 and both are dropped.
			foreach( CardInfo card_info in deck ) {
				if( IsSelectableCard( card_info ) == true ) {
					if( ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_DECK_NUM ] >= DECK_SELECT_NUM ) {
						m_DropCardList.Add( card_info );
						continue;
					}

					ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_DECK_NUM ]				= DECK_SELECT_NUM;
					ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_DECK_INDEX ]			= card_info.PosIndex;
				}
				else {
					m_DropCardList.Add( card_info );
				}
			}
		}

		protected bool IsSelectableCard( CardInfo info ) {
			if( CardTable.IsFeatureSaiyajin( info.FeatureID ) == false ) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Ranks cards for AIPlayLog by SysID from MAX_SCORE down to 0, and any SysID not listed
		/// also scores 0. Case "171" depends on life: it scores 0 when the current player has fewer
		/// than 5 life cards, otherwise 9.
		/// </summary>
		private int GetCardScore( CardInfo card_info, int current_life ) {
			int score		= 0;

			switch( card_info.SysID ) {
				case "172":
				score		= MAX_SCORE;
				break;

				case "173":
				score		= 10;
				break;

				case "171":
				score		= ( current_life < 5 ) ? 0 : 9;
				break;

				case "176":
				score		= 8;
				break;

				case "182":
				score		= 7;
				break;

				case "177":
				score		= 6;
				break;

				case "170":
				score		= 5;
				break;

				case "180":
				score		= 4;
				break;

				case "179":
				score		= 3;
				break;

				case "178":
				score		= 2;
				break;

				case "181":
				score		= 1;
				break;

				case "18":
				score		= 0;
				break;
			}

			return score;
		}
	}
}
