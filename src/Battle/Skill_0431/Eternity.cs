/*
 * During the battle or defense phase, while this card is in the character area, sets the
 * NON_ATTACK and NON_TARGET states on it through CardInfo.SetState. IsExecute arms the skill,
 * Start sets m_IsExecute, and Update applies the states. While active, IsExecute calls Stop at the
 * end of the turn to clear them.
 */
using UnityEngine;
namespace Battle.Skill_0431
{
	/*
	 エターニティ：
	 バトルフェイズまたは防御フェイズの時、このキャラは攻撃できず、
	 攻撃の対象にならない。
	*/

	public class Eternity : SkillBase
	{
		bool m_IsExecute;
		bool m_IsPlayEffect;

		//--------------------------------------------------
		//--------------------------------------------------
		public Eternity()
		{
		}

		//--------------------------------------------------
		//--------------------------------------------------
		public static SkillBase Create()
		{
			return new Eternity();
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ETERNITY;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override bool IsPlayEffect()
		{
			return true;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject );
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override bool IsRunning( Player current_player, Player target_player )
		{
			return m_IsExecute;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( !m_IsExecute )
			{
				// Arming needs either the battle or the defense phase; any other phase returns
				// false.
				if( state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE )
				{
					return false;
				}
				if( Info.Position != CardInfo.POSITION.CHARACTER )
				{
					return false;
				}
				m_IsPlayEffect = true;

				return true;
			}
			
			// Once active, only the end of the turn clears the states; a later phase change or
			// leaving the area does not.
			if( IsEndTurn( state_info ) )
			{
				Stop();
			}

			return false;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log = null )
		{
			if( !m_IsExecute )
			{
				m_IsExecute = true;
				// Returning true lets Update apply the states on the next step.
				return true;
			}

			return false;
		}

		//---------------------------------------------------
		// 更新
		//---------------------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			// No state is tracked here, so one Update call applies everything and finishes.
			bool end = true;

			Info.SetState( CardInfo.STATE.NON_ATTACK, true );
			Info.SetState( CardInfo.STATE.NON_TARGET, true );
			Info.NonTargetLvBorder = 1;

			return end;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override void Stop()
		{
			// Clears both flags set in Update and disarms, so the next battle or defense phase can
			// arm the skill again.
			Info.SetState( CardInfo.STATE.NON_ATTACK, false );
			Info.SetState( CardInfo.STATE.NON_TARGET, false );

			m_IsPlayEffect = false;
			m_IsExecute = false;
		}
	}
}
