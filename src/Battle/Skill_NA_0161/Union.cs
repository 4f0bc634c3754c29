/*
 * Sets up a union skill that needs two drop cards, one matching each of two chara IDs, and
 * overrides how they are chosen from the hand. SetDropCardList pairs one card of each chara ID
 * with equal Power, scanning from the lowest Power up.
 */
using System.Collections.Generic;

namespace Battle.Skill_NA_0161
{

	//==========================================
	//[DU]孫悟空:Br&ベジータ:Br
	//==========================================
	//系統=Br
	/// <summary>
	/// 系統ユニオンスキル
	/// </summary>
	public class Union : DefaultUnion
	{

		//コンストラクタ
		public Union(){
		}

		/// <summary>
		/// Skillの生成
		/// </summary>
		public static SkillBase Create(){

			Union skill = new Union();

			skill.SetDropNum(2);
			skill.AddDropCharaID("孫悟空:Br");
			skill.AddDropCharaID("ベジータ:Br");

			return skill;
		}

		/// <summary>
		/// [実装固有]相違点のあるDrop候補Cardが自分の手札に２種類
		/// (同値であっても同等では無い為)
		/// </summary>
		public override void SetDropCardList()
		{
			m_DropIndexList.Clear();

			List<CardInfo> hand_collect = new List<CardInfo>(m_CurrentPlayer.HandCard);

			List<CardInfo> arr1 = new List<CardInfo>(hand_collect);
			// Cards at this card's PosIndex are excluded from both candidate lists.
			arr1.RemoveAll(info => !CardTable.IsContainChar(info.CharaID, "孫悟空:Br") || info.PosIndex == Info.PosIndex);
			arr1.Sort((x, y) => x.Power.CompareTo(y.Power));

			List<CardInfo> arr2 = new List<CardInfo>(hand_collect);
			arr2.RemoveAll(info => !CardTable.IsContainChar(info.CharaID, "ベジータ:Br") || info.PosIndex == Info.PosIndex);
			arr2.Sort((x, y) => x.Power.CompareTo(y.Power));

			// Takes the first equal-Power pair. With powers [3000, 5000] and [5000], the pair is
			// arr1[1] with arr2[0]; with no equal Power, no indices are added.
			for (int n = 0; n < arr1.Count; n++ ) {
				for (int n2 = 0; n2 < arr2.Count; n2++ ) {
					if (arr1[n].Power == arr2[n2].Power)
					{
						m_DropIndexList.Add(arr1[n].PosIndex);
						m_DropIndexList.Add(arr2[n2].PosIndex);
						break;
					}
				}
				// One pair fills the list, so the outer loop stops.
				if (m_DropIndexList.Count >= 2)
				{
					break;
				}
			}
		}
	}

}
