/*
 * Adds an attack skill that grants 9000 power and draws nothing, but only when the defending
 * player holds at most three energy cards. IsExecute checks eligibility once per attack, using
 * m_IsAttackDone as a latch. Once it succeeds, m_IsExecute keeps the skill holding until the card
 * leaves its effect position or the base reservation state ends. Stop clears both flags before
 * delegating to the base stop.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0580
{
	//Ｓ「月人　聖那」
	public class Attack : DefaultAttack
	{
		/// <summary>
		/// The energy check passes when the opponent's energy count is at or below this value: 3
		/// cards pass and 4 do not.
		/// </summary>
		readonly int ENERGY_BORDER = 3;
		
		//攻撃上昇値
		readonly int POWER_UP_PARAM = 9000;

		/// <summary>
		/// Set after the first full eligibility check so it is not repeated for the same attack; it
		/// is cleared again when no reservation exists or on Stop.
		/// </summary>
		bool m_IsAttackDone = false;
		/// <summary>
		/// True once the energy condition passed, so later calls keep the skill holding through the
		/// second branch.
		/// </summary>
		bool m_IsExecute = false;

		//生成
		public static SkillBase Create()
		{
			Attack skill = new Attack();

			// The arguments give a draw of 0, a power increase of POWER_UP_PARAM, target type NONE
			// and draw type HAND.
			skill.SetParam
			(
				0,
				skill.POWER_UP_PARAM,
				DefaultAttack.TARGET_TYPE.NONE,
				0,
				DefaultAttack.DRAW_TYPE.HAND
			);
			
			return skill;
		}

		//対象フェイズで実行できる処理が存在するか
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_DefState == DEF_STATE.NONE
			&&  m_IsAttackDone == false )
			{
				//近接戦闘の時は、攻撃演出に移る前に、実行.

				//バトルフェイズで対象のスキルか判断する.
				if( IsExecuteAttackSkill( state_info, current_player ) == false )
				{
					return false;
				}
				
				//スキルが使えるか
				if( IsEnableSkill( current_player, target_player ) == false )
				{
					return false;
				}

				// Only LEADER and BATTLE add a check; any other target type passes straight
				// through.
				switch( m_TargetType )
				{
				case DefaultAttack.TARGET_TYPE.LEADER:
					{
						//リーダー攻撃でなければならない.
						if( IsLeaderAttack( current_player, target_player ) == false )
						{
							return false;
						}
					}
					break;
				case DefaultAttack.TARGET_TYPE.BATTLE:
					{
						//キャラ攻撃でなければならない.
						if( IsBattleAttack( current_player, target_player ) == false )
						{
							return false;
						}
					}
					break;
				}
			
				// The latch is set before the energy test, so a failed test still counts as
				// checked for this attack.
				m_IsAttackDone = true;

				//相手のエナジーが3枚以下.
				if( target_player.EnergyCard.Count > ENERGY_BORDER )
				{
					return false;
				}

				m_IsExecute = true;

				//覚えておく.
				m_StateInfo = state_info;
				// The current player is kept alongside the state info.
				aip = current_player;


				return true;
			}
			else
			if( m_DefState == DEF_STATE.NONE
			&&  m_IsExecute == true )
			{
				//行動済みのスキルが、すでに移動していないか.
				if( IsEffectExitPos( Info ) == true )
				{
					Stop();
					return false;
				}
				
				//処理を抜けさせない.
				return true;
			}
			
			// With a reservation pending, execution is held until the battle end or turn end that
			// the end type names, or until the card leaves its effect position.
			switch( m_EndType )
			{
			case END_TYPE.BATTLE_END:
				{
					//バトルフェイズに、自分が自分へのバトルフェイズの場合.
					if( IsCurrentBattlePhase( state_info, current_player, null ) == false
					&& IsEffectExitPos( Info ) == false )
					{
						return false;
					}
				}
				break;
			case END_TYPE.TURN_END:
				{
					//エンドフェイズかチェック
					if( IsEndTurn( state_info ) == false
					&& IsEffectExitPos( Info ) == false )
					{
						return false;
					}
				}
				break;
			default:
				break;
			}

			//予約なしだったら抜ける.
			if( m_DefState == DEF_STATE.NONE )
			{
				//戦闘IN前提の予約なので
				m_IsAttackDone = false;
				m_IsExecute = false;
				return false;
			}
			
			//予約があれば実行してあげる.
			return true;
		}

		//処理を強制的に終了させたい場合.
		public override void Stop()
		{
			m_IsAttackDone = false;
			m_IsExecute = false;
			base.Stop();
		}
	}
}
