/*
 * Builds several skills from shared base classes by passing fixed parameter values, and adds one
 * skill with its own logic. Skill_0083's Eternity raises its own card's Strike by one while the
 * owner has a card with SysID TARGET_CARD_SYSID in the energy or drop zone. It removes the raise
 * when no such card remains or the skill is reset.
 */
using UnityEngine;
using Battle;

namespace Battle
{
	namespace Skill_0082
	{
		// 効果
		public class Attack : DefaultAttack
		{
			/*	効果値		*/
			private const int DRAW_PARAM		= 1;
			private const int POWER_UP_PARAM	= 5000;

			public Attack()
			{
			}

			static public SkillBase Create()
			{
				Attack skill = new Attack();
				// The arguments go to DefaultAttack.SetParam in its own order: draw 1, power 5000,
				// target LEADER, 0, draw into HAND.
				skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND);
				return skill;
			}
		}
		
		public class Evolution : DefaultEvolution
		{
			private const int DRAW_NUM			= 1;
			private const int LIFE_BORDER		= 3;
			
			public Evolution()
			{
			}

			static public SkillBase Create()
			{
				Evolution skill = new Evolution();
				// Here the argument order is life border 3, then draw count 1, then HAND, which
				// differs from the order the constants are declared in.
				skill.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);
				
				return skill;
			}
		}
	}
	
	namespace Skill_0083
	{
		// 効果
		public class Attack : DefaultAttack
		{	
			/*	効果値		*/
			private const int DRAW_PARAM		= 1;
			private const int POWER_UP_PARAM	= 5000;

			public Attack()
			{
			}

			static public SkillBase Create()
			{
				Attack skill = new Attack();
				skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND);
				
				return skill;
			}
		}
		
		/// <summary>
		/// m_IsExecute records whether the +1 Strike is currently applied, and it is the guard that
		/// keeps the raise and its removal paired.
		/// </summary>
		public class Eternity : SkillBase
		{
			/*	対象カード		*/
			private	const	string	TARGET_CARD_SYSID		= "97";
			
			/*	効果値		*/
			private	const	int		UP_PARAM		= 1;
			
			private bool m_IsExecute;
			private Player m_CurrentPlayer;
			
			public Eternity()
			{
			}

			static public SkillBase Create()
			{
				return new Eternity();
			}
		
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.ETERNITY;
			}

			public override bool IsPlayEffect()
			{
				return m_IsExecute;
			}
			
			//	スキルエフェクトの再生
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0f,0f,0f), 0.0f);
			}
			
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				// While the raise is active, this only checks whether a target card remains, and
				// returns false so Start is not run again.
				if ( m_IsExecute )
				{
					if ( !IsTargetExist(current_player) )
					{
						Stop();
						m_IsExecute = false;
					}
				
					return false;
				}
				
				if ( !IsEnableSkill(current_player, target_player) )
				{
					return false;
				}
				
				return IsTargetExist(current_player);
			}

			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				m_CurrentPlayer = current_player;
				// The guard prevents a second increment if Start runs again while the raise is
				// active.
				if ( !m_IsExecute )
				{
					CheckUpdateStrikeParam(m_CurrentPlayer, UP_PARAM);
					Info.Strike ++;
					Info.IsUpdateParam = true;
					m_IsExecute = true;
				}
				
				return false;
			}

			public override void Stop()
			{
				// Relies on m_CurrentPlayer, which only Start sets. Nothing in this method guards
				// against a repeat call, so callers decide when it runs.
				CheckUpdateStrikeParam(m_CurrentPlayer, UP_PARAM);
				Info.Strike --;
				Info.IsUpdateParam = true;
				m_IsExecute = false;
			}
			
			public override void Reset()
			{
				// Stop runs only when the raise is active, so a reset without a prior Start does
				// not lower Strike below its base.
				if ( m_IsExecute )
				{
					Stop();
				}
				
				m_IsExecute = false;
			}
			
			/// <summary>
			/// Looks only in the energy and drop zones and compares SysID exactly. If both zones
			/// are empty, the result is false.
			/// </summary>
			private bool IsTargetExist(Player current_player)
			{
				for ( int i=0; i<current_player.EnergyCard.Count; i++ )
				{
					if ( current_player.EnergyCard[i].SysID == TARGET_CARD_SYSID )
					{
						return true;
					}
				}
				
				for ( int i=0; i<current_player.DropCard.Count; i++ )
				{
					if ( current_player.DropCard[i].SysID == TARGET_CARD_SYSID )
					{
						return true;
					}
				}
				
				return false;
			}
		}
	}
}
