/*
 * Area skill that adds POWER_UP_PARAM to the owner's field characters through CommonFieldPowerUp
 * while this card is placed and the hero passes IsFeatureKami. IsExecute moves NONE to PLACE and
 * then PLACE_EXEC, Start turns PLACE_EXEC into UP_PARAM, and Update applies the power and enters
 * EXEC. From EXEC, the end of the turn or this card leaving its position makes IsExecute return
 * true, and Start then calls Stop, which removes the power and sets END. Reset returns to NONE so
 * a new placement can arm it again.
 */
using UnityEngine;

namespace Battle.Skill_0429
{
	/*エリアスキル
	　あなたのヒーローが[神]の場合、あなたのフィールドのキャラのパワー＋９０００。
	*/

	public class Place : DefaultPlace
	{
		//---------------------------------------------------
		// 定数
		//---------------------------------------------------
		const int POWER_UP_PARAM = 9000;

		//---------------------------------------------------
		// 変数
		//---------------------------------------------------
		enum STATE
		{
			NONE = 0,
			PLACE,			//エリアに置かれる
			PLACE_EXEC,		//置かれるが実行可能
			UP_PARAM,
			EXEC,
			END,
		}
		/// <summary>
		/// Once in END, IsExecute returns false until Reset sets NONE again.
		/// </summary>
		STATE	m_State;

		/// <summary>
		/// Set by Start and used for the power up and power down, so both affect the same player's
		/// field.
		/// </summary>
		Player 	m_CurrentPlayer;

		//--------------------------------------------------
		//--------------------------------------------------
		public Place()
		{}

		//--------------------------------------------------
		//--------------------------------------------------
		public static SkillBase Create()
		{
			return new Place();
		}

		//---------------------------------------------------
		protected override bool IsSkillExecute()
		{
			// Mirrors IsExecute's checks but reads the hero from m_CurrentPlayer, which is set
			// only when Start runs.
			if( !IsPlaceSkill( StateInfo ) )
			{
				return false;
			}

			if( !CardTable.IsFeatureKami( m_CurrentPlayer.HeroCard.FeatureID ) )
			{
				return false;
			}

			return true;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		protected override bool IsPlayEffectState()
		{
			return m_State == STATE.UP_PARAM;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				if( !IsPlaceSkill( state_info ) ) return false;
				// PLACE is recorded even when the hero check fails, so later calls return false
				// without checking again until Reset.
				m_State = STATE.PLACE;

				if( !CardTable.IsFeatureKami( current_player.HeroCard.FeatureID ) )
				{
					return false;
				}
				m_State = STATE.PLACE_EXEC;
				
				return true;
			}
			else if(m_State == STATE.PLACE_EXEC)
			{
				// Stays true until Start consumes PLACE_EXEC.
				return true;
			}
			else if(m_State == STATE.EXEC)
			{
				//ターン終了か、このカードがエリアから離れた時に効果を外す
				if( IsEndTurn( state_info ) || IsEffectExitPos( Info ) )
				{
					return true;
				}
			}

			return false;
		}

		//-----------------------------------
		//---------------------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;
			if( m_State == STATE.PLACE_EXEC)
			{
				m_State = STATE.UP_PARAM;
				// Returning true lets Update apply the power in UP_PARAM.
				return true;
			}
			else if( m_State == STATE.EXEC )
			{
				// Takes the bonus off and reports that nothing further needs updating.
				Stop();
				return false;
			}
			return false;
		}

		//---------------------------------------------------
		// 更新
		//---------------------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			// end starts true and no case sets it false, so Update finishes in a single call.
			bool end = true;

			switch( m_State )
			{
				case STATE.UP_PARAM:
				{
					// The full 9000 is added in one step; Stop removes the same constant.
					CommonFieldPowerUp( m_CurrentPlayer, POWER_UP_PARAM );
					m_State = STATE.EXEC;
				}
				break;
				
				case STATE.EXEC: 
					end = true;
					break;
			}

			return end;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override void Stop()
		{
			// Power is removed only from EXEC, the one state in which it was added.
			if( m_State == STATE.EXEC )
			{
				CommonFieldPowerDown( m_CurrentPlayer, POWER_UP_PARAM );
			}

			// END is set in every case, which also keeps IsExecute from rearming.
			m_State = STATE.END;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override void Reset()
		{
			Stop();
			m_State = STATE.NONE;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override void AlreadyDone()
		{
			// Moves any state except EXEC to END, leaving an applied bonus in place.
			if( m_State != STATE.EXEC )
			{
				m_State = STATE.END;
			}
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override void AutoSkillEvaluationData( Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data )
		{
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override int ExpectationPower()
		{
			// Reports 9000 in every state but END, including before the bonus has actually been
			// applied.
			if( m_State != STATE.END )
			{
				return POWER_UP_PARAM;
			}
			return 0;
		}
	}
}
