/*
 * Shows a card collection in a recycling InfiniteScroll that lays items out two across, so a small
 * pool of CanvasCardEvent objects is reused for every card. Init sizes the view and hooks the
 * scroll's setup and update callbacks, and SetCardList fills the card data. The scroll then calls
 * OnSetupItem to size the content and wire each pooled item, and calls OnUpdateItem whenever an
 * item is shown at a new index. Card images start as the back sprite and are swapped in by an
 * asynchronous load, and each replaced sprite is handed back to the resource cache. Clicks and
 * long presses on items go to listeners added through SetClickProc and SetLongPressProc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CardBinderScroll : UIBehaviour
{
  [SerializeField]
  public RectTransform m_MyRect;
  [SerializeField]
  public CustomScrollRect m_CustomScrollRect;
  [SerializeField]
  public InfiniteScroll m_InfiniteScroll;
  [SerializeField]
  public RectTransform m_ContentRect;
  [SerializeField]
  private CardSpriteManager m_CardSpriteManager;
  [SerializeField]
  private bool m_LongPressEnable;
  [SerializeField]
  private CardBinderScroll.CardClickEvent m_ClickEvent;
  [SerializeField]
  private CardBinderScroll.CardLongPressEvent m_LongPressEvent;
  private const int CACHE_SPRITE_MAX = 20;
  private const float CARD_SCROLL_HEIGHT_SMALL = 200f;
  private const float CARD_SCROLL_HEIGHT_LARGE = 230f;
  private CustomImage m_RentalTextImage;
  /// <summary>
  /// RefreshCard overrides this for the length of one refresh, and OnSetupItem sets it to true.
  /// </summary>
  private bool m_LoadAsync;
  /// <summary>
  /// Holds one entry per card given to SetCardList, indexed by the scroll item index.
  /// </summary>
  private List<CardBinderScroll.CardInfo> m_CardList = new List<CardBinderScroll.CardInfo>();
  /// <summary>
  /// Caches the CanvasCardEvent of the GameObject first seen at each index, so GetComponent runs
  /// once per index.
  /// </summary>
  private Dictionary<int, CanvasCardEvent> m_CardEventList = new Dictionary<int, CanvasCardEvent>();
  /// <summary>
  /// Holds the number of scroll slots, which sets both the content length and which indices are
  /// hidden.
  /// </summary>
  private int m_ItemMax = 51;
  private CanvasCard.SIZE_TYPE m_Size = CanvasCard.SIZE_TYPE.LIST_SINGLE;

  /// <summary>
  /// Creates the event when the serialized one is absent. Each call adds another listener, so
  /// registering the same method twice makes it run twice.
  /// </summary>
  public void SetClickProc(UnityAction<CanvasCard> proc)
  {
    if (this.m_ClickEvent == null)
      this.m_ClickEvent = new CardBinderScroll.CardClickEvent();
    this.m_ClickEvent.AddListener(proc);
  }

  public void SetLongPressProc(UnityAction<CanvasCardEvent> proc)
  {
    if (this.m_LongPressEvent == null)
      this.m_LongPressEvent = new CardBinderScroll.CardLongPressEvent();
    this.m_LongPressEvent.AddListener(proc);
  }

  public void Init(int data_num, CanvasCard.SIZE_TYPE size)
  {
    this.m_ItemMax = data_num;
    this.m_Size = size;
    // LIST_DOUBLE gets the 200-unit height, and every other size gets 230.
    this.m_MyRect.sizeDelta = new Vector2(this.m_MyRect.sizeDelta.x, this.m_Size == CanvasCard.SIZE_TYPE.LIST_DOUBLE ? CARD_SCROLL_HEIGHT_SMALL : CARD_SCROLL_HEIGHT_LARGE);
    this.m_InfiniteScroll.SetItemScale(CanvasCard.SCROLL_SIZE_LIST[(int) size].x);
    // Adds 10 units of spacing between the two rows along the perpendicular axis.
    this.m_InfiniteScroll.SetItemScalePerpendicular(CanvasCard.SCROLL_SIZE_LIST[(int) size].y + 10f);
    this.m_InfiniteScroll.m_instantateItemPerpendicularCount = 2;
    this.m_InfiniteScroll.onSetupItem.AddListener(new UnityAction(this.OnSetupItem));
    this.m_InfiniteScroll.onUpdateItem.AddListener(new UnityAction<int, GameObject>(this.OnUpdateItem));
    // The listeners are registered before Init, so they are in place for any callbacks that Init
    // raises.
    this.m_InfiniteScroll.Init();
  }

  /// <summary>
  /// Saves the current flag, applies async_load only while RefreshAllItem runs, and then restores
  /// it, so the override affects just this refresh.
  /// </summary>
  public void RefreshCard(bool async_load = false)
  {
    bool loadAsync = this.m_LoadAsync;
    this.m_LoadAsync = async_load;
    this.m_InfiniteScroll.RefreshAllItem();
    this.m_LoadAsync = loadAsync;
  }

  /// <summary>
  /// Rebuilds the list from scratch. A null list leaves it empty, so every item then shows only the
  /// card back. Each entry holds a new CardSystemInfo built from the caller's one.
  /// </summary>
  public void SetCardList(List<CardSystemInfo> card_list)
  {
    this.m_CardList.Clear();
    if (card_list == null)
      return;
    using (List<CardSystemInfo>.Enumerator enumerator = card_list.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        CardSystemInfo card = enumerator.Current;
        CardBinderScroll.CardInfo cardInfo = new CardBinderScroll.CardInfo();
        cardInfo.m_CardId = new CardSystemInfo(card);
        // Looks up the card's parameters in CardTable by the card id.
        cardInfo.m_CardParam = CardTable.Get(card.m_Card.id);
        this.m_CardList.Add(cardInfo);
      }
    }
  }

  /// <summary>
  /// The content size is recomputed only in ContentSizeStretch, so calling this alone does not
  /// resize the scroll area.
  /// </summary>
  public void SetDataNum(int num)
  {
    this.m_ItemMax = num;
  }

  private void OnSetupItem()
  {
    this.m_LoadAsync = true;
    this.ContentSizeStretch();
    this.SetupCard();
  }

  /// <summary>
  /// Sizes the scroll rect along its scroll axis at two items per step. For example, with 51 items,
  /// 51 / 2 is 25 in integer division, and adding 1 gives 26 steps, which leaves room for the odd
  /// last item.
  /// </summary>
  public void ContentSizeStretch()
  {
    RectTransform rectTransform = this.m_InfiniteScroll.GetComponent<RectTransform>();
    Vector2 sizeDelta = rectTransform.sizeDelta;
    if (this.m_InfiniteScroll.direction == InfiniteScroll.Direction.Horizontal)
      sizeDelta.x = this.m_InfiniteScroll.ItemScale * Mathf.CeilToInt(this.m_ItemMax / 2 + 1);
    else if (this.m_InfiniteScroll.direction == InfiniteScroll.Direction.Vertical)
      sizeDelta.y = this.m_InfiniteScroll.ItemScale * (this.m_ItemMax / 2 + 1);
    rectTransform.sizeDelta = sizeDelta;
  }

  /// <summary>
  /// Configures each pooled item: card size, event flags, click and long-press routing, and a
  /// layout anchored to the left edge, stretched vertically and pivoted at the left middle.
  /// </summary>
  private void SetupCard()
  {
    using (List<RectTransform>.Enumerator enumerator = this.m_InfiniteScroll.m_itemList.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        RectTransform item = enumerator.Current;
        CanvasCardEvent cardEvent = item.GetComponent<CanvasCardEvent>();
        cardEvent.SetCardSize(this.m_Size);
        cardEvent.SetThrowEventRootEnable(true);
        cardEvent.SetLongPressEnable(this.m_LongPressEnable);
        cardEvent.SetPointerClickProc(new UnityAction<CanvasCard>(this.OnClick));
        cardEvent.SetLongPressProc(new UnityAction<CanvasCardEvent>(this.OnLongPress));
        // Sets the width to the card width for the current size plus 18 units and keeps the
        // existing height.
        item.sizeDelta = new Vector2(CanvasCard.SIZE_LIST[(int) this.m_Size].x + 18f, item.sizeDelta.y);
        item.anchorMin = new Vector2(0.0f, 0.0f);
        item.anchorMax = new Vector2(0.0f, 1f);
        item.pivot = new Vector2(0.0f, 0.5f);
      }
    }
  }

  /// <summary>
  /// Hides the item when the index falls outside 0 to m_ItemMax - 1.
  /// </summary>
  private void OnUpdateItem(int idx, GameObject go)
  {
    if (idx < 0 || idx >= this.m_ItemMax)
    {
      go.SetActive(false);
    }
    else
    {
      int index = idx % this.m_ItemMax;
      if (!this.m_CardEventList.ContainsKey(index))
        this.m_CardEventList[index] = go.GetComponent<CanvasCardEvent>();
      CanvasCardEvent cardEvent = this.m_CardEventList[index];
      go.SetActive(true);
      // A recycled item may still show the previous card's sprite, so that sprite is released to
      // the cache and replaced by the back sprite before the new card loads.
      if (cardEvent.m_CardImage.sprite != this.m_CardSpriteManager.m_CardBackSprite)
      {
        AssetBundleResourceCache.Release(cardEvent.m_CardImage.sprite);
        cardEvent.m_CardImage.sprite = this.m_CardSpriteManager.m_CardBackSprite;
      }
      CardSystemInfo cardSystemInfo = null;
      // Slots past the end of the card list keep only the back sprite.
      if (this.m_CardList != null && idx < this.m_CardList.Count)
        cardSystemInfo = this.m_CardList[idx].m_CardId;
      if (cardSystemInfo != null)
      {
        // The item gets its own CardSystemInfo, which the load callback below compares against.
        cardEvent.m_CardInfo = new CardSystemInfo(cardSystemInfo);
        CanvasCardDecoration cardDecoration = cardEvent.GetCardDecoration();
        if (cardDecoration != null)
        {
          cardDecoration.SetIconType(cardSystemInfo);
          // The count shown is the number of unique-data entries of the card.
          cardDecoration.SetCardNum(cardEvent.m_CardInfo.m_UniqueData.Count);
        }
        else
          Debug.LogWarning("decoration is null");
        this.m_CardSpriteManager.LoadAsyncCache(cardEvent.m_CardInfo.m_Card.id, sprite =>
        {
          // By the time the load finishes, the item may have been recycled to another card. In
          // that case the sprite is not applied and is handed back to the sprite manager.
          if (cardEvent != null && cardEvent.m_CardInfo.m_Card.id == cardSystemInfo.m_Card.id)
            cardEvent.m_CardImage.sprite = sprite;
          else
          {
            this.m_CardSpriteManager.Release(sprite);
            Debug.LogWarning("Cancel LoadAsyncCache Sprite Set");
          }
        });
      }
    }
  }

  /// <summary>
  /// Forwards the long press to listeners. A null event means nothing is registered.
  /// </summary>
  private void OnLongPress(CanvasCardEvent card)
  {
    if (this.m_LongPressEvent == null)
      return;
    this.m_LongPressEvent.Invoke(card);
  }

  private void OnClick(CanvasCard card)
  {
    if (this.m_ClickEvent == null)
      return;
    this.m_ClickEvent.Invoke(card);
  }

  /// <summary>
  /// Returns each pooled item's current sprite to the cache and clears the reference before the
  /// component is destroyed.
  /// </summary>
  protected override void OnDestroy()
  {
    using (List<RectTransform>.Enumerator enumerator = this.m_InfiniteScroll.m_itemList.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        CanvasCardEvent cardEvent = enumerator.Current.GetComponent<CanvasCardEvent>();
        AssetBundleResourceCache.Release(cardEvent.m_CardImage.sprite);
        cardEvent.m_CardImage.sprite = null;
      }
    }
    base.OnDestroy();
  }

  [Serializable]
  private class CardClickEvent : UnityEvent<CanvasCard>
  {
  }

  [Serializable]
  private class CardLongPressEvent : UnityEvent<CanvasCardEvent>
  {
  }

  /// <summary>
  /// Pairs a card's system info with its table parameters. Only m_CardId is read when items update.
  /// </summary>
  private class CardInfo
  {
    public CardSystemInfo m_CardId;
    public M_card m_CardParam;
  }
}
