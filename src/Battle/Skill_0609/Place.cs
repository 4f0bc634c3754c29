/*
 * Runs a place-triggered skill that breaks one of the opponent's characters into the energy area.
 * IsExecute arms the state machine when IsPlaceSkill accepts the state, and Start moves it to
 * FADE. Update is then called repeatedly, advances one step per call, and returns true only once
 * the EXEC step finds the fade finished. The active turn player picks the character through
 * TargetCharaToBreak and logs the choice, while the other side waits in CHARA_BREAK_WAIT for that
 * log and replays it.
 */
using UnityEngine;

namespace Battle.Skill_0609
{
	// 学校にいこう
	public class Place : DefaultPlace
	{
		public enum SKILL_PARAM_0609
		{
			/// <summary>
			/// Slot in PlayLogInfo.Param holding the chosen character's index; the choosing side
			/// writes it and the replaying side reads it.
			/// </summary>
			SELECT_CHARACTER_INDEX = 3,
		}

		private enum STATE : int
		{
			NONE = 0,

			PLACE,
			FADE,
			CHARA_BREAK_WAIT,
			CHARA_BREAK,
			EXEC,

			END
		}

		/// <summary>
		/// NONE means idle; IsExecute, Start and Update each act only in particular states of this
		/// field.
		/// </summary>
		private STATE		m_State			= STATE.NONE;

		private TargetCharaToBreak	m_TargetCharaToBreak	= new TargetCharaToBreak();


		// Create ///////////////////////////////////////////////////////////

		public	static SkillBase	Create()
		{
			return new Place();
		}


		// SkillBase ////////////////////////////////////////

		protected override bool IsSkillExecute()
		{
			if( IsPlaceSkill( StateInfo ) == false )	return false;

			return true;
		}
		protected override bool IsPlayEffectState()
		{
			return m_State != STATE.NONE;
		}

		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Repeated calls while in PLACE keep reporting true until Start runs; any later state
			// reports false.
			if( m_State == STATE.NONE )
			{
				if( IsPlaceSkill( state_info ) == false )	return false;

				m_State = STATE.PLACE;
				return true;
			}
			else
			if( m_State == STATE.PLACE )
			{
				return true;
			}

			return false;
		}

		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.PLACE )
			{
				m_State = STATE.FADE;
				return true;
			}

			return false;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool	ret		= false;

			switch( m_State )
			{
			case STATE.FADE:

				int	chara_num	= 0;
				// Lifts every opponent character to the BattleTop layer so it shows above the
				// fade; chara_num ends equal to the list count, so zero characters goes straight
				// to EXEC.
				for( int i = 0; i < target_player.CharacterCard.Count; ++ i )
				{
					target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
					++ chara_num;
				}

				if( chara_num > 0 )
				{
					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					Field.Instance.m_HandScrollList.End();

					if( IsActiveTurnPlayer( StateInfo, current_player ) )
					{
						Field.Instance.m_FieldUI.FadeIn( 0.4f );

						PlayLogInfo	= new PlayLogInfo( StateInfo );
						PlayLogInfo.LogType	= PlayLogInfo.TYPE.SKILL;

						// Interactive selection of exactly one character (first argument true);
						// the replay path passes false after presetting slot 0 from the log.
						m_TargetCharaToBreak.StartFlow( true, 1, false, StateInfo.IsBattleChange,-1, CardInfo.POSITION.ENERGY );
						m_State = STATE.CHARA_BREAK;
					}
					else
					{
						m_State = STATE.CHARA_BREAK_WAIT;
					}
				}
				else
				{
					m_State = STATE.EXEC;
				}
				break;

			case STATE.CHARA_BREAK_WAIT:
				if( Setting.Instance.m_IsPvp == false )
				{
					// Outside PvP, a skill log for this player with index 0 is queued here so the
					// GetLog below has an entry to read.
					PlayLogInfo	dummy_info				= new PlayLogInfo( StateInfo.Clone() );
								dummy_info.LogStateInfo.PlayPlayerID	= current_player.Info.ID;
								dummy_info.LogType			= PlayLogInfo.TYPE.SKILL;
								dummy_info.Param[ ( int )SKILL_PARAM_0609.SELECT_CHARACTER_INDEX ]	= 0;

					PlayLog.Instance.AddLog( dummy_info );
				}
				if( ChessClock.Instance.IsStop() )
				{
					ChessClock.Instance.CountStart( Info.PlayerType );
				}

				// Polled once per Update: null keeps waiting with the clock running, and a
				// non-skill log goes to the phase without ending the wait.
				PlayLogInfo	play_log	= PlayLog.Instance.GetLog();
				if( play_log != null )
				{
					ChessClock.Instance.StopTime();

					if( play_log.LogType == PlayLogInfo.TYPE.SKILL )
					{
						PlayLogInfo	= play_log;

						m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ]	= PlayLogInfo.Param[ ( int )SKILL_PARAM_0609.SELECT_CHARACTER_INDEX ];
						m_TargetCharaToBreak.StartFlow( false, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
						m_State = STATE.CHARA_BREAK;
					}
					else
					{
						phase.CommonPlayLogSetting( play_log );
					}
				}
				break;

			case STATE.CHARA_BREAK:
				if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) )
				{
					// Only the player who owns this log records the choice, so the replaying side
					// does not add it again.
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						PlayLogInfo.Param[ ( int )SKILL_PARAM_0609.SELECT_CHARACTER_INDEX ]	= m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ];
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
					m_State = STATE.EXEC;
				}
				break;

			case STATE.EXEC:
				// Layers are restored only after FadeOut has completed, and only this step makes
				// Update return true.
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

		public override void Stop()
		{
			m_State		= STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}

		/// <summary>
		/// Skips selection; the next Update restores layers as soon as no fade is active.
		/// </summary>
		public override void AlreadyDone()
		{
			m_State = STATE.EXEC;
		}
	}
}
