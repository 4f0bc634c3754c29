/// <summary>
/// DigitalItemDLインフォ
/// </summary>
public class DigitalItemSystemInfo
{
    //アイテム名
	public string m_ItemName;
	//アイテムシステム名（システムIDから対応するイメージが決まる）
	public string m_ItemSystemID;
	//アイテム取得状態（ユーザ情報から取得）
	bool m_isOwned;
	//アイテム適用状態（ユーザ情報から取得）
	bool m_isSet;
	//アイテム解除状態（ユーザ情報から取得）
	bool m_isUnlock;
	// アイテム購入可能状態（ユーザ情報から取得）
	bool m_isBuyable;
	// アイテム表示状態（ユーザ情報から取得）
	bool m_isShown;

	// 種別情報
	public string m_ItemCategory;

	string debug_str;

	/// <summary>
	/// Leaves every flag false and the name, ID and category null until they are assigned.
	/// </summary>
	public DigitalItemSystemInfo(){
	}

	// deepcopy
	public DigitalItemSystemInfo(DigitalItemSystemInfo obj){
		// Copies every data field except debug_str. DigitalItemScroll stores such a copy on each
		// list item, so later changes to the list entry do not reach the copy held by the
		// displayed item.
		this.m_ItemName = obj.m_ItemName;
		this.m_ItemSystemID = obj.m_ItemSystemID;
		this.m_isOwned = obj.m_isOwned;
		this.m_isSet = obj.m_isSet;
		this.m_isUnlock = obj.m_isUnlock;
		this.m_isBuyable = obj.m_isBuyable;
		this.m_ItemCategory = obj.m_ItemCategory;
		this.m_isShown = obj.m_isShown;
	}

	// Constructor
	public DigitalItemSystemInfo( M_battle_bg M_obj ){
		// Each master-record constructor resolves the display name through StringTable at
		// construction time and fixes the category string. DigitalItemScroll compares that string
		// with "menu_char" and "matching_message", so those literals must stay matched. Ownership,
		// set and other flags stay false until they are set through the properties.
		this.m_ItemName = StringTable.Instance.GetText( M_obj.name_text_id );
		this.m_ItemSystemID = M_obj.id;
		this.m_ItemCategory = "battle_bg";
	}
	// Constructor
	public DigitalItemSystemInfo( M_battle_effect M_obj ){
		this.m_ItemName = StringTable.Instance.GetText( M_obj.name_text_id );
		this.m_ItemSystemID = M_obj.id;
		this.m_ItemCategory = "battle_effect";
	}
	// Constructor
	public DigitalItemSystemInfo( M_menu_char M_obj ){
		this.m_ItemName = StringTable.Instance.GetText( M_obj.name_text_id );
		this.m_ItemSystemID = M_obj.id;
		this.m_ItemCategory = "menu_char";
	}
	// Constructor
	public DigitalItemSystemInfo( M_matching_message M_obj ){
		this.m_ItemName = StringTable.Instance.GetText( M_obj.name_text_id );
		this.m_ItemSystemID = M_obj.id;
		this.m_ItemCategory = "matching_message";
	}
	// Constructor
	public DigitalItemSystemInfo( M_card_sleeve M_obj ){
		this.m_ItemName = StringTable.Instance.GetText( M_obj.name_text_id );
		this.m_ItemSystemID = M_obj.id;
		this.m_ItemCategory = "card_sleeve";
	}
	// Constructor
	public DigitalItemSystemInfo( M_deck_slot M_obj ){
		this.m_ItemName = StringTable.Instance.GetText( M_obj.name_text_id );
		this.m_ItemSystemID = M_obj.id;
		this.m_ItemCategory = "deck_slot";
	}

	/// <summary>
	/// アイテム取得状態（ユーザ情報から取得）
	/// </summary>
	public bool IsOwned {
		// The properties read and write the private flags directly, with no checks.
		get{ return m_isOwned; }
		set{ m_isOwned = value; }
	}

	/// <summary>
	/// アイテム適用状態（ユーザ情報から取得）
	/// </summary>
	public bool IsSet {
		get{ return m_isSet; }
		set{ m_isSet = value; }
	}
	/// <summary>
	/// アイテム解除状態（ユーザ情報から取得）
	/// </summary>
	public bool IsUnlock {
		get{ return m_isUnlock; }
		set{ m_isUnlock = value; }
	}
	/// <summary>
	/// アイテム購入可能状態（ユーザ情報から取得）
	/// </summary>
	public bool IsBuyable {
		get{ return m_isBuyable; }
		set{ m_isBuyable = value; }
	}
	/// <summary>
	/// アイテム表示状態（ユーザ情報から取得）
	/// </summary>
	public bool IsShown {
		get{ return m_isShown; }
		set{ m_isShown = value; }
	}
}
