/*
 * Adds optional overlays to a card: a leader icon, a corner badge chosen from the card's kind, and
 * a card-count window. Each overlay is found among existing children by
 * FindCardDecorationComponent, or built on first use from a prefab or a new object and parented
 * under this transform. Built overlays are scaled from this card's rect height against the third
 * entry of CanvasCard.SIZE_LIST, so they keep their size relative to the card. The icon and count
 * setters cache references in fields that later calls reuse.
 */
using UnityEngine;

public class CanvasCardDecoration : MonoBehaviour
{
    public enum ICON_TYPE
    {
        NONE = 0,
        REAL_CARD,
        DIGITAL_CARD,
        FRIEND_CARD,
        TIME_LIMITED_CARD,
    }

    // リーダーアイコン.
    [SerializeField] private RectTransform m_MyRect = null;
    [SerializeField] private GameObject m_LeaderIconPrefab;
    /// <summary>
    /// Stays null until FindCardDecorationComponent finds an existing child or
    /// SetLeaderIconVisible(true) instantiates the prefab.
    /// </summary>
    private GameObject m_LeaderIconRoot = null;
    private readonly string OBJ_NAME_LEADER_ICON = "LeaderIconObj";


    // アイコン.
    [SerializeField] private Sprite m_FriendIconSprite = null;
    [SerializeField] private Sprite m_DigitalCardSprite = null;
    [SerializeField] private Sprite m_TimeLimitedSprite = null;
    private GameObject m_IconRoot = null;
    /// <summary>
    /// Holds the last applied icon type so that SetIconType can return early when the type is
    /// unchanged. It starts as NONE even when the icon object was found rather than built.
    /// </summary>
    private ICON_TYPE m_IconType = ICON_TYPE.NONE;
    private CustomImage m_IconImage = null;
    private RectTransform m_IconRect = null;
    private readonly string OBJ_NAME_ICON = "IconObj";


    // カード枚数.
    [SerializeField] private GameObject m_CardNumPrefab;
    [SerializeField] private GameObject m_CardSellNumPrefab;
    private GameObject m_CardNumRoot = null;
    private CanvasTextWindow m_CardNumWindow = null;
    private UnityEngine.UI.Image[] m_CardNumImages = null;
    private UnityEngine.UI.Text[] m_CardNumTexts = null;
    private readonly string OBJ_NAME_NUM = "NumObj";



    public CanvasCardDecoration()
    {

    }



    /// <summary>
    /// Binds to overlay children that already exist under this card. The leader icon and count
    /// children are optional, but an "IconObj" child must exist, because its GameObject,
    /// CustomImage and RectTransform are read without null checks.
    /// </summary>
    public void FindCardDecorationComponent()
    {
        Transform leader_icon_tr = transform.Find(OBJ_NAME_LEADER_ICON);
        if (leader_icon_tr != null)
        {
            m_LeaderIconRoot = leader_icon_tr.gameObject;
        }

        m_IconRoot = transform.Find(OBJ_NAME_ICON).gameObject;
        m_IconImage = m_IconRoot.GetComponent<CustomImage>();
        m_IconRect = m_IconImage.GetComponent<RectTransform>();

        Transform num_tr = transform.Find(OBJ_NAME_NUM);
        if (num_tr != null)
        {
            m_CardNumRoot = num_tr.gameObject;
            m_CardNumWindow = m_CardNumRoot.GetComponent<CanvasTextWindow>();
            // These arrays are captured once, so Image or Text components added under the count
            // object later are not toggled by SetCardNumVisible.
            m_CardNumImages = m_CardNumRoot.GetComponentsInChildren<UnityEngine.UI.Image>();
            m_CardNumTexts = m_CardNumRoot.GetComponentsInChildren<UnityEngine.UI.Text>();
        }
    }



    public void SetLeaderIconVisible(bool visible)
    {
        // まだインスタンス化されていない場合.
        if (m_LeaderIconRoot == null)
        {
            // A hidden leader icon that was never created needs no object, so it is only
            // instantiated when it is to be shown.
            if (visible == false)
            {
                return;
            }

            InstantiateLeaderIconObj();
        }
        
        // Comparing with activeSelf first skips a redundant SetActive call.
        if (m_LeaderIconRoot.gameObject.activeSelf != visible)
        {
            m_LeaderIconRoot.gameObject.SetActive(visible);
        }
    }


    public void SetIconVisible(bool visible)
    {
        m_IconImage.enabled = visible;
    }



    // CardSystemInfoの情報からIcon設定.
    public void SetIconType(CardSystemInfo info)
    {
        ICON_TYPE icon = ICON_TYPE.NONE;
        // The checks run in priority order. For example, a friend card that is also time limited
        // shows the time-limited badge, and a non-scanned friend card shows the friend badge
        // rather than the digital one.
        if (info.m_IsTimeLimited)
        {
            icon = ICON_TYPE.TIME_LIMITED_CARD;
        }
        else if (info.m_IsFriendCard)
        {
            icon = ICON_TYPE.FRIEND_CARD;
        }
        else if (info.m_IsScanedCard == false)
        {
            icon = ICON_TYPE.DIGITAL_CARD;
        }
        else
        {
            icon = ICON_TYPE.REAL_CARD;
        }

        SetIconType(icon);
    }


    // 表示するカードのアイコンを設定します.
    public void SetIconType(ICON_TYPE icon)
    {
        // まだインスタンス化されていない場合.
        if (m_IconRoot == null)
        {
            InstantiateIconObj();
        }

        // すでに設定済ならば何もしない.
        if (m_IconType == icon)
        {
            return;
        }

        // 記録.
        m_IconType = icon;

        // Each visible case sets sizeDelta from the sprite's rect, so the badge is drawn at the
        // sprite's own pixel size before the root object's scale is applied.
        switch(m_IconType)
        {
            case ICON_TYPE.REAL_CARD:
                {
                    SetIconVisible(false);
                }
                break;
            case ICON_TYPE.DIGITAL_CARD:
                {
                    SetIconVisible(true);
                    m_IconImage.sprite = m_DigitalCardSprite;
                    m_IconRect.sizeDelta = m_DigitalCardSprite.rect.size;
                }
                break;
            case ICON_TYPE.FRIEND_CARD:
                {
                    SetIconVisible(true);
                    m_IconImage.sprite = m_FriendIconSprite;
                    m_IconRect.sizeDelta = m_FriendIconSprite.rect.size;
                }
                break;
            case ICON_TYPE.TIME_LIMITED_CARD:
                {
                    SetIconVisible(true);
                    m_IconImage.sprite = m_TimeLimitedSprite;
                    m_IconRect.sizeDelta = m_TimeLimitedSprite.rect.size;
                }
                break;
            default:
                {
                    SetIconVisible(false);
                    Debug.LogWarning("Faield SetIconType !!!!! icon:" + icon);
                }
                break;
        }
    }


    // カード枚数の表示切替.
    public void SetCardNumVisible(bool visible)
    {
        // The components are toggled rather than the GameObject, and nothing happens until a count
        // object exists.
        if (m_CardNumRoot == null)
        {
            return;
        }

        // 全表示切替.
        foreach (UnityEngine.UI.Image img in m_CardNumImages)
        {
            img.enabled = visible;
        }
        foreach (UnityEngine.UI.Text txt in m_CardNumTexts)
        {
            txt.enabled = visible;
        }
    }


    public void SetCardNum(int card_num)
    {
        if (m_CardNumRoot == null)
        {
            // The count root is shared with SetSellCardNum. If the sell prefab was created first,
            // this call writes its text into that same window.
            InstantiateCardNumObj();
        }

        // The count is capped at GameDefine.ONE_CARD_VIEW_MAX, so any larger value shows as that
        // maximum.
        m_CardNumWindow.SetText(StringTable.Instance.GetFormat("format_card_num", Mathf.Min(card_num, GameDefine.ONE_CARD_VIEW_MAX)));
    }


    // カード売却画面用.
    public void SetSellCardNum(int degital_card_num, int real_card_num)
    {
        if (m_CardNumRoot == null)
        {
            InstantiateCardSellNumObj();
        }

        // Each count is capped separately, so one large count does not change how the other is
        // shown.
        m_CardNumWindow.SetText(StringTable.Instance.GetFormat("format_sell_card_num", Mathf.Min(degital_card_num, GameDefine.ONE_CARD_VIEW_MAX), Mathf.Min(real_card_num, GameDefine.ONE_CARD_VIEW_MAX)));
    }



    // リーダーアイコンをインスタンス化します.
    private void InstantiateLeaderIconObj()
    {
        m_LeaderIconRoot = Instantiate(m_LeaderIconPrefab);
        m_LeaderIconRoot.name = OBJ_NAME_LEADER_ICON;
        m_LeaderIconRoot.transform.SetParent(this.transform, false);

        // カードのサイズからスケールを決める.
        float scale = m_MyRect.rect.height / CanvasCard.SIZE_LIST[2].y;
        m_LeaderIconRoot.transform.localScale = new Vector3(scale, scale, 1f);
    }


    // アイコンオブジェクトをインスタンス化します.
    private void InstantiateIconObj()
    {
        m_IconRoot = new GameObject(OBJ_NAME_ICON);
        m_IconRoot.transform.SetParent(this.transform, false);

        // カードのサイズからスケールを決める.
        float scale = m_MyRect.rect.height / CanvasCard.SIZE_LIST[2].y;
        // The badge gets 0.8 of the card-based scale. A card scale of 0.5 gives the icon 0.4.
        scale *= 0.8f;
        m_IconRoot.transform.localScale = new Vector3(scale, scale, 1f);

        // Iconオブジェクトのアタッチ.
        m_IconImage = m_IconRoot.AddComponent<CustomImage>();
        m_IconRect = m_IconImage.GetComponent<RectTransform>();

        // Both anchors sit at the parent's top-right corner. With pivot (0.8, 0.8), the point 80%
        // across and up the icon lands on that corner, so 20% of its width and height extends past
        // the card edge.
        m_IconRect.anchorMax = m_IconRect.anchorMin = Vector2.one;
        m_IconRect.pivot = Vector2.one * 0.8f;

        // A new icon starts hidden, so passing NONE or REAL_CARD on first use leaves nothing
        // visible.
        SetIconVisible(false);
    }


    // カード枚数.
    private void InstantiateCardNumObj()
    {
        m_CardNumRoot = Instantiate(m_CardNumPrefab);
        m_CardNumRoot.name = OBJ_NAME_NUM;
        m_CardNumRoot.transform.SetParent(this.transform, false);

        // カードのサイズからスケールを決める.
        float scale = m_MyRect.rect.height / CanvasCard.SIZE_LIST[2].y;
        m_CardNumRoot.transform.localScale = new Vector3(scale, scale, 1f);

        // バインド..
        m_CardNumWindow = m_CardNumRoot.GetComponent<CanvasTextWindow>();
        m_CardNumImages = m_CardNumRoot.GetComponentsInChildren<UnityEngine.UI.Image>();
        m_CardNumTexts = m_CardNumRoot.GetComponentsInChildren<UnityEngine.UI.Text>();
    }


    // カード売却画面用.
    private void InstantiateCardSellNumObj()
    {
        // This is built like InstantiateCardNumObj but from the sell prefab, under the same
        // "NumObj" name and the same fields.
        m_CardNumRoot = Instantiate(m_CardSellNumPrefab);
        m_CardNumRoot.name = OBJ_NAME_NUM;
        m_CardNumRoot.transform.SetParent(this.transform, false);

        // カードのサイズからスケールを決める.
        float scale = m_MyRect.rect.height / CanvasCard.SIZE_LIST[2].y;
        m_CardNumRoot.transform.localScale = new Vector3(scale, scale, 1f);

        // バインド..
        m_CardNumWindow  = m_CardNumRoot.GetComponent<CanvasTextWindow>();
        m_CardNumImages = m_CardNumRoot.GetComponentsInChildren<UnityEngine.UI.Image>();
        m_CardNumTexts  = m_CardNumRoot.GetComponentsInChildren<UnityEngine.UI.Text>();
    }
}
