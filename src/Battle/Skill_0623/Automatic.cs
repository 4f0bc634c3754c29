/*
 * Runs an automatic skill that triggers when IsPlayerSkillBreak holds for any of the owner's
 * character cards. The owner confirms, and on yes picks one of those characters through
 * m_BattleToBreak and then one opposing character through m_TargetCharaToBreak. IsExecute moves
 * the state from NONE to CHECK or EXEC_WAIT. Start sends the acting client to FADE and CONFIRM,
 * and the other client to CONNECT_WAITING, where it waits for the SKILL log. Both sides then run
 * BATTLE_BREAK_IN through CHARA_BREAK and finish in EXEC once no fade is active. The yes/no answer
 * and both picked indices travel in PlayLogInfo.Param.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_0623
	{
	    public class Automatic : SkillBase //自動スキル
		{
			public enum SKILL_PARAM_0623
			{
				/// <summary>
				/// Param slots for the yes/no answer, the owner's picked character and the opposing
				/// picked character.
				/// </summary>
				SELECT_CONFIRM = 3,
				SELECT_OWN_CHARACTER_INDEX = 4,
				SELECT_TARGET_CHARACTER_INDEX = 5,
			};

			/// <summary>
			/// Stored as its int value in SELECT_CONFIRM: NO is 0 and YES is 1.
			/// </summary>
			public enum SELECT_TYPE //選択している自分のフィールド
			{
				NO,
				YES,
			}

			private enum STATE
			{
				NONE,
				CHECK,
				EXEC_WAIT,
				FADE,
				CONFIRM,
				CONFIRM_WAIT,
				CONNECT_WAITING,
				BATTLE_BREAK_IN,
				BATTLE_BREAK,
				CHARA_BREAK_IN,
				CHARA_BREAK,
				CLOSE,
				CLOSE_WAIT,
				EXEC
			}

			
			private const int DRAW_NUM = 1;
            private STATE m_State = STATE.NONE;
            private BattleToBreak m_BattleToBreak = new BattleToBreak();
			private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();
	
			public Automatic()
			{
			}

			static public SkillBase Create()
			{
				return new Automatic();
			}

			public override SKILL_TYPE GetSkillType()
			{
			    return SKILL_TYPE.AUTOMATIC;
			}

			public override bool IsPlayEffect()
			{
				// True only in FADE or CONNECT_WAITING, the two states Start can set.
				return (m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING );
			}

			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0.0f, 0.0f, 0.0f), 0.0f);
			}
	
			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				if( m_State == STATE.NONE )
				{
					// If the skill is disabled, false is returned and the state stays NONE, so the
					// check runs again on the next call.
					if( !IsEnableSkill( current_player, target_player ) )
					{
						return false;
					}
					//ブレイク状態か
					
					m_State = STATE.CHECK;

					// The state becomes CHECK before the scan. If no character qualifies, later
					// calls take the last branch and do not rescan until Stop.
					if(current_player.CharacterCard.Count > 0 )
					{
						foreach (CardInfo c in current_player.CharacterCard)
						{
							if(IsPlayerSkillBreak(current_player,c))
							{
								// One qualifying character is enough. EXEC_WAIT keeps IsExecute
								// returning true until Start runs.
								m_State = STATE.EXEC_WAIT;
								//終わり
								return true;
							}
						}
					}
				}
				else if( m_State == STATE.EXEC_WAIT )
				{
					//終わり
					return true;
				}
				else
				{
					// In CHECK or any later state, true is returned once the skill stops being
					// enabled.
					if( !IsEnableSkill( current_player, target_player ) )
					{
						return true;
					}
				}

				return false;
			}

			public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
			{
				// Start proceeds only from EXEC_WAIT; any other state is stopped back to NONE.
				if( m_State == STATE.EXEC_WAIT )
				{
					m_State = (StateInfo.PlayPlayerID == current_player.Info.ID) ? STATE.FADE : STATE.CONNECT_WAITING;
					return true;
				}

				Stop();
				return false;
			}
			
			public override bool Update( PhaseBase phase, Player current_player, Player target_player )
			{
				bool ret = false;

				bool my_turn = (StateInfo.PlayPlayerID == current_player.Info.ID);

				switch( m_State )
                {
					case STATE.FADE:
					// 選択画面食い付き処理
                    {
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
				        Field.Instance.m_FieldUI.FadeIn( 0.4f );
				        
					    // The acting side builds a fresh PlayLogInfo here; the log passed to Start
					    // is not used.
					    PlayLogInfo = new PlayLogInfo(StateInfo);
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
						m_State = STATE.CONFIRM;
					}
                    break;
					
					case STATE.CONFIRM:
					{
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText("Battle_Skill_Confirm") );
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
						Field.Instance.m_FieldUI.SetConfirmButtonActive(true);
						
						// The clock starts for this card's player only if it is stopped, and each
						// button callback stops it again.
						if( ChessClock.Instance.IsStop() )
						{
							ChessClock.Instance.CountStart(Info.PlayerType);
						}
						
						// Yes records YES and moves on without sending anything; the log goes out
						// later, after the character picks.
						Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(()=>
						{
							ChessClock.Instance.StopTime();
							PlayLogInfo.Param[(int)SKILL_PARAM_0623.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;
							m_State = STATE.BATTLE_BREAK_IN;
						});
						// No sends the log at once, with NO recorded, and closes the window.
						Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(()=>
						{
							ChessClock.Instance.StopTime();
							//飛んできたログの状態にする(再接続などで落ちているときも同様)
						    PlayLogInfo.Param[(int)SKILL_PARAM_0623.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
							
							//ボタンを押した結果のログを作る
							PlayLog.Instance.AddLog(PlayLogInfo);
							
							m_State = STATE.CLOSE;
						});
											
						 // CONFIRM_WAIT has no case in Update, so the state leaves it only when a
						 // button callback assigns BATTLE_BREAK_IN or CLOSE.
						 m_State = STATE.CONFIRM_WAIT;
					}
					break;

					case STATE.CONNECT_WAITING:
					// 相手の選択を受信
					{
						// Offline, a SKILL log for this player is added locally on each pass, so
						// the GetLog below has something to read.
						if( Setting.Instance.m_IsPvp == false )
						{
							PlayLogInfo waiting_log = new PlayLogInfo(StateInfo.Clone());
							waiting_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
							waiting_log.LogType = PlayLogInfo.TYPE.SKILL;
							PlayLog.Instance.AddLog( waiting_log ); // オフラインは自分でログ作成
						}
						
						if( ChessClock.Instance.IsStop() )
						{
							ChessClock.Instance.CountStart(Info.PlayerType);
						}
						
						PlayLogInfo log = PlayLog.Instance.GetLog();
						// While GetLog returns null, the state stays here and polls again on the
						// next Update; non-SKILL logs go to the phase's common handling and the
						// wait continues.
						if( log != null )
						{
							ChessClock.Instance.StopTime();

							if( log.LogType == PlayLogInfo.TYPE.SKILL )
							{
								PlayLogInfo =log;
								
								// Any value other than YES skips the break steps and goes straight
								// to EXEC.
								if( PlayLogInfo.Param[(int)SKILL_PARAM_0623.SELECT_CONFIRM] == (int)SELECT_TYPE.YES )
								{
									m_State = STATE.BATTLE_BREAK_IN;
								}
								else
								{
									m_State = STATE.EXEC;
							    }
						    }
						    else
						    {
							    phase.CommonPlayLogSetting( log );
						    }
						}
					}
					break;
					
					case STATE.BATTLE_BREAK_IN:
					{
						Field.Instance.m_FieldUI.FadeIn( 0.4f );
						Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
						
						// Eligible characters are raised to the BattleTop layer and the rest are
						// dimmed, so only the choices the flow offers stand out.
						for( int i = 0 ; i < current_player.CharacterCard.Count ; ++i )
						{
							if(IsPlayerSkillBreak(current_player,current_player.CharacterCard[i]))
							{
								current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
							}
							else
							{
								current_player.CharacterCard[i].SetState( CardInfo.STATE.DIM );
							}
						}
						
						if( !my_turn )
						{
							// On the waiting side, the owner's index is preloaded from Param so
							// the flow replays it.
							m_BattleToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0623.SELECT_OWN_CHARACTER_INDEX];
						}

			            m_BattleToBreak.StartFlow( my_turn, 1,false,StateInfo.IsBattleChange);
						m_State = STATE.BATTLE_BREAK;
					}
					break;

					case STATE.BATTLE_BREAK:
					{
						if( m_BattleToBreak.UpdateFlow( Info, current_player, target_player ) == true )
						{
							// This index is written only by the active turn player, which
							// IsActiveTurnPlayer decides rather than my_turn.
							if( IsActiveTurnPlayer( StateInfo, current_player ) == true )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0623.SELECT_OWN_CHARACTER_INDEX] = m_BattleToBreak.m_SelectCharaIndex[0];
							}

							m_State = STATE.CHARA_BREAK_IN;
						}
					}
					break;
					
					case STATE.CHARA_BREAK_IN:
					{
						// The owner's characters return to the Default layer and undimmed state
						// before the opposing side is raised.
						for( int i = 0 ; i < current_player.CharacterCard.Count ; ++i )
						{
							current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
							current_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
						}
						
						//現在出ているキャラ数
						int count = 0;
						for( int i = 0 ; i < target_player.CharacterCard.Count ; ++i )
						{
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
							count++;
						}

						// With no opposing characters, the second pick is skipped: the fade ends,
						// the acting side sends the log now, and EXEC follows.
						if( count > 0 )
						{
							if( !my_turn )
							{
								m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0623.SELECT_TARGET_CHARACTER_INDEX];
							}

				            m_TargetCharaToBreak.StartFlow( my_turn, 1,false,StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
							m_State = STATE.CHARA_BREAK;
						}
						else
						{
							Field.Instance.m_FieldUI.FadeOut(null,0.0f);
							if( my_turn )
							{
						        PlayLog.Instance.AddLog( PlayLogInfo );
					        }
							
							m_State = STATE.EXEC;
						}
					}
					break;
					
					case STATE.CHARA_BREAK:
					{
						// The acting side writes the opposing index and sends the single log that
						// holds all three values.
						if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) == true )
						{
							if( my_turn == true )
							{
							    PlayLogInfo.Param[(int)SKILL_PARAM_0623.SELECT_TARGET_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
                                PlayLog.Instance.AddLog(PlayLogInfo);
							}
							
							Field.Instance.m_FieldUI.FadeOut(null,0.0f);
							m_State = STATE.EXEC;
						}
					}
					break;

					case STATE.CLOSE:
					// 選択画面を閉じる
                    {
                        Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                        // The callback passed to FadeOut sets EXEC. Until it runs, the state sits
                        // in CLOSE_WAIT, which has no case, so Update returns false.
                        Field.Instance.m_FieldUI.FadeOut(
                        ()=>
                        {
                            m_State = STATE.EXEC;
                        }, 0.5f );

                        m_State = STATE.CLOSE_WAIT;

                    }
                    break;
					
					case STATE.EXEC:
					{
                        // EXEC waits until no fade is active, then restores the opposing
                        // characters' layer and dim state. Update keeps returning true until Stop.
                        if( Field.Instance.m_FieldUI.IsFadeActive() == false )
                        {
							for( int i = 0 ; i < target_player.CharacterCard.Count ; ++i )
							{
								target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
								target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false);
								
							}
							ret = true;
						}
					}
					break;
				}

				return ret;
			}

			public override void Stop()
			{
				// Returning to NONE lets IsExecute rescan the characters on the next call.
				m_State = STATE.NONE;
			}

			public override void Reset()
			{
				Stop();
			}
		}

	}
}
