/*
 * Displays a card image whose size comes from a table chosen by SIZE_TYPE. A decoration object is
 * created from a prefab on first request. A frame showing how the card was acquired is created on
 * first use and drawn behind the card image, 25.5 units larger on each axis. A tap fires up to
 * three click events with different argument shapes; each is created when its first listener is
 * added.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Implementing IPointerClickHandler lets the EventSystem call OnPointerClick when the card is
/// tapped.
/// </summary>
public class CanvasCard : MonoBehaviour, IPointerClickHandler {
    // 取得方法イベントによるフレーム画像に対する大きさの差
    const float BG_FRAME_SIZE = 25.5f;

    // カードの大きさリスト
    public static readonly Vector2[] SIZE_LIST = new Vector2[]
    {
        new Vector2 ( 139.0f, 200.0f ),    // スキャンリスト
        new Vector2 ( 139.0f, 200.0f ),    // ドラゴンレーダーリスト
        new Vector2 ( 139.0f, 200.0f ),    // シングルリスト
        new Vector2 ( 111.2f, 160.0f ),    // ダブルリスト
        new Vector2 ( 179.2f, 250.0f ),    // リーダー
    };

    // 配置用の大きさ
    public static readonly Vector2[] SCROLL_SIZE_LIST = new Vector2[]
    {
        new Vector2 ( 156.0f, 200.0f ),    // スキャンリスト
        new Vector2 ( 156.0f, 200.0f ),    // ドラゴンレーダーリスト
        new Vector2 ( 159.0f, 210.0f ),    // シングルリスト
        new Vector2 ( 126.0f, 160.0f ),    // ダブルリスト
        new Vector2 ( 186.0f, 250.0f ),    // リーダー
    };


    /// <summary>
    /// Values index SIZE_LIST and SCROLL_SIZE_LIST, which both hold five entries. LENGTH equals
    /// that count.
    /// </summary>
    public enum SIZE_TYPE {
        LIST_SCAN = 0,          // スキャンリスト(Scene_CameraOptions)
        LIST_DRAGON_RADER,      // ドラゴンレーダーリスト(Scene_CameraOptions)
        LIST_SINGLE,            // シングルリスト(Scene_DeckEdit)
        LIST_DOUBLE,            // ダブルリスト(Scene_DeckEdit)
        LEADER,                 // リーダー(Scene_DeckEdit)
        LENGTH,
    };


    // カード装飾Prefab
    [SerializeField]
    GameObject m_CardDecorationPrefab = null;
    // スキャンした画像の背景
    [SerializeField]
    Sprite m_ScanedBgSprite = null;
    // デジタルデータの背景
    [SerializeField]
    Sprite m_DigitalBgSprite = null;

    // カード本体のImage.
    [SerializeField]
    public CustomImage m_CardImage = null;
    // カード本体のRectTransform.
    [SerializeField]
    public RectTransform m_CardRect = null;

    // カードにクリック時に実行する処理の設定
    [SerializeField]
    protected PointerClickProc m_PointerClickProc;
    /// <summary>
    /// Listeners on this event receive the card's GameObject and the pointer event data.
    /// </summary>
    [SerializeField]
    protected PointerClickProcObjectEventData m_PointerClickProcObjEventData;

    // クリックしたときのイベントを持つ場合に登録
    [SerializeField]
    protected PointerClickProcCanvasCard m_PointerClickProcCanvasCard;

    // 見た目のサイズタイプ
    SIZE_TYPE m_SizeType;
    // カードの追加装飾スクリプト.
    CanvasCardDecoration m_CardDecoration;
    // 登録方法フレームのRectTransform.
    RectTransform m_GetTypeFrameRect;
    // 登録方法表示用のCustomImage.
    CustomImage m_GetTypeFrame;

    // カードの詳細データ　各シーンで使いやすいようにpublicにしておく
    public CardSystemInfo m_CardInfo = new CardSystemInfo();


    // 通常のクリック時に行う設定
    // クリック時に行う処理を設定
    public void SetPointerClickProc(UnityAction proc) {
        // The event is created on first use. Each call adds another listener, and none are removed
        // here.
        if (m_PointerClickProc == null) {
            m_PointerClickProc = new PointerClickProc();
        }
        m_PointerClickProc.AddListener(proc);
    }

    // クリックしたときのイベントを持つ場合に登録
    public void SetPointerClickProc(UnityAction<GameObject, PointerEventData> proc) {
        if (m_PointerClickProcObjEventData == null) {
            m_PointerClickProcObjEventData = new PointerClickProcObjectEventData();
        }
        m_PointerClickProcObjEventData.AddListener(proc);
    }

    /// <summary>
    /// UnityEvent subtype whose listeners receive the tapped CanvasCard itself.
    /// </summary>
    public class PointerClickProcCanvasCard : UnityEvent<CanvasCard> { }
    public void SetPointerClickProc(UnityAction<CanvasCard> proc) {
        if (m_PointerClickProcCanvasCard == null) {
            m_PointerClickProcCanvasCard = new PointerClickProcCanvasCard();
        }
        m_PointerClickProcCanvasCard.AddListener(proc);
    }

    /**
     * CanvasCardの大きさを設定する
     */
    public void SetCardSize(SIZE_TYPE size) {
        m_SizeType = size;
        // Only the card rect changes. The acquisition frame's size is set when the frame is
        // created, so it reflects the card size at that moment.
        m_CardRect.sizeDelta = SIZE_LIST[(int)m_SizeType];
    }

    /// <summary>
    /// カードの追加装飾クラスを取得.
    /// 未生成ならばここで作ってRectTransform関連を初期化.
    /// </summary>
    public CanvasCardDecoration GetCardDecoration() {
        // Created only once, parented to this card with worldPositionStays false; later calls
        // return the same instance.
        if (m_CardDecoration == null) {
            var go = Instantiate(m_CardDecorationPrefab);
            go.transform.SetParent(transform, false);
            m_CardDecoration = go.GetComponent<CanvasCardDecoration>();
        }
        return m_CardDecoration;
    }

    /// <summary>
    /// Returns null if GetCardDecoration or FindCardDecoration has not yet set the field.
    /// </summary>
    public CanvasCardDecoration GetCardDecorationNotInstantiate() {
        return m_CardDecoration;
    }

    public void FindCardDecoration() {
        // Looks for a direct child named after the prefab with Unity's "(Clone)" suffix, which is
        // the default name Instantiate gives.
        m_CardDecoration = transform.Find(m_CardDecorationPrefab.name + "(Clone)").GetComponent<CanvasCardDecoration>();
    }

    /// <summary>
    /// 取得方法:フレームを設定する.
    /// 未生成ならばここで作ってRectTransform関連を初期化.
    /// </summary>
    public void SetGetTypeFrame(CardSystemInfo.GET_TYPE type) {
        // The frame object is created on the first call only.
        if (m_GetTypeFrame == null) {
            InstantiateGetTypeFrame();
        }

        switch (type) {
            // OTHER and FRIEND hide the frame. SCAN and DIGITAL show it with their own background
            // sprite.
            case CardSystemInfo.GET_TYPE.OTHER:
            case CardSystemInfo.GET_TYPE.FRIEND:
                m_GetTypeFrame.gameObject.SetActive(false);
                break;

            case CardSystemInfo.GET_TYPE.SCAN:
                if (!m_GetTypeFrame.gameObject.activeSelf) {
                    m_GetTypeFrame.gameObject.SetActive(true);
                }
                m_GetTypeFrame.sprite = m_ScanedBgSprite;
                break;
            case CardSystemInfo.GET_TYPE.DIGITAL:
                if (!m_GetTypeFrame.gameObject.activeSelf) {
                    m_GetTypeFrame.gameObject.SetActive(true);
                }
                m_GetTypeFrame.sprite = m_DigitalBgSprite;
                break;
        }
    }

    /// <summary>
    /// カードタップ時に呼ばれる.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData event_data) {
        // Each non-null event fires in a fixed order: no-argument, then GameObject with event
        // data, then CanvasCard.
        if (m_PointerClickProc != null) {
            m_PointerClickProc.Invoke();
        }

        if (m_PointerClickProcObjEventData != null) {
            m_PointerClickProcObjEventData.Invoke(gameObject, event_data);
        }

        if (m_PointerClickProcCanvasCard != null) {
            m_PointerClickProcCanvasCard.Invoke(this);
        }
    }


    /// <summary>
    /// 取得方法フレーム用のGameObjectを作成.
    /// ZオーダーもカードImageの直前.
    /// </summary>
    void InstantiateGetTypeFrame() {
        var go = new GameObject("GetTypeFrame");
        go.transform.SetParent(m_CardRect, false);
        // Takes the card image's current sibling index, which moves the card image one place
        // later. Because earlier UI siblings draw first, the frame renders behind the card.
        int siblingIndex = m_CardImage.transform.GetSiblingIndex();
        go.transform.SetSiblingIndex(siblingIndex);

        m_GetTypeFrame = go.AddComponent<CustomImage>();
        // Sliced, so the sprite's borders keep their size when the frame is enlarged.
        m_GetTypeFrame.type = Image.Type.Sliced;
        m_GetTypeFrame.SetRaycastEnable(false);

        m_GetTypeFrameRect = go.GetComponent<RectTransform>();
        UpdateGetTypeFrameSize();
    }


    /// <summary>
    /// 取得方法:フレームRectTransformサイズを更新.
    /// フレーム自体はカードImageとサイズが違うだけの同位置.
    /// </summary>
    void UpdateGetTypeFrameSize() {
        if (m_GetTypeFrameRect != null) {
            // Frame size is the card size plus 25.5 on each axis. For example, LIST_SINGLE at
            // 139×200 gives 164.5×225.5.
            m_GetTypeFrameRect.sizeDelta = m_CardRect.sizeDelta + Vector2.one * BG_FRAME_SIZE;
        }
    }
}
