/*
 * Shows total-win rankings split into named tabs, each holding a ranked list and the viewer's own
 * entry. ParseJson fills m_Data from JSON, and Init wires the recycling scroll and the range
 * buttons once. SetViewRank picks a tab and a rank range and turns that range into a start and an
 * end row index. OnUpdateItem and ContentSizeStretch read those two indices, so the scroll shows
 * only the rows between them, with scroll index 0 mapped to the first row of the range.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

class RankingTotalWin : MonoBehaviour
{
  [SerializeField]
  private CustomScrollRect m_CustomScrollRect;
  [SerializeField]
  private InfiniteScroll m_InfiniteScroll;
  [SerializeField]
  private RectTransform m_ContentRect;
  [SerializeField]
  private Scrollbar m_Scrollbar;
  [SerializeField]
  private Text m_TopicText;
  [SerializeField]
  private Text m_MyRankTopicText;
  [SerializeField]
  private RankingTotalWinItem m_MyRankItem;
  [SerializeField]
  public RankingTotalWin.RankSelectBtn[] m_RankSelectBtns;
  private readonly Color BTN_COLOR_ACTIVE = new Color(0.5f, 0.5f, 0.5f, 1f);
  private readonly Color BTN_COLOR_INACTIVE = new Color(0.12f, 0.12f, 0.12f, 1f);
  /// <summary>
  /// Maps each tab name to its parsed data, and each ParseJson call replaces the whole map.
  /// </summary>
  private Dictionary<string, RankingTotalWin.Data> m_Data = new Dictionary<string, RankingTotalWin.Data>();
  /// <summary>
  /// Caches the item component per scroll index, so GetComponent runs once per index.
  /// </summary>
  private Dictionary<int, RankingTotalWinItem> m_Item = new Dictionary<int, RankingTotalWinItem>();
  private bool m_IsInitilized;
  private string m_ViewTabName;
  /// <summary>
  /// Holds the first rank order of the range chosen by the current button.
  /// </summary>
  private int m_ViewRankOrderStart;
  /// <summary>
  /// Holds the last rank order of that range, inclusive.
  /// </summary>
  private int m_ViewRankOrderEnd;
  /// <summary>
  /// Holds the row indices in the tab's list that fall inside the range, inclusive at both ends.
  /// </summary>
  private int m_ViewDataStartIdx;
  private int m_ViewDataEndIdx;

  public Dictionary<string, RankingTotalWin.Data> GetData()
  {
    return this.m_Data;
  }

  public string GetTabName()
  {
    return this.m_ViewTabName;
  }

  public void SetScrollEnable(bool enable)
  {
    this.m_CustomScrollRect.vertical = enable;
  }

  /// <summary>
  /// Runs only once; later calls return at once, even with a different tab name.
  /// </summary>
  public void Init(string tab_name)
  {
    if (this.m_IsInitilized)
      return;
    this.m_IsInitilized = true;
    this.gameObject.SetActive(true);
    this.m_ViewTabName = tab_name;
    this.m_InfiniteScroll.onSetupItem.AddListener(new UnityAction(this.OnSetupItem));
    this.m_InfiniteScroll.onUpdateItem.AddListener(new UnityAction<int, GameObject>(this.OnUpdateItem));
    this.m_InfiniteScroll.Init();
    StringTable instance = StringTable.Instance;
    this.m_TopicText.text = instance.GetText("menu_battle_ranking_total_win_topic");
    this.m_MyRankTopicText.text = instance.GetText("menu_battle_ranking_total_win_myrank");
    int index = 0;
    for (int length = this.m_RankSelectBtns.Length; index < length; ++index)
    {
      RankingTotalWin.RankSelectBtn btn = this.m_RankSelectBtns[index];
      // A per-iteration copy is needed because the for-loop variable is shared by all the
      // closures, and each button must select its own entry.
      int idx = index;
      btn.m_Btn.SetText(instance.GetFormat("menu_battle_ranking_total_win_view_rank_button_format", new object[2]
      {
        btn.m_Start,
        btn.m_End
      }), false);
      btn.m_Btn.m_BtnImage.color = this.BTN_COLOR_INACTIVE;
      // The click uses whichever tab is current when it happens, not the tab passed to Init.
      btn.m_Btn.m_EventBtn.SetPointerClickProc(() =>
      {
        this.SetViewRank(this.m_ViewTabName, this.m_RankSelectBtns[idx], true);
      });
    }
  }

  /// <summary>
  /// Assumes the tab's rows are sorted by rank order, ascending. For example, rows ranked 1 to 100
  /// and a button for 11 to 20 give a start index of 10. The first rank above 20 sits at index 20,
  /// so the end index is 19. Returns false when the tab is missing, and the first tab is used
  /// instead; m_Data must hold at least one tab, or First throws.
  /// </summary>
  public bool SetViewRank(string tab_name, RankingTotalWin.RankSelectBtn btn, bool refresh = true)
  {
    this.m_ViewRankOrderStart = btn.m_Start;
    this.m_ViewRankOrderEnd = btn.m_End;
    // These are sentinels. If no row reaches the start rank, the start stays 999999, the second
    // loop does not run, and the end becomes the last row. The span is then negative, so nothing
    // is shown.
    this.m_ViewDataStartIdx = 999999;
    this.m_ViewDataEndIdx = -1;
    bool tabFound = this.m_Data.ContainsKey(tab_name);
    if (!tabFound)
      tab_name = this.m_Data.First<KeyValuePair<string, RankingTotalWin.Data>>().Key;
    this.m_ViewTabName = tab_name;
    this.m_MyRankItem.SetData(this.m_Data[tab_name].m_MyRank);
    int btnIdx = 0;
    for (int length = this.m_RankSelectBtns.Length; btnIdx < length; ++btnIdx)
    {
      if (btn == this.m_RankSelectBtns[btnIdx])
        this.m_RankSelectBtns[btnIdx].m_Btn.m_BtnImage.color = this.BTN_COLOR_ACTIVE;
      else
        this.m_RankSelectBtns[btnIdx].m_Btn.m_BtnImage.color = this.BTN_COLOR_INACTIVE;
    }
    int count = this.m_Data[tab_name].m_Rank.Count;
    for (int rowIdx = 0; rowIdx < count; ++rowIdx)
    {
      if (this.m_Data[tab_name].m_Rank[rowIdx].m_RankOrder >= this.m_ViewRankOrderStart)
      {
        this.m_ViewDataStartIdx = rowIdx;
        break;
      }
    }
    for (int rowIdx = this.m_ViewDataStartIdx; rowIdx < count; ++rowIdx)
    {
      if (this.m_Data[tab_name].m_Rank[rowIdx].m_RankOrder > this.m_ViewRankOrderEnd)
      {
        this.m_ViewDataEndIdx = rowIdx - 1;
        break;
      }
    }
    // When no row ranks above the end, the range runs to the last row.
    if (this.m_ViewDataEndIdx == -1)
      this.m_ViewDataEndIdx = count - 1;
    if (refresh)
    {
      this.m_InfiniteScroll.RefreshAllItem();
      this.ContentSizeStretch();
      // After the new range is drawn, resets the scrollbar, the content position and the scroll
      // velocity.
      this.m_Scrollbar.value = 1f;
      this.m_ContentRect.anchoredPosition = Vector2.zero;
      this.m_CustomScrollRect.velocity = Vector2.zero;
    }
    return tabFound;
  }

  public void SetMyRankData(RankingTotalWin.Rank rank)
  {
    this.m_MyRankItem.SetData(rank);
  }

  /// <summary>
  /// Turns each tab object in the WinCountTotalRankingData array into one Data entry. Missing
  /// fields keep the Data defaults, and a repeated tab name overwrites the earlier tab.
  /// </summary>
  public void ParseJson(JsonData data)
  {
    this.m_Data.Clear();
    JsonData tabList = JsonDataExtensions.GetField(data, "WinCountTotalRankingData");
    int tabIdx = 0;
    for (int count = tabList.Count; tabIdx < count; ++tabIdx)
    {
      JsonData tabJson = tabList[tabIdx];
      RankingTotalWin.Data tabData = new RankingTotalWin.Data();
      JsonData tabNameField = JsonDataExtensions.GetField(tabJson, "tab_name");
      if (tabNameField != null)
        tabData.m_TabName = ConnectBase.ReplaceUTF16(tabNameField.ToString());
      JsonData rankingField = JsonDataExtensions.GetField(tabJson, "ranking_data");
      if (rankingField != null)
      {
        tabData.m_Rank = new List<RankingTotalWin.Rank>();
        int rankIdx = 0;
        for (int rankCount = rankingField.Count; rankIdx < rankCount; ++rankIdx)
        {
          RankingTotalWin.Rank rank = new RankingTotalWin.Rank();
          rank.ParseJson(rankingField[rankIdx]);
          tabData.m_Rank.Add(rank);
        }
      }
      JsonData myRankField = JsonDataExtensions.GetField(tabJson, "user_ranking_data");
      if (myRankField != null)
        tabData.m_MyRank.ParseJson(myRankField);
      this.m_Data[tabData.m_TabName] = tabData;
    }
  }

  private void OnSetupItem()
  {
    this.ContentSizeStretch();
  }

  /// <summary>
  /// Hides the item when the tab is empty or the index lies outside the viewed range; otherwise
  /// shows the row at idx plus the range start.
  /// </summary>
  private void OnUpdateItem(int idx, GameObject go)
  {
    if (this.m_Data[this.m_ViewTabName].m_Rank.Count <= 0 || idx < 0 || (idx > this.m_Data[this.m_ViewTabName].m_Rank.Count || idx > this.m_ViewDataEndIdx - this.m_ViewDataStartIdx))
    {
      go.SetActive(false);
    }
    else
    {
      if (!go.activeSelf)
        go.SetActive(true);
      int index = idx + this.m_ViewDataStartIdx;
      RankingTotalWin.Rank rank = this.m_Data[this.m_ViewTabName].m_Rank[index];
      if (!this.m_Item.ContainsKey(idx))
        this.m_Item[idx] = go.GetComponent<RankingTotalWinItem>();
      this.m_Item[idx].SetData(rank);
    }
  }

  private void ContentSizeStretch()
  {
    Vector2 sizeDelta = this.m_ContentRect.sizeDelta;
    // Allows one ItemScale of height per row in the range. A negative span from an unmatched start
    // is clamped to zero.
    sizeDelta.y = Mathf.Max(0.0f, this.m_InfiniteScroll.ItemScale * (this.m_ViewDataEndIdx - this.m_ViewDataStartIdx + 1));
    this.m_ContentRect.sizeDelta = sizeDelta;
  }

  /// <summary>
  /// Describes one range button; m_Start and m_End are inclusive rank orders.
  /// </summary>
  [Serializable]
  public class RankSelectBtn
  {
    public int m_Start;
    public int m_End;
    public CanvasButton m_Btn;
  }

  public class Rank
  {
    public int m_RankOrder;
    public string m_PlayerName;
    public int m_Win;

    public Rank()
    {
      this.m_RankOrder = 0;
      this.m_PlayerName = "PLAYER_NAME";
      this.m_Win = 0;
    }

    /// <summary>
    /// Missing fields keep the constructor defaults. The rank is read through its string form and
    /// parsed with int.Parse, while win_count is converted by LitJson's int cast.
    /// </summary>
    public void ParseJson(JsonData json)
    {
      if (null == json)
        return;
      JsonData rankField = JsonDataExtensions.GetField(json, "rank");
      if (rankField != null)
        this.m_RankOrder = int.Parse(rankField.ToString());
      JsonData nameField = JsonDataExtensions.GetField(json, "name");
      if (nameField != null)
        this.m_PlayerName = ConnectBase.ReplaceUTF16(nameField.ToString());
      JsonData winField = JsonDataExtensions.GetField(json, "win_count");
      if (winField == null)
        return;
      this.m_Win = (int) winField;
    }
  }

  /// <summary>
  /// The defaults keep every field non-null, so a tab without ranking data has an empty list and a
  /// default own rank.
  /// </summary>
  public class Data
  {
    public string m_TabName;
    public List<RankingTotalWin.Rank> m_Rank;
    public RankingTotalWin.Rank m_MyRank;

    public Data()
    {
      this.m_TabName = "TAB_NAME";
      this.m_Rank = new List<RankingTotalWin.Rank>();
      this.m_MyRank = new RankingTotalWin.Rank();
    }
  }
}
