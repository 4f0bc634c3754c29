using System;
using System.Collections.Generic;

namespace Battle.Skill_NA_0163
{
	/// <summary>
	/// Union costing two discards, one from each listed character, with two draws.
	/// </summary>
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

		/// <summary>
		/// Picks one card of each character with equal power, highest system ID first; it stops at
		/// the first pair, and the list stays empty when none is found.
		/// </summary>
		public override void SetDropCardList()
		{
			base.m_DropIndexList.Clear();
			List<CardInfo> list = new List<CardInfo>(base.m_CurrentPlayer.HandCard);
			List<CardInfo> list2 = new List<CardInfo>(list);
			list2.RemoveAll((CardInfo info) => !CardTable.IsContainChar(info.CharaID, "孫悟空:Br", null) || info.PosIndex == this.Info.PosIndex);
			// int.Parse throws if a SysID is not numeric.
			list2.Sort((CardInfo x, CardInfo y) => -int.Parse(x.SysID).CompareTo(int.Parse(y.SysID)));
			List<CardInfo> list3 = new List<CardInfo>(list);
			list3.RemoveAll((CardInfo info) => !CardTable.IsContainChar(info.CharaID, "ベジータ:Br", null) || info.PosIndex == this.Info.PosIndex);
			list3.Sort((CardInfo x, CardInfo y) => -int.Parse(x.SysID).CompareTo(int.Parse(y.SysID)));
			for (int i = 0; i < list2.Count; i++)
			{
				for (int j = 0; j < list3.Count; j++)
				{
					if (list2[i].Power == list3[j].Power)
					{
						base.m_DropIndexList.Add(list2[i].PosIndex);
						base.m_DropIndexList.Add(list3[j].PosIndex);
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
