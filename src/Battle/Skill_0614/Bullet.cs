/*
 * Runs a bullet skill, allowed only when the current player's leader SysID equals
 * TARGET_LEADER_SYSID, that breaks one opponent character to energy or, when the opponent has
 * none, makes the opponent drop one hand card. Start sets IN, and Update then decides which effect
 * applies and which client chooses. The client that does not choose goes to CONNECT_WAITING, where
 * m_SelectPlayer names whose log to wait for and m_NextState names the step to replay. Character
 * breaks are chosen by the active turn player and hand drops by the other player, who gets a
 * random pick on time-out. Every path ends in END, which restores layers and returns true.
 */
using UnityEngine;

namespace Battle.Skill_0614
{
	public class Bullet : DefaultBullet
	{
		public enum SKILL_PARAM_0614
		{
			SELECT_HAND_INDEX	= 3,
			SELECT_CHARACTER_INDEX	= 4,
			USED_RANDOM	= 5,
		}

		private enum STATE : int
		{
			NONE = 0,
			BULLET_PLACE,
			BULLET_EXEC,

			IN,

			CHARA_BREAK,
			HAND_DROP,
			TIME_OUT_AFTER,

			CONNECT_WAITING,
	
			END
		}

		private enum USED_RANDOM : int
		{
			NO = 0,
			YES
		}

		private const int BREAK_NUM = 1;

		private STATE		m_State			= STATE.NONE;
		/// <summary>
		/// Step CONNECT_WAITING enters once the log arrives; any value other than CHARA_BREAK or
		/// HAND_DROP is reported and replaced with END.
		/// </summary>
		private STATE		m_NextState		= STATE.NONE;

		private Player		m_CurrentPlayer;
		/// <summary>
		/// Player whose log is awaited; it starts the clock and is set as PlayPlayerID outside PvP.
		/// </summary>
		private Player		m_SelectPlayer;

	 	private readonly string	TARGET_LEADER_SYSID	= "593";	// 対象のリーダー

		private TargetCharaToBreak	m_TargetCharaToBreak	= new TargetCharaToBreak();
		private	HandToDrop		m_HandToDrop	= new HandToDrop();


		// Create ///////////////////////////////////////////////////////////

		public	static SkillBase	Create()
		{
			return new Bullet();
		}


		// SkillBase ////////////////////////////////////////

		protected override bool IsSkillExecute()
		{
			if( IsBulletSkill( StateInfo ) == false )	return false;

			// 対象のリーダーにチェンジしている。
			if( m_CurrentPlayer.HeroCard.SysID != TARGET_LEADER_SYSID )	return false;

			return true;
		}
		protected override bool IsPlayEffectState()
		{
			return m_State == STATE.IN;
		}

		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				if( IsBulletSkill( state_info ) == false )	return false;

				m_State = STATE.BULLET_EXEC;
				return true;
			}
			else
			if( m_State == STATE.BULLET_EXEC )
			{
				return true;
			}

			return false;
		}

		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;
			if( m_State == STATE.BULLET_EXEC )
			{
				m_State	= STATE.IN;
				return true;
			}

			return false;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool	ret		= false;

			switch( m_State )
			{
			case STATE.IN:

				int	chara_num	= 0;
				// Lifts every opponent character above the fade; chara_num equals the list count
				// and decides between breaking and dropping.
				for( int i = 0; i < target_player.CharacterCard.Count; ++ i )
				{
					target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
					++ chara_num;
				}

				bool	active_flag	= IsActiveTurnPlayer( StateInfo, current_player );
				if( chara_num > 0 )
				{
					if( active_flag )
					{
						Field.Instance.m_FieldUI.FadeIn( 0.4f );

						PlayLogInfo	= new PlayLogInfo( StateInfo );
						PlayLogInfo.LogType	= PlayLogInfo.TYPE.SKILL;

						m_TargetCharaToBreak.StartFlow( true, BREAK_NUM, false, StateInfo.IsBattleChange,-1, CardInfo.POSITION.ENERGY );
						m_State = STATE.CHARA_BREAK;
					}
					else
					{
						// The active player chooses the character, so this client waits for that
						// player's log.
						m_SelectPlayer = current_player;
						m_NextState = STATE.CHARA_BREAK;
						m_State = STATE.CONNECT_WAITING;
					}
				}
				else if( target_player.HandCard.Count > 0 )
				{
					// From here the non-active client selects interactively, while the active
					// client waits for target_player's log; OpponentSelectIn runs on both sides.
					OpponentSelectIn( current_player, target_player, false );

					if( active_flag == false )
					{
						Field.Instance.m_FieldUI.FadeIn( 0.4f );

						PlayLogInfo	= new PlayLogInfo( StateInfo );
						PlayLogInfo.LogType	= PlayLogInfo.TYPE.SKILL;
						
						m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
						m_HandToDrop.StartFlow( true );

						m_State = STATE.HAND_DROP;
					}
					else
					{

						m_SelectPlayer = target_player;
						m_NextState = STATE.HAND_DROP;
						m_State = STATE.CONNECT_WAITING;
					}
				}
				else
				{
					// Neither characters nor hand cards: nothing to do.
					m_State = STATE.END;
				}
				break;
			case STATE.CONNECT_WAITING:
				//--------------------------------------
				// 仮リモート対戦用
				if( Setting.Instance.m_IsPvp == false )
				{
					PlayLogInfo	dummy_info					= new PlayLogInfo( StateInfo.Clone() );
								dummy_info.LogStateInfo.PlayPlayerID		= m_SelectPlayer.Info.ID;
								dummy_info.LogType				= PlayLogInfo.TYPE.SKILL;
								// Outside PvP, a log with both indices set to -1 is queued for
								// m_SelectPlayer so the GetLog below can proceed.
								dummy_info.Param[ ( int )SKILL_PARAM_0614.SELECT_CHARACTER_INDEX ]			= -1;
								dummy_info.Param[ ( int )SKILL_PARAM_0614.SELECT_HAND_INDEX ]			= -1;
					PlayLog.Instance.AddLog( dummy_info );
				}
				if( ChessClock.Instance.IsStop() )
				{
					ChessClock.Instance.CountStart( m_SelectPlayer.HeroCard.PlayerType );
				}

				PlayLogInfo	play_log	= PlayLog.Instance.GetLog();
				if( play_log != null )
				{
					ChessClock.Instance.StopTime();

					if( play_log.LogType == PlayLogInfo.TYPE.SKILL )
					{
						PlayLogInfo	= play_log;

						switch( m_NextState )
						{
						case STATE.HAND_DROP:

							// When the selecting side fell back to a random pick,
							// RandomSelectIndex is called here with the same arguments before the
							// logged index is applied.
							if( PlayLogInfo.Param[ ( int )SKILL_PARAM_0614.USED_RANDOM ] == ( int )USED_RANDOM.YES )
							{
								RandomSelectIndex( target_player.HandCard.Count, 1 );
							}

							m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
							m_HandToDrop.m_SelectHandIndex	= PlayLogInfo.Param[ ( int )SKILL_PARAM_0614.SELECT_HAND_INDEX ];
							m_HandToDrop.StartFlow( false );
							break;
						case STATE.CHARA_BREAK:
							m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ] = PlayLogInfo.Param[ ( int )SKILL_PARAM_0614.SELECT_CHARACTER_INDEX ];
							m_TargetCharaToBreak.StartFlow( false, BREAK_NUM, false, StateInfo.IsBattleChange,-1, CardInfo.POSITION.ENERGY );
							break;
						default:
							Debug.LogError( "NextState Setting Error!! m_NextState = " + m_NextState );
							m_NextState = STATE.END;
							break;
						}
						m_State = m_NextState;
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
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						PlayLogInfo.Param[ ( int )SKILL_PARAM_0614.SELECT_CHARACTER_INDEX ]	= m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ];
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
					m_State = STATE.END;
				}

				break;

			case STATE.HAND_DROP:
			case STATE.TIME_OUT_AFTER:
				// Both states share this code; TIME_OUT_AFTER only skips the time-out check, so
				// the random pick is made once.
				if( m_State != STATE.TIME_OUT_AFTER )
				{
					if( ChessClock.Instance.IsTimeOut( target_player.HeroCard.PlayerType ) )
					{
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							// On time-out, the player who owns the log gets one random hand card;
							// USED_RANDOM is set and HandToDrop finishes with that card.
							int[]	select_index = RandomSelectIndex( target_player.HandCard.Count, 1 );
							m_HandToDrop.SetRandomCard( target_player.HandCard[ select_index[ 0 ] ].Card );
								
							PlayLogInfo.Param[ ( int )SKILL_PARAM_0614.USED_RANDOM ] = ( int )USED_RANDOM.YES;
							
							m_State = STATE.TIME_OUT_AFTER;
						}
					}
				}

				if( m_HandToDrop.UpdateFlow( Info, target_player ) )
				{
					// Closes the OpponentSelectIn opened in IN before the choice is logged.
					OpponentSelectEnd( current_player, target_player );

					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						PlayLogInfo.Param[ ( int )SKILL_PARAM_0614.SELECT_HAND_INDEX ]		= m_HandToDrop.m_SelectHandIndex;
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
					m_State = STATE.END;
				}

				break;

			case STATE.END:
				for( int i = 0; i < target_player.CharacterCard.Count; ++ i )
				{
					target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
					target_player.CharacterCard[ i ].SetState( CardInfo.STATE.DIM, false );
				}
				ret = true;
				break;

			}
			return ret;
		}

		public override void Stop()
		{
			// Stop jumps to END so the next Update still restores layers and DIM; Reset returns to
			// NONE for the next use.
			m_State		= STATE.END;
		}

		public override void Reset()
		{
			m_State		= STATE.NONE;
		}
	}
}	// namespace Battle.Skill_0614
