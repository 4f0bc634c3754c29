/*
 * Placement skill that moves DRAW_NUM (1) card from the deck to energy through DeckDrawToEnergy.
 * IsExecute arms it in PLACE_EXEC when IsPlaceSkill passes, Start begins the draw flow, and Update
 * polls that flow each frame until it finishes and then returns true from END.
 */
using UnityEngine;

namespace Battle.Skill_NA_0052
{
	public class Place : DefaultPlace
	{
		#region [FIELD]

		private const int DRAW_NUM = 1;

		enum STATE
		{
			NONE = 0,
			PLACE,
			PLACE_EXEC,
			DRAW_ENERGY,
			END,
		}
		private STATE m_State;

		private Player m_CurrentPlayer;

		private DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();
		
		#endregion

		#region [CALLBACK_FUNCTION]

		public static SkillBase Create()
		{
			return new Place();
		}
		
		#endregion

		public Place()
		{
		}

		protected override bool IsSkillExecute()
		{
			if( !IsPlaceSkill( StateInfo ) ) return false;
			return true;
		}

		protected override bool IsPlayEffectState()
		{
			return ( m_State == STATE.DRAW_ENERGY );
		}

		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Once the skill is in PLACE_EXEC, repeated checks keep answering true until Start
			// moves the state on.
			if( m_State == STATE.NONE )
			{
				if( !IsPlaceSkill( state_info ) ) return false;

				m_State = STATE.PLACE;
				m_State = STATE.PLACE_EXEC;
				return true;
			}
			else if( m_State == STATE.PLACE_EXEC ) return true;

			return false;
		}

		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;

			if( m_State == STATE.PLACE_EXEC )
			{
				m_DeckDrawToEnergy.StartFlow( DRAW_NUM );
				m_State = STATE.DRAW_ENERGY;
				return true;
			}

			return false;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool ret = false;

			switch( m_State )
			{
				case STATE.DRAW_ENERGY:
					if( m_DeckDrawToEnergy.UpdateFlow( phase, current_player, target_player ) )
					{
						m_State = STATE.END;
					}

					break;

				case STATE.END:
					ret = true;
					break;
			}

			return ret;
		}
		
		public override void Stop()
		{
			// Stop and Reset return the skill to NONE so it can be armed again; AlreadyDone sets
			// END, so the next Update returns true without drawing.
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}

		public override void AlreadyDone()
		{
			m_State = STATE.END;
		}
	}
}
