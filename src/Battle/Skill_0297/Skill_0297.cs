/*
 * Defines two skills for one card. Attack configures DefaultAttack to draw one card with no
 * power-up and a LEADER target. Eternity applies a field-wide power boost of 8000 while every one
 * of the owner's character cards is in REST, and removes the boost as soon as one is not.
 */
using UnityEngine;

namespace Battle.Skill_0297
{
	public class Attack : DefaultAttack
	{
		private const int		DRAW_PARAM				= 1;										//1	... 引く枚数
		private const int		POWER_UP_PARAM			= 0;										//0	... パワーアップ量

		/// <summary>
		/// Only the draw count is non-zero; the zero POWER_UP_PARAM fills two of the SetParam
		/// arguments.
		/// </summary>
		public static SkillBase Create()
		{
			Attack			obj		= new Attack();

			obj.SetParam( DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.LEADER, POWER_UP_PARAM, DefaultAttack.DRAW_TYPE.HAND );

			return ( obj );
		}
	}
	
	//--------------------------------

	public class Eternity : SkillBase
	{
		private const int		POWER_UP_PARAM			= 8000;										//パワーアップ量

		private bool			m_IsExecute				= false;
		private Player			m_CurrentPlayer			= null;
		private Player			m_TargetPlayer			= null;

		public static SkillBase Create()
		{
			return ( new Eternity() );
		}

		//自分のスキルタイプを渡す
		public override SKILL_TYPE GetSkillType()
		{
			return ( SKILL_TYPE.ETERNITY );
		}

		/*
		 * 効果のエフェクトを再生するかどうか
		 */
		public override bool IsPlayEffect()
		{
			return ( m_IsExecute );
		}

		//常設効果
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0.0f,0.0f,0.0f) );
		}

		/*
		 * 実行できるかどうか
		 */
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// exec becomes true if any character card is not in REST. An empty character area
			// leaves it false, so the boost can apply even with no characters on the field.
			bool	exec	= false;

			for( int i=0; i<current_player.CharacterCard.Count; i++ )
			{
				if( current_player.CharacterCard[i].IsState( CardInfo.STATE.REST ) == false )
				{
					exec			= true;

					break;
				}
			}

			// While the boost is active, it is removed once any character leaves REST. IsExecute
			// returns false either way, so Start is not called a second time.
			if( m_IsExecute )
			{
				if( exec == true )
				{
					Stop();

					m_IsExecute		= false;
				}

				return ( false );
			}

			if( IsEnableSkill( current_player, target_player ) == false )
			{
				return ( false );
			}

			return ( exec == false );
		}

		/*
		 * スキル発動開始
		 */
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer	= current_player;
			m_TargetPlayer	= target_player;

			if( m_IsExecute == false )
			{
				m_IsExecute		= true;

				return ( true );
			}

			return ( false );
		}

		/*
		 * スキル発動更新
		 */
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool	ret				= true;

			// Update finishes in a single call, applying the boost with the players stored by
			// Start.
			BattleFieldPowerUp( StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, null );

			return ( ret );
		}
		
		/*
		 * スキル発動終了
		 */
		public override void Stop()
		{
			// Removes the same 8000 that Update applied, using the players stored by Start.
			BattleFieldPowerDown( StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, null );
			m_IsExecute			= false;
		}
		
		/*
		 * リセット
		 */
		public override void Reset()
		{
			if( m_IsExecute == true )
			{
				Stop();
			}

			// Reset ends with m_IsExecute false, so Start can apply the boost again once
			// IsExecute sees all characters resting.
			m_IsExecute		= false;
		}
	}	
}
