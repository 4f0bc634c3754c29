/*
 * Relays pointer and drag events that reach this object to the nearest handler of the same event
 * above it in the hierarchy. Each callback checks m_ThrowEventRoot, switchable through
 * SetThrowEventRootEnable, then calls ThrowEvent with its own handler interface. ThrowEvent looks
 * upward from the parent and runs the event on the first object that handles it, passing on the
 * same PointerEventData.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// スクロールBaseにStatusAreaが入っていたときにイベントを伝える
/// （StatusAreaにEventTrigger入れただけだと親まで受け取ってくれなかった）
/// </summary>
public class ThrowEventRoot : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	//! レイキャスト可否
	[SerializeField] private bool m_ThrowEventRoot = true;

	/// <summary>
	/// レイキャスト可否セット
	/// </summary>
	/// <param name="enable"> レイキャストできるかどうか</param>
	public void SetThrowEventRootEnable( bool enable )
	{
		m_ThrowEventRoot = enable;
	}

	public void OnPointerDown( PointerEventData event_data )
	{
		// With the switch off the event stops at this object; the same check guards each callback
		// below.
		if ( m_ThrowEventRoot )
		{
			ThrowEvent<IPointerDownHandler>( event_data );
		}
	}

	public void OnPointerExit( PointerEventData event_data )
	{
		if ( m_ThrowEventRoot )
		{
			ThrowEvent<IPointerExitHandler>( event_data );
		}
	}

	public void OnPointerUp( PointerEventData event_data )
	{
		if ( m_ThrowEventRoot )
		{
			ThrowEvent<IPointerUpHandler>( event_data );
		}
	}

	public void OnPointerClick( PointerEventData event_data )
	{
		if ( m_ThrowEventRoot )
		{
			ThrowEvent<IPointerClickHandler>( event_data );
		}
	}

	public void OnBeginDrag( PointerEventData event_data )
	{
		if ( m_ThrowEventRoot )
		{
			ThrowEvent<IBeginDragHandler>( event_data );
		}
	}

	public void OnEndDrag( PointerEventData event_data )
	{
		if ( m_ThrowEventRoot )
		{
			ThrowEvent<IEndDragHandler>( event_data );
		}
	}

	public void OnDrag( PointerEventData event_data )
	{
		if ( m_ThrowEventRoot )
		{
			ThrowEvent<IDragHandler>( event_data );
		}
	}

	//! IEventSystemHandlerを継承したイベントを親方向にたどって送信する
	private void ThrowEvent<T>( PointerEventData event_data )
		where T : IEventSystemHandler
	{
		// The search starts at the parent, so this object's own handlers are not invoked again.
		Transform parent = transform.parent;
		if ( parent == null )
		{
			// ルートまで到達したので終了
			return;
		}

		// GetEventHandler returns the nearest object from the parent upward that handles T, or
		// null if none does up to the root.
		GameObject child = ExecuteEvents.GetEventHandler<T>( parent.gameObject );
		if ( child == null )
		{
			// ルートまで到達したので終了
			return;
		}

		// EventDataは引数で渡ってくるので流用
		System.Type type = typeof( T );
		// ExecuteHierarchy needs the concrete EventFunction for each interface, so T is matched
		// against each one in turn; since child already handles T, the event runs on child itself.
		if ( type == typeof( IPointerDownHandler ) )
		{
			ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>( child, event_data, ExecuteEvents.pointerDownHandler );
		}
		else if ( type == typeof( IPointerExitHandler ) )
		{
			ExecuteEvents.ExecuteHierarchy<IPointerExitHandler>( child, event_data, ExecuteEvents.pointerExitHandler );
		}
		else if ( type == typeof( IPointerUpHandler ) )
		{
			ExecuteEvents.ExecuteHierarchy<IPointerUpHandler>( child, event_data, ExecuteEvents.pointerUpHandler );
		}
		else if ( type == typeof( IPointerClickHandler ) )
		{
			ExecuteEvents.ExecuteHierarchy<IPointerClickHandler>( child, event_data, ExecuteEvents.pointerClickHandler );
		}
		else if ( type == typeof( IBeginDragHandler ) )
		{
			ExecuteEvents.ExecuteHierarchy<IBeginDragHandler>( child, event_data, ExecuteEvents.beginDragHandler );
		}
		else if ( type == typeof( IDragHandler ) )
		{
			ExecuteEvents.ExecuteHierarchy<IDragHandler>( child, event_data, ExecuteEvents.dragHandler );
		}
		else if ( type == typeof( IEndDragHandler ) )
		{
			ExecuteEvents.ExecuteHierarchy<IEndDragHandler>( child, event_data, ExecuteEvents.endDragHandler );
		}
		else
		{
			// Any other interface is only logged; no event is sent.
			Debug.LogWarning( "Failed ThrowEventRoot !!!!! Event:" + typeof( T ).Name + " GameObject:" + child );
		}
	}
}
