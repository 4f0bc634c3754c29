/*
 * Draws DRAW_NUM card through DeckDrawToHand at the owner's main phase while this card is in the
 * character area. The first IsExecute call after construction or Reset only records the turn in
 * m_PlaceTurn and sets END, so the skill does not fire on that call. From END, or from MAIN_START
 * when the card was elsewhere, IsExecute waits for the end of the turn, and Start then calls Stop
 * to return to NONE. That lets the next main phase arm EXEC_WAIT, after which Start begins the
 * draw and Update reaches END.
 */
using UnityEngine;
namespace Battle.Skill_0431
{
	/*
	 [自] あなたのメインフェイズに、このカードがキャラエリアにいる時
	 デッキの上からカードを１枚引き、手札に加える。
	*/

	public class Automatic : SkillBase
	{
		const int DRAW_NUM	= 1;

		//---------------------------------------------------
		// 変数
		//---------------------------------------------------
		protected enum STATE 
		{
			NONE = 0,
			MAIN_START,
			EXEC_WAIT,
			DRAW,
			END,
		};
		STATE 		m_State;
		/// <summary>
		/// Zero means the placement step has not run yet; Reset clears it to zero.
		/// </summary>
		int			m_PlaceTurn;
	

		DeckDrawToHand		m_DeckDrawToHand = new DeckDrawToHand();

		//--------------------------------------------------
		//--------------------------------------------------
		public Automatic()
		{
		}

		//--------------------------------------------------
		//--------------------------------------------------
		public static SkillBase Create()
		{
			return new Automatic();
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}

		//--------------------------------------------------------
		//--------------------------------------------------------
		public override bool IsPlayEffect()
		{
			return ( m_State == STATE.DRAW );
		}

		//--------------------------------------------------------
		//--------------------------------------------------------
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject );
		}
		
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				//init時
				if( m_PlaceTurn == 0 )
				{
					m_PlaceTurn = state_info.Turn;
					m_State = STATE.END;
					return false;
				}

				if( state_info.Phase != StateInfo.PHASE.MAIN )
				{
					return false;
				}

				if( !IsCurrentTurn( state_info, current_player ) )
				{
					return false;
				}

				// MAIN_START is recorded before the position check, so a card outside the
				// character area still waits for the end of the turn before it can be rearmed.
				m_State = STATE.MAIN_START;
				if( Info.Position != CardInfo.POSITION.CHARACTER )
				{
					return false;
				}

				m_State = STATE.EXEC_WAIT;
				return true;
			}
			else if(m_State == STATE.EXEC_WAIT)
			{
				// Stays true until Start consumes EXEC_WAIT.
				return true;
			}

			// In MAIN_START, DRAW or END, only the end of the turn returns true, which routes
			// Start to Stop.
			if( !IsEndTurn( state_info ) ) return false;

			return true;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.EXEC_WAIT )
			{
				m_DeckDrawToHand.StartFlow( DRAW_NUM );

				m_State = STATE.DRAW;
				return true;
			}
			else
			{
				// Start outside EXEC_WAIT returns to NONE and reports false.
				Stop();
			}

			return false;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool end = false;

			switch( m_State )
			{
				case STATE.DRAW:
				{
					if( m_DeckDrawToHand.UpdateFlow( phase , current_player, target_player ) )
					{
						// END is set once the draw flow finishes, and the next Update returns
						// true.
						m_State = STATE.END;
					}
				}
				break;
				
				case STATE.END: 
					end = true;
					break;
			}

			return end;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override void Reset()
		{
			// Reset only clears m_PlaceTurn and leaves m_State as it is, so the next call in NONE
			// redoes the placement step.
			m_PlaceTurn = 0;
		}
	}
}
