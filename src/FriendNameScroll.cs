/*
 * Drives a recycling list of friend-name buttons through InfiniteScroll. Init sets the row height
 * and registers the setup and update listeners before InfiniteScroll.Init. Setup wires each pooled
 * button's click and anchors it top-centre. Every update passes the row index and its button to
 * the proc from SetBtnUpdateProc, which must be set before rows update because it is called
 * without a check. Clicks reach the proc from SetClickProc.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// InfiniteScrollにボタンプレハブを渡し、フレンド名称ボタンのスクロールを制御する
/// </summary>
public class FriendNameScroll : UIBehaviour
{
    [SerializeField]
    public CustomScrollRect m_CustomScrollRect;    //ScrollRectバイス
    [SerializeField]
    public InfiniteScroll m_InfiniteScroll;     //InfiniteScrollバイス
    [SerializeField]
    public RectTransform m_ContentRect;       //Content自身のRectTransform

    private const float ITEM_SCALE = 80.0f;        //一行の高さ(FriendName.BUTTON_SIZE.y)

    private Dictionary<int, FriendNameButton> m_FriendNameButtonList = new Dictionary<int, FriendNameButton>();

    private System.Action<FriendNameButton> m_ClickProc = null;
    private System.Action<int, FriendNameButton> m_BtnUpdateProc = null;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // Listeners are added before InfiniteScroll.Init so they are already in place for anything
        // Init raises.
        m_InfiniteScroll.SetItemScale(ITEM_SCALE);
        m_InfiniteScroll.onSetupItem.AddListener(OnSetupItem);
        m_InfiniteScroll.onUpdateItem.AddListener(OnUpdateItem);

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
    /// スクロール表示する数に合わせてスクロール範囲を拡大する
    /// </summary>
    /// <param name="line_num">スクロール表示する行数</param>
    public void ContentSizeStretch(int line_num)
    {
        // Example: a vertical scroll with ItemScale 80 and 12 lines gets a height of 960. The
        // other axis keeps its size, and any other direction leaves the size as it was.
        var size = m_ContentRect.sizeDelta;
        if (m_InfiniteScroll.direction == InfiniteScroll.Direction.Horizontal) {
            size.x = m_InfiniteScroll.ItemScale * line_num;
        }
        else if (m_InfiniteScroll.direction == InfiniteScroll.Direction.Vertical) {
            size.y = m_InfiniteScroll.ItemScale * line_num;
        }

        m_ContentRect.sizeDelta = size;
    }

    /// <summary>
    /// ボタンのクリック時の挙動を設定する
    /// </summary>
    public void SetClickProc(System.Action<FriendNameButton> proc)
    {
        m_ClickProc = proc;
    }

    public void SetBtnUpdateProc(System.Action<int, FriendNameButton> proc)
    {
        m_BtnUpdateProc = proc;
    }

    private void OnSetupItem()
    {
        foreach (var item_rect in m_InfiniteScroll.m_itemList) {
            //各ボタンプレハブのクリックにリスナーを登録
            var btn = item_rect.GetComponent<FriendNameButton>();
            btn.SetOnClickProc(OnClick);

            //アンカーとピボットを上中央にする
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

        // The component is fetched once per index, and that same button is passed on every later
        // update of the index.
        if (!m_FriendNameButtonList.ContainsKey(idx)) {
            m_FriendNameButtonList[idx] = go.GetComponent<FriendNameButton>();
        }

        m_BtnUpdateProc(idx, m_FriendNameButtonList[idx]);
    }

    private void OnClick(FriendNameButton btn)
    {
        if (m_ClickProc != null) {
            m_ClickProc(btn);
        }
    }
}
