using System;
using System.Collections.Generic;

namespace Battle.Skill_NA_0162
{
	/// <summary>
	/// Upgrade onto system ID 163 that first discards two hand cards, leaving the upgrading card in
	/// hand.
	/// </summary>
	public class Upgrade_EX : DefaultUpgrade
	{
		protected new enum EX_STATE
		{
			NONE,
			HAND_DROP,
			HAND_DROP_WAIT,
			START,
			EXEC
		}

		protected Upgrade_EX.EX_STATE m_ExState;

		private const int HAND_DROP_NUM = 2;

		private MultiHandToDrop m_MultiHandToDrop = new MultiHandToDrop();

		public static SkillBase Create()
		{
			Upgrade_EX upgrade_EX = new Upgrade_EX();
			upgrade_EX.SetTargetType(DefaultUpgrade.TARGET_TYPE.SYS_ID);
			upgrade_EX.SetTargetSysID("163");
			return upgrade_EX;
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if (this.m_ExState == Upgrade_EX.EX_STATE.NONE)
			{
				Player player = (this.Info.PlayerID != current_player.Info.ID) ? target_player : current_player;
				if (!base.IsEnableSkill(current_player, target_player))
				{
					return base.SetReady(false);
				}
				// Three cards are needed: this card plus the two to discard.
				if (player.HandCard.Count < 3)
				{
					return base.SetReady(false);
				}
				bool flag = false;
				switch (this.m_TargetType)
				{
				case DefaultUpgrade.TARGET_TYPE.CHARA_ID:
					for (int i = 0; i < player.CharacterCard.Count; i++)
					{
						if (player.CharacterCard[i].CharaID == this.TargetName)
						{
							flag = true;
							break;
						}
					}
					break;
				case DefaultUpgrade.TARGET_TYPE.SYS_ID:
					for (int j = 0; j < player.CharacterCard.Count; j++)
					{
						if (player.CharacterCard[j].SysID == this.TargetSysID)
						{
							flag = true;
							break;
						}
					}
					break;
				}
				if (!flag)
				{
					return base.SetReady(false);
				}
				return base.SetReady(true);
			}
			return false;
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if (this.m_ExState == Upgrade_EX.EX_STATE.NONE)
			{
				this.m_UpgradeEffectFlow = new PhaseBase.UpgradeEffectFlow();
				base.PlayLogInfo = log;
				base.IsReady = false;
				this.m_ExState = Upgrade_EX.EX_STATE.HAND_DROP;
				return true;
			}
			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool result = false;
			switch (this.m_ExState)
			{
			case Upgrade_EX.EX_STATE.HAND_DROP:
			{
				this.m_MultiHandToDrop.Clear();
				List<CardInfo> list = new List<CardInfo>();
				List<CardInfo> list2 = new List<CardInfo>(current_player.HandCard);
				// This card is excluded so it can never be chosen as a discard.
				list2.RemoveAll((CardInfo info) => info.UID == this.Info.UID);
				string[] array = new string[]
				{
					"164",
					"165",
					"166",
					"167"
				};
				// Listed IDs come first; each is taken once and removed so it cannot be picked
				// twice.
				for (int i = 0; i < array.Length; i++)
				{
					int num = list2.FindIndex((CardInfo x) => x.SysID == array[i]);
					if (num != -1)
					{
						list.Add(list2[num]);
						list2.RemoveAt(num);
					}
				}
				// Adds one card from every system ID that appears at least twice, highest combo
				// power first, and loops until no duplicated ID is left.
				if (list.Count < 2)
				{
					while (true)
					{
						List<CardInfo> list3 = new List<CardInfo>();
						foreach (CardInfo cardInfo in list2)
						{
							int num = list2.FindAll((CardInfo temp) => temp.SysID == cardInfo.SysID).Count;
							if (num >= 2 && list3.Find((CardInfo x) => x.SysID == cardInfo.SysID) == null)
							{
								list3.Add(cardInfo);
							}
						}
						if (list3.Count <= 0)
						{
							break;
						}
						list3.Sort((CardInfo x, CardInfo y) => -x.ComboPower.CompareTo(y.ComboPower));
						for (int j = 0; j < list3.Count; j++)
						{
							list.Add(list3[j]);
							list2.Remove(list3[j]);
						}
					}
				}
				// Fallback by a fixed priority order; these cards are not removed from list2, and
				// each ID adds at most one.
				if (list.Count < 2)
				{
					string[] array2 = new string[]
					{
						"156",
						"159",
						"160",
						"161",
						"154",
						"157",
						"155",
						"158",
						"162",
						"163"
					};
					for (int k = 0; k < array2.Length; k++)
					{
						int num2 = list2.FindIndex((CardInfo x) => x.SysID == array2[k]);
						if (num2 != -1)
						{
							list.Add(list2[num2]);
						}
					}
				}
				// With fewer than two candidates no indexes are preset and the flow starts with
				// none chosen.
				if (list.Count >= 2)
				{
					for (int l = 0; l < 2; l++)
					{
						this.m_MultiHandToDrop.m_SelectHandIndex.Add(list[l].PosIndex);
					}
				}
				this.m_MultiHandToDrop.StartFlow(false, 2);
				this.m_ExState = Upgrade_EX.EX_STATE.HAND_DROP_WAIT;
				break;
			}
			case Upgrade_EX.EX_STATE.HAND_DROP_WAIT:
				if (this.m_MultiHandToDrop.UpdateFlow(base.Info, current_player))
				{
					this.m_ExState = Upgrade_EX.EX_STATE.START;
				}
				break;
			case Upgrade_EX.EX_STATE.START:
			{
				// The upgraded card takes over the target's states before SetUpgrade copies the
				// rest.
				CardInfo cardInfo2 = this.Card.GetCardInfo(false);
				CardInfo cardInfo3 = this.TargetCard.GetCardInfo(false);
				cardInfo2.State = cardInfo3.State;
				cardInfo2.SetUpgrade(cardInfo3);
				this.m_UpgradeEffectFlow.Init(current_player, cardInfo2, cardInfo3);
				this.m_ExState = Upgrade_EX.EX_STATE.EXEC;
				break;
			}
			case Upgrade_EX.EX_STATE.EXEC:
				if (this.m_UpgradeEffectFlow.Update())
				{
					result = true;
				}
				break;
			}
			return result;
		}
	}
}
