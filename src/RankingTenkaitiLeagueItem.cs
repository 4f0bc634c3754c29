/*
 * Fills one row of the league ranking with the rank place, player name, league class badge and
 * star count. Awake creates the class badge from a prefab under this row, and SetData then writes
 * a ranking entry into whichever text fields are assigned.
 */
using System.Linq;
using UnityEngine;

class RankingTenkaitiLeagueItem : MonoBehaviour
{
  [SerializeField]
  private GameObject m_TenkaitiRankPrefab;
  [SerializeField]
  private CustomImage m_Bg;
  [SerializeField]
  private UnityEngine.UI.Text m_RankOrderText;
  [SerializeField]
  private UnityEngine.UI.Text m_PlayerNameText;
  [SerializeField]
  private UnityEngine.UI.Text m_StarNum;
  private TenkaitiRank m_TenkaitiRank;
  private readonly Vector3 POS_TENKAITI = new Vector3(82f, 4f);

  /// <summary>
  /// A rank order of zero or less shows the out-of-ranking text; otherwise the number is followed
  /// by the place suffix. Stars are clamped into the range 0 to
  /// GameDefine.TENKAITI_LEAGUE_STAR_VIEW_MAX before formatting.
  /// </summary>
  public void SetData(RankingTenkaitiLeague.Rank rank)
  {
    if (m_RankOrderText != null)
      m_RankOrderText.text = rank.m_RankOrder <= 0 ? StringTable.Instance.GetText("word_rank_outside") : rank.m_RankOrder.ToString() + StringTable.Instance.GetText("word_place");
    if (m_PlayerNameText != null)
      m_PlayerNameText.text = rank.m_PlayerName;
    if (m_TenkaitiRank != null)
      m_TenkaitiRank.SetView(rank.m_Class);
    if (m_StarNum != null)
      m_StarNum.text = StringTable.Instance.GetFormat("format_star_num", new object[1]
      {
        Mathf.Max(0, Mathf.Min(GameDefine.TENKAITI_LEAGUE_STAR_VIEW_MAX, rank.m_Star))
      });
  }

  /// <summary>
  /// Parents the badge with worldPositionStays false, so it keeps the prefab's local layout. It is
  /// then placed at (82, 4) and set to the small alphabet size.
  /// </summary>
  private void Awake()
  {
    GameObject tenkaiti = Instantiate(m_TenkaitiRankPrefab);
    tenkaiti.transform.SetParent(transform, false);
    RectTransform tenkaitiRect = tenkaiti.GetComponent<RectTransform>();
    tenkaitiRect.anchoredPosition = POS_TENKAITI;
    m_TenkaitiRank = tenkaiti.GetComponent<TenkaitiRank>();
    m_TenkaitiRank.SetSize(TenkaitiRank.SIZE.ALPHABET_SMALL);
  }
}
