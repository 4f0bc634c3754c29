/*
 * Shows an opponent's name and win count in a panel that unfolds vertically over a dimmed
 * background. Open and Close tween the panel's Y scale between 0 and 1 over SCALE_TIME. At the
 * same time they fade this object's color to or from FADE_COLOR. The OK button calls Close only
 * when no tween is marked as running.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class EnemyInfoView : MonoBehaviour
{
    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private GraphicRaycaster m_GraphicRaycaster;
    [SerializeField]
    private CanvasGroup m_CanvasGroup;
    [SerializeField]
    private RectTransform m_InfoViewRect;
    [SerializeField]
    private Text m_EnemyNameText;
    [SerializeField]
    private Text m_RandomWinNumText;
    [SerializeField]
    private EventButtonScale m_OkBtn;

    const float SCALE_TIME = 0.2f;
    readonly Color FADE_COLOR = new Color(0.0f, 0.0f, 0.0f, 0.3f);
    readonly Vector3 RANK_POS = new Vector3(0.0f, 85.0f, 0.0f);

    RectTransform m_MyRectTrans;

    RankerClass m_RankerClass = null;

    /// <summary>
    /// Set to false as soon as Open starts but true only when the close tween completes, so it
    /// stays false during closing.
    /// </summary>
    bool m_IsClosed = false;        // 完全に閉じているかのフラグ
    bool m_IsScaleNow = false;      // 現在開閉のアニメーション中かのフラグ

    public void SetTextName(string name)
    {
        m_EnemyNameText.text = name;
    }

    public void SetWinNum(int win)
    {
        m_RandomWinNumText.text = StringTable.Instance.GetFormat("format_win_num", new object[] { win.ToString() });
    }

    public void SetSortingLayer(string sorting_layer_name)
    {
        // overrideSorting must be on for this canvas to use its own sorting layer and order
        // instead of its parent's.
        m_Canvas.overrideSorting = true;
        m_Canvas.sortingLayerName = sorting_layer_name;
    }

    public void SetOrderInLayer(int order_in_layer)
    {
        m_Canvas.overrideSorting = true;
        m_Canvas.sortingOrder = order_in_layer;
    }

    public bool IsClosed()
    {
        return m_IsClosed;
    }

    public void Open()
    {
        m_IsClosed = false;
        m_IsScaleNow = true;

        m_CanvasGroup.interactable = true;
        m_CanvasGroup.blocksRaycasts = true;
        m_CanvasGroup.alpha = 1.0f;
        // Cancelling a running tween means its completion callback never fires. Open has already
        // reset both flags, and its own tween clears m_IsScaleNow when it ends.
        if (LeanTween.isTweening(m_InfoViewRect.gameObject))
        {
            LeanTween.cancel(m_InfoViewRect.gameObject);
        }
        LeanTween.scale(m_InfoViewRect, Vector3.one, SCALE_TIME)
            .setEase(LeanTweenType.easeInQuad)
            .setOnComplete(() =>
                {
                    m_IsScaleNow = false;
                });

        if (LeanTween.isTweening(m_MyRectTrans.gameObject))
        {
            LeanTween.cancel(m_MyRectTrans.gameObject);
        }
        // Fades this object's color to black at alpha 0.3 to dim what lies behind the panel.
        LeanTween.color(m_MyRectTrans, FADE_COLOR, SCALE_TIME);
    }

    public void Close()
    {
        m_IsScaleNow = true;

        if (LeanTween.isTweening(m_InfoViewRect.gameObject))
        {
            LeanTween.cancel(m_InfoViewRect.gameObject);
        }
        // The panel collapses to zero height while the group stays active. Input is blocked and
        // alpha set to 0 only when the tween finishes.
        LeanTween.scale(m_InfoViewRect, new Vector3(1.0f, 0.0f, 1.0f), SCALE_TIME)
            .setEase(LeanTweenType.easeOutQuad)
            .setOnComplete(() =>
            {
                m_CanvasGroup.interactable = false;
                m_CanvasGroup.blocksRaycasts = false;
                m_CanvasGroup.alpha = 0.0f;

                m_IsClosed = true;
            });

        if (LeanTween.isTweening(m_MyRectTrans.gameObject))
        {
            LeanTween.cancel(m_MyRectTrans.gameObject);
        }
        LeanTween.color(m_MyRectTrans, new Color(FADE_COLOR.r, FADE_COLOR.g, FADE_COLOR.b, 0.0f), SCALE_TIME);
    }

    void Awake()
    {
        m_MyRectTrans = gameObject.GetComponent<RectTransform>();
        // Starts collapsed so the first Open animates the panel from zero height.
        m_InfoViewRect.localScale = new Vector3(1.0f, 0.0f, 1.0f);
        m_OkBtn.SetPointerClickProc(OnPointerClick);
    }

    void OnPointerClick(GameObject obj, BaseEventData event_data)
    {
        // Only the open tween's completion clears m_IsScaleNow. Clicks are ignored during either
        // animation and after Close until the next Open finishes.
        if (m_IsScaleNow)
        {
            return;
        }
        Close();
    }
}
