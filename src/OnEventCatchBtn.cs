/*
 * Forwards four pointer events on this object to callbacks set from outside, one per event. Each
 * handler passes the event data to its stored delegate and does nothing while none is set. Setting
 * a callback again replaces the old one, and null turns that event off.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

//各イベントに対して何らかの処理を行うだけのクラス
//汎用性をあげるためイベント処理はすべて引数に依存。他に持っていないため。
internal class OnEventCatchBtn : MonoBehaviour,IPointerDownHandler,IPointerExitHandler,IPointerClickHandler,IPointerUpHandler {

	/// <summary>
	/// Typed as UnityAction&lt;BaseEventData&gt;, so receivers must cast to PointerEventData for
	/// pointer details.
	/// </summary>
	private UnityAction<BaseEventData> m_PointerDown = null;
	private UnityAction<BaseEventData> m_PointerExit = null;
	private UnityAction<BaseEventData> m_PointerClick = null;
	private UnityAction<BaseEventData> m_PointerUp = null;

	public void SetPointerDown(UnityAction<BaseEventData> proc){m_PointerDown = proc;}
	public void SetPointerExit(UnityAction<BaseEventData> proc){m_PointerExit = proc;}
	public void SetPointerClick(UnityAction<BaseEventData> proc){m_PointerClick = proc;}
	public void SetPointerUp(UnityAction<BaseEventData> proc){m_PointerUp = proc;}

	public void OnPointerDown(PointerEventData event_data){
        if (m_PointerDown != null) { m_PointerDown(event_data); }
	}

	public void OnPointerExit(PointerEventData event_data){
        if (m_PointerExit != null) { m_PointerExit(event_data); }
	}

	public void OnPointerClick(PointerEventData event_data){
        if (m_PointerClick != null) { m_PointerClick(event_data); }
	}

	public void OnPointerUp(PointerEventData event_data){
        if (m_PointerUp != null) { m_PointerUp(event_data); }
	}

}
