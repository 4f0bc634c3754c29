/*
 * Implements an activated main-phase skill as a state machine that the caller polls. IsExecute
 * arms it and records the turn, Start moves it from NONE to FADE, and each Update call advances at
 * most one step until it returns true. Update first has exactly three energy cards dropped. It
 * then opens a HEAD_DRAW selection of HEAD_DRAW_NUM deck cards to pick at most one, drops
 * battle-area characters while the pick would exceed CHARA_PLACE_MAX, places the pick, and
 * shuffles and renumbers the deck. Choices are written into PlayLogInfo.Param on the interactive
 * path and read back from it on the CONNECT path, so the replay repeats the same moves.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Skill_0116
{
	public class Activated : SkillBase 
	{

		/// <summary>
		/// Slots of PlayLogInfo.Param this skill uses. The three energy index slots 6 to 8 match
		/// NEED_ENERGY_NUM, and the single deck and drop index slots match SELECT_NUM of 1.
		/// </summary>
		public enum SKILL_PARAM_0116
		{
			SELECT_DECK_NUM					= 3,
			SELECT_DECK_INDEX				= 4,
			SELECT_ENERGY_NUM				= 5,
			SELECT_ENERGY_INDEX_1			= 6,
			SELECT_ENERGY_INDEX_2			= 7,
			SELECT_ENERGY_INDEX_3			= 8,
			SELECT_DROP_NUM					= 9,
			SELECT_DROP_INDEX				= 10
		}

		//【ステート】
		private enum STATE
		{
			NONE			= 0,
			FADE			,
			ENERGY_SELECT	,
			ENERGY_DROP		,
			ENERGY_SELECT_CONNECT,
			ENERGY_DROP_CONNECT	,
			DECK_SELECT		,
			/// <summary>
			/// No case in Update handles DECK_SELECT_OUT; it only holds the flow while the Out
			/// callback is pending.
			/// </summary>
			DECK_SELECT_OUT	,
			BATTLE_DROP_CHECK,
			BATTLE_DROP		,
			DECK_MOVE		,
			CONNECT_MOVE	,
			EXEC			,
		}
		/// <summary>
		/// NONE means idle; any other value makes IsRunning true and sends IsExecute down its
		/// running branch.
		/// </summary>
		private STATE				m_State;
		/// <summary>
		/// The turn recorded when IsExecute last passed; while running, IsExecute compares it with
		/// the current turn.
		/// </summary>
		private int					m_ExecTurn;
		private StateInfo			m_StateInfo
;
		/// <summary>
		/// Upper bound of the deck pick. It also sizes m_SelectCard, m_MoveEnd and m_DropIndex, so
		/// raising it needs matching Param slots.
		/// </summary>
		private const int 			SELECT_NUM = 1;
		private int					m_SelectNum;
		protected int				m_SelectNumEnergy;
		protected Card[]			m_SelectCard = new Card[SELECT_NUM];
		/// <summary>
		/// Keeps only the last energy card of a loop, because each iteration overwrites it;
		/// ENERGY_DROP_CONNECT waits on that card alone.
		/// </summary>
		protected Card				m_SelectCardEnergy;
		/// <summary>
		/// One flag per selected card, set once its arrival effect has played; Start clears the
		/// flags so the effect fires once per run.
		/// </summary>
		private bool[]				m_MoveEnd	= new bool[SELECT_NUM];	
		private int					m_DropNum;
		/// <summary>
		/// Counts finished battle-area drops and indexes both m_DropIndex and the SELECT_DROP_INDEX
		/// slots.
		/// </summary>
		private int					m_DropCnt;
		private	const	int			HEAD_DRAW_NUM = 3;
		private const 	int			NEED_ENERGY_NUM = 3;
		/// <summary>
		/// Drop positions read from the log on the CONNECT path, consumed one per BATTLE_DROP_CHECK
		/// pass.
		/// </summary>
		private	int[]				m_DropIndex = new int[SELECT_NUM];

		private	BattleToDrop	m_BattleToDrop = new BattleToDrop();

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
			// When idle, every check must pass: the skill is enabled, the phase is main, it is the
			// owner's turn, this card is in the HERO position, and there are at least
			// NEED_ENERGY_NUM energy cards. For example, 2 energy cards fail and 3 pass. Passing
			// stores the turn and state info, and every result goes through SetReady.
			if( m_State == STATE.NONE )
			{
				if( !IsEnableSkill( current_player, target_player ) )
				{
					return SetReady(false);
				}
				if( state_info.Phase != StateInfo.PHASE.MAIN )
				{
					return SetReady(false);
				}
				if( !IsCurrentTurn( state_info, current_player ) )
				{
					return SetReady(false);
				}
				if( Info.Position != CardInfo.POSITION.HERO )
				{
					return SetReady(false);
				}
				if( current_player.EnergyCard.Count < NEED_ENERGY_NUM )
				{
					return SetReady(false);
				}
				m_ExecTurn = state_info.Turn;
				m_StateInfo	= state_info;
				return SetReady(true);
			}
	
			// Once running, it reports not ready during the turn it was armed in, and returns true
			// in any later turn without calling SetReady.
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
			// Only an idle skill starts; a call while running stops it and returns false instead.
			if( m_State == STATE.NONE )
			{		
				for( int i = 0; i < SELECT_NUM; i++ )
				{
					
					m_MoveEnd[i] = false;
				}
				// The log held here is both the source of replayed choices and the record the
				// interactive path fills in.
				PlayLogInfo					= log;	
				m_State	= STATE.FADE;
				SetReady( false );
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
			// Returns true only from EXEC, once no placed card is still moving.
			bool			is_end			= false;
			switch( m_State )
			{
				case STATE.FADE:
				{
					
					// IsPlayPlayerLog picks the path for the whole run: true opens the selection
					// UI, false replays the choices from PlayLogInfo.Param.
					if(PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ))		
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
						// 選択時のカード
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Drop" ) );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
						Field.Instance.m_SelectCardListFlow.TypeClear();
						// NUM_NEED with NeedNum of 3 requires exactly three energy cards to be
						// picked before the selection can finish.
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
						Field.Instance.m_SelectCardListFlow.NeedNum		= NEED_ENERGY_NUM;
						Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY );
						Field.Instance.m_HandScrollList.End();
						m_State = STATE.ENERGY_SELECT;
					}
					else
					{
						m_State = STATE.ENERGY_SELECT_CONNECT;
					}
				}break;

				case STATE.ENERGY_SELECT:
				{
					if( Field.Instance.m_SelectCardListFlow.Update() )
					{						
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
						// The state changes only inside the OutDrop callback; until the callback
						// runs, Update remains in ENERGY_SELECT.
						Field.Instance.m_SelectCardListFlow.OutDrop( ()=>{
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							{
								// The count and each selected card's index are logged at
								// SELECT_ENERGY_INDEX_1 + i, so three picks fill slots 6, 7 and 8.
								m_SelectNumEnergy 					= Field.Instance.m_SelectCardListFlow.GetSelectNum();
								PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_ENERGY_NUM]	= m_SelectNumEnergy;
								for( int i = 0; i < m_SelectNumEnergy; i++ )
								{
									m_SelectCardEnergy			= Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
									PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_ENERGY_INDEX_1 + i]	= Field.Instance.m_SelectCardListFlow.GetSelectCardIndex( i );
								}
							}
							m_State	= STATE.ENERGY_DROP;
						} );
					}
				}break;

				case STATE.ENERGY_SELECT_CONNECT:
				{
					// Replays the energy drop from the log. No card is removed from EnergyCard
					// inside this loop, so each logged index still points into the unchanged list.
					m_SelectNumEnergy		= PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_ENERGY_NUM];
					for( int i = 0; i < m_SelectNumEnergy; i++ )
					{
						int		index 										= PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_ENERGY_INDEX_1 + i];
						m_SelectCardEnergy									= current_player.EnergyCard[index].Card;
						m_SelectCardEnergy.Info.Position					= CardInfo.POSITION.DROP;
						// Drop positions continue after the current drop pile: with 5 cards
						// already there, the three cards get PosIndex 5, 6 and 7.
						m_SelectCardEnergy.Info.PosIndex					= current_player.DropCard.Count + i;
						m_SelectCardEnergy.Info.SetState( CardInfo.STATE.CONTROL, false );
						m_SelectCardEnergy.Info.SetState( CardInfo.STATE.HIDE, false );
						m_SelectCardEnergy.Info.SetState( CardInfo.STATE.MOVE, true );

					}
					m_State	= STATE.ENERGY_DROP_CONNECT;
				}
				break;

				case STATE.ENERGY_DROP_CONNECT:
				{
					// Waits only until the last card taken in the loop stops moving.
					if( m_SelectCardEnergy.Info.IsState( CardInfo.STATE.MOVE ) )
					{
						break;
					}
					m_State	= STATE.ENERGY_DROP;
				}
				break;

				case STATE.ENERGY_DROP:
				{
					// AppendList and TrimList are given the drop and energy lists with the DROP
					// and ENERGY positions. Afterwards the energy and drop counters in the UI are
					// refreshed from the lists' new sizes.
					int add_num	= current_player.AppendList(	current_player.DropCard, 
																current_player.EnergyCard, CardInfo.POSITION.DROP );
					int del_num	= current_player.TrimList(		current_player.EnergyCard, CardInfo.POSITION.ENERGY );
					Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, Info.PlayerType );

					Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );

					if(PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ))		
					{
						// 選択時のカード
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
						Field.Instance.m_SelectCardListFlow.TypeClear();
						// The deck pick allows zero or one card (MinNum 0, MaxNum SELECT_NUM) from
						// HEAD_DRAW_NUM deck cards, limited to the feature ID added below. Picking
						// none is valid and leaves nothing to place later.
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_FEATURE );
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.HEAD_DRAW );
						Field.Instance.m_SelectCardListFlow.HeadDrawNum		= HEAD_DRAW_NUM;
						Field.Instance.m_SelectCardListFlow.MaxNum			= SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.MinNum			= 0;
						Field.Instance.m_SelectCardListFlow.AddTargetFeatureID( "サイヤ人" );
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
						Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK );
						m_State = STATE.DECK_SELECT;
					}
					else
					{
						// On the replay path no deck UI opens; CONNECT_MOVE rebuilds the pick from
						// the log.
						m_State = STATE.CONNECT_MOVE;		
					}
				}break;

				case STATE.DECK_SELECT:
				{
					// The chess clock counts for this player only while the deck choice is open,
					// and it is stopped once the selection finishes.
					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
					}
					
					if( Field.Instance.m_SelectCardListFlow.Update() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );	
						Field.Instance.m_SelectCardListFlow.Out( ()=>{
							// Defaults of count 0 and index -1 are written first, so an empty pick
							// still leaves every slot set.
							PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_DECK_NUM]	= 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_DECK_INDEX]	= -1;				
							PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_DROP_NUM]	= 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_DROP_INDEX]	= -1;
							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
							PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_DECK_NUM]	= m_SelectNum;
							for( int i = 0; i < m_SelectNum; i++ )
							{
								m_SelectCard[i]			= Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
								// The card's deck PosIndex is logged. CONNECT_MOVE uses it as a
								// position in the deck list, which relies on PosIndex matching
								// list order, as DECK_MOVE's renumbering keeps it.
								PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_DECK_INDEX + i]	= m_SelectCard[i].Info.PosIndex;
							}
							// Overflow example: with CharacterCard.Count already at
							// CHARA_PLACE_MAX and one card picked, 1 + max - max = 1 drop is
							// logged.
							if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_DROP_NUM]	= m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
							}

							m_DropCnt	= 0;
							m_State	= STATE.BATTLE_DROP_CHECK;
						} );	
						
						// Assigned after Out is called; the flow continues at BATTLE_DROP_CHECK,
						// which the Out callback sets.
						m_State	= STATE.DECK_SELECT_OUT;
					}
				}break;
				
				case STATE.CONNECT_MOVE:
				{
					m_SelectNum		= PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_DECK_NUM];
					List<CardInfo>		deck			= current_player.Deck.GetCard( CardInfo.POSITION.DECK );
					for( int i = 0; i < m_SelectNum; i++ )
					{
						int		index 			= PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_DECK_INDEX + i];
						// Logged PosIndex values are used directly as positions in the current
						// deck list.
						m_SelectCard[i]			= deck[index].Card;
						
					}
					// Loads as many drop positions as SELECT_DROP_NUM records; m_DropIndex holds
					// SELECT_NUM entries.
					for( int i = 0; i < PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_DROP_NUM]; i++ )
					{
						m_DropIndex[i]			= PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_DROP_INDEX + i];
					}
					m_DropCnt	= 0;
					m_State	= STATE.BATTLE_DROP_CHECK;
				}
				break;

				case STATE.BATTLE_DROP_CHECK:
				{
					// Re-checked after every drop, so the loop through BATTLE_DROP continues until
					// the picked cards fit beside the existing characters. With no overflow, the
					// flow goes straight to DECK_MOVE.
					if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
					{
						m_DropNum = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
						if(PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ))		
						{
							// Interactive drops start with index 0, while replayed drops pass the
							// logged position for this round.
							m_BattleToDrop.StartFlow( true, 0, StateInfo.IsBattleChange );
						}
						else
						{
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
							// The chosen position goes to SELECT_DROP_INDEX + m_DropCnt before the
							// counter advances, matching the order in which CONNECT_MOVE reads it
							// back.
							PlayLogInfo.Param[(int)SKILL_PARAM_0116.SELECT_DROP_INDEX + m_DropCnt]	= m_BattleToDrop.m_DropIndex;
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
						// The log is added once here, after every choice, including the drops, has
						// been recorded in Param.
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					for( int i = 0; i < m_SelectNum; i++ )
					{
						m_SelectCard[i].Info.AddActionLog( Info, CardInfo.ACT_TYPE.PLACE_BATTLE );
						m_SelectCard[i].Info.SetState( CardInfo.STATE.CONTROL, false );
						m_SelectCard[i].Info.SetState( CardInfo.STATE.MOVE, true );
						m_SelectCard[i].Info.Position					= CardInfo.POSITION.CHARACTER;
						// New positions follow the existing characters, and PosNum is the total
						// after placement. For example, 3 characters and 1 pick give PosIndex 3
						// and PosNum 4.
						m_SelectCard[i].Info.PosIndex					= current_player.CharacterCard.Count + i;
						m_SelectCard[i].Info.PosNum						= current_player.CharacterCard.Count + m_SelectNum;

						// Staggers arrivals by 0.5 per card: the first at 0, the next at 0.5.
						float delay = i * 0.5f;

						m_SelectCard[i].SetDelay( delay );
						current_player.AppendList( 	current_player.CharacterCard,		m_SelectCard[i].Info );
					}
					
					// Deck-out is checked only when a card actually left the deck.
					if( m_SelectNum > 0 )
					{
						phase.CheckDeckOut( current_player, target_player );
					}

					// The deck is shuffled even when nothing was picked.
					current_player.Deck.Shuffle();

					// デッキの位置合わせ
					List<CardInfo>		cur_dezi			= current_player.Deck.GetCard( CardInfo.POSITION.DECK );
					
					// After the shuffle, every deck card is renumbered 0 to Count-1, given PosNum
					// Count and set moving so the view follows. Later logged PosIndex values
					// depend on this numbering.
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
					// For each card, the aura effect and sound play once, when its move first
					// ends. The skill ends only when no selected card is moving; with no pick the
					// loop is empty and the first EXEC call ends it.
					bool		is_move	= false;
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
			// Returning to NONE is what lets IsExecute and Start accept the skill again; Reset
			// does the same.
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
