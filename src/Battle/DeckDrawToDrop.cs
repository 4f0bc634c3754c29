/*
 * Draws cards one at a time from the current player's deck into that player's drop pile, animating
 * each card, as a state machine driven by repeated UpdateFlow calls. StartFlow sets the draw count
 * and enters DRAW, and the caller keeps calling UpdateFlow until it returns true. After DRAW the
 * flow sits in DRAW_WAIT, which no case handles, so only the move tween's completion delegate
 * moves it on to DROP. DROP settles the card and checks for deck-out, DROP_WAIT waits for the
 * card's MOVE state to clear, and END loops back to DRAW until m_DrawCnt reaches m_DrawNum.
 */
using UnityEngine;

namespace Battle
{
	public class DeckDrawToDrop : Battle.SkillFlowBase
	{
		/// <summary>
		/// Set only in DROP when PhaseBase.CheckDeckOut reports true; StartFlow clears it.
		/// </summary>
		public bool IsDeckOut { get {return m_IsDeckOut;}}

		private enum STATE
		{
			NONE = 0,
			DRAW,
			DRAW_WAIT,
			DROP,
			DROP_WAIT,
			END,
		};
		
		private STATE m_State = STATE.NONE;
		private CardInfo m_DrawCard = null;
		
		private int m_DrawNum = 0;
		private int m_DrawCnt = 0;
		private bool m_IsDeckOut = false;
		
		public DeckDrawToDrop()
		{
		}
		
		public bool IsStart()
		{
			return (m_State != STATE.NONE && m_State != STATE.END);
		}
		
		public bool IsEnd()
		{
			// Also true for one frame between draws, because END is where the remaining count is
			// checked before going back to DRAW.
			return (m_State == STATE.END);
		}
		
		public void StartFlow( int daraw_num )
		{
			m_DrawNum = daraw_num;
			m_DrawCard = null;
			m_DrawCnt = 0;
			m_State = STATE.DRAW;
			m_IsDeckOut = false;
		}
		
		public bool UpdateFlow( PhaseBase phase, Player current_player, Player target_player )
		{
			bool ret = false;
			
			switch( m_State )
			{
				case STATE.DRAW:
				{
					current_player.Deck.Draw( current_player.DropCard, 1 );
					// Draw is taken to append, so the last DropCard entry is read as the new card;
					// every entry is renumbered, e.g. three cards get PosIndex 0, 1, 2 and PosNum
					// 3.
					for( int i=0; i<current_player.DropCard.Count; i++ )
					{
						current_player.DropCard[i].Position = CardInfo.POSITION.DROP;
						current_player.DropCard[i].PosIndex = i;
						current_player.DropCard[i].PosNum = current_player.DropCard.Count;
					}
					
					m_DrawCard = current_player.DropCard[ current_player.DropCard.Count-1 ];
					m_DrawCard.SetState( CardInfo.STATE.CONTROL, true );
					m_DrawCard.SetState( CardInfo.STATE.HIDE, false );
					// ソート順番編集
					m_DrawCard.Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
					if( m_DrawCard.PlayerType == Defines.PLAYER.SELF )
					{
						// The card rises to a point near the viewer, lower on screen for SELF and
						// higher for the opponent; arriving there switches the state to DROP.
						m_DrawCard.Card.SetMoveTween( new Vector3( 0.0f, -80.0f, -220.0f ), 0.8f, 0.0f, true, delegate{ m_State = STATE.DROP; } );
					}
					else
					{
						m_DrawCard.Card.SetMoveTween( new Vector3( 0.0f, 150.0f, -220.0f ), 0.8f, 0.0f, true, delegate{ m_State = STATE.DROP; } );
					}
					
					m_DrawCard.Card.SetRotateTween( new Vector3( 0.0f, 0.01f, 0.0f ), 0.6f, 0.1f, false );
					m_DrawCard.Card.SetScaleTween( new Vector3( 0.8f, 0.8f, 1.0f ), 0.6f, 0.1f );
					Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType );
					
					m_State = STATE.DRAW_WAIT;
					break;
				}

				case STATE.DROP:
				{
					m_DrawCard.SetState( CardInfo.STATE.CONTROL, false );
					m_DrawCard.SetState( CardInfo.STATE.MOVE, true );
					// ソート順番編集
					m_DrawCard.Card.SetLayer( LayerMask.NameToLayer("Default") );
					Field.Instance.DropParamUpdate( m_DrawCard.PosNum, m_DrawCard.PlayerType );
					
					m_DrawCnt++;
					// END is set before the deck-out check, so an early return leaves the flow
					// reporting IsEnd.
					m_State = STATE.END;
					
					// 山札切れ判定
					if( phase.CheckDeckOut( current_player, target_player ) )
					{
						m_IsDeckOut = true;
						return true;
					}
					
					m_State = STATE.DROP_WAIT;
					break;
				}

				case STATE.DROP_WAIT:
				{
					// アニメ終了待ち
					if( !m_DrawCard.IsState(CardInfo.STATE.MOVE) )
					{
						m_State = STATE.END;
					}
					break;
				}

				
				case STATE.END:
				{
					if( m_DrawCnt < m_DrawNum )
					{
						m_State = STATE.DRAW;
					}
					else
					{
						ret = true;
					}
					break;
				}
			}
			
			return ret;
		}
	}
}
