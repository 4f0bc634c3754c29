/*
 * Runs an automatic skill that asks whether to pay 3 energy cards. On yes, the cards are dropped,
 * 1 life damage is dealt, 1 deck card goes to life and life is shuffled. The side that plays the
 * turn answers through a confirm window. The other side waits in CONNECT_WAITING for a SKILL log
 * carrying the answer and the chosen energy indices. Both sides then run the same drop, damage and
 * deck-to-life flows. UI callbacks change m_State from outside Update.
 */
using UnityEngine;
using Battle;
namespace Battle.Skill_0538
{
	public class Automatic : SkillBase
	{
		/// <summary>
		/// Slots in PlayLogInfo.Param. Energy choices are written and read at SELECT_ENERGY_INDEX_1
		/// + i, so three picks use slots 5, 6 and 7.
		/// </summary>
		public enum SKILL_PARAM_0538
		{
			SELECT_CONFIRM		= 3,
			SELECT_ENERGY_NUM	= 4,
			SELECT_ENERGY_INDEX_1,
			SELECT_ENERGY_INDEX_3,
			SELECT_ENERGY_INDEX_2,
		}

		public enum SELECT_TYPE
		{
			NO,
			YES,
		}

		/// <summary>
		/// Serves both as the minimum energy count for IsExecute and as the exact number the player
		/// must select.
		/// </summary>
		public const int					TARGET_ENERGY_NUM = 3;
		public const int					LIFE_DAMAGE_PARAM = 1;
		public const int					DECK_TO_LIFE_NUM = 1;

		/// <summary>
		/// CONFIRM_WAIT and CLOSE_WAIT have no Update case. Update returns false in them until a
		/// button or fade callback sets the next state.
		/// </summary>
		enum STATE
		{
			NONE,
			CHECK,
			EXEC_WAIT,
			FADE,
			CONFIRM,
			CONFIRM_WAIT,
			CONNECT_WAITING,
			ENERGY_DROP_IN,
			ENERGY_DROP,
			LIFE_DAMAGE,
			DECK_TO_LIFE,
			CLOSE,
			CLOSE_WAIT,

			EXEC,
		}

		STATE					m_State;
		EnergyToDrop			m_EnergyToDrop = new EnergyToDrop();
		LifeDamage				m_LifeDamage = new LifeDamage();
		DeckDrawToLife			m_DeckDrawToLife = new DeckDrawToLife();

		//==========================================================
		//
		// 公開メソッド
		//
		//==========================================================
		public Automatic()
		{

		}

		public static new SkillBase Create()
		{
			return new Automatic();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}

		/// <summary>
		/// The effect plays on the first step after Start on either side: FADE for the choosing
		/// player, CONNECT_WAITING for the other.
		/// </summary>
		public override bool IsPlayEffect()
		{
			return (m_State == STATE.FADE ||
				    m_State == STATE.CONNECT_WAITING);
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), 0 );
		}

		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				if( !IsEnableSkill( current_player, target_player ) )		return false;
				
				// CHECK is set before the energy test. With fewer than 3 energy cards the state
				// stays CHECK, so later calls return false until Stop resets it to NONE.
				m_State = STATE.CHECK;

				// エナジーが足りない
				if( current_player.EnergyCard.Count < TARGET_ENERGY_NUM )	return false;

				m_State = STATE.EXEC_WAIT;
				return true;
			}
			
			else if( m_State == STATE.EXEC_WAIT )
			{
				// EXEC_WAIT keeps reporting true until Start moves the state on.
				return( true );
			}

			return false;
		}

		public override bool Start( Player current_player,
									Player target_player,
									PlayLogInfo log )							// true= 続けて動いて良い
		{
			if( m_State == STATE.EXEC_WAIT )
			{
				// The side whose ID matches PlayPlayerID shows the confirm window. The other side
				// waits for the log.
				m_State = (StateInfo.PlayPlayerID == current_player.Info.ID) ?
						  STATE.FADE :
						  STATE.CONNECT_WAITING;
				return true;
			}

			Stop();
			return false;
		}
		
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool		ret = false;
			bool		play_own = (StateInfo.PlayPlayerID == current_player.Info.ID);

			switch( m_State )
			{
			// フェードイン
			case STATE.FADE:
				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
				Field.Instance.m_FieldUI.FadeIn( 0.4f );
				// A new log is created here and filled in by the confirm callbacks and the energy
				// selection.
				PlayLogInfo = new PlayLogInfo( StateInfo );
				PlayLogInfo.LogType = Battle.PlayLogInfo.TYPE.SKILL;
				m_State = STATE.CONFIRM;
				break;

			case STATE.CONFIRM:
				Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Skill_Confirm" ) );
				Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
				Field.Instance.m_FieldUI.SetConfirmButtonActive( true );
				if( ChessClock.Instance.IsStop() )
				{
					ChessClock.Instance.CountStart( Info.PlayerType );
				}
				// Yes only records the answer. The log is added after energy selection, so one
				// entry carries the answer plus the chosen indices.
				Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack( () => {
					ChessClock.Instance.StopTime();
					PlayLogInfo.Param[ (int)SKILL_PARAM_0538.SELECT_CONFIRM ] = (int)SELECT_TYPE.YES;
					m_State = STATE.ENERGY_DROP_IN;
				});
				// No adds the log at once, because no selection follows, and closes the window.
				Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack( () => {
					ChessClock.Instance.StopTime();
					PlayLogInfo.Param[ (int)SKILL_PARAM_0538.SELECT_CONFIRM ] = (int)SELECT_TYPE.NO;
					PlayLog.Instance.AddLog( PlayLogInfo );
					m_State = STATE.CLOSE;
				});

				m_State = STATE.CONFIRM_WAIT;
				break;

			// 相手の判断待ち
			case STATE.CONNECT_WAITING:
				// Outside PvP, each Update in this state adds a SKILL log stamped with the current
				// player's ID before GetLog is read.
				if( !Setting.Instance.m_IsPvp )
				{
					PlayLogInfo log = new PlayLogInfo( StateInfo.Clone() );
					log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					log.LogType = Battle.PlayLogInfo.TYPE.SKILL;
					PlayLog.Instance.AddLog( log );
				}

				if( ChessClock.Instance.IsStop() )
				{
					ChessClock.Instance.CountStart( Info.PlayerType );
				}

				// 相手の行動が来た
				PlayLogInfo getlog = PlayLog.Instance.GetLog();
				if( getlog != null )
				{
					ChessClock.Instance.StopTime();

					// A log of another type is passed to phase.CommonPlayLogSetting and the skill
					// keeps waiting. A SKILL log decides between dropping energy and finishing
					// with nothing done.
					if( getlog.LogType == Battle.PlayLogInfo.TYPE.SKILL )
					{
						PlayLogInfo = getlog;
						if( PlayLogInfo.Param[ (int)SKILL_PARAM_0538.SELECT_CONFIRM ] == (int)SELECT_TYPE.YES )
						{
							m_State = STATE.ENERGY_DROP_IN;
						}
						else
						{
							m_State = STATE.EXEC;
						}
					}
					else
					{
						phase.CommonPlayLogSetting( getlog );
					}
				}
				break;

			case STATE.ENERGY_DROP_IN:
				Field.Instance.m_FieldUI.FadeOut();
				Field.Instance.m_FieldUI.SetConfirmButtonActive( false );

				m_EnergyToDrop.TypeClear();
				if( play_own )
				{
					m_EnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
					m_EnergyToDrop.SelectCardListFlow.NeedNum		 = TARGET_ENERGY_NUM;
				}
				else
				{
					// On the replaying side, the count and indices come from the log. For example,
					// a count of 3 reads slots 5, 6 and 7.
					int			num		= PlayLogInfo.Param[ (int)SKILL_PARAM_0538.SELECT_ENERGY_NUM ];
					m_EnergyToDrop.m_SelectNum = num;
					for( int i = 0; i < num; i++ )
					{
						m_EnergyToDrop.AddSelectIndex( PlayLogInfo.Param[ (int)SKILL_PARAM_0538.SELECT_ENERGY_INDEX_1 + i ] );
					}
				}
				m_EnergyToDrop.StartFlow( play_own, current_player, target_player );
				m_State = STATE.ENERGY_DROP;
				break;

			case STATE.ENERGY_DROP:
				if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Info ) )
				{
					// The choosing side stores its selection and adds the log that already holds
					// SELECT_CONFIRM = YES.
					if( play_own )
					{
						int		num = m_EnergyToDrop.m_SelectNum;
						PlayLogInfo.Param[ (int)SKILL_PARAM_0538.SELECT_ENERGY_NUM ] = num;
						for( int i = 0; i < num; i++ )
						{
							PlayLogInfo.Param[ (int)SKILL_PARAM_0538.SELECT_ENERGY_INDEX_1 + i ] = m_EnergyToDrop.m_SelectIndex[i];
						}
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					// The remaining steps chain: each flow starts only after the previous
					// UpdateFlow returns true.
					m_LifeDamage.StartFlow( LIFE_DAMAGE_PARAM );
					m_State = STATE.LIFE_DAMAGE;
				}
				break;

			case STATE.LIFE_DAMAGE:
				if( m_LifeDamage.UpdateFlow( phase, Info, current_player, target_player ) )
				{
					m_DeckDrawToLife.StartFlow( DECK_TO_LIFE_NUM );
					m_State = STATE.DECK_TO_LIFE;
				}
				break;

			case STATE.DECK_TO_LIFE:
				if( m_DeckDrawToLife.UpdateFlow( phase, current_player, target_player ) )
				{
					// Life is shuffled once the deck card has been added to it.
					LifeShuffle( current_player );
					m_State = STATE.EXEC;
				}
				break;

			// フェードアウト
			case STATE.CLOSE:
				Field.Instance.m_FieldUI.SetConfirmButtonActive( false
				);
				Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
				// The fade-out callback moves to EXEC after the 0.5 s fade. CLOSE_WAIT holds until
				// then. This path runs only on the choosing side.
				Field.Instance.m_FieldUI.FadeOut( () => {
					m_State = STATE.EXEC;
				}, 0.5f );
				m_State = STATE.CLOSE_WAIT;
				break;

			case STATE.EXEC:
				ret = true;
				break;
			}
			return ( ret );
		}

		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}
	}
}
