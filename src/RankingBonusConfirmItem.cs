/*
 * One row of the rank bonus list: Awake creates a small TenkaitiRank display from the prefab and
 * places it to the left of the row, and SetBonus then fills that display with the class id and
 * sets the reward text.
 */
using UnityEngine;
using UnityEngine.UI;

//------------------------------------------------------------------------
// RankingBonusConfirmItem
//------------------------------------------------------------------------
class RankingBonusConfirmItem : MonoBehaviour
{
	/// <summary> 天界位ページのプレファブ参照 </summary>
	[SerializeField]
	private GameObject m_TenkaitiRankPrefab;

	[SerializeField]
	private Text m_BonusText;

	private TenkaitiRank m_TenkaitiRank;
	/// <summary>
	/// Anchored position of the rank display, to the left of the row's centre.
	/// </summary>
	private readonly Vector2 POS_TENKAITI_RANK = new Vector2(-180f, 0);

	//------------------------------------------------------------------------
	/// <summary>
	/// 初期化時
	/// </summary>
	//------------------------------------------------------------------------
	void Awake()
	{
		// Awake creates the display before any SetBonus call, so m_TenkaitiRank is set when rows
		// get their data.
		var new_tenkaiti_rank = GameObject.Instantiate(m_TenkaitiRankPrefab);
		var new_tenkaiti_rectTransform = new_tenkaiti_rank.GetComponent<RectTransform>();
		// Passing false keeps local values, so the anchored position below is relative to this
		// row.
		new_tenkaiti_rectTransform.SetParent(this.transform, false);
		new_tenkaiti_rectTransform.anchoredPosition = POS_TENKAITI_RANK;

		this.m_TenkaitiRank = new_tenkaiti_rank.GetComponent<TenkaitiRank>();
		this.m_TenkaitiRank.SetSize(TenkaitiRank.SIZE.ALPHABET_SMALL);
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// ボーナスの表示
	/// </summary>
	/// <param name="data"></param>
	//------------------------------------------------------------------------
	public void SetBonus(RankingBonusConfirm.Rank data)
	{
		// 天界位表示
		this.m_TenkaitiRank.SetView(data.m_ClassId);

		// 報酬テキスト
		this.m_BonusText.text = data.m_BonusText;
	}
}
