/*
 * Battle-targeting attack that, when started, stands the card up and sets it moving, then finishes
 * once the MOVE state clears. While the skill runs, IsExecute returns true during the current
 * battle phase or after the card leaves its effect position. The resulting second Start call stops
 * the skill and returns false. Stop resets both the base attack and the local state.
 */
namespace Battle.Skill_NA_0162
{
	public class Attack_2 : DefaultAttack
	{
		private enum STATE
		{
			NONE,
			MOVE_WAIT,
			EXEC
		}

		private Attack_2.STATE m_State;

		private Player m_CurrentPlayer;

		public static SkillBase Create()
		{
			Attack_2 attack_2 = new Attack_2();
			attack_2.SetParam(0, 0, DefaultAttack.TARGET_TYPE.BATTLE, 0, DefaultAttack.DRAW_TYPE.HAND);
			return attack_2;
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if (this.m_State == Attack_2.STATE.NONE)
			{
				// Clears the defence state before each fresh check by the base attack.
				this.m_DefState = DefaultAttack.DEF_STATE.NONE;
				return base.IsExecute(state_info, current_player, target_player);
			}
			return base.IsCurrentBattlePhase(state_info, current_player, null) || base.IsEffectExitPos(this.Info);
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			this.m_CurrentPlayer = current_player;
			if (this.m_State == Attack_2.STATE.NONE)
			{
				this.Info.SetState(CardInfo.STATE.MOVE, true, true);
				this.Info.SetState(CardInfo.STATE.REST, false, true);
				this.m_State = Attack_2.STATE.MOVE_WAIT;
				// The DRAW defence state is set as the move begins.
				this.m_DefState = DefaultAttack.DEF_STATE.DRAW;
				return true;
			}
			this.Stop();
			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool result = false;
			bool isPlayPlayer = this.m_StateInfo.IsPlayPlayer();
			switch (this.m_State)
			{
			case Attack_2.STATE.MOVE_WAIT:
				if (!this.Info.IsState(CardInfo.STATE.MOVE))
				{
					this.m_State = Attack_2.STATE.EXEC;
				}
				break;
			case Attack_2.STATE.EXEC:
				result = true;
				break;
			}
			return result;
		}

		public override void Stop()
		{
			base.Stop();
			this.m_State = Attack_2.STATE.NONE;
		}
	}
}
