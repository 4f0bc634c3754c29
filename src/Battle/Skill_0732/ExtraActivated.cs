/*
 * Runs an extra skill as a state machine stepped by repeated Update calls. Start sends the turn
 * player into the interactive path and the other side into CONNECT_WAITING, which polls the play
 * log until a SKILL entry arrives and then replays the same steps. Both sides run BattleToDrop to
 * drop one battle character, then DeckToBattle to bring in at most one deck card with that
 * character's CharaID. The acting side stores its choices in PlayLogInfo.Param slots and adds the
 * log, and the replaying side reads the same slots back. Update returns true only in EXEC, and
 * Stop or Reset returns to NONE.
 */
using UnityEngine;

namespace Battle
{
namespace Skill_0732
{
//======================================================
// 超活性H
//======================================================
public class ExtraActivated : SkillBase
{
	/// <summary>
	/// Upper bound of the deck pick; MinNum is 0, so choosing nothing is allowed.
	/// </summary>
	const int SELECT_NUM = 1;

	/// <summary>
	/// Param slots 3 to 7 sit back to back, and entry i of a list lands at its base + i, so the
	/// deck index list has room for one entry before the drop count in slot 6.
	/// </summary>
	public enum SKILL_PARAM_0732
	{
		SELECT_DROP_INDEX  = 3,
		SELECT_DECK_NUM    = 4,
		SELECT_DECK_INDEX  = 5,
		SELECT_BATTLE_DROP_NUM = 6,
		SELECT_BATTLE_DROP_INDEX = 7,
	}

	/// <summary>
	/// Each *_IN state does one-shot setup and then moves on to the matching state, which polls its
	/// flow until it finishes.
	/// </summary>
	enum STATE
	{
		NONE,
		BATTLE_DROP_IN,
		BATTLE_DROP,
		DECK_TO_BATTLE_IN,
		DECK_TO_BATTLE,
		CONNECT_WAITING,
		EXEC,
	}

	STATE m_State;
	/// <summary>
	/// m_BattleToDrop's DropCard feeds the CharaID filter of m_DeckToBattle, so the drop step must
	/// finish before DECK_TO_BATTLE_IN.
	/// </summary>
	BattleToDrop m_BattleToDrop = new BattleToDrop();
	DeckToBattle m_DeckToBattle = new DeckToBattle();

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
		// True for every state but NONE, including CONNECT_WAITING and EXEC, until Stop or Reset
		// clears it.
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
		
		// Usable only while this card is in hand or in the extra area.
		if( ( Info.Position != CardInfo.POSITION.HAND )&&
			( Info.Position != CardInfo.POSITION.EXTRA ) )
		{
			return( SetReady( false ) );
		}
		
		if( IsExistBanSkill( current_player ) )
		{
			return( SetReady( false ) );
		}
	
		// At least one battle character is needed, because the first step drops one.
		if( current_player.CharacterCard.Count <= 0 )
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
		
		// The turn player makes the choices; the other side waits for the log that carries them.
		m_State = ( IsActiveTurnPlayer( StateInfo, current_player ) ) ? STATE.BATTLE_DROP_IN : STATE.CONNECT_WAITING;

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
			case STATE.BATTLE_DROP_IN:
				{
					for( int i = 0 ; i <current_player.CharacterCard.Count; i++ )
					{
						current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
					}
					bool is_active = IsActiveTurnPlayer( StateInfo, current_player );
					// Only the acting side creates a fresh log; the replaying side keeps the one
					// adopted in CONNECT_WAITING.
					if( is_active )
					{
						PlayLogInfo = new PlayLogInfo( StateInfo );
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
					}

					if( is_active )
					{
						Field.Instance.m_FieldUI.FadeIn( 0.4f );
					}
					// On the replaying side this is the index the acting player recorded; on the
					// acting side it is read from the new log before any choice is stored.
					int drop_index = PlayLogInfo.Param[(int)SKILL_PARAM_0732.SELECT_DROP_INDEX];
					m_BattleToDrop.StartFlow( is_active, drop_index, StateInfo.IsBattleChange, true, false );

					m_State = STATE.BATTLE_DROP;
				}
				break;

			case STATE.BATTLE_DROP:
				{
					if( m_BattleToDrop.UpdateFlow( Card.Info, current_player ) )
					{
						// IsPlayPlayerLog decides whether this client records choices or replays
						// them; every write to Param is gated on it.
						bool is_play_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( is_play_log )
						{
 							PlayLogInfo.Param[(int)SKILL_PARAM_0732.SELECT_DROP_INDEX] = m_BattleToDrop.m_DropIndex;
	 					}

						m_State = STATE.DECK_TO_BATTLE_IN;
					}
				}
				break;

			case STATE.DECK_TO_BATTLE_IN:
				{
					// Clears filters left over from an earlier activation before new ones are set.
					m_DeckToBattle.TypeClear();
					bool is_play_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

					if( is_play_log )
					{
						// Allows 0 to SELECT_NUM deck cards whose CharaID matches the card just
						// dropped.
						m_DeckToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
						m_DeckToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_CHARA );

						m_DeckToBattle.SelectCardListFlow.MinNum = 0;
						m_DeckToBattle.SelectCardListFlow.MaxNum = SELECT_NUM;

						CardInfo drop_info = m_BattleToDrop.DropCard.Info;
						m_DeckToBattle.SelectCardListFlow.AddTargetCharaID( drop_info.CharaID, SELECT_NUM );

					}
					else
					{
						// Replay path. Example: Param[4] = 1 and Param[5] = 12 re-select deck
						// index 12 without asking.
						int num = PlayLogInfo.Param[(int)SKILL_PARAM_0732.SELECT_DECK_NUM];
						m_DeckToBattle.m_SelectNum = num;
						for( int i = 0 ; i < num ; i++ )
						{
							int index = PlayLogInfo.Param[(int)SKILL_PARAM_0732.SELECT_DECK_INDEX + i];
							m_DeckToBattle.AddSelectIndex( index );
						}

						// Battle-drop indices are replayed from slot 7 onward.
						int drop_num = PlayLogInfo.Param[(int)SKILL_PARAM_0732.SELECT_BATTLE_DROP_NUM];

						for( int i = 0 ; i < drop_num ; i++ )
						{
							int index = PlayLogInfo.Param[(int)SKILL_PARAM_0732.SELECT_BATTLE_DROP_INDEX + i];
							m_DeckToBattle.AddDropIndex( index );
						}
					}

					m_DeckToBattle.StartFlow( is_play_log, current_player, target_player );

					m_State = STATE.DECK_TO_BATTLE;
				}
				break;

			case STATE.DECK_TO_BATTLE:
				{
					if( m_DeckToBattle.UpdateFlow( phase,StateInfo, Card.Info ) )
					{
						bool is_play_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( is_play_log )
						{
							// Counts are stored before their index lists, so a reader knows how
							// many slots to read.
							int select_no = m_DeckToBattle.m_SelectNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0732.SELECT_DECK_NUM] = select_no;
							for( int i = 0 ; i < select_no ; i++ )
							{
								int select_index = m_DeckToBattle.m_SelectIndex[i];
								PlayLogInfo.Param[ (int)SKILL_PARAM_0732.SELECT_DECK_INDEX + i] = select_index;
							}

							int drop_no = m_DeckToBattle.m_DropNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0732.SELECT_BATTLE_DROP_NUM] = drop_no;
							for( int i = 0 ; i < drop_no ; i++ )
							{
								int drop_index = m_DeckToBattle.m_DropIndex[i];
								PlayLogInfo.Param[(int)SKILL_PARAM_0732.SELECT_BATTLE_DROP_INDEX + i] = drop_index;
							}

						// The log is added only after both the drop and the deck choices are
						// stored in it.
						PlayLog.Instance.AddLog( PlayLogInfo );
						}

						m_State = STATE.EXEC;
					}
				}
				break;

			case STATE.CONNECT_WAITING:
				{
					// Outside PvP a placeholder log is added here for the wait below.
					if( !Setting.Instance.m_IsPvp )
					{
						PlayLogInfo info_log = new PlayLogInfo( StateInfo.Clone() );
						info_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						info_log.LogType = PlayLogInfo.TYPE.SKILL;
						PlayLog.Instance.AddLog( info_log );
					}

					// Runs current_player's clock while waiting if it is stopped, and stops it as
					// soon as any log arrives.
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( current_player.HeroCard.PlayerType);
					}
					// Null means nothing has arrived yet, so the state is kept for the next
					// Update. A SKILL log is adopted and replayed from BATTLE_DROP_IN; any other
					// type goes to the phase's common handler, and the wait goes on.
					PlayLogInfo log_info = PlayLog.Instance.GetLog();
					if( log_info != null )
					{
						ChessClock.Instance.StopTime();
						if( log_info.LogType == PlayLogInfo.TYPE.SKILL )
						{
							PlayLogInfo = log_info;
							m_State = STATE.BATTLE_DROP_IN;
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
					// The state stays EXEC until Stop or Reset, so Update keeps returning true.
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
		// Only the state is cleared; the sub-flows and PlayLogInfo are left as they are.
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
