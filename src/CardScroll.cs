/*
 * Drives a recycling card list built on InfiniteScroll. Init sizes the view and item pitch, then
 * hooks OnSetupItem and OnUpdateItem so pooled item objects are configured once and refilled per
 * index from m_CardList. Each refill puts the card back on the image and records in
 * m_SpriteLoadDic which card id the object expects. It then sets decorations per
 * m_DecorationVisible and loads the card sprite through CardSpriteManager. Per-card click,
 * long-press and drag callbacks are routed through this class, which gates them on scroll state
 * and a distance-and-angle drag test before raising its own UnityEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;

/// <summary>
/// カードスクロール
/// </summary>
public class CardScroll : UIBehaviour
{
    #region define
    /// <summary>
    /// Scroll view height chosen in Init: the small value for LIST_DOUBLE, the large one for every
    /// other size type.
    /// </summary>
    private const float CARD_SCROLL_HEIGHT_SMALL = 190.0f;
    private const float CARD_SCROLL_HEIGHT_LARGE = 240.0f;

    // 表示できる装飾の制限
    public enum DECOLATION
    {
        NONE = 0, // 何も表示しない
        CARD_NUM_ONLY, // カードの枚数だけ表示(アイコンなど他は非表示)
        SELL, // 売却アイテム用
        ALL, // すべて表示
    }

    // カードがクリックされた時に実行する
    [Serializable]
    private class CardClickEvent : UnityEvent<CanvasCard> { }

    // カードのlongpressイベント
    [Serializable]
    private class CardLongPressEvent : UnityEvent<CanvasCardEvent> { }

    // カードのBeginDragイベント
    [Serializable]
    private class CardDragEvent : UnityEvent<CanvasCardEvent> { }

    private const int CACHE_SPRITE_MAX = 40; // 内部で展開するSpriteの上限数
    #endregion // define

    #region variable
    /// <summary>
    /// Viewport rect: Init sets its height, and its rect and position feed the centering, clamping
    /// and hit-test helpers.
    /// </summary>
    [SerializeField] public RectTransform m_MyRect;
    [SerializeField] public CustomScrollRect m_CustomScrollRect;
    [SerializeField] public InfiniteScroll m_InfiniteScroll;
    [SerializeField] public RectTransform m_ContentRect;
    [SerializeField] CardSpriteManager m_CardSpriteManager;
    [SerializeField] public RectTransform m_ScrollbarRect;

    [SerializeField] bool m_LongPressEnable = false; // long Pressイベントを有効にする

    [SerializeField] CardClickEvent m_ClickEvent;
    [SerializeField] CardLongPressEvent m_LongPressEvent;
    [SerializeField] CardDragEvent m_BeginDragEvent;
    [SerializeField] CardDragEvent m_EndDragEvent;

    /// <summary>
    /// Card data indexed by scroll item index; indexes past its Count keep the card back and get no
    /// card info or decoration change.
    /// </summary>
    private List<CardSystemInfo> m_CardList = new List<CardSystemInfo>(); // 扱うカード
    /// <summary>
    /// Consulted only in SELL decoration mode, to find how many copies of a card were scanned.
    /// </summary>
    private List<CardSystemInfo> m_ScanedCardList = new List<CardSystemInfo>(); // スキャンしたカード
    /// <summary>
    /// Maps an item index to the CanvasCardEvent first seen at that index; the entry is reused on
    /// later refreshes of that index and when toggling long press.
    /// </summary>
    private Dictionary<int, CanvasCardEvent> m_CardEventList = new Dictionary<int, CanvasCardEvent>(); // カードの生成数が決まっているので保存しとく
    /// <summary>
    /// Number of logical items: indexes at or beyond it hide their object, and it sets the content
    /// length in ContentSizeStretch.
    /// </summary>
    private int m_ItemMax = 51; // デフォルトの生成数
    private CanvasCard.SIZE_TYPE m_Size = CanvasCard.SIZE_TYPE.LIST_SINGLE;
    /// <summary>
    /// Keyed by item GameObject name, holds the card id that object should show now, or an empty
    /// string; sprite load callbacks apply their sprite only if this entry still matches.
    /// </summary>
    private Dictionary<string, string> m_SpriteLoadDic = new Dictionary<string, string>();

    [SerializeField] private bool m_IsEnableItemDrag = false;// ドラッグを見るかどうか
    /// <summary>
    /// Set once the drag has moved far enough to be judged; the angle test is not repeated until
    /// the next BeginDrag resets it.
    /// </summary>
    private bool m_FinishedItemDragCheck;
    /// <summary>
    /// True only when the begin-drag event was raised for the current drag, so EndDrag is forwarded
    /// only for those drags.
    /// </summary>
    private bool m_IsInvokeDragEvent = false;
    /// <summary>
    /// Squared distance in virtual-screen units, about 14.1 units of travel.
    /// </summary>
    public const float DRAG_CHECK_MAGNITUDE_SQR = 200f;
    /// <summary>
    /// Default half-angle in degrees: drags within 60 degrees either side of m_DragCheckVec count
    /// as item drags.
    /// </summary>
    public const float DRAG_CHECK_EULER_HALF = 60f;
    private Vector2 m_DragStartPos;
    private Vector2 m_DragCheckVec;
    private float m_DragCheckEulerHalf;
    /// <summary>
    /// Set by ContentSizeStretch(true) and cleared by Update once the horizontal normalized
    /// position reaches either end.
    /// </summary>
    private bool m_CheckNormalizePosition = false;

    private DECOLATION m_DecorationVisible = DECOLATION.ALL;

    #endregion // variable

    #region public method
    /// <summary>
    /// カードがクリックされた時を見るイベント
    /// </summary>
    /// <param name="proc"></param>
    public void SetClickProc(UnityAction<CanvasCard> proc)
    {
        // Created on demand so listeners can be added even when no event instance exists yet.
        if (m_ClickEvent == null) { m_ClickEvent = new CardClickEvent(); }
        m_ClickEvent.AddListener(proc);
    }
    /// <summary>
    /// カードがclick long pressされた時を見るイベント
    /// </summary>
    /// <param name="proc"></param>
    public void SetLongPressProc(UnityAction<CanvasCardEvent> proc)
    {
        if (m_LongPressEvent == null) { m_LongPressEvent = new CardLongPressEvent(); }
        m_LongPressEvent.AddListener(proc);
    }
    /// <summary>
    /// BeginDrag
    /// </summary>
    /// <param name="proc"></param>
    public void SetBeginDragProc(UnityAction<CanvasCardEvent> proc)
    {
        if (m_BeginDragEvent == null) { m_BeginDragEvent = new CardDragEvent(); }
        m_BeginDragEvent.AddListener(proc);
    }
    /// <summary>
    /// EndDrag
    /// </summary>
    /// <param name="proc"></param>
    public void SetEndDragProc(UnityAction<CanvasCardEvent> proc)
    {
        if (m_EndDragEvent == null) { m_EndDragEvent = new CardDragEvent(); }
        m_EndDragEvent.AddListener(proc);
    }
    /// <summary>
    /// スクロール初期化
    /// </summary>
    public void Init(int data_num, CanvasCard.SIZE_TYPE size)
    {
        m_ItemMax = data_num;
        m_Size = size;
        // LIST_DOUBLE gets height 190, any other size 240; the width is kept.
        m_MyRect.sizeDelta = new Vector2(m_MyRect.sizeDelta.x, m_Size == CanvasCard.SIZE_TYPE.LIST_DOUBLE ? CARD_SCROLL_HEIGHT_SMALL : CARD_SCROLL_HEIGHT_LARGE);

        // Item scale is the card pitch along the scroll axis: x of SCROLL_SIZE_LIST for
        // horizontal, y for vertical; any other direction leaves it unchanged.
        if (m_InfiniteScroll.direction == InfiniteScroll.Direction.Horizontal)
        {
            m_InfiniteScroll.SetItemScale(CanvasCard.SCROLL_SIZE_LIST[(int)size].x);
        }
        else if (m_InfiniteScroll.direction == InfiniteScroll.Direction.Vertical)
        {
            m_InfiniteScroll.SetItemScale(CanvasCard.SCROLL_SIZE_LIST[(int)size].y);
        }
        // Listeners are attached before m_InfiniteScroll.Init() is called, so the setup and update
        // callbacks are in place for what Init does.
        m_InfiniteScroll.onSetupItem.AddListener(OnSetupItem);
        m_InfiniteScroll.onUpdateItem.AddListener(OnUpdateItem);

        m_InfiniteScroll.Init();
    }
    /// <summary>
    /// カード情報更新
    /// </summary>
    public void RefreshCard()
    {
        m_InfiniteScroll.RefreshAllItem();
    }
    /// <summary>
    /// カードリストの設定 解放イベントを生成前にしてもらうようにする
    /// Scrollの生成前にいじるようにしてください！！
    /// </summary>
    /// <param name="card_list">Card list.</param>
    public void SetCardList(List<CardSystemInfo> card_list)
    {
        // Clearing first means a null argument leaves the scroll with no cards; otherwise a new
        // list is built from the argument, so adding or removing items in the caller's list later
        // has no effect here.
        m_CardList.Clear();
        if (card_list == null) { return; }
        m_CardList = new List<CardSystemInfo>(card_list);
    }

    /// <summary>
    /// Returns the internal list itself, so edits made through it change what OnUpdateItem shows on
    /// the next refresh.
    /// </summary>
    public List<CardSystemInfo> GetCardList()
    {
        return m_CardList;
    }

    /// <summary>
    /// スキャンしたカードリストの設定
    /// </summary>
    /// <param name="card_list"></param>
    public void SetScanedCardList(List<CardSystemInfo> card_list)
    {
        // Same null handling and list rebuilding as SetCardList.
        m_ScanedCardList.Clear();
        if (card_list == null) { return; }
        m_ScanedCardList = new List<CardSystemInfo>(card_list);
    }

    /// <summary>
    /// カード数を明示的にセットしたいとき
    /// </summary>
    /// <param name="num"></param>
    public void SetDataNum( int num )
    {
        // Only updates the count; content size and item visibility follow on the next
        // ContentSizeStretch or item refresh.
        m_ItemMax = num;
    }
    /// <summary>
    /// 指定idxのScrollViewの中心に来るようにする座標取得
    /// 0始まり
    /// </summary>
    /// <param name="idx"></param>
    public Vector2 GetCenterViewContentPos(int idx)
    {
        // Starts from the negated view offset, then moves left by idx full item pitches plus half
        // a pitch to reach that item's middle; for ItemScale 100 and idx 2, x shifts by 200 + 50 =
        // 250. The y value is the content's current y.
        Vector2 pos = Vector2.zero;

        // ScrollRectの原点はScrollRectの左下
        pos -= m_MyRect.anchoredPosition; // 親rect基準の座標を左下基準の座標に変換
        pos -= m_MyRect.rect.position; // ScrollRectの原点を左下に移動

        // 左上基準のcontentの座標にする
        pos.x -= m_InfiniteScroll.ItemScale * idx;
        pos.x -= m_InfiniteScroll.ItemScale * 0.5f;

        // y座標はそのまま
        pos.y = m_ContentRect.anchoredPosition.y;

        return pos;
    }

    /// <summary>
    /// contentのサイズ内に収まるように制限
    /// </summary>
    /// <param name="pos_x"></param>
    /// <returns></returns>
    public float ClampScrollX(float pos_x)
    {
        // Limits x to [min(viewWidth - contentWidth, 0), 0]: content 1000 wide in a 400 view gives
        // -600..0, and content narrower than the view collapses the range to 0.
        return Mathf.Clamp(pos_x, Mathf.Min(-m_ContentRect.rect.width + m_MyRect.rect.width, 0), 0);
    }

    /// <summary>
    /// cardの左上座標から見たitemの座標を取得するXのみ計算
    /// </summary>
    /// <returns></returns>
    public float GetItemOffsetX(int idx)
    {
        // Distance from the content's left edge to the middle of item idx: for ItemScale 100 and
        // idx 2 it returns 250, the same offset GetCenterViewContentPos subtracts.
        float pos = 0;
        pos += m_InfiniteScroll.ItemScale * idx;
        pos += m_InfiniteScroll.ItemScale * 0.5f;
        return pos;
    }

    /// <summary>
    /// 表示できる装飾の設定
    /// </summary>
    /// <param name="visible"></param>
    public void SetDecorationVisible(DECOLATION visible)
    {
        // Read by OnUpdateItem, so it only affects items refreshed afterwards, for example after
        // RefreshCard.
        m_DecorationVisible = visible;
    }

    public DECOLATION GetDecorationVisible()
    {
        return m_DecorationVisible;
    }
    public void SetItemDragEnable(bool enable)
    {
        m_IsEnableItemDrag = enable;
    }

    /// <summary>
    /// Only the direction of vec matters, since OnDrag compares it with Vector2.Angle.
    /// </summary>
    public void SetItemDragVec(Vector2 vec, float euler_half = DRAG_CHECK_EULER_HALF)
    {
        m_DragCheckVec = vec;
        m_DragCheckEulerHalf = euler_half;
    }

    /// <summary>
    /// カードのlongpressイベントを設定
    /// </summary>
    public void SetLongPressEnable(bool enable)
    {
        // Stores the flag for items set up later and pushes it to every cached card event now.
        m_LongPressEnable = enable;
        if (m_CardEventList == null) { return; }
        foreach (CanvasCardEvent ce in m_CardEventList.Values)
        {
            ce.SetLongPressEnable(enable);
        }
    }
    #endregion // public method

    #region private method
    /// <summary>
    /// Itemの初期化処理
    /// </summary>
    private void OnSetupItem()
    {
        // ScrollRectのContentサイズを作成しているアイテム数から生成する
        ContentSizeStretch(false);

        // Content is sized first without the scrollbar check, then every pooled item gets its
        // size, callbacks and anchors.
        SetupCard();
    }

    /// <summary>
    /// カードの初期化
    /// </summary>
    private void SetupCard()
    {
        foreach (var item in m_InfiniteScroll.m_itemList)
        {
            var card_event = item.GetComponent<CanvasCardEvent>();

            // カードサイズ設定
            card_event.SetCardSize(m_Size);

            // Click Long Pressのイベントを貫通させる
            card_event.SetThrowEventRootEnable( true );
            // Takes the current m_LongPressEnable; later changes reach items through
            // SetLongPressEnable.
            card_event.SetLongPressEnable(m_LongPressEnable);
            card_event.SetPointerClickProc(OnClick);
            card_event.SetLongPressProc(OnLongPress);
            card_event.SetBeginDragProc(OnBeginDrag);
            card_event.SetEndDragProc(OnEndDrag);
            // Item gestures go to this class's handlers, which filter them before raising the
            // public UnityEvents.
            card_event.SetDragProc(OnDrag);

            // 横に並びたいのでサイズを少し大きくして隣のカードが隙間に見えないように
            item.sizeDelta = new Vector2(CanvasCard.SIZE_LIST[(int)m_Size].x + 18.0f, item.sizeDelta.y);

            // 左から右に並べるので
            item.anchorMin = new Vector2(0, 0);
            // Anchored to the left edge and stretched vertically with a left-middle pivot, so
            // items are placed by x from the content's left and fill its height.
            item.anchorMax = new Vector2(0, 1);
            item.pivot = new Vector2(0, 0.5f);
        }
    }

    /// <summary>
    /// Called by InfiniteScroll for a pooled object when it is assigned to index idx.
    /// </summary>
    private void OnUpdateItem(int idx, GameObject go)
    {
        if (go == null)
        {
            Debug.LogWarning("Failed OnUpdateItem !!!!! go is null idx:" + idx);
            return;
        }

        // 指定idx以上であったらすっとばす
        if (idx < 0 || idx >= m_ItemMax)
        {
            // Indexes outside 0..m_ItemMax-1 hide the object instead of showing an empty card.
            go.SetActive(false);
            return;
        }

        CanvasCardEvent card_event = null;

        // itemの数で割った位置にカードイベントをキャッシュする
        int eff_idx = idx % m_ItemMax;
        // idx is already below m_ItemMax here, so eff_idx equals idx; the component cached for an
        // index is the one found on the first object shown there.
        if (!m_CardEventList.ContainsKey(eff_idx))
        {
            m_CardEventList[eff_idx] = go.GetComponent<CanvasCardEvent>();
        }

        // カードイベント取得
        card_event = m_CardEventList[eff_idx];

        if (!go.activeSelf)
        {
            go.SetActive(true);
        }

        // 前のやつを破棄してから新しい画像を当てはめる
        AssetBundleResourceCache.Release(card_event.m_CardImage.sprite);
        // The sprite on the image is released before the card back is shown, so a reused object
        // gives up its previous card sprite before loading the next one.
        card_event.m_CardImage.sprite = m_CardSpriteManager.m_CardBackSprite;

        CardSystemInfo card_info = null;
        // Indexes past the end of m_CardList leave card_info null, so the object keeps the card
        // back and no decoration is touched.
        if (m_CardList != null && idx < m_CardList.Count)
        {
            card_info = m_CardList[idx];
        }

        // Recorded before loading so the callback can tell whether this object still expects the
        // same card.
        m_SpriteLoadDic[go.name] = (card_info != null && card_info.m_Card != null) ? card_info.m_Card.id : string.Empty;
        if (card_info != null && card_info.m_Card != null)
        {

            // The event gets its own CardSystemInfo built from the list entry; the counts shown
            // below read from it.
            card_event.m_CardInfo = new CardSystemInfo(card_info);
            // 余計なアイコンを消したいので......
            switch (m_DecorationVisible)
            {
                case DECOLATION.NONE: // 何も表示しない
                    {
                        // NONE only hides a decoration if one is returned; nothing is shown.
                        CanvasCardDecoration decoration = card_event.GetCardDecorationNotInstantiate();
                        if (decoration != null)
                        {
                            decoration.gameObject.SetActive(false);
                        }
                    }
                    break;
                case DECOLATION.CARD_NUM_ONLY:
                    {   // 枚数だけ
                        CanvasCardDecoration decoration = card_event.GetCardDecoration();

                        if (decoration != null)
                        {
                            if (!decoration.gameObject.activeSelf)
                            {
                                decoration.gameObject.SetActive(true);
                            }
                            decoration.SetCardNumVisible(true);
                            // Shows the number of unique entries held for this card; for example,
                            // 3 entries show 3.
                            decoration.SetCardNum(card_event.m_CardInfo.m_UniqueData.Count);
                        }
                        else { Debug.LogWarning("decoration is null"); }
                    }
                    break;
                case DECOLATION.SELL:	// キャラ売却
                    {
                        CanvasCardDecoration decoration = card_event.GetCardDecoration();

                        if (decoration != null)
                        {
                            if (!decoration.gameObject.activeSelf)
                            {
                                decoration.gameObject.SetActive(true);
                            }

                            // 全て表示
                            decoration.SetLeaderIconVisible(card_info.m_Card.card_type_id == "1");
                            decoration.SetIconType(card_info);
                            decoration.SetCardNumVisible(true);

                            // スキャンしたカードを特定する
                            int scaned_num = GetScanedCardNum(card_event.m_CardInfo);
                            // SELL shows both the owned count and the scanned count for the same
                            // card id; the scanned count is 0 when the card was not scanned.
                            decoration.SetSellCardNum(card_event.m_CardInfo.m_UniqueData.Count, scaned_num);
                        }
                        else { Debug.LogWarning("decoration is null"); }
                    }
                    break;
                case DECOLATION.ALL: // すべて表示
                    {
                        CanvasCardDecoration decoration = card_event.GetCardDecoration();

                        if (decoration != null)
                        {
                            if (!decoration.gameObject.activeSelf)
                            {
                                decoration.gameObject.SetActive(true);
                            }

                            // 全て表示
                            decoration.SetLeaderIconVisible(card_info.m_Card.card_type_id == "1");
                            decoration.SetIconType(card_info);
                            decoration.SetCardNumVisible(true);
                            decoration.SetCardNum(card_event.m_CardInfo.m_UniqueData.Count);
                        }
                        else { Debug.LogWarning("decoration is null"); }
                    }
                    break;
            }

            // CardSpriteManager loads with Resources.Load and calls back before returning; a
            // sprite whose card id no longer matches this object's entry is released instead of
            // shown. An id missing from CardTable never calls back, leaving the card back.
            m_CardSpriteManager.LoadAsyncCache(card_event.m_CardInfo.m_Card.id,
                (sprite) =>
                {
                    if (card_event != null &&
                    m_SpriteLoadDic[card_event.name] == card_info.m_Card.id)
                    {
                        card_event.m_CardImage.sprite = sprite;
                    }
                    else
                    {
                        m_CardSpriteManager.Release(sprite);
                        Debug.LogWarning("<color=#a0ff00>Cancel LoadAsyncCache Sprite Set set_sprite:" + sprite.name +
                        " card_evet:" + card_event + " card_info:" + card_info + "</color>");
                    }
                });
        }
    }

    /// <summary>
    /// クリックされたカード情報を投げる
    /// </summary>
    /// <param name="card"></param>
    private void OnClick(CanvasCard card)
    {
        //スクロールが停止してなくても押せなくする
        if (m_ClickEvent != null && !m_CustomScrollRect.IsStopVelocity())
        {
            // Forwarded only while IsStopVelocity() returns false; otherwise the click is dropped.
            m_ClickEvent.Invoke(card);
        }
    }

    /// <summary>
    /// カードのロングプレスイベント
    /// </summary>
    /// <param name="card"></param>
    private void OnLongPress(CanvasCardEvent card)
    {
        //スクロールが停止してなくても押せなくする
        if (m_LongPressEvent != null && !m_CustomScrollRect.IsStopVelocity())
        {
            // Same scroll-state gate as OnClick.
            m_LongPressEvent.Invoke(card);
        }
    }

    private void OnBeginDrag(CanvasCardEvent card)
    {
        // Records the first touch's start point in virtual-screen coordinates and resets the
        // per-drag state, so each drag is judged afresh.
        m_DragStartPos = Input.GetTouch(0).position;
        m_DragStartPos = CPositionConvert.ConvertRealToVirtualScreen(m_DragStartPos);
        m_FinishedItemDragCheck = false;
        m_IsInvokeDragEvent = false;
        m_CheckNormalizePosition = false;
    }

    private void OnEndDrag(CanvasCardEvent card)
    {
        //ドラッグが有効だった and リリースイベントが空じゃない
        if (m_IsInvokeDragEvent && m_EndDragEvent != null)
        {
            // Only drags that raised the begin event get an end event.
            m_EndDragEvent.Invoke(card);
        }
    }

    private void OnDrag(CanvasCardEvent card)
    {
        // With item drag disabled, no item drag is detected or raised.
        if (!m_IsEnableItemDrag) { return; }

        Vector2 _mouse_pos = Vector2.zero;
        _mouse_pos = Input.GetTouch(0).position;
        _mouse_pos = CPositionConvert.ConvertRealToVirtualScreen(_mouse_pos);

        if (!m_FinishedItemDragCheck)
        {
            var _vec = _mouse_pos - m_DragStartPos;
            // The decision is made once per drag, at the first move whose squared distance reaches
            // 200; a move of (10, 10) gives 200 and triggers it.
            m_FinishedItemDragCheck = _vec.sqrMagnitude >= DRAG_CHECK_MAGNITUDE_SQR;

            if (m_FinishedItemDragCheck)
            {
                var _angle = Vector2.Angle(m_DragCheckVec, _vec);
                // Vector2.Angle gives 0 to 180 degrees; with the default 60, a drag within 60
                // degrees either side of m_DragCheckVec passes, and a failing drag is not
                // re-checked until the next BeginDrag.
                if (Mathf.Abs(_angle) < m_DragCheckEulerHalf) // ドラッグ開始地点から指定方向の角度内にいるか
                {
                    // Stops the scroll view and moves the card with the input; m_IsInvokeDragEvent
                    // is set only when the begin event exists and was raised.
                    m_CustomScrollRect.SetScrollStop(true);
                    card.SetInputMove();
                    if (m_BeginDragEvent != null)
                    {
                        m_BeginDragEvent.Invoke(card);
                        m_IsInvokeDragEvent = true;
                    }
                }
            }
        }
    }

    private void Update()
    {
        if (m_CheckNormalizePosition)
        {
            // Checks only while a check is pending; once the horizontal position is at or past
            // either end, the scrollbar is rebuilt once and the check ends.
            var _normalize_position = m_CustomScrollRect.horizontalNormalizedPosition;
            if (_normalize_position <= 0.0f || _normalize_position >= 1.0f)
            {
                m_CustomScrollRect.horizontalScrollbar.Rebuild(CanvasUpdate.Prelayout);
                m_CheckNormalizePosition = false;
            }
        }
    }

    /// <summary>
    /// 親のサイズを引き延ばす
    /// </summary>
    /// <param name="check_normalize_position">スクロール位置の確認を行うか</param>
    public void ContentSizeStretch(bool check_normalize_position)
    {
        var _size = m_ContentRect.sizeDelta;
        // Row count is m_ItemMax divided by the perpendicular count, rounded up: 51 items with 2
        // per row gives 25 + 1 = 26, so the content length is 26 item scales.
        var _num = m_ItemMax / m_InfiniteScroll.m_instantateItemPerpendicularCount;
        if (m_ItemMax % m_InfiniteScroll.m_instantateItemPerpendicularCount != 0) { _num++; }

        if (m_InfiniteScroll.direction == InfiniteScroll.Direction.Horizontal)
        {
            _size.x = m_InfiniteScroll.ItemScale * _num;
        }
        else if (m_InfiniteScroll.direction == InfiniteScroll.Direction.Vertical)
        {
            _size.y = m_InfiniteScroll.ItemScale * _num;
        }
        m_ContentRect.sizeDelta = _size;
        if (check_normalize_position)
        {
            // Only sets the pending flag; Update does the scrollbar rebuild when the position
            // reaches an end.
            m_CheckNormalizePosition = true;
        }
    }

    /// <summary>
    /// 点が枠内にあるかチェックを行う
    /// </summary>
    /// <param name="point">Point.</param>
    /// <returns>true:枠内 false:枠外</returns>
    public bool CheckInnerPoint(Vector2 point)
    {
        // 親の親(Mask)から見た自分のpositonを取得
        Vector2 _center = m_MyRect.position;
        // Treats the rect's world position as the centre and half its rect size as the extent,
        // with inclusive edges; the returned value is true when the point lies inside.
        Vector2 _half = m_MyRect.rect.size * 0.5f;
        bool _out_of_screen = (point.x >= _center.x - _half.x) && (point.x <= _center.x + _half.x) &&
        (point.y >= _center.y - _half.y) && (point.y <= _center.y + _half.y);
        return _out_of_screen;
    }

    public void OutputRectLog()
    {
        // 親の親(Mask)から見た自分のpositonを取得
        Vector2 _center = m_MyRect.position;
        Vector2 _half = m_MyRect.rect.size * 0.5f;
        Debug.Log("<color=#ffff00>center:" + _center + " size_half:" + _half + "</color>");
    }

    protected override void OnDestroy()
    {
        // Releases the sprite on every pooled item's image and clears the reference before the
        // base cleanup.
        foreach (var item in m_InfiniteScroll.m_itemList)
        {
            var card_event = item.GetComponent<CanvasCardEvent>();
            AssetBundleResourceCache.Release(card_event.m_CardImage.sprite);
            card_event.m_CardImage.sprite = null;
        }

        base.OnDestroy();
    }

    private int GetScanedCardNum(CardSystemInfo card_info)
    {
        int scaned_num = 0;

        // Returns the unique-entry count of the first scanned card with a matching id, or 0 when
        // there is none or the list is empty.
        for (int i = 0; i < m_ScanedCardList.Count; i++)
        {
            if (m_ScanedCardList[i].m_Card.id == card_info.m_Card.id)
            {
                scaned_num = m_ScanedCardList[i].m_UniqueData.Count;
                break;
            }
        }

        return scaned_num;
    }

    #endregion // private method
}
