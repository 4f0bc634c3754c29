/*
 * Reads each tab's battle record (class, best class, rank positions, stars and wins) from JSON
 * into a dictionary keyed by tab name, then shows one tab's record on two rank displays and
 * several texts. Init must run before SetViewMyRecord, because Init creates the two TenkaitiRank
 * displays that SetViewMyRecord writes to; later calls to Init do nothing. ParseJson must also
 * fill the dictionary first, because the fallback to its first entry throws on an empty
 * dictionary. SetViewMyRecord returns whether the requested tab existed, so the caller can tell
 * when another tab was shown instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

//------------------------------------------------------------------------
// MyRecord
//------------------------------------------------------------------------
class MyRecord : MonoBehaviour
{
	/// <summary>
	/// データ構造
	/// </summary>
	public class Data
	{
		public string m_TabName;				/// <summary> タブ名 </summary>
		public int m_TotalWinRankOrder;			/// <summary> 累計勝利数ランキング順位 </summary>
		public int m_TenkaitiRankOrder;			/// <summary> 天界位ランキング順位 </summary>
		public string m_BestClassId;			/// <summary> 合戦中の最高クラスID </summary>
		public string m_ClassId;				/// <summary> 現在のクラスID </summary>
		public int m_Star;						/// <summary> スター数 </summary>
		public int m_WinCount;					/// <summary> 勝利数 </summary>

		//------------------------------------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// </summary>
		//------------------------------------------------------------------------
		public Data()
		{
			this.m_TabName = "TAB_NAME";
			// A rank order of -1 stays in place when the field is missing, and SetViewMyRecord
			// shows any negative order as the "outside rank" text.
			this.m_TotalWinRankOrder = -1;
			this.m_TenkaitiRankOrder = -1;
			// The string "-1" is the class id kept when the JSON has no class field.
			this.m_BestClassId = "-1";
			this.m_ClassId = "-1";
			// Stars and wins start at 0, and the display also clamps negative values up to 0.
			this.m_Star = 0;
			this.m_WinCount = 0;
		}
	}

	/// <summary> 天界位ページのプレファブ参照 </summary>
	[SerializeField]
	private GameObject m_TenkaitiRankPrefab;

	/// <summary> 総合のタイトル </summary>
	[SerializeField]
	private Text m_TopicText;

	/// <summary> 天界位Range ランキング順位 </summary>
	[SerializeField]
	private Text m_TenkaitiLeagueRankText;

	/// <summary> 天界位Range タイトル </summary>
	[SerializeField]
	private Text m_TenkaitiLeagueTopicText;

	/// <summary> 天界位Rangeのランクの背景 RectTransform </summary>
	[SerializeField]
	private RectTransform m_TenkaitiLeagueRankBgRect;

	/// <summary> 天界位Range数 Text </summary>
	[SerializeField]
	private Text m_TenkaitiLeagueStarNumText;

	/// <summary> 生涯Rangeランキング順位 </summary>
	[SerializeField]
	private Text m_TotalWinRankText;

	/// <summary> 累計 タイトル </summary>
	[SerializeField]
	private Text m_TotalWinTopicText;

	/// <summary> 累計 Text </summary>
	[SerializeField]
	private Text m_TotalWinNumText;

	/// <summary> 歴代最高 タイトル </summary>
	[SerializeField]
	private Text m_TenkaitiLeagueBestTopicText;

	/// <summary> 歴代最高のランクの背景 RectTransform </summary>
	[SerializeField]
	private RectTransform m_TenkaitiLeagueBestBgRect;

	/// <summary>
	/// Both displays are created in Init from the same prefab and stay null until Init has run.
	/// </summary>
	private TenkaitiRank m_NowTenkaitiRank;
	private TenkaitiRank m_BestTenkaitiRank;
	/// <summary>
	/// Guards Init so the prefabs are instantiated only once per component.
	/// </summary>
	private bool m_IsInitilized = false;
	/// <summary>
	/// Set by Init to the requested tab and then overwritten by SetViewMyRecord with the tab
	/// actually shown, which can differ when the request was not found.
	/// </summary>
	private string m_ViewTabName;
	/// <summary>
	/// Keyed by the converted tab name; a later record with the same name replaces the earlier one.
	/// </summary>
	private Dictionary<string, Data> m_Data = new Dictionary<string, Data>();

	//------------------------------------------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="tab_name"></param>
	//------------------------------------------------------------------------
	public void Init(string tab_name)
	{
		// A repeated call returns early, so the rank displays are not duplicated under the
		// backgrounds.
		if (this.m_IsInitilized)
		{
			return;
		}
		this.m_IsInitilized = true;

		// 描画開始
		this.gameObject.SetActive(true);

		this.m_ViewTabName = tab_name;

		var new_tenkaiti_rank = GameObject.Instantiate(this.m_TenkaitiRankPrefab);
		// Passing false keeps the prefab's local layout, so the anchored position set below is
		// relative to the rank background.
		new_tenkaiti_rank.transform.SetParent(this.m_TenkaitiLeagueRankBgRect, false);
		this.m_NowTenkaitiRank = new_tenkaiti_rank.GetComponent<TenkaitiRank>();
		this.m_NowTenkaitiRank.SetSize(TenkaitiRank.SIZE.ALPHABET_SMALL);
		this.m_NowTenkaitiRank.GetComponent<RectTransform>().anchoredPosition = new Vector3(-54f, 4f);

		new_tenkaiti_rank = GameObject.Instantiate(this.m_TenkaitiRankPrefab);
		new_tenkaiti_rank.transform.SetParent(this.m_TenkaitiLeagueBestBgRect, false);
		this.m_BestTenkaitiRank = new_tenkaiti_rank.GetComponent<TenkaitiRank>();
		// Unlike the current-rank display, this one keeps its default size and is only scaled up
		// by 1.2.
		this.m_BestTenkaitiRank.GetComponent<RectTransform>().localScale = Vector3.one * 1.2f;

		StringTable string_table = StringTable.Instance;
		this.m_TopicText.text = string_table.GetText("menu_battle_ranking_total_record_topic");
		this.m_TenkaitiLeagueTopicText.text = string_table.GetText("menu_battle_ranking_total_record_tenkaiti_topic");
		this.m_TotalWinTopicText.text = string_table.GetText("menu_battle_ranking_total_record_total_win_topic");
		this.m_TenkaitiLeagueBestTopicText.text = string_table.GetText("menu_battle_ranking_total_record_best_tenkaiti_topic");
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// データ取得
	/// </summary>
	/// <returns></returns>
	//------------------------------------------------------------------------
	public Dictionary<string, Data> GetData()
	{
		// Returns the live dictionary, so changes made by the caller affect what SetViewMyRecord
		// shows.
		return this.m_Data;
	}

	public string GetTabName()
	{
		return this.m_ViewTabName;
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// それぞれのページをセットする
	/// </summary>
	/// <param name="tab_name"></param>
	/// <returns></returns>
	//------------------------------------------------------------------------
	public bool SetViewMyRecord(string tab_name)
	{
		bool is_tenkaiti = this.m_Data.ContainsKey(tab_name);
		if (!is_tenkaiti)
		{
			// An unknown tab falls back to the first entry the dictionary enumerates; an empty
			// dictionary throws here.
			tab_name = this.m_Data.First().Key;
		}
		this.m_ViewTabName = tab_name;

		var view_data = this.m_Data[tab_name];

		// 現在の天界位表示
		this.m_NowTenkaitiRank.SetView(RankerTable.Get(view_data.m_ClassId));
		// 最高の天界位表示
		this.m_BestTenkaitiRank.SetView(view_data.m_BestClassId);

		// それぞれのTextの表示
		var string_table = StringTable.Instance;
		string outside_rank_text = string_table.GetText("word_rank_outside");
		string place = string_table.GetText("word_place");
		// Example: order 3 gives "3" followed by the place word, and -1 gives the outside text;
		// order 0 still shows "0" with the place word, because only negative orders count as
		// outside.
		this.m_TenkaitiLeagueRankText.text = (view_data.m_TenkaitiRankOrder < 0) ? outside_rank_text : view_data.m_TenkaitiRankOrder + place;
		this.m_TenkaitiLeagueStarNumText.text = string_table.GetFormat("format_star_num", Mathf.Max(0, view_data.m_Star));

		this.m_TotalWinRankText.text = (view_data.m_TotalWinRankOrder < 0) ? outside_rank_text : view_data.m_TotalWinRankOrder + place;
		// The win count is clamped to the range from 0 to BATTLE_COUNT_VIEW_MAX, so a count above
		// the max shows as the max.
		this.m_TotalWinNumText.text = string_table.GetFormat("format_win_num", Mathf.Max(0, Mathf.Min(GameDefine.BATTLE_COUNT_VIEW_MAX, view_data.m_WinCount)));

		// False means the requested tab was missing and the first tab was shown instead.
		return is_tenkaiti;
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// データパース
	/// </summary>
	/// <param name="data"></param>
	//------------------------------------------------------------------------
	public void ParseJson(JsonData data)
	{
		// Clearing first keeps tabs from an earlier response from surviving into this one.
		this.m_Data.Clear();

		var record_list = data.GetField("BattleUserResultData");
		for (int i = 0, count = record_list.Count; i < count; ++i)
		{
			var record = record_list[i];
			Data value = new Data();

			var field = record.GetField("tab_name");
			if (field != null)
			{
				// This converted name becomes the dictionary key, so callers must look tabs up by
				// the converted form.
				value.m_TabName = ConnectBase.ReplaceUTF16(field.ToString());
			}
			field = record.GetField("win_rank");
			if (field != null)
			{
				// The rank is parsed from its text form; non-numeric text throws and leaves m_Data
				// only partly filled.
				value.m_TotalWinRankOrder = int.Parse(field.ToString());
			}
			field = record.GetField("rank");
			if (field != null)
			{
				value.m_TenkaitiRankOrder = int.Parse(field.ToString());
			}
			field = record.GetField("best_battle_rank_id");
			if (field != null)
			{
				value.m_BestClassId = field.ToString();
			}
			field = record.GetField("battle_rank_id");
			if (field != null)
			{
				value.m_ClassId = field.ToString();
			}
			field = record.GetField("star");
			if (field != null)
			{
				// Star and win count are cast directly from the JsonData, so these fields are read
				// as JSON integers rather than as text.
				value.m_Star = (int)field;
			}
			field = record.GetField("win_count");
			if (field != null)
			{
				value.m_WinCount = (int)field;
			}

			// Records that lack tab_name all share the default key "TAB_NAME", so only the last of
			// them is kept.
			this.m_Data[value.m_TabName] = value;
		}
	}
}
