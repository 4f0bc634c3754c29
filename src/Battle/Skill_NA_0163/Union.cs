/*
 * Union skill set up to drop two cards and draw two, with cost ("1", 4), and accepting either
 * listed CharaID. SetDropCardList preselects one hand card from each CharaID group with equal
 * Power, skipping the hand position of this card.
 */
using System;
using System.Collections.Generic;

namespace Battle.Skill_NA_0163
{
	public class Union : DefaultUnion
	{
		public static SkillBase Create()
		{
			Union union = new Union();
			union.SetDropNum(2);
			union.SetDrawNum(2);
			union.SetCost("1", 4);
			union.AddDropCharaID("孫悟空:Br");
			union.AddDropCharaID("ベジータ:Br");
			return union;
		}

		public override void SetDropCardList()
		{
			base.m_DropIndexList.Clear();
			List<CardInfo> hand_collect = new List<CardInfo>(base.m_CurrentPlayer.HandCard);
			List<CardInfo> goku_list = new List<CardInfo>(hand_collect);
			goku_list.RemoveAll((CardInfo info) => !CardTable.IsContainChar(info.CharaID, "孫悟空:Br", null) || info.PosIndex == this.Info.PosIndex);
			// Sorted by higher SysID first, compared as integers, so 10 sorts before 9.
			goku_list.Sort((CardInfo x, CardInfo y) => -int.Parse(x.SysID).CompareTo(int.Parse(y.SysID)));
			List<CardInfo> vegeta_list = new List<CardInfo>(hand_collect);
			vegeta_list.RemoveAll((CardInfo info) => !CardTable.IsContainChar(info.CharaID, "ベジータ:Br", null) || info.PosIndex == this.Info.PosIndex);
			vegeta_list.Sort((CardInfo x, CardInfo y) => -int.Parse(x.SysID).CompareTo(int.Parse(y.SysID)));
			// The first goku_list card that has a same-Power partner in vegeta_list is paired with
			// the earliest such partner, and the outer loop then stops. If no pair has equal
			// Power, m_DropIndexList stays empty.
			for (int i = 0; i < goku_list.Count; i++)
			{
				for (int j = 0; j < vegeta_list.Count; j++)
				{
					if (goku_list[i].Power == vegeta_list[j].Power)
					{
						base.m_DropIndexList.Add(goku_list[i].PosIndex);
						base.m_DropIndexList.Add(vegeta_list[j].PosIndex);
						break;
					}
				}
				if (base.m_DropIndexList.Count >= 2)
				{
					break;
				}
			}
		}
	}
}
