/*
 * Implements an activated main-phase skill that breaks one of the owner's own characters that has
 * the required feature and then applies a field power-up of POWER_UP_PARAM. Start prepares the
 * BattleToBreak flow, preloading the logged index when replaying. Update dims the characters that
 * cannot be chosen, runs the flow until it finishes, logs the chosen index for the local player
 * and applies the power-up. Stop removes the same amount with CommonFieldPowerDown, using the
 * player saved in Start. For an AI player, IsUseAISkill picks the character and SetAILog writes
 * its index into the log.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace Battle.Skill_0509
{
	public class Activated_2 : SkillBase
	{
		/// <summary>
		/// Param slot that holds the index of the character to break; local logging, replay and the
		/// AI all use it.
		/// </summary>
		public enum SKILL_PARAM_0509
		{
			SELECT_BREAK_INDEX		= 3,
		};

		/// <summary>
		/// Steps of Update: FADE, BATTLE_BREAK, POWER_UP and EXEC in that order, with NONE meaning
		/// idle.
		/// </summary>
		public enum STATE
		{
			NONE = 0,
			FADE,

			BATTLE_BREAK,

			POWER_UP,

			EXEC,
		};
		public const int					BREAK_NUM			= 1;
		/// <summary>
		/// Amount added in POWER_UP and removed again in Stop.
		/// </summary>
		public const int					POWER_UP_PARAM      = 10000;

		private STATE						m_State;
		private int							m_ExecTurn;
		/// <summary>
		/// Saved in Start so that Stop, which takes no player argument, can remove the power-up
		/// from the right player.
		/// </summary>
		private Player						m_CurrentPlayer;

		// ai.
		private int m_SelectIndex;

		private	BattleToBreak				m_BattleToBreak		= new BattleToBreak();

		public Activated_2() {}

		public static SkillBase Create()
		{
			return new Activated_2();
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
			return (m_State == STATE.FADE);
		}

		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// When idle, it reports ready only in the owner's main phase, with this card in the HERO
		/// position, and with at least one character that both passes IsPlayerSkillBreak and has
		/// the feature. Once running, it reports not ready until IsEndTurn is true.
		/// </summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				if( ! IsEnableSkill(current_player,target_player) )
				{
					return SetReady(false);
				}

				if( state_info.Phase != StateInfo.PHASE.MAIN )
				{
					return SetReady(false);
				}

				if( ! IsCurrentTurn(state_info,current_player) )
				{
					return SetReady(false);
				}

				if( Card.Info.Position != CardInfo.POSITION.HERO )
				{
					return SetReady(false);
				}

				if( current_player.CharacterCard.Count > 0 )
				{
					foreach( CardInfo info in current_player.CharacterCard )
					{
						if( IsPlayerSkillBreak( current_player, info ) )
						{
							if( CardTable.IsFeatureBo_Jack( info.FeatureID ) )
							{
								m_ExecTurn = state_info.Turn;

								return SetReady(true);
							}
						}
					}
				}

				return SetReady(false);
			}
			else
			{
				if( ! IsEndTurn( state_info ) )
				{
					return SetReady( false );
				}
			}

			return true;
		}

		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Saved before the state check, so the Stop branch below also has a player to remove
			// power from.
			m_CurrentPlayer = current_player;

			if( m_State == STATE.NONE )
			{
				PlayLogInfo = log;

				// ai.
				SetAILog( current_player, target_player, log );

				bool is_play_player = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
				// For a replay, the break index is preloaded from the log before the flow starts;
				// in the local flow the player chooses instead.
				if( ! is_play_player )
				{
					m_BattleToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0509.SELECT_BREAK_INDEX];
				}
				// BREAK_NUM is 1, so only slot 0 of m_SelectCharaIndex is read or written.
				m_BattleToBreak.StartFlow( is_play_player, BREAK_NUM, false, StateInfo.IsBattleChange );

				SetReady(false);

				m_State = STATE.FADE;

				return true;
			}
			
			Stop();
			
			return false;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool	is_end		= false;

			switch( m_State )
			{
				case STATE.FADE:
					Field.Instance.m_FieldUI.FadeIn();

					// バトルキャラをトップレイヤーへ.
					for( int i = 0; i < current_player.CharacterCard.Count; i++ )
					{
						CardInfo	card	= current_player.CharacterCard[i];

						// Only other characters that have the feature and can be broken are raised
						// to "BattleTop"; this skill's own card and all the rest are dimmed.
						if( card.UID != Info.UID && CardTable.IsFeatureBo_Jack( card.FeatureID ) && IsPlayerSkillBreak( current_player, card ) )
						{
							current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
						}
						else
						{
							current_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, true );
						}
					}

					Field.Instance.m_HandScrollList.End();

					m_State = STATE.BATTLE_BREAK;
					break;

				// キャラ破壊.
				case STATE.BATTLE_BREAK:
					// UpdateFlow returns true when the break is finished, and only then is the
					// local player's chosen index logged.
					if( m_BattleToBreak.UpdateFlow( Info, current_player, target_player ) )
					{
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0509.SELECT_BREAK_INDEX] = m_BattleToBreak.m_SelectCharaIndex[0];
							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						Field.Instance.m_FieldUI.FadeOut();

						m_State = STATE.POWER_UP;
					}
					break;

				// パワーアップ.
				case STATE.POWER_UP:
						// The power-up is applied once, and then every character's layer and DIM
						// state are restored.
						CommonFieldPowerUp( current_player, POWER_UP_PARAM );

					// バトルキャラをデフォルトレイヤーへ.
					for( int i = 0; i < current_player.CharacterCard.Count; i++ )
					{
						current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
						current_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
					}

					m_State = STATE.EXEC;
					break;

				case STATE.EXEC:
					is_end	= true;
					break;
			}

			return is_end;
		}

		public override void Stop()
		{
			// Removes POWER_UP_PARAM from the saved player before returning to idle; Reset takes
			// the same path.
			CommonFieldPowerDown( m_CurrentPlayer, POWER_UP_PARAM );

			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}

		// ai.
		public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList( Player ai_player, Player target_player,bool is_last )
		{
			// Returns one evaluation entry with card_point 3 when a character is found, and null
			// otherwise.
			if( IsUseAISkill( ai_player, target_player ) )
			{
				List<ThinkingRoutineBase.EvaluationData> list = new List<ThinkingRoutineBase.EvaluationData>();

				ThinkingRoutineBase.EvaluationData data = new ThinkingRoutineBase.EvaluationData();
				data.SetDefault( ai_player );
				data.card_point = 3.0f;
				list.Add( data );

				return list;
			}
			return null;
		}

		private bool IsUseAISkill( Player ai_player, Player target_player )
		{
			// Collects own characters that contain the feature, then takes the first one whose
			// SysID matches, checking "533", then "536", "520" and "534"; the match's PosIndex
			// becomes m_SelectIndex.
			List<CardInfo> effect_list = new List<CardInfo>();
			for( int i = 0; i < ai_player.CharacterCard.Count; ++i )
			{
				bool is_ok = false;
				if( CardTable.IsContainFeature( ai_player.CharacterCard[i].FeatureID, "ボージャック一味", null ) )
				{
					is_ok = true;
				}
				if( is_ok )
				{
					effect_list.Add( ai_player.CharacterCard[i] );
				}
			}
			//ケール 最優先
			for( int i = 0; i < effect_list.Count; ++i )
				{
					if( effect_list[i].SysID == "533")
					{
						m_SelectIndex = effect_list[i].PosIndex;
						return true;
					}
				}
			//ベビ、最有力候補
			for( int i = 0; i < effect_list.Count; ++i )
			{
				if( effect_list[i].SysID == "536")
				{
					m_SelectIndex = effect_list[i].PosIndex;
					return true;
				}
			}
			//コス停
			for( int i = 0; i < effect_list.Count; ++i )
			{
				if( effect_list[i].SysID == "520")
				{
					m_SelectIndex = effect_list[i].PosIndex;
					return true;
				}
			}
			//ベビ融合セル、最低
			for( int i = 0; i < effect_list.Count; ++i )
			{
				if( effect_list[i].SysID == "534")
				{
					m_SelectIndex = effect_list[i].PosIndex;
					return true;
				}
			}
			return false;
		}

		private void SetAILog( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Runs only when an AI player is writing its own log, and copies its chosen index into
			// the break slot.
			if( log.LogStateInfo.PlayPlayerID == current_player.Info.ID && current_player.IsAI() )
			{
				log.Param[(int)SKILL_PARAM_0509.SELECT_BREAK_INDEX] = m_SelectIndex;
			}
		}
	}
}
