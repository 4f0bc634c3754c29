/*
 * Implements an activated main-phase skill for a card in the battle area as a polled state
 * machine: IsExecute arms it, Start sets FADE, and Update runs one step per call. The player first
 * discards a hand card through HandToDrop. Only if the hero passes IsFeatureSaiyajin with Color
 * "4" does the flow continue: up to two deck cards of level 0 or 1 with the target feature are
 * picked, battle-area cards are dropped while placement would exceed CHARA_PLACE_MAX, the picks
 * are placed, and the deck is shuffled and renumbered. Choices are logged into PlayLogInfo.Param
 * on the interactive path and replayed from it otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Skill_0117
{
	public class Activated : SkillBase 
	{
		/// <summary>
		/// Param slots: hand index at 3, deck count at 4 with indices at 5 and 6, drop count at 7
		/// with indices at 8 and 9. The two index slots of each kind match SELECT_NUM of 2.
		/// </summary>
		public enum SKILL_PARAM_0117
		{
			SELECT_HAND_INDEX			= 3,
			SELECT_DECK_NUM				= 4,
			SELECT_DECK_INDEX_1			= 5,
			SELECT_DECK_INDEX_2			= 6,
			SELECT_DROP_NUM				= 7,
			SELECT_DROP_INDEX_1			= 8,
			SELECT_DROP_INDEX_2			= 9
		}

		//【ステート】
		private enum STATE
		{
			NONE				= 0,
			FADE				,
			HAND_DROP			,
			DECK_SELECT			,
			DECK_SELECT_OUT		,
			BATTLE_DROP_CHECK	,
			BATTLE_DROP			,
			DECK_MOVE			,
			CONNECT_MOVE		,
			EXEC				,
		}
		private STATE				m_State;
		private int					m_ExecTurn;
		private StateInfo			m_StateInfo
;		
		/// <summary>
		/// Sizes m_SelectCard, m_MoveEnd and m_DropIndex and caps the deck pick at two.
		/// </summary>
		private const int 			SELECT_NUM	= 2;
		private int					m_SelectNum;
		private Card[]				m_SelectCard	= new Card[SELECT_NUM];
		private bool[]				m_MoveEnd		= new bool[SELECT_NUM];	
		private	BattleToDrop		m_BattleToDrop	= new BattleToDrop();
		private int					m_DropNum;
		private int					m_DropCnt;
		/// <summary>
		/// Replayed drop positions, indexed by m_DropCnt.
		/// </summary>
		private	int[]				m_DropIndex		= new int[SELECT_NUM];
		/// <summary>
		/// Runs the hand discard. Its m_SelectHandIndex is filled from the log before a replay, or
		/// written to the log after an interactive pick.
		/// </summary>
		private HandToDrop			m_HandToDrop	= new HandToDrop();
	
		//========================================================================
		// 生成
		//========================================================================
		public Activated()
		{
		}

		//========================================================================
		// 生成
		//========================================================================
		public static SkillBase Create()
		{
			return new Activated();
		}

		//========================================================================
		// スキルタイプを取得する
		//========================================================================
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		//========================================================================
		// スキルエフェクトを再生する
		//========================================================================
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(	EffectManager.EFFECT.SKILL_EXEC, 
											Card.gameObject,
											Card.GetCardEffectRot());
		}

		//========================================================================
		// スキルエフェクトを出しているか
		//========================================================================
		public override bool IsPlayEffect()
		{
			return false;
		}

		//========================================================================
		// 実行中か
		//========================================================================
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE )
			{
				return true;
			}
			return false;
		}
	
		//========================================================================
		// 実行可能か
		//========================================================================
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// When idle, requires the main phase, the owner's turn, this card in the CHARACTER
			// position and at least one hand card; passing records the turn.
			if( m_State == STATE.NONE )
			{
				if( state_info.Phase != StateInfo.PHASE.MAIN )
				{
					return SetReady(false);
				}
				if( !IsCurrentTurn( state_info, current_player ) )
				{
					return SetReady(false);
				}
				if( Info.Position != CardInfo.POSITION.CHARACTER )
				{
					return SetReady(false);
				}
				if( current_player.HandCard.Count <= 0 )
				{
					return SetReady(false);
				}
				m_ExecTurn = state_info.Turn;
				m_StateInfo	= state_info;
				return SetReady(true);
			}
	
			// While running, it reports not ready in the arming turn and returns true in later
			// turns.
			if( m_ExecTurn == state_info.Turn )
			{
				return SetReady(false);
			}
			return true;
		}
		
		//========================================================================
		// 実行
		//========================================================================
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE )
			{		
				for( int i = 0; i < SELECT_NUM; i++ )
				{
					
					m_MoveEnd[i] = false;
				}
				PlayLogInfo					= log;	
				m_State	= STATE.FADE;
				SetReady( false );
				// Resetting the count matters when the hero check fails: HAND_DROP then goes
				// straight to EXEC, whose loop must run zero times.
				m_SelectNum = 0;
				return true;
			}
			Stop();
			return false;
		}
		
		//========================================================================
		// 更新
		//========================================================================
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool			is_end			= false;
			switch( m_State )
			{
				case STATE.FADE:
				{
					// Paired with the FadeOut when the hand discard finishes.
					Field.Instance.m_FieldUI.FadeIn( 0.4f );

					bool is_player	= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					if( !is_player )
					{
						// On the replay path, the logged hand index is handed to HandToDrop before
						// its flow starts.
						m_HandToDrop.m_SelectHandIndex		= PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_HAND_INDEX];
					}
					
					m_HandToDrop.TargetType 				= HandToDrop.TARGET.NONE;

					// StartFlow gets the same interactive flag that this run uses everywhere else.
					m_HandToDrop.StartFlow( is_player );
					m_State	= STATE.HAND_DROP;	
				}break;

				case STATE.HAND_DROP:
				{
					if( m_HandToDrop.UpdateFlow( Info, current_player ) )
					{
						Field.Instance.m_FieldUI.FadeOut();
						// The deck pick only happens for a hero that passes IsFeatureSaiyajin with
						// Color "4"; both paths read the current hero here.
						if( CardTable.IsFeatureSaiyajin( current_player.HeroCard.FeatureID ) && current_player.HeroCard.Color == "4" ) 
						{
							if(PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ))
							{
								// The hand index is logged before the deck choice, and the whole
								// log is added later in DECK_MOVE.
								PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_HAND_INDEX]	= m_HandToDrop.m_SelectHandIndex;

								// 選択時のカード
								Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
								Field.Instance.m_SelectCardListFlow.TypeClear();
								Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
								Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_FEATURE );
								Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_IS_NOSKILL );
								Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_LEVEL_EQUAL );
								// Zero to two cards may be picked, limited to levels 0 and 1 and
								// to the feature ID added below.
								Field.Instance.m_SelectCardListFlow.MaxNum			= SELECT_NUM;
								Field.Instance.m_SelectCardListFlow.MinNum			= 0;
								Field.Instance.m_SelectCardListFlow.AddTargetLevel( 0 );
								Field.Instance.m_SelectCardListFlow.AddTargetLevel( 1 );
								Field.Instance.m_SelectCardListFlow.AddTargetFeatureID( "サイヤ人" );
								Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
								Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK );
								m_State = STATE.DECK_SELECT;
							}
							else
							{
								m_State = STATE.CONNECT_MOVE;		
							}
						}
						else
						{
							if(PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ))
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_HAND_INDEX]	= m_HandToDrop.m_SelectHandIndex;
								// Without the deck pick, the log is complete after the discard and
								// is added here; EXEC then ends at once because m_SelectNum is 0.
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
							m_State	= STATE.EXEC;
						}
					}
				}break;
			
				case STATE.DECK_SELECT:
				{
					// The clock counts for this player only while the deck choice is open.
					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
					}
					
					if( Field.Instance.m_SelectCardListFlow.Update() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						Field.Instance.m_SelectCardListFlow.Out( ()=>{
							// All count and index slots are reset to 0 and -1 first, so an unused
							// second slot stays -1 after a single pick or none.
							PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_DECK_NUM]	= 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_DECK_INDEX_1]= -1;
							PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_DECK_INDEX_2]= -1;				
							PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_DROP_NUM]	= 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_DROP_INDEX_1]= -1;
							PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_DROP_INDEX_2]= -1;
							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
							PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_DECK_NUM]	= m_SelectNum;
							for( int i = 0; i < m_SelectNum; i++ )
							{
								m_SelectCard[i]			= Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
								PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_DECK_INDEX_1 + i]	= m_SelectCard[i].Info.PosIndex;
							}
							// Overflow example: with CharacterCard.Count one below CHARA_PLACE_MAX
							// and two picks, 2 + (max - 1) - max = 1 drop is logged.
							if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_DROP_NUM]	= m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
							}
							
							m_DropCnt	= 0;
							m_State	= STATE.BATTLE_DROP_CHECK;
						} );
						
						// No case handles DECK_SELECT_OUT; the flow resumes at BATTLE_DROP_CHECK,
						// which the Out callback sets.
						m_State	= STATE.DECK_SELECT_OUT;
					}
				}break;
				
				case STATE.CONNECT_MOVE:
				{
					m_SelectNum		= PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_DECK_NUM];
					List<CardInfo>		deck			= current_player.Deck.GetCard( CardInfo.POSITION.DECK );
					for( int i = 0; i < m_SelectNum; i++ )
					{
						int		index 			= PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_DECK_INDEX_1 + i];
						// Logged deck PosIndex values index the current deck list, which relies on
						// DECK_MOVE's renumbering keeping PosIndex equal to list order.
						m_SelectCard[i]			= deck[index].Card;
						
					}
					for( int i = 0; i < PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_DROP_NUM]; i++ )
					{
						m_DropIndex[i]			= PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_DROP_INDEX_1 + i];
					}
					m_DropCnt	= 0;
					m_State	= STATE.BATTLE_DROP_CHECK;
				}
				break;

				case STATE.BATTLE_DROP_CHECK:
				{
					// Re-evaluated after each drop until the picks fit; each pass through
					// BATTLE_DROP handles one card.
					if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
					{
						m_DropNum = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
						if(PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ))		
						{
							m_BattleToDrop.StartFlow( true, 0, StateInfo.IsBattleChange );
						}
						else
						{
							// The replay uses the logged position for the m_DropCnt-th drop.
							m_BattleToDrop.StartFlow( false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange ) ;						
						}
						m_State	= STATE.BATTLE_DROP;	
					}
					else
					{
						m_State	= STATE.DECK_MOVE;	
					}
				}break;

				case STATE.BATTLE_DROP:
				{
					if( m_BattleToDrop.UpdateFlow( Info, current_player ) )
					{
						if(PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ))
						{
							// Recorded at SELECT_DROP_INDEX_1 + m_DropCnt, so the first drop lands
							// in slot 8 and the second in slot 9.
							PlayLogInfo.Param[(int)SKILL_PARAM_0117.SELECT_DROP_INDEX_1 + m_DropCnt]	= m_BattleToDrop.m_DropIndex;
						}
						m_DropCnt++;
						m_State	= STATE.BATTLE_DROP_CHECK;		
					}
				}break;

				case STATE.DECK_MOVE:
				{				
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					
					if(PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ))
					{
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					// Captured before the loop because AppendList grows CharacterCard on each
					// pass. With 2 characters and 2 picks, PosIndex is 2 and 3, and PosNum is 4
					// for both.
					int base_count = current_player.CharacterCard.Count;
					for( int i = 0; i < m_SelectNum; i++ )
					{
						m_SelectCard[i].Info.AddActionLog( Info, CardInfo.ACT_TYPE.PLACE_BATTLE );
						m_SelectCard[i].Info.SetState( CardInfo.STATE.CONTROL, false );
						m_SelectCard[i].Info.SetState( CardInfo.STATE.MOVE, true );
						m_SelectCard[i].Info.Position					= CardInfo.POSITION.CHARACTER;
						m_SelectCard[i].Info.PosIndex					= base_count + i;
						m_SelectCard[i].Info.PosNum						= base_count + m_SelectNum;

						// The second card starts 0.5 later than the first.
						float delay = i * 0.5f;

						m_SelectCard[i].SetDelay( delay );
						current_player.AppendList( 	current_player.CharacterCard,		m_SelectCard[i].Info );
					}
					
					// Deck-out is checked only when a card left the deck.
					if( m_SelectNum > 0 )
					{
						phase.CheckDeckOut( current_player, target_player );
					}

					// Shuffled even when nothing was picked; the renumbering below keeps PosIndex
					// equal to each card's list position.
					current_player.Deck.Shuffle();

					// デッキの位置合わせ
					List<CardInfo>		cur_dezi			= current_player.Deck.GetCard( CardInfo.POSITION.DECK );
					
					for( int i = 0; i < cur_dezi.Count; i++ )
					{
						cur_dezi[i].PosIndex				= i;
						cur_dezi[i].PosNum					= cur_dezi.Count;
						cur_dezi[i].SetState( CardInfo.STATE.MOVE, true );
						cur_dezi[i].SetState( CardInfo.STATE.CONTROL, false );
					}

					Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(true), Info.PlayerType );
					
							
					m_State = STATE.EXEC;
				}break;
				
				case STATE.EXEC:
				{
					bool		is_move	= false;
					// For each card, the aura and sound play once, as its move ends. The skill
					// ends when no card is moving, immediately if nothing was picked.
					for( int i = 0; i < m_SelectNum; i++ )
					{
						if( m_SelectCard[i].Info.IsState( CardInfo.STATE.MOVE ) )
						{
							is_move	= true;
						}
						else
						{
							if( m_MoveEnd[i] )
							{
								
							}
							else
							{
								EffectManager.Instance.Play(	EffectManager.EFFECT.AURA_BATTLE,
															m_SelectCard[i].gameObject,
															m_SelectCard[i].GetCardEffectRot());

								DSM.Play( "SE", "18_cardset" );
								m_MoveEnd[i]	= true;
							}
						}
					}

					if( !is_move )
					{
						is_end	= true;
					}
				}break;
			}

			return is_end;
		}

		//========================================================================
		// 停止
		//========================================================================
		public override void Stop()
		{
			// NONE lets IsExecute and Start accept the skill again; Reset reuses this.
			m_State = STATE.NONE;
		}
		
		//========================================================================
		// リセット
		//========================================================================
		public override void Reset()
		{
			Stop();		
		}
	}
}
