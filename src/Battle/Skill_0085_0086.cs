/*
 * Skill_0085's Activated is a main-phase activated skill. The player rests one of their own
 * unrested hero or character cards that match TARGET_CHARA_ID, then draws one card. Update is a
 * state machine. It fades the field, gets the choice either from touch input or from saved
 * play-log parameters, rests the chosen card, draws, and waits for the hand cards to stop moving.
 * The choice is written into PlayLogInfo.Param at SKILL_PARAM_0085's indexes, so the same slots
 * are read back when the log is replayed. Skill_0085's CounterAttack only adds a factory, and
 * Skill_0086's Attack adds life and leader conditions on top of DefaultAttack.
 */
using UnityEngine;
using Battle;

namespace Battle
{
	namespace Skill_0085
	{
		// 効果
		public class Activated : SkillBase
		{
			/// <summary>
			/// FADE starts the overlay. SELECT takes live input and SELECT_WAITING reads the logged
			/// choice. DECIDE rests the card, DRAW draws one, and EXEC waits for hand animations.
			/// NONE means idle.
			/// </summary>
			private enum STATE
			{
				NONE,
				FADE,
				SELECT,
				SELECT_WAITING,
				DECIDE,
				DETAIL,
				DRAW,
				EXEC,
			}

			/// <summary>
			/// These are indexes into PlayLogInfo.Param. DECIDE writes them and SELECT_WAITING
			/// reads them.
			/// </summary>
			public enum SKILL_PARAM_0085
			{
				SELECT_POSITION	= 3,
				SELECT_INDEX	= 4,
			}
			
			/*	対象カード		*/
			private	const	string	TARGET_CHARA_ID	= "孫悟空";

			private STATE m_State;
			/// <summary>
			/// Records the turn on which the skill became ready. While a run is in progress,
			/// IsExecute compares it with the current turn.
			/// </summary>
			private int m_ExecTurn;
			private Card m_SelectCard;
		
			public Activated()
			{
			}

			static public SkillBase Create()
			{
				return new Activated();
			}
		
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.ACTIVATED_MAIN;
			}
			
			//	スキルエフェクトの再生
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot(), 0.0f);
			}

			public override bool IsPlayEffect()
			{
				return false;
			}
		
			public override bool IsRunning(Player current_player, Player target_player)
			{
				// Any state other than NONE counts as running, including the final EXEC wait.
				if ( m_State != STATE.NONE )
				{
					return true;
				}
				
				return false;
			}
		
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				// While idle, the skill is ready only in the main phase, on the owner's turn, with
				// its own card in the character area, and with at least one unrested matching hero
				// or character card to rest.
				if ( m_State == STATE.NONE )
				{
					if ( state_info.Phase != StateInfo.PHASE.MAIN )
					{
						return SetReady(false);
					}
				
					if ( !IsCurrentTurn(state_info, current_player) )
					{
						return SetReady(false);
					}

					if ( this.Info.Position != CardInfo.POSITION.CHARACTER )
					{
						return SetReady(false);
					}
					
					if ( !current_player.HeroCard.IsState(CardInfo.STATE.REST)
					 && CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID)
					)
					{
						m_ExecTurn = state_info.Turn;
						return SetReady(true);
					}
					
					for ( int i=0; i<current_player.CharacterCard.Count; i++ )
					{
						if ( !current_player.CharacterCard[i].IsState(CardInfo.STATE.REST)
						 && CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, TARGET_CHARA_ID)
						)
						{
							m_ExecTurn = state_info.Turn;
							return SetReady(true);
						}
					}
					
					return SetReady(false);
				}
				else
				{
					// While a run is in progress, a check on the same turn reports not ready
					// through SetReady(false). On any other turn the result is true.
					if ( m_ExecTurn == state_info.Turn )
					{
						return SetReady(false);
					}
				}
			
				return true;
			}

			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				// The first Start enters FADE, stores the log entry that Update reads and writes,
				// clears IsReady, and returns true so that Update runs.
				if ( m_State == STATE.NONE )
				{
					m_State = STATE.FADE;
					PlayLogInfo = log;
					IsReady = false;
					Info.IsUpdateParam = true;
					return true;
				}
				
				// A Start call while a run is in progress cancels it back to NONE instead of
				// restarting it.
				Stop();
				
				return false;
			}
			
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool bEnd = false;
				switch ( m_State )
				{
					case STATE.FADE:
						Field.Instance.m_FieldUI.SetFadeActive(true);
						
						Field.Instance.m_FieldUI.SetFadeAlpha(0f);
						// Fades in from 0 to Defines.FADE_ALPHA over 0.4 seconds. The eligible
						// cards are moved to the BattleTop layer so they stay visible above the
						// overlay.
						LeanTween.value(this.Card.gameObject, 0 , Defines.FADE_ALPHA, 0.4f).setOnUpdate(Field.Instance.m_FieldUI.SetFadeAlpha);
					
						if ( !current_player.HeroCard.IsState(CardInfo.STATE.REST)
						 && CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID)
						)
						{
							current_player.HeroCard.Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
						}
						for ( int i=0; i<current_player.CharacterCard.Count; i++ )
						{
							if ( !current_player.CharacterCard[i].IsState(CardInfo.STATE.REST)
							 && CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, TARGET_CHARA_ID)
							)
							{
								current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
							}
						}

						// IsPlayPlayerLog picks between live input and replay. Only the live path
						// shows the confirm text and buttons and enters SELECT. Otherwise the
						// choice comes from the log.
						if ( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
						{
							Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText("Battle_Confirm_Select_Rest") );
							Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
							
							Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
							Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
						}
						
						Field.Instance.m_HandScrollList.End();
						m_State = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) ? STATE.SELECT : STATE.SELECT_WAITING;
						break;
					
					case STATE.SELECT_WAITING:
						// Rebuilds the choice from the logged position and index. If the position
						// is neither HERO nor CHARACTER, m_SelectCard stays null and an error is
						// logged.
						switch ( (CardInfo.POSITION)PlayLogInfo.Param[(int)SKILL_PARAM_0085.SELECT_POSITION] )
						{
							case CardInfo.POSITION.HERO:
								m_SelectCard = current_player.HeroCard.Card;
								break;
							case CardInfo.POSITION.CHARACTER:
								int index = PlayLogInfo.Param[(int)SKILL_PARAM_0085.SELECT_INDEX];
								m_SelectCard = current_player.CharacterCard[index].Card;
								break;
						}
						
						if ( m_SelectCard == null )
						{
							Debug.LogError("NotFound Skill0085 SelectCard");
						}

						SetSelectFrame(true, m_SelectCard);
						m_State = STATE.DECIDE; 
						break;
						
					case STATE.SELECT:
						// The owner's chess clock is started here if it is stopped, and it is
						// stopped again once a choice is confirmed.
						if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
						{
							SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
						}
					
						TouchScreen.TouchInfo touch = TouchScreen.Instance.GetTouchInfo(0);
						switch ( touch.state )
						{
							case TouchScreen.TouchState.Ended:
								Card select_card = GetTouchCard(touch.pos);
								if ( select_card != null )
								{
									// Tapping an eligible card selects it and clears the frame on
									// the previous choice. Tapping the card that is already
									// selected deselects it. Tapping any other card leaves the
									// choice as it was.
									if ( !current_player.HeroCard.IsState(CardInfo.STATE.REST)
									 && CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID)
									 && select_card.Info.UID == current_player.HeroCard.UID
									)
									{
										if ( m_SelectCard == null || m_SelectCard.Info.UID != select_card.Info.UID )
										{
											if ( m_SelectCard != null )
											{
												SetSelectFrame(false, m_SelectCard);
											}

											m_SelectCard = select_card;
										}
										else
										{
											SetSelectFrame(false, m_SelectCard);
											m_SelectCard = null;
										}
									}
								
									// The same toggle applies to character cards. The loop stops
									// at the first card whose UID matches.
									for ( int i=0; i<current_player.CharacterCard.Count; i++ )
									{
										if ( !current_player.CharacterCard[i].IsState(CardInfo.STATE.REST)
										 && CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, TARGET_CHARA_ID)
										 && select_card.Info.UID == current_player.CharacterCard[i].UID
										)
										{
											if ( m_SelectCard == null || m_SelectCard.Info.UID != select_card.Info.UID )
											{
												if ( m_SelectCard != null )
												{
													SetSelectFrame(false, m_SelectCard);
												}

												m_SelectCard = select_card;
											}
											else
											{
												SetSelectFrame(false, m_SelectCard);
												m_SelectCard = null;
											}
											
											break;
										}
									}

									if ( m_SelectCard != null )
									{
										SetSelectFrame(true, m_SelectCard);
									}
								}

								// The next button offers DECIDE only while a card is selected, so
								// confirming with nothing chosen is not possible.
								if ( m_SelectCard != null )
								{
									Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
								}
								else
								{
									Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
								}
								break;
						}
						
						if ( Field.Instance.m_IsNextClick )
						{
							if ( m_SelectCard != null
							 && m_State == STATE.SELECT
							)
							{
								SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
								Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
								m_State = STATE.DECIDE; 
							}
						}
						break;
						
					case STATE.DECIDE:
						// MOVE is set together with REST, and DRAW waits until MOVE clears, so the
						// draw follows the rest animation.
						m_SelectCard.Info.SetState(CardInfo.STATE.REST);
						m_SelectCard.Info.SetState(CardInfo.STATE.MOVE);

						// Fades out to 0 over 0.2 seconds after a 0.5 second delay. On completion,
						// the matching cards go back to the Default layer whether or not they are
						// rested, and the frame and overlay are hidden.
						LeanTween.value(this.Card.gameObject, Defines.FADE_ALPHA , 0f, 0.2f).setDelay(0.5f).setOnUpdate(Field.Instance.m_FieldUI.SetFadeAlpha).setOnComplete(delegate()
						{
							if ( CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID) )
							{
								current_player.HeroCard.Card.SetLayer(LayerMask.NameToLayer("Default"));
							}
							for ( int i=0; i<current_player.CharacterCard.Count; i++ )
							{
								if ( CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, TARGET_CHARA_ID) )
								{
									current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
								}
							}
							
							SetSelectFrame(false, m_SelectCard);
							Field.Instance.m_FieldUI.SetFadeActive(false);
						});

						// Only live play records the choice, at the same Param indexes that
						// SELECT_WAITING reads during replay.
						if ( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0085.SELECT_POSITION] = (int)m_SelectCard.Info.Position;
							PlayLogInfo.Param[(int)SKILL_PARAM_0085.SELECT_INDEX] = m_SelectCard.Info.PosIndex;
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						m_State = STATE.DRAW; 
						break;
						
					case STATE.DRAW:
						if ( m_SelectCard.Info.IsState(CardInfo.STATE.MOVE) )
						{
							break;
						}
						
						// Draws one card into the hand. Every hand card then gets its index and
						// the new hand size, and is set moving so the hand re-lays itself out.
						current_player.Deck.Draw(current_player.HandCard, 1);
						for ( int j=0; j<current_player.HandCard.Count; j++ )
						{
							current_player.HandCard[j].PosIndex	= j;
							current_player.HandCard[j].PosNum	= current_player.HandCard.Count;
							current_player.HandCard[j].SetState(CardInfo.STATE.CONTROL, false);
							current_player.HandCard[j].SetState(CardInfo.STATE.MOVE);
						}
						Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType );
						
						// The deck-out check follows the draw, so drawing from an empty deck is
						// handled by the phase.
						phase.CheckDeckOut(current_player, target_player);
						
						m_State = STATE.EXEC;
						break;
					
					case STATE.EXEC:
						// Update returns true only once no hand card is still in the MOVE state.
						bool is_move = false;
						for ( int j=0; j<current_player.HandCard.Count; j++ )
						{
							if ( current_player.HandCard[j].IsState(CardInfo.STATE.MOVE) )
							{
								is_move = true;
								break;
							}
						}
						
						if ( !is_move )
						{
							bEnd = true;
						}
						break;
					
				}
				
				return bEnd;
			}
			
			public override void Stop()
			{
				// Dropping the selected card means a later run starts with no selection.
				m_State = STATE.NONE;
				m_SelectCard = null;
			}
			
			public override void Reset()
			{
				Stop();
			}
		}

		/// <summary>
		/// Adds nothing but a factory to DefaultCounterAttackInvalid.
		/// </summary>
		internal class CounterAttack : DefaultCounterAttackInvalid
		{
			public CounterAttack()
			{
			}

			static public SkillBase Create()
			{
				return new CounterAttack();
			}
		}
	}
	
	namespace Skill_0086
	{
		// 効果
		public class Attack : DefaultAttack
		{	
			/*	効果値		*/
			private const int DRAW_PARAM		= 0;
			/// <summary>
			/// No draw, a 10000 power boost on a leader attack, and only when the owner has
			/// LIFE_BORDER or fewer life cards.
			/// </summary>
			private const int POWER_UP_PARAM	= 10000;
			
			private const int LIFE_BORDER		= 4;
			
			private bool m_IsAttackDone;
			private bool m_IsExecute;

			public Attack()
			{
			}

			static public SkillBase Create()
			{
				Attack skill = new Attack();
				skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND);
				
				return skill;
			}
			
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				// The conditions are checked once per attack. m_IsAttackDone is set before the
				// life and leader checks, so a failed check is not retried on later calls.
				if ( m_DefState == DEF_STATE.NONE && !m_IsAttackDone )
				{
					if ( !IsExecuteAttackSkill(state_info, current_player) )
					{
						return false;
					}

					m_IsAttackDone = true;
					
					// Example: with 5 life cards, 5 > 4 and the skill does not fire. With 4 or
					// fewer it goes on to the leader check.
					if ( current_player.LifeCard.Count > LIFE_BORDER )
					{
						return false;
					}

					if ( !IsLeaderAttack(current_player, target_player) )
					{
						return false;
					}
					
					m_IsExecute = true;
					return true;
				}
				
				else if ( m_DefState == DEF_STATE.NONE && m_IsExecute )
				{
					// Once the skill is executing, it stays active until IsEffectExitPos reports
					// its card has left. Then Stop clears both flags.
					if ( IsEffectExitPos(Info) )
					{
						Stop();
						return false;
					}
				
					return true;
				}
				
				else if ( !IsCurrentBattlePhase(state_info, current_player) && !IsEffectExitPos(Info) )
				{
					// Outside the owner's current battle phase, with the card still in place,
					// false is returned and the flags are kept.
					return false;
				}

				else if ( m_DefState == DEF_STATE.NONE )
				{
					// Reached with m_DefState NONE, the attack already handled, and the skill not
					// executing. Clearing the flags makes the next call check a new attack.
					m_IsAttackDone = false;
					m_IsExecute = false;
					return false;
				}

				// Any m_DefState other than NONE ends here and returns true.
				return true;
			}
			
			public override void Stop()
			{
				// Clears this class's flags before DefaultAttack's own Stop runs.
				m_IsAttackDone = false;
				m_IsExecute = false;
				
				base.Stop();
			}
		}
	}
}
