/*
 * Adds press, long-press and drag handling to a card, on top of the click handling it inherits. A
 * press resets the moved flag and starts a timer that Update advances. After LONG_PRESS seconds
 * without movement, the long-press callback fires once. Dragging beyond a squared distance marks
 * the input as moved, which stops the long press and swallows the click. When m_ThrowEventRoot is
 * set, each event is first forwarded to the nearest handler above the card, so an ancestor can
 * react to the same gesture.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CanvasCardEvent : CanvasCard, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
  [SerializeField]
  private bool m_ThrowEventRoot;
  [SerializeField]
  private bool m_LongPressEnable;

  /// <summary>
  /// Squared threshold in converted screen units. A move of (20, 20) squares to 800 and is still a
  /// tap, while (21, 20) gives 841 and counts as moved.
  /// </summary>
  private const float PRESS_MOVE_SQR_RADIUS = 800.0f;
  /// <summary>
  /// Once true, it blocks both the long press and the click until the next pointer down resets it.
  /// </summary>
  private bool m_MoveInput = false;

  // input
  //--------------------------------------------------------
  /// <summary>
  /// ロングプレスをつかうか
  /// </summary>
  /// <param name="enable"></param>
  public void SetLongPressEnable(bool enable)
  {
    m_LongPressEnable = enable;
  }

  // ロングプレス開始秒数
  private const float LONG_PRESS = 0.8f;
  // プレス中か
  private bool m_PressNow;
  // プレスタイム計測
  private float m_PressTimer;
  // ロングプレス時のイベント
  private UnityAction<CanvasCardEvent> m_LongPressProc;
  // ロングプレスのイベント設定
  public void SetLongPressProc(UnityAction<CanvasCardEvent> proc)
  {
    m_LongPressProc = proc;
  }

  /// <summary>
  /// 移動状態として設定
  /// </summary>
  public void SetInputMove()
  {
    // Lets other code force the moved state, which suppresses the click and stops the long-press
    // timer until the next press.
    m_MoveInput = true;
  }

  /// <summary>
  /// 移動状態か
  /// </summary>
  public bool IsMoved()
  {
    return m_MoveInput;
  }


  //--------------------------------------------------
  // 選択
  //--------------------------------------------------
  public bool m_DragNow;
  private Vector2 m_DragStartPos;
  private UnityAction<CanvasCardEvent> m_BeginDragProc;
  private UnityAction<CanvasCardEvent> m_DragProc;
  private UnityAction<CanvasCardEvent> m_EndDragProc;

  /// <summary>
  /// 選択イベント設定
  /// </summary>
  public void SetBeginDragProc(UnityAction<CanvasCardEvent> proc)
  {
    m_BeginDragProc = proc;
  }

  public void SetDragProc(UnityAction<CanvasCardEvent> proc)
  {
    m_DragProc = proc;
  }

  /// <summary>
  /// 解除イベント設定
  /// </summary>
  public void SetEndDragProc(UnityAction<CanvasCardEvent> proc)
  {
    m_EndDragProc = proc;
  }

  /// <summary>
  /// 親に流します
  /// </summary>
  /// <param name="enable"></param>
  public void SetThrowEventRootEnable(bool enable)
  {
    m_ThrowEventRoot = enable;
  }

  public void OnPointerDown(PointerEventData event_data)
  {
    if(m_ThrowEventRoot)
    {
      ThrowEventRoot<IPointerDownHandler>(event_data);
    }
    m_PressNow = true;
    // Every new press starts as a tap with a fresh timer.
    m_MoveInput = false;
    // リセット
    m_PressTimer = 0;
  }

  public void OnPointerExit(PointerEventData event_data)
  {
    if(m_ThrowEventRoot)
    {
      ThrowEventRoot<IPointerExitHandler>(event_data);
    }
    // Leaving the card ends the press, so sliding off it cancels a pending long press.
    m_PressNow = false;
  }

  public void OnPointerUp(PointerEventData event_data)
  {
    if(m_ThrowEventRoot)
    {
      ThrowEventRoot<IPointerUpHandler>(event_data);
    }
    m_PressNow = false;
  }

  public override void OnPointerClick(PointerEventData event_data)
  {
    if(m_ThrowEventRoot)
    {
      ThrowEventRoot<IPointerClickHandler>(event_data);
    }

    // Clicks reach the base only for taps, so a drag past the threshold or SetInputMove swallows
    // them. A long press leaves the flag false, so the release click after it still passes
    // through.
    if(m_MoveInput == false)
    {
      base.OnPointerClick(event_data);
    }
  }

  public void OnBeginDrag(PointerEventData event_data)
  {
    if(m_ThrowEventRoot)
    {
      ThrowEventRoot<IBeginDragHandler>(event_data);
    }

    // Start and current positions both go through the same conversion, so OnDrag compares them in
    // one coordinate space.
    m_DragStartPos = Input.GetTouch(0).position;
    m_DragStartPos = CPositionConvert.ConvertRealToVirtualScreen(m_DragStartPos);

    m_DragNow = true;
    if(m_BeginDragProc != null)
    {
      m_BeginDragProc(this);
    }
  }

  public void OnEndDrag(PointerEventData event_data)
  {
    if(m_ThrowEventRoot)
    {
      ThrowEventRoot<IEndDragHandler>(event_data);
    }
    m_DragNow = false;
    if(m_EndDragProc != null)
    {
      m_EndDragProc(this);
    }
  }

  public void OnDrag(PointerEventData event_data)
  {
    if(m_ThrowEventRoot)
    {
      ThrowEventRoot<IDragHandler>(event_data);
    }
    // Distance is checked only until it is first exceeded. m_DragProc still runs on every drag
    // event.
    if(m_MoveInput == false)
    {
      Vector2 pos = Vector2.zero;
      pos = Input.GetTouch(0).position;
      pos = CPositionConvert.ConvertRealToVirtualScreen(pos);

      // 移動距離を計測
      if((m_DragStartPos - pos).sqrMagnitude > PRESS_MOVE_SQR_RADIUS)
      {
        UnityEngine.Debug.Log("<color=#ff00ff>ListInputMoved !! vec:" + (m_DragStartPos - pos) + "</color>");
        m_MoveInput = true;
      }
    }
    if(m_DragProc != null)
    {
      m_DragProc(this);
    }
  }

  /// <summary>
  /// 親に流します
  /// </summary>
  private void ThrowEventRoot<T>(PointerEventData event_data)
    where T : IEventSystemHandler
  {
    // Lookup starts at the parent because GetEventHandler on this object would find this component
    // itself, and the event would never leave the card.
    Transform parent = transform.parent;
    if(parent == null)
    {
      // 親いないです
      return;
    }

    // GetEventHandler returns the nearest object at or above the parent that handles T.
    // ExecuteHierarchy then runs from there upward.
    var DragExcGO = ExecuteEvents.GetEventHandler<T>(parent.gameObject);
    if(DragExcGO == null)
    {
      // 親にイベント登録してません
      return;
    }

    var type = typeof(T);
    // ExecuteEvents needs the matching event function for each interface, so the generic type is
    // mapped by hand. A type outside these seven only logs a warning.
    if(type == typeof(IPointerDownHandler))
    {
      ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(DragExcGO, event_data, ExecuteEvents.pointerDownHandler);
    }
    else if(type == typeof(IPointerExitHandler))
    {
      ExecuteEvents.ExecuteHierarchy<IPointerExitHandler>(DragExcGO, event_data, ExecuteEvents.pointerExitHandler);
    }
    else if(type == typeof(IPointerUpHandler))
    {
      ExecuteEvents.ExecuteHierarchy<IPointerUpHandler>(DragExcGO, event_data, ExecuteEvents.pointerUpHandler);
    }
    else if(type == typeof(IPointerClickHandler))
    {
      ExecuteEvents.ExecuteHierarchy<IPointerClickHandler>(DragExcGO, event_data, ExecuteEvents.pointerClickHandler);
    }
    else if(type == typeof(IBeginDragHandler))
    {
      ExecuteEvents.ExecuteHierarchy<IBeginDragHandler>(DragExcGO, event_data, ExecuteEvents.beginDragHandler);
    }
    else if(type == typeof(IDragHandler))
    {
      ExecuteEvents.ExecuteHierarchy<IDragHandler>(DragExcGO, event_data, ExecuteEvents.dragHandler);
    }
    else if(type == typeof(IEndDragHandler))
    {
      ExecuteEvents.ExecuteHierarchy<IEndDragHandler>(DragExcGO, event_data, ExecuteEvents.endDragHandler);
    }
    else
    {
      UnityEngine.Debug.LogWarning("Failed ThrowEventRoot !!!!! Event:" + typeof(T).Name + " GameObject:" + DragExcGO ?? "null EventData:" + event_data);
    }
  }

  // Update is called once per frame
  void Update()
  {
    // The timer advances only while long press is enabled, the pointer is down and the input has
    // not moved.
    if(m_LongPressEnable && m_PressNow && !m_MoveInput)
    {
      m_PressTimer += Time.deltaTime;
      if(m_PressTimer >= LONG_PRESS)
      {
        // Clearing m_PressNow makes the callback fire once per press. The timer is not touched
        // again until OnPointerDown resets it.
        m_PressNow = false;
        m_MoveInput = false;
        if(m_LongPressProc != null)
        {
          m_LongPressProc(this);
        }
      }
    }
  }
}
