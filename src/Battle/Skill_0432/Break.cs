/*
 * Break skill that, on an opponent's attack while the hero matches TARGET_CARD_CHARID and the
 * owner has no bullet cards, sets this card's MOVE state and then adds POWER_UP_PARAM to the
 * owner's field characters. Start enters ACTIVE. Update clears REST and CONTROL, sets MOVE, waits
 * in UP_PARAM until MOVE is gone, applies the power, adds it to m_TotalUpParam and reaches EXEC.
 * From EXEC, IsExecute calls Stop at the end of the turn or when the card leaves, and Stop takes
 * off the whole recorded total at once.
 */
using UnityEngine;
namespace Battle.Skill_0432
{
	/*
	 ブレイク：
	相手のアタック時、あなたのヒーローが【シャンパ】でバレットがない場合、このカードを場に出す。
	その後、ターン終了時まであなたのフィールドのキャラのパワー＋２０００。
	*/

	public class Break : SkillBase
	{
		//---------------------------------------------------
		// 定数
		//---------------------------------------------------

		const string 		TARGET_CARD_CHARID		= "シャンパ";
		const int			POWER_UP_PARAM			= 2000;
		
		
		//---------------------------------------------------
		// 変数
		//---------------------------------------------------
		enum STATE 
		{
			NONE = 0,
			ACTIVE,
			UP_PARAM,
			EXEC,
		};

		STATE			m_State;
		Player 				m_CurrentPlayer;
		/// <summary>
		/// Total power added since the last Stop. Start also accepts EXEC, so two triggers in one
		/// turn add 2000 twice and leave 4000 here, all removed by one Stop.
		/// </summary>
		int 				m_TotalUpParam;

		//--------------------------------------------------
		//--------------------------------------------------
		public Break()
		{
		}

		//--------------------------------------------------
		//--------------------------------------------------
		public static SkillBase Create()
		{
			return new Break();
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.BREAK;
		}

		//--------------------------------------------------------
		//--------------------------------------------------------
		public override bool IsPlayEffect()
		{
			return m_State == STATE.ACTIVE;
		}
		//--------------------------------------------------------
		//--------------------------------------------------------
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject );
		}
		
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// End of turn or leaving the area ends an active skill and blocks a new trigger on
			// that call.
			if( m_State == STATE.EXEC )
			{
				//終了ターンかフィールドから出た
				if( IsEndTurn( state_info ) || IsEffectExitPos( Info ) )
				{
					Stop();
					return false;
				}
			}
			//相手フェイズが攻撃フェイズ
			if( !IsAttackBreakSkill( state_info, current_player, target_player ) )
			{
				return false;
			}
			//【シャンパ】がいる
			if( !CardTable.IsContainChar( current_player.HeroCard.CharaID , TARGET_CARD_CHARID ) )
			{
				return false;
			}
			//バレットがない
			if( current_player.BulletCard.Count > 0) 
			{
				return false;
			}
			return true;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool Start( Player current_player, Player target_player , PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;
			// Any state but NONE or EXEC is mid-update, so a repeated Start there is ignored.
			if( m_State == STATE.NONE || m_State == STATE.EXEC)
			{
				m_State = STATE.ACTIVE;
				return true;
			}
			return false;
		}

		//---------------------------------------------------
		// 更新
		//---------------------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool end = false;

			switch( m_State )
			{
				case STATE.ACTIVE:
				{
					// REST and CONTROL are cleared before MOVE is set, then UP_PARAM waits for
					// MOVE to clear.
					Info.SetState( CardInfo.STATE.REST, false );
					Info.SetState( CardInfo.STATE.CONTROL, false );
					Info.SetState( CardInfo.STATE.MOVE, true );
					m_State = STATE.UP_PARAM;
				}
				break;
				case STATE.UP_PARAM:
				{
					// Leaves the switch each frame while MOVE is still set, so the power waits for
					// that state to clear.
					if(Info.IsState( CardInfo.STATE.MOVE))break;

					CommonFieldPowerUp( m_CurrentPlayer, POWER_UP_PARAM, null );
					m_TotalUpParam += POWER_UP_PARAM;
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
			// Acts only from EXEC; in any other state, including during Reset, nothing changes.
			if( m_State == STATE.EXEC )
			{
				CommonFieldPowerDown( m_CurrentPlayer, m_TotalUpParam, null, false );
				m_TotalUpParam = 0;
				m_State = STATE.NONE;
			}
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override void Reset()
		{
			Stop();
		}
	}
}
