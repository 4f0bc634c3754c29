/*
 * Lowers this card's cost by one while it is in hand and the hero passes CardTable.IsContainChar
 * for the given character string. IsExecute checks the condition, Start applies Cost-- once and
 * sets m_IsExecute, and Stop restores Cost++. When the card leaves the hand, the next IsExecute
 * call runs Stop, which pairs that decrement with one increment.
 */
using UnityEngine;
namespace Battle.Skill_0428
{
	/*
	 エターニティ１：
	 あなたのヒーローが【シャンパ】で、このカードが手札にある時、このカードのＣＯＳＴ－１。
	 */

	public class Eternity1 : SkillBase
	{
		/// <summary>
		/// True exactly while the cost reduction is applied; it keeps Start from decrementing
		/// twice.
		/// </summary>
		bool m_IsExecute;
		/// <summary>
		/// Set in Start only when the current player is StateInfo.PlayPlayerID and cleared at the
		/// top of every IsExecute call, so the effect shows only between a Start and the next
		/// check.
		/// </summary>
		bool m_IsEffect;
		//--------------------------------------------------
		//--------------------------------------------------
		public Eternity1()
		{
		}

		//--------------------------------------------------
		//--------------------------------------------------
		public static SkillBase Create()
		{
			return new Eternity1();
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
			return m_IsEffect;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override void PlaySkillEffect()
		{
			if( m_IsEffect )
			{
				EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject );
			}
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
			m_IsEffect = false;

			if( m_IsExecute )
			{
				// While active, only leaving the hand undoes the reduction; the hero condition is
				// not checked again.
				if( Info.Position != CardInfo.POSITION.HAND )
				{
					Stop();
					m_IsExecute = false;
				}
				return false;
			}

			if( Info.Position != CardInfo.POSITION.HAND )
			{
				return false;
			}

			// The hero condition is checked only before the reduction is applied.
			if( !CardTable.IsContainChar( current_player.HeroCard.CharaID, "シャンパ", null ) )
			{
				return false;
			}

			return true;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( !m_IsExecute )
			{
				m_IsEffect = (StateInfo.PlayPlayerID == current_player.Info.ID);

				// IsUpdateParam flags that the card's parameters changed after the cost edit.
				Info.Cost--;
				Info.IsUpdateParam = true;
				
				m_IsExecute = true;
			}
			// Start returns false whether or not it applied the reduction.
			return false;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override void Stop()
		{
			// Reverses Start's decrement; in this file it is reached from IsExecute only while
			// m_IsExecute is true.
			Info.Cost++;
			Info.IsUpdateParam = true;

			m_IsExecute = false;
		}
	}
}
