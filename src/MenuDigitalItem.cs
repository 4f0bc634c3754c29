/*
 * Shows one menu digital item, such as a background or character, as an image clipped by a mask
 * and framed, with per-size dimensions. The caller normally sets the ID, then calls LoadSprite,
 * which goes through MenuDigitalItemSpriteManager and hands the sprite to SetDigitalItemSprite at
 * its native texture size. SetSize then scales it, and SetPosImageLeftUp places it.
 * SetPosImageLeftUp refuses to run until SetSize has been called. Clicks reach the stored action
 * through OnClickProc, and destroying the object unloads the sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// メニューに表示されるデジタルアイテム
/// 背景、キャラ等
/// </summary>
class MenuDigitalItem : MonoBehaviour
{
    [SerializeField] public RectTransform m_Rect;
    [SerializeField] private CustomImage m_ItemImage;
    [SerializeField] private CustomImage m_MaskImage;
    [SerializeField] private CustomImage m_FrameImage;
    [SerializeField] private RectTransform m_ItemImageRect;
    [SerializeField] private RectTransform m_MaskImageRect;
    [SerializeField] private RectTransform m_FrameImageRect;
    [SerializeField] private Sprite m_HomeMaskImage;
    [SerializeField] private Sprite m_HomeFrameImage;
    [SerializeField] public EventButton m_EventButton;
    string m_MenuDigitalItemID = null;
    string m_MenuCategoryID = null;
    UnityAction m_ClickProc;

    public enum SIZE_TYPE
    {
        LARGE = 0,
        HOME = 1,
        LIST = 2,
        INFO = 3,
        SIZE_MAX = 4,
    }

    /// <summary>
    /// SIZE_MAX marks "no size chosen yet" and is what makes SetPosImageLeftUp bail out before
    /// SetSize runs.
    /// </summary>
    private SIZE_TYPE m_SizeType = SIZE_TYPE.SIZE_MAX;

    //サイズ別のマスク画像サイズ
    private readonly Vector2[] SIZE_LIST = new Vector2[4]
    {
        new Vector2(690, 276), //LARGE 
        new Vector2(690, 276), //HOME
        new Vector2(260, 260), //LIST
        new Vector2(300, 300), //INFO
    };

    //サイズ別のアイテムイメージ位置オフセット（マスクは中央）
    private readonly Vector2[] OFSSET_LEFT_UP_LIST = new Vector2[4]
    {
        new Vector2(-324.0f, 109.0f), //LARGE 
        new Vector2(-324.0f, 109.0f), //HOME
        new Vector2(-109.0f, 101.0f), //LIST
        new Vector2(-125.3f, 116.1f), //INFO
    };

    //サイズ別のイメージ拡大率
    private readonly float[] IMAGE_SCALE_LIST = new float[4]
    {
        1.3f, //LARGE 
        1.3f, //HOME
        0.5f, //LIST
        0.57f, //INFO
    };

    /// <summary>
    /// サイズセット
    /// </summary>
    /// <param name="size">セットするサイズ</param>
    public void SetSize(SIZE_TYPE size)
    {
        m_SizeType = size;
        if (m_ItemImage.sprite != null)
        {
            // Enum GetHashCode gives the index 0–3 into the tables. For example, a 520x400 texture
            // at LIST (0.5) becomes 260x200 inside a 260x260 mask.
            m_ItemImageRect.sizeDelta = new Vector2(m_ItemImage.sprite.texture.width, m_ItemImage.sprite.texture.height) * IMAGE_SCALE_LIST[m_SizeType.GetHashCode()];
        }
        m_MaskImageRect.sizeDelta = SIZE_LIST[size.GetHashCode()];
        m_FrameImageRect.sizeDelta = SIZE_LIST[size.GetHashCode()];
        // Only HOME swaps the mask and frame sprites; other sizes keep whatever sprites are
        // already assigned.
        if (size == SIZE_TYPE.HOME)
        {
            m_FrameImage.sprite = m_HomeFrameImage;
            m_MaskImage.sprite = m_HomeMaskImage;
        }
    }

    /// <summary>
    /// アイテムイメージの位置を左上基準、マスク左上を原点としてセット
    /// </summary>
    /// <param name="pos">左上からのポジション</param>
    public void SetPosImageLeftUp(Vector2 pos)
    {
        if (m_SizeType.GetHashCode() >= SIZE_TYPE.SIZE_MAX.GetHashCode())
        {
            Debug.LogWarning("Failed SetPosImageLeftUp !!!!! size type unset !");
            return;
        }

        //素材の設定上左上が原点ではないので、調整
        Vector2 ofs = OFSSET_LEFT_UP_LIST[m_SizeType.GetHashCode()];

        //イメージサイズ分だけ調整（一応Y成分-はセットしておく）
        Vector2 imageSizeOfs = new Vector2(m_ItemImageRect.sizeDelta.x * 0.5f, m_ItemImageRect.sizeDelta.y * -0.5f);

        // X is negated before the offsets are added. For example, at LIST with a 260x200 image,
        // pos (10,20) gives (-10,20)+(-109,101)+(130,-100) = (11,21).
        Vector2 pos0 = new Vector2(-pos.x, pos.y) + ofs + imageSizeOfs ;
        m_ItemImageRect.anchoredPosition = pos0;
    }

    /// <summary>
    /// デジタルアイテム代入
    /// </summary>
    /// <param name="sprite">代入するスプライト</param>
    public void SetDigitalItemSprite(Sprite sprite)
    {
        m_ItemImage.sprite = sprite;
        // This resets the size to unscaled texture pixels, so SetSize must run after loading for
        // the scale table to apply.
        m_ItemImageRect.sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
    }

    /// <summary>
    /// デジタルアイテムID代入
    /// </summary>
    /// <param name="id"></param>
    /// <param name="category">ビルトインデジタルアイテムに含まれるカテゴリ（menu_char/cutin_image）</param>
    public void SetDigitalItemID(string id, string category = null)
    {
        m_MenuDigitalItemID = id;
        m_MenuCategoryID = category;
    }

    /// <summary>
    /// デジタルアイテムロード
    /// </summary>
    /// <param name="proc">非同期ロード中にローダースタート</param>
    public void LoadSprite(System.Action proc)
    {
        // The manager resolves the path synchronously, so this callback can run before LoadSprite
        // returns. If the ID does not resolve, neither the callback nor proc is called.
        MenuDigitalItemSpriteManager.LoadAsync(m_MenuDigitalItemID, (Sprite sprite) =>
        {
            SetDigitalItemSprite(sprite);
            proc();
            return;
        }, m_MenuCategoryID);
    }

    /// <summary>
    /// クリック時の動作をセット
    /// </summary>
    /// <param name="proc"></param>
    public void SetOnClickProc(UnityAction proc)
    {
        m_ClickProc = proc;
    }

    /// <summary>
    /// Button.OnClickCallbackよりコールされる
    /// </summary>
    public void OnClickProc()
    {
        if (m_ClickProc != null)
        {
            m_ClickProc();
        }
    }

    /// <summary>
    /// 破棄時のアンロード
    /// </summary>
    void OnDestroy()
    {
        // Unload also empties the manager's whole static sprite cache, not only this item's entry.
        MenuDigitalItemSpriteManager.Unload(m_ItemImage.sprite);
    }
}
