/*
 * Returns the selected cards to the current player's deck, at its head or tail. Cards coming from
 * the drop or energy area take the focus path, one card at a time: the card is tweened forward and
 * added to the deck. When its tween finishes, the callback switches to FOCUS_COMP, which renumbers
 * the deck and moves on to the next card. Other cards are all added in DECK_MOVE, and the deck is
 * renumbered once they stop moving. Both paths end in EXEC, which calls the completion callback
 * once nothing is moving.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	public class AddCardToDeck : Battle.AddSelectCardToList
	{
		/** 加算ステート */
		private enum STATE
		{
			NONE = 0,
			
			//デッキに移動
			DECK_MOVE,

			//フォーカス表示
			FOCUS,
			FOCUS_WAIT,
			FOCUS_COMP,

			//移動完了待ち
			MOVE_WAIT,

			//実行処理
			EXEC,

			//終了
			END,
		}

		/** 現在のステート */
		private STATE m_State;

		/** 移動済みインデックス */
		private int m_MoveIndex;

		/** 先頭に追加するかどうか */
		private bool m_IsInsertHead;

		/** 内部初期化 */
		public override void Clear()
		{
			// Resets the index of the card the focus path handles next; StartFlow does not touch
			// it.
			m_MoveIndex = 0;
		}

		public void StartFlow( CardInfo info, bool is_play, int select_num, Card[] card_list, CardInfo.POSITION target_pos, bool is_head_insert )
		{
			base.BaseStartFlow( info, is_play, select_num, card_list, target_pos );
			m_IsInsertHead = is_head_insert;

			//ゴミ箱もしくはエネルギーからチェックする
			if( IsOpenPosition( target_pos ) ) {
				m_State = STATE.FOCUS;
			} else {
				m_State = STATE.DECK_MOVE;
			}
		}

		public override bool UpdateFlow( PhaseBase phase, StateInfo state_info, CardInfo info, Player current_player, Player target_player )
		{
			bool ret = false;
			switch( m_State ) {
			case STATE.DECK_MOVE:
				for( int i=0; i<m_SelectNum; ++i ) {
					//魔法系特殊復帰判定
					if( IsSkillReset( m_SelectCard[i].Info.Position ) ) {
						m_SelectCard[i].Info.SkillReset();
					}
					//カードの情報を更新
					m_SelectCard[i].Info.Position = CardInfo.POSITION.DECK;
					m_SelectCard[i].Info.SetState( CardInfo.STATE.CONTROL, false );
					m_SelectCard[i].Info.SetState( CardInfo.STATE.HIDE, false );
					m_SelectCard[i].Info.SetState( CardInfo.STATE.MOVE, true );

					//先頭か後尾に追加
					if( m_IsInsertHead ) {
						current_player.Deck.HeadAddCard( m_SelectCard[i].Info );
					} else {
						current_player.Deck.TailAddCard( m_SelectCard[i].Info );
					}
				}

				//リスト更新処理
				m_ListUpdateProc( phase, state_info, current_player, target_player );
				m_State = STATE.MOVE_WAIT;
				break;
			case STATE.FOCUS:
				// With nothing selected, the focus path goes straight to EXEC.
				if( m_SelectNum > 0 ) {
					//魔法系特殊復帰判定
					if( IsSkillReset( m_SelectCard[m_MoveIndex].Info.Position ) ) {
						m_SelectCard[m_MoveIndex].Info.SkillReset();
					}
					//カードの情報を更新
					m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.DECK;
					// CONTROL stays true while the card is tweened forward and is cleared in
					// FOCUS_COMP.
					m_SelectCard[m_MoveIndex].Info.SetState( CardInfo.STATE.CONTROL, true );
					m_SelectCard[m_MoveIndex].Info.SetState( CardInfo.STATE.HIDE, false );

					//カード移動
					m_SelectCard[m_MoveIndex].SetMoveTween( new Vector3( 0f, 0f, -300f ), 0.5f, 0f, true, () => {
						m_State = STATE.FOCUS_COMP;
					});

					//カードの回転し終わり位置 回転開始位置 回転に掛ける時間　ディレイ　z+方向に + 全身ではなくz+方向に回転
					m_SelectCard[m_MoveIndex].SetRotateTween( new Vector3(0f, 0f, 0f), 0.5f, 0f, false, null);
					m_SelectCard[m_MoveIndex].SetScaleTween( new Vector3( 1f, 1f, 1f), 0.5f, 0f, null);

					//末尾か先頭に追加
					if( m_IsInsertHead ) {
						current_player.Deck.HeadAddCard( m_SelectCard[m_MoveIndex].Info );
					} else {
						current_player.Deck.TailAddCard( m_SelectCard[m_MoveIndex].Info );
					}

					//リスト更新処理
					m_ListUpdateProc( phase, state_info, current_player, target_player );
					m_State = STATE.FOCUS_WAIT;
				} else {
					m_State = STATE.EXEC;
				}
				break;
			case STATE.FOCUS_COMP:
		    	//カードの情報を更新
		    	m_SelectCard[m_MoveIndex].Info.SetState( CardInfo.STATE.CONTROL, false );
		    	m_SelectCard[m_MoveIndex].Info.SetState( CardInfo.STATE.MOVE, true );

				//代わりにデッキのカードをすべて移動状態にする
				List<CardInfo> deck_list_1 = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
				// Every deck card is renumbered by its order in GetCard's list and marked moving;
				// for example, a deck of 5 gives PosIndex 0 to 4 and PosNum 5.
				for( int i=0; i<deck_list_1.Count; ++i ) {
					deck_list_1[i].PosIndex = i;
					deck_list_1[i].PosNum = deck_list_1.Count;
					deck_list_1[i].SetState( CardInfo.STATE.MOVE, true );
					deck_list_1[i].SetState( CardInfo.STATE.CONTROL, false );
				}

				//デッキ残り枚数の更新
				Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType );

				m_MoveIndex ++;
				// Loops back to FOCUS until each selected card has had its turn.
				if( m_MoveIndex >= m_SelectNum ) {
					m_State = STATE.EXEC;
				} else {
					m_State = STATE.FOCUS;
				}
				break;
			case STATE.MOVE_WAIT:
				//移動完了チェック
				int finish_cnt = 0;
				for( int i=0; i<m_SelectNum; ++i ) {
					if( !m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE) ) {
						finish_cnt ++;
					}
				}
				// Waits here, returning false, until every selected card has stopped moving.
				if( finish_cnt < m_SelectNum ) break;

		    	//カードの情報を更新
				List<CardInfo> deck_list_2 = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
				for( int i=0; i<deck_list_2.Count; ++i ) {
					deck_list_2[i].PosIndex = i;
					deck_list_2[i].PosNum = deck_list_2.Count;
					deck_list_2[i].SetState( CardInfo.STATE.MOVE, true );
					deck_list_2[i].SetState( CardInfo.STATE.CONTROL, false );
				}

				//デッキ残り枚数の更新
				Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType );

				m_State = STATE.EXEC;
				break;
			case STATE.EXEC:
				if( !IsCardMove( current_player ) ) {
					//カード移動が終了したタイミングで完了処理を呼ぶ
					if( m_MoveComplete != null ) {
						ret = m_MoveComplete( phase, current_player, target_player );
					}
					m_State = STATE.END;
				}
				break;
			case STATE.END:
				if( !IsCardMove( current_player ) ) {
					ret = true;
				}
				break;
			}
			return ret;
		}

		/** 開くアクションチェック */
		private bool IsOpenPosition( CardInfo.POSITION pos )
		{
			// Drop and energy are the source positions that use the one-by-one focus path.
			return( pos == CardInfo.POSITION.DROP || pos == CardInfo.POSITION.ENERGY );
		}
	}
}
