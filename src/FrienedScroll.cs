/*
 * Displays the friend list through an InfiniteScroll that recycles item objects, each carrying
 * MenuFriendList and MenuDigitalItem components. Init registers OnSetupItem, which sizes the
 * content and wires each item's name button. It also registers OnUpdateItem, which fills an item
 * from the friend at its index and loads that friend's menu character image. Name presses reach
 * callers as a friend id string through the UnityEvent joined by SetNameButtonPressProc.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using LitJson;

public class FrienedScroll : UIBehaviour
{
	[SerializeField] public CustomScrollRect m_CustomScrollRect;
	[SerializeField] public InfiniteScroll m_InfiniteScroll;

	[SerializeField] private CardSpriteManager m_CardSpriteManager;

	[SerializeField] private bool m_LongPressEnable;

	[SerializeField] private FriendButtonPressEvent m_NameButtonPressEvent;

	private const int CACHE_SPRITE_MAX = 15;

	private List<FriendListInfo> m_FriendList = new List<FriendListInfo>();

	/// <summary>
	/// Init replaces this default; the content length and the range of visible indices both follow
	/// it.
	/// </summary>
	private int m_ItemMax = 40;

	private CanvasCard.SIZE_TYPE m_Size = CanvasCard.SIZE_TYPE.LIST_SINGLE;

	private bool m_LoadAsync = true;


	public void SetNameButtonPressProc(UnityEngine.Events.UnityAction<string> proc)
	{
		if (m_NameButtonPressEvent == null)
		{
			m_NameButtonPressEvent = new FriendButtonPressEvent();
		}

		m_NameButtonPressEvent.AddListener(proc);
	}

	public void Init(int data_num, CanvasCard.SIZE_TYPE size)
	{
		m_ItemMax = data_num;
		m_Size = size;

		m_InfiniteScroll.onSetupItem.AddListener(OnSetupItem);

		m_InfiniteScroll.onUpdateItem.AddListener(OnUpdateItem);

		m_InfiniteScroll.Init();
	}
	//========================================
	public void RefreshFriend(bool async_load = false)
	{
		bool temp = m_LoadAsync;
		m_LoadAsync = async_load;

		m_InfiniteScroll.RefreshAllItem();
		m_LoadAsync = temp;
	}

	/// <summary>
	/// Copies the caller's list into the scroll's own list, so the caller's lists keep their
	/// friends, and a later change to one shows only once it is set again.
	/// </summary>
	public void SetFriendInfoList(List<FriendListInfo> friend_list)
	{
		m_FriendList.Clear();
		// A null friend_list makes AddRange throw, so callers must pass a list.
		m_FriendList.AddRange(friend_list);
	}

	//========================================
	private void OnSetupItem()
	{
		m_LoadAsync = true;

		ContentSizeStretch();

		SetupFriend();
	}

	//========================================
	public void ContentSizeStretch()
	{
		RectTransform rect = m_InfiniteScroll.GetComponent<RectTransform>();
		Vector2 size = rect.sizeDelta;

		if (m_InfiniteScroll.direction == InfiniteScroll.Direction.Horizontal)
		{
			// One item per step here: 40 friends at an ItemScale of 100 give 4000 units of
			// content.
			size.x = m_InfiniteScroll.ItemScale * m_ItemMax;
		}
		else if (m_InfiniteScroll.direction == InfiniteScroll.Direction.Vertical)
		{
			size.y = m_InfiniteScroll.ItemScale * m_ItemMax;
		}

		rect.sizeDelta = size;
	}

	//========================================
	private void SetupFriend()
	{
		foreach (RectTransform item in m_InfiniteScroll.m_itemList)
		{
			item.anchorMin = new Vector2(0, 0);
			item.anchorMax = new Vector2(0, 1);
			item.pivot = new Vector2(0, 0.5f);

			MenuFriendList menu_friend = item.GetComponent<MenuFriendList>();
			menu_friend.SetNamePressProc(OnNameButtonPress);
		}
	}

	//========================================
	private void OnUpdateItem(int idx, GameObject go)
	{
		// The scroll may ask for indices past either end; those items are hidden.
		if (idx < 0 || idx >= m_ItemMax)
		{
			go.SetActive(false);
			return;
		}

		go.SetActive(true);

		string menu_char_id = string.Empty;
		FriendListInfo friend_info = null;

		// An index past the friend list, or a friend whose m_MenuCharId is an empty string, leaves
		// the item active without refilling its contents.
		if (m_FriendList != null && idx < m_FriendList.Count)
		{
			menu_char_id = m_FriendList[idx].m_MenuCharId;
			friend_info = m_FriendList[idx];
		}

		if (menu_char_id != string.Empty)
		{
			var menu_friend = go.GetComponent<MenuFriendList>();

			menu_friend.SetNameText(friend_info.m_UserName);
			menu_friend.SetFriendListInfo(friend_info);

			var digital_item = go.GetComponent<MenuDigitalItem>();
			// Sets the item's id to the friend's menu character, then loads its sprite. Once
			// loading finishes, it sizes the image for list display and positions it from the
			// small UV coordinates in DigitalItemMenuCharTable.
			digital_item.SetDigitalItemID(friend_info.m_MenuCharId, null);
			digital_item.LoadSprite(() => {
				digital_item.SetSize(MenuDigitalItem.SIZE_TYPE.LIST);
				M_menu_char m_menu_char = DigitalItemMenuCharTable.Get(friend_info.m_MenuCharId);
				digital_item.SetPosImageLeftUp(new Vector2(m_menu_char.small_uv_pos_x,m_menu_char.small_uv_pos_y));
			});
		}
	}

	//========================================
	private void OnNameButtonPress(string friend_id)
	{
		if (m_NameButtonPressEvent != null)
		{
			m_NameButtonPressEvent.Invoke(friend_id);
		}
	}

	//========================================
	// UnityEvent
	//========================================
	[System.Serializable]
	class FriendButtonPressEvent : UnityEngine.Events.UnityEvent<string>
	{

	}
}
