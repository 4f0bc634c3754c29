/*
 * Runs an activated main-phase skill as a state machine driven by the battle loop. IsExecute arms
 * it when some hand card passes CardTable.IsFeatureKami. Start then begins a HandToDrop flow
 * restricted to TARGET_FEATURE and sets FADE, and Update steps FADE, HAND_DROP, optionally
 * CHARA_DROP, FADEOUT and END. The chosen hand index and opposing character index travel through
 * PlayLogInfo.Param: when IsPlayPlayerLog is true they are written into the log, otherwise they
 * are read back from it before each flow starts. The character step, a TargetCharaToBreak flow
 * started with CardInfo.POSITION.ENERGY, runs only if the opponent has characters and the hero
 * also passes IsFeatureKami.
 */
using UnityEngine;
namespace Battle.Skill_0427
{
	/*
	 手札の[神]ｘ１をドロップし、あなたのヒーローが[神]なら、相手のキャラ１枚を選び、エナジーに置く。
	*/

	public class Activated : SkillBase
	{
		//---------------------------------------------------
		// 定数
		//---------------------------------------------------
		public enum SKILL_PARAM_0427
		{
			/// <summary>
			/// Start and Update both read and write these two slots of PlayLogInfo.Param, so a
			/// change here must be kept consistent for recording and for playback alike.
			/// </summary>
			SELECT_HAND_INDEX 		= 3,
			SELECT_CHARACTER_INDEX 	= 4,
		};

		//---------------------------------------------------
		// フェーズ
		//---------------------------------------------------
		private enum STATE
		{
			/// <summary>
			/// NONE is the idle state: IsRunning reports true for every other state, and Stop and
			/// Reset both return here.
			/// </summary>
			NONE = 0,
			FADE,
			HAND_DROP,
			CHARA_DROP,
			FADEOUT,
			END
		};

		const int		DROP_NUM		= 1;

		STATE			m_State;
		/// <summary>
		/// The turn on which IsExecute last armed the skill; once running, IsExecute compares it
		/// with the current turn.
		/// </summary>
		int				m_ExecTurn;

		HandToDrop		m_HandToDrop	= new HandToDrop();
		TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

		/// <summary>
		/// Passed to HandToDrop as FeatureID, so only hand cards with this feature can be chosen
		/// for the drop.
		/// </summary>
		readonly string TARGET_FEATURE	= "神";
		//--------------------------------------------------
		//--------------------------------------------------
		public Activated()
		{
		}

		//--------------------------------------------------
		//--------------------------------------------------
		public static SkillBase Create()
		{
			return new Activated();
		}
		
		//---------------------------------------------------
		//---------------------------------------------------
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		//--------------------------------------------------------
		//--------------------------------------------------------
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot() );
		}
		//--------------------------------------------------------
		//--------------------------------------------------------
		public override bool IsPlayEffect()
		{
			return false;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool IsRunning( Player current_player, Player target_player )
		{
			// Any state but NONE counts as running, including END until Stop resets it.
			if( m_State != STATE.NONE )
				return true;

			return false;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// While idle, the skill needs the main phase, the owner's turn and this card in the
			// character area, then arms on the first hand card that passes IsFeatureKami; an empty
			// hand, or one with no match, falls through to SetReady(false).
			if( m_State == STATE.NONE )
			{
				if( state_info.Phase != StateInfo.PHASE.MAIN )	return SetReady( false );
				if( !IsCurrentTurn( state_info, current_player) ) return SetReady( false );
				if( Info.Position != CardInfo.POSITION.CHARACTER ) return SetReady( false );

				//[神]を持っている
				for( int hand_index=0; hand_index<current_player.HandCard.Count; hand_index++ )
				{
					if( CardTable.IsFeatureKami( current_player.HandCard[hand_index].FeatureID ) )
					{
						m_ExecTurn = state_info.Turn;
						return SetReady( true );
					}
				}

				return SetReady( false );
			}
			else
			{
				// Once started, this reports not ready on the turn it was armed; on any later turn
				// it returns true, and Start in a non-NONE state only calls Stop.
				if( m_ExecTurn == state_info.Turn )	return SetReady( false );
				return true;
			}
		}
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log=null )
		{
			if( m_State == STATE.NONE )
			{
				PlayLogInfo = log;
				// True means the choices are made now and recorded into the log; false means they
				// are replayed from the indices already stored in it.
				bool is_playlog = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
				if( !is_playlog )
				{
					// Playback path: the logged hand index is preloaded so the drop flow reuses it
					// instead of asking.
					m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[ (int)SKILL_PARAM_0427.SELECT_HAND_INDEX ];
				}

				m_HandToDrop.TargetType = HandToDrop.TARGET.FEATURE;
				m_HandToDrop.FeatureID = TARGET_FEATURE;
				m_HandToDrop.StartFlow( is_playlog );

				m_State = STATE.FADE;
				
				// Readiness is cleared right after starting so IsExecute's earlier SetReady(true)
				// does not leave the skill queued.
				SetReady(false);	//タイミングリストから削除
				return true;
			}
			else
			{
				// A Start call while already running just returns to NONE and reports false.
				Stop();
			}

			return false;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool end = false;

			switch( m_State )
			{
				//フェードイン
				case STATE.FADE:
				{
					// The state advances in the same call that starts the fade-in, without waiting
					// for it to finish.
					Field.Instance.m_FieldUI.FadeIn( 0.4f );
					m_State = STATE.HAND_DROP;
				}
				break;

				//手札ドロップ
				case STATE.HAND_DROP:
				{
					// UpdateFlow returns true once the hand drop has completed; until then the
					// skill stays in HAND_DROP.
					if( m_HandToDrop.UpdateFlow( Info, current_player ) )
					{
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							PlayLogInfo.Param[ (int)SKILL_PARAM_0427.SELECT_HAND_INDEX ] = m_HandToDrop.m_SelectHandIndex;
						}

						//キャラ選択のグレー化を解除.
						int chara_hit_count = 0;
						// Every opposing character is raised to the BattleTop layer and counted,
						// so chara_hit_count equals CharacterCard.Count, and zero characters skips
						// the selection.
						for( int index = 0; index < target_player.CharacterCard.Count; ++index )
						{
							target_player.CharacterCard[ index ].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
							++chara_hit_count;
						}

						//ヒットが無かったらスキップ
						bool is_next_drop = (chara_hit_count != 0 ) &&
											(CardTable.IsFeatureKami( current_player.HeroCard.FeatureID ));
						// Example: two opposing characters but a hero that fails IsFeatureKami
						// still takes the else branch, so the hand card is dropped without any
						// character being chosen.
						if( is_next_drop == true )
						{
							
							//相手キャラ選択
							bool is_playlog = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
							// Exactly one character is picked; on playback slot 0 of
							// m_SelectCharaIndex is preloaded from the log.
							int select_chara = 1;
							if( !is_playlog )
							{
								m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ] = PlayLogInfo.Param[ (int)SKILL_PARAM_0427.SELECT_CHARACTER_INDEX ];
							}

							m_TargetCharaToBreak.StartFlow( is_playlog , select_chara , false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );		
							m_State = STATE.CHARA_DROP ;
						}
						else
						{
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							{
								// -1 marks "no character chosen", and the log is added here
								// because the CHARA_DROP branch, the other place that calls
								// AddLog, is skipped on this path.
								PlayLogInfo.Param[ (int)SKILL_PARAM_0427.SELECT_CHARACTER_INDEX ] = -1;
								PlayLog.Instance.AddLog( PlayLogInfo );
							}

							// FadeOut only starts the fade; FADEOUT waits until IsFadeActive
							// reports it finished.
							Field.Instance.m_FieldUI.FadeOut( null );
							m_State = STATE.FADEOUT;
						}
					}
				}
				break;

				//相手キャラ選択
				case STATE.CHARA_DROP:
				{
					if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) ) 
					{
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							// The log entry is added only once both indices are known, so it holds
							// the hand and character choices together.
							PlayLogInfo.Param[ (int)SKILL_PARAM_0427.SELECT_CHARACTER_INDEX ] = m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ];
							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						//選択したカード以外をグレー化を戻す.
						if( m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ] != -1 )
						{
							// Only a real selection (index not -1) has its card put back on the
							// Default layer here; all the others are reset in FADEOUT.
							m_TargetCharaToBreak.m_SelectCard[ 0 ].SetLayer( LayerMask.NameToLayer( "Default" ) );
						}

						// This path fades out with a duration of 0.0, unlike the no-target path
						// which passes only null.
						Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
						m_State = STATE.FADEOUT;
					}
				}
				break;

				//フェードアウト
				case STATE.FADEOUT:
				{
					// Each frame waits here until the fade ends, then returns every opposing
					// character to Default, undoing the BattleTop layer set after the hand drop.
					if( Field.Instance.m_FieldUI.IsFadeActive() == false )
					{
						//キャラ選択のグレー化を解除.
						for( int index = 0; index < target_player.CharacterCard.Count; ++index )
						{
							target_player.CharacterCard[ index ].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
						}
						m_State = STATE.END;
					}
				}
				break;

				//終了
				case STATE.END:
					// Update returns true only from END, and the state stays END until Stop or
					// Reset sets NONE.
					end = true;
					break;
			}

			return end;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override void Reset()
		{
			Stop();
		}
	}
}
