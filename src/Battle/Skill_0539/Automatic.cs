/*
 * Triggers an automatic skill when this card attacks the leader. In the battle phase it clears
 * REST, sets MOVE and lowers the card's strike by 1. IsExecute arms the skill and later reports
 * turn end. Start then either begins or stops it. Stop returns the strike only when the state
 * reached END.
 */
using UnityEngine;
using Battle;
namespace Battle.Skill_0539
{
	public class Automatic : SkillBase
	{
		/// <summary>
		/// Strike change applied in STRIKE_DOWN and given back in Stop.
		/// </summary>
		int						DOWN_STRIKE_PARAM = 1;
		
		protected enum STATE
		{
			NONE,
			
			ATTACK_END_WAIT,
			ACTIVE_OWN,
			STRIKE_DOWN,
			END,
		}

		STATE					m_State;
		Player					m_CurrentPlayer;
		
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

		public override bool IsPlayEffect()
		{
			return ( m_State == STATE.ACTIVE_OWN );
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), 0 );
		}

		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				// 実行可能バトルフラグがたっていなければ抜ける
				if( !IsEnableSkill( current_player, target_player ) )					return ( false );

				if( !IsAttack( current_player, Info ) )									return ( false );

				if( !IsLeaderAttack( current_player, target_player ) )					return ( false );

				m_State = STATE.ATTACK_END_WAIT;
			}
			
			// Reached in the same call right after arming from NONE. The skill stays armed across
			// calls, but drops back to NONE if it stops being enabled.
			if( m_State == STATE.ATTACK_END_WAIT )
			{
				// 実行できなくなった
				if( !IsEnableSkill( current_player, target_player ) )
				{
					m_State = STATE.NONE;
					return ( false );
				}
				
				// 実行準備状態でなければ抜ける
				if( !IsCurrentBattlePhase( state_info, current_player, null ) )			return ( false );
				
				return ( true );
			}

			else
			{
				// While running (ACTIVE_OWN through END), this returns true at turn end. Start
				// then finds the state is not ATTACK_END_WAIT and calls Stop.
				if( IsEndTurn( state_info ) )		return true;
			}

			return ( false );
		}

		public override bool Start( Player current_player,
									Player target_player,
									PlayLogInfo log )							// true= 続けて動いて良い
		{
			m_CurrentPlayer = current_player;
			
			if( m_State == STATE.ATTACK_END_WAIT )
			{
				m_State			= STATE.ACTIVE_OWN;
				return true;
			}
			
			Stop();
			return false;
		}
		
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool		ret	= false;

			switch( m_State )
			{
			// 発動中に
			case STATE.ACTIVE_OWN:
				{
					Info.SetState( CardInfo.STATE.REST, false );
					Info.SetState( CardInfo.STATE.MOVE, true );

					m_State = STATE.STRIKE_DOWN;
				}
				break;

			case STATE.STRIKE_DOWN:
				CheckUpdateStrikeParam( m_CurrentPlayer, -DOWN_STRIKE_PARAM );		// ストライクを減らす
				Card.Info.Strike -= DOWN_STRIKE_PARAM;
				Card.Info.IsUpdateParam = true;

				m_State = STATE.END;
				break;

			case STATE.END:
				ret = true;
				break;
			}
			return ( ret );
		}
		
		/// <summary>
		/// Only END has the strike change applied, so other states reset without touching Strike.
		/// </summary>
		public override void Stop()
		{
			// ちゃんと戻ってなければ戻す
			if( m_State == STATE.END )
			{
				CheckUpdateStrikeParam( m_CurrentPlayer, -DOWN_STRIKE_PARAM );		// ストライクを戻す
				Card.Info.Strike += DOWN_STRIKE_PARAM;
				Card.Info.IsUpdateParam = true;
			}
			
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}
	}
}
