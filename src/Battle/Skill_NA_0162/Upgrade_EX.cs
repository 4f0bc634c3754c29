/*
 * Upgrade skill that places this card on a character with SysID 163 after discarding HAND_DROP_NUM
 * cards from hand. IsExecute arms only when the owner has at least three hand cards and such a
 * character. Start creates a fresh effect flow and enters HAND_DROP. Update then picks the
 * discards, waits for MultiHandToDrop, copies the target's state onto the upgrade card, and plays
 * the upgrade effect until it completes.
 */
using System;
using System.Collections.Generic;

namespace Battle.Skill_NA_0162
{
	public class Upgrade_EX : DefaultUpgrade
	{
		/// <summary>
		/// Hides the base class's EX_STATE; this class tracks its own m_ExState with these values.
		/// </summary>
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
				// The hand and characters checked belong to the card's owner, which may be
				// target_player rather than current_player.
				Player player = (this.Info.PlayerID != current_player.Info.ID) ? target_player : current_player;
				if (!base.IsEnableSkill(current_player, target_player))
				{
					return base.SetReady(false);
				}
				if (player.HandCard.Count < 3)
				{
					return base.SetReady(false);
				}
				bool has_target = false;
				switch (this.m_TargetType)
				{
				case DefaultUpgrade.TARGET_TYPE.CHARA_ID:
					for (int i = 0; i < player.CharacterCard.Count; i++)
					{
						if (player.CharacterCard[i].CharaID == this.TargetName)
						{
							has_target = true;
							break;
						}
					}
					break;
				case DefaultUpgrade.TARGET_TYPE.SYS_ID:
					for (int j = 0; j < player.CharacterCard.Count; j++)
					{
						if (player.CharacterCard[j].SysID == this.TargetSysID)
						{
							has_target = true;
							break;
						}
					}
					break;
				}
				if (!has_target)
				{
					return base.SetReady(false);
				}
				return base.SetReady(true);
			}
			// Once started, the skill never asks to be re-executed.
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
				// Builds drop_list in priority order, with this card removed from hand_list so it
				// is never picked. First comes one card for each listed SysID, in list order.
				this.m_MultiHandToDrop.Clear();
				List<CardInfo> drop_list = new List<CardInfo>();
				List<CardInfo> hand_list = new List<CardInfo>(current_player.HandCard);
				hand_list.RemoveAll((CardInfo info) => info.UID == this.Info.UID);
				string[] priority_sys_ids = new string[]
				{
					"164",
					"165",
					"166",
					"167"
				};
				for (int i = 0; i < priority_sys_ids.Length; i++)
				{
					int found_index = hand_list.FindIndex((CardInfo x) => x.SysID == priority_sys_ids[i]);
					if (found_index != -1)
					{
						drop_list.Add(hand_list[found_index]);
						hand_list.RemoveAt(found_index);
					}
				}
				if (drop_list.Count < HAND_DROP_NUM)
				{
					// Each pass takes one card of every SysID that still appears at least twice,
					// highest ComboPower first, and removes it from hand_list. For example, three
					// of A and two of B give A and B, then A, then stop. Every pass removes at
					// least one card, so the loop ends.
					while (true)
					{
						List<CardInfo> duplicate_list = new List<CardInfo>();
						foreach (CardInfo cardInfo in hand_list)
						{
							int same_count = hand_list.FindAll((CardInfo temp) => temp.SysID == cardInfo.SysID).Count;
							if (same_count >= 2 && duplicate_list.Find((CardInfo x) => x.SysID == cardInfo.SysID) == null)
							{
								duplicate_list.Add(cardInfo);
							}
						}
						if (duplicate_list.Count <= 0)
						{
							break;
						}
						duplicate_list.Sort((CardInfo x, CardInfo y) => -x.ComboPower.CompareTo(y.ComboPower));
						for (int j = 0; j < duplicate_list.Count; j++)
						{
							drop_list.Add(duplicate_list[j]);
							hand_list.Remove(duplicate_list[j]);
						}
					}
				}
				// Fallback by a fixed priority order; these cards are not removed from hand_list, and
				// each ID adds at most one.
				if (drop_list.Count < HAND_DROP_NUM)
				{
					string[] fallback_sys_ids = new string[]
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
					for (int k = 0; k < fallback_sys_ids.Length; k++)
					{
						int found_index = hand_list.FindIndex((CardInfo x) => x.SysID == fallback_sys_ids[k]);
						if (found_index != -1)
						{
							drop_list.Add(hand_list[found_index]);
						}
					}
				}
				// Only the first two entries are preselected. With fewer than two, no index is
				// added and MultiHandToDrop starts with an empty selection.
				if (drop_list.Count >= HAND_DROP_NUM)
				{
					for (int l = 0; l < HAND_DROP_NUM; l++)
					{
						this.m_MultiHandToDrop.m_SelectHandIndex.Add(drop_list[l].PosIndex);
					}
				}
				this.m_MultiHandToDrop.StartFlow(false, HAND_DROP_NUM);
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
				// The upgrade card takes over the target's state before SetUpgrade links the two.
				CardInfo upgrade_info = this.Card.GetCardInfo(false);
				CardInfo target_info = this.TargetCard.GetCardInfo(false);
				upgrade_info.State = target_info.State;
				upgrade_info.SetUpgrade(target_info);
				this.m_UpgradeEffectFlow.Init(current_player, upgrade_info, target_info);
				this.m_ExState = Upgrade_EX.EX_STATE.EXEC;
				break;
			}
			case Upgrade_EX.EX_STATE.EXEC:
				// result stays false until the upgrade effect flow reports that it is done.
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
