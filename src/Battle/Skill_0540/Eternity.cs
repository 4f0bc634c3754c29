/*
 * Applies a continuous 5000 field power-up to the current player while they have fewer life cards
 * than the opponent. Start works as a toggle: the first call begins the effect, and the next call
 * stops it. IsExecute asks for that next call once life counts are equal, or the player has more,
 * or the skill is disabled. For example, 3 life against 5 starts it, and 5 against 5 ends it.
 */
using UnityEngine;
using Battle;
namespace Battle.Skill_0540
{
	// 自動
	public class Eternity : SkillBase
	{
		const int				POWER_UP_PARAM	 = 5000;
		
		Player					m_CurrentPlayer;

		/// <summary>
		/// Tracks whether the effect is active. IsRunning reports it, and it selects which half of
		/// IsExecute and Start runs.
		/// </summary>
		bool					m_IsExecute;			// true= 条件が揃った
		bool					m_IsPlayEffect;
		
		//==========================================================
		//
		// 公開メソッド
		//
		//==========================================================
		public Eternity()
		{

		}

		public static new SkillBase Create()
		{
			return new Eternity();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ETERNITY;
		}

		public override bool IsPlayEffect()
		{
			return m_IsPlayEffect;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), 0 );
		}
		
		public override bool IsRunning( Player current_player, Player target_player )
		{
			return m_IsExecute;
		}

		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Cleared on every call and set only when the effect is about to start, so the skill
			// effect plays once per activation.
			m_IsPlayEffect = false;

			if( !m_IsExecute )
			{
				// 実行可能バトルフラグがたっていなければ抜ける
				if( !IsEnableSkill( current_player, target_player ) )		return false;

				// ライフが相手より少ない
				if( current_player.LifeCard.Count < target_player.LifeCard.Count )
				{
					m_IsPlayEffect = true;
					return ( true );
				}

				else
				{
					return ( false );
				}
			}

			else
			{
				// While active, losing the enabled flag also returns true, so the following Start
				// call removes the power.
				if( !IsEnableSkill( current_player, target_player ) )
				{
					return ( true );
				}

				// ライフが相手と同じか多い
				if( current_player.LifeCard.Count >= target_player.LifeCard.Count )
				{
					return ( true );
				}
			}

			return ( false );
		}

		public override bool Start( Player current_player,
									Player target_player,
									PlayLogInfo log = null )					// true= 続けて動いて良い
		{
			if( !m_IsExecute )
			{
				m_CurrentPlayer		= current_player;
				m_IsExecute			= true;
				return true;
			}
			
			// Second Start call: removes the power through Stop and reports that nothing
			// continues.
			Stop();
			m_IsExecute				= false;
			return false;
		}
		
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			// Each Update call applies the power-up to m_CurrentPlayer, stored in Start, and
			// reports done.
			CommonFieldPowerUp( m_CurrentPlayer, POWER_UP_PARAM );		// 自分全体パワーアップ
			return ( true );
		}
		
		public override void Stop()
		{
			CommonFieldPowerDown( m_CurrentPlayer, POWER_UP_PARAM, null, false );
			m_IsExecute = false;
		}
	}
}
