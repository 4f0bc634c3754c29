/*
 * Displays a scrollable grid of cards through an InfiniteScroll that reuses a fixed set of item
 * objects. Init sizes the items and registers OnSetupItem and OnUpdateItem, and SetCardList stores
 * the card data. When the scroll refills an item, OnUpdateItem binds the card at that index to it:
 * it shows the card back first, then loads the front through CardSpriteManager's cache. Clicks and
 * long presses on items are forwarded to UnityEvents that callers join through SetClickProc and
 * SetLongPressProc. OnDestroy releases each item's sprite back to the cache.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

using LitJson;

public class CardRentalScroll : UIBehaviour
{

	[SerializeField] public RectTransform m_MyRect;

	[SerializeField] public CustomScrollRect m_CustomScrollRect;
	[SerializeField] public InfiniteScroll m_InfiniteScroll;

	[SerializeField] private CardSpriteManager m_CardSpriteManager;

	[SerializeField] private bool m_LongPressEnable;

	[SerializeField] private GameObject m_RentalPrefab;

	[SerializeField] private CardClickEvent m_ClickEvent;
	[SerializeField] private CardLongPressEvent m_LongPressEvent;

	//========================================
	class CardInfo
	{
		public CardSystemInfo m_CardId;
		public M_card m_CardParam;
	}

	//========================================
	private const float CARD_SCROLL_HEIGHT_SMALL = 200.0f;

	private List<CardInfo> m_CardList = new List<CardInfo>();
	/// <summary>
	/// Caches the CanvasCardEvent per index so GetComponent runs once per index; each entry keeps
	/// the component of whichever object first showed that index.
	/// </summary>
	Dictionary<int, CanvasCardEvent> m_CardEventList = new Dictionary<int, CanvasCardEvent>();

	/// <summary>
	/// Init replaces this default with data_num; indices at or beyond it are hidden.
	/// </summary>
	private int m_ItemMax = 51;
	private CanvasCard.SIZE_TYPE m_Size = CanvasCard.SIZE_TYPE.LIST_SINGLE;
	private CustomImage m_RentalTextImage;

	private bool m_LoadAsync = false;

	//========================================
	// メソッド
	//========================================
	public void SetClickProc(UnityEngine.Events.UnityAction<CanvasCard> proc)
	{
		// Creates the event on first use when none was serialized; each call adds another listener
		// rather than replacing one.
		if (m_ClickEvent == null)
		{
			m_ClickEvent = new CardClickEvent();
		}

		m_ClickEvent.AddListener(proc);
	}

	//========================================
	public void SetLongPressProc(UnityEngine.Events.UnityAction<CanvasCardEvent> proc)
	{
		if (m_LongPressEvent == null)
		{
			m_LongPressEvent = new CardLongPressEvent();
		}

		m_LongPressEvent.AddListener(proc);
	}

	//========================================
	public void Init(int data_num, CanvasCard.SIZE_TYPE size)
	{
		m_ItemMax = data_num;
		m_Size = size;

		m_MyRect.sizeDelta = new Vector2(m_MyRect.sizeDelta.x, CARD_SCROLL_HEIGHT_SMALL);
		// The pitch along the scroll is the size table's x entry, and the perpendicular pitch is
		// its y entry plus a 10-unit gap.
		m_InfiniteScroll.SetItemScale(CanvasCard.SCROLL_SIZE_LIST[(int)size].x);
		m_InfiniteScroll.SetItemScalePerpendicular(CanvasCard.SCROLL_SIZE_LIST[(int)size].y + 10.0f);

		// Two items across, which matches the halving of m_ItemMax in ContentSizeStretch.
		m_InfiniteScroll.m_instantateItemPerpendicularCount = 2;

		m_InfiniteScroll.onSetupItem.AddListener(OnSetupItem);

		m_InfiniteScroll.onUpdateItem.AddListener(OnUpdateItem);

		m_InfiniteScroll.Init();

		// Builds a hidden image holding the built-in rental label sprite, sized 131 by 44 and
		// placed 60 units below its anchor.
		GameObject obj = new GameObject("obj");
		m_RentalTextImage = obj.AddComponent<CustomImage>();
		String rental_text_path = StringTable.Instance.GetBuiltInFilePath("image/FriendMenu/Tex_rental");
		m_RentalTextImage.sprite = Resources.Load<Sprite>(rental_text_path);
		m_RentalTextImage.rectTransform.sizeDelta = new Vector2(131.0f, 44.0f);
		m_RentalTextImage.rectTransform.anchoredPosition = new Vector2(0f,-60f);
		m_RentalTextImage.gameObject.SetActive(false);
	}

	//========================================
	public void RefreshCard(bool async_load = false)
	{
		// The requested load mode holds only while RefreshAllItem runs; the previous value is put
		// back afterwards.
		bool temp = m_LoadAsync;
		m_LoadAsync = async_load;

		m_InfiniteScroll.RefreshAllItem();

		m_LoadAsync = temp;
	}

	public void SetCardList(List<CardSystemInfo> card_list)
	{
		m_CardList.Clear();

		// A null list leaves the grid with no card data instead of failing.
		if (card_list == null)
		{
			return;
		}

        foreach (var card_sys_info in card_list)
		{
			var item = new CardInfo();

			// Each entry wraps a new CardSystemInfo built from the caller's item, plus the
			// master-data row found by its card id.
			item.m_CardId = new CardSystemInfo(card_sys_info);
			item.m_CardParam = CardTable.Get(card_sys_info.m_Card.id);

			m_CardList.Add(item);
		}
	}

	//========================================
	private void OnSetupItem()
	{
		m_LoadAsync = true;

		ContentSizeStretch();

		SetupCard();
	}

	//========================================
	public void ContentSizeStretch()
	{
		RectTransform rect = m_InfiniteScroll.GetComponent<RectTransform>();
		Vector2 size = rect.sizeDelta;

		if (m_InfiniteScroll.direction == InfiniteScroll.Direction.Horizontal)
		{
			// Two items per column: for 51 items, integer division gives 25, plus 1 makes 26
			// columns, times ItemScale. CeilToInt receives a whole number here, so it changes
			// nothing.
			size.x = m_InfiniteScroll.ItemScale * Mathf.CeilToInt(m_ItemMax / 2 + 1);
		}
		else if (m_InfiniteScroll.direction == InfiniteScroll.Direction.Vertical)
		{
			// Same two-per-row length along Y when the scroll runs vertically.
			size.y = m_InfiniteScroll.ItemScale * (m_ItemMax / 2 + 1);
		}

		rect.sizeDelta = size;
	}

	//========================================
	private void SetupCard()
	{
		foreach (RectTransform item in m_InfiniteScroll.m_itemList)
		{
			CanvasCardEvent card_event = item.GetComponent<CanvasCardEvent>();
			card_event.SetCardSize(m_Size);
			card_event.SetThrowEventRootEnable(true);
			card_event.SetLongPressEnable(m_LongPressEnable);

			card_event.SetPointerClickProc(OnClick);
			card_event.SetLongPressProc(OnLongPress);
			// The width is the card width from SIZE_LIST plus 18. The anchors stretch the item
			// vertically along the left edge, and the pivot is left-middle.
			item.sizeDelta = new Vector2(CanvasCard.SIZE_LIST[(int)m_Size].x + 18f, item.sizeDelta.y);
			item.anchorMin = new Vector2(0, 0);
			item.anchorMax = new Vector2(0, 1);
			item.pivot = new Vector2(0, 0.5f);
		}
	}

	//========================================
	private void OnUpdateItem(int idx, GameObject go)
	{
		// The scroll may ask for indices past either end; those items are hidden.
		if (idx < 0 || idx >= m_ItemMax)
		{
			go.SetActive(false);
			return;
		}

		CanvasCardEvent card_event = null;
		// idx is already below m_ItemMax here, so the modulo leaves it unchanged; for example, 7
		// with 51 stays 7.
		int skip_idx = idx % m_ItemMax;

		if (!m_CardEventList.ContainsKey(skip_idx))
		{
			m_CardEventList[skip_idx] = go.GetComponent<CanvasCardEvent>();
		}
		card_event = m_CardEventList[skip_idx];

		go.SetActive(true);

		// Returns the last card's sprite to the cache and shows the card back, so a recycled item
		// never shows its old card while the new one loads.
		if (card_event.m_CardImage.sprite != m_CardSpriteManager.m_CardBackSprite)
		{
			AssetBundleResourceCache.Release(card_event.m_CardImage.sprite);
			card_event.m_CardImage.sprite = m_CardSpriteManager.m_CardBackSprite;
		}

		//========================================
		// マスターデータからカードの基本情報を取得し、セット
		CardSystemInfo card_info = null;

		// An index inside m_ItemMax but past the card list leaves the item active, showing the
		// card back, with its earlier m_CardInfo untouched.
		if (m_CardList != null && idx < m_CardList.Count)
		{
			card_info = m_CardList[idx].m_CardId;
		}

		if (card_info != null)
		{
			card_event.m_CardInfo = new CardSystemInfo(card_info);

			CanvasCardDecoration decoration = card_event.GetCardDecoration();

			if (decoration != null)
			{
                // The decoration shows how many unique copies the card has, taken from the
                // m_UniqueData count.
                decoration.SetCardNum(card_event.m_CardInfo.m_UniqueData.Count);
			}
            else
            {
				Debug.LogWarning("decoration is null");
			}

			// The frame shows whether the card was scanned or obtained digitally.
			card_event.SetGetTypeFrame(card_event.m_CardInfo.m_IsScanedCard ? CardSystemInfo.GET_TYPE.SCAN : CardSystemInfo.GET_TYPE.DIGITAL);

			m_CardSpriteManager.LoadAsyncCache(card_event.m_CardInfo.m_Card.id, (sprite)
				=>
				{
					// The load may finish after the item has been reused for another card. The
					// sprite is applied only if the item still holds the same card id; otherwise
					// it goes back to the cache.
					if (card_event != null && card_event.m_CardInfo.m_Card.id == card_info.m_Card.id)
					{
						card_event.m_CardImage.sprite = sprite;
					}
					else
					{
						m_CardSpriteManager.Release(sprite);
						Debug.LogWarning("Cancel LoadAsyncCache Sprite Set");
					}
				});
		}
	}

	//========================================
	private void OnLongPress(CanvasCardEvent card)
	{
		if (m_LongPressEvent != null)
		{
			m_LongPressEvent.Invoke(card);
		}
	}

	//========================================
	private void OnClick(CanvasCard card)
	{
		if (m_ClickEvent != null)
		{
			m_ClickEvent.Invoke(card);
		}
	}

	//========================================
	protected override void OnDestroy()
	{
		// Releases every item's sprite to the cache and clears the image before the base teardown
		// runs.
		foreach (RectTransform item in m_InfiniteScroll.m_itemList)
		{
			var card_event = item.GetComponent<CanvasCardEvent>();
			AssetBundleResourceCache.Release(card_event.m_CardImage.sprite);
			card_event.m_CardImage.sprite = null;
		}
		base.OnDestroy();
	}

	//========================================
	// UnityEvent
	//========================================
	[Serializable]
	class CardClickEvent : UnityEngine.Events.UnityEvent<CanvasCard>
	{

	}

	[Serializable]
	class CardLongPressEvent : UnityEngine.Events.UnityEvent<CanvasCardEvent>
	{

	}
}
