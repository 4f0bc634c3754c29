/*
 * Runs an extra skill as a state machine stepped by Update. The acting player drops two hand cards
 * other than this one, then takes up to three deck cards into hand under a color filter, a
 * total-cost bound and EXTRA_IGNORE. Start routes the turn player to HAND_DROP_IN and the other
 * side to CONNECT_WAITING, which polls the play log and, on a SKILL entry, replays both steps with
 * the recorded indices. Choices are kept in fixed PlayLogInfo.Param slots, and the log is added
 * once the deck step ends. Update returns true only in EXEC.
 */
using UnityEngine;

namespace Battle
{
namespace Skill_0733
{
//======================================================
// オレンジバレットE
//======================================================
public class ExtraActivated : SkillBase
{
	/// <summary>
	/// IsExecute requires this many hand cards besides this card, and both the drop loop and the
	/// record loop use exactly this count.
	/// </summary>
	const int HAND_DROP_NUM = 2;
	/// <summary>
	/// Becomes TotalCost for the TARGET_TOTAL_COST filter.
	/// </summary>
	const int TOTAL_COST_BORDER = 7;
	/// <summary>
	/// Matches the three deck index slots, 6 to 8.
	/// </summary>
	const int SELECT_MAX_NUM = 3;

	/// <summary>
	/// Slots 3 and 4 hold the two dropped hand indices, slot 5 the deck pick count, and slots 6 to
	/// 8 the deck indices.
	/// </summary>
	public enum SKILL_PARAM_0733
	{
		SELECT_HAND_INDEX_1  = 3,
		SELECT_HAND_INDEX_2  = 4,
		SELECT_DECK_NUM    = 5,
		SELECT_DECK_INDEX_1  = 6,
		SELECT_DECK_INDEX_2  = 7,
		SELECT_DECK_INDEX_3  = 8,
	}

	enum STATE
	{
		NONE,
		HAND_DROP_IN,
		HAND_DROP,
		DECK_TO_HAND_IN,
		DECK_TO_HAND,
		CONNECT_WAITING,
		EXEC,
	}

	STATE m_State;
	/// <summary>
	/// Replay appends to m_SelectHandIndex, so this flow is cleared in HAND_DROP_IN before every
	/// use.
	/// </summary>
	MultiHandToDrop m_HandToDrop = new MultiHandToDrop();
	DeckToHand m_DeckToHand = new DeckToHand();

	//-----------------------------------
	// カード生成
	//-----------------------------------
	public static SkillBase Create()
	{
		return new ExtraActivated();
	}

	//-----------------------------------
	// 
	//-----------------------------------
	public override SKILL_TYPE GetSkillType()
	{
		return SKILL_TYPE.EXTRA;
	}
	
	//-----------------------------------
	// スキルエフェクト
	//-----------------------------------
	public override void PlaySkillEffect()
	{
		EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC,Card.gameObject,Card.GetCardEffectRot(),0.0f);
	}

	public override bool IsPlayEffect()
	{
		return( false );
	}
	
	//-----------------------------------
	// スキル発動判定
	//-----------------------------------
	public override bool IsRunning( Player current_player, Player target_player )
	{
		if( m_State != STATE.NONE )
		{
			return( true );
		}
		
		return( false );
	}
	
	//-----------------------------------
	// スキルの開始判定
	//-----------------------------------
	public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
	{
		if( m_State != STATE.NONE )
		{
			 return( SetReady( false ) );
		}
		
		if( !IsEnableSkill( current_player, target_player ) )
		{
			return( SetReady( false ) );
		}
		
		if( !IsCurrentTurn( state_info, current_player ) )
		{
			return( SetReady( false ) );
		}
	
		if( state_info.Phase != StateInfo.PHASE.MAIN )
		{
			return( SetReady( false ) );
		}
		
		if( ( Info.Position != CardInfo.POSITION.HAND )&&
			( Info.Position != CardInfo.POSITION.EXTRA ) )
		{
			return( SetReady( false ) );
		}
		
		if( IsExistBanSkill( current_player ) )
		{
			return( SetReady( false ) );
		}

		//1:自分自身以外に手札が2枚以上必要

		//自分以外の手札のカウント
		int hand_count = 0;
		// Skips this card by UID and stops once two others are found. Example: this card plus one
		// other card gives 1, so the skill is not offered.
		for( int i = 0 ; i < current_player.HandCard.Count ; i++ )
		{
			if( current_player.HandCard[i].UID != Card.Info.UID )
			{
				hand_count++;
				if( hand_count >= HAND_DROP_NUM )
				{
					break;
				}
			}
		}

		if( hand_count < HAND_DROP_NUM )
		{
			return( SetReady( false ) );
		}
	
		return( SetReady( true ) );
	}
	
	//-----------------------------------
	// 
	//-----------------------------------
	public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
	{
		if( m_State != STATE.NONE )
		{
			return( false );
		}
		
		// The turn player chooses; the other side waits for the log that carries the choices.
		m_State = ( IsActiveTurnPlayer( StateInfo, current_player ) ) ? STATE.HAND_DROP_IN : STATE.CONNECT_WAITING;

		SetReady( false );
		
		return( true );
	}

	//-----------------------------------
	// 
	//-----------------------------------
	public override bool Update( PhaseBase phase, Player current_player, Player target_player )
	{
		bool result = false;

		switch( m_State )
		{
			case STATE.HAND_DROP_IN:
				{
					// Moves every hand card to the BattleTop layer for the drop selection.
					for( int i = 0 ; i < current_player.HandCard.Count; i++ )
					{
						current_player.HandCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
					}
					bool is_active = IsActiveTurnPlayer( StateInfo, current_player );
					if( is_active )
					{
						PlayLogInfo = new PlayLogInfo( StateInfo );
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
					}

					if( is_active )
					{
						Field.Instance.m_FieldUI.FadeIn( 0.4f );
					}
					// Clearing first keeps indices from a previous activation out of the list; on
					// replay it is then filled with the two recorded indices.
					m_HandToDrop.Clear();
					if( !is_active )
					{
						for( int i = 0 ; i < HAND_DROP_NUM ; i++ )
						{
							int drop_index = PlayLogInfo.Param[(int)SKILL_PARAM_0733.SELECT_HAND_INDEX_1 + i];
							m_HandToDrop.m_SelectHandIndex.Add( drop_index );
						}
					}
					m_HandToDrop.StartFlow( is_active, HAND_DROP_NUM );

					m_State = STATE.HAND_DROP;
				}
				break;

			case STATE.HAND_DROP:
				{
					if( m_HandToDrop.UpdateFlow( Card.Info, current_player ) )
					{
						bool is_play_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( is_play_log )
						{
							// The indices are read in selection order into slots 3 and 4.
							for( int i = 0 ; i < HAND_DROP_NUM ; i++ )
							{
 								PlayLogInfo.Param[(int)SKILL_PARAM_0733.SELECT_HAND_INDEX_1 + i] = m_HandToDrop.m_SelectHandIndex[i];
	 						}
 						}

						m_State = STATE.DECK_TO_HAND_IN;
					}
				}
				break;

			case STATE.DECK_TO_HAND_IN:
				{
					// Runs on both sides, although the FadeIn ran only on the acting side.
					Field.Instance.m_FieldUI.FadeOut();
					m_DeckToHand.TypeClear();
					bool is_play_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

					if( is_play_log )
					{
						// Allows 0 to SELECT_MAX_NUM cards that meet the color, total-cost and
						// EXTRA_IGNORE filters set below.
						m_DeckToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
						m_DeckToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_COLOR );
						m_DeckToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_TOTAL_COST );
						m_DeckToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.EXTRA_IGNORE );

						m_DeckToHand.SelectCardListFlow.MinNum = 0;
						m_DeckToHand.SelectCardListFlow.MaxNum = SELECT_MAX_NUM;

						m_DeckToHand.SelectCardListFlow.AddTargetColor( "4" );
						m_DeckToHand.SelectCardListFlow.TotalCost = TOTAL_COST_BORDER;
					}
					else
					{
						// Replay path: the recorded count decides how many of slots 6 to 8 are
						// read.
						int num = PlayLogInfo.Param[(int)SKILL_PARAM_0733.SELECT_DECK_NUM];
						m_DeckToHand.m_SelectNum = num;
						for( int i = 0 ; i < num ; i++ )
						{
							int index = PlayLogInfo.Param[(int)SKILL_PARAM_0733.SELECT_DECK_INDEX_1 + i];
							m_DeckToHand.AddSelectIndex( index );
						}
					}

					m_DeckToHand.StartFlow( is_play_log, current_player, target_player );

					m_State = STATE.DECK_TO_HAND;
				}
				break;

			case STATE.DECK_TO_HAND:
				{
					if( m_DeckToHand.UpdateFlow( phase, StateInfo, Card.Info ) )
					{
						bool is_play_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( is_play_log )
						{
							// Stores the count in slot 5 and then the indices from slot 6, so a
							// replay reads exactly select_no entries.
							int select_no = m_DeckToHand.m_SelectNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0733.SELECT_DECK_NUM] = select_no;
							for( int i = 0 ; i < select_no ; i++ )
							{
								int select_index = m_DeckToHand.m_SelectIndex[i];
								PlayLogInfo.Param[ (int)SKILL_PARAM_0733.SELECT_DECK_INDEX_1 + i] = select_index;
							}

						// Added only after both the hand and the deck choices are stored.
						PlayLog.Instance.AddLog( PlayLogInfo );
						}

						m_State = STATE.EXEC;
					}
				}
				break;

			case STATE.CONNECT_WAITING:
				{
					if( !Setting.Instance.m_IsPvp )
					{
						PlayLogInfo info_log = new PlayLogInfo( StateInfo.Clone() );
						info_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						info_log.LogType = PlayLogInfo.TYPE.SKILL;
					}

					// Runs current_player's clock while waiting if it is stopped, and stops it
					// once any log arrives.
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( current_player.HeroCard.PlayerType);
					}
					// Null keeps the state for the next Update; a SKILL log restarts from
					// HAND_DROP_IN as a replay; other logs go to the phase's common handler.
					PlayLogInfo log_info = PlayLog.Instance.GetLog();
					if( log_info != null )
					{
						ChessClock.Instance.StopTime();
						if( log_info.LogType == PlayLogInfo.TYPE.SKILL )
						{
							PlayLogInfo = log_info;
							m_State = STATE.HAND_DROP_IN;
						}
						else
						{
							phase.CommonPlayLogSetting( log_info );
						}
					}
				}
				break;

			case STATE.EXEC:
				{
					// The state stays EXEC until Stop or Reset.
					result = true;
				}
				break;

		}

		return( result );
	}

	//-----------------------------------
	// 停止
	//-----------------------------------
	public override void Stop()
	{
		// Only the state is cleared; the sub-flows keep their contents until the next *_IN step.
		m_State = STATE.NONE;
	}
	
	//-----------------------------------
	// リセット
	//-----------------------------------
	public override void Reset()
	{
		m_State = STATE.NONE;
	}
}
}
}
