/*
 * Builds a horizontally scrolling row of CanvasButtons on InfiniteScroll, which reuses item
 * objects. Awake gives InfiniteScroll the item spacing and registers OnSetupItem and OnUpdateItem.
 * Init stores parallel lists of names, sprites, and optional effect and "new" sprites, then starts
 * the scroll. OnSetupItem lays the instances out and sizes the content, and OnUpdateItem refills
 * one object for one index. The drag handlers measure finger travel in virtual-screen units; once
 * travel passes the threshold, m_IsScroll is set and button clicks are dropped until the next drag
 * begins.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;

/**
 * CanvasButton(CanvasButton_HRizen)のリスト(横並び)
 */
class CanvasButtonList : MonoBehaviour {
    /// <summary>
    /// Spacing between item origins. It is passed to InfiniteScroll and is also used to compute the
    /// content width in OnSetupItem.
    /// </summary>
    [SerializeField]
    float m_IntervalButtonWidth = 330.0f;

    // スクロールするとき参照するRectTransform
    [SerializeField]
    public CustomScrollRect m_CustomScrollRect;
    // 実際に配置していくオブジェクトへの参照
    [SerializeField]
    public InfiniteScroll m_InfiniteScroll;
    // 追加したCanvasButton 実際に入れていくコンテナ
    List<CanvasButton> m_ButtonList = new List<CanvasButton>();

    // ボタンの移動しているのかの閾値
    const float DRAG_CHECK_MAGNITUDE_SQR = 800;
    
    // 移動しているときはボタンの押下は行わない
    bool m_FinishedScrollCheck = false;
    // リストが移動しているか
    bool m_IsScroll = false;
    // 移動処理を行うためのタッチ位置
    Vector2 m_InputStartPos;

    // ボタンが押された時に行う処理
    UnityAction<GameObject, PointerEventData> m_ClickProc;
    // アイテム更新時に行う処理
    UnityAction<int, GameObject> m_UpdateItemProc;
    // アイテム数
    int m_ItemMax;
    // ボタンの情報
    List<string> m_ButtonNameList;
    // ボタンの画像情報
    List<Sprite> m_ButtonSpriteList;
    // ボタンの画像情報(エフェクト用)
    List<Sprite> m_ButtonEffectSpriteList;
    // New画像
    List<Sprite> m_ButtonNewSpriteList;

    /**
     * Buttonリストのボタンが押された時に行う処理を設定
     */
    public void SetOnClickProc(UnityAction<GameObject, PointerEventData> proc) {
        m_ClickProc = proc;
    }

    // アイテム更新時に行う処理を設定
    public void SetOnItemUpdate(UnityAction<int, GameObject> proc) {
        // The caller's handler runs after the built-in refresh and receives the same index and
        // object.
        m_UpdateItemProc = proc;
    }

    // アイテム幅設定を試用したいプレハブがあるのでインターフェースを増設します.
    public void SetIntervalButtonWidth(float width) {
        m_IntervalButtonWidth = width;
        // Forwards the new spacing so InfiniteScroll places items using the same value this class
        // uses for the content width.
        m_InfiniteScroll.SetItemScale(m_IntervalButtonWidth);
    }

    /**
     * 初期化
     */
    public void Init(List<string> btn_name_list, List<Sprite> sprite_list, List<Sprite> effect_sprite_list = null, List<Sprite> new_sprite_list = null) {
        // Nullチェック
        if (btn_name_list == null || btn_name_list.Count <= 0 || sprite_list == null || sprite_list.Count <= 0 || btn_name_list.Count != sprite_list.Count) {
            // Rejects null or empty lists and name/sprite lists of different lengths. For example,
            // 3 names with 2 sprites logs this warning, keeps the previous state and skips
            // InfiniteScroll.Init.
            Debug.LogWarning("Failed OptionButtonList.Init !!!!!");
            return;
        }

        // The number of names sets how many indices are valid, from 0 to m_ItemMax - 1.
        m_ItemMax = btn_name_list.Count;

        // The list references are stored, not copied, so later edits by the caller show on the
        // next refresh. The effect and "new" lists may be null.
        m_ButtonNameList = btn_name_list;
        m_ButtonSpriteList = sprite_list;
        m_ButtonEffectSpriteList = effect_sprite_list;
        m_ButtonNewSpriteList = new_sprite_list;


        // Called after the fields are set, because OnSetupItem and OnUpdateItem read them.
        m_InfiniteScroll.Init();
    }

    // 登録数を取得する
    public int GetButtonNum() {
        return m_ItemMax;
    }

    /**
 * CanvasButtonが押された時の処理
 */
    void OnClickProc(GameObject go, PointerEventData event_data) {
        // リストが移動している場合は処理を行わない
        if (!m_IsScroll) {
            // Clicks made during a drag that passed the threshold are dropped.
            if (m_ClickProc != null) {
                m_ClickProc(go, event_data);
            }
        }
    }


    /**
     * InfiniteScrollにイベントを設定
     * Prefabインスタンス作成時に呼ばれる
     */
    void OnSetupItem() {

        // Anchors each item to the left edge and stretches it vertically, with a height offset of
        // 0, so it fills the content height. The pivot sits at the left middle.
        foreach (var item in m_InfiniteScroll.m_itemList) {
            item.anchorMin = new Vector2(0, 0);
            item.anchorMax = new Vector2(0, 1);
            item.sizeDelta = new Vector2(item.sizeDelta.x, 0);
            item.pivot = new Vector2(0, 0.5f);
        }

        // Content width is items × spacing, with the last item's own width replacing one spacing.
        // For example, 5 items, spacing 330 and item width 300 give 1650 − 30 = 1620. This needs
        // m_itemList to hold at least one item.
        m_CustomScrollRect.content.sizeDelta = new Vector2(m_ItemMax * m_IntervalButtonWidth + (m_InfiniteScroll.m_itemList[0].sizeDelta.x - m_IntervalButtonWidth), m_CustomScrollRect.content.sizeDelta.y);
    }

    /**
     * アイテムの更新(スクロールの更新)
     */
    void OnUpdateItem(int idx, GameObject go) {
        if (go == null) {
            Debug.LogWarning("Failed OnUpdateItem !!!!! go is null idx:" + idx);
            return;
        }

        // Indices outside the list hide the object instead of filling it.
        if (idx < 0 || idx >= m_ItemMax) {
            go.SetActive(false);
            return;
        }

        {
            CanvasButton buttion = null;

            // インスタンス初回作成時に行う処理
            int listIdx = idx % m_ItemMax;
            // Since idx is already in range, listIdx equals idx. On the first use of an index
            // beyond the cached count, the CanvasButton is fetched, its click is routed to
            // OnClickProc, and it is cached.
            if (listIdx >= m_ButtonList.Count) {
                // CanvasButtonスクリプトの取得
                buttion = go.GetComponent<CanvasButton>();

                // ボタンが押された時に行う処理を設定
                buttion.m_EventBtn.SetPointerClickProc(OnClickProc);

                // buttonの参照を覚えておく
                m_ButtonList.Add(buttion);
            }

            // CanvasButton取得
            buttion = m_ButtonList[listIdx];

            if (go.activeSelf == false) {
                go.SetActive(true);
            }

            // オブジェクトの名前更新
            go.name = m_ButtonNameList[listIdx];
            // ボタン画像更新
            buttion.m_BtnImage.sprite = m_ButtonSpriteList[listIdx];
            // エフェクト画像更新
            if (m_ButtonEffectSpriteList != null) {
                // Effect sprites are optional and may be shorter than the name list; missing
                // entries leave the current effect sprite.
                if (listIdx < m_ButtonEffectSpriteList.Count) {
                    buttion.m_BtnEffectImage.sprite = m_ButtonEffectSpriteList[listIdx];
                }
            }

            // ボタンの幅を画像の幅に
            Vector2 btn_rect_size = buttion.m_Rect.sizeDelta;
            // The button width follows the sprite's pixel width, and the height is kept.
            btn_rect_size.x = m_ButtonSpriteList[listIdx].rect.size.x;
            buttion.m_Rect.sizeDelta = btn_rect_size;

            // NEW画像更新
            if (m_ButtonNewSpriteList == null || listIdx >= m_ButtonNewSpriteList.Count || m_ButtonNewSpriteList[listIdx] == null) {
                // The "new" badge is hidden when the list is absent, too short, or has null at
                // this index.
                buttion.m_BtnNewImage.enabled = false;
            } else {
                buttion.m_BtnNewImage.enabled = true;
                buttion.m_BtnNewImage.sprite = m_ButtonNewSpriteList[listIdx];
            }

            if (m_UpdateItemProc != null) {
                m_UpdateItemProc(idx, go);
            }
        }
    }

    /**
     * リスト上でドラッグし始めた時に呼ばれる
     */
    void OnBeginDrag(CanvasCardEvent card) {
        // リストが移動できるかチェックしはじめる
        m_InputStartPos = Input.GetTouch(0).position;
        // Converted to virtual-screen units so the threshold does not depend on the device
        // resolution.
        m_InputStartPos = CPositionConvert.ConvertRealToVirtualScreen(m_InputStartPos);

        // Each drag starts unjudged, which also re-enables clicks that an earlier drag had
        // blocked.
        m_FinishedScrollCheck = false;
        m_IsScroll = false;
    }

    /**
     * リスト上でドラッグ中
     */
    void OnDrag(CanvasCardEvent card) {
        Vector2 inputMove = new Vector2(0, 0);
        inputMove = Input.GetTouch(0).position;
        inputMove = CPositionConvert.ConvertRealToVirtualScreen(inputMove);

        if (!m_FinishedScrollCheck) {
            Vector2 moveVec = (inputMove - m_InputStartPos);

            // Compares squared travel with 800, about 28.3 units. For example, a move of (20, 20)
            // gives 800 and counts as a scroll.
            m_FinishedScrollCheck = moveVec.sqrMagnitude >= DRAG_CHECK_MAGNITUDE_SQR;
            if (m_FinishedScrollCheck) {
                Debug.Log("<color=#ff00ff>ListInputMoved !! vec:" + (m_InputStartPos - inputMove) + "</color>");
                m_IsScroll = true;
            }
        }
    }

    /// <summary>
    /// Registering here makes the listeners and spacing exist before Init starts InfiniteScroll.
    /// </summary>
    void Awake() {
        // アイテム間の距離を設定
        m_InfiniteScroll.SetItemScale(m_IntervalButtonWidth);

        // スクロールするオブジェクトに処理を設定
        m_InfiniteScroll.onSetupItem.AddListener(OnSetupItem);
        m_InfiniteScroll.onUpdateItem.AddListener(OnUpdateItem);
    }
}
