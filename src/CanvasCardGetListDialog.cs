/*
 * Lays out several gained cards in a dialog that animates open and closed with the same scale and
 * fade tweens as the single-card dialog. SetCardListID creates one tile per entry and places the
 * tiles in one row of up to five, or two rows when there are more. It also sets each tile's new,
 * DB and already icons. Close destroys the tiles before shrinking, and m_ViewState tracks both
 * tweens for IsClosed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// カードゲット演出用
/// 複数表示
/// </summary>
public class CanvasCardGetListDialog : MonoBehaviour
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
  private const string BTN_NAME = "OKButton";

  [SerializeField]
  private Canvas m_Canvas;

  [SerializeField]
  private CanvasGroup m_CanvasGroup;

  [SerializeField]
  private RectTransform m_FadeRectTrans;

  [SerializeField]
  private RectTransform m_DetailRoot;

  public enum CARD_ROTATE_STATE
  {
    DEFAULT = 0,
    FIRST_HALF,   // 手前
    SECOND_HALF   // 奥
  }

  private VIEW_STATE m_ViewState;
  private bool m_IsFrontSide = true;
  private Color m_FadeColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);

  [SerializeField]
  private List<CanvasButton> m_CanvasButtonList;

  [SerializeField]
  private Text m_TextMessage;
  private System.Action m_OnPointerClick;
  private System.Action<bool> m_OnPointerClickIsYes;
  private System.Action<int> m_OnPointerClickIdx;

  [SerializeField]
  private GameObject m_MenuCardGetPrefab;
  List<GameObject> m_CardList = new List<GameObject>();
  private int m_ScanCardPadding = 20;


  public void SetCardListID(List<CardGetSystemInfo> cardget_info_list, Sprite[] sp)
  {
    m_CardList.Clear();
    // The first tile is created before the loop only to read the card width, then reused as
    // element 0.
    GameObject first = Object.Instantiate(m_MenuCardGetPrefab);
    CanvasCard canvas_card = first.GetComponent<CanvasCard>();
    int card_width = (int)canvas_card.m_CardImage.GetComponent<RectTransform>().sizeDelta.x;
    // padx is half the width of a full five-card row. With a 100-wide card, (500 + 4 × 20) / 2 =
    // 290.
    int padx = card_width * 5 + m_ScanCardPadding * 4;
    padx /= 2;
    Transform parent = this.transform;
    for(int i = 0, max = cardget_info_list.Count; i < max; ++i)
    {
      GameObject card;
      if(i == 0)
      {
        card = first;
      }
      else
      {
        card = Object.Instantiate(m_MenuCardGetPrefab);
      }
      m_CardList.Add(card);
      card.transform.SetParent(parent, false);

      float posx = 0.0f;
      float posy = 32.0f;
      // More than five entries split into two rows. Indices 0 to 4 go on the upper row at y 204,
      // and index 5 onward on the lower row at y -17, restarting from the first column.
      if(5 < cardget_info_list.Count)
      {
        if(4 < i)
        {
          posy = -17.0f;
          // Columns are centered on x 0. With width 100, index 5 gets 0 - 290 + 50 = -240 and
          // index 9 gets 480 - 290 + 50 = 240.
          posx = (i - 5) * (card_width + m_ScanCardPadding) - padx + card_width / 2;
        }
        else
        {
          posy = 204.0f;
          posx = i * (card_width + m_ScanCardPadding) - padx + card_width / 2;
        }
      }
      else
      {
        // Up to five cards share one row centered on x 0. For three cards of width 100, the step
        // is 120 and the offset 2 × 60, giving -120, 0 and 120. The halved step uses integer
        // division, so an odd step rounds down.
        posx = i * (card_width + m_ScanCardPadding) - (cardget_info_list.Count - 1) * ((card_width + m_ScanCardPadding) / 2);
      }
      card.transform.localPosition = new Vector3(posx, posy, 0f);
      var canvasCardGet = card.GetComponent<CanvasCardGet>();
      // Both icons are switched off first, so only the entry's own flags turn them back on,
      // whatever the prefab's defaults.
      canvasCardGet.SetEnableNewsIcon(false);
      canvasCardGet.SetEnableDBIcon(false);
      if(cardget_info_list[i].m_is_new)
      {
        canvasCardGet.SetEnableNewsIcon(true);
      }
      // An m_db_id of -1, or one at or beyond sp.Length, leaves the DB icon hidden.
      if(cardget_info_list[i].m_db_id != -1 && cardget_info_list[i].m_db_id < sp.Length)
      {
        canvasCardGet.SetDBSprite(sp[cardget_info_list[i].m_db_id]);
      }
      // Any scan message other than the empty string shows the already icon.
      if(cardget_info_list[i].m_scan_message != string.Empty)
      {
        canvasCardGet.SetEnableAlreadyIcon(true);
      }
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

  /// <summary>
  /// 閉じる
  /// </summary>
  public void Close(System.Action on_complete = null)
  {
    // Tiles are destroyed as closing starts, so they vanish before the shrink plays and the next
    // SetCardListID starts from an empty list.
    foreach(GameObject card in m_CardList)
    {
      Object.Destroy(card);
    }
    m_CardList.Clear();
    m_ViewState = VIEW_STATE.CLOSE;
    // Cancelling the running tween stops an earlier Open's completion from setting OPENED after
    // closing began.
    if(LeanTween.isTweening(m_DetailRoot.gameObject))
    {
      LeanTween.cancel(m_DetailRoot.gameObject);
    }
    LeanTween
      .scale(m_DetailRoot, new Vector3(0.0f, 0.0f, 1.0f), SCALE_TIME)
      .setEase(LeanTweenType.easeInQuart)
      .setOnComplete(() =>
        {
          m_ViewState = VIEW_STATE.CLOSED;
          m_CanvasGroup.interactable = false;
          m_CanvasGroup.blocksRaycasts = false;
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
    m_Canvas.overrideSorting = true;
    m_Canvas.sortingLayerName = sorting_layer_name;
  }

  public void SetOrderInLayer(int order_in_layer)
  {
    m_Canvas.overrideSorting = true;
    m_Canvas.sortingOrder = order_in_layer;
  }

  /// <summary>
  /// タッチ判定設定
  /// </summary>
  public void SetBlocksRaycasts(bool enable)
  {
    // Changes touch blocking without affecting the view state. The Close completion sets it false
    // again regardless.
    m_CanvasGroup.blocksRaycasts = enable;
  }

  public bool IsClosed()
  {
    return m_ViewState == VIEW_STATE.CLOSED;
  }

  private void OnPointerClick(GameObject obj, BaseEventData event_data)
  {
    if(obj.name.IndexOf(BTN_NAME) != -1)
    {
      if(m_OnPointerClick != null)
      {
        m_OnPointerClick();
      }
      // 下1桁を見て判定
      int idx;
      // The text left after removing BTN_NAME is parsed. "OKButton1" gives idx 1 and IsYes true,
      // while a bare "OKButton" fails to parse after the plain callback has already run.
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
    // Starts collapsed so Open scales up from nothing, and each listed button is wired to
    // OnPointerClick once.
    m_DetailRoot.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);

    if(m_CanvasButtonList != null)
    {
      for(int i = 0, max = m_CanvasButtonList.Count; i < max; ++i)
      {
        m_CanvasButtonList[i].m_EventBtn.SetPointerClickProc(OnPointerClick);
      }
    }
  }
}
