/*
 * Runs a main-phase activated skill as a state machine that Update advances once per call. When
 * the card is at the hero position on its owner's turn and the hand is not empty, the skill first
 * runs a hand-to-drop flow. It then lets the local player choose zero or one filtered card from
 * the drop area; a remote use is rebuilt from the play-log slots instead. If placing the chosen
 * card would exceed CHARA_PLACE_MAX, battle-to-drop flows run one at a time until it fits, and
 * their indices are logged or replayed. Finally, the chosen cards move onto the character field,
 * and Update ends after each has finished moving and played its aura effect.
 */
using UnityEngine;
using System;

namespace Battle.Skill_0511
{
	public class Activated_Main : SkillBase
	{
		/// <summary>
		/// Number of hand cards the skill needs before it can be used.
		/// </summary>
		private const int DROP_NUM			= 1;
		private const int SELECT_NUM		= 1;
		private const int LEVEL_BORDER		= 1;

		/// <summary>
		/// Play-log parameter slots; the drop-index slots start at 7 and are indexed by m_DropCnt.
		/// </summary>
		public enum SKILL_PARAM_0511
		{
			SELECT_HAND_INDEX	= 3,
			SELECT_CHARACTER_NUM = 4,
			SELECT_CHARACTER_INDEX = 5,
			SELECT_DROP_NUM = 6,
			SELECT_DROP_INDEX = 7,
		}

		private enum STATE
		{
			NONE,

			FADE,
			HAND_DROP,
			SELECT,
			SELECT_OUT,
			CONNECT_MOVE,
			BATTLE_DROP_CHECK,
			BATTLE_DROP,
			DROP_MOVE,
			EXEC,

		}
		private STATE				m_State;
		/// <summary>
		/// The turn in which the skill became ready; while it is running, IsExecute reports not
		/// ready in that same turn.
		/// </summary>
		private int					m_ExecTurn;

		
		private int					m_SelectNum;
		/// <summary>
		/// Both arrays are sized to SELECT_NUM; m_MoveEnd is cleared in Start so that each card's
		/// arrival effect plays once per use.
		/// </summary>
		private Card[]				m_SelectCard	= new Card[SELECT_NUM];
		private bool[]				m_MoveEnd		= new bool[SELECT_NUM];

		private int					m_DropNum;
		private int					m_DropCnt;
		/// <summary>
		/// Battle-drop indices read from the log in CONNECT_MOVE for replay.
		/// </summary>
		private int[]				m_DropIndex		= new int[SELECT_NUM];

		private HandToDrop			m_HandToDrop	= new HandToDrop();
		private BattleToDrop		m_BattleToDrop	= new BattleToDrop();

		//--------------------------------------------------------
		// C o n s t r u c t o r
		//--------------------------------------------------------
		public Activated_Main() : base()
		{
		}
		// スキルインスタンスの作成
		public static SkillBase Create()
		{
			return ( new Activated_Main() );
		}

		// スキルの種類を返す
		public override SKILL_TYPE GetSkillType()
		{
			return ( SKILL_TYPE.ACTIVATED_MAIN );
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play
			(
				EffectManager.EFFECT.SKILL_EXEC,
				Card.gameObject,
				Card.GetCardEffectRot()
			);
		}

		//--------------------------------------------------------
		// エフェクトを発生しているか
		//--------------------------------------------------------
		public override bool IsPlayEffect()
		{
			return ( m_State == STATE.FADE );
		}
	
		// スキルを発動中か
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE )
			{
				return ( true );
			}
			return ( false );
		}

		// スキルを発動できるか
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				if( ! IsEnableSkill( current_player, target_player ) )
				{
					return ( SetReady( false ) );
				}

				if( state_info.Phase != StateInfo.PHASE.MAIN )
				{
					return ( SetReady( false ) );
				}

				if( ! IsCurrentTurn( state_info, current_player ) )
				{
					return ( SetReady( false ) );
				}

				if( Info.Position != CardInfo.POSITION.HERO )
				{
					return ( SetReady( false ) );
				}

				if( current_player.HandCard.Count < DROP_NUM )
				{
					return ( SetReady( false ) );
				}

				m_ExecTurn = state_info.Turn;

				return ( SetReady( true ) );
			}
			else
			{
				// Once the skill is running, it stays not ready in the turn it was started and
				// reports true in any later turn.
				if( m_ExecTurn == state_info.Turn )
				{
					return ( SetReady( false ) );
				}
			}
			return( true );
		}

		// スキルの開始
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE )
			{
				for( int i=0; i< SELECT_NUM; i++ )
				{
					m_MoveEnd[i]		= false;
				}
				PlayLogInfo				= log;
				m_State					= STATE.FADE;

				SetReady( false );

				return( true );
			}

			Stop();
			return( false );
		}
		
		// スキル更新
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool				is_end = false;

			switch( m_State )
			{
			case STATE.FADE:

				bool	play_player = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
				if( !play_player )
				{
					// On replay, the hand index the local player logged is handed to the flow
					// before it starts.
					m_HandToDrop.m_SelectHandIndex	= PlayLogInfo.Param[(int)SKILL_PARAM_0511.SELECT_HAND_INDEX];
				}
				m_HandToDrop.TargetType			= Battle.HandToDrop.TARGET.NONE;

				Field.Instance.m_FieldUI.FadeIn( 0.4f );
				m_HandToDrop.StartFlow( play_player );
				m_State				= STATE.HAND_DROP;			
				break;

			case STATE.HAND_DROP:
				if( m_HandToDrop.UpdateFlow( Info, current_player ) )
				{
					Field.Instance.m_FieldUI.FadeOut( null, 0f );

					bool play_player2 = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					if( play_player2 )
					{
						// The chosen hand index is logged before the drop selection opens, so both
						// choices go into the single log that DROP_MOVE saves.
						PlayLogInfo.Param[(int)SKILL_PARAM_0511.SELECT_HAND_INDEX]	= m_HandToDrop.m_SelectHandIndex;

						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

						Field.Instance.m_SelectCardListFlow.TypeClear();
						// Selection from the drop area allows 0 to SELECT_NUM cards and is
						// filtered by colour, level border and the no-skill target type.
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_COLOR );
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_LEVEL );
					    Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_IS_NOSKILL );
						Field.Instance.m_SelectCardListFlow.MaxNum			= SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.MinNum			= 0;
						Field.Instance.m_SelectCardListFlow.AddTargetColor( "4" );
						Field.Instance.m_SelectCardListFlow.TargetLevelBorder	= LEVEL_BORDER;
						Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.DROP, null );
						Field.Instance.m_HandScrollList.End();

						m_State				= STATE.SELECT;
					}
					else
					{
						// Remote uses skip the interactive selection and take their choices from
						// the log in CONNECT_MOVE.
						m_State				= STATE.CONNECT_MOVE;
					}
				}
				break;

			case STATE.SELECT:
				// The chess clock runs only while the player is choosing, and it is stopped as
				// soon as the selection ends.
				if( ChessClock.Instance.IsStop() )
				{
					ChessClock.Instance.CountStart( Info.PlayerType );
  				}
				if( Field.Instance.m_SelectCardListFlow.Update() )
				{
					ChessClock.Instance.StopTime();

					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

					Field.Instance.m_SelectCardListFlow.Out( delegate()
					{
				    //------------------------------------------------
				    // ログ保存
				    PlayLogInfo.Param[(int)SKILL_PARAM_0511.SELECT_CHARACTER_NUM] = 0;
				    for( int i = 0; i < SELECT_NUM; i++ )
				    {
 				        // Index slots are set to -1 first, so choosing no card leaves no stale
 				        // index in the log.
 				        PlayLogInfo.Param[(int)SKILL_PARAM_0511.SELECT_CHARACTER_INDEX + i] = -1;
 				    }

				    m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
						PlayLogInfo.Param[(int)SKILL_PARAM_0511.SELECT_CHARACTER_NUM] = m_SelectNum;

					    for( int i=0; i<m_SelectNum; i++ )
					    {
						    m_SelectCard[i]				= Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
						    PlayLogInfo.Param[(int)SKILL_PARAM_0511.SELECT_CHARACTER_INDEX + i] = m_SelectCard[i].Info.PosIndex;
					    }

					    // The overflow is logged here; with one card chosen and the field already
					    // at CHARA_PLACE_MAX, it is 1.
					    if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
					    {
						    PlayLogInfo.Param[(int)SKILL_PARAM_0511.SELECT_DROP_NUM] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
					    }

					    m_DropCnt					= 0;

					    m_State						= STATE.BATTLE_DROP_CHECK;
					} );
					// SELECT_OUT has no case, so Update idles until the Out callback sets
					// BATTLE_DROP_CHECK.
					m_State							= STATE.SELECT_OUT;
				}
				break;

			case STATE.CONNECT_MOVE:
				// The logged count is clamped to the array size, and out-of-range indices are
				// skipped, so m_SelectNum counts only valid cards.
				int		log_select_num	= Mathf.Clamp( PlayLogInfo.Param[(int)SKILL_PARAM_0511.SELECT_CHARACTER_NUM], 0, m_SelectCard.Length );
				m_SelectNum				= 0;
				for( int i=0; i<log_select_num; i++ )
				{
					int		index		= PlayLogInfo.Param[(int)SKILL_PARAM_0511.SELECT_CHARACTER_INDEX + i];
					if( index < 0 || index >= current_player.DropCard.Count )
					{
						continue;
					}
					m_SelectCard[m_SelectNum]	= current_player.DropCard[index].Card;
					m_SelectNum++;
				}
				int		log_drop_num	= Mathf.Clamp( PlayLogInfo.Param[(int)SKILL_PARAM_0511.SELECT_DROP_NUM], 0, m_DropIndex.Length );
				for( int i = 0; i < log_drop_num; i++ )
				{
					m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0511.SELECT_DROP_INDEX + i];
				}

				m_DropCnt					= 0;
				m_State						= STATE.BATTLE_DROP_CHECK;
				break;

			case STATE.BATTLE_DROP_CHECK:
				// Checked again after every battle drop, so drops repeat until the chosen cards
				// fit on the field or the flow stops changing the count.
				if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
				{
					m_DropNum				= m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;

					bool play_player3		= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					if( play_player3 )
					{
						m_BattleToDrop.StartFlow( true, 0, StateInfo.IsBattleChange, false, false );
	}
					else
					{
						// Falls back to index 0 when more drops are needed than m_DropIndex can
						// hold.
						int		drop_index	= ( m_DropCnt < m_DropIndex.Length ) ? m_DropIndex[m_DropCnt] : 0;
						m_BattleToDrop.StartFlow( false, drop_index, StateInfo.IsBattleChange, false, false );
	}

					m_State					= STATE.BATTLE_DROP;			
				}
				else
				{
					m_State						= STATE.DROP_MOVE;
				}
				break;

			case STATE.BATTLE_DROP:
				if( m_BattleToDrop.UpdateFlow( Info, current_player ) )
				{
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						// Each drop is logged in the next slot, so a replay reads the indices in
						// the same order.
						PlayLogInfo.Param[(int)SKILL_PARAM_0511.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
					}

					m_DropCnt++;
					m_State				= STATE.BATTLE_DROP_CHECK;
				}
				break;

			case STATE.DROP_MOVE:
				if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
				{
					PlayLog.Instance.AddLog( PlayLogInfo );
				}

				for( int i = 0; i < m_SelectNum; i++ )
				{
					m_SelectCard[i].Info.AddActionLog( Info, CardInfo.ACT_TYPE.PLACE_BATTLE );
					m_SelectCard[i].Info.SetState( CardInfo.STATE.CONTROL, false );
					m_SelectCard[i].Info.SetState( CardInfo.STATE.MOVE, true );

					// カード情報更新
					m_SelectCard[i].Info.Position		= CardInfo.POSITION.CHARACTER;
					// New cards take the slots after the existing characters; with 2 characters
					// and one chosen card, PosIndex is 2 and PosNum is 3.
					m_SelectCard[i].Info.PosIndex		= current_player.CharacterCard.Count + i;
					m_SelectCard[i].Info.PosNum			= current_player.CharacterCard.Count + m_SelectNum;

					// Each card's move is staggered by half a second behind the one before it.
					float   delay			= i * 0.5f;
			        m_SelectCard[i].SetDelay( delay );

					current_player.AppendList( current_player.CharacterCard, m_SelectCard[i].Info );
				}
				// Trims the drop list after all appends, so removing cards cannot shift the drop
				// indices used above.
				current_player.TrimList( current_player.DropCard, CardInfo.POSITION.DROP );

				Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );
				
				m_State					= STATE.EXEC;
				break;

			case STATE.EXEC:
				bool		flag = false;
				// Update ends only after no chosen card is still moving; with no card chosen, it
				// ends on the first call.
				for( int i=0; i<m_SelectNum; i++ )
				{
					if( m_SelectCard[i].Info.IsState( CardInfo.STATE.MOVE ) )
					{
						flag = true;
					}
					else
					{
						// Each card's aura and sound play once, on the first update after it stops
						// moving.
						if( ! m_MoveEnd[i] )
						{
							EffectManager.Instance.Play
							(
								EffectManager.EFFECT.AURA_BATTLE,
								m_SelectCard[i].gameObject,
								m_SelectCard[i].GetCardEffectRot()
							);
							DSM.Play("SE", "18_cardset");
							m_MoveEnd[i]			= true;
						}
					}
				}
				if( ! flag )
				{
					is_end				= true;
				}
				break;

			}

			return ( is_end );

		}

		// スキル停止
		public override void Stop()
		{
			// Only resets the state; the arrays and counters are rebuilt in Start and in the later
			// steps.
			m_State					= STATE.NONE;
		}

		// リセット
		public override void Reset()
		{
			Stop();
		}
	}
}
