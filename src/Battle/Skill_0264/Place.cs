/*
 * A placement skill that, when the hero card's Color equals "3", adds POWER_UP_PARAM through
 * CommonFieldPowerUp for the player saved in Start, and takes it back through CommonFieldPowerDown
 * when stopped from EXEC. IsExecute arms the skill to PLACE_EXEC, Start moves it to UP_PARAM, and
 * the next Update applies the boost and enters EXEC, where Update returns true on each call. In
 * EXEC, IsExecute returns true at turn end or when IsEffectExitPos holds, and Start then calls
 * Stop to remove the boost.
 */
namespace Battle
{
    namespace Skill_0264
    {
        // ナメック語でうまくはしゃべれっぞ
        public class Place : DefaultPlace
        {
            // パワーアップ
            private const int POWER_UP_PARAM = 11000;

            private enum STATE
            {
		NONE,
                PLACE,
                PLACE_EXEC,
                EXEC,

		// 1フレ後に移行
		UP_PARAM,

                END,
            }
            /// <summary>
            /// END is reached through Stop; only Reset returns the state to NONE so the skill can
            /// arm again.
            /// </summary>
            private STATE m_State = STATE.NONE;

            private StateInfo m_StateInfo;
		private Player m_CurrentPlayer;

		public static new SkillBase Create()
		{
			return new Place();
		}

			protected override bool IsSkillExecute() {
				if (!IsPlaceSkill(StateInfo)) {
							return false;
						}
		  		if(m_CurrentPlayer.HeroCard.Color != "3") {
					return false;
				}

				return true;
			}
			protected override bool IsPlayEffectState() {
				return m_State == STATE.UP_PARAM;
			}

            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                m_StateInfo = state_info;

                if (m_State == STATE.NONE)
                {
                    if (!IsPlaceSkill(state_info))
                    {
                        return false;
                    }

                    m_State = STATE.PLACE;

                    	// A failed color check leaves the state at PLACE, after which IsExecute
                    	// returns false until Reset.
                    	if (current_player.HeroCard.Color != "3") {   
						return false;
					}

			    m_State = STATE.PLACE_EXEC;
					return true;
			}
			else if( m_State == STATE.PLACE_EXEC ) {
					return true;
				}
					else if( m_State == STATE.EXEC ) {
				
					// These two exit conditions are what let Start reach Stop and remove the
					// boost.
					if(IsEndTurn(state_info) || IsEffectExitPos(Info) ) {
						return true;
					}
				}

                return false;
            }

            public override bool Start( Player current_player, Player target_player, PlayLogInfo log = null )
            {
				m_CurrentPlayer = current_player;
                if( m_State == STATE.PLACE_EXEC )
                {
			m_State = STATE.UP_PARAM;
                    return true;
                }
                else if( m_State == STATE.EXEC )
                {
                    // Stop runs while the state is still EXEC, so the power-down matches the
                    // earlier power-up.
                    Stop();
			return false;
                }

                return false; 
            }

            public override bool Update( PhaseBase phase, Player current_player, Player target_player )
            {
                bool result = false;
                switch( m_State )
                {
			case STATE.UP_PARAM:
				 // Applied once; the state change right after keeps the boost from being added
				 // again on later frames.
				 CommonFieldPowerUp( m_CurrentPlayer, POWER_UP_PARAM, null );
				m_State = STATE.EXEC;
				break;

                    case STATE.EXEC:
                        result = true;
                        break;
                }

                return result;
            }
            public override void Stop()
            {
                // The boost is removed only from EXEC, so stopping before UP_PARAM has run takes
                // nothing away.
                if( m_State == STATE.EXEC )
                {
		CommonFieldPowerDown( m_CurrentPlayer, POWER_UP_PARAM, null, false );
                }

                m_State = STATE.END;
            }
            public override void Reset()
            {
                Stop();
                m_State = STATE.NONE;
            }
            public override void AlreadyDone() {
				// An active boost keeps its EXEC state, so Stop can still remove it later.
				if(m_State != STATE.EXEC) {
					m_State = STATE.END;
				}
			}
        }
    }
}
