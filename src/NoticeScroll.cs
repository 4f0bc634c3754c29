/*
 * Drives a recycled scrolling list of notices. Init records the item count and size, hooks
 * OnSetupItem and OnUpdateItem into the InfiniteScroll, and hands it the item prefab before
 * initializing it. SetFriendInfoList copies the caller's notices into a private list, which
 * OnUpdateItem reads by index whenever a slot comes into view. Each visible item is filled either
 * as an official notice (subject and new icon) or, when the item has no message text, as a friend
 * entry (name, request-type image and character icon). Item button presses are passed on through
 * m_ButtonPressEvent to listeners added with SetLongPressProc.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System;

using UnityEngine.EventSystems;

//----------------------------------------------
// お知らせ表示用スクロール
//----------------------------------------------
public class NoticeScroll : UIBehaviour {

	[SerializeField]
	public CustomScrollRect m_CustomScrollRect;
	[SerializeField]
	public InfiniteScroll m_InfiniteScroll;
	[SerializeField]
	private CardSpriteManager m_CardSpriteManager;
	[SerializeField]
	private bool m_LongPressEnable;
	[SerializeField]
	private ButtonPressEvent m_ButtonPressEvent;
	
	/// <summary>
	/// Filled only by SetFriendInfoList; its indices line up with the slot indices that
	/// OnUpdateItem receives.
	/// </summary>
	List<NoticeInfo> m_NoticeList		= new List<NoticeInfo>();	// お知らせリスト.

	/// <summary>
	/// Number of scroll slots; both the content length and the visible index range in OnUpdateItem
	/// use it, and it can exceed the notice count.
	/// </summary>
	int m_ItemMax								= 40;
	CanvasCard.SIZE_TYPE m_Size					= CanvasCard.SIZE_TYPE.LIST_SINGLE;
	const int CACHE_SPRITE_MAX					= 15;
	/// <summary>
	/// RefreshNotice overrides this only while RefreshAllItem runs and then restores it;
	/// OnSetupItem sets it back to true.
	/// </summary>
	bool m_LoadAsync							= true;	// 非同期ロードするか.

	[Serializable]
	private class ButtonPressEvent : UnityEvent<NoticeInfo> { } // ボタン押下時の情報用
	
	// 長押し時の処理を登録する（登録しないと無効）
	public void SetLongPressProc( UnityAction<NoticeInfo> proc ) {
		// Creates the event on first use, so listeners can be added even when none was assigned in
		// the inspector.
		if( m_ButtonPressEvent == null ) {
			m_ButtonPressEvent = new ButtonPressEvent();
		}
		m_ButtonPressEvent.AddListener( proc );
	}

	// スクロール初期化.
	public void Init( int data_num, CanvasCard.SIZE_TYPE size, GameObject item )  {
		// アイテム数と大きさを渡す
		m_ItemMax = data_num;
		m_Size = size;
		// コールバックの設定
		m_InfiniteScroll.onSetupItem.AddListener( OnSetupItem );
		m_InfiniteScroll.onUpdateItem.AddListener( OnUpdateItem );
		// プレハブを渡す
		m_InfiniteScroll.SetItemPrefab( item );
		// 初期化処理
		m_InfiniteScroll.Init();
	}

	// お知らせ情報更新
	public void RefreshNotice( bool async_load = false ) {
		// Saves and restores the flag, so the requested mode applies only to the items refreshed
		// inside this call.
		bool old = m_LoadAsync;
		m_LoadAsync = async_load;
		m_InfiniteScroll.RefreshAllItem();
		m_LoadAsync = old;
	}

	/// <summary>
	/// Clears first, so a null argument leaves the list empty; elements are copied, so later
	/// changes to the caller's list are not seen here.
	/// </summary>
	public void SetFriendInfoList(List<NoticeInfo> notice_list ) {
		m_NoticeList.Clear();
		if( notice_list == null ) {
			return;
		}
		foreach( NoticeInfo notice_info in notice_list ) {
			m_NoticeList.Add( notice_info );
		}
	}

	// アイテム設定前に呼ばれるコールバック
	private void OnSetupItem() {
		m_LoadAsync = true;
		// サイズから相対的な大きさを指定する
		ContentSizeStretch();
		// お知らせ情報設定
		SetupNotice();
	}

	/// <summary>
	/// Content length is item extent times slot count along the scroll axis; for example, an
	/// ItemScale of 120 with 40 items gives 4800, while the other axis keeps its current sizeDelta.
	/// </summary>
	public void ContentSizeStretch() {
		RectTransform rect = m_InfiniteScroll.GetComponent<RectTransform>();
		Vector2 size = rect.sizeDelta;
		if( m_InfiniteScroll.direction == InfiniteScroll.Direction.Horizontal ) {
			// 横方向に対するサイズの取得
			size.x = m_InfiniteScroll.ItemScale * m_ItemMax; 
		}
		else if( m_InfiniteScroll.direction == InfiniteScroll.Direction.Vertical ) {
			// 縦方向に対するサイズの取得
			size.y = m_InfiniteScroll.ItemScale * m_ItemMax;
		}
		rect.sizeDelta = size;
	}

	// お知らせ情報を設定
	private void SetupNotice() {
		// お知らせの情報を各アイテムにつける表示用の準備
		foreach (RectTransform child in m_InfiniteScroll.m_itemList) {
			// Anchors each item to the left edge and stretches it vertically, with its pivot at
			// the left middle, so items are placed by their left side.
			child.anchorMin = new Vector2(0f, 0f);
			child.anchorMax = new Vector2(0f, 1f);
			child.pivot = new Vector2(0f, 0.5f);
			
			// Every item prefab must carry MenuNoticeList; the press handler and the button label
			// are set once here, not on every update.
			MenuNoticeList item = child.GetComponent<MenuNoticeList>();
			item.SetNamePressProc( OnButtonPress );
			item.SetNameButtonText( StringTable.Instance.GetText("word_open") );
		}
	}
	
	// アイテム更新時に呼ばれるコールバック（目の前に表示するような時に呼ばれる）
	private void OnUpdateItem(int idx, GameObject go) {
		// Slots outside 0 to m_ItemMax-1 are hidden instead of filled.
		if( idx < 0 || idx >= m_ItemMax ) {
			// 範囲外なら非表示
			go.SetActive( false );
			return;
		}

		// 表示する
		go.SetActive( true );
		
		// お知らせ情報を取得
		NoticeInfo notice_info = null;
		// A slot inside m_ItemMax but past the end of the list stays active and keeps whatever it
		// showed before.
		if( m_NoticeList != null && idx < m_NoticeList.Count ) {
			notice_info = m_NoticeList[idx];

			MenuNoticeList notice_list = go.GetComponent<MenuNoticeList>();
			notice_list.SetNoticeListInfo( notice_info );

			// オフィシャルお知らせかそれとも交換システム
			if( notice_list.m_MsgText != null ) {
				notice_list.m_SubjectText.text = StringTable.Instance.GetText("menu_infomation_admin");	// 運営からのお知らせ
				notice_list.m_MsgText.text = notice_info.m_Subject;
				notice_list.m_NewIcon.enabled = notice_info.m_isNew;
			}
			else {
				// フレンドシステム
				notice_list.SetNameButtonText( notice_info.m_FriendData.m_UserName );
				// 依頼の右側に表示する方
				string txt = StringTable.Instance.GetBuiltInFilePath( "image/Info/" + notice_info.m_RequestType );
				notice_list.m_FriendTypeImage.sprite = Resources.Load<Sprite>( txt );

				// アイコンにキャラを表示
				MenuDigitalItem digital_item = go.GetComponent<MenuDigitalItem>();
				digital_item.SetDigitalItemID( notice_info.m_FriendData.m_MenuCharId, null );
				// Size and texture offset are set only after the sprite has loaded; the offset
				// comes from the character table entry for the same character id.
				digital_item.LoadSprite( 
					() => {
					digital_item.SetSize( MenuDigitalItem.SIZE_TYPE.LIST );
					M_menu_char char_data = DigitalItemMenuCharTable.Get( notice_info.m_FriendData.m_MenuCharId );
					digital_item.SetPosImageLeftUp( new Vector2( char_data.small_uv_pos_x, char_data.small_uv_pos_y ) );
				} );
			}
		}

	}

	// ボタンが押下されたときの処理
	private void OnButtonPress( NoticeInfo notice ) {
		// Presses are ignored while no event exists.
		if( m_ButtonPressEvent != null ) {
			m_ButtonPressEvent.Invoke( notice );
		}
	}
}
