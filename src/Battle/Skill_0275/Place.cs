/*
 * A placement skill, enabled when the hero card's CharaID contains an entry of TARGET_CHARA_ID,
 * that raises every opposing character card to the "BattleTop" layer and runs a break flow for one
 * of them, with CardInfo.POSITION.ENERGY passed in. IsExecute arms it to PLACE_EXEC, and Start
 * stores the player and log and enters FADE. Update then steps through FADE, CHARA_BREAK_WAIT or
 * CHARA_BREAK, and EXEC, returning true once the fade has ended. The acting player chooses live
 * and writes the index into the play log, while the other side waits for that SKILL log and
 * replays the index.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0275
    {
        // わしの手にかかればどんな悪でDEAD OR ALIVE!!
        public class Place : DefaultPlace
        {
			private STATE m_State = STATE.NONE;
			/// <summary>
			/// Set only in Start; IsSkillExecute reads its hero card.
			/// </summary>
			private Player m_CurrentPlayer;
			private StateInfo m_StateInfo;

			/// <summary>
			/// Matched with CardTable.IsContainChar, so a hero whose CharaID contains any one entry
			/// enables the skill.
			/// </summary>
			private string[] TARGET_CHARA_ID = { 
		"亀仙人" ,
	    };

			/// <summary>
			/// Slot 0 of m_SelectCharaIndex carries the chosen index between this flow and the play
			/// log.
			/// </summary>
			private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

			public static new SkillBase Create()
			{
				return new Place();
			}

			// このスキルが発動中かどうか判定
			protected override bool IsSkillExecute() {
				if (!IsPlaceSkill(StateInfo)) {
							return false;
						}

				// Same ID test as IsExecute, applied to the player saved in Start.
				for(int i = 0; i < TARGET_CHARA_ID.Length; ++i) {
					if(CardTable.IsContainChar(m_CurrentPlayer.HeroCard.CharaID, TARGET_CHARA_ID[i])) {
						return true;
					}
				}

				return false;
			}

			// SetSprite時にエフェクトプレイ
			protected override bool IsPlayEffectState() {
				return m_State != STATE.NONE;
			}

			public enum SKILL_PARAM_0275 {
				/// <summary>
				/// Param slot that holds the chosen character index on both sides.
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
				
		        if( m_State == STATE.NONE )
		        {
					// A hero with no matching ID leaves the state at PLACE, and later calls return
					// false until Stop.
					if( !IsPlaceSkill(state_info) )								return false;			

		            m_State = STATE.PLACE;

					for(int i = 0; i < TARGET_CHARA_ID.Length; ++i) {
						if(CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID[i])) {
		                 	m_State = STATE.PLACE_EXEC;
						return true;
						}
					}				
				}
				else if( m_State == STATE.PLACE_EXEC )
		    	{
					// Once armed, the skill stays executable with no recheck of the hero.
					return true;
					}

				return false;
			}
			public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
			{
				m_CurrentPlayer = current_player;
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
		                	int count = 0;
			        		// count always ends equal to the number of opposing characters; zero
			        		// means no target, so the skill skips to EXEC.
			        		for( int i = 0; i < target_player.CharacterCard.Count; ++i ){
			        			target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
						            ++count;
			        		}
			                if( count > 0 )
			                {
			                    Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
			                    Field.Instance.m_HandScrollList.End();
			                    
								// The player matching PlayPlayerID fades in, builds a new SKILL
								// log and chooses live; the other side waits for the log.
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
						// Outside PvP a SKILL log with index 0 is added under this player's ID, so
						// the wait resolves to the first character.
						if( !Setting.Instance.m_IsPvp )
						{
							PlayLogInfo log_info = new PlayLogInfo( m_StateInfo.Clone() );
							log_info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
							log_info.LogType = PlayLogInfo.TYPE.SKILL;
							log_info.Param[(int)SKILL_PARAM_0275.SELECT_CHARACTER_INDEX] = 0;
							PlayLog.Instance.AddLog( log_info );
						}
						// Restarts the clock for this card's player if it is stopped during the
						// wait.
						if( ChessClock.Instance.IsStop() )
						{
							ChessClock.Instance.CountStart( Info.PlayerType );
						}

						// Logs of other types go to the phase's common handler, and the wait goes
						// on next frame.
						PlayLogInfo log = PlayLog.Instance.GetLog();
		                if( log != null )
			            {
							ChessClock.Instance.StopTime();

							if( log.LogType == PlayLogInfo.TYPE.SKILL )
							{
				                PlayLogInfo = log;
								m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0275.SELECT_CHARACTER_INDEX];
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
							// Only the acting side writes back the chosen index and adds the log.
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0275.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
								PlayLog.Instance.AddLog( PlayLogInfo );
							}

		                	Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
		                	m_State = STATE.EXEC;
						}
						break;
					case STATE.EXEC:
						// Layers return to Default only after the fade ends; the state stays EXEC,
						// so Update returns true on this call and every later one.
						if (!Field.Instance.m_FieldUI.IsFadeActive()) {
					for( int i = 0; i < target_player.CharacterCard.Count; ++i ){
		        			target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
						}
						result = true;
						}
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
			public override void AlreadyDone() {
						// Jumps to EXEC rather than an end state, so Update still waits for any
						// active fade and restores the opposing layers before reporting done.
						m_State = STATE.EXEC;
		}
        }
    }
}
