/*
 * A Selectable-based button that runs click callbacks, plays a sound effect and forwards pointer
 * and drag events to an ancestor handler. Pointer callbacks first check IsEnable(), then may
 * forward the same event through ThrowEvent, then pass press, release and click to the virtual
 * OnPressProc, OnReleaseProc and OnClickProc hooks that subclasses override. Drag callbacks
 * measure how far the pointer has moved since the drag began. Once that distance passes the
 * squared threshold, m_IsDraged cancels the click until the next press clears it. Awake fills
 * m_ThrowEventDic, which decides which event types are forwarded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections.Generic;
using System;

/// <summary> ポインタークリックイベント </summary>
[Serializable]
public class PointerClickProc : UnityEvent {};

/// <summary> ポインタークリックイベント</summary>
[Serializable]
public class PointerClickProcObjectEventData : UnityEvent<GameObject, PointerEventData> {};


/// <summary> ボタンイベント管理クラス </summary>
public class EventButton	: Selectable
							, IPointerClickHandler
							, IBeginDragHandler
							, IDragHandler
							, IEndDragHandler
{
	#region 定数
	//--------------------------------------------------------------------------
	//! @brief 定数
	//--------------------------------------------------------------------------
	/// <summary> 色設定の乗算用定数 </summary>
	protected const float COLOR_TINT_DEFAULT_COLOR_MULTIPLIER = 2.0f;
	/// <summary> 色設定の非アクティブ色定数 </summary>
	protected static readonly Color COLOR_TINT_DEFAULT_DISABLE_COLOR = new Color(60.0f/255.0f, 60.0f/255.0f, 60.0f/255.0f, 255.0f/255.0f);
	/// <summary> 色設定のハイライト色定数 </summary>
	protected static readonly Color COLOR_TINT_DEFAULT_HIGHLIGHTED_COLOR = new Color(128.0f/255.0f, 128.0f/255.0f, 128.0f/255.0f, 255.0f/255.0f);
	/// <summary> 色設定の通常色定数 </summary>
	protected static readonly Color COLOR_TINT_DEFAULT_NORMAL_COLOR = new Color(128.0f / 255.0f, 128.0f / 255.0f, 128.0f / 255.0f, 255.0f / 255.0f);
	/// <summary> 色設定の押下されている時の色定数 </summary>
	protected static readonly Color COLOR_TINT_DEFAULT_PRESSED_COLOR = new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f, 255.0f/255.0f);
	#endregion

	#region メンバ変数
	//--------------------------------------------------------------------------
	//! @brief メンバ変数
	//--------------------------------------------------------------------------
	/// <summary> クリック時のイベント </summary>
	[SerializeField]
	protected PointerClickProc				m_PointerClickProc;
	/// <summary> クリック時のイベント </summary>
	[SerializeField]
	protected PointerClickProcObjectEventData m_PointerClickProcObjEventData;
	/// <summary> ボタン有効状態 </summary>
	[SerializeField]
	protected bool							m_IsEnable;
	/// <summary> ボタンSE 1回再生フラグ </summary>
	protected bool							m_IsNotPlayOnceSE;
	/// <summary> 選択可能ボタンのSE </summary>
	[SerializeField]
	protected BTN_SE						m_SE;

	/// <summary>
	/// Chooses the sound name that GetSEName returns.
	/// </summary>
	public enum BTN_SE
	{
		DECIDE,
		CANCEL,
	}

	/// <summary> SE再生有効フラグ </summary>
	[SerializeField]
	protected bool							m_IsEnableSE = true;
	/// <summary> ボタンの標準味付け使用フラグ </summary>
	[SerializeField]
	protected bool							m_UseDefaultColorBlock = true;
	/// <summary> ドラッグ開始位置 </summary>
	private Vector2							m_DragStartPos;
	/// <summary> ドラッグしたとみなすキャンセルフラグ </summary>
	[SerializeField]
	public bool					 			m_IsDragedCancel = true;
	/// <summary> ドラッグしたとみなす基準値 </summary>
	protected float							m_DragCheckMagnitudeSQR = 20 * 20;
	/// <summary> ドラッグしたかフラグ </summary>
	private bool							m_IsDraged;
	/// <summary> ドラッグイベントを伝播させるかフラグ </summary>
	[SerializeField]
	public bool								m_IsThroughDragEvent = true;
	/// <summary> 伝播させるゲームオブジェクト(指定無しの場合親オブジェクトをルートとし順次取得。IsThroughDragEvemtがOnかつDebugSceneからnewした場合に使用) </summary>
	[SerializeField]
	protected GameObject					m_TargetDragEventThrow;

	/// <summary> 伝播するイベント名リスト(デフォルト用) </summary>
	[SerializeField]
	protected List<string>					m_ThrowEventDefalt = new List<string>();

	/// <summary> 伝播するイベント名辞書 </summary>
	protected Dictionary<string, bool>		m_ThrowEventDic = new Dictionary<string, bool>();
	#endregion

	#region 共通メソッド
	//--------------------------------------------------------------------------
	//! @brief 共通メソッド
	//--------------------------------------------------------------------------
	/// <summary>
	/// クリック時の処理の追加.
	/// </summary>
	public void SetPointerClickProc(UnityAction proc)
	{
		// The event is created on first use when the field is null. Each call appends another
		// listener, so adding the same action twice makes it run twice per click.
		if (m_PointerClickProc == null)
		{
			m_PointerClickProc = new PointerClickProc();
		}
		m_PointerClickProc.AddListener(proc);
	}

	/// <summary>
	/// クリック時の処理の追加.
	/// </summary>
	public void SetPointerClickProc(UnityAction<GameObject, PointerEventData> proc)
	{
		// Created lazily in the same way as the parameterless overload. These listeners receive
		// this button's GameObject and the click's event data.
		if (m_PointerClickProcObjEventData == null)
		{
			m_PointerClickProcObjEventData = new PointerClickProcObjectEventData();
		}
		m_PointerClickProcObjEventData.AddListener(proc);
	}

	/// <summary>
	/// 有効状態の設定.
	/// </summary>
	public void SetEnable(bool enable)
	{
		// Only this flag changes. IsEnable() also needs the component to be active and
		// interactable, so enabling here does not undo interactable = false.
		m_IsEnable = enable;
		if (!enable)
		{
			// If the button is held, the release hook runs now, because later pointer callbacks
			// return early once IsEnable() is false and would never reach it.
			if (currentSelectionState == SelectionState.Pressed)
			{
				OnReleaseProc();
			}
		}
	}

	/// <summary>
	/// 有効状態の取得.
	/// </summary>
	public bool IsEnable()
	{
		// All three conditions must hold. Every pointer callback and click path checks this before
		// doing anything.
		return m_IsEnable && IsActive() && IsInteractable();
	}

	/// <summary>
	/// このタイミングでの再生を不許可にする.
	/// </summary>
	public void SetNotPlayOnceSE()
	{
		// Turns off the sound for the next accepted click only. OnClickProc clears the flag after
		// that click.
		m_IsNotPlayOnceSE = true;
	}

	/// <summary>
	/// ドラッグしたと判定する距離の設定。
	/// </summary>
	public void SetDragCheckMagnitudeSQR(float mag_sqr)
	{
		// This is compared against a squared distance, so pass the threshold squared: a 30-unit
		// threshold is 900, and the default 20 * 20 is 400.
		m_DragCheckMagnitudeSQR = mag_sqr;
	}

	/// <summary>
	/// 伝播するイベントフラグの設定
	/// </summary>
	public void SetThrowEventFlag( Type event_handler, bool flag )
	{
		// Keys are the interface's simple name; for example, typeof(IDragHandler) gives
		// "IDragHandler", which matches the key ThrowEvent builds from its type argument.
		m_ThrowEventDic[ event_handler.Name ] = flag;
	}

	/// <summary>
	/// 伝播するイベントフラグの設定
	/// </summary>
	public void SetThrowEventFlag( string event_name, bool flag )
	{
		// Must be that same simple name. Any other string is stored but never matched by
		// ThrowEvent.
		m_ThrowEventDic[ event_name ] = flag;
	}
	/// <summary>
	/// ドラッグイベントターゲット情報の設定。
	/// Debugシーンからnewした場合、親オブジェクトが無いため、
	/// ターゲットを別途指定する必要がある
	/// </summary>
	public void SetTargetDragEventThrow( GameObject go )
	{
		// When this is not null, ThrowEvent uses it directly instead of searching from the parent.
		m_TargetDragEventThrow = go;
	}
	#endregion

	#region Unity提供メソッド
	//--------------------------------------------------------------------------
	//! @brief Unity提供イベント
	//--------------------------------------------------------------------------
	/// <summary>
	/// アタッチ初期化.
	/// </summary>
	protected override void Awake()
	{
		// base.Awake runs first. After that, m_IsEnable is set to true whatever value was
		// serialized.
		base.Awake();
		m_IsEnable = true;
		//標準の色味設定を使用する場合
		if (m_UseDefaultColorBlock)
		{
			//色設定のインスタンスを取得
			ColorBlock _color_block = colors;
			//色設定を定義
			_color_block.colorMultiplier = COLOR_TINT_DEFAULT_COLOR_MULTIPLIER;
			// With a multiplier of 2, normal and highlighted at 128/255 give about 1.0, pressed at
			// 200/255 gives more than 1, and disabled at 60/255 gives about 0.47.
			_color_block.disabledColor = COLOR_TINT_DEFAULT_DISABLE_COLOR;
			_color_block.highlightedColor = COLOR_TINT_DEFAULT_HIGHLIGHTED_COLOR;
			_color_block.normalColor = COLOR_TINT_DEFAULT_NORMAL_COLOR;
			_color_block.pressedColor = COLOR_TINT_DEFAULT_PRESSED_COLOR;
			//色設定のインスタンスを設定
			colors = _color_block;
		}
		// Drag events are forwarded by default. Pointer down, up, enter, exit and click are
		// forwarded only if their interface names are in m_ThrowEventDefalt or are enabled later.
		SetThrowEventFlag( typeof(IBeginDragHandler),	true );
		SetThrowEventFlag( typeof(IEndDragHandler),		true );
		SetThrowEventFlag( typeof(IDragHandler),		true );
		for( int i = 0; i < m_ThrowEventDefalt.Count; ++i )
		{
			// Entries must be simple interface names such as "IPointerClickHandler".
			SetThrowEventFlag( m_ThrowEventDefalt[i],	true );
		}
	}

	/// <summary>
	/// インタラクション情報取得(押下).
	/// </summary>
	public override void OnPointerDown(PointerEventData event_data)
	{
		// The base call updates the selection state first, so the Pressed check below sees this
		// press.
		base.OnPointerDown(event_data);
		if ( !IsEnable() )
		{
			return;
		}
		if( m_IsThroughDragEvent )
		{
			ThrowEvent<IPointerDownHandler>( event_data );
		}
		// A new press clears the drag flag left from the previous gesture, so a drag cancels only
		// the click of the gesture it happened in.
		if (currentSelectionState == SelectionState.Pressed)
		{
			if( m_IsDragedCancel && m_IsDraged )
			{
				m_IsDraged = false;
			}
			OnPressProc( event_data );
		}
	}

	/// <summary>
	/// インタラクション情報取得(リリース).
	/// </summary>
	public override void OnPointerUp(PointerEventData event_data)
	{
		base.OnPointerUp(event_data);
		if ( !IsEnable() )
		{
			return;
		}
		if( m_IsThroughDragEvent )
		{
			ThrowEvent<IPointerUpHandler>( event_data );
		}
	}

	/// <summary>
	/// インタラクション情報取得(入る).
	/// </summary>
	public override void OnPointerEnter(PointerEventData event_data)
	{
		base.OnPointerEnter(event_data);
		if ( !IsEnable() )
		{
			return;
		}
		if( m_IsThroughDragEvent )
		{
			ThrowEvent<IPointerEnterHandler>( event_data );
		}
		// Moving back onto the button while it is still held runs the press hook again, which
		// pairs with OnPointerExit releasing it.
		if (currentSelectionState == SelectionState.Pressed)
		{
			OnPressProc(event_data);
		}
	}

	/// <summary>
	/// インタラクション情報取得(出る).
	/// </summary>
	public override void OnPointerExit(PointerEventData event_data)
	{
		base.OnPointerExit(event_data);
		if ( !IsEnable() )
		{
			return;
		}
		if( m_IsThroughDragEvent )
		{
			ThrowEvent<IPointerExitHandler>( event_data );
		}
		// Runs on every exit, held or not.
		OnReleaseProc();
	}

	/// <summary>
	/// インタラクション情報取得(クリック).
	/// \note 継承先で使用するメソッドのため強制的に publicしている
	/// </summary>
	public virtual void OnPointerClick(PointerEventData event_data)
	{
		// Selectable has no click handler, so there is no base call. Subclasses override this
		// method and call it.
		if ( !IsEnable() )
		{
			return;
		}
		if( m_IsThroughDragEvent )
		{
			ThrowEvent<IPointerClickHandler>( event_data );
		}
		// Forwarding happens before local click handling, so an ancestor receives the click even
		// when a drag makes OnClickProc ignore it.
		OnClickProc(event_data);
	}

	/// <summary>
	/// インタラクション情報取得(ドラッグ開始).
	/// </summary>
	public void OnBeginDrag(PointerEventData event_data)
	{
		// Drag callbacks do not check IsEnable(), so forwarding and drag tracking continue on a
		// disabled button.
		if( m_IsThroughDragEvent )
		{
			ThrowEvent<IBeginDragHandler>( event_data );
		}
		// With drag cancel off, no start position is recorded and m_IsDraged never changes.
		if( !m_IsDragedCancel )
		{
			return;
		}
		// The position comes from the first touch, or from event_data when there is none, then is
		// converted so it shares units with the drag threshold.
		m_DragStartPos = Input.touchCount > 0 ? Input.GetTouch(0).position : event_data.position;
		m_DragStartPos = CPositionConvert.ConvertRealToVirtualScreen( m_DragStartPos );
	}

	/// <summary>
	/// インタラクション情報取得(ドラッグ終了).
	/// </summary>
	public void OnEndDrag(PointerEventData event_data)
	{
		if( m_IsThroughDragEvent )
		{
			ThrowEvent<IEndDragHandler>( event_data );
		}
	}

	/// <summary>
	/// インタラクション情報取得(ドラッグ中).
	/// </summary>
	public void OnDrag(PointerEventData event_data)
	{
		if( m_IsThroughDragEvent )
		{
			ThrowEvent<IDragHandler>( event_data );
		}
		if( !m_IsDragedCancel )
		{
			return;
		}
		Vector2 _drag_pos = Vector2.zero;
		_drag_pos = Input.touchCount > 0 ? Input.GetTouch(0).position : event_data.position;
		_drag_pos = CPositionConvert.ConvertRealToVirtualScreen( _drag_pos );
		// Only the change to true is checked; moving back near the start does not clear the flag.
		// Example: a start of (100,100) and a current point of (112,116) give 144 + 256 = 400 >=
		// 400, so the pointer counts as dragged.
		if( !m_IsDraged )
		{
			Vector2 _target = _drag_pos - m_DragStartPos;
			m_IsDraged = (_target.sqrMagnitude >= m_DragCheckMagnitudeSQR);
		}
	}

	/// <summary> イベント伝播 </summary>
	void ThrowEvent<T>( PointerEventData event_data ) where T : UnityEngine.EventSystems.IEventSystemHandler
	{
		// The name of T, for example "IPointerUpHandler". A missing key counts as disabled.
		string key = typeof(T).Name;
		if( !m_ThrowEventDic.ContainsKey( key) || m_ThrowEventDic[key] == false )
		{
			return;
		}
		GameObject target = null;
		// ターゲットを別途指定されている場合はその対象を、そうでない場合は親を指定
		// (Debugシーンからnewした場合、親オブジェクトをルートとして渡すハンドラが得られない為)
		if( m_TargetDragEventThrow == null )
		{
			// The search starts at the parent, not this object, so the event is not sent back to
			// this button.
			Transform parent = transform.parent;
			if( parent == null )
			{
				return;
			}
			// GetEventHandler walks up from the parent to the first object with a T handler. If
			// none is found, nothing is forwarded.
			target = ExecuteEvents.GetEventHandler<T>( parent.gameObject );
			if( target == null )
			{
				return;
			}
		}
		else
		{
			target = m_TargetDragEventThrow;
		}

		// ExecuteHierarchy needs the matching static delegate, so each supported interface is
		// mapped by hand. It starts at target and goes upward until an object handles the event.
		Type type = typeof(T);
		if( type == typeof( IPointerDownHandler ) )
		{
			ExecuteEvents.ExecuteHierarchy( target, event_data, ExecuteEvents.pointerDownHandler );
		}
		else if( type == typeof( IPointerEnterHandler ) )
		{
			ExecuteEvents.ExecuteHierarchy( target, event_data, ExecuteEvents.pointerEnterHandler );
		}
		else if( type == typeof( IPointerExitHandler ) )
		{
			ExecuteEvents.ExecuteHierarchy( target, event_data, ExecuteEvents.pointerExitHandler );
		}
		else if( type == typeof( IPointerUpHandler ) )
		{
			ExecuteEvents.ExecuteHierarchy( target, event_data, ExecuteEvents.pointerUpHandler );
		}
		else if( type == typeof( IPointerClickHandler ) )
		{
			ExecuteEvents.ExecuteHierarchy( target, event_data, ExecuteEvents.pointerClickHandler );
		}
		else if( type == typeof( IBeginDragHandler ) )
		{
			ExecuteEvents.ExecuteHierarchy( target, event_data, ExecuteEvents.beginDragHandler );
		}
		else if( type == typeof( IDragHandler ) )
		{
			ExecuteEvents.ExecuteHierarchy( target, event_data, ExecuteEvents.dragHandler );
		}
		else if( type == typeof( IEndDragHandler ) )
		{
			ExecuteEvents.ExecuteHierarchy( target, event_data, ExecuteEvents.endDragHandler );
		}
		else
		{
			Debug.LogWarning( "Failed ThrowEventRoot !!!!! Event:" + typeof(T).Name + " GameObject:" + target );
		}
	}
	#endregion


	#region 独自のメソッド
	//--------------------------------------------------------------------------
	//! @brief 独自のメソッド
	//--------------------------------------------------------------------------
	/// <summary>
	/// プレス入力時のコールバック.
	/// </summary>
	protected virtual void OnPressProc(PointerEventData event_data)
	{
	}

	/// <summary>
	/// リリース時のコールバック.
	/// </summary>
	protected virtual void OnReleaseProc()
	{
	}

	/// <summary>
	/// クリック入力時のコールバック.
	/// </summary>
	protected virtual void OnClickProc(PointerEventData event_data)
	{
		//ドラッグ中ならクリックを無視
		if( m_IsDragedCancel && m_IsDraged )
		{
			// A drag in this gesture skips the callbacks, the sound and the clearing of
			// m_IsNotPlayOnceSE, so a pending suppression carries over to the next click.
			return;
		}
		if (m_PointerClickProc != null)
		{
			// The parameterless event runs before the one that receives the GameObject and event
			// data.
			m_PointerClickProc.Invoke();
		}
		if (m_PointerClickProcObjEventData != null)
		{
			m_PointerClickProcObjEventData.Invoke(gameObject, event_data);
		}

		// m_IsEnableSE turns off the sound for every click, while m_IsNotPlayOnceSE turns it off
		// for this click only.
		if (!m_IsNotPlayOnceSE && m_IsEnableSE)
		{
			string _se_name = GetSEName();
			DSM.Play("SE", _se_name);
		}
		if (m_IsNotPlayOnceSE)
		{
			m_IsNotPlayOnceSE = false;
		}
	}

	/// <summary>
	/// SEの名前取得.
	/// </summary>
	protected virtual string GetSEName()
	{
		// Any value not handled here logs a warning and returns the fallback name.
		switch (m_SE)
		{
			case BTN_SE.DECIDE:
				return "13_decide";
			case BTN_SE.CANCEL:
				return "14_cancel";
		}
		Debug.LogWarning("Failed GetSEName !!!!!!");
		return "19_error";
	}
	#endregion
}
