/*
 * Implements a main-phase activated skill as a state machine. Start begins a one-card life-drop
 * flow and sets FADE. Update then advances through LIFE_DROP, CHARA_BREAK and EXEC, and returns
 * true once the screen fade has ended. After the life drop, opposing characters at or below
 * POWER_BORDER are raised to a top layer and the rest are dimmed; a break-target flow runs only if
 * at least one qualifies. The picked index is written to PlayLogInfo when IsPlayPlayerLog is true,
 * and otherwise read from it.
 */
using System;
using UnityEngine;
using Battle;

namespace Battle.Skill_0285
{
	public class Activated : SkillBase
	{				
		public enum SKILL_PARAM_0285
		{
			/// <summary>
			/// Slot in PlayLogInfo.Param that holds the picked character index; -1 means nothing
			/// was picked.
			/// </summary>
			SELECT_CHARACTER_INDEX = 3,
		};

		/// <summary>
		/// A character qualifies when its power, clamped to at least 0, is this value or lower.
		/// </summary>
		private const int	POWER_BORDER = 15000;
		private enum STATE
		{
			NONE = 0,
			FADE,
			LIFE_DROP,
			CHARA_BREAK,
			EXEC,
		};

		private STATE				m_State;
		private Player				m_CurrentPlayer;

		private LifeToDrop			m_LifeToDrop		= new LifeToDrop();
		private TargetCharaToBreak	m_TargetCharaToBreak= new TargetCharaToBreak();


		public Activated()
		{
		}

		public static SkillBase Create()
		{
			return new Activated();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		public override bool IsPlayEffect()
		{
			return false;
		}

		public override bool IsRunning( Player current_player, Player target_player )
		{
			if ( m_State != STATE.NONE )
				return true;

			return false;
		}

		/// <summary>
		/// While idle, readiness needs an enabled skill, the main phase, the owner's turn and this
		/// card in the character position. While running, it clears readiness until IsEndTurn
		/// reports true.
		/// </summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if ( m_State == STATE.NONE )
			{
				if ( IsEnableSkill( current_player, target_player ) == false )
					return SetReady( false );

				if ( state_info.Phase != StateInfo.PHASE.MAIN )
					return SetReady( false );

				if ( IsCurrentTurn( state_info, current_player ) == false )
					return SetReady( false );

				if ( Info.Position != CardInfo.POSITION.CHARACTER )
					return SetReady( false );

				return SetReady( true );
			}
			else
			{
				if ( IsEndTurn( state_info ) == false )
					return SetReady( false );

				return true;
			}
		}

		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;

			if ( m_State == STATE.NONE )
			{
				this.PlayLogInfo = log;

				// With exactly one life card, a -1 selection is logged right away, before any flow
				// has run.
				if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) && current_player.LifeCard.Count == 1 )
				{
					PlayLogInfo.Param[(int)SKILL_PARAM_0285.SELECT_CHARACTER_INDEX] = -1;
					PlayLog.Instance.AddLog( PlayLogInfo );
				}

				m_LifeToDrop.StartFlow( 1 );
				m_State = STATE.FADE;
				SetReady( false );

				return true;
			}
			else
			{
				// Calling Start a second time while running stops the skill and reports failure.
				Stop();
				return false;
			}
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool result = false;
			
			switch ( m_State )
			{
				// FADE only spends one Update call before the life drop is polled.
				case STATE.FADE:
					m_State = STATE.LIFE_DROP;
					break;
					
				case STATE.LIFE_DROP:
					if ( m_LifeToDrop.UpdateFlow( phase, current_player, target_player ) )
					{
						int target_num = 0;

						// ターゲットキャラだけ色を変える
						for ( int i = 0; i < target_player.CharacterCard.Count; i++ )
						{
							// Example: power -2000 clamps to 0 and qualifies, 15000 qualifies, and
							// 15001 is dimmed instead.
							if ( Math.Max( 0, target_player.CharacterCard[i].Power ) <= POWER_BORDER )
							{
								target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
								target_num += 1;
							}
							else
							{
								target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, true );
							}
						}

						if ( target_num > 0 )
						{
							Field.Instance.m_FieldUI.FadeIn( 0.4f );		// 画面の色を変える

							bool is_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
							if ( is_log == false )
							{
								// When not logging, the index stored in the log is preloaded so
								// the break flow repeats that choice.
								m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0285.SELECT_CHARACTER_INDEX];
							}

							m_TargetCharaToBreak.StartFlow( is_log, 1, false, StateInfo.IsBattleChange );
							m_State = STATE.CHARA_BREAK;
						}
						else
						{
							// With no qualifying target no fade-in was started, so EXEC can finish
							// as soon as IsFadeActive is false.
							PlayLogInfo.Param[(int)SKILL_PARAM_0285.SELECT_CHARACTER_INDEX] = -1;
							if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ) PlayLog.Instance.AddLog( PlayLogInfo );

							m_State = STATE.EXEC;
						}
					}
					break;
					
				case STATE.CHARA_BREAK:
					if ( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) )
					{
						if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0285.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						// EXEC waits for this fade-out to end before it restores the cards.
						Field.Instance.m_FieldUI.FadeOut();
						m_State = STATE.EXEC;
					}
					break;
					
				case STATE.EXEC:
					if ( Field.Instance.m_FieldUI.IsFadeActive() == false )
					{
						// ターゲットキャラの色を戻す
						for ( int i = 0; i < target_player.CharacterCard.Count; i++ )
						{
							// Every opposing character is reset, including ones that were never
							// raised or dimmed.
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
							target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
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
			// Readiness is cleared only if the skill was actually running.
			if ( m_State != STATE.NONE )
			{
				Stop();
				SetReady( false );
			}
		}
	};
}	// namespace Battle.Skill_0285
