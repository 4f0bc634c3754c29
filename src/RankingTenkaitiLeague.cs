/*
 * A star-count leaderboard for each tab, with buttons that each pick a range of rank orders.
 * ParseJson builds a dictionary of tabs, each holding its list of ranks and the player's own rank.
 * SetViewRank turns the chosen button's start and end into an index window on that list; the
 * infinite scroll then maps row idx to list index idx plus the window start, and
 * ContentSizeStretch sizes the content to the window. Init wires the scroll and the button clicks
 * only once, and SetViewRank needs at least one parsed tab.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

//------------------------------------------------------------------------
// RankingTenkaitiLeague
//------------------------------------------------------------------------
class RankingTenkaitiLeague : MonoBehaviour
{
	//------------------------------------------------------------------------
	/// <summary>
	/// ランキングボタンデータ
	/// </summary>
	//------------------------------------------------------------------------
	[System.Serializable]
	public class RankSelectBtn
	{
		public CanvasButton m_Btn;			/// <summary> ボタン参照 </summary>
		/// <summary>
		/// Inclusive bounds of rank orders; SetViewRank compares them with each row's m_RankOrder.
		/// </summary>
		public int m_Start;					/// <summary> 順位 開始数字 </summary>
		public int m_End;					/// <summary> 順位 終了数字 </summary>
	}

	/// <summary>
	/// 天界位ランキング データ
	/// </summary>
	public class Rank
	{
		public int m_RankOrder;					/// <summary> 順位 </summary>
		public string m_PlayerName;				/// <summary> プレイヤーネーム </summary>
		public string m_Class;					/// <summary> 天界位 </summary>
		public int m_Star;						/// <summary> スター数 </summary>

		//------------------------------------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// </summary>
		//------------------------------------------------------------------------
		public Rank()
		{
			// Rank order 0 is kept when the JSON has no rank field.
			this.m_RankOrder = 0;
			this.m_PlayerName = "PLAYER_NAME";
			this.m_Class = "-1";
			this.m_Star = 0;
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// データパース
		/// </summary>
		/// <param name="json"></param>
		//------------------------------------------------------------------------
		public void ParseJson(JsonData json)
		{
			if (json != null)
			{
				var figure_str = json.GetField("rank");
				if (figure_str != null)
				{
					// Parsed from text; a non-numeric value throws.
					this.m_RankOrder = int.Parse(figure_str.ToString());
				}
				figure_str = json.GetField("name");
				if (figure_str != null)
				{
					this.m_PlayerName = ConnectBase.ReplaceUTF16(figure_str.ToString());
				}
				figure_str = json.GetField("battle_rank_id");
				if (figure_str != null)
				{
					this.m_Class = figure_str.ToString();
				}
				figure_str = json.GetField("star");
				if (figure_str != null)
				{
					// Cast directly from the JsonData, so the star field is read as a JSON
					// integer.
					this.m_Star = (int)figure_str;
				}
			}
		}
	}

	/// <summary>
	/// 天界位ランキング データ
	/// </summary>
	public class Data
	{
		public string m_TabName;					/// <summary> タブの名前 </summary>
		public List<Rank> m_Rank;					/// <summary> 天界位ランキングデータの列 </summary>
		public Rank m_MyRank;						/// <summary> 自分のランク </summary>

		//------------------------------------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// </summary>
		//------------------------------------------------------------------------
		public Data()
		{
			this.m_TabName = "TAB_NAME";
			this.m_Rank = new List<Rank>();
			// A default own-rank entry, so m_MyRank is never null even when user_ranking_data is
			// missing.
			this.m_MyRank = new Rank();
		}
	}

	/// <summary> 天界位ページのプレファブ参照 </summary>
	[SerializeField]
	private GameObject m_TenkaitiRankPrefab;

	/// <summary> ランキングのスクロール </summary>
	[SerializeField]
	private CustomScrollRect m_CustomScrollRect;

	/// <summary> ランキングの無限スクロール </summary>
	[SerializeField]
	private InfiniteScroll m_InfiniteScroll;

	/// <summary> Content RectTransform </summary>
	[SerializeField]
	private RectTransform m_ContentRect;

	/// <summary> スクロールバー </summary>
	[SerializeField]
	private Scrollbar m_Scrollbar;

	/// <summary> トピック </summary>
	[SerializeField]
	private Text m_TopicText;

	/// <summary> 自分の順位 タイトル </summary>
	[SerializeField]
	private Text m_MyRankTopicText;

	/// <summary> 自分の順位オブジェクト 順位 スター数</summary>
	[SerializeField]
	private RankingTenkaitiLeagueItem m_MyRankItem;

	/// <summary> ランキング表示セレクトボタン </summary>
	[SerializeField]
	public RankSelectBtn[] m_RankSelectBtns;



	private bool m_IsInitilized = false;
	private string m_ViewTabName;

	/// <summary>
	/// The range of rank orders from the selected button.
	/// </summary>
	private int m_ViewRankOrderStart;
	private int m_ViewRankOrderEnd;
	/// <summary>
	/// The inclusive list indices that hold that range, set by SetViewRank.
	/// </summary>
	private int m_ViewDataStartIdx;
	private int m_ViewDataEndIdx;
	private Dictionary<string, Data> m_Data = new Dictionary<string, Data>();

	/// <summary>
	/// Keyed by scroll row index; each entry holds the row component found the first time that
	/// index was drawn.
	/// </summary>
	private Dictionary<int, RankingTenkaitiLeagueItem> m_Item = new Dictionary<int, RankingTenkaitiLeagueItem>();

	private TenkaitiRank m_MyTenkaitiRank;

	private readonly Color BTN_COLOR_ACTIVE = new Color(0.5f, 0.5f, 0.5f, 1f);
	private readonly Color BTN_COLOR_INACTIVE = new Color(0.12f, 0.12f, 0.12f, 1f);
	private readonly Vector3 POS_TENKAITI_RANK = new Vector3(82f, 4f);

	//------------------------------------------------------------------------
	/// <summary>
	/// データ取得
	/// </summary>
	/// <returns></returns>
	//------------------------------------------------------------------------
	public Dictionary<string, Data> GetData()
	{
		return this.m_Data;
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// 現在表示しているタブの名前を取得
	/// </summary>
	/// <returns></returns>
	//------------------------------------------------------------------------
	public string GetTabName()
	{
		return this.m_ViewTabName;
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// モーダルタッチ時にドラッグできないようにするための設定セット
	/// </summary>
	//-------------------------------------------------------------------------
	public void SetScrollEnable(bool enable)
	{
		// Turning vertical movement off stops dragging the list while it is false.
		this.m_CustomScrollRect.vertical = enable;
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	//------------------------------------------------------------------------
	public void Init(string tab_name)
	{
		if (this.m_IsInitilized)
		{
			return;
		}
		this.m_IsInitilized = true;

		// 描画開始
		this.gameObject.SetActive(true);

		this.m_ViewTabName = tab_name;

		this.m_InfiniteScroll.onSetupItem.AddListener(this.OnSetupItem);
		this.m_InfiniteScroll.onUpdateItem.AddListener(this.OnUpdateItem);
		this.m_InfiniteScroll.Init();

		StringTable string_table = StringTable.Instance;
		this.m_TopicText.text = string_table.GetText("menu_battle_ranking_tenkaiti_topic");
		this.m_MyRankTopicText.text = string_table.GetText("menu_battle_ranking_tenkaiti_myrank");

		for (int i = 0, i_max = this.m_RankSelectBtns.Length; i < i_max; ++i)
		{
			var block_btn = this.m_RankSelectBtns[i];

			// A copy for each pass, because the closure would otherwise capture the single shared
			// loop variable and every button would read the final index.
			int idx = i;
			block_btn.m_Btn.SetText(string_table.GetFormat("menu_battle_ranking_tenkaiti_view_rank_button_format", block_btn.m_Start, block_btn.m_End), false);
			block_btn.m_Btn.m_BtnImage.color = this.BTN_COLOR_INACTIVE;
			block_btn.m_Btn.m_EventBtn.SetPointerClickProc(() =>
			{
				// Reads m_ViewTabName when clicked, so a button applies its range to whichever tab
				// is current at that time.
				this.SetViewRank(this.m_ViewTabName, this.m_RankSelectBtns[idx]);
			});
		}
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// ランキング順位切り取り
	/// </summary>
	/// <param name="tab_name"></param>
	/// <param name="btn"></param>
	/// <param name="refresh"></param>
	/// <returns></returns>
	//------------------------------------------------------------------------
	public bool SetViewRank(string tab_name, RankSelectBtn btn, bool refresh = true)
	{
		this.m_ViewRankOrderStart = btn.m_Start;
		this.m_ViewRankOrderEnd = btn.m_End;
		// Start begins above any real index and end at -1; both are overwritten by the searches
		// below when they match.
		this.m_ViewDataStartIdx = 999999;
		this.m_ViewDataEndIdx = -1;

		bool is_tenkaiti = this.m_Data.ContainsKey(tab_name);
		if (!is_tenkaiti)
		{
			// An unknown tab falls back to the first tab enumerated; an empty dictionary throws
			// here.
			tab_name = this.m_Data.First().Key;
		}
		this.m_ViewTabName = tab_name;

		// 自分のランキング
		this.m_MyRankItem.SetData(this.m_Data[this.m_ViewTabName].m_MyRank);

		for (int i = 0, i_max = this.m_RankSelectBtns.Length; i < i_max; ++i)
		{
			// Compared by reference, so only the exact instance passed in is marked active.
			if (btn == this.m_RankSelectBtns[i])
			{
				this.m_RankSelectBtns[i].m_Btn.m_BtnImage.color = this.BTN_COLOR_ACTIVE;
			}
			else
			{
				this.m_RankSelectBtns[i].m_Btn.m_BtnImage.color = this.BTN_COLOR_INACTIVE;
			}
		}

		// 切り取り位置探索
		int data_max = this.m_Data[tab_name].m_Rank.Count;
		for (int i = 0; i < data_max; ++i)
		{
			// The scan reads the list as ordered by rank; the window starts at the first row whose
			// order is at or past the range start.
			if (this.m_Data[tab_name].m_Rank[i].m_RankOrder >= this.m_ViewRankOrderStart)
			{
				this.m_ViewDataStartIdx = i;
				break;
			}
		}
		// Example: with orders 1 to 100 and range 1 to 50, start is 0 and the first order above 50
		// is at index 50, so end is 49.
		for (int i = this.m_ViewDataStartIdx; i < data_max; ++i)
		{
			if (this.m_Data[tab_name].m_Rank[i].m_RankOrder > this.m_ViewRankOrderEnd)
			{
				this.m_ViewDataEndIdx = i - 1;
				break;
			}
		}
		// No order above the range end means the window runs to the last row; with range 51 to 100
		// that gives indices 50 to 99. If no start was found, start stays 999999, the window size
		// is negative and no rows show.
		this.m_ViewDataEndIdx = (this.m_ViewDataEndIdx == -1) ? data_max - 1 : this.m_ViewDataEndIdx;

		// 更新
		if (refresh)
		{
			// The refresh is skipped when refresh is false, which leaves the scroll showing its
			// old rows until a later refresh.
			this.m_InfiniteScroll.RefreshAllItem();
			// サイズをセットする
			this.ContentSizeStretch();
			// Resets the bar, the content position and the velocity, so the new range starts at
			// its beginning without leftover momentum.
			this.m_Scrollbar.value = 1f;
			this.m_ContentRect.anchoredPosition = Vector2.zero;
			this.m_CustomScrollRect.velocity = Vector2.zero;
		}

		return is_tenkaiti;
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// 自分のランク
	/// </summary>
	/// <param name="rank"></param>
	//------------------------------------------------------------------------
	public void SetMyRankData(Rank rank)
	{
		// Replaces only the displayed own rank; the parsed m_MyRank in m_Data is left unchanged.
		this.m_MyRankItem.SetData(rank);
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// データパース
	/// </summary>
	/// <param name="data"></param>
	//------------------------------------------------------------------------
	public void ParseJson(JsonData data)
	{
		// Removes the tabs of an earlier response.
		this.m_Data.Clear();

		var tab_list = data.GetField("StarCountRankingData");
		for (int i = 0, count = tab_list.Count; i < count; ++i)
		{
			var tab = tab_list[i];
			Data value = new Data();

			var field = tab.GetField("tab_name");
			if (field != null)
			{
				value.m_TabName = ConnectBase.ReplaceUTF16(field.ToString());
			}
			field = tab.GetField("ranking_data");
			if (field != null)
			{
				// If ranking_data is missing, the empty list from the constructor remains.
				value.m_Rank = new List<Rank>();
				for (int j = 0, rank_count = field.Count; j < rank_count; ++j)
				{
					Rank item = new Rank();
					item.ParseJson(field[j]);
					value.m_Rank.Add(item);
				}
			}
			field = tab.GetField("user_ranking_data");
			if (field != null)
			{
				// Parsed into the default Rank made by Data's constructor, so missing fields keep
				// those defaults.
				value.m_MyRank.ParseJson(field);
			}

			// A later tab with the same name replaces the earlier one.
			this.m_Data[value.m_TabName] = value;
		}
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// 無限スクロールのスクロール前処理
	/// </summary>
	//------------------------------------------------------------------------
	private void OnSetupItem()
	{
		// サイズをセットする
		this.ContentSizeStretch();
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// 無限スクロールのスクロール中処理
	/// </summary>
	/// <param name="idx"></param>
	/// <param name="go"></param>
	//------------------------------------------------------------------------
	private void OnUpdateItem(int idx, GameObject go)
	{
		// データ無し関係
		if ((this.m_Data[this.m_ViewTabName].m_Rank.Count <= 0) ||
			(idx < 0 || idx > this.m_Data[this.m_ViewTabName].m_Rank.Count) ||
			(idx > this.m_ViewDataEndIdx - this.m_ViewDataStartIdx))
		{
			// Hides a slot when the tab has no rows, the index is negative, or the index is past
			// the window size; for a window of 50 to 99, only slots 0 to 49 show.
			go.SetActive(false);
			return;
		}
		if (!go.activeSelf)
		{
			go.SetActive(true);
		}

		// 表示させたい箇所移動
		int start_idx = idx + this.m_ViewDataStartIdx;

		// 表示用データ取得
		var data = this.m_Data[this.m_ViewTabName].m_Rank[start_idx];

		// キャッシング
		if (!this.m_Item.ContainsKey(idx))
		{
			// Only the first object seen for an index is cached; later calls for that index use
			// the cached component.
			m_Item[idx] = go.GetComponent<RankingTenkaitiLeagueItem>();
		}

		// データをセット
		this.m_Item[idx].SetData(data);
	}

	void Awake()
	{
	}


	//------------------------------------------------------------------------
	/// <summary>
	/// Contentのサイズ調整
	/// </summary>
	//------------------------------------------------------------------------
	private void ContentSizeStretch()
	{
		var content_size = this.m_ContentRect.sizeDelta;
		// Height is ItemScale times the window's row count, floored at 0; for example, a window of
		// 50 to 99 gives 50 rows, and the unset window from a failed search gives 0.
		content_size.y = Mathf.Max(0f, this.m_InfiniteScroll.ItemScale * (this.m_ViewDataEndIdx - this.m_ViewDataStartIdx + 1));

		this.m_ContentRect.sizeDelta = content_size;
	}
}
