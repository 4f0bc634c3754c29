/*
 * A union skill configured with a cost and two drop character IDs. SetDropCardList picks one hand
 * card of each ID with equal power and stores their PosIndex values in m_DropIndexList, or leaves
 * it empty when no pair exists.
 */
using System.Collections.Generic;

namespace Battle.Skill_NA_0165
{
	public class Union : DefaultUnion
	{
		public static SkillBase Create()
		{
			var ret = new Union();
			ret.SetCost("1", 1);
			ret.SetDropNum(2);
			ret.AddDropCharaID("孫悟空:Br");
			ret.AddDropCharaID("ベジータ:Br");
			return ret;
		}

		#region 孫悟空とベジータの同じパワーカードを探す
		/// <summary>
		/// 孫悟空とベジータの同じパワーカードを探す
		/// </summary>
		public override void SetDropCardList()
		{
			m_DropIndexList.Clear();

			//自分の手札のキャラカードリスト
			var handList = new List<CardInfo>(m_CurrentPlayer.HandCard);

			// 自分の手札リスト
			var searchGokuList = new List<CardInfo>(handList);

			// 孫悟空以外を除外
			searchGokuList.RemoveAll((info) =>
			{
				// Hand cards whose PosIndex matches this card's own are excluded as well.
				if ((!CardTable.IsContainChar(info.CharaID, "孫悟空:Br")) || (info.PosIndex == Info.PosIndex))
				{
					return true;
				}
				else
				{
					return false;
				}
			});

			// The ascending sort means the lowest-power matching pair is found first. For example,
			// first-ID powers 5000 and 10000 with a second-ID 10000 pair the two 10000 cards.
			searchGokuList.Sort((x, y) => x.Power.CompareTo(y.Power));


            // 自分の手札リスト
            var searchVegetaList = new List<CardInfo>(handList);

			// ベジータ以外を除外
			searchVegetaList.RemoveAll((info) =>
			{
				if ((!CardTable.IsContainChar(info.CharaID, "ベジータ:Br")) || (info.PosIndex == Info.PosIndex))
				{
					return true;
				}
				else
				{
					return false;
				}
			});

            searchVegetaList.Sort((x, y) => x.Power.CompareTo(y.Power));


            // 同じパワーのカードを探してドロップ
            for (int i = 0; i < searchGokuList.Count; i++)
			{
                for (int j = 0; j < searchVegetaList.Count; j++)
                {
                    if (searchGokuList[i].Power == searchVegetaList[j].Power)
						{
							m_DropIndexList.Add(searchGokuList[i].PosIndex);
							m_DropIndexList.Add(searchVegetaList[j].PosIndex);
							break;
						}
                 }

                // The inner break only leaves the inner loop, so this check stops the outer loop
                // after the first pair.
                if (m_DropIndexList.Count >= 2)
                {
                    break;
                }
            }
        }

		#endregion

	}
}
