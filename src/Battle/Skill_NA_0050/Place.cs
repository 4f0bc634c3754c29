/*
 * Placement skill that needs its owner to hold at least ENERGY_NUM (5) energy cards and the
 * opponent to hold any character card. When both hold, the active turn player picks one opposing
 * character for TargetCharaToDrop, and the other side replays that choice from the play log.
 * IsExecute gates the skill, Start moves NONE to IN, and Update is polled until EXEC puts the
 * highlighted cards back on the Default layer and returns true. Slot 3 of PlayLogInfo.Param
 * carries the selection count, and slots 4 onward carry the chosen character indices.
 */
using UnityEngine;

namespace Battle.Skill_NA_0050
{
	public class Place : DefaultPlace
	{
		#region [FIELD]

		private const int SELECT_NUM = 1;
		private const int ENERGY_NUM = 5;

		public enum SKILL_PARAM_NA_0050
		{
			SELECT_NUM	= 3,
			SELECT_INDEX_1,
		}

		enum STATE
		{
			NONE = 0,
			PLACE,
			PLACE_EXEC,
			IN,
			CHARA_BREAK,
			CONNECT_WAITING,
			EXEC,
		}
		private STATE m_State;

		private Player m_CurrentPlayer;
		private Player m_TargetPlayer;

		TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();
		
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
			return true;
		}

		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Checks run only in NONE; in any other state, if IsEffectExitPos is true for this
			// card, Stop returns the state to NONE, and false is returned either way.
			if( m_State == STATE.NONE )
			{
				if( !IsEnableSkill( current_player, target_player ) ) return false;
				if( !IsPlaceSkill( StateInfo ) ) return false;
				// With fewer than 5 energy cards the state jumps straight to EXEC and false is
				// returned, so the skill does not start; it stays out of NONE until Stop or Reset.
				if( current_player.EnergyCard.Count < ENERGY_NUM )
				{
					m_State = STATE.EXEC;
					return false;
				}
				return true;
			}
			else if( IsEffectExitPos( Info ) ) Stop();

			return false;
		}

		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE )
			{
				m_CurrentPlayer = current_player;
				m_TargetPlayer = target_player;
				
				m_State = STATE.IN;
				return true;
			}
			
			return false;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool ret = false;
			switch( m_State )
			{
				case STATE.IN:
					if( target_player.CharacterCard.Count <= 0 )
					{
						// 対象にできるキャラクターがないのなら終了
						m_State = STATE.EXEC;
						break;
					}

					// Energy is checked again at IN, so fewer than 5 energy cards at this point
					// also ends the skill without any selection.
					if( current_player.EnergyCard.Count < ENERGY_NUM )
					{
						m_State = STATE.EXEC;
						break;
					}

					bool is_active_turn_player = IsActiveTurnPlayer( StateInfo, current_player );
					if( is_active_turn_player )
					{
						PlayLogInfo = new PlayLogInfo( StateInfo );
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

						// 既知でないキャラカードを可視状態にする
						for( int i=0 ; i<target_player.CharacterCard.Count ; i++ )
						{
							if( target_player.CharacterCard[i].IsState( CardInfo.STATE.FIELD ) == false )
							{
								// Moved to the BattleTop layer while the field UI fades in; EXEC
								// puts every character and drop card back on Default.
								target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
							}
						}

						Field.Instance.m_FieldUI.FadeIn( 0.4f );

						// The first argument true means a local selection with one pick; the
						// waiting side calls the same flow with false after filling
						// m_SelectCharaIndex from the log.
						m_TargetCharaToDrop.StartFlow( true, SELECT_NUM, true, StateInfo.IsBattleChange, false );
						m_State = STATE.CHARA_BREAK;
					}
					else
					{
						m_State = STATE.CONNECT_WAITING;
					}

					break;

				case STATE.CONNECT_WAITING:
					// Outside PvP no other side sends a log, so one is built here with the current
					// player as its PlayPlayerID.
					if( Setting.Instance.m_IsPvp == false)
					{
						PlayLogInfo next_log = new PlayLogInfo( StateInfo.Clone() );
						next_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						next_log.LogType = PlayLogInfo.TYPE.SKILL;

						next_log.Param[(int)SKILL_PARAM_NA_0050.SELECT_NUM] = 0;
						// These values go into the log that the non-PvP wait below reads.
						next_log.Param[(int)SKILL_PARAM_NA_0050.SELECT_INDEX_1+0] = -1;
						PlayLog.Instance.AddLog( next_log );
					}
					
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					// A non-skill log goes to the phase and polling continues on the next frame;
					// only a SKILL log moves the state on to CHARA_BREAK.
					PlayLogInfo add_log = PlayLog.Instance.GetLog();
					if( add_log != null )
					{
						ChessClock.Instance.StopTime();
						if( add_log.LogType == PlayLogInfo.TYPE.SKILL )
						{
							PlayLogInfo = add_log;

							int select_num =  PlayLogInfo.Param[(int)SKILL_PARAM_NA_0050.SELECT_NUM];
							// Copies select_num indices from slots 4, 5 and so on; a count of 0
							// leaves m_SelectCharaIndex unchanged.
							for( int i=0 ; i<select_num ; i++ )
							{
								m_TargetCharaToDrop.m_SelectCharaIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_NA_0050.SELECT_INDEX_1+i];
							}


							m_TargetCharaToDrop.StartFlow( false, SELECT_NUM, true, StateInfo.IsBattleChange, false );
							m_State = STATE.CHARA_BREAK;
						}
						else
						{
							phase.CommonPlayLogSetting( add_log );
						}
					}

					break;

				case STATE.CHARA_BREAK:
					if( m_TargetCharaToDrop.UpdateFlow( Card.Info, current_player, target_player ) )
					{
						// Only the choosing player writes the count and indices and sends the log,
						// so the waiting side does not send it back again.
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							int select_num = m_TargetCharaToDrop.GetSelectNum();
							PlayLogInfo.Param[(int)SKILL_PARAM_NA_0050.SELECT_NUM] = select_num;
							for( int i=0 ; i<select_num ; i++ )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_NA_0050.SELECT_INDEX_1+i] = m_TargetCharaToDrop.m_SelectCharaIndex[i];
							}

							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						
						Field.Instance.m_FieldUI.FadeOut( null );

						m_State = STATE.EXEC;
					}

					break;

				case STATE.EXEC:
					// Both the character list and the drop list are reset, so a card lifted to
					// BattleTop is restored whether it is now among the characters or among the
					// drops.
					for( int i=0 ; i<target_player.CharacterCard.Count ; i++ )
					{
						target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
					}

					for( int i=0 ; i<target_player.DropCard.Count ; i++ )
					{
						target_player.DropCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
					}

					ret = true;
					break;
			}

			return ret;
		}
		
		/// <summary>
		/// Stop and Reset both return to NONE so the skill can be checked again; AlreadyDone parks
		/// it in EXEC, where the next Update restores the layers and returns true.
		/// </summary>
		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}

		public override void AlreadyDone()
		{
			m_State = STATE.EXEC;
		}
	}
}
