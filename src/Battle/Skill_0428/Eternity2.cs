/*
 * Adds one Strike to this card while it sits in the character area and the opponent holds at most
 * LIFE_PARAM life cards. IsExecute arms the bonus, Start applies it once, and a later IsExecute
 * calls Stop to remove it when life rises above the limit or the card leaves the area. Both
 * changes first call CheckUpdateStrikeParam with the player captured in Start.
 */
using UnityEngine;
namespace Battle.Skill_0428
{
	/*
	　エターニティ２：
	 相手のライフが２枚以下の場合、このカードのSTRIKE＋１。
	*/
	 
	public class Eternity2 : SkillBase
	{
		/// <summary>
		/// Compared with target_player.LifeCard.Count: 2 or fewer turns the bonus on, and 3 or more
		/// turns it off.
		/// </summary>
		const int LIFE_PARAM = 2;
		const int UP_PARAM = 1;

		bool m_IsExecute;

		/// <summary>
		/// Captured in Start so Stop passes the same player to CheckUpdateStrikeParam.
		/// </summary>
		Player m_CurrentPlayer;
		//--------------------------------------------------
		//--------------------------------------------------
		public Eternity2()
		{
		}

		//--------------------------------------------------
		//--------------------------------------------------
		public static SkillBase Create()
		{
			return new Eternity2();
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
			return m_IsExecute;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject );
		}
		
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Position is computed once per call and used both for removing an active bonus and
			// for arming a new one.
			bool position = Info.Position == CardInfo.POSITION.CHARACTER; 

			if( m_IsExecute )
			{
				// Example: the opponent's life goes from 2 to 3 cards, so the bonus is removed
				// here and this call returns false.
				if( target_player.LifeCard.Count > LIFE_PARAM || !position )
				{
					Stop();
					m_IsExecute = false;
				}
				return false;
			}

			if( !position )
			{
				return false;
			}

			//相手の体力が二以下
			return ( target_player.LifeCard.Count <= LIFE_PARAM );

		}
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Assigned on every Start call, before the guard, so Stop always sees the latest
			// caller.
			m_CurrentPlayer = current_player;

			if( !m_IsExecute )
			{
				// CheckUpdateStrikeParam runs before the Strike change, both when the bonus is
				// added and when Stop removes it.
				CheckUpdateStrikeParam( m_CurrentPlayer, UP_PARAM );

				Info.Strike ++;
				Info.IsUpdateParam = true;
				
				m_IsExecute = true;
			}
			return false;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override void Stop()
		{
			CheckUpdateStrikeParam( m_CurrentPlayer, UP_PARAM );

			Info.Strike --;
			Info.IsUpdateParam = true;

			m_IsExecute = false;
		}
	}
}
