/*
 * A skill state machine that puts its card into the MOVE state, waits for that state to clear, and
 * then reports completion. IsExecute defers to the base check only from NONE. After Start, the
 * skill stays unavailable until a turn-end check returns it to NONE through Reset.
 */
namespace Battle.Skill_NA_0163
{
	public class Attack_2 : DefaultAttack
	{
		private enum STATE
		{
			NONE,
			MOVE_WAIT,
			EXEC,
			END
		}

		/// <summary>
		/// Start moves this from NONE to MOVE_WAIT, and Update moves it from MOVE_WAIT to EXEC.
		/// Stop and AlreadyDone set END, and only Reset returns it to NONE.
		/// </summary>
		private STATE m_State;

		private Player m_CurrentPlayer;

		public static SkillBase Create()
		{
			var attack_2 = new Attack_2();
			attack_2.SetParam(0, 0, TARGET_TYPE.BATTLE, 0, DRAW_TYPE.HAND);
			return attack_2;
		}
		#region 特殊宣言実行判定

		/// <summary>
		/// 特殊宣言が実行可能か
		/// </summary>
		/// <param name="state_info"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns>特殊宣言が実行可能ならtrue</returns>
		public override bool IsExecute(
			StateInfo state_info,
			Player current_player,
			Player target_player
		)
		{
			if (m_State == STATE.NONE)
			{
				// Clears the DRAW value that Start sets, so a fresh activation begins from NONE.
				m_DefState = DEF_STATE.NONE;
				return base.IsExecute(state_info, current_player, target_player);
			}

			if (!IsCurrentBattlePhase(state_info, current_player, null) && !IsEffectExitPos(Info))
			{
				return false;
			}

			// Any state other than NONE never executes. Reaching the turn end here rearms the
			// skill for a later IsExecute call.
			if (IsEndTurn(state_info))
			{
				Reset();
			}

			return false;
		}

		#endregion

		#region 特殊宣言開始

		/// <summary>
		/// 特殊宣言を開始するときに呼ばれる
		/// </summary>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <param name="log"></param>
		/// <returns>開始できたら true</returns>
		public override bool Start(
			Player current_player,
			Player target_player,
			PlayLogInfo log
		)
		{
			m_CurrentPlayer = current_player;

			if (m_State == STATE.NONE)
			{
				Info.SetState(CardInfo.STATE.MOVE, true);

				Info.SetState(CardInfo.STATE.REST, false);

				m_State = STATE.MOVE_WAIT;

				m_DefState = DEF_STATE.DRAW;

				return true;
			}

			return false;
		}

		#endregion

		#region 特殊宣言更新処理

		/// <summary>
		/// 特殊宣言を更新したときに呼ばれる
		/// </summary>
		/// <param name="phase"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns>完了したら true</returns>
		public override bool Update(
			PhaseBase phase,
			Player current_player,
			Player target_player
		)
		{
			var ret = false;

			var isPlayPlayer = m_StateInfo.IsPlayPlayer();

			switch (m_State)
			{
                case STATE.MOVE_WAIT:
					// The MOVE flag set in Start is cleared elsewhere, and until then Update keeps
					// returning false. Once it clears, EXEC is reached and the following call
					// returns true, so completion takes at least two calls.
					if (!Info.IsState(CardInfo.STATE.MOVE))
					{
						m_State = STATE.EXEC;
					}
					break;

				case STATE.EXEC:
					ret = true;
					break;
			}

			return ret;
		}

		#endregion

		#region 特殊宣言終了

		/// <summary>
		/// 特殊宣言を終了するときに呼ばれる
		/// </summary>
		public override void Stop()
		{
			m_State = STATE.END;
		}

		#endregion

		#region 状態を初期化する

		/// <summary>
		/// 状態を初期化する
		/// </summary>
		public override void Reset()
		{
			m_State = STATE.NONE;
		}
		#endregion

		#region
		/// <summary>
		/// もう終わる
		/// </summary>
		public override void AlreadyDone()
		{
			m_State = STATE.END;
		}
		#endregion
	}
}
