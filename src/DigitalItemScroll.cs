/*
 * Shows a scrolling list of digital items on an InfiniteScroll, binding DigitalItemSystemInfo
 * entries to the scroll's reusable item objects. The owner sets the data with SetItemList, then
 * calls Init, which hooks OnSetupItem and OnUpdateItem into the scroll. Setup stretches the
 * content and configures every item object; each update fills one object with a name, an image and
 * state icons. Images load asynchronously through the sprite manager and are released in
 * OnDestroy. Listeners added with SetClickProc receive taps only after the checks in OnClickEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// デジタルアイテムスクロールView制御
/// </summary>
public class DigitalItemScroll : UIBehaviour {

	/// <summary>
	/// スクロールバーが押された際に発行するイベント
	/// </summary>
	[System.Serializable]
	private class ItemClickEvent : UnityEvent<EventButton>{}
	/// <summary>
	/// Queried in OnClickEvent so that taps made while the list still moves are ignored.
	/// </summary>
	[SerializeField]
	public CustomScrollRect m_CustomScrollRect;

	/// <summary>
	/// アイテムがタップされた
	/// </summary>
	[System.Serializable]
	private class ClickEvent : UnityEvent<GameObject, PointerEventData>{}
	[SerializeField]
	private ClickEvent m_ClickEvent;

	[SerializeField]
	public InfiniteScroll m_InfiniteScroll;

	//デジタルアイテム用サプライト管理クラス
	[SerializeField]
	private MenuDigitalItemSpriteManager m_DigitalItemSpriteManager = null;

	//アイテム画像取得済みスプライト
	[SerializeField]
	private Sprite m_DigitalItemHave = null;

	//アイテム画像未取得済みスプライト
	[SerializeField]
	private Sprite m_DigitalItemNotHave = null;

	//アイテム画像適用済みスプライト
	[SerializeField]
	private Sprite m_DigitalItemSet = null;

	//アイテム画像ロック中スプライト
	[SerializeField]
	private Sprite m_DigitalItemLock = null;

	//アイテム透過用スプライト
	[SerializeField]
	private Sprite m_DigitalItemDummyClear = null;

	//アイテム表示スクリプト保存用リスト
	private List<DigitalItemSystemInfo> m_DigitalItemList = new List<DigitalItemSystemInfo>();

	//アイテム表示関連スクリプト保存用リスト
	private Dictionary<int, CanvasDigitalItemEvent> m_DigitalItemEventList = new Dictionary<int, CanvasDigitalItemEvent>();

	//キャッシュで確保するイメージの数
	private const int CACHE_SPRITE_MAX = 20;

	// アイテム名Max
	private const int ITEM_NAME_MAX = 9;
	private const int ITEM_NAME_LINE_MAX = 12;

	// アイテム名フォントサイズ
	private const int ITEM_FONT_SIZE = 28;
	private const int ITEM_FONT_SIZE_MIN = 18;
	private const int ITEM_DEC_FONT_SIZE = 2;

	// データの最大数
	private int m_ItemMax = 10;

	public void SetClickProc(UnityAction<GameObject,PointerEventData> proc) {
		if(m_ClickEvent==null) {
			m_ClickEvent = new ClickEvent();
		}
		m_ClickEvent.AddListener(proc);
	}

	/// <summary>
	/// data_num replaces the count taken from SetItemList and sizes the content in
	/// ContentSizeStretch; each call adds the two listeners to the scroll again.
	/// </summary>
	public void Init(int data_num) {
		m_ItemMax = data_num;
		m_InfiniteScroll.onSetupItem.AddListener(OnSetupItem);
		m_InfiniteScroll.onUpdateItem.AddListener(OnUpdateItem);
		m_InfiniteScroll.Init();
	}

	public void RefreshItem(bool async_load=false) {
		m_InfiniteScroll.RefreshAllItem();
	}

	/// <summary>
	/// 表示用デジタルアイテム情報リストを設定する
	/// </summary>
	public void SetItemList(List<DigitalItemSystemInfo> item_list) {
		// A null list leaves an empty list but keeps the previous m_ItemMax, so updated objects
		// below that count show only the clear placeholder.
		m_DigitalItemList = new List<DigitalItemSystemInfo>();
		if(item_list==null) {
			return;
		}
		// Only the list is copied; the info objects are shared with the caller, so
		// SetItemListEquip also changes the caller's objects.
		m_DigitalItemList = new List<DigitalItemSystemInfo>(item_list);
		m_ItemMax = item_list.Count;
	}

	/// <summary>
	/// 表示用デジタルアイテム情報リストを取得する
	/// </summary>
	public List<DigitalItemSystemInfo> GetList() {
		return m_DigitalItemList;
	}

	/// <summary>
	/// 目的位置の相対座標を取得する
	/// @param idx 目的位置
	/// </summary>
	public Vector2 GetCenterViewContentPos( int idx ){
		// idx is one-based. For idx 3 and ItemScale 100, x moves left 200 plus half an item, 250
		// past the view's own offset, so that item is centered; y keeps the content's current
		// value.
		idx--;
		Vector2 pos = Vector2.zero;

		RectTransform rt = GetComponent<RectTransform>();

		pos -= rt.anchoredPosition;
		pos -= rt.rect.position;

		pos.x -= m_InfiniteScroll.ItemScale * idx;
		pos.x -= m_InfiniteScroll.ItemScale * 0.5f;

		pos.y = GetContentRect().anchoredPosition.y;

		return pos;
	}

	/// <summary>
	/// スクロール位置をクランプ
	/// </summary>
	public float ClampScrollX(float pos_x) {
		RectTransform rt = GetComponent<RectTransform>();
		// The lower bound is the view width minus the content width: content 1000 wide in a
		// 400-wide view clamps to between -600 and 0, and content narrower than the view always
		// clamps to 0.
		return Mathf.Clamp(pos_x, Mathf.Min(-GetContentRect().rect.width + rt.rect.width, 0.0f), 0.0f);
	}


	// セットされているアイテムを更新
	public void SetItemListEquip( string systemId ){
		// "-1" means no item is equipped, so every IsSet flag is cleared.
		if( systemId == "-1" ){
			foreach( DigitalItemSystemInfo info in m_DigitalItemList ){
				info.IsSet = false;
			}
			return;
		}

		// Only items whose ID matches become set; the icons read IsSet in OnUpdateItem, so the
		// display changes only when items are updated again.
		foreach( DigitalItemSystemInfo info in m_DigitalItemList ){
			info.IsSet = (info.m_ItemSystemID == systemId);
		}
	}

	/// <summary>
	/// アイテムリストの初期化時に呼ばれる処理
	/// </summary>
	private void OnSetupItem() {
		ContentSizeStretch();
		SetupDigitalItem();
	}


	/// <summary>
	/// contentのサイズをリストの数分まで伸ばす
	/// </summary>
	public void ContentSizeStretch() {
		RectTransform rt = m_InfiniteScroll.GetComponent<RectTransform>();
		Vector2 size = rt.sizeDelta;

		//中身の数に応じてサイズ変更
		if (m_InfiniteScroll.direction == InfiniteScroll.Direction.Horizontal) {
			size.x = m_InfiniteScroll.ItemScale * (m_ItemMax);
		}
		else if (m_InfiniteScroll.direction == InfiniteScroll.Direction.Vertical) {
			size.y = m_InfiniteScroll.ItemScale * m_ItemMax;
		}
		rt.sizeDelta = size;
	}

	/// <summary>
	/// アイテムの設定初期設定
	/// </summary>
	private void SetupDigitalItem() {
		foreach(var rt in m_InfiniteScroll.m_itemList) {
			CanvasDigitalItemEvent script = rt.GetComponent<CanvasDigitalItemEvent>();
			script.Init();
			//通常はE_Scrollの中にはThrowEventを発生させる処理はないので設定が必要
			script.SetThrowEventRootEnable(true);
			// TOGGLE
			script.SetClick(true);
			// イベントのセット
			script.SetClickEvent(OnClickEvent);

			// u45はMonoBehaviour上でアンカー位置、ピボットなど考えなくて良いものが多いので
			// ここでデフォルトを強制する
			rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);
			rt.anchorMin = new Vector2(0, 0);
			rt.anchorMax = new Vector2(0, 1);
			rt.pivot = new Vector2(0, 0.5f);
		}
	}

	/// <summary>
	/// アイテムが生成された際のコールバック
	/// </summary>
	/// <param name="idx">Index</param>
	/// <param name="go">Game Object</param>
	private void OnUpdateItem(int idx, GameObject go) {
		// This check also catches an m_ItemMax of 0, so the modulo below never divides by zero,
		// and because idx is already below m_ItemMax the modulo leaves it unchanged.
		if (idx < 0 || idx >= m_ItemMax) {
			go.SetActive(false);
			return;
		}

		CanvasDigitalItemEvent digitalitem_event = null;

		//表示するリストを0-9のループにする
		int item_event_index = idx % m_ItemMax;

		//行番号用に生成した列情報を取得
		if (!m_DigitalItemEventList.ContainsKey(item_event_index)) {
			m_DigitalItemEventList[item_event_index] = go.GetComponent<CanvasDigitalItemEvent>();
		}
		digitalitem_event = m_DigitalItemEventList[item_event_index];
		go.SetActive(true);

		//デフォルト画像をセットする
		digitalitem_event.m_ItemImage.sprite = m_DigitalItemDummyClear;

		DigitalItemSystemInfo digitalitem_info = null;

		int item_info_index = idx;
		//表示するリストの生成した列情報があるか取得
		if ((m_DigitalItemList != null) && (item_info_index < m_DigitalItemList.Count)) {
			// The data index equals the display index; an index past the data list leaves the
			// object active with only the clear placeholder.
			digitalitem_info = m_DigitalItemList[item_info_index];
		}

		//ユーザがタップした際に渡るパラメータ情報を取得できるように
		if(digitalitem_info!=null) {
			// ディープコピー
			digitalitem_event.m_DigitalItemInfo = new DigitalItemSystemInfo(digitalitem_info);

			//デジタルアイテムの格納してるoption-idに合わせて画像をセットする
			m_DigitalItemSpriteManager.LoadAsyncWithCache(digitalitem_info.m_ItemSystemID, (Sprite sprite) => {
				//別のアイテムが表示されている場合は反映しない
				if (digitalitem_event.m_DigitalItemInfo.m_ItemSystemID != digitalitem_info.m_ItemSystemID) {
					// The check uses the copy stored on the event, so a load that finishes after
					// the object has been bound to another item leaves the newer image in place.
					return;
				}
	
				if (digitalitem_event.m_ItemImage != null) {
					digitalitem_event.m_ItemImage.sprite = sprite;

					var menu_digitalitem = digitalitem_event.m_MenuDigitalItem.GetComponent<MenuDigitalItem>();
					menu_digitalitem.SetSize(MenuDigitalItem.SIZE_TYPE.LIST);
					// 画像位置を調整
					// menu_char用
					if( digitalitem_info.m_ItemCategory == "menu_char" ){
						M_menu_char m = DigitalItemMenuCharTable.Get(digitalitem_info.m_ItemSystemID);
						// menu_char items take their image offset from the table row for their ID;
						// all other categories use the fixed offset (19, 27).
						menu_digitalitem.SetPosImageLeftUp(new Vector2( m.small_uv_pos_x, m.small_uv_pos_y ));
					} else {
						menu_digitalitem.SetPosImageLeftUp(new Vector2(19, 27));
					}
				}
			},
			digitalitem_info.m_ItemCategory, null);

			//画像タップ時のアクション設定
			digitalitem_event.m_ItemButton.Instantiate();

			//m_ItemName 9文字は2列に折り返さない。9文字より大きい場合は、スペースや改行で折り返す。（スペースや改行位置が一番近い場所で）
			string name_str = new string( digitalitem_event.m_DigitalItemInfo.m_ItemName.ToCharArray() );
			// エリアを見た目上によって調整する
			digitalitem_event.m_ItemButton.m_CanvasButton.SetRectSize( new Vector2(95,10) );
			// Sizing traces: 12 characters with no space give 28 minus 3 × 2 = 22; 14 characters
			// with a space at index 6 give 20, since the longer part of 8 is within 12; 20
			// characters with a space at index 5 give 20 minus 6 = 14, raised to 18.
			int font_size = ITEM_FONT_SIZE;
			int len = name_str.Length;
			if( len > ITEM_NAME_MAX ){
				//全角20文字までは2にちょうど収まって、25文字を超える時と31氏を超える時で収まらなくなる。
				int sp = name_str.IndexOf(" ");
				int br = name_str.IndexOf("\n");
				// IndexOf returns -1 when a character is absent, so pos is the later of the first
				// space and the first newline; a separator at index 0, or none, takes the else
				// branch.
				int pos = Math.Max(sp, br);
				if( pos > 0 ){
					font_size -= 8;
					int max_pos = Math.Max(pos, (name_str.Length - pos));

					if (max_pos > ITEM_NAME_LINE_MAX) {
						font_size -= (max_pos - ITEM_NAME_LINE_MAX) * ITEM_DEC_FONT_SIZE;
					}

					if (sp > 0) {
						// Every space becomes a line break, not only the one measured above, so a
						// name with several spaces takes more than two lines.
						name_str = name_str.Replace(" ", "\n");
					}
				} else {
					//スペースで区切られていない場合はなるべくはみ出さない文字サイズにしてみる。
					font_size -= (len - ITEM_NAME_MAX) * ITEM_DEC_FONT_SIZE;
				}
			}
			// The clamp covers only the computed size; the per-item overrides below come after it
			// and go under the 18 minimum.
			font_size = Mathf.Max( font_size, ITEM_FONT_SIZE_MIN );
			
			// MenuCharとpartsの分を調整
			switch( digitalitem_info.m_ItemCategory ){
			case "matching_message": {
				if( digitalitem_info.m_ItemSystemID == "34" ){
					// u141 調整
					font_size = 17;
				}
			}
				break;
			case "menu_char": {
				if( digitalitem_info.m_ItemSystemID == "109" ){
					// u141 調整
					font_size = 15;
				}
			}
				break;
			}
			digitalitem_event.m_ItemButton.m_CanvasButton.SetTextFontSize( font_size );
			digitalitem_event.m_ItemButton.m_CanvasButton.SetText( name_str, false );

			//セット済みサイン表示
			if (digitalitem_info.IsSet) {
				digitalitem_event.m_SetIcon.sprite = m_DigitalItemSet;
			} else {
				digitalitem_event.m_SetIcon.sprite = null;
			}
			digitalitem_event.m_SetIcon.SetRenderEnable(digitalitem_info.IsSet);
		
			if (!digitalitem_info.IsUnlock) {
				//未解放
				digitalitem_event.m_LockIcon.sprite = m_DigitalItemLock;
				//画像の色変更（濃くする）
				digitalitem_event.m_ItemImage.color = new Color(0.5f, 0.5f, 0.5f);
				//取得済/未取得
				digitalitem_event.m_GetIcon.sprite = null;
			} else {
				//解放済み
				digitalitem_event.m_LockIcon.sprite = null;
				//元の色に戻す
				digitalitem_event.m_ItemImage.color = new Color(1.0f, 1.0f, 1.0f);
				//解除後は取得済/未取得表示
				if (digitalitem_info.IsOwned) {
					//取得済み
					digitalitem_event.m_GetIcon.sprite = m_DigitalItemHave;
				}
				else
				{
					//未取得
					digitalitem_event.m_GetIcon.sprite = m_DigitalItemNotHave;
				}
			}
			// Exactly one of the lock and ownership icons renders, chosen by IsUnlock.
			digitalitem_event.m_LockIcon.SetRenderEnable(!digitalitem_info.IsUnlock);
			digitalitem_event.m_GetIcon.SetRenderEnable(digitalitem_info.IsUnlock);


		}

	}

	/// <summary>
	/// アイテムがクリックされたかどうかのcallback
	/// </summary>
	/// <param name="obj">クリックされたオブジェクト</param>
	private void OnClickEvent(GameObject obj,PointerEventData eventdata) {
		if(m_ClickEvent!=null) {
			// スクロール中のタップを無効にする
			if( m_CustomScrollRect.IsStopVelocity() ){
				return;
			}
			GameObject parent = null;
			// The tapped object is either the item's Button, one level below the item root, or its
			// ItemFrame, two levels below; any other name leaves parent null and logs an error.
			if(obj.name=="Button") {
				parent = obj.transform.parent.gameObject;
			} else
			if(obj.name=="ItemFrame") {
				parent = obj.transform.parent.transform.parent.gameObject;
			}
			
			if(parent!=null) {
				// スクロール移動中は処理しない
				CanvasCardEvent cardScrollMove = parent.GetComponent<CanvasCardEvent>();
				// Listeners run only when the root has a CanvasCardEvent that has not moved;
				// otherwise, including a root without one, the tapped control's next sound effect
				// is suppressed instead.
				if(cardScrollMove!=null && cardScrollMove.IsMoved()==false) {
					m_ClickEvent.Invoke(obj, eventdata);
				} else {
					// 掴んだ画像から移動したらSE鳴らさない
					if( obj.name == "Button" ){
						EventButtonScale es = obj.GetComponent<EventButtonScale>();
						es.SetNotPlayOnceSE();
					}else{
						EventButton es = obj.GetComponent<EventButton>();
						es.SetNotPlayOnceSE();
					}
				}
			} else {
				Debug.LogError("object null!!!");
			}
		}
	}

	/// <summary>
	/// アイテムが入ってるリストのRect Transform取得
	/// </summary>
	public RectTransform GetContentRect() {
		return m_InfiniteScroll.GetComponent<RectTransform>();
	}

	protected override void OnDestroy() {
		foreach(var rt in m_InfiniteScroll.m_itemList) {
			CanvasDigitalItemEvent script = rt.GetComponent<CanvasDigitalItemEvent>();
			// Each item's current sprite is handed back to the sprite manager and the reference is
			// cleared before the base teardown.
			MenuDigitalItemSpriteManager.Unload(script.m_ItemImage.sprite);
			script.m_ItemImage.sprite = null;
		}
		base.OnDestroy();
	}
}
