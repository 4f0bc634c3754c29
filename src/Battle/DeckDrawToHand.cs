/*
 * Draws a given number of cards from the current player's deck into the hand, renumbers the whole
 * hand and waits until no hand card is moving. StartFlow must be called first; UpdateFlow returns
 * true when the draw is done.
 */
using UnityEngine;
using Battle;

namespace Battle
{
	public class DeckDrawToHand : SkillFlowBase
	{
		/** デッキドロー 加算ステート */
		private enum STATE
		{
			NONE = 0,
			
			//ドロー
			DRAW,

			//移動完了待ち
			MOVE_WAIT,

			//終了
			END,
		}

		/** 現在のステート */
		private STATE m_State;

		/** カードを引ける枚数 */
		private int m_DrawNum;

		/** デッキアウトしているかどうか */
		private bool m_IsDeckOut;

		public bool IsDeckOut
		{ get { return m_IsDeckOut; } }

		public void StartFlow( int draw_num )
		{
			m_DrawNum = draw_num;
			m_State = STATE.DRAW;
			m_IsDeckOut = false;
		}

		public bool UpdateFlow( PhaseBase phase, Player current_player, Player target_player )
		{
			bool ret = false;
			switch( m_State ) {
			case STATE.DRAW:
				//手札へ移動
				current_player.Deck.Draw( current_player.HandCard, m_DrawNum );
				// Every hand card is renumbered: 3 cards in hand after the draw get PosIndex 0 to
				// 2 and PosNum 3.
				for( int i=0; i<current_player.HandCard.Count; ++i ) {
					current_player.HandCard[i].PosIndex = i;
					current_player.HandCard[i].PosNum = current_player.HandCard.Count;
					current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL, false );
					current_player.HandCard[i].SetState( CardInfo.STATE.MOVE, true );
				}

				//デッキ残り枚数の更新
				Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType );

				//デッキアウト判定
				if( phase.CheckDeckOut( current_player, target_player ) ) {
					m_IsDeckOut = true;
					// On deck-out, the flow returns true at once without waiting for the cards to
					// move; IsDeckOut lets callers tell this end apart from a normal one.
					return true;
				}

				m_State = STATE.MOVE_WAIT;
				break;
			case STATE.MOVE_WAIT:
				//移動完了チェック
				bool is_move = false;
				for( int i=0; i<current_player.HandCard.Count; ++i ) {
					if( current_player.HandCard[i].IsState(CardInfo.STATE.MOVE) ) {
						is_move = true;
						break;
					}
				}

				//手札への移動が終了したら終了
				if( !is_move ) {
					m_State = STATE.END;
				}
				break;
			case STATE.END:
				ret = true;
				break;
			}
			return ret;
		}
	}
}
