/*
 * Runs an activated main-phase skill: the player first moves one hand card to energy and then
 * breaks one opponent character to energy. IsExecute reports readiness only in the owner's main
 * phase, with this card in the character position and a non-empty hand, and records that turn.
 * Start takes the play log, primes HandToEnergy and sets FADE. Update then advances through
 * HAND_ENERGY, CHARA_BREAK and EXEC, one step per call, and returns true when finished. The player
 * who owns the log writes each choice into its Param slots, and the other side reads the choices
 * back from those slots.
 */
using UnityEngine;

namespace Battle.Skill_0610
{
    public class Activated : SkillBase
	{
		public enum SKILL_PARAM_0610
		{
			SELECT_HAND_INDEX	= 3,
			SELECT_CHARACTER_INDEX = 4,
		}

		private enum STATE : int
		{
			NONE = 0,

			FADE,
			HAND_ENERGY,
			CHARA_BREAK,
			EXEC
		}

		private STATE		m_State			= STATE.NONE;
		/// <summary>
		/// Turn in which IsExecute last reported ready; a running skill that is re-checked during
		/// that same turn is reported not ready.
		/// </summary>
		private int			m_ExecTurn		= 0;
		private StateInfo	m_StateInfo		= null;

		private HandToEnergy m_HandToEnergy		= new HandToEnergy();
		private TargetCharaToBreak	m_TargetCharaToBreak	= new TargetCharaToBreak();

		// Create ///////////////////////////////////////////////////////////

		public	static SkillBase	Create()
		{
			return new Activated();
		}


		// SkillBase ////////////////////////////////////////

		public override SKILL_TYPE	GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		public override void	PlaySkillEffect()
		{
	    	EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f );
		}

	    public override bool	IsPlayEffect()
		{
			return false;
		}
		
		public override bool	IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE )	return true;

			return false;
		}

		public override bool	IsExecute( StateInfo state_info, Player current_player, Player target_player ) 
		{
			if( m_State == STATE.NONE )
			{
				if( state_info.Phase != StateInfo.PHASE.MAIN )				return	SetReady( false );	// 起動できるタイミングか？
				if( IsCurrentTurn( state_info, current_player ) == false )	return	SetReady( false );	// 自分のターンか？
				if( Info.Position != CardInfo.POSITION.CHARACTER )			return	SetReady( false );	// 合体体・隊員以外は起動しない

				// With an empty hand HandToEnergy has nothing to move, so the skill is not
				// offered.
				if( current_player.HandCard.Count > 0 )
				{
					m_ExecTurn = state_info.Turn;
					m_StateInfo = state_info;
					return SetReady( true );
				}
				else
				{
					return SetReady( false );
				}
			}
			else
			{
				// 起動したターン中に終了判定が呼ばれた場合、すぐ終了できるようにしてみる
				// （特殊効果の起動は1ターンのうちに１回なので）
				if( m_ExecTurn == state_info.Turn )	return SetReady( false );

				return true;
			}

		}

		public override bool	Start( Player current_player, Player target_player, PlayLogInfo log ) 
		{			
			if( m_State == STATE.NONE )
			{
				PlayLogInfo = log;

				// True when this client plays the log's player; false means the choices are
				// replayed from the log's Param slots.
				bool	log_play		= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
	
				if( log_play == false )
				{
					m_HandToEnergy.m_SelectHandIndex		= PlayLogInfo.Param[ ( int )SKILL_PARAM_0610.SELECT_HAND_INDEX ];
				}

				m_HandToEnergy.StartFlow( null, log_play );
				
				m_State = STATE.FADE;

				SetReady( false );

				return true;
			}
			else
			{
				// A Start call while the skill is already running resets the state to NONE and
				// reports failure.
				Stop();
			}

			return false;
		}

		public override bool	Update( PhaseBase phase, Player current_player, Player target_player  )
		{
			bool	ret		= false;

			switch( m_State )
			{
			case STATE.FADE:
				// The fade starts once and the state advances in the same call, so the hand flow
				// begins on the next Update.
				Field.Instance.m_FieldUI.FadeIn( 0.4f );

				m_State = STATE.HAND_ENERGY;
				break;
			case STATE.HAND_ENERGY:

				if( m_HandToEnergy.UpdateFlow( Info, current_player ) )
				{
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						// Recorded now but added to the log only after the character step, so one
						// log entry carries both choices.
						PlayLogInfo.Param[ ( int )SKILL_PARAM_0610.SELECT_HAND_INDEX ]		= m_HandToEnergy.m_SelectHandIndex;
					}

					int	chara_num	= 0;
					// Lifts opponent characters above the fade; chara_num equals the list count.
					for( int i = 0; i < target_player.CharacterCard.Count; ++ i )
					{
						target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
						++ chara_num;
					}

					if( chara_num > 0 )
					{
						bool	log_play		= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( log_play == false )
						{
							// Only one character is broken, so only slot 0 is preset from the log
							// on the replay side.
							m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ]		= PlayLogInfo.Param[ ( int )SKILL_PARAM_0610.SELECT_CHARACTER_INDEX ];
						}
						
						m_TargetCharaToBreak.StartFlow( log_play, 1, false, StateInfo.IsBattleChange,-1, CardInfo.POSITION.ENERGY );
						m_State = STATE.CHARA_BREAK;
					}
					else
					{
						// -1 records that no character was targeted; the log is added here because
						// CHARA_BREAK, which normally adds it, is skipped.
						PlayLogInfo.Param[ ( int )SKILL_PARAM_0610.SELECT_CHARACTER_INDEX ]	= -1;
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
						m_State = STATE.EXEC;
					}
				}
				break;
			case STATE.CHARA_BREAK:
				if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) )
				{
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						PlayLogInfo.Param[ ( int )SKILL_PARAM_0610.SELECT_CHARACTER_INDEX ]	= m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ];
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
					m_State = STATE.EXEC;
				}

				break;

			case STATE.EXEC:

				// Waits for FadeOut to finish before restoring the Default layer and reporting
				// completion.
				if( Field.Instance.m_FieldUI.IsFadeActive() == false )
				{
					for( int i = 0; i < target_player.CharacterCard.Count; ++ i )
					{
						target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
					}
					ret = true;
				}
				break;
			}
			return ret;
		}

		public override void	Stop()
		{
			m_State		= STATE.NONE;
		}

		public override void	Reset()
		{
			Stop();
		}
	}
}	// namespace Battle.Skill_0610
