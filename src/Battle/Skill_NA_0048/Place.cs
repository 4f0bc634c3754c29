/*
 * Runs a placement skill that lets the active turn player take at most one card from the deck into
 * hand, limited to the character ID in TARGET_CHARA_ID and the level border TARGET_LEVEL_BORDER,
 * and replays that choice on the other side from the play log. IsExecute arms the skill when
 * IsPlaceSkill passes, Start picks either local selection or waiting, and Update is polled each
 * frame until it returns true in EXEC. The choice travels through PlayLogInfo.Param: the choosing
 * side writes the count to slot 3 and the deck indices to slots 4 onward, and the waiting side
 * reads them back.
 */
using UnityEngine;

namespace Battle.Skill_NA_0048
{
	public class Place : DefaultPlace
	{
		#region [FIELD]

		/// <summary>
		/// Param slots in the play log; the i-th chosen index sits at 4 + i, so with SELECT_NUM of
		/// 1 only slot 4 is filled.
		/// </summary>
		public enum SKILL_PARAM_NA_0048
		{
			SELECT_DECK_NUM		= 3,
			SELECT_DECK_INDEX	= 4,
		}

		private const int SELECT_NUM		= 1;
		private const int TARGET_LEVEL_BORDER = 4;
		private const string TARGET_CHARA_ID = "ウイス";

		enum STATE
		{
			NONE = 0,
			PLACE,
			PLACE_EXEC,
			DECK_TO_HAND_IN,
			DECK_TO_HAND,
			CONNECT_WAITING,
			EXEC,
			END,
		}
		private STATE m_State;

		private Player m_CurrentPlayer;

		private DeckToHand m_DeckToHand = new DeckToHand();

		#endregion

		#region [CALLBACK_FUNCTION]

		public static SkillBase Create()
		{
			return new Place();
		}

		#endregion

		public Place()
		{
		}

		protected override bool IsSkillExecute()
		{
			if( !IsPlaceSkill( StateInfo ) ) return false;
			return true;
		}

		protected override bool IsPlayEffectState()
		{
			return m_State == STATE.DECK_TO_HAND_IN || m_State == STATE.CONNECT_WAITING;
		}

		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Only a fresh skill in NONE is checked against IsPlaceSkill; once armed it sits in
			// PLACE_EXEC and keeps answering true until Start moves it on.
			if( m_State == STATE.NONE )
			{
				if( !IsPlaceSkill( state_info ) ) return false;

				m_State = STATE.PLACE;
				m_State = STATE.PLACE_EXEC;
				return true;
			}
			else if( m_State == STATE.PLACE_EXEC ) return true;

			return false;
		}

		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;

			if( m_State == STATE.PLACE_EXEC )
			{
				// The active turn player chooses locally, and the other side waits in
				// CONNECT_WAITING for the chooser's log.
				m_State = IsActiveTurnPlayer( StateInfo, current_player ) ? STATE.DECK_TO_HAND_IN : STATE.CONNECT_WAITING;
				return true;
			}

			return false;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool ret = false;

			switch( m_State )
			{
				case STATE.DECK_TO_HAND_IN:
					PlayLogInfo = new PlayLogInfo( StateInfo );
					PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

					m_DeckToHand.TypeClear();
					m_DeckToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
					m_DeckToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_CHARA );
					m_DeckToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_LEVEL );
					m_DeckToHand.SelectCardListFlow.MaxNum = SELECT_NUM;
					// MinNum of 0 lets the player take no card at all, while MaxNum caps the pick
					// at one.
					m_DeckToHand.SelectCardListFlow.MinNum = 0;
					m_DeckToHand.SelectCardListFlow.AddTargetCharaID( TARGET_CHARA_ID , SELECT_NUM );
					m_DeckToHand.SelectCardListFlow.TargetLevelBorder = TARGET_LEVEL_BORDER;
					// The first argument true marks a local selection; the CONNECT_WAITING branch
					// passes false and supplies the indices from the log instead.
					m_DeckToHand.StartFlow( true, current_player, target_player );

					m_State = STATE.DECK_TO_HAND;
					break;

				case STATE.CONNECT_WAITING:
					// Outside PvP no other side sends a log, so a SKILL log with a count of 0 is
					// queued here; the GetLog read below picks it up and resumes with no card
					// taken.
					if( Setting.Instance.m_IsPvp == false)
					{
						PlayLogInfo next_log = new PlayLogInfo( StateInfo.Clone() );
						next_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						next_log.LogType = PlayLogInfo.TYPE.SKILL;
						next_log.Param[(int)SKILL_PARAM_NA_0048.SELECT_DECK_NUM] = 0;
						PlayLog.Instance.AddLog( next_log );
					}
					
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					// A non-skill log that arrives first goes to the phase, and the state stays in
					// CONNECT_WAITING to poll again on the next frame.
					PlayLogInfo add_log = PlayLog.Instance.GetLog();
					if( add_log != null )
					{
						ChessClock.Instance.StopTime();
						if( add_log.LogType == PlayLogInfo.TYPE.SKILL )
						{
							PlayLogInfo = add_log;

							m_DeckToHand.TypeClear();
							
							int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_NA_0048.SELECT_DECK_NUM];
							m_DeckToHand.m_SelectNum = select_num;
							// Reads select_num indices from slots 4, 5 and so on; a count of 0
							// adds none, and StartFlow still runs so the flow can finish.
							for( int i=0 ; i<select_num ; i++ )
							{
								m_DeckToHand.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_NA_0048.SELECT_DECK_INDEX + i] );
							}

							m_DeckToHand.StartFlow( false, current_player, target_player );
							m_State = STATE.DECK_TO_HAND;
						}
						else
						{
							phase.CommonPlayLogSetting( add_log );
						}
					}

					break;

				case STATE.DECK_TO_HAND:
					if( m_DeckToHand.UpdateFlow( phase, StateInfo, Info ) )
					{
						// Only the player who made the choice writes the count and indices back
						// and sends the log, so the replaying side does not add it a second time.
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							int select_num = m_DeckToHand.m_SelectNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_NA_0048.SELECT_DECK_NUM] = select_num;
							for( int i=0 ; i<select_num ; i++ )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_NA_0048.SELECT_DECK_INDEX + i] = m_DeckToHand.m_SelectIndex[i];
							}

							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						m_State = STATE.EXEC;
					}
					break;

				case STATE.EXEC:
					ret = true;
					break;
			}

			return ret;
		}

		public override void Stop()
		{
			m_State = STATE.END;
		}

		public override void Reset()
		{
			// Reset passes through END and then sets NONE so the skill can be armed again; Stop
			// and AlreadyDone leave it in END, where Update returns false and IsExecute rejects
			// it.
			Stop();
			m_State = STATE.NONE;
		}

		public override void AlreadyDone()
		{
			m_State = STATE.END;
		}
	}
}
