/*
 * A placement skill that, when the hero card's Color equals "3", raises every opposing character
 * card to the "BattleTop" layer and runs a break flow for one of them, with
 * CardInfo.POSITION.ENERGY passed in. IsExecute arms it to PLACE_EXEC, and Start stores the player
 * and log and moves to FADE. Update is then polled through FADE, CHARA_BREAK_WAIT or CHARA_BREAK,
 * EXEC and END, and returns true only at END. The acting player picks the card live and writes the
 * choice into the play log, while the other side waits for that log and replays the stored index.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0262
    {
        // お前しか出来ることじゃねぇんだ！頼むぜ！
        public class Place : DefaultPlace
        {
			/// <summary>
			/// Drives both IsExecute and Update; NONE means idle, and IsPlayEffectState treats
			/// every other value as the effect state.
			/// </summary>
			private STATE m_State = STATE.NONE;
			/// <summary>
			/// Set only in Start, so IsSkillExecute checks the player from the most recent Start
			/// call.
			/// </summary>
			private Player m_CurrentPlayer;
			private StateInfo m_StateInfo;

			/// <summary>
			/// Kept and reused across activations; slot 0 of its m_SelectCharaIndex carries the
			/// chosen character index to and from the play log.
			/// </summary>
			private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

			public static new SkillBase Create()
			{
				return new Place();
			}

			/// <summary>
			/// Repeats the two checks from IsExecute, but against the player saved in Start rather
			/// than one passed in.
			/// </summary>
			protected override bool IsSkillExecute() {
				if (!IsPlaceSkill(StateInfo)) {
							return false;
						}
				if( !IsPlaceCheck(m_CurrentPlayer) )			return false;

				return true;
			}
			protected override bool IsPlayEffectState() {
				return m_State != STATE.NONE;
			}

			public enum SKILL_PARAM_0262 {
				/// <summary>
				/// Index into PlayLogInfo.Param where the chosen character's index is stored, read
				/// and written by both the choosing and the replaying side.
				/// </summary>
				SELECT_CHARACTER_INDEX = 3,
			}

			private enum STATE
			{
		NONE,
				PLACE,
				PLACE_EXEC,
				FADE,
				CHARA_BREAK_WAIT,
				CHARA_BREAK,
				EXEC,
				END,
			}

			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				m_StateInfo = state_info;
				
				// From NONE, a placement that passes IsPlaceSkill always moves to PLACE, so a
				// failed color check leaves the skill in PLACE and later calls return false until
				// Stop resets it.
				if( m_State == STATE.NONE )
				{
					if( !IsPlaceSkill(state_info) )
					{
						return false;
					}

					m_State = STATE.PLACE;

					if( IsPlaceCheck(current_player) )
					{
						m_State = STATE.PLACE_EXEC;
						return true;
					}
				}
				else if( m_State == STATE.PLACE_EXEC )
				{
					// Once armed, the skill stays executable only while the color check still
					// holds.
					return IsPlaceCheck(current_player);
				}

				return false;
			}
		private bool IsPlaceCheck(Player current_player) {
			if(current_player.HeroCard.Color != "3")			return false;
						return true;
		}

			public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
			{
				m_CurrentPlayer = current_player;
		// Only an armed skill starts, and it keeps the passed log as PlayLogInfo.
		if( m_State == STATE.PLACE_EXEC )
		{
					PlayLogInfo = log;
						m_State = STATE.FADE; 
			    return true;
		} 
				return false;
			}

			public override bool Update( PhaseBase phase, Player current_player, Player target_player )
			{
				bool result = false;
				switch( m_State )
				{
				case STATE.FADE:
		                	// count always ends equal to the number of opposing characters; zero
		                	// means there is nothing to break, so the skill skips straight to
		                	// EXEC.
		                	int count = 0;
			        		for( int i = 0; i < target_player.CharacterCard.Count; ++i ){
			        			target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
						            ++count;
			        		}
			                if( count > 0 )
			                {
			                    Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
			                    Field.Instance.m_HandScrollList.End();
			                    
								// Only the player whose ID matches PlayPlayerID fades the field,
								// builds a fresh SKILL log and starts the selection as chooser
								// (first argument true); the other side waits for the log instead.
								if( m_StateInfo.PlayPlayerID == current_player.Info.ID )
								{
					                Field.Instance.m_FieldUI.FadeIn( 0.4f );
									PlayLogInfo = new PlayLogInfo(m_StateInfo);
									PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
									m_TargetCharaToBreak.StartFlow( true, 1, false, this.StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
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
						// Outside PvP no remote choice arrives, so a SKILL log with index 0 is
						// added under this player's ID, and the wait below resolves to the first
						// character.
						if( !Setting.Instance.m_IsPvp )
						{
							PlayLogInfo log_info = new PlayLogInfo( m_StateInfo.Clone() );
							log_info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
							log_info.LogType = PlayLogInfo.TYPE.SKILL;
							log_info.Param[(int)SKILL_PARAM_0262.SELECT_CHARACTER_INDEX] = 0;
							PlayLog.Instance.AddLog( log_info );
						}
						if( ChessClock.Instance.IsStop() )
						{
							ChessClock.Instance.CountStart( Info.PlayerType );
						}

						// Any non-SKILL log that arrives meanwhile goes to the phase's common
						// handler, and the wait continues on the next frame.
						PlayLogInfo log = PlayLog.Instance.GetLog();
		                if( log != null )
			            {
							ChessClock.Instance.StopTime();

							if( log.LogType == PlayLogInfo.TYPE.SKILL )
							{
				                PlayLogInfo = log;
								// Replays the recorded index instead of asking for input (first
								// argument false).
								m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0262.SELECT_CHARACTER_INDEX];
			        		    m_TargetCharaToBreak.StartFlow( false, 1, false, this.StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
								m_State = STATE.CHARA_BREAK;
							}
							else
							{
								phase.CommonPlayLogSetting( log );
							}
						}
		                break;
					case STATE.CHARA_BREAK:
						if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) )
						{
							// Only the acting player's log gets the chosen index written back and
							// added, so the choice is sent from one side.
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0262.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
								PlayLog.Instance.AddLog( PlayLogInfo );
							}

		                	Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
		                	m_State = STATE.EXEC;
						}
						break;
					case STATE.EXEC:
						// Layers go back to Default only after the fade has finished; END then
						// returns true on the following Update.
						if (!Field.Instance.m_FieldUI.IsFadeActive()) {
					for( int i = 0; i < target_player.CharacterCard.Count; ++i ){
		        			target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
						}
							m_State = STATE.END;
		}
		break;
					case STATE.END:
						result = true;
						break;
				}

				return result;
			}
			public override void Stop()
			{
				m_State = STATE.NONE;
			}
			public override void Reset()
			{
				Stop();
			}
			/// <summary>
			/// Jumps straight to END, so the next Update reports completion without running the
			/// flow.
			/// </summary>
			public override void AlreadyDone() {
				m_State = STATE.END;
		}
        }
    }
}
