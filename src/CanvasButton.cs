/*
 * Wraps a UI button whose background and effect sprites switch between three styles, and whose
 * label can be set directly or from StringTable. After a label change, SetText can resize the
 * button to fit the new text width. It first forces the label's ContentSizeFitter to lay out
 * horizontally, then hands the text rect to m_ChangeTextWidthProc if one is set, or otherwise to
 * the static ChangedTextWidth. ChangedTextWidth treats horizontally stretched and fixed-anchor
 * buttons differently.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/**
 * ButtonをPrefab化して更に細かい設定が可能にしたクラス
 */
public class CanvasButton : MonoBehaviour {
    /// <summary>
    /// Chooses which base/effect sprite pair SetButtonSprite(SPRITE) applies.
    /// </summary>
    public enum SPRITE {
        NORMAL,
        DECIDE,
        CANCEL,
    }


    // 各ボタンの通常時テキスト(ja)
    public static readonly List<string> NORMAL_BTN_TEXT = new List<string>
    {
        "OK", "リトライ",
    };
    // 各ボタンの重要時テキスト(ja)
    public static readonly List<string> DECIDE_BTN_TEXT = new List<string>
    {
        "はい", "Yes", "Oui", "Sì",
    };
    // 各ボタンのキャンセル時テキスト(ja)
    public static readonly List<string> CANCEL_BTN_TEXT = new List<string>
    {
        "いいえ", "No", "Non", "No",
    };

    // GridLayoutが使用するボタンの最低幅の指標
    public const float BUTTON_DEFAULT_WIDTH = 180.0f; //IphoneのデフォサイズをオーバーしたAndroidでも問題ないサイズ
    // GridLayoutが使用する空白の幅の指標
    public const float BUTTON_BLANK_WIDTH = 70.0f;


    // ボタンのベースとなるRectTransform
    [SerializeField]
    public RectTransform m_Rect;
    // ボタンに表示するテキスト
    [SerializeField]
    Text m_BtnText;
    // ボタンに表示するテキストのサイズ調整
    [SerializeField]
    public ContentSizeFitter m_BtnTextSizeFitter;
    // ボタンに表示するテキストのRectTransform
    [SerializeField]
    public RectTransform m_BtnTextRect;
    // ボタンの背景イメージ
    [SerializeField]
    public CustomImage m_BtnImage;
    // ボタンの背景イメージ(エフェクト用)
    [SerializeField]
    public CustomImageBlink m_BtnEffectImage;
    // ボタンのScaleイベント
    [SerializeField]
    public EventButtonScale m_EventBtn;
    //左メニューボタン用NEW
    [SerializeField]
    public CustomImage m_BtnNewImage;

    // 通常時のSpriteを設定
    [SerializeField]
    Sprite m_ButtonSpriteNormal;
    // 決定時のSpriteを設定
    [SerializeField]
    Sprite m_ButtonSpriteDecide;
    // キャンセル時のSpriteを設定
    [SerializeField]
    Sprite m_ButtonSpriteCancel;

    // 通常時のエフェクトSpriteを設定
    [SerializeField]
    Sprite m_ButtonSpriteNormalEffect;
    // 決定時のエフェクトSpriteを設定
    [SerializeField]
    Sprite m_ButtonSpriteDecideEffect;
    // キャンセル時のエフェクトSpriteを設定
    [SerializeField]
    Sprite m_ButtonSpriteCancelEffect;


    /// <summary>
    /// When set, this replaces the default ChangedTextWidth resizing. It receives the label rect
    /// after the fitter has updated its width.
    /// </summary>
    public UnityAction<RectTransform> m_ChangeTextWidthProc = null;


    /*
     * BtnSpriteを変更
     */
    public void SetButtonSprite(SPRITE type) {
        // Each case swaps the base and effect sprites together. A value outside these cases only
        // logs a warning and leaves both sprites as they were.
        switch (type) {
            case SPRITE.NORMAL:
                m_BtnImage.sprite = m_ButtonSpriteNormal;
                m_BtnEffectImage.sprite = m_ButtonSpriteNormalEffect;
                break;
            case SPRITE.DECIDE:
                m_BtnImage.sprite = m_ButtonSpriteDecide;
                m_BtnEffectImage.sprite = m_ButtonSpriteDecideEffect;
                break;
            case SPRITE.CANCEL:
                m_BtnImage.sprite = m_ButtonSpriteCancel;
                m_BtnEffectImage.sprite = m_ButtonSpriteCancelEffect;
                break;
            default:
                Debug.LogWarning("Failed SetButtonSprite !!!!! type:" + type);
                break;
        }
    }

    /*
     * BtnSpriteを変更
     */
    public void SetButtonSprite(Sprite sprite) {
        // Changes only the base image; the effect sprite is left as it was.
        m_BtnImage.sprite = sprite;
    }

    // JSON.StringTable のテキストをセットする
    public void SetTextFromStringTable(string text_label, bool resize_flg = true) {
        // Looks the label up in StringTable and passes the result through SetText, so the same
        // resize rules apply.
        SetText(StringTable.Instance.GetText(text_label), resize_flg);
    }
    // インスペクタ設定外のテキストをセットする.
    public void SetText(string text, bool resize_flg = true) {
        // The text is always assigned; resize_flg only controls whether the button rect follows
        // it.
        m_BtnText.text = text;
        if (!resize_flg) {
            return;
        }
        if (m_BtnTextSizeFitter != null) {
            // Resizing happens only when a fitter exists and its horizontal mode is not
            // Unconstrained.
            if (m_BtnTextSizeFitter.horizontalFit != ContentSizeFitter.FitMode.Unconstrained) {
                // Forces the fitter to apply now, so m_BtnTextRect.rect.width already holds the
                // new text's width when the resize reads it.
                m_BtnTextSizeFitter.SetLayoutHorizontal();
                if (m_ChangeTextWidthProc != null) {
                    m_ChangeTextWidthProc(m_BtnTextRect);
                } else {
                    ChangedTextWidth(ref m_Rect, m_BtnTextRect);
                }
            }
        }
    }

    //ボタン内に表示するテキストのフォントサイズ変更
    public void SetTextFontSize(int font_size) {
        m_BtnText.fontSize = font_size;
    }

    //ボタンのサイズを上書き変更
    public void SetRectSize(Vector2 rect_size) {
        // Overwrites both axes. A later SetText with resizing can change the width again.
        m_Rect.sizeDelta = rect_size;
    }

    //ボタン内に表示するテキストのフォント変更
    public void SetFont(Font _font) {
        m_BtnText.font = _font;
    }

    //テキストのサイズに合わせてボタンのサイズを更新
    public static void ChangedTextWidth(ref RectTransform parent_rect, RectTransform text_rect) {
        // Differing X anchors mean the button stretches horizontally, so sizeDelta.x is an offset
        // from the parent's width, not an absolute width.
        if (parent_rect.anchorMin.x != parent_rect.anchorMax.x) {
            //固定されたX座標が更新される時はサイズを新しいテキストに合わせて調整(丸いマスクの時に使っている)
            Vector2 new_rect_size = new Vector2(text_rect.rect.width - 250.0f, 0);
            if (new_rect_size.x < 0.0f) {
                new_rect_size.x = 0.0f;
            }

            parent_rect.sizeDelta = new_rect_size;
        } else {
            //マスクをすべて更新する場合
            Vector2 new_rect_size = new Vector2(text_rect.rect.width + BUTTON_BLANK_WIDTH, parent_rect.sizeDelta.y);
            // With fixed anchors the width is text width plus 70, raised to at least 180, and the
            // height is kept. For example, text 80 wide gives 150, which becomes 180; text 200
            // wide gives 270.
            if (new_rect_size.x < BUTTON_DEFAULT_WIDTH) {
                new_rect_size.x = BUTTON_DEFAULT_WIDTH;
            }
            parent_rect.sizeDelta = new_rect_size;
        }
    }
}
