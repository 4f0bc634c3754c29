/*
 * Runs a bullet skill that, after a yes/no confirmation, makes the player drop one hand card and
 * then breaks up to two of the opponent's cards, bullets first and characters for the rest.
 * IsSkillExecute also requires the current player's leader colour to equal the literal shown and a
 * non-empty hand. Start sends the active turn player to FADE and the other side to
 * CONNECT_WAITING, which reads the confirmation and every choice back from the play log. Update
 * advances one state per call, while the confirm-button callbacks change the state between calls.
 * Every path reaches END, which restores layers, clears DIM on characters and returns true.
 */
using System.Linq;
using UnityEngine;

namespace Battle.Skill_0610
{
	public class Bullet : DefaultBullet
	{

		public enum SKILL_PARAM_0610
		{
			SELECT_CONFIRM		= 3,
			SELECT_HAND_INDEX	= 4,
			SELECT_BULLET_NUM	= 5,
			SELECT_BULLET_INDEX_1 = 6,
			SELECT_BULLET_INDEX_2 = 7,
			SELECT_CHARACTER_INDEX_1 = 8,
			SELECT_CHARACTER_INDEX_2 = 9,
		}

		private enum STATE : int
		{
			NONE = 0,
			BULLET_PLACE,
			BULLET_EXEC,

			FADE,
			CONFIRM,
			CONFIRM_WAIT,

			HAND_DROP_IN,
			HAND_DROP,
			BULLET_BREAK,
			CHARA_BREAK_IN,
			CHARA_BREAK,

			CONNECT_WAITING,
			CANCEL,
			END,
		}

		private enum SELECT_TYPE : int
		{
			NO = 0,
			YES
		}

		private const int BREAK_NUM = 2;	// 隊員×2

		private STATE		m_State			= STATE.NONE;
		/// <summary>
		/// Captured in Start; IsSkillExecute reads it to check the leader and hand.
		/// </summary>
		private Player		m_CurrentPlayer;
		/// <summary>
		/// Breaks still owed to characters: it starts at BREAK_NUM, drops by the number of bullets
		/// broken, and is capped by the number of characters.
		/// </summary>
		private int			m_CharaBreakNum;

		private HandToDrop m_HandToDrop		= new HandToDrop();
		private BulletToEnergy m_BulletToBreak		= new BulletToEnergy();
		private TargetCharaToBreak	m_TargetCharaToBreak	= new TargetCharaToBreak();


		// Create ///////////////////////////////////////////////////////////

		public	static SkillBase	Create()
		{
			return new Bullet();
		}


		// SkillBase ////////////////////////////////////////

		protected override bool IsSkillExecute()
		{
			if( IsBulletSkill( StateInfo ) == false )	return false;

			// リーダーの色
			if( m_CurrentPlayer.HeroCard.Color != "3" )	return false;

			// 手札を持っている
			if( m_CurrentPlayer.HandCard.Count < 1 )	return false;

			return true;
		}
		protected override bool IsPlayEffectState()
		{
			// The effect is played only at the start of either branch chosen by Start.
			if( m_State == STATE.FADE ||
				m_State == STATE.CONNECT_WAITING )
			{
				return true;
			}
			return false;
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
				m_CharaBreakNum = BREAK_NUM;
				// Only the active turn player sees the confirmation; the other client waits for
				// that player's log.
				m_State = IsActiveTurnPlayer( StateInfo, current_player ) ? STATE.FADE : STATE.CONNECT_WAITING ;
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
				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
				Field.Instance.m_FieldUI.FadeIn( 0.4f );

				PlayLogInfo	= new PlayLogInfo( StateInfo );
				PlayLogInfo.LogType	= PlayLogInfo.TYPE.SKILL;

				m_State = STATE.CONFIRM;
				break;

			case STATE.CONFIRM:
				// The window is set up once. CONFIRM_WAIT has no case, so Update idles until one
				// of the callbacks below changes the state.
				Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Skill_Confirm" ) );
				Field.Instance.m_FieldUI.SetConfirmWindowActive( true, null );
				Field.Instance.m_FieldUI.SetConfirmButtonActive( true );
			    if( ChessClock.Instance.IsStop() )
				{
					ChessClock.Instance.CountStart( Info.PlayerType );
				}

				// Red button: stops the clock, fades out and moves to CANCEL, which logs
				// SELECT_CONFIRM as NO.
				Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(
				() =>
				{
					ChessClock.Instance.StopTime();

					Field.Instance.m_FieldUI.FadeOut( null, 0.2f );
					m_State = STATE.CANCEL;
				});
				// Blue button: marks SELECT_CONFIRM as YES and starts the hand drop interactively
				// with no target type.
				Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(
				() =>
				{
					ChessClock.Instance.StopTime();

					PlayLogInfo.Param[ ( int )SKILL_PARAM_0610.SELECT_CONFIRM ] = ( int )SELECT_TYPE.YES;

					m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
					m_HandToDrop.StartFlow( true );
					m_State = STATE.HAND_DROP_IN;
				});

				m_State = STATE.CONFIRM_WAIT;
				break;
			case STATE.HAND_DROP_IN:
				// Hides the confirm buttons on the Update after the blue callback, before the drop
				// flow is first updated.
				Field.Instance.m_FieldUI.SetConfirmButtonActive( false );

				m_State = STATE.HAND_DROP;
				break;
			
			case STATE.HAND_DROP:

				if( m_HandToDrop.UpdateFlow( Info, current_player ) )
				{
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						// Recorded now; the log is added only after the breaks, so one entry
						// carries every choice.
						PlayLogInfo.Param[ ( int )SKILL_PARAM_0610.SELECT_HAND_INDEX ]		= m_HandToDrop.m_SelectHandIndex;
					}

					// Without opponent bullets, every owed break goes to characters.
					if( target_player.BulletCard.Count > 0 )
					{
						Field.Instance.m_FieldUI.FadeOut( null, 0.2f );

						m_BulletToBreak.TypeClear();

						bool	active_flag	= IsActiveTurnPlayer( StateInfo, current_player );
						if( active_flag )
						{
							// 残り必ず破壊しなければいけないすキルカードの枚数
							int	minimum_num		= System.Math.Max( BREAK_NUM - target_player.CharacterCard.Count, 0 );
							// Example: BREAK_NUM 2, one opponent character and three bullets give
							// minimum_num 1 and select_num 1, so 1 or 2 bullets may be picked;
							// with two or more characters the minimum is 0. Taking the min with
							// the bullet count keeps the minimum reachable when few bullets
							// remain.
							int	select_num		= System.Math.Min( minimum_num, target_player.BulletCard.Count );

							m_BulletToBreak.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
							m_BulletToBreak.SelectCardListFlow.MinNum	= select_num;
							m_BulletToBreak.SelectCardListFlow.MaxNum			= BREAK_NUM;
						}
						else
						{
							// Replay side: the count and up to two indices come from
							// SELECT_BULLET_NUM and the consecutive SELECT_BULLET_INDEX slots that
							// follow it.
							int	max_num	= PlayLogInfo.Param[ ( int )SKILL_PARAM_0610.SELECT_BULLET_NUM ];
							m_BulletToBreak.m_SelectNum = max_num;
							for( int i = 0; i < max_num; ++ i )
							{
								m_BulletToBreak.AddSelectIndex( PlayLogInfo.Param[ ( int )SKILL_PARAM_0610.SELECT_BULLET_INDEX_1 + i ] );
							}
						}
				
						m_BulletToBreak.StartFlow( active_flag, current_player, target_player, SelectCardToEnergy.TYPE.BREAK );
						m_State = STATE.BULLET_BREAK;
					}
					else
					{
						m_State = STATE.CHARA_BREAK_IN;
					}
				}
				break;
			case STATE.CONNECT_WAITING:
				
				//--------------------------------------
				// 仮リモート対戦用
				if( Setting.Instance.m_IsPvp == false )
				{
					// Outside PvP, a skill log answering NO for this player is queued so the
					// GetLog below has an entry to read.
					PlayLogInfo	dummy_info					= new PlayLogInfo( StateInfo.Clone() );
								dummy_info.LogStateInfo.PlayPlayerID		= current_player.Info.ID;
								dummy_info.LogType				= PlayLogInfo.TYPE.SKILL;
								dummy_info.Param[ ( int )SKILL_PARAM_0610.SELECT_CONFIRM ]			= ( int )SELECT_TYPE.NO;
					PlayLog.Instance.AddLog( dummy_info );
				}
				//--------------------------------------

			    if( ChessClock.Instance.IsStop() )
				{
					ChessClock.Instance.CountStart( Info.PlayerType );
				}

				// Polled once per Update: null keeps waiting with the clock running, and a
				// non-skill log is passed to the phase.
				PlayLogInfo	play_log	= PlayLog.Instance.GetLog();
				if( play_log != null )
				{
					ChessClock.Instance.StopTime();

					if( play_log.LogType == PlayLogInfo.TYPE.SKILL )
					{
						// Any value other than YES, including the NO written by CANCEL, ends the
						// skill with no effect.
						if( play_log.Param[ ( int )SKILL_PARAM_0610.SELECT_CONFIRM ] == ( int )SELECT_TYPE.YES )
						{
							PlayLogInfo	= play_log;
							// Presets the logged hand index so HandToDrop replays it rather than
							// asking; the flow then continues through HAND_DROP_IN like the active
							// side.
							m_HandToDrop.m_SelectHandIndex	= PlayLogInfo.Param[ ( int )SKILL_PARAM_0610.SELECT_HAND_INDEX ];
							m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
							m_HandToDrop.StartFlow( false );
							m_State = STATE.HAND_DROP_IN;
						}
						else
						{
							m_State = STATE.END;

						}
					}
					else
					{
						phase.CommonPlayLogSetting( play_log );
					}
				}

				break;

			case STATE.BULLET_BREAK:

				if( m_BulletToBreak.UpdateFlow( phase, StateInfo, Info ) )
				{
					// The owner of the log writes the count and each index into consecutive slots,
					// matching how the replay branch reads them.
					int	break_num	= m_BulletToBreak.m_SelectNum;
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						PlayLogInfo.Param[ ( int )SKILL_PARAM_0610.SELECT_BULLET_NUM ]		= break_num;
						for( int i = 0; i < break_num; ++ i )
						{
							PlayLogInfo.Param[ ( int )SKILL_PARAM_0610.SELECT_BULLET_INDEX_1 + i ] = m_BulletToBreak.m_SelectIndex[ i ];
						}
					}

					for( int i = 0; i < target_player.BulletCard.Count; ++ i )
					{
						target_player.BulletCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
					}

					// Example: breaking 1 bullet leaves 1 character break, while breaking 2 leaves
					// 0, so the log is added here and characters are not touched.
					m_CharaBreakNum -= break_num;
					if( m_CharaBreakNum > 0 )
					{
						m_State = STATE.CHARA_BREAK_IN;
					}
					else
					{
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						m_State = STATE.END;
					}
				}
				break;
			case STATE.CHARA_BREAK_IN:
				int	chara_num	= 0;
				// Lifts every opponent character above the fade; chara_num equals the list count.
				for( int i = 0; i < target_player.CharacterCard.Count; ++ i )
				{
					target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
					++ chara_num;
				}

				if( chara_num > 0 )
				{
					// Never asks for more breaks than there are characters: 2 owed with 1
					// character gives 1.
					m_CharaBreakNum	= Mathf.Min( m_CharaBreakNum, chara_num );

					bool	log_play		= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					if( log_play == false )
					{
						// Replay side presets one index per owed break from the consecutive
						// SELECT_CHARACTER_INDEX slots.
						for( int i = 0; i < m_CharaBreakNum; ++ i )
						{
							m_TargetCharaToBreak.m_SelectCharaIndex[ i ]		= PlayLogInfo.Param[ ( int )SKILL_PARAM_0610.SELECT_CHARACTER_INDEX_1 + i ];
						}
					}

					Field.Instance.m_FieldUI.FadeIn( 0.4f );
					m_TargetCharaToBreak.StartFlow( log_play, m_CharaBreakNum, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
					m_State = STATE.CHARA_BREAK;
				}
				else
				{
					// No characters left to break, so the log is added here because CHARA_BREAK is
					// skipped.
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
					m_State = STATE.END;
				}
				break;

			case STATE.CHARA_BREAK:
				if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) )
				{
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						// Writes one index per break into consecutive slots, the same layout the
						// replay side reads.
						for( int i = 0; i < m_CharaBreakNum; ++ i )
						{
							PlayLogInfo.Param[ ( int )SKILL_PARAM_0610.SELECT_CHARACTER_INDEX_1 + i ]	= m_TargetCharaToBreak.m_SelectCharaIndex[ i ];
						}
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
					m_State = STATE.END;
				}
				break;

			case STATE.CANCEL:
				Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
				Field.Instance.m_FieldUI.SetConfirmWindowActive( false, null );
				PlayLogInfo.Param[ ( int )SKILL_PARAM_0610.SELECT_CONFIRM ] = ( int )SELECT_TYPE.NO;
				// Logs the refusal so the other side's CONNECT_WAITING reads NO and goes to END.
				PlayLog.Instance.AddLog( PlayLogInfo );
				m_State = STATE.END;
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
}	// namespace Skill_0610
