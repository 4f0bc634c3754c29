/*
 * Draws cards one at a time from the current player's deck into that player's energy zone,
 * animating each card, as a state machine stepped by UpdateFlow until it returns true. StartFlow
 * sets the count and enters DRAW. After DRAW the card is lifted toward the viewer, and only the
 * move tween's completion delegate advances the state to ENERGY, because DRAW_WAIT has no case.
 * ENERGY flies the card into the energy gauge and shrinks it. The scale tween's callback then
 * hides the card, refreshes the energy number, counts the draw and sets END. END repeats DRAW
 * until m_DrawCnt reaches m_DrawNum.
 */
using UnityEngine;

namespace Battle
{
	public class DeckDrawToEnergy : Battle.SkillFlowBase
	{
		public bool IsDeckOut { get {return m_IsDeckOut;}}
		private enum STATE
		{
			NONE = 0,
			DRAW,
			DRAW_WAIT,
			ENERGY,
			ENERGY_WAIT,
			END,
		};
		
		private STATE m_State = STATE.NONE;
		private CardInfo m_DrawCard = null;
		
		private int m_DrawNum = 0;
		private int m_DrawCnt = 0;
		private bool m_IsDeckOut = false;
		public DeckDrawToEnergy()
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
					current_player.Deck.Draw( current_player.EnergyCard, 1 );
					// The last EnergyCard entry is taken as the drawn card; all entries get a
					// fresh PosIndex and the new list size as PosNum.
					for( int i=0; i<current_player.EnergyCard.Count; i++ )
					{
						current_player.EnergyCard[i].Position = CardInfo.POSITION.ENERGY;
						current_player.EnergyCard[i].PosIndex = i;
						current_player.EnergyCard[i].PosNum = current_player.EnergyCard.Count;
					}
					
					m_DrawCard = current_player.EnergyCard[ current_player.EnergyCard.Count-1 ];
					m_DrawCard.SetState( CardInfo.STATE.CONTROL, true );
					// ソート順番編集
					m_DrawCard.Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
					if( m_DrawCard.PlayerType == Defines.PLAYER.SELF )
					{
						m_DrawCard.Card.SetMoveTween( new Vector3( 0.0f, -80.0f, -220.0f ), 0.8f, 0.0f, true, delegate{ m_State = STATE.ENERGY; } );
					}
					else
					{
						m_DrawCard.Card.SetMoveTween( new Vector3( 0.0f, 150.0f, -220.0f ), 0.8f, 0.0f, true, delegate{ m_State = STATE.ENERGY; } );
					}
					
					m_DrawCard.Card.SetRotateTween( new Vector3( 0.0f, 0.01f, 0.0f ), 0.6f, 0.1f, false );
					m_DrawCard.Card.SetScaleTween( new Vector3( 0.8f, 0.8f, 1.0f ), 0.6f, 0.1f );
					Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum() , current_player.HeroCard.PlayerType );
					
					m_State = STATE.DRAW_WAIT;
					break;
				}

				case STATE.ENERGY:
				{
					Vector3 energy_pos = Field.Instance.m_FieldUI.GetEnergyPos( m_DrawCard.PlayerType );
					
					// The move takes 0.3 s and the shrink starts after a 0.3 s delay and lasts 0.2
					// s, so the card reaches the gauge before vanishing, about 0.5 s in total.
					LeanTween.move(m_DrawCard.Card.gameObject, new Vector3( energy_pos.x, energy_pos.y, 0.0f ), 0.3f).setEase (LeanTweenType.easeInQuad);
					LeanTween.scale(m_DrawCard.Card.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), 0.2f).setDelay( 0.3f ).setEase (LeanTweenType.easeInQuad).setOnComplete( delegate
					{
						// ソート順番編集
						m_DrawCard.SetState( CardInfo.STATE.CONTROL, false );
						m_DrawCard.SetState( CardInfo.STATE.HIDE, true );
						m_DrawCard.Card.SetLayer( LayerMask.NameToLayer("Default") );
						
						Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard, m_DrawCard.PlayerType );
						
						// The draw is counted here, in the callback, not when the tweens start, so
						// END only sees finished draws.
						m_DrawCnt++;
						m_State = STATE.END;
					} );
					
					// 山札切れ判定
					if( phase.CheckDeckOut( current_player, target_player ) )
					{
						m_IsDeckOut = true;
						return true;
					}
					
					// ENERGY_WAIT has no case, so the flow leaves it only through the scale
					// callback.
					m_State = STATE.ENERGY_WAIT;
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
