/*
 * Holds a gacha banner's type, image and index and lets the menu attach a click handler to the
 * banner's EventButtonScale; the event subclass adds a text window for the event period. If the
 * banner lacks that component, a warning is logged and no handler is set.
 */
using UnityEngine;

/***
 * @brief ガシャのボタンを管理するクラス
 */
class GachaSelectButton : MonoBehaviour {
	[System.Serializable]
	public class InspectorGACHA_TYPE : InspectorValue<GameDefine.GACHA_TYPE> { };
	[SerializeField]
	public InspectorGACHA_TYPE m_GachaType;
	[SerializeField]
	public CustomImage m_CustomImage;
	[SerializeField]
	GameObject m_GachaBunnerObj;
	[SerializeField]
	public int m_GachaIndex;
	public void SetGachaBunnerClickEvent( UnityEngine.Events.UnityAction<GameObject, UnityEngine.EventSystems.PointerEventData> proc )
	{
		EventButtonScale event_button = m_GachaBunnerObj.GetComponent<EventButtonScale>();
		if( event_button == null )
		{
			Debug.LogWarning( "SetGachaBunnerClickEvent is Failed !!!!!" );
			return;
		}

		event_button.SetPointerClickProc( proc );
	}
}

class GachaSelectButtonEvent : GachaSelectButton
{
	[SerializeField]
	private CanvasTextWindow m_GachaEventTime;

	public void SetTextEventTime(string text)
	{
		m_GachaEventTime.SetText(text);
	}
	public void SetActiveEventTime(bool flag)
	{
		m_GachaEventTime.gameObject.SetActive(flag);
	}
}
