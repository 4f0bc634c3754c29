namespace Battle.Skill_0008
{
	// プレイス.
	public class Place : DefaultPlace
	{
		/// <summary>
		/// PLACE is a passing state; on a colour mismatch it is left set and no later IsExecute
		/// moves it on.
		/// </summary>
		private enum STATE
		{
			NONE,		// なし.
			PLACE,		// プレイス判定.
			PLACE_EXEC,	// プレイス発動.
			DRAW,		// ドロー演出.
			END,		// 終了.
		}

		/// <summary>
		/// 状態.
		/// </summary>
		private STATE m_State;

		/// <summary>
		/// 更新プレイヤー.
		/// </summary>
		private Player m_CurrentPlayer;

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
			// Reads m_CurrentPlayer, which is only set in Start.
			if ( !IsPlaceSkill( StateInfo ) )
			{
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
			// The effect plays in the frame that draws.
			return ( m_State == STATE.DRAW );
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
					return true;
				}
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
				// The draw is done in the next Update, not here.
				m_State = STATE.DRAW;
				return true;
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
			case STATE.DRAW:
				{
					// Draws one card through the shared helper, which also handles deck counts.
					CommonDeckDraw( phase, current_player, target_player, 1 );
					// END reports done on the next Update, so finishing takes one more frame.
					m_State = STATE.END;
				}
				break;
				
			case STATE.END:
				{
					//終了.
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
			// Stop goes back to NONE, unlike card 0006, so the place can fire again after a reset.
			m_State = STATE.NONE;
		}
		
		/// <summary>
		/// リセット.
		/// </summary>
		/// <param name="target_charia">実行対象のキャラ.</param>
		public override void Reset()
		{
			Stop();
		}

		/// <summary>
		/// 既にスキルを消化しているか.
		/// </summary>
		public override void AlreadyDone()
		{
			//ログを参照してアクションしている通常のスキルの場合の対処.
			m_State = STATE.END;
		}
	}
}
