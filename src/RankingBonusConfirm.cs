/*
 * A two-tab bonus panel: one tab lists the reward for each rank class in an infinite scroll, and
 * the other shows one special reward as text, plus an image when that reward is a card sleeve.
 * ParseJson fills the shared Data. Init hooks the scroll callbacks, sets the button labels and
 * copies the special topic text once, so the topic shows parsed text only if ParseJson ran first.
 * SetView swaps the roots and button colours and rebuilds the special text each time that tab is
 * entered. The scroll asks OnUpdateItem for rows by index and sizes its content through
 * ContentSizeStretch. The two click handlers switch the view and then call an optional callback
 * from outside.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

//------------------------------------------------------------------------
// RankingBonusConfirm
//------------------------------------------------------------------------
class RankingBonusConfirm : MonoBehaviour
{
	//------------------------------------------------------------------------
	/// <summary>
	/// 表示するビュー(タブ)
	/// </summary>
	//------------------------------------------------------------------------
	public enum VIEW
	{
		/// <summary>
		/// TENKAITI_LEAGUE is the first member and so the enum's default value, which m_VIEW starts
		/// with.
		/// </summary>
		TENKAITI_LEAGUE,			/// <summary> 天界位ボーナス </summary>
		SPECIAL_BONUS,				/// <summary> スペシャルボーナス </summary>
	}

	/// <summary>
	/// データ構造
	/// </summary>
	public class Rank
	{
		public string m_ClassId;			/// <summary> 天界ID </summary>
		public string m_BonusText;			/// <summary> 報酬テキスト </summary>

		//------------------------------------------------------------------------
		/// <summary>
		/// クリア
		/// </summary>
		//------------------------------------------------------------------------
		public void Clear()
		{
			// The string "-1" marks a class id that was not given.
			this.m_ClassId = "-1";
			this.m_BonusText = string.Empty;
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// </summary>
		//------------------------------------------------------------------------
		public Rank()
		{
			// The constructor reuses Clear, so a new Rank and a cleared Rank hold the same
			// defaults.
			this.Clear();
		}
	}

	/// <summary>
	/// データ構造
	/// </summary>
	public class Data
	{
		/// <summary>	天界位ボーナス列 </summary>
		public List<Rank> m_Rank;

		/// <summary>	スペシャルボーナスのトピックテキスト </summary>
		public string m_SpecialTopicText;
		/// <summary>	スペシャルボーナスの報酬 </summary>
		public Reward m_SpecialReward;

		//------------------------------------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// </summary>
		//------------------------------------------------------------------------
		public Data()
		{
			this.m_Rank = new List<Rank>();
			this.m_SpecialTopicText = string.Empty;
			// Starts with an empty Reward, so a cleared Data never has a null reward.
			this.m_SpecialReward = new Reward();
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// クリア
		/// </summary>
		//------------------------------------------------------------------------
		public void Clear()
		{
			this.m_Rank.Clear();
			this.m_SpecialTopicText = string.Empty;
			// The reward is cleared in place here, but ParseJson then replaces this object with a
			// freshly parsed one.
			this.m_SpecialReward.Clear();
		}
	}

	private const float SCALE_TIME = 0.2f;

	/// <summary> 天界位ボタン </summary>
	[SerializeField]
	private CanvasDummyButton m_SelectTenkaitiLeagueBtn;

	/// <summary> スペシャルボタン </summary>
	[SerializeField]
	private CanvasDummyButton m_SelectSpecialBonusBtn;

	/// <summary> 天界位リストのルート </summary>
	[SerializeField]
	private GameObject m_TenkaitiLeagueRoot;

	/// <summary> 天界位ボーナスのスクロール </summary>
	[SerializeField]
	private CustomScrollRect m_CustomScrollRect;

	/// <summary> 天界位ボーナスの無限スクロール </summary>
	[SerializeField]
	private InfiniteScroll m_InfiniteScroll;

	/// <summary> Content RectTransform </summary>
	[SerializeField]
	private RectTransform m_ContentRect;

	/// <summary> スクロールバー </summary>
	[SerializeField]
	private Scrollbar m_Scrollbar;

	/// <summary> スペシャルボーナスのルート </summary>
	[SerializeField]
	private GameObject m_SpecialBonusRoot;

	/// <summary> スペシャルボーナスの上部Topicテキスト </summary>
	[SerializeField]
	private Text m_SpecialTopicText;

	/// <summary> スペシャルボーナスのイメージ </summary>
	[SerializeField]
	private CustomImage m_SpecialBonusImage;

	/// <summary> スペシャルボーナスのマスク(スリーブで使用) </summary>
	[SerializeField]
	private Mask m_SpecialBonusImageMask;

	/// <summary> スペシャルボーナスのイメージ(基本はスリーブの画像を入れる。が、私物じゃなくデフォルトならスリーブじゃない画像をいれる) </summary>
	[SerializeField]
	private Sprite m_SpecialBonusDefaultSprite;

	/// <summary> スペシャルボーナスのマスクSize </summary>
	[SerializeField]
	private RectTransform m_SpecialBonusImageMaskRect;

	/// <summary> スペシャルボーナスのボーナステキスト </summary>
	[SerializeField]
	private Text m_SpecialBonusText;

	/// <summary> スペシャルボーナスのボーナステキスト Size</summary>
	[SerializeField]
	private RectTransform m_SpecialBonusTextRect;

	private bool m_IsInitilized = false;
	/// <summary>
	/// Starts at TENKAITI_LEAGUE, so the first SetView(TENKAITI_LEAGUE) needs force = true, or it
	/// returns without setting up that tab.
	/// </summary>
	private VIEW m_VIEW;
	private Data m_Data = new Data();
	/// <summary>
	/// Optional callbacks that run after the built-in tab switch; null means nothing extra happens.
	/// </summary>
	private System.Action m_TenkaitiLeagueClickProc;
	private System.Action m_SpecialBonusClickProc;
	/// <summary>
	/// Keyed by the scroll's row index; each entry holds the row component found the first time
	/// that index was drawn.
	/// </summary>
	private Dictionary<int, RankingBonusConfirmItem> m_Item = new Dictionary<int, RankingBonusConfirmItem>();

	/// <summary>
	/// The selected tab's button is drawn in lighter grey and the other in near black.
	/// </summary>
	private readonly Color BTN_COLOR_ACTIVE = new Color(0.5f, 0.5f, 0.5f, 1f);
	private readonly Color BTN_COLOR_INACTIVE = new Color(0.12f, 0.12f, 0.12f, 1f);

	//------------------------------------------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	//------------------------------------------------------------------------
	public void Init()
	{
		// Later calls return early, so the scroll listeners are never added twice.
		if (this.m_IsInitilized)
		{
			return;
		}
		this.m_IsInitilized = true;

		// 描画開始
		this.gameObject.SetActive(true);

		// The listeners are added before the scroll's Init call, so they are already attached when
		// Init runs.
		this.m_InfiniteScroll.onSetupItem.AddListener(this.OnSetupItem);
		this.m_InfiniteScroll.onUpdateItem.AddListener(this.OnUpdateItem);
		this.m_InfiniteScroll.Init();

		StringTable string_table = StringTable.Instance;
		this.m_SelectTenkaitiLeagueBtn.m_CanvasButton.SetTextFromStringTable("menu_battle_ranking_bonus_tenkaiti_button", false);
		this.m_SelectSpecialBonusBtn.m_CanvasButton.SetTextFromStringTable("menu_battle_ranking_bonus_special_button", false);
		// The topic is copied only here; a later ParseJson does not update this label, because
		// Init runs only once.
		this.m_SpecialTopicText.text = this.m_Data.m_SpecialTopicText;
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// ビューを設定する
	/// </summary>
	/// <param name="view"></param>
	/// <param name="force"></param>
	//------------------------------------------------------------------------
	public void SetView(VIEW view, bool force = false)
	{
		// Selecting the tab already shown does nothing unless force is set, so no refresh happens
		// then.
		if (view == this.m_VIEW && !force)
		{
			return;
		}
		this.m_VIEW = view;

		if (view == VIEW.TENKAITI_LEAGUE)
		{
			this.m_SelectTenkaitiLeagueBtn.m_CanvasButton.m_BtnImage.color = this.BTN_COLOR_ACTIVE;
			this.m_SelectSpecialBonusBtn.m_CanvasButton.m_BtnImage.color = this.BTN_COLOR_INACTIVE;
			m_TenkaitiLeagueRoot.SetActive(true);
			this.m_SpecialBonusRoot.SetActive(false);
			this.m_CustomScrollRect.gameObject.SetActive(true);
			// The list content goes back to its top each time the list tab is shown.
			this.m_ContentRect.anchoredPosition = Vector2.zero;
		}
		else if (view == VIEW.SPECIAL_BONUS)
		{
			this.m_SelectTenkaitiLeagueBtn.m_CanvasButton.m_BtnImage.color = this.BTN_COLOR_INACTIVE;
			this.m_SelectSpecialBonusBtn.m_CanvasButton.m_BtnImage.color = this.BTN_COLOR_ACTIVE;
			m_TenkaitiLeagueRoot.SetActive(false);
			this.m_SpecialBonusRoot.SetActive(true);
			// The scroll rect is hidden along with the list root, so the list cannot be dragged
			// behind the special view.
			this.m_CustomScrollRect.gameObject.SetActive(false);

			// The special reward display is rebuilt on every switch to this tab.
			this.RefleashSpecialBonus();
		}
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// 天界位ボタンが押された時の代替えを設定する
	/// </summary>
	/// <param name="proc"></param>
	//------------------------------------------------------------------------
	public void SetClickTenkaitiLeagueProc(System.Action proc)
	{
		// The callback does not replace the tab switch; OnClickTenkaitiLeague runs it after
		// switching.
		this.m_TenkaitiLeagueClickProc = proc;
	}
	
	//------------------------------------------------------------------------
	/// <summary>
	/// スペシャルボーナスボタンが押された時の代替えを設定する
	/// </summary>
	/// <param name="proc"></param>
	//------------------------------------------------------------------------
	public void SetClickSpecialBonusProc(System.Action proc)
	{
		this.m_SpecialBonusClickProc = proc;
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// データパース
	/// </summary>
	/// <param name="data"></param>
	//------------------------------------------------------------------------
	public void ParseJson(JsonData data)
	{
		// Empties the rank list and special data before reading the new response.
		this.m_Data.Clear();

		var reward_list = data.GetField("BattleRankUpRewardList");
		for (int i = 0, count = reward_list.Count; i < count; ++i)
		{
			var reward = reward_list[i];
			Rank value = new Rank();

			var field = reward.GetField("rank");
			if (field != null)
			{
				value.m_ClassId = field.ToString();
			}
			field = reward.GetField("disp_reward");
			if (field != null)
			{
				value.m_BonusText = ConnectBase.ReplaceUTF16(field.ToString());
			}

			// Rows keep the order of the JSON array, and that order is the order the scroll shows.
			this.m_Data.m_Rank.Add(value);
		}

		// Read as a single object rather than an array: its "value" field becomes the topic, and
		// the whole object is handed to Reward.ParseJson.
		var spacial_reward = data.GetField("BattleRankReachRewardList");
		var figure_str = spacial_reward.GetField("value");
		if (figure_str != null)
		{
			this.m_Data.m_SpecialTopicText = figure_str.ToString();
		}
		// Replaces the reward object cleared at the start, so any value the JSON leaves out comes
		// from Reward.ParseJson.
		this.m_Data.m_SpecialReward = Reward.ParseJson(spacial_reward);
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// 天界位ボタンが押された時の処理
	/// </summary>
	//------------------------------------------------------------------------
	public void OnClickTenkaitiLeague()
	{
		// No force is passed, so clicking the active tab does not refresh it, but the callback
		// still runs.
		this.SetView(VIEW.TENKAITI_LEAGUE);
		if (this.m_TenkaitiLeagueClickProc != null)
		{
			this.m_TenkaitiLeagueClickProc();
		}
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// スペシャルボーナスボタンが押された時の処理
	/// </summary>
	//------------------------------------------------------------------------
	public void OnClickSpecialBonus()
	{
		this.SetView(VIEW.SPECIAL_BONUS);
		if (this.m_SpecialBonusClickProc != null)
		{
			this.m_SpecialBonusClickProc();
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
		if ((this.m_Data.m_Rank.Count <= 0) ||
			(idx < 0 || idx >= this.m_Data.m_Rank.Count))
		{
			// Hides any slot whose index has no rank row, including every slot when the list is
			// empty.
			go.SetActive(false);
			return;
		}
		if (!go.activeSelf)
		{
			go.SetActive(true);
		}

		// 表示用データ取得
		var data = this.m_Data.m_Rank[idx];

		// キャッシング
		if (!this.m_Item.ContainsKey(idx))
		{
			// Only the first object seen for an index is cached; later calls for that index use
			// the cached component.
			m_Item[idx] = go.GetComponent<RankingBonusConfirmItem>();
		}

		// データをセット
		this.m_Item[idx].SetBonus(data);
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// Contentのサイズ調整
	/// </summary>
	//------------------------------------------------------------------------
	private void ContentSizeStretch()
	{
		var content_size = this.m_ContentRect.sizeDelta;
		// Height is ItemScale times the row count; for example, an ItemScale of 100 with 12 ranks
		// gives 1200.
		content_size.y = this.m_InfiniteScroll.ItemScale * this.m_Data.m_Rank.Count;
		this.m_ContentRect.sizeDelta = content_size;
	}

	/// <summary>
	/// The banner id of the last sleeve image loaded with success; RefleashSpecialBonus uses it to
	/// skip a reload.
	/// </summary>
	private string m_LastShownSpecialBannerImageId = string.Empty;
	//------------------------------------------------------------------------
	/// <summary>
	/// スペシャルボーナスの表示を更新する
	/// </summary>
	//------------------------------------------------------------------------
	private void RefleashSpecialBonus()
	{
		var string_table = StringTable.Instance;
		bool needs_image = false;
		bool use_mask = false;
		string str = string.Empty;
		Vector2 str_pos = Vector2.zero;

		// Checked in a fixed order, and only the first reward kind that is set is shown; for
		// example, a reward with both zenny and a card shows only the money text.
		if (this.m_Data.m_SpecialReward.zenny > 0)
		{
			str = string_table.GetFormat("menu_infomation_receive_format_money", this.m_Data.m_SpecialReward.zenny);
		}
		else if (this.m_Data.m_SpecialReward.genkidama > 0)
		{
			str = string_table.GetFormat("menu_infomation_receive_format_jewel", this.m_Data.m_SpecialReward.genkidama);
		}
		else if (this.m_Data.m_SpecialReward.card_id != "-1")
		{
			// カードの取得
			M_card card = CardTable.Get(this.m_Data.m_SpecialReward.card_id);
			// The card text is formatted from the card's name text and its dictionary number.
			str = string_table.GetFormat("menu_infomation_receive_format_card", string_table.GetText(card.name_text_id), card.dictionary_number);
		}
		else if (this.m_Data.m_SpecialReward.battle_bg_id != "-1")
		{
			// 戦闘背景デジタルアイテムの取得
			M_battle_bg item = DigitalItemBattleBgTable.Get(this.m_Data.m_SpecialReward.battle_bg_id);
			str = string_table.GetFormat("menu_infomation_receive_format_battle_bg", string_table.GetText(item.name_text_id));
		}
		else if(this.m_Data.m_SpecialReward.battle_effect_id != "-1")
		{
			// 戦闘エフェクトデジタルアイテムの取得
			M_battle_effect item = DigitalItemBattleEffectTable.Get(this.m_Data.m_SpecialReward.battle_effect_id);
			str = string_table.GetFormat("menu_infomation_receive_format_battle_effect", string_table.GetText(item.name_text_id));
		}
		else if (this.m_Data.m_SpecialReward.menu_char_id != "-1")
		{
			// メニューキャラデジタルアイテムの取得
			M_menu_char item = DigitalItemMenuCharTable.Get(this.m_Data.m_SpecialReward.menu_char_id);
			str = string_table.GetFormat("menu_infomation_receive_format_menu_char", string_table.GetText(item.name_text_id));
		}
		else if (this.m_Data.m_SpecialReward.matching_message_id != "-1")
		{
			// マッチングセリフデジタルアイテムの取得
			M_matching_message item = DigitalItemMatchingMessageTable.Get(this.m_Data.m_SpecialReward.matching_message_id);
			str = string_table.GetFormat("menu_infomation_receive_format_matching_message", string_table.GetText(item.name_text_id));
		}
		else if (this.m_Data.m_SpecialReward.card_sleeve_id != "-1")
		{
			// カードスリーブデジタルアイテムの取得
			M_card_sleeve sleeve = DigitalItemCardSleeveTable.Get(this.m_Data.m_SpecialReward.card_sleeve_id);
			str = string_table.GetFormat("menu_infomation_receive_format_card_sleeve", string_table.GetText(sleeve.name_text_id));
			// Moves the text down to leave room for the sleeve image above it.
			str_pos = new Vector2(0f, -110f);

			// Shows the default sprite while a different sleeve loads; the id is stored only after
			// a non-null sprite arrives, so a failed load is tried again on the next refresh.
			if (this.m_LastShownSpecialBannerImageId != sleeve.banner_image_id)
			{
				this.m_SpecialBonusImage.sprite = this.m_SpecialBonusDefaultSprite;
				MenuDigitalItemSpriteManager.LoadAsyncSleeveOnBattle(sleeve.id, (Sprite sprite) =>
				{
					if(sprite != null && this.m_SpecialBonusImage != null)
					{
						this.m_SpecialBonusImage.sprite = sprite;
						this.m_LastShownSpecialBannerImageId = sleeve.banner_image_id;
					}
				});
			}

			// マスク部分のサイズ変更
			this.m_SpecialBonusImageMaskRect.sizeDelta = new Vector2(111.2f, 160f);
			// Only the sleeve branch shows the image and enables the mask; every other kind hides
			// both.
			needs_image = true;
			use_mask = true;
		}

		// When no reward kind is set, the text is empty and stays at position zero.
		this.m_SpecialBonusText.text = str;
		this.m_SpecialBonusTextRect.anchoredPosition = str_pos;

		// The object's active state is changed only when it differs from the needed state.
		if (needs_image != this.m_SpecialBonusImageMask.gameObject.activeSelf)
		{
			this.m_SpecialBonusImageMask.gameObject.SetActive(needs_image);
		}

		if (use_mask != this.m_SpecialBonusImageMask.enabled)
		{
			this.m_SpecialBonusImageMask.enabled = use_mask;
		}
	}

	void OnDestroy()
	{
		// Passes the image's current sprite to the sprite manager when the panel is destroyed.
		MenuDigitalItemSpriteManager.Unload(this.m_SpecialBonusImage.sprite);
	}
}
