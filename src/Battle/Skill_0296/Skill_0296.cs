/*
 * Defines two skills for one card. Activated is a main-phase action run as a state machine, one
 * step per Update call: Start leaves NONE, FADE starts a hand discard, and then either the acting
 * player picks matching character cards from the deck or a replayed log supplies the picks. If the
 * picks would overflow the character area, battle cards are dropped first; the picks are then
 * placed and the deck is reshuffled. Every choice is written into PlayLogInfo.Param so the same
 * sequence can be replayed from the log. Evolution only configures DefaultEvolution with fixed
 * values.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Skill_0296
{
	public class Activated : SkillBase
	{
		/// <summary>
		/// Slots in PlayLogInfo.Param that hold this skill's choices. The _1/_2 entries are read as
		/// base + i, so each second entry must stay exactly one above its first.
		/// </summary>
		public enum SKILL_PARAM_0296
		{
			SELECT_HAND_INDEX = 3,			//デッキから選択したカードの捨て札手札の位置
			SELECT_DECK_NUM = 4,			//デッキから選択した枚数
			SELECT_DECK_INDEX_1 = 5,		//デッキから選択した位置
			SELECT_DECK_INDEX_2 = 6,		//デッキから選択した位置
			SELECT_DROP_NUM = 7,			//捨てたバトルカード
			SELECT_DROP_INDEX_1 = 8,		//捨てたバトルカード
			SELECT_DROP_INDEX_2 = 9,		//捨てたバトルカード
		}

		private const int		SELECT_NUM				= 1;												//選ぶ枚数
		private const string	TARGET_NAME				= "ドドリア";										//目標カード

		/// <summary>
		/// Update advances at most one state per call. DECK_SELECT_OUT has no case of its own and
		/// just waits until the SelectCardListFlow.Out callback moves the state to
		/// BATTLE_DROP_CHECK.
		/// </summary>
		private enum STATE
		{
			NONE,
			FADE,
			HAND_DROP,
			DECK_SELECT,
			DECK_SELECT_OUT,
			BATTLE_DROP_CHECK,
			BATTLE_DROP,
			DECK_MOVE,
			CONNECT_MOVE,
			EXEC,
		}

		private STATE							m_State						= STATE.NONE;
		/// <summary>
		/// Turn on which IsExecute armed the skill; while the skill is running, IsExecute reports
		/// not ready on that same turn.
		/// </summary>
		private int								m_ExecTurn					= 0;
		private StateInfo						m_StateInfo					= null;

		private Card[]							m_SelectCard				= new Card[SELECT_NUM];
		private int								m_SelectNum					= 0;
		private int								m_DropNum					= 0;								//バトルカードトドロップ数
		private int								m_DropCnt					= 0;								//バトルカードをドロップした枚数
		/// <summary>
		/// Per-card flags so the landing aura and sound in EXEC play once per card; Start clears
		/// them.
		/// </summary>
		private bool[]							m_MoveEnd					= new bool[SELECT_NUM];
		private int[]							m_DropIndex					= new int[SELECT_NUM];
		private BattleToDrop					m_BattleToDrop				= new BattleToDrop();
		private HandToDrop						m_HandToDrop				= new HandToDrop();

		public static SkillBase Create()
		{
			return new Activated();
		}

		//自分のスキルタイプを渡す
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		/*
		 * 効果のエフェクトを再生するかどうか
		 */
		public override bool IsPlayEffect()
		{
			return ( false );
		}

		/*
		 * 実行中かどうか
		 */
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE ) { return ( true ); }

			return ( false );
		}

		/*
		 * 実行できるかどうか
		 */
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// From NONE the skill is offered only in the main phase of its owner's turn, with the
			// card in the HERO position and at least one hand card to discard. Any failed check
			// returns SetReady(false).
			if( m_State			== STATE.NONE )
			{
				if( IsEnableSkill( current_player, target_player ) == false )
				{
					return ( SetReady( false ) );
				}

				if( state_info.Phase != StateInfo.PHASE.MAIN )					{ return ( SetReady( false ) ); }
				if( IsCurrentTurn( state_info, current_player ) == false )		{ return ( SetReady( false ) ); }
				if( Info.Position != CardInfo.POSITION.HERO )					{ return ( SetReady( false ) ); }
				if( current_player.HandCard.Count	< 1 )						{ return ( SetReady( false ) ); }

				m_ExecTurn		= state_info.Turn;
				m_StateInfo		= state_info;

				return ( SetReady( true ) );
			}

			// Once started, the skill reports not ready on the turn it was armed and true on any
			// later turn.
			if( m_ExecTurn		== state_info.Turn )							{ return ( SetReady( false ) ); }

			return ( true );
		}

		/*
		 * スキル発動開始
		 */
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// A second Start while the skill is already running stops it instead of restarting,
			// and returns false.
			if( m_State			== STATE.NONE )
			{
				for( int i=0; i<SELECT_NUM; i++ ) { m_MoveEnd[i]		= false; }

				PlayLogInfo		= log;

				m_State			= STATE.FADE;

				SetReady( false );

				return ( true );
			}

			Stop();
			return ( false );
		}

		/*
		 * スキル発動更新
		 */
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool	ret				= false;

			switch( m_State )
			{
				case STATE.FADE:
					Field.Instance.m_FieldUI.FadeIn( 0.4f );

					// When replaying someone else's log, the discarded hand index is taken from
					// the log rather than chosen by a player.
					bool	is_self		= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

					if( is_self == false )
					{
						m_HandToDrop.m_SelectHandIndex	= PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_HAND_INDEX ];
					}

					m_HandToDrop.TargetType		= HandToDrop.TARGET.NONE;
					m_HandToDrop.StartFlow( is_self );

					m_State				= STATE.HAND_DROP;

					break;

				case STATE.HAND_DROP:
					// After the discard, the acting player logs the hand index and opens the deck
					// picker for 0 to SELECT_NUM characters matching TARGET_NAME. A replay skips
					// the picker and goes straight to CONNECT_MOVE.
					if( m_HandToDrop.UpdateFlow( Info, current_player ) )
					{
						Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_HAND_INDEX ]	= m_HandToDrop.m_SelectHandIndex;

							Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
							Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

							Field.Instance.m_SelectCardListFlow.TypeClear();
							Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
							Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_CHARA );
							Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_IS_NOSKILL );

							Field.Instance.m_SelectCardListFlow.MaxNum			= SELECT_NUM;
							Field.Instance.m_SelectCardListFlow.MinNum			= 0;
							Field.Instance.m_SelectCardListFlow.AddTargetCharaID( TARGET_NAME, 1 );

							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );
							Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK );

							m_State				= STATE.DECK_SELECT;
						}
						else
						{
							m_State				= STATE.CONNECT_MOVE;
						}
					}
					break;

				case STATE.DECK_SELECT:
					// The owner's clock runs only while the deck picker is open and is stopped
					// once the picker finishes.
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					if( Field.Instance.m_SelectCardListFlow.Update() )
					{
						ChessClock.Instance.StopTime();
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

						Field.Instance.m_SelectCardListFlow.Out(
							delegate()
							{
								// Every choice slot is reset to 0 or -1 before being filled, so a
								// log with fewer picks or no drops carries no stale values.
								PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_DECK_NUM ]		= 0;
								PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_DECK_INDEX_1 ]	= -1;
								PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_DECK_INDEX_2 ]	= -1;
								PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_DROP_NUM ]		= 0;
								PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_DROP_INDEX_1 ]	= -1;
								PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_DROP_INDEX_2 ]	= -1;


								m_SelectNum				= Field.Instance.m_SelectCardListFlow.GetSelectNum();
								PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_DECK_NUM ]		= m_SelectNum;

								for( int i=0; i<m_SelectNum; i++ )
								{
									m_SelectCard[i]						= Field.Instance.m_SelectCardListFlow.GetSelectCard(i);

									// The deck PosIndex is logged before DECK_MOVE shuffles the
									// deck. This lets CONNECT_MOVE find the same card in the deck
									// list during replay.
									PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_DECK_INDEX_1+i ]	= m_SelectCard[i].Info.PosIndex;
								}

								// Example with a cap of 5: five characters on the field plus one
								// pick gives 1 + 5 - 5 = 1 drop logged.
								if( ( m_SelectNum + current_player.CharacterCard.Count ) > Defines.CHARA_PLACE_MAX )
								{
									PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_DROP_NUM ]	= ( m_SelectNum + current_player.CharacterCard.Count ) - Defines.CHARA_PLACE_MAX;
								}

								m_DropCnt			= 0;
								m_State				= STATE.BATTLE_DROP_CHECK;
							}
						);

						m_State				= STATE.DECK_SELECT_OUT;
					}
					break;

				case STATE.CONNECT_MOVE:
					// Replay path. Picks are resolved by their position in the current deck list,
					// so the deck order must match the order the acting player saw.
					m_SelectNum						= PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_DECK_NUM ];

					List < CardInfo >	list		= current_player.Deck.GetCard( CardInfo.POSITION.DECK );
					for( int i=0; i<m_SelectNum; i++ )
					{
						int		index				= PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_DECK_INDEX_1+i ];

						m_SelectCard[i]				= list[ index ].Card;
					}

					for( int i=0; i<PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_DROP_NUM ]; i++ )
					{
						m_DropIndex[i]				= PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_DROP_INDEX_1+i ];
					}

					m_DropCnt						= 0;
					m_State							= STATE.BATTLE_DROP_CHECK;

					break;

				// Rechecked after every drop: the drop flow restarts until the picks plus the
				// current characters fit within CHARA_PLACE_MAX. In replay, the logged indexes are
				// used in m_DropCnt order.
				case STATE.BATTLE_DROP_CHECK:
					if( ( m_SelectNum + current_player.CharacterCard.Count ) > Defines.CHARA_PLACE_MAX )
					{
						m_DropNum				= ( m_SelectNum + current_player.CharacterCard.Count ) - Defines.CHARA_PLACE_MAX;

						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							m_BattleToDrop.StartFlow( true, 0, StateInfo.IsBattleChange, false, false );
						}
						else
						{
							m_BattleToDrop.StartFlow( false, m_DropIndex[ m_DropCnt ], StateInfo.IsBattleChange, false, false );
						}

						m_State					= STATE.BATTLE_DROP;
					}
					else
					{
						m_State					= STATE.DECK_MOVE;
					}
					break;

				case STATE.BATTLE_DROP:
					if( m_BattleToDrop.UpdateFlow( Info, current_player ) )
					{
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							// Each drop index is logged at DROP_INDEX_1 + m_DropCnt so a replay
							// repeats the drops in the same order.
							PlayLogInfo.Param[ (int)SKILL_PARAM_0296.SELECT_DROP_INDEX_1+m_DropCnt ]	= m_BattleToDrop.m_DropIndex;
						}

						m_DropCnt++;
						m_State						= STATE.BATTLE_DROP_CHECK;
					}
					break;

				case STATE.DECK_MOVE:
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						// The log is added only here, after every choice is known; replays never
						// add it again.
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					// Each pick is appended to the character area. Its animation delay grows by
					// half a second per index, so the first card moves at 0 and a second would
					// move at 0.5.
					for( int i=0; i<m_SelectNum; i++ )
					{
						m_SelectCard[i].Info.AddActionLog( Info, CardInfo.ACT_TYPE.PLACE_BATTLE );

						m_SelectCard[i].Info.SetState( CardInfo.STATE.CONTROL, false );
						m_SelectCard[i].Info.SetState( CardInfo.STATE.MOVE, true );
						m_SelectCard[i].Info.Position		= CardInfo.POSITION.CHARACTER;
						m_SelectCard[i].Info.PosIndex		= current_player.CharacterCard.Count + i;
						m_SelectCard[i].Info.PosNum			= current_player.CharacterCard.Count + m_SelectNum;

						float	delay		= ( i*0.5f );
						m_SelectCard[i].SetDelay( delay );

						current_player.AppendList( current_player.CharacterCard, m_SelectCard[i].Info );
					}

					// Deck-out is checked only when at least one card actually left the deck.
					if( m_SelectNum > 0 )
					{
						phase.CheckDeckOut( current_player, target_player );
					}

					//山札にあるカードの情報を更新する
					current_player.Deck.Shuffle();

					// After the shuffle every remaining deck card is renumbered 0 to Count-1,
					// given PosNum Count and flagged to move, so positions follow the new order.
					List< CardInfo >	deck_list		= current_player.Deck.GetCard( CardInfo.POSITION.DECK );
					for( int i=0; i<deck_list.Count; i++ )
					{
						deck_list[i].PosIndex		= i;
						deck_list[i].PosNum			= deck_list.Count;
						deck_list[i].SetState( CardInfo.STATE.MOVE, true );

						deck_list[i].SetState( CardInfo.STATE.CONTROL, false );
					}

					Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum( true ), Info.PlayerType );

					m_State				= STATE.EXEC;
					break;

				case STATE.EXEC:
					bool	is_moving			= false;
					// Finishes only when no selected card is still in MOVE; with zero picks it
					// returns true on its first call.
					for( int i=0; i<m_SelectNum; i++ )
					{
						if( m_SelectCard[i].Info.IsState( CardInfo.STATE.MOVE ) )
						{
							is_moving				= true;
						}
						else if( m_MoveEnd[i] == false )
						{
							EffectManager.Instance.Play( EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot() );

							//SE
							DSM.Play( "SE", "18_cardset" );

							m_MoveEnd[i]		= true;
						}
					}

					if( is_moving == false )
					{
						ret					= true;
					}

					break;
			}

			return ( ret );
		}

		public override void Stop()
		{
			// Stop only returns the state to NONE.
			m_State		= STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}
	}
	
	//--------------------------------

	public class Evolution : DefaultEvolution
	{
		private const int		DRAW_NUM				= 0;			//引く枚数
		private const int		LIFE_BORDER				= 4;			//対象とするライフの上限値

		/// <summary>
		/// Passes a life border of 4, zero cards to draw and the HAND type to DefaultEvolution;
		/// Evolution adds nothing beyond these values.
		/// </summary>
		public static SkillBase Create()
		{
			Evolution			obj		= new Evolution();

			obj.SetParam( LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND );

			return ( obj );
		}
	}
}
