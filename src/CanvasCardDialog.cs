/*
 * Shows one card in a modal dialog that grows in from zero scale while a backdrop fades to a tint,
 * and shrinks back out on close. Callers set the card, message and fade color, then call Open and
 * later Close. m_ViewState moves from OPEN to OPENED and from CLOSE to CLOSED as each tween
 * finishes, and IsClosed reads it. In Awake, every button in m_CanvasButtonList is wired to one
 * click handler, which turns the button's name into the index passed to the registered callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// カード演出ダイアログ
/// </summary>
public class CanvasCardDialog : MonoBehaviour
{
  [System.Serializable]
  public enum VIEW_STATE
  {
    NONE = 0,
    OPEN,
    OPENED,
    CLOSE,
    CLOSED
  }

  private const float SCALE_TIME = 0.12f;
  private const string BTN_NAME = "DetailButton";

  [SerializeField]
  private CanvasCard m_Card;

  [SerializeField]
  private Canvas m_Canvas;

  [SerializeField]
  private CanvasGroup m_CanvasGroup;

  [SerializeField]
  private RectTransform m_FadeRectTrans;

  [SerializeField]
  private RectTransform m_DetailRoot;

  [SerializeField]
  private CanvasCard m_CanvasCard;

  public enum CARD_ROTATE_STATE
  {
    DEFAULT = 0,
    FIRST_HALF,   // 手前
    SECOND_HALF   // 奥
  }

  private VIEW_STATE m_ViewState;
  private string m_CardID;
  private bool m_IsFrontSide = true;
  /// <summary>
  /// Default backdrop tint is black at half opacity. SetFadeColor must run before Open to change
  /// it, and Close reuses its RGB while fading alpha to zero.
  /// </summary>
  private Color m_FadeColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
  private CARD_ROTATE_STATE m_CardRotateState;

  [SerializeField]
  private List<CanvasButton> m_CanvasButtonList;

  [SerializeField]
  private GameObject m_CanvasButtonPrefab;

  [SerializeField]
  private Text m_TextMessage;
  private System.Action m_OnPointerClick;
  private System.Action<bool> m_OnPointerClickIsYes;
  private System.Action<int> m_OnPointerClickIdx;

  [SerializeField]
  private Sprite m_CardLoadingSprite;

  public void SetCardID(string card_system_id)
  {
    M_card m_card = CardTable.Get(card_system_id);
    SetCard(m_card);
  }
  public void SetCard(M_card card)
  {
    if(card != null)
    {
      m_CardID = card.id;
      // The previous card's texture and sprite are unloaded before the placeholder is swapped in,
      // so repeated SetCard calls release the old art.
      if(m_CanvasCard.m_CardImage.sprite)
      {
        Resources.UnloadAsset(m_CanvasCard.m_CardImage.sprite.texture);
        Resources.UnloadAsset(m_CanvasCard.m_CardImage.sprite);
      }

      // The placeholder stays on screen until the async load calls back.
      m_CanvasCard.m_CardImage.sprite = m_CardLoadingSprite;
      CardSpriteManager.LoadAsync(
        card.id,
        (sprite) =>
        {
          // The load can finish after this dialog or its card has been destroyed, or after another
          // card was set, so the result is applied only while both objects still exist and the card
          // is still the current one.
          if(m_CanvasCard && m_CanvasCard.m_CardImage && m_CardID == card.id)
          {
            m_CanvasCard.m_CardImage.sprite = sprite;
          }
        },
        null);
    }
    else
    {
      Debug.LogWarning("Failed SetCard !!!!!");
      // With no card the id becomes "0". A load still pending for an earlier card then fails the
      // id check in its callback, unless that card's id is also "0".
      m_CardID = "0";
    }
  }

  public void SetMessageText(string msg)
  {
    m_TextMessage.text = msg;
  }

  public void SetFadeColor(Color color)
  {
    m_FadeColor = color;
  }

  public void Open()
  {
    m_ViewState = VIEW_STATE.OPEN;
    m_CanvasGroup.interactable = true;
    m_CanvasGroup.blocksRaycasts = true;
    m_CanvasGroup.alpha = 1.0f;

    // Cancelling the running tween first stops a Close still in progress from completing later and
    // marking the reopened dialog CLOSED with input disabled.
    if(LeanTween.isTweening(m_DetailRoot.gameObject))
    {
      LeanTween.cancel(m_DetailRoot.gameObject);
    }
    LeanTween
      .scale(m_DetailRoot, Vector3.one, SCALE_TIME)
      .setEase(LeanTweenType.easeOutQuart)
      .setOnComplete(() =>
        {
          m_ViewState = VIEW_STATE.OPENED;
        });

    if(LeanTween.isTweening(m_FadeRectTrans.gameObject))
    {
      LeanTween.cancel(m_FadeRectTrans.gameObject);
    }
    LeanTween.color(m_FadeRectTrans, m_FadeColor, SCALE_TIME);
  }

  public void Close(System.Action on_complete = null)
  {
    // IsClosed stays false from here until the shrink tween finishes, so a caller polling it waits
    // the full SCALE_TIME of 0.12 seconds.
    m_ViewState = VIEW_STATE.CLOSE;
    if(LeanTween.isTweening(m_DetailRoot.gameObject))
    {
      LeanTween.cancel(m_DetailRoot.gameObject);
    }
    LeanTween
      .scale(m_DetailRoot, new Vector3(0.0f, 0.0f, 1.0f), SCALE_TIME)
      .setEase(LeanTweenType.easeInQuart)
      .setOnComplete(() =>
        {
          // Input is turned off only once the dialog has fully shrunk. on_complete runs last,
          // after the group is hidden.
          m_ViewState = VIEW_STATE.CLOSED;
          m_CanvasGroup.interactable = false;
          m_CanvasGroup.blocksRaycasts = false;
          m_CanvasGroup.alpha = 0.0f;
          if(on_complete != null)
          {
            on_complete();
          }
        });

    if(LeanTween.isTweening(m_FadeRectTrans.gameObject))
    {
      LeanTween.cancel(m_FadeRectTrans.gameObject);
    }
    LeanTween.color(m_FadeRectTrans, new Color(m_FadeColor.r, m_FadeColor.g, m_FadeColor.b, 0.0f), SCALE_TIME);
  }

  public void SetSortingLayerName(string sorting_layer_name)
  {
    // overrideSorting lets this nested canvas use its own layer and order instead of the parent
    // canvas's sorting.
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
    return m_ViewState == VIEW_STATE.CLOSED;
  }

  private void OnPointerClick(GameObject obj, BaseEventData event_data)
  {
    // Only buttons whose name contains BTN_NAME are handled. Any other name just logs a warning.
    if(obj.name.IndexOf(BTN_NAME) != -1)
    {
      if(m_OnPointerClick != null)
      {
        // The plain callback fires before parsing, so it runs even when the name's suffix is not a
        // number.
        m_OnPointerClick();
      }
      // 下1桁を見て判定
      int idx;
      // The whole text left after removing BTN_NAME is parsed, not one digit. "DetailButton1"
      // gives 1 and IsYes true, "DetailButton0" gives false, and "DetailButton12" gives 12 and
      // false.
      if(int.TryParse(obj.name.Replace(BTN_NAME, string.Empty), out idx))
      {
        if(m_OnPointerClickIsYes != null)
        {
          m_OnPointerClickIsYes(idx == 1);
        }
        if(m_OnPointerClickIdx != null)
        {
          m_OnPointerClickIdx(idx);
        }
      }
      else
      {
        Debug.LogWarning("OnPointerClick name:" + obj.name);
      }
    }
    else
    {
      Debug.LogWarning("OnPointerClick name:" + obj.name);
    }
  }

  /// <summary>
  /// Each overload stores its own callback, so all three can be registered together, and setting
  /// one again replaces it.
  /// </summary>
  public void SetOnClickProc(System.Action proc)
  {
    m_OnPointerClick = proc;
  }

  public void SetOnClickProc(System.Action<bool> proc)
  {
    m_OnPointerClickIsYes = proc;
  }

  public void SetOnClickProc(System.Action<int> proc)
  {
    m_OnPointerClickIdx = proc;
  }

  private void Awake()
  {
    // Starts collapsed so the first Open scales up from nothing. z stays 1 so only x and y
    // animate.
    m_DetailRoot.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);

    if(m_CanvasButtonList != null)
    {
      for(int i = 0, max = m_CanvasButtonList.Count; i < max; ++i)
      {
        m_CanvasButtonList[i].m_EventBtn.SetPointerClickProc(OnPointerClick);
      }
    }
  }

  private void OnDestroy()
  {
    if(m_CanvasCard != null && m_CanvasCard.m_CardImage != null)
    {
      // Hands whatever sprite the card image holds back to CardSpriteManager when the dialog goes
      // away.
      CardSpriteManager.Unload(m_CanvasCard.m_CardImage.sprite);
    }
  }
}
