/*
 * Runs a counter-attack skill as a state machine polled through Update. The acting side goes from
 * COUNTER, which calls AttackInvalid on the target, to FIND_KO_CARD, which highlights low-cost
 * characters and starts TargetCharaToDrop, then through SELECT_CARD and RESET_CARD to END. The
 * other side waits in CONNECT_WAITING for the matching SKILL log and then replays from COUNTER.
 * The chosen index travels in PlayLogInfo.Param at SELECT_KO_INDEX, which AIPlayLog writes for
 * computer turns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_NA_0175 {
	public class CounterAttack : DefaultCounterAttackInvalid {
		protected enum SKILL_PARAM_SUB
		{
			SELECT_KO_INDEX = 3,
		}
		enum STATE
		{
			NONE,
			COUNTER,
			FIND_KO_CARD,
			SELECT_CARD,
			RESET_CARD,
			CONNECT_WAITING,
			END,
		}

		const int BATTLE_DROP = 1;
		/// <summary>
		/// Highest cost a character may have to be offered for the knock-out; FIND_KO_CARD and
		/// AIPlayLog both test against it.
		/// </summary>
		const int ENERGY_COST = 1;

		STATE m_State;

		private TargetCharaToDrop m_TargetCharaToDrop	= new TargetCharaToDrop();

		Player		m_TargetPlayer;

		public CounterAttack() {
		}

		public static SkillBase Create() {
			return new CounterAttack();
		}

		public override bool IsPlayEffect() {
			return m_State != STATE.NONE;
		}

		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ) {
			// Runs on every poll whatever the state: once the turn ends, the held target's
			// attack-invalid flag is cleared and the reference dropped, so the flag lasts only
			// until turn end.
			if( m_TargetPlayer != null ) {
				if( IsEndTurn( state_info ) == true ) {
					m_TargetPlayer.IsCharacterAttackInvalid = false;
					m_TargetPlayer								= null;
				}
			}

			if( m_State == STATE.NONE ) {
				if( IsEnableSkill( current_player, target_player ) == false ) {
					return false;
				}

				return true;
			}

			return false;
		}

		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ) {
			if( m_State == STATE.NONE ) {
				PlayLogInfo = log;

				Info.IsUpdateParam = true;

				if( IsOperationPlayer( StateInfo, current_player ) == true ) {
					m_State = STATE.COUNTER;
				}
				else {
					m_State = STATE.CONNECT_WAITING;
				}

				return true;
			}

			return false;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player ) {
			bool ret = false;

			switch( m_State ) {
				case STATE.COUNTER:
				AttackInvalid( target_player );

				m_State				= STATE.FIND_KO_CARD;
				break;

				case STATE.FIND_KO_CARD: {
					bool find		= false;
					foreach( CardInfo CardInfo in target_player.CharacterCard ) {
						if( CardInfo.IsExtraCard() == true ) {
							continue;
						}

						// Extra cards were skipped above, so they are neither raised nor dimmed; a
						// negative cost counts as 0.
						if( System.Math.Max( 0, CardInfo.Cost ) <= ENERGY_COST ) {
							CardInfo.Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );

							find		= true;
						}
						else {
							CardInfo.SetState( CardInfo.STATE.DIM, true );
						}
					}

					if( find == true ) {
						if( Field.Instance.m_FieldUI.IsFadeActive() == false ) {
							Field.Instance.m_FieldUI.FadeIn( 0.4f );
						}

						// A null log or one owned by the local player means a live choice;
						// otherwise the index saved in the log is replayed.
						bool IsPlayLog	= ( PlayLogInfo == null ) ? true : PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

						if( IsPlayLog == false ) {
							m_TargetCharaToDrop.m_SelectCharaIndex[ 0 ]	= PlayLogInfo.Param[ (int)SKILL_PARAM_SUB.SELECT_KO_INDEX ];
						}

						m_TargetCharaToDrop.StartFlow( IsPlayLog, BATTLE_DROP, false, StateInfo.IsBattleChange, false );

						// The skill card's collider stays off while the pick runs; END turns it
						// back on.
						Info.Card.gameObject.transform.GetComponent<BoxCollider>().enabled	= false;

						m_State		= STATE.SELECT_CARD;
					}
					else {
						// With no eligible character the selection is skipped and only the visual
						// reset runs.
						m_State		= STATE.RESET_CARD;
					}
					break;
				}

				case STATE.SELECT_CARD:
				if( m_TargetCharaToDrop.UpdateFlow( Card.Info, current_player, target_player ) == true ) {
					// Renumbers the remaining characters so positions stay packed, e.g. after the
					// middle of three is dropped the other two get PosIndex 0 and 1 with PosNum 2,
					// and then moves them there.
					for( int i = 0; i < target_player.CharacterCard.Count; ++i ) {
						target_player.CharacterCard[ i ].PosIndex		= i;
						target_player.CharacterCard[ i ].PosNum			= target_player.CharacterCard.Count;
						target_player.CharacterCard[ i ].SetState( CardInfo.STATE.MOVE, true );
					}

					m_State		= STATE.RESET_CARD;
				}
				break;

				case STATE.RESET_CARD:
				foreach( CardInfo CardInfo in target_player.CharacterCard ) {
					CardInfo.Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
					CardInfo.SetState( CardInfo.STATE.DIM, false );
				}

				foreach( CardInfo CardInfo in target_player.DropCard ) {
					CardInfo.Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
					CardInfo.SetState( CardInfo.STATE.DIM, false );
				}

				m_State				= STATE.END;
				break;

				case STATE.CONNECT_WAITING: {
					if( Setting.Instance.m_IsPvp == false ) {
						PlayLogInfo psnl_log	= Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill( current_player, this );

						if( psnl_log != null ) {
							PlayLog.Instance.AddLog( psnl_log );
						}
					}

					if( ChessClock.Instance.IsStop() == true ) {
						ChessClock.Instance.CountStart( current_player.HeroCard.PlayerType );
					}

					PlayLogInfo log	= PlayLog.Instance.GetLog();
					if( log != null ) {
						ChessClock.Instance.StopTime();

						if( log.LogType == PlayLogInfo.TYPE.SKILL ) {
							PlayLogInfo				= log;

							m_State		= STATE.COUNTER;
						}
						else {
							phase.CommonPlayLogSetting( log );
						}
					}
					break;
				}

				case STATE.END:
				// Only END makes Update return true; it also restores NONE so the skill can
				// trigger again.
				Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
				m_State				= STATE.NONE;

				Info.Card.gameObject.transform.GetComponent<BoxCollider>().enabled	= true;

				ret					= true;
				break;
			}

			return ret;
		}

		public override void Stop() {
			m_State				= STATE.NONE;
		}

		public override void Reset() {
			Stop();
		}

		public override void AlreadyDone() {
			// Jumping to END makes the next Update do the closing fade, collider restore and
			// completion.
			m_State		= STATE.END;
		}

		public override void AIPlayLog( PlayLogInfo ai_log, Player current_player, Player target_player ) {
			base.AIPlayLog( ai_log, current_player, target_player );

			// -1 stays when nothing qualifies. The first loop scans only the leading run of
			// blocker characters, stopping at the first non-extra card without a blocker skill;
			// the second loop then takes any non-extra card within ENERGY_COST. E.g. [blocker cost
			// 3, blocker cost 1, plain cost 0] picks index 1; [plain cost 0, blocker cost 1] picks
			// index 0 in the second loop.
			ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_KO_INDEX ]		= -1;
			if( target_player.GetCharacterCardCount() > 0 ) {
				List<CardInfo> card_list	= new List<CardInfo>( target_player.CharacterCard );

				for( int i = 0; i < card_list.Count; ++i ) {
					if( card_list[i].IsExtraCard() == true ) {
						continue;
					}

					if( card_list[i].IsOwnBlockerSkill() == false ) {
						break;
					}

					if( card_list[i].Cost > ENERGY_COST ) {
						continue;
					}

					ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_KO_INDEX ]		= i;
					break;
				}

				if( ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_KO_INDEX ] == -1 ) {
					for( int i = 0; i < card_list.Count; ++i ) {
						if( card_list[i].IsExtraCard() == true ) {
							continue;
						}

						if( card_list[i].Cost > ENERGY_COST ) {
							continue;
						}

						ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_KO_INDEX ]		= i;
						break;
					}
				}
			}
		}
	}
}
