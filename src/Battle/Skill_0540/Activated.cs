/*
 * Runs a battle-phase activated skill for a card in the HERO position. It moves one bullet card
 * whose SysID equals TARGET_SYS_ID to energy, then adds 15000 battle-field power and 1 strike. The
 * boost stays while the state is UP_WAITING. PowerReset undoes it at the next IsCurrentBattlePhase
 * check or on Reset, and leaves END so the skill can close at turn end. The bullet choice is
 * shared through the play log.
 */
using UnityEngine;
using Battle;
namespace Battle.Skill_0540
{
	public class Activated : SkillBase
	{
		public enum SKILL_PARAM_0540
		{
			/// <summary>
			/// Param slots: the selection count goes at 3 and indices follow from 4, so one pick
			/// uses slot 4.
			/// </summary>
			SELECT_BULLET_NUM		= 3,
			SELECT_BULLET_INDEX,
		}

		const int				POWER_UP_PARAM		= 15000;		// 発動力
		const int				STRIKE_PARAM		= 1;

		enum STATE
		{
			NONE,

			BULLET_TO_ENERGY_IN,
			BULLET_TO_ENERGY,
			UP_PARAM,
			UP_WAITING,

			END,
		}

		STATE					m_State;
		Player					m_CurrentPlayer;
		Player					m_TargetPlayer;
		const int				SELECT_NUM			= 1;
		string					TARGET_SYS_ID		= "544";

		BulletToEnergy			m_BulletToEnergy	= new BulletToEnergy();

		public Activated()
		{
		}

		public static new SkillBase Create()
		{
			return new Activated();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_BATTLE;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0 );
		}

		public override bool IsPlayEffect()
		{
			return false;
		}

		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE )		return true;
			
			return false;
		}

		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				// 実行可能バトルフラグがたっていなければ抜ける
				if( !IsEnableSkill( current_player, target_player ) )														return ( SetReady( false ) );
				// The skill can be used in BATTLE or DEFENSE. In DEFENSE the turn check uses
				// target_player, because the turn belongs to the other side.
				if( state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE )				return ( SetReady( false ) );

				if( state_info.Phase != StateInfo.PHASE.DEFENSE )
				{
					if( !IsCurrentTurn( state_info, current_player ) )														return ( SetReady( false ) );
				}
				else
				{
					if( !IsCurrentTurn( state_info, target_player ) )														return ( SetReady( false ) );
				}

				if( Info.Position != CardInfo.POSITION.HERO ) 																return ( SetReady( false ) );

				// At least one bullet with the matching SysID must exist for the selection flow to
				// have a card to choose.
				for( int i = 0; i < current_player.BulletCard.Count; i++ )
				{
					if( current_player.BulletCard[i].SysID == TARGET_SYS_ID )
					{
						return ( SetReady( true ) );
					}
				}
				
				return ( SetReady( false ) );
			}

			else
			{
				// While running, a battle-phase check triggers PowerReset. It only acts in
				// UP_WAITING and then moves to END.
				if( IsCurrentBattlePhase( state_info, current_player, null ) )
				{
					PowerReset();
				}

				// Only END at turn end returns true, which leads Start to call Stop and return to
				// NONE.
				if( m_State == STATE.END && IsEndTurn( state_info ) )		return true;
				
				return ( SetReady( false ) );
			}
		}

		public override bool Start( Player current_player,
									Player target_player,
									PlayLogInfo log )							// true= 続けて動いて良い
		{
			m_CurrentPlayer = current_player;
			m_TargetPlayer	= target_player;
			if( m_State == STATE.NONE )
			{
				// ログのセットアップ
				PlayLogInfo = log;

				m_State = STATE.BULLET_TO_ENERGY_IN;

				SetReady( false );

				return true;
			}
			
			Stop();
			return false;
		}
		
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool		ret = false;
			// Taken from the log set in Start: the choosing side selects, and the other side
			// replays the logged indices.
			bool		play_own = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
			switch( m_State )
			{
			case STATE.BULLET_TO_ENERGY_IN:
				m_BulletToEnergy.TypeClear();
				if( play_own )
				{
					// The selection requires NeedNum cards and is restricted to TARGET_SYS_ID, so
					// exactly one matching bullet is picked.
					m_BulletToEnergy.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
					m_BulletToEnergy.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_ID );
					m_BulletToEnergy.SelectCardListFlow.NeedNum = SELECT_NUM;
					m_BulletToEnergy.SelectCardListFlow.AddTargetID( TARGET_SYS_ID );
				}
				else
				{
					int		num = PlayLogInfo.Param[ (int)SKILL_PARAM_0540.SELECT_BULLET_NUM ];
					m_BulletToEnergy.m_SelectNum = num;
					for( int i = 0; i < num; i++ )
					{
						m_BulletToEnergy.AddSelectIndex( PlayLogInfo.Param[ (int)SKILL_PARAM_0540.SELECT_BULLET_INDEX + i ] );
					}
				}
				m_BulletToEnergy.StartFlow( play_own, current_player, target_player, SelectCardToEnergy.TYPE.DEFAULT );
				m_State = STATE.BULLET_TO_ENERGY;
				break;

			case STATE.BULLET_TO_ENERGY:

				if( m_BulletToEnergy.UpdateFlow( phase, StateInfo, Info ) )
				{
					if( play_own )
					{
						int		num = m_BulletToEnergy.m_SelectNum;
						PlayLogInfo.Param[ (int)SKILL_PARAM_0540.SELECT_BULLET_NUM ] = num;
						for( int i = 0; i < num; i++ )
						{
							PlayLogInfo.Param[ (int)SKILL_PARAM_0540.SELECT_BULLET_INDEX + i ] = m_BulletToEnergy.m_SelectIndex[i];
						}
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					m_State = STATE.UP_PARAM;
				}
				break;

			case STATE.UP_PARAM:
				// Power and strike are raised together; PowerReset reverses both with the same
				// amounts.
				BattleFieldPowerUp( StateInfo, current_player, target_player, POWER_UP_PARAM );
				CheckUpdateStrikeParam( m_CurrentPlayer, STRIKE_PARAM );		// ストライクを増やす
				Card.Info.Strike += STRIKE_PARAM;
				Card.Info.IsUpdateParam = true;
				m_State = STATE.UP_WAITING;

				break;

			// UP_WAITING reports done while keeping the boost active. END is the state left after
			// PowerReset.
			case STATE.UP_WAITING:
			case STATE.END:
				ret = true;
				break;
			}
			return ( ret );
		}
		
		/// <summary>
		/// Only END returns to NONE. UP_WAITING is kept so the boost survives until PowerReset
		/// removes it.
		/// </summary>
		public override void Stop()
		{
			switch( m_State )
			{
			case STATE.END:
				m_State = STATE.NONE;
				break;
				
			default:
				break;
			}
		}

		/// <summary>
		/// Removes any active boost first, then forces NONE from any state.
		/// </summary>
		public override void Reset()
		{
			PowerReset();
			m_State = STATE.NONE;
		}
		
		/// <summary>
		/// Acts only in UP_WAITING and then sets END, so a second call does nothing and the power
		/// is not lowered twice.
		/// </summary>
		void PowerReset()
		{
			if( m_State == STATE.UP_WAITING )
			{
				BattleFieldPowerDown( StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, null, false );
				CheckUpdateStrikeParam( m_CurrentPlayer, STRIKE_PARAM );		// ストライクを戻す
				Card.Info.Strike -= STRIKE_PARAM;
				Card.Info.IsUpdateParam = true;
				m_State = STATE.END;
			}
		}
	}
}
