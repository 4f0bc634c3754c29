/*
 * A cost-reduction skill that lowers the cost under keys "0" and "1" by one each. It triggers only
 * when its owner is not the operating player and has enough dropped and life cards, recording the
 * outcome in the first skill's m_IsLifeCost.
 */
namespace Battle.Skill_NA_0164
{
	public class Eternity : DefaultCostDown
	{
		private const int SPARKING_NUM = 5;
		private const int FREE_COST_DOWN = 1;
		private const int RED_COST_DOWN = 1;

		public static SkillBase Create()
		{
			var eternity = new Eternity();
			var costDown = new CardInfo.CostInfo();
			costDown.Set("0", FREE_COST_DOWN);
			costDown.Set("1", RED_COST_DOWN);
			eternity.SetParam(costDown);
			return eternity;
		}

		#region 発動条件
		/// <summary>
		/// 発動条件
		/// </summary>
		/// <param name="state_info"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns></returns>
		protected override bool IsSkillTrigger(
			StateInfo state_info,
			Player current_player,
			Player target_player
		)
		{
			//戦士カードの対戦相手ターン限定
			if (!IsOperationPlayer(state_info, current_player))
			{
				// For example, 5 dropped cards and 5 life cards trigger it, while 4 life cards do
				// not. Every path writes m_IsLifeCost, so no earlier value remains.
				if (current_player.DropCard.Count >= SPARKING_NUM && current_player.LifeCard.Count > 4 )
				{
					Info.SkillList[0].m_IsLifeCost = true;
					return true;
				}

				Info.SkillList[0].m_IsLifeCost = false;
				return false;
			}

			Info.SkillList[0].m_IsLifeCost = false;
			return false;
		}
		#endregion
	}
}
