/*
 * Wraps an InfiniteScroll whose items are CardSearchButton prefabs. Init registers the setup and
 * update listeners and then initialises the scroll. Each item update is forwarded, with its index,
 * to the callback given to SetBtnUpdateProc so the owner fills in the content. Clicks on any item
 * pass through to the callback from SetClickProc. Helper methods convert between item indices and
 * content x positions, and clamp a content x to the scrollable range. They all use the fixed item
 * pitch of 100 set in Init.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;




/// <summary>
/// InfiniteScrollにボタンプレハブを渡し、カード検索ボタンのスクロールを制御する
/// </summary>
public class CardSearchScroll : UIBehaviour
{
    [SerializeField]
    public RectTransform m_MyRect; //ScrollRectバイス

    [SerializeField]
    public CustomScrollRect m_CustomScrollRect;    //ScrollRectバイス
    [SerializeField]
    public InfiniteScroll m_InfiniteScroll;     //InfiniteScrollバイス
    [SerializeField]
    public RectTransform m_ContentRect;       //Content自身のRectTransform

    [SerializeField]
    public RectTransform m_ScrollbarRect;       //スクロールバーのRectTransform

    [SerializeField]
    private bool m_IsEnableItemDrag; //ボタン移動時、たまにボタンでなくスクロールすることがあるので、方向を調べるまで親に処理を渡さない。その処理を行うかのフラグ

    private bool m_FinishedItemDragCheck; //ボタン移動時、方向を調べた。
    private bool m_IsInvokeDragEvent; //ボタン移動時、イベントを親に渡した

    //ボタン移動時、方向を調べるのに必要な変数。 drag_check_vec1に方向の基準、drag_check_euler_half1にドラックして良い角度の半分を入れている。
    public const float DRAG_CHECK_MAGNITUDE_SQR = 200.0f; //ボタン移動時、方向を調べるドラック距離の2乗
    public const float DRAG_CHECK_EULER_HALF = 60;     //ボタン移動時、移動が許可される角度
    Vector2 m_DragStartPos;              //開始位置
    Vector2 m_DragCheckVec;              //ボタン移動時、方向を調べるのに必要な変数前
    float m_DragCheckEulerHalf;              //ボタン移動時、方向を調べるのに必要な変数 

    /// <summary>
    /// Button components keyed by item index, filled lazily in OnUpdateItem.
    /// </summary>
    private Dictionary<int, CardSearchButton> m_CardSearchButtonList = new Dictionary<int, CardSearchButton>();

    private System.Action<CardSearchButton> m_ClickProc = null;
    private System.Action<int, CardSearchButton> m_BtnUpdateProc = null;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // Item pitch of 100 units; GetCenterViewContentPos, GetItemOffsetX and ContentSizeStretch
        // all multiply by this value.
        m_InfiniteScroll.SetItemScale(100.0f);
        m_InfiniteScroll.onSetupItem.AddListener(OnSetupItem);
        m_InfiniteScroll.onUpdateItem.AddListener(OnUpdateItem);

        // The listeners are added first so they are already in place whenever InfiniteScroll
        // raises its setup and update events.
        m_InfiniteScroll.Init();
    }

    /// <summary>
    /// スクロール内にあるボタンをすべて更新する
    /// </summary>
    public void RefreshItem()
    {
        m_InfiniteScroll.RefreshAllItem();
    }

    /// <summary>
    /// 指定のボタンインデックスがコントローラーの持つ表示領域の中央になるように、
    /// コンテンツのローカル座標を返す
    /// </summary>
    /// <param name="idx">中央にしたいボタンのインデックス</param>
    /// <returns>指定のボタンインデックスがコントローラーの持つ表示領域の中央になる、コンテンツのローカル座標</returns>
    public Vector2 GetCenterViewContentPos(int idx)
    {

        Vector2 center_pos = Vector2.zero; ;        //中央にしたい時の、コンテンツの位置を入れる変数

        // Starting from zero, this subtracts the viewport's anchored position and its rect
        // position, then the item's left edge and half an item. With a centred pivot the rect
        // position is minus half the size, so that half width is added back. Example: anchored x
        // 0, rect x -300, pitch 100, idx 2 gives 0 + 300 - 200 - 50 = 50.
        center_pos -= m_MyRect.anchoredPosition;                //コントローラーの位置 
        center_pos -= m_MyRect.rect.position;                   //コントローラーの大きさの半分下げたところを中央にする
        center_pos.x -= m_InfiniteScroll.ItemScale * idx;              //ボタン一つの幅 * 選んだボタンのインデックスのコンテンツ内座標（画面左スミ）
        center_pos.x -= m_InfiniteScroll.ItemScale * 0.5f;             //ボタン幅の半分さげることでボタンセンター座標にする 

        // Y is copied from the content, so only the horizontal position changes.
        center_pos.y = m_ContentRect.anchoredPosition.y;        //Y軸は変えない

        return center_pos;
    }

    /// <summary>
    /// コンテンツ座標をコントローラーの持つスクロール範囲内にクランプする
    /// </summary>
    /// <param name="pos_x">クランプする前のコンテンツ座標</param>
    /// <returns>スクロール範囲内にクランプされた後のコンテンツ座標</returns>
    public float ClampScrollX(float pos_x)
    {
        // Content x may range from viewport width minus content width up to 0. The Min with 0
        // keeps the lower bound at 0 when the content is narrower than the viewport, so the result
        // is then always 0. Example: content 1000 and viewport 600 clamp to [-400, 0].
        return Mathf.Clamp(pos_x,
                           Mathf.Min(-m_ContentRect.rect.width + m_MyRect.rect.width, 0.0f), 0.0f);
    }

    /// <summary>
    /// 指定のボタンインデックスのコンテンツ内座標を返す
    /// </summary>
    /// <param name="idx">座標を取得したいボタンのインデックス</param>
    /// <returns>指定のボタンのコンテンツ座標</returns>
    public float GetItemOffsetX(int idx)
    {
        float ret = 0;
        // This gives the centre of item idx measured from the content's left edge; idx 3 with
        // pitch 100 yields 350.
        ret += (m_InfiniteScroll.ItemScale * idx);    //指定したボタンインデックス * ボタン幅
        ret += (m_InfiniteScroll.ItemScale * 0.5f);   //ボタンの幅の半分移動すると、座標が幅一つ分すれするのを調整
        return ret;
    }

    /// <summary>
    /// スクロール表示する数に合わせてスクロール範囲を拡大する
    /// </summary>
    /// <param name="line_num">スクロール表示する列数</param>
    public void ContentSizeStretch(int line_num)
    {
        // scroll部分の大きさを合わせる
        var size = m_ContentRect.sizeDelta;
        // Only the axis matching the scroll direction is resized, and the other axis keeps its
        // current sizeDelta. For example, 12 lines scrolled horizontally give a width of 1200.
        if (m_InfiniteScroll.direction == InfiniteScroll.Direction.Horizontal) {
            size.x = m_InfiniteScroll.ItemScale * line_num;
        }
        else if (m_InfiniteScroll.direction == InfiniteScroll.Direction.Vertical) {
            size.y = m_InfiniteScroll.ItemScale * line_num;
        }

        m_ContentRect.sizeDelta = size;
    }

    /// <summary>
    /// ボタンのクリック時の挙動を上書きする
    /// 基本はCardSearch側で設定を行う
    /// </summary>
    public void SetClickProc(System.Action<CardSearchButton> proc)
    {
        m_ClickProc = proc;
    }

    public void SetBtnUpdateProc(System.Action<int, CardSearchButton> proc)
    {
        m_BtnUpdateProc = proc; 
    }

    private void OnSetupItem()
    {
        // For every pooled item, this registers OnClick on its button and moves anchor and pivot
        // to the top centre, so anchoredPosition then refers to that point.
        foreach (var item_rect in m_InfiniteScroll.m_itemList) {
            //各ボタンプレハブのonClickにリスナーを登録
            var btn = item_rect.GetComponent<CardSearchButton>();
            btn.SetOnClickProc(OnClick);

            //アンカーとピボットを上中央にして、アンカーポジションの座標を上中央にする
            item_rect.anchorMin = new Vector2(0.5f, 1.0f);
            item_rect.anchorMax = new Vector2(0.5f, 1.0f);
            item_rect.pivot = new Vector2(0.5f, 1.0f);
        }
    }

    private void OnUpdateItem(int idx, GameObject go)
    {
        if (go == null) {
            Debug.LogWarning("Failed OnUpdateItem !!!!! go is null idx:" + idx);
            return;
        }

        CardSearchButton btn = null;
        // The component is looked up only the first time an index appears; after that the cached
        // button for that index is passed on.
        if (!m_CardSearchButtonList.ContainsKey(idx)) {
            m_CardSearchButtonList[idx] = go.GetComponent<CardSearchButton>();
        }

        btn = m_CardSearchButtonList[idx];

        // The update callback is called without a null check, so SetBtnUpdateProc must be set
        // before the scroll raises any update event.
        m_BtnUpdateProc(idx, btn);


    }

    private void OnClick(CardSearchButton btn)
    {
        // If SetClickProc has not been called, clicks are ignored.
        if (m_ClickProc != null) {
            m_ClickProc(btn);
        }
    }
}
