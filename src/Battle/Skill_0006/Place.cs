namespace Battle.Skill_0006
{
	// プレイス.
	public class Place : DefaultPlace
	{
		/// <summary>
		/// PLACE is a passing state: it is set and overwritten within the same IsExecute call when
		/// the colour check passes.
		/// </summary>
		private enum STATE
		{
			NONE,		// なし.
			PLACE,		// プレイス判定.
			PLACE_EXEC,	// プレイス発動.
			UP_PARAM,	// パワーアップ.
			EXEC,		// 実行中.
			END,		// 終了.
		}

		/// <summary>
		/// パワーアップ値.
		/// </summary>
		private const int POWER_UP_PARAM = 8000;

		/// <summary>
		/// 状態.
		/// </summary>
		private STATE m_State;

		/// <summary>
		/// 更新プレイヤー.
		/// </summary>
		protected Player m_CurrentPlayer;

		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			Place t_skillBase = new Place();
			return t_skillBase;
		}
		
		/// <summary>
		/// スキル実行可否判定.
		/// </summary>
		protected override bool IsSkillExecute()
		{
			//スキル有効か.
			if ( !IsPlaceSkill( StateInfo ) )
			{
				// Relies on m_CurrentPlayer, which is set only in Start.
				return false;
			}
			
			//HEROカラーが違う.
			if ( m_CurrentPlayer.HeroCard.Color != "1" )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// エフェクト再生可能な状態か.
		/// </summary>
		/// <returns></returns>
		protected override bool IsPlayEffectState()
		{
			return ( m_State == STATE.UP_PARAM );
		}

		/// <summary>
		/// 実行可否判定.
		/// </summary>
		/// <param name="state_info">State info.</param>
		/// <param name="current_player">Current player.</param>
		/// <param name="target_player">Target player.</param>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			switch( m_State )
			{
			case STATE.NONE:
				{
					//スキル有効判定.
					if ( !IsPlaceSkill( state_info ) )
					{
						return false;
					}

					// If the colour check below fails, the state stays at PLACE and no later
					// IsExecute moves it on.
					m_State = STATE.PLACE;

					//HEROカラーが違う.
					if ( current_player.HeroCard.Color != "1" )
					{
						return false;
					}

					// 実行待ち状態に.
					m_State = STATE.PLACE_EXEC;
					return true;
				}
			case STATE.PLACE_EXEC:
				{
					// Stays true until Start moves it to UP_PARAM.
					return true;
				}
			case STATE.EXEC:
				{
					//ターン終了か、効果範囲外に出たら終了処理へ.
					if ( IsEndTurn( state_info ) || IsEffectExitPos( Info ) )
					{
						// At turn end or when the card leaves the area of effect, true asks for
						// Start, which then calls Stop.
						return true;
					}
				}
				break;
			}

			return false;
		}

		/// <summary>
		/// 開始.
		/// </summary>
		/// <param name="target_charia">実行対象のキャラ.</param>
		/// <param name="log">ログ.</param>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;

			//実行可否チェック.
			if ( m_State == STATE.PLACE_EXEC )
			{
				// The power-up itself happens in the next Update so the effect state shows for one
				// frame first.
				m_State = STATE.UP_PARAM;
				return true;
			}

			//実行中なら終了.
			if ( m_State == STATE.EXEC )
			{
				// A second Start while running is the end signal; it removes the boost.
				Stop();
				return false;
			}

			return false;
		}

		/// <summary>
		/// 更新.
		/// </summary>
		/// <param name="phase">Pahse.</param>
		/// <param name="current_player">更新プレイヤー.</param>
		/// <param name="target_player">相手プレイヤー視点用.</param>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool b_ret = false;
			switch( m_State )
			{
			case STATE.UP_PARAM:
				{
					//攻撃力アップ.
					CommonFieldPowerUp( m_CurrentPlayer, POWER_UP_PARAM, null );
					// Power is added only once, when leaving UP_PARAM; EXEC only keeps reporting.
					m_State = STATE.EXEC;
				}
				break;

			case STATE.EXEC:
				{
					b_ret = true;
				}
				break;
			}

			return b_ret;
		}

		/// <summary>
		/// 終了.
		/// </summary>
		public override void Stop()
		{
			//実行中ならパワーを戻す.
			if ( m_State == STATE.EXEC )
			{
				// The power is taken back only from EXEC, so a power-up that never happened is not
				// reversed.
				CommonFieldPowerDown( m_CurrentPlayer, POWER_UP_PARAM, null, false );
			}

			// END blocks firing again until Reset sets NONE.
			m_State = STATE.END;
		}

		/// <summary>
		/// リセット.
		/// </summary>
		public override void Reset()
		{
			Stop();
			// Reset must run after Stop, because Stop leaves the state at END.
			m_State = STATE.NONE;
		}

		/// <summary>
		/// 既にスキルを消化しているか.
		/// </summary>
		public override void AlreadyDone()
		{
			// A running boost is left in EXEC so Stop can still remove it.
			if ( m_State != STATE.EXEC )
			{
				m_State = STATE.END;
			}
		}
	}
}
