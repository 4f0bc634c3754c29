/*
 * Wires click handling for a digital item card, where both m_ItemButton and a child named
 * ItemFrame under m_MenuDigitalItem carry an EventButton. Init adds that EventButton to ItemFrame.
 * SetClick and SetClickEvent then look it up with GetComponent, so Init must run before them.
 */
using UnityEngine;
using UnityEngine.UI;

/** 
* @file		CanvasDigitalItemEvent.cs
* @brief	デジタルアイテムイベント用共通スクリプト
* @date		2017-03-01
*/

public class CanvasDigitalItemEvent : CanvasCardEvent
{
	[SerializeField]
	public CanvasDummyButton	m_ItemButton;

	[SerializeField]
	public GameObject	m_MenuDigitalItem;
	[SerializeField]
	public CustomImage	m_ItemImage;

	[SerializeField]
	public CustomImage	m_GetIcon;
	[SerializeField]
	public CustomImage	m_SetIcon;
    [SerializeField]
	public CustomImage	m_LockIcon;

	public DigitalItemSystemInfo m_DigitalItemInfo	= new DigitalItemSystemInfo();


	/**
	 * @name　Init
	 * @brief 初期化
	 */
	public void Init( ) {

        // Transform.Find with a plain name searches only the direct children of m_MenuDigitalItem.
        Transform item_frame_trans = m_MenuDigitalItem.transform.Find("ItemFrame");
		EventButton item_frame_button = item_frame_trans.gameObject.AddComponent<EventButton>();
	}

	/**
	 * @name　SetClick
	 * @brief クリック使用可不可切り替え
	 */
	public void SetClick(bool onoff)
	{
        // The item button and the frame are enabled or disabled together.
        EventButton button_event            = m_ItemButton.GetComponent<EventButton>();
		button_event.SetEnable(onoff);

        Transform item_frame_trans              = m_MenuDigitalItem.transform.Find("ItemFrame");
        EventButton item_frame_button_event      = item_frame_trans.gameObject.GetComponent<EventButton>();
        item_frame_button_event.SetEnable(onoff);
	}


	public void	SetClickEvent( UnityEngine.Events.UnityAction<GameObject,UnityEngine.EventSystems.PointerEventData> proc )
	{

		// Each target is skipped when it is unassigned, so the same handler reaches whichever
		// parts exist.
		if(m_ItemButton != null)
		{
            EventButton button_event = m_ItemButton.GetComponent<EventButton>();
            button_event.SetPointerClickProc(proc);
		}


		if(m_MenuDigitalItem != null)
		{
            Transform item_frame_trans = m_MenuDigitalItem.transform.Find("ItemFrame");
            EventButton item_frame_button_event = item_frame_trans.gameObject.GetComponent<EventButton>();
			item_frame_button_event.SetPointerClickProc(proc);
		}
	}
}
