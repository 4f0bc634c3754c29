/*
 * Runs an automatic skill that, once IsEnableSkill allows it, draws one card from the deck to
 * energy through DeckDrawToEnergy. It then reports completion from Update until Stop is called.
 */
using UnityEngine;

namespace Battle.Skill_0569
{
	public class Automatic : SkillBase
	{
		private const int DRAW_NUM = 1;

		private enum STATE
		{
			NONE,
			DRAW_TO_ENRGY,
			EXEC,
		}

		private STATE			m_State;
		private DeckDrawToEnergy	m_DeckDrawToEnergy		= new DeckDrawToEnergy();

		//=================================================================================
		public Automatic(){}
		public static SkillBase Create(){ return new Automatic(); }
		public override SKILL_TYPE GetSkillType(){ return SKILL_TYPE.AUTOMATIC; }

		//=================================================================================
		public override bool IsPlayEffect(){ return m_State == STATE.DRAW_TO_ENRGY; }
		public override void PlaySkillEffect()
		{
			// The effect is played with a zero vector where the activated skills pass
			// Card.GetCardEffectRot().
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), 0.0f );
		}

		//=================================================================================
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// While idle, the skill is ready whenever IsEnableSkill holds. While running, the
			// answer is inverted, so true means the skill is no longer enabled.
			if( m_State == STATE.NONE )
			{
				if( !IsEnableSkill( current_player, target_player ) ){ return false; }
				return true;
			}

			if( !IsEnableSkill( current_player, target_player ) ){ return true; }
			return false;
		}

		//=================================================================================
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Starting kicks off the one-card draw at once; a Start while already running resets
			// to NONE and returns false.
			if( m_State == STATE.NONE )
			{
				m_State	= STATE.DRAW_TO_ENRGY;
				m_DeckDrawToEnergy.StartFlow( DRAW_NUM );
				return true;
			}

			Stop();
			return false;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool	is_exec	= false;

			switch( m_State )
			{
			case STATE.DRAW_TO_ENRGY:
				// IsPlayEffect reports true only during this state, that is, until the draw flow
				// reports that it is done.
				if( m_DeckDrawToEnergy.UpdateFlow( phase, current_player, target_player ) )
				{
					m_State = STATE.EXEC;
				}
				break;

			case STATE.EXEC:
				is_exec	= true;
				break;
			}

			return is_exec;
		}

		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}
	}
}
