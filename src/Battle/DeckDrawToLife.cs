/*
 * Draws cards one at a time from the current player's deck into that player's life, animating each
 * card, as a state machine stepped by UpdateFlow until it returns true. Unlike the other draw
 * flows, DRAW sends the card straight to the life gauge with no pause near the viewer. The LIFE
 * state is never entered. The flow waits in LIFE_WAIT, which has no case, until the scale tween's
 * callback hides the card, updates the life number, counts the draw and sets END. END repeats DRAW
 * until m_DrawCnt reaches m_DrawNum.
 */
using UnityEngine;

namespace Battle
{
	public class DeckDrawToLife : Battle.SkillFlowBase
	{
		public bool IsDeckOut { get {return m_IsDeckOut;}}

		private enum STATE
		{
			NONE = 0,
			DRAW,
			DRAW_WAIT,
			LIFE,
			LIFE_WAIT,
			END,
		};
		
		private STATE m_State = STATE.NONE;
		private CardInfo m_DrawCard = null;
		
		private int m_DrawNum = 0;
		private int m_DrawCnt = 0;
		private bool m_IsDeckOut = false;
		
		public DeckDrawToLife()
		{
		}
		
		public bool IsStart()
		{
			return (m_State != STATE.NONE && m_State != STATE.END);
		}
		
		public bool IsEnd()
		{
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
					current_player.Deck.Draw( current_player.LifeCard, 1 );
					// The last LifeCard entry is taken as the drawn card, and every entry gets a
					// fresh PosIndex and PosNum equal to the new list size.
					for( int i=0; i<current_player.LifeCard.Count; i++ )
					{
						current_player.LifeCard[i].Position = CardInfo.POSITION.LIFE;
						current_player.LifeCard[i].PosIndex = i;
						current_player.LifeCard[i].PosNum = current_player.LifeCard.Count;
					}
					
					m_DrawCard = current_player.LifeCard[ current_player.LifeCard.Count-1 ];
					m_DrawCard.SetState( CardInfo.STATE.HIDE, false );					
					m_DrawCard.SetState( CardInfo.STATE.CONTROL, true );
					// ソート順番編集
					m_DrawCard.Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
					
					Vector3 life_pos = Field.Instance.m_FieldUI.GetLifePos( m_DrawCard.PlayerType );
					
					// A 0.3 s move, then a 0.2 s shrink to zero that starts after a 0.3 s delay,
					// so the card shrinks only once it is on the gauge.
					LeanTween.move(m_DrawCard.Card.gameObject, new Vector3( life_pos.x, life_pos.y, 0.0f ), 0.3f).setEase (LeanTweenType.easeInQuad);

					LeanTween.scale(m_DrawCard.Card.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), 0.2f).setDelay( 0.3f ).setEase (LeanTweenType.easeInQuad).setOnComplete( delegate
					{
						// ソート順番編集
						m_DrawCard.SetState( CardInfo.STATE.CONTROL, false );
						m_DrawCard.SetState( CardInfo.STATE.HIDE, true );
						m_DrawCard.Card.SetLayer( LayerMask.NameToLayer("Default") );

						// PosNum is the life count after this draw, e.g. 4 after drawing into a
						// 3-card life.
						Field.Instance.m_FieldUI.SetLifeNumber( m_DrawCard.PosNum, m_DrawCard.PlayerType );
						
						m_DrawCnt++;
						m_State = STATE.END;
					} );
						
					// The deck count and the deck-out check run in the same frame the tweens
					// start, before the callback has counted the draw.
					Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType );
					
					// 山札切れ判定
					if( phase.CheckDeckOut( current_player, target_player ) )
					{
						m_IsDeckOut = true;
						return true;
					}

					
					m_State = STATE.LIFE_WAIT;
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
