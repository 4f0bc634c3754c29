/*
 * Holds three skills of one card. Activated works from the hero position in the main phase: it
 * makes the current player drop one energy card. If the opponent has energy, it then runs a second
 * drop of one of the opponent's energy cards through a separate flow with the players swapped,
 * coordinated through PlayLog and a ChessClock and falling back to a random pick on time-out.
 * Attack and Cooperation only fix parameters on DefaultAttack and DefaultCooperation.
 */
using UnityEngine;

namespace Battle.Skill_0568
{
	public class Activated : SkillBase
	{
		/// <summary>
		/// Param slots are own count 3 and index 4, and enemy count 5 and index 6. Slot 7 holds a
		/// USED_RANDOM flag recording whether the enemy pick came from a time-out.
		/// </summary>
		public enum SKILL_PARAM_0568
		{
			SELECT_OWN_ENERGY_NUM	= 3,
			SELECT_OWN_ENERGY_INDEX	= 4,
			SELECT_ENEMY_ENERGY_NUM	= 5,
			SELECT_ENEMY_ENERGY_INDEX= 6,
			USED_RANDOM				= 7,
		}
		private enum USED_RANDOM
		{
			NO,
			YES,
		}

		private const int SELECT_OWN_NUM = 1;
		private const int SELECT_ENEMY_NUM = 1;

		private enum STATE
		{
			NONE,
			FADE,
			OWN_ENERGY_DROP,
			ENEMY_ENERGY_DROP,
			TIME_OUT_AFTER,
			CONNECT_WAITING,
			EXEC,
		}

		private STATE			m_State;
		private int				m_ExecTurn;
		private EnergyToDrop	m_OwnEnergyToDrop		= new EnergyToDrop();
		private EnergyToDrop	m_EnemyEnergyToDrop		= new EnergyToDrop();

		//=================================================================================
		public Activated(){}
		public static SkillBase Create(){ return new Activated(); }
		public override SKILL_TYPE GetSkillType(){ return SKILL_TYPE.ACTIVATED_MAIN; }

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f );
		}

		public override bool IsPlayEffect(){ return false; }

		//=================================================================================
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE ){ return true; }
			return false;
		}

		//=================================================================================
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				// Besides the phase and turn checks, the card must be in the HERO position and one
				// energy card of any kind is enough.
				if( !IsEnableSkill( current_player, target_player ) ){ return SetReady( false ); }
				if( state_info.Phase != StateInfo.PHASE.MAIN ){ return SetReady( false ); }
				if( !IsCurrentTurn( state_info, current_player ) ){ return SetReady( false ); }

				if( Info.Position != CardInfo.POSITION.HERO ){ return SetReady( false ); }
				if( current_player.EnergyCard.Count < 1 ){ return SetReady( false ); }

				m_ExecTurn = state_info.Turn;
				return SetReady( true );
			}

			if( m_ExecTurn == state_info.Turn ){ return SetReady( false ); }	//	プレイログに残っている場合、allmodeで同ターンに効果が重複する。animモードでは確実に重複する。
			return true;
		}

		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE )
			{
				PlayLogInfo		= log;

				SetReady( false );
				m_State	= STATE.FADE;
				return true;
			}

			Stop();
			return false;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool	is_exec	= false;

			switch( m_State )
			{
			case STATE.FADE:
				{
					// A live pick needs exactly SELECT_OWN_NUM energy card with no character
					// filter; a replay restores Param[3] and Param[4+i].
					bool	is_log_set	= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

					m_OwnEnergyToDrop.TypeClear();
					if( is_log_set )
					{
						m_OwnEnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
						m_OwnEnergyToDrop.SelectCardListFlow.NeedNum = SELECT_OWN_NUM;
					}
					else
					{
						int		num	= PlayLogInfo.Param[(int)SKILL_PARAM_0568.SELECT_OWN_ENERGY_NUM];
						m_OwnEnergyToDrop.m_SelectNum	= num;
						for( int i = 0; i < num; i++ )
						{
							m_OwnEnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0568.SELECT_OWN_ENERGY_INDEX+i] );
						}
					}

					m_OwnEnergyToDrop.StartFlow( is_log_set, current_player, target_player, false );
					m_State = STATE.OWN_ENERGY_DROP;
				}
				break;

			case STATE.OWN_ENERGY_DROP:
				if( m_OwnEnergyToDrop.UpdateFlow( phase, StateInfo, Info ) )
				{
					bool	is_log_set	= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					if( is_log_set )
					{
						int		num	= m_OwnEnergyToDrop.m_SelectNum;
						PlayLogInfo.Param[(int)SKILL_PARAM_0568.SELECT_OWN_ENERGY_NUM] = num;
						for( int i = 0; i < num; i++ )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0568.SELECT_OWN_ENERGY_INDEX+i] = m_OwnEnergyToDrop.m_SelectIndex[i];
						}

						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					// The own-energy log is finished, so the reference is cleared before the enemy
					// step builds or receives its own log.
					PlayLogInfo	= null;
					if( target_player.EnergyCard.Count > 0 )
					{
						OpponentSelectIn( current_player, target_player, false );

						m_EnemyEnergyToDrop.TypeClear();
						// The side for which IsPlayPlayerLog was false makes the enemy pick live,
						// on target_player's energy with the players swapped, under a fresh SKILL
						// log. The side that logged its own pick waits in CONNECT_WAITING for that
						// log.
						if( !is_log_set )
						{
							PlayLogInfo	= new PlayLogInfo( StateInfo );
							PlayLogInfo.LogType	= PlayLogInfo.TYPE.SKILL;

							m_EnemyEnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
							m_EnemyEnergyToDrop.SelectCardListFlow.NeedNum = SELECT_ENEMY_NUM;
							m_EnemyEnergyToDrop.StartFlow( true, target_player, current_player, false );
							m_State = STATE.ENEMY_ENERGY_DROP;
						}
						else
						{
							m_State = STATE.CONNECT_WAITING;
						}
					}
					else
					{
						// With no opponent energy, the skill ends without any enemy step.
						m_State = STATE.EXEC;
					}
				}
				break;

			case STATE.CONNECT_WAITING:
				// Outside PvP, each waiting call adds a SKILL log under target_player's ID with
				// both counts set to 0, so reading it back adds no enemy index.
				if( !Setting.Instance.m_IsPvp )
				{
					PlayLogInfo	log	= new PlayLogInfo( StateInfo.Clone() );
					log.LogStateInfo.PlayPlayerID	= target_player.Info.ID;
					log.LogType						= PlayLogInfo.TYPE.SKILL;
					log.Param[(int)SKILL_PARAM_0568.SELECT_OWN_ENERGY_NUM]	= 0;
					log.Param[(int)SKILL_PARAM_0568.SELECT_ENEMY_ENERGY_NUM]	= 0;
					PlayLog.Instance.AddLog( log );
				}

				// The target's clock is started whenever it is found stopped, and it is stopped as
				// soon as any log arrives.
				if( ChessClock.Instance.IsStop() )
				{
					ChessClock.Instance.CountStart( target_player.HeroCard.PlayerType );
				}

				PlayLogInfo	play_log = PlayLog.Instance.GetLog();
				if( play_log != null )
				{
					ChessClock.Instance.StopTime();

					if( play_log.LogType == PlayLogInfo.TYPE.SKILL )
					{
						PlayLogInfo	= play_log;

						// After a timed-out pick, RandomSelectIndex is called again with the same
						// arguments used on the recording side. The indices actually applied still
						// come from Param[5] and Param[6+i].
						if( PlayLogInfo.Param[(int)SKILL_PARAM_0568.USED_RANDOM] == (int)USED_RANDOM.YES )
						{
							RandomSelectIndex( target_player.EnergyCard.Count, SELECT_ENEMY_NUM );
						}

						int		num	= PlayLogInfo.Param[(int)SKILL_PARAM_0568.SELECT_ENEMY_ENERGY_NUM];
						m_EnemyEnergyToDrop.m_SelectNum	= num;
						for( int i = 0; i < num; i++ )
						{
							m_EnemyEnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0568.SELECT_ENEMY_ENERGY_INDEX+i] );
						}
						m_EnemyEnergyToDrop.StartFlow( false, target_player, current_player, false );
						m_State = STATE.ENEMY_ENERGY_DROP;
					}
					else
					{
						// Logs of other types are handed to the phase, and waiting continues on
						// the next call.
						phase.CommonPlayLogSetting( play_log );
					}
				}
				break;

			case STATE.ENEMY_ENERGY_DROP:
			case STATE.TIME_OUT_AFTER:
				// The time-out applies once, and only on the side that records the log.
				// SELECT_ENEMY_NUM random energy cards replace the selection and USED_RANDOM is
				// set to YES. The state then switches to TIME_OUT_AFTER, so this block is skipped
				// afterward while the flow keeps updating.
				if( m_State != STATE.TIME_OUT_AFTER && ChessClock.Instance.IsTimeOut( target_player.HeroCard.PlayerType ) && PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
				{
					int[]	index	= RandomSelectIndex( target_player.EnergyCard.Count, SELECT_ENEMY_NUM );
					m_EnemyEnergyToDrop.SelectCardListFlow.SelectCardClear();
					for( int i = 0; i < SELECT_ENEMY_NUM; i++ )
					{
						m_EnemyEnergyToDrop.SelectCardListFlow.SetRandomCard( target_player.EnergyCard[index[i]].Card );
					}
					PlayLogInfo.Param[(int)SKILL_PARAM_0568.USED_RANDOM]	= (int)USED_RANDOM.YES;
					m_EnemyEnergyToDrop.SelectCardListFlow.RandomCardSetFinish();
					m_State = STATE.TIME_OUT_AFTER;
				}

				if( m_EnemyEnergyToDrop.UpdateFlow( phase, StateInfo, Info ) )
				{
					// OpponentSelectEnd pairs with the earlier OpponentSelectIn and runs once the
					// enemy drop flow finishes, before the pick is logged.
					OpponentSelectEnd( current_player, target_player );

					bool	is_log_set	= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					if( is_log_set )
					{
						int		num	= m_EnemyEnergyToDrop.m_SelectNum;
						PlayLogInfo.Param[(int)SKILL_PARAM_0568.SELECT_ENEMY_ENERGY_NUM] = num;
						for( int i = 0; i < num; i++ )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0568.SELECT_ENEMY_ENERGY_INDEX+i] = m_EnemyEnergyToDrop.m_SelectIndex[i];
						}
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					m_State = STATE.EXEC;
				}
				break;

			case STATE.EXEC:
				is_exec	= true;
				break;
			}

			return is_exec;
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

	public class Attack : DefaultAttack
	{
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 5000;

		public Attack(){}
		public static SkillBase Create()
		{
			Attack	obj	= new Attack();
			// SetParam receives DRAW_PARAM 1, POWER_UP_PARAM 5000, the LEADER target type, 0 and
			// the HAND draw type; the attack behaviour itself comes from DefaultAttack.
			obj.SetParam( DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND );
			return obj;
		}
	}

	public class Cooperation : DefaultCooperation
	{
		public const int DRAW_NUM = 0;
		public Cooperation(){}
		public static SkillBase Create()
		{
			Cooperation	obj	= new Cooperation();
			// SetParam gets 0 and the HAND type; everything else comes from DefaultCooperation.
			obj.SetParam( 0, DefaultCooperation.TYPE.HAND );
			return obj;
		}
	}
}
