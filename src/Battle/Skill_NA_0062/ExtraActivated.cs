/*
 * Extra skill usable from hand or the extra position during its owner's main phase. It gives the
 * hero card one Skill_NA_0062.Attack unless the hero already has one, then draws DRAW_NUM (1) card
 * from the deck to hand. The turn player goes through IN, CONFIRM, CONFIRM_WAIT, PARAM_UP,
 * DECK_DRAW_IN, DECK_DRAW and END, while the other side waits in CONNECT_WAITING for the SKILL log
 * and rejoins at PARAM_UP or DECK_DRAW_IN. Slot 3 of the log records whether the Attack was added,
 * and m_AddSkillIndex with ExecutedList let IsExecute take it off at turn end.
 */
using UnityEngine;

namespace Battle.Skill_NA_0062
{
	public class ExtraActivated : SkillBase
	{
		#region [FIELD]

		public enum SKILL_PARAM_NA_0062
		{
			EXEC_ADD_SKILL = 3,
		}

		private const int SELECT_NUM		= 1;
		private const int DRAW_NUM			= 1;

		enum STATE
		{
			NONE = 0,
			IN,
			CONFIRM,
			CONFIRM_WAIT,
			PARAM_UP,
			CONNECT_WAITING,
			DECK_DRAW_IN,
			DECK_DRAW,
			EXEC,
			END,
		}
		private STATE m_State;
		/// <summary>
		/// Position in the hero's SkillList where the added Attack was appended; IsExecute removes
		/// the entry at this position at turn end.
		/// </summary>
		private int m_AddSkillIndex;

		private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();

		#endregion

		#region [CALLBACK_FUNCTION]

		public static SkillBase Create()
		{
			return new ExtraActivated();
		}

		// スキルの処理タイプを取得
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.EXTRA;
		}

		// スキルエフェクトを再生
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, Card.GetCardEffectRot() );
		}

		// スキルエフェクトを再生するか
		public override bool IsPlayEffect()
		{
			return true;
		}

		// 実行中か
		public override bool IsRunning( Player current_player, Player target_player )
		{
			// Any state other than NONE counts as running, including END until Stop resets it.
			if( m_State != STATE.NONE ) return true;
			return false;
		}
		
		// 実行できるか
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Walks ExecutedList backwards so that RemoveAt(i) leaves the unvisited lower entries
			// in place; at turn end each entry removes the skill at m_AddSkillIndex from the
			// hero's list.
			if( ExecutedList.Count > 0 )
			{
				for( int i=ExecutedList.Count-1 ; i>=0 ; i-- )
				{
					CardInfo info = ExecutedList[i].CardInfo;
					if( IsEndTurn( state_info ) )
					{
						current_player.HeroCard.SkillList.RemoveAt( m_AddSkillIndex );
						ExecutedList.RemoveAt( i );
					}
				}
			}

			if( m_State == STATE.NONE )
			{
				// Ready only in NONE, when the skill is enabled, the card is in hand or extra, and
				// it is the owner's main phase; each result is passed through SetReady and
				// returned.
				if( !IsEnableSkill( current_player, target_player ) ) return SetReady( false );
				if( ( Info.Position != CardInfo.POSITION.HAND ) && 
					( Info.Position != CardInfo.POSITION.EXTRA ) ) return SetReady( false );
				if( !IsMainPhase( state_info, current_player ) ) return SetReady( false );
				
				return SetReady( true );
			}

			return SetReady( false );
		}
		
		// スキルの発動を開始
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE )
			{
				PlayLogInfo = log;
				SetReady( false );
				m_State = STATE.IN;
				return true;
			}
			// A Start call outside NONE resets the skill through Stop and reports failure.
			Stop();
			return false;
		}

		// スキルの発動を更新
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool ret = false;

			switch( m_State )
			{
				case STATE.IN:
					// The active turn player builds the log and resolves the effect, while the
					// other side waits for that log.
					if( IsActiveTurnPlayer( StateInfo, current_player ) )
					{
						PlayLogInfo = new PlayLogInfo( StateInfo );
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
						m_State = STATE.CONFIRM;
					}
					else
					{
						m_State = STATE.CONNECT_WAITING;
					}
					break;

				case STATE.CONFIRM:
					m_State = STATE.CONFIRM_WAIT;
					break;

				case STATE.CONFIRM_WAIT:
					bool is_drop_move = false;
					for( int i=0 ; i<current_player.DropCard.Count ; i++ )
					{
						if( current_player.DropCard[i].IsState( CardInfo.STATE.MOVE ) )
						{
							// ドロップゾーンにいても移動中ならOK
							is_drop_move = true;
							break;
						}
					}

					// Stays in CONFIRM_WAIT while any of the player's drop cards is still moving,
					// so PARAM_UP begins only after those moves end.
					if( !is_drop_move )
					{
						m_State = STATE.PARAM_UP;
					}

					break;

				case STATE.PARAM_UP:
					Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

					bool is_attacked = false;
					// Looks for an existing Skill_NA_0062.Attack on the hero so the strike bonus
					// is not added twice; slot 3 records 0 if it is already there and 1 if it is
					// added now.
					for( int i=0 ; i<current_player.HeroCard.SkillList.Count ; i++ )
					{
						if( current_player.HeroCard.SkillList[i] is Skill_NA_0062.Attack )
						{
							is_attacked = true;
							break;
						}
					}

					PlayLogInfo.Param[(int)SKILL_PARAM_NA_0062.EXEC_ADD_SKILL] = is_attacked ? 0 : 1;

					if( !is_attacked )
					{
						EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_UPPDER_FIELD, current_player.HeroCard.Card.gameObject, current_player.HeroCard.Card.GetCardEffectRot() );
						DSM.Play( "SE", "20_skill_powerup" );

						SkillBase.ExecutedInfo exec_info = new SkillBase.ExecutedInfo();
						exec_info.CardInfo = current_player.HeroCard;
						// Recorded before Add, so it is the slot the new skill takes; with 3
						// skills already on the hero it is 3.
						m_AddSkillIndex = current_player.HeroCard.SkillList.Count;

						Skill_NA_0062.Attack addskill = new Skill_NA_0062.Attack();
						addskill.ID = ID;
						addskill.Card = current_player.HeroCard.Card;
						// Set one past the current count, so for a list of 3 before Add, Index is
						// 4 while m_AddSkillIndex is 3.
						addskill.Index = current_player.HeroCard.SkillList.Count + 1;
						addskill.TextLabel = "Battle_Skill_0062_AddSkillText";
						addskill.Info = current_player.HeroCard;
						current_player.HeroCard.SkillList.Add( addskill );

						// This ExecutedList entry is what lets IsExecute remove the added skill at
						// turn end.
						ExecutedList.Add( exec_info );
					}

					m_State = STATE.DECK_DRAW_IN;
					break;

				case STATE.CONNECT_WAITING:
					// Outside PvP no other side sends a log, so a SKILL log for the current player
					// is queued for the GetLog read below.
					if( Setting.Instance.m_IsPvp == false)
					{
						PlayLogInfo next_log = new PlayLogInfo( StateInfo.Clone() );
						next_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						next_log.LogType = PlayLogInfo.TYPE.SKILL;
						PlayLog.Instance.AddLog( next_log );
					}
					
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					// A non-skill log goes to the phase and polling continues on the next frame.
					PlayLogInfo add_log = PlayLog.Instance.GetLog();
					if( add_log != null )
					{
						ChessClock.Instance.StopTime();
						if( add_log.LogType == PlayLogInfo.TYPE.SKILL )
						{
							PlayLogInfo = add_log;

							// The turn player writes slot 3 in PARAM_UP, so the waiting side
							// follows the same branch as the received log records.
							int drop_move_confirm = PlayLogInfo.Param[(int)SKILL_PARAM_NA_0062.EXEC_ADD_SKILL];

							// A positive value replays PARAM_UP, which repeats the existing-Attack
							// check before adding one; 0 goes straight to the draw.
							m_State = ( drop_move_confirm > 0 ) ? STATE.PARAM_UP : STATE.DECK_DRAW_IN;
						}
						else
						{
							phase.CommonPlayLogSetting( add_log);
						}
					}
					break;

				case STATE.DECK_DRAW_IN:
					Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					// Every opposing character card is set back to the Default layer before the
					// draw flow starts.
					for( int i=0 ; i<target_player.CharacterCard.Count ; i++ )
					{
						target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
					}

					m_DeckDrawToHand.StartFlow( DRAW_NUM );
					m_State = STATE.DECK_DRAW;
					break;

				case STATE.DECK_DRAW:
					// Polled each frame until the one-card draw reports done, then END returns
					// true.
					if( m_DeckDrawToHand.UpdateFlow( phase, current_player, target_player ) )
					{
						m_State = STATE.END;
					}

					break;

				case STATE.END:
					ret = true;
					break;
			}

			return ret;
		}
		
		// スキルの発動を中止
		public override void Stop()
		{
			m_State = STATE.NONE;
		}
		
		// スキルの発動をリセット
		public override void Reset()
		{
			Stop();
		}

		#endregion

		#region [PRIVATE_FUNCTION]

		/// <summary>
		/// True only on the owner's own turn during the MAIN phase.
		/// </summary>
		private bool IsMainPhase( StateInfo state_info, Player current_player )
		{
			if( !IsCurrentTurn( state_info, current_player ) ) return false;
			if( state_info.Phase != StateInfo.PHASE.MAIN ) return false;
			return true;
		}
		#endregion
	}
}
