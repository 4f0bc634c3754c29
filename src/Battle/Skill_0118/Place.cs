/*
 * Implements a place skill that draws one card from the deck when IsPlaceSkill holds for the state
 * and the owner's hero has Color "4" and passes IsFeatureSaiyajin. IsExecute runs those checks and
 * moves to PLACE_EXEC on success, Start then sets DRAW, and two Update calls draw and then report
 * the end. Stop and Reset return it to NONE, while AlreadyDone jumps to END.
 */
using UnityEngine;

namespace Battle.Skill_0118
{
	public class Place : DefaultPlace
	{
		
		//【ステート】
		private enum STATE
		{
			NONE		= 0,
			PLACE		,
			PLACE_EXEC	,
			DRAW		,
			END			,
		}
		private STATE				m_State;
		/// <summary>
		/// Assigned only in Start; IsSkillExecute reads it, so that check depends on Start having
		/// run first.
		/// </summary>
		private Player				m_CurrentPlayer;
		//========================================================================
		// 生成
		//========================================================================
		public Place()
		{
		}

		//========================================================================
		// 生成
		//========================================================================
		public static SkillBase Create()
		{
			return new Place();
		}

		//========================================================================
		// 発動条件
		//========================================================================
		protected override bool IsSkillExecute()
		{
			// Repeats IsExecute's checks, but with the stored player and the base StateInfo
			// instead of passed-in arguments.
			if( !IsPlaceSkill( StateInfo ) )
			{
				return false;
			}
			if( m_CurrentPlayer.HeroCard.Color != "4" )
			{
				return false;
			}
			if( !CardTable.IsFeatureSaiyajin( m_CurrentPlayer.HeroCard.FeatureID ) )
			{
				return false;
			}
			return true;
		}

		//========================================================================
		// エフェクト再生中であるか
		//========================================================================
		protected override bool IsPlayEffectState()
		{
			// Reports the effect as playing only during the single DRAW step.
			if( m_State == STATE.DRAW )
			{
				return true;
			}
			return false;
		}
	
		//========================================================================
		// 実行可能か
		//========================================================================
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				if( !IsPlaceSkill( state_info ) )
				{
					return false;
				}
				// Set before the hero checks, so a failed check leaves the state at PLACE, which
				// no later IsExecute or Start moves on.
				m_State	= STATE.PLACE;
				if( current_player.HeroCard.Color != "4" )
				{
					return false;
				}
				if( !CardTable.IsFeatureSaiyajin( current_player.HeroCard.FeatureID ) )
				{
					return false;
				}
				m_State	= STATE.PLACE_EXEC;
				return true;
			}	
			// A passed check stays listed through the rechecks until Start moves it on.
			if( m_State == STATE.PLACE_EXEC )
			{
				return true;
			}
			return false;
		}
		
		//========================================================================
		// 実行
		//========================================================================
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// The player is stored even when Start refuses, for example when called in PLACE or
			// END.
			m_CurrentPlayer = current_player;
			if( m_State == STATE.PLACE_EXEC )
			{
				m_State	= STATE.DRAW;
				return true;
			}
			return false;
		}
		
		//========================================================================
		// 更新
		//========================================================================
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool			is_end			= false;
			switch( m_State )
			{
				case STATE.DRAW:
				{
					// Draws one card and ends on the following Update, so the skill needs two
					// calls: DRAW returns false and END returns true.
					CommonDeckDraw( phase, current_player, target_player, 1 );
					m_State	= STATE.END;
				}break;

				case STATE.END:
				{
					is_end	= true;
				}break;

			}

			return is_end;
		}
		
		//========================================================================
		// 停止
		//========================================================================
		public override void Stop()
		{
			m_State = STATE.NONE;
		}
		
		//========================================================================
		// リセット
		//========================================================================
		public override void Reset()
		{
			Stop();
		}

		//========================================================================
		// 発動済みにする
		//========================================================================
		public override void AlreadyDone()
		{
			// Marks the skill finished without drawing: the next Update returns true, and
			// IsExecute returns false from END.
			m_State	= STATE.END;
		}
	}
}
