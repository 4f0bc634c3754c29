/*
 * Keeps the player's card decks in static fields shared by every DeckManager instance: normal
 * decks keyed by deck id, time-limited decks with a start and end time, and a separate set parsed
 * by ParseJsonDelete. ParseJson turns server rows into CardSystemInfo lists, resolving owned cards
 * through UserCardDataManager, and also fills a fixed-size DeckSaveData that Save writes through
 * ParamSaveLoad. Load and Save(ref) rebuild the decks from such a record with ConvToDeckData,
 * while GetDeckData flattens the current decks back into one for Save(). The selection is either a
 * normal deck id or a limited deck id; each setter clears the other, and the limited selection
 * drops to 0 whenever its deck is missing or outside its period. InitTutorialDeck replaces all
 * decks with three fixed decks and does not save them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

internal class DeckManager : ParamSaveLoad {
	/// <summary>
	/// Record written to the save file: DECK_CARD_MAX card rows and DECK_MAX deck-index slots,
	/// pre-filled with -1 so that free slots can be found by scanning; slots left unused stay in
	/// the record as -1 rows.
	/// </summary>
	public class DeckSaveData {
		public List<T_deck_data> list = new List<T_deck_data>();
		public List<int> index_list = new List<int>();
		public DeckSaveData() {
			list.Capacity = DECK_CARD_MAX;
			for(int i = 0; i < DECK_CARD_MAX; ++i) {
				// deck_index -1 marks the slot as free for SetDeckData, and ConvToDeckData skips
				// such rows.
				T_deck_data data = new T_deck_data(-1,0,string.Empty,string.Empty,0,0);
				list.Add(data);
			}
			index_list.Capacity = DECK_MAX;
			for(int i = 0; i < DECK_MAX; ++i) {
				index_list.Add(-1);
			}
		}
		/// <summary>
		/// Claims the first free slot of the DECK_MAX slots; once all 8 are taken the index is not
		/// recorded. There is no duplicate check, so each caller registers a deck only once.
		/// </summary>
		public void SetDeckIndex(int index) {
			for(int i = 0; i < index_list.Count; ++i) {
				if(index_list[i] == -1) {
					index_list[i] = index;
					break;
				}
			}
		}
		/// <summary>
		/// Fills the first slot whose deck_index is -1, so rows keep the order they were added in;
		/// once all 328 slots are used the row is dropped without notice.
		/// </summary>
		public void SetDeckData(T_deck_data data) {
			for(int i = 0; i < list.Count; ++i) {
				if(list[i].deck_index == -1) {
					list[i] = data;
					break;
				}
			
			}
		}
	
	}

	/// <summary>
	/// Time-limited deck built by ParseJsonLimited; m_StartAt and m_EndAt come from the row, and
	/// every card in m_CardList carries the same period.
	/// </summary>
	public class LimitedDeck {
		public int m_Idx;
		public int m_StartAt;
		public int m_EndAt;

		public List<CardSystemInfo> m_CardList = new List<CardSystemInfo>();

		public LimitedDeck() {
		}

		//================================================================
		// 期間内かの判定
		//================================================================
		public bool IsEnableDate() {
			long now = GameTimer.GetNowTime();
			return IsEnableDate(now);
		}
		//================================================================
		// 特定日時の期間内かの判定
		//================================================================
		public bool IsEnableDate( long now ) {
			// The interval is open and needs at least one card. Example: with start 100 and end
			// 200, now 150 gives true, while 100 or 200 give false.
			return m_CardList != null && m_CardList.Count > 0 && now > m_StartAt && now < m_EndAt;
		}
	}

	/// <summary>
	/// Key passed to ParamSaveLoad for the exists check, load, save and delete.
	/// </summary>
	private static readonly string FILE_NAME = "DeckData";
	/// <summary>
	/// Sizes of DeckSaveData's lists; they are fixed and are not tied to DeckMaxNum.
	/// </summary>
	static int DECK_MAX = 8;
	static int DECK_CARD_MAX = 328;
	private DeckManager() {}
	private static DeckManager	instance;
	/// <summary>
	/// Created lazily. The decks and selections are static fields, so DeleteInstance does not clear
	/// them and a new instance sees the same decks.
	/// </summary>
	public static DeckManager	Instance{
		get{
			if( instance == null ){
				instance = new DeckManager();
			}
			return instance;
		}
	}
	public static void DeleteInstance(){
		instance = null;
	}

    /// <summary>
    /// Builds decks 1 to 3 through a loop whose i goes 0, 1, 2, so m_ActiveDeckId ends at 3. Each
    /// deck has 51 cards; deck 1, for example, is 11 cards in the first group plus 40 in the
    /// second.
    /// </summary>
    public static void InitTutorialDeck(int deckType = 0){
        if(data == null){
            data = new Dictionary<int, List<CardSystemInfo>>();
        }
        // Empties the existing dictionary in place, so any reference already taken to it also sees
        // it emptied.
        data.Clear();
        int maxCnt = 3;
        for (int i = 0; i < maxCnt; i++) {
            var cardInfoList = new List<CardSystemInfo>();
            switch (i) {
            case 0:
            default:
                AddDeckList( ref cardInfoList,"127",1 );
                AddDeckList( ref cardInfoList,"129",4 );
                AddDeckList( ref cardInfoList,"130",2 );
                AddDeckList( ref cardInfoList,"131",2 );// 紫ぜんぶ
                AddDeckList( ref cardInfoList,"132",1 );
                AddDeckList( ref cardInfoList,"133",1 );
                
                AddDeckList( ref cardInfoList,"41",4 );
                AddDeckList( ref cardInfoList,"42",2 );
                AddDeckList( ref cardInfoList,"43",3 );//マンイーター
                AddDeckList( ref cardInfoList,"45",4 );
                AddDeckList( ref cardInfoList,"47",3 );
                AddDeckList( ref cardInfoList,"48",4 );
                AddDeckList( ref cardInfoList,"50",2 );
                AddDeckList( ref cardInfoList,"52",4 );
                AddDeckList( ref cardInfoList,"54",4 );
                AddDeckList( ref cardInfoList,"58",4 );
                AddDeckList( ref cardInfoList,"62",2 );
                AddDeckList( ref cardInfoList,"63",4 );// 緑ぜんぶ
    
                data[1] = cardInfoList;
                m_ActiveDeckId = 1;
                break;
            case 1:
                AddDeckList( ref cardInfoList,"134",1 );
                AddDeckList( ref cardInfoList,"136",1 );
                AddDeckList( ref cardInfoList,"137",1 );
                AddDeckList( ref cardInfoList,"138",2 );
                AddDeckList( ref cardInfoList,"139",2 );
                AddDeckList( ref cardInfoList,"140",2 );
                AddDeckList( ref cardInfoList,"141",2 );
                AddDeckList( ref cardInfoList,"142",2 );
                AddDeckList( ref cardInfoList,"143",2 );
                AddDeckList( ref cardInfoList,"144",2 );
                AddDeckList( ref cardInfoList,"145",2 );
                AddDeckList( ref cardInfoList,"123",4 );
                AddDeckList( ref cardInfoList,"125",4 );// 白
                AddDeckList( ref cardInfoList,"146",4 );
                AddDeckList( ref cardInfoList,"147",4 );
                AddDeckList( ref cardInfoList,"148",4 );
                AddDeckList( ref cardInfoList,"149",4 );
                AddDeckList( ref cardInfoList,"150",4 );
                AddDeckList( ref cardInfoList,"151",4 );// 青
                data[2] = cardInfoList;
                m_ActiveDeckId = 2;
                break;
            case 2:
                AddDeckList( ref cardInfoList,"168",1 );
                AddDeckList( ref cardInfoList,"18",4  );
                AddDeckList( ref cardInfoList,"164",4 );
                AddDeckList( ref cardInfoList,"170",2 );
                AddDeckList( ref cardInfoList,"171",2 );
                AddDeckList( ref cardInfoList,"172",1 );
                AddDeckList( ref cardInfoList,"173",1 );// 紫
            
                AddDeckList( ref cardInfoList,"174",2 );
                AddDeckList( ref cardInfoList,"175",4 );
                AddDeckList( ref cardInfoList,"176",4 );
                AddDeckList( ref cardInfoList,"177",4 );
                AddDeckList( ref cardInfoList,"178",2 );
                AddDeckList( ref cardInfoList,"179",4 );
                AddDeckList( ref cardInfoList,"180",4 );
                AddDeckList( ref cardInfoList,"181",4 );
                AddDeckList( ref cardInfoList,"182",4 );
                AddDeckList( ref cardInfoList,"183",4 );
                data[3] = cardInfoList;
                m_ActiveDeckId = 3;
                break;
            }
            // 保存データではないダミーなのでuser_has = -1で作る
            int uniqueIdx = 1;
            // uniqueIdx restarts at 1 for each deck, so the ids run from 1 to 51 within a deck and
            // repeat across decks; each card gets exactly one entry, which later becomes one row
            // in GetDeckData.
            foreach(var cardInfo in cardInfoList){
                cardInfo.m_UniqueData.Add(new CardSystemInfo.UniqueData((uniqueIdx++).ToString(), "-1"));
                cardInfo.m_IsScanedCard = true;
            }
        }
    }
    
    //================================================================
	// 選択中のデッキを取得
	//================================================================
	public List<CardSystemInfo> GetActiveDeck() {
		// While a limited deck is selected m_ActiveDeckId is 0, so this finds a deck only if one
		// is stored under key 0; the limited deck is reached through GetLimitedActiveDeckId and
		// GetLimitedDeck.
		var ret = GetDeck(m_ActiveDeckId);
		if( ret == null ) {
			Debug.LogWarning( "Failed GetActiveDeck !!!!! deck not exist active_idx:" + m_ActiveDeckId );
		}
		return ret;
	}
	//================================================================
	// 選択中のデッキインデックスを取得
	//================================================================
	static int m_ActiveDeckId = 1;
	public int GetActiveDeckId() {
        // Example: with 3 decks, a stored id of 5 becomes 1. An id of 0 is kept, since 0 is not
        // greater than the count.
        if(m_ActiveDeckId > data.Count){
            m_ActiveDeckId = 1;
        }
		return m_ActiveDeckId;
	}
	//================================================================
	// 選択中のデッキインデックスを設定(0-7)
	//================================================================
	public void SetActiveDeckId( int id ) {
		// Example: 0 or -2 becomes 1; there is no upper bound here.
		m_ActiveDeckId = Mathf.Max( id, 1 );//1-8
		m_LimitedActiveDeckId = 0;//解除
	}

	//================================================================
	// 選択しているデッキが期間限定かどうか
	//================================================================
	public bool IsActiveDeckLimited() {
		// Refreshing first makes an expired selection read as false.
		UpdateLimitedActive();
		return m_LimitedActiveDeckId != 0;
	}

	//================================================================
	// 現在のデッキの数
	//================================================================
	public int GetDeckNum() {
		// Counts keys, so decks emptied by ClearDeck are still counted.
		return data.Keys.Count;
	}

	//================================================================
	// デッキを取得(１〜8)
	//================================================================
	public List<CardSystemInfo> GetDeck( int deck_id ) {
		if( data.ContainsKey( deck_id ) && data[deck_id] != null ) {
			return data[deck_id];
		}
		return null;
	}
	//================================================================
	// デッキの中身をクリア(１〜8)
	//================================================================
	public void ClearDeck(int deck_id) {
		// The list is emptied in place and its key stays, so GetDeckNum and the next id from
		// AddDeck do not change; nothing is saved.
		int deck_id_dec = deck_id;
		if( data.ContainsKey( deck_id_dec ) && data[deck_id_dec] != null ) {
			data[deck_id_dec].Clear();
		}
	}

	//================================================================
	// 選択中のデッキインデックスを取得
	//================================================================
	static int m_LimitedActiveDeckId = 0;// <=0の時は未選択
	public int GetLimitedActiveDeckId() {
		UpdateLimitedActive();
		return m_LimitedActiveDeckId;
	}
	//================================================================
	// 選択中のデッキインデックスを設定(0-8)
	//================================================================
	public void SetLimitedActiveDeckId( int deck_id ) {
		// The id is stored first and then checked by UpdateLimitedActive. On failure
		// SetActiveDeckId reapplies the normal id, clamped to at least 1, so a 0 left by an
		// earlier limited pick becomes 1. On success the normal selection is zeroed.
		m_LimitedActiveDeckId = deck_id;
		UpdateLimitedActive();
		if( m_LimitedActiveDeckId == 0 ) {
			//選択失敗の場合
			Debug.LogWarning( "Failed SetLimitedActiveDeckId !!!!! deck_id:" + deck_id );
			//元に戻しておく
			SetActiveDeckId( m_ActiveDeckId );
		} else {
			//通常デッキは解除
			m_ActiveDeckId = 0;
		}
	}

	//================================================================
	// 現在の期間限定デッキの数
	//================================================================
	public int GetLimitedDeckNum( bool enable_only = true, int check_date = -1 ) {
		// limited_data is null until ParseJsonLimited has run.
		if( limited_data == null ) return 0;
		if( enable_only ) {
			//期間内の数だけを返す
			int ret_num = 0;
			if( check_date < 0 ) {
				// A negative check_date means now; the time is cast to int before the comparison.
				check_date = (int)GameTimer.GetNowTime();
			}
			foreach( KeyValuePair<int, LimitedDeck> data in limited_data ) {
				// A caller can pass a fixed check_date to count the decks valid at that moment.
				if( ! data.Value.IsEnableDate( check_date ) ) continue;//期間外
				ret_num ++;
			}
			return ret_num;
		} else {
			// Counts every limited deck, in or out of its period.
			return limited_data.Keys.Count;
		}
	}

	//================================================================
	// デッキを取得(１〜8)
	//================================================================
	public Dictionary<int, LimitedDeck> GetLimitedDeck() {
		// Returns the stored dictionary itself (null before ParseJsonLimited), so changes a caller
		// makes also change the manager's data.
		return limited_data;
	}
	//================================================================
	// デッキを取得(１〜8)
	//================================================================
	public LimitedDeck GetLimitedDeck( int deck_id ) {
		if( limited_data != null && limited_data.ContainsKey( deck_id ) && limited_data[deck_id] != null ) {
			return limited_data[deck_id];
		}
		return null;
	}

	//================================================================
	// 全デッキのカード一覧を取得
	//================================================================
	public List<CardSystemInfo> GetAllDeckCard() {
		// Cards from limited decks in their period come first, then every normal deck in
		// dictionary order; the entries are the card objects held by the decks.
		var result = new List<CardSystemInfo>();

		// The count check also keeps this from running while limited_data is null.
		if( GetLimitedDeckNum() > 0 ) {//期間限定デッキ
			foreach( LimitedDeck deck in GetLimitedDeck().Values ) {
				if( ! deck.IsEnableDate() ) continue;
				result.AddRange( deck.m_CardList );
			}
		}

		if( data.Values.Count > 0 ) {//通常デッキ
			foreach( List<CardSystemInfo> deck in data.Values ) {
				result.AddRange( deck );
			}
		}
		return result;
	}


	//================================================================
	// JSONの解析/保存
	//================================================================
	public bool ParseJson( JsonData json ) {
		// Each JSON row is one card slot. Every row, including "-1" placeholders and owned cards
		// that are not found, is recorded in savedata, so the file keeps rows that the parsed
		// decks leave out. A parse exception leaves data and the file untouched.
		var tmp_data = new Dictionary<int, List<CardSystemInfo>>();
		List<T_deck_data> listdata = new List<T_deck_data>();
		DeckSaveData savedata = new DeckSaveData();

		for( int i=0; i<json.Count; ++i ) {
			JsonData row = json[i];

			// deck_index defaults to 0 when the field is missing; index goes only into the save
			// row, and card order follows row order.
			int deck_index = 0;//デッキインデックス(0-7)
			int index = 0;//0-7
			string card_id = string.Empty;
			string user_has_card_id = string.Empty;
			bool is_borrowed = false;

			// -1 means not time-limited; any other start_at selects the limited branch below.
			int start_at = -1;
			int end_at = -1;


			JsonData field;
			field = JsonDataExtensions.GetField( row, "deck_index" );
			if( field != null ) {
				deck_index = int.Parse( field.ToString() );
			}
			field = JsonDataExtensions.GetField( row, "index" );
			if( field != null ) {
				index = int.Parse( field.ToString() );
			}
			field = JsonDataExtensions.GetField( row, "card_id" );
			if( field != null ) {
				card_id = field.ToString();
			}
			field = JsonDataExtensions.GetField( row, "user_has_card_id" );
			if( field != null ) {
				user_has_card_id = field.ToString();
			}
			field = JsonDataExtensions.GetField( row, "is_borrowed" );
			if( field != null ) {
				is_borrowed = bool.Parse( field.ToString() );
			}

			field = JsonDataExtensions.GetField( row, "start_at" );
			if( field != null ) {
				// Uses LitJson's explicit int conversion of the JsonData instead of parsing its
				// text as deck_index does.
				start_at = (int)field;
			}
			field = JsonDataExtensions.GetField( row, "end_at" );
			if( field != null ) {
				end_at = (int)field;
			}

			// デッキがまだ存在しなかったら追加する
			if( ! tmp_data.ContainsKey( deck_index ) ) {
				tmp_data[deck_index] = new List<CardSystemInfo>();
				savedata.SetDeckIndex( deck_index );
			}

			{
				// The row is saved before any of the filters below run.
				T_deck_data data = new T_deck_data(deck_index,index,card_id,user_has_card_id,start_at,end_at);
				savedata.SetDeckData(data);
			}

			// A placeholder gives no card, but its deck and its save row already exist.
			if(card_id == "-1") {
				//♯中に何かカードが入ってくることがある
				continue;
			} 

			CardSystemInfo card_system = new CardSystemInfo( card_id );
			//何かあってnull対応 falseでreturnすると全体が落ちるので基本continue
			//利用カードに関してはすでに消してるのある可能性もあるし。
			if( start_at != -1 ) {//期間限定デッキカードの場合
				card_system.m_UniqueData.Add( new CardSystemInfo.UniqueData( user_has_card_id, start_at, end_at ) );
				card_system.m_IsTimeLimited = true;
			} else if( is_borrowed ) {//フレンド貸出
				card_system.m_UniqueData.Add( new CardSystemInfo.UniqueData( user_has_card_id, "-1") );
				card_system.m_IsFriendCard = true;
			} else if( user_has_card_id != "-1" ) {//通常カードの場合
				// ここはユーザーがガルマス社交場なりで個人で持ってるカード情報チェックに行かないカードなのでFindでOK
				T_card_binder_data card_binder = UserCardDataManager.Get().Find(
					(T_card_binder_data find_data) => {
						return find_data.user_has_card_id == user_has_card_id;
					}
				);
				// The card is left out of the deck, but its row is already in savedata.
				if( card_binder == null ){
					Debug.LogWarning( "Not Found UserHasCard !!!!! user_has_card_id:" + user_has_card_id );
					continue;
				}
				card_binder = new T_card_binder_data(card_binder);

				card_system.m_UniqueData.Add( new CardSystemInfo.UniqueData( user_has_card_id, "-1") );
				// The card counts as scanned when is_serial_code is non-empty; m_IsLendSetting
				// copies is_rental.
				card_system.m_IsScanedCard = card_binder.is_serial_code != string.Empty;
				card_system.m_IsLendSetting = card_binder.is_rental;
			}

			tmp_data[deck_index].Add( card_system );
		}
		// Save also rebuilds data from savedata through ConvToDeckData, whose rows carry no
		// borrowed flag, so the parsed decks are put in data after it and a friend card stays in
		// its deck. If Save fails, data is left as it was and the method returns false.
		if( ! Save(ref savedata ) ) {//Json情報をファイルに保存
			return false;
		}
		data = tmp_data;//変更を反映

		return true;
	}

	public static bool IsSaveDataExist(){
		// Only checks whether the file exists.
		return ParamSaveLoad.IsExist(FILE_NAME);
	}
	/// <summary>
	/// Removes the file only; the decks and selections in memory stay as they are.
	/// </summary>
	public static bool DataDelete(){
		if( ! ParamSaveLoad.DataDelete(FILE_NAME) ){
			return false;
		}
		return true;
	}

	/// <summary>
	/// Reads the file and replaces data through ConvToDeckData; if nothing is loaded it logs an
	/// error, returns false and leaves data as it was.
	/// </summary>
	public static bool Load()
	{
        DeckSaveData save_data = Load<DeckSaveData>(FILE_NAME);
        if( save_data == null ){
            Debug.LogError( "Failded Load " + FILE_NAME );
            return false;
        }
        ConvToDeckData(ref save_data);
        return true;
	}

	/// <summary>
	/// Writes the record and then replaces data from that same record; on failure data is left
	/// untouched.
	/// </summary>
	public static bool Save(ref DeckSaveData save_data)
	{
		if( ! Save<DeckSaveData>(FILE_NAME,save_data) ) {
			Debug.Log( "Failded Save " + FILE_NAME );
			return false;
		}
        ConvToDeckData(ref save_data);
		return true;
	}
	/// <summary>
	/// Saves a snapshot of the current decks taken with GetDeckData; data itself is not rebuilt.
	/// </summary>
	public static bool Save()
	{
        var savedata = GetDeckData();
		if( ! Save<DeckSaveData>(FILE_NAME,savedata) ) {
			Debug.Log( "Failded Save " + FILE_NAME );
			return false;
		}
		return true;
	}

    /// <summary>
    /// The first pass creates an empty list for each registered index so that decks with no cards
    /// still exist; the second pass appends cards in row order. Every row's deck_index must appear
    /// in index_list, or the indexer below throws.
    /// </summary>
    public static void ConvToDeckData(ref DeckSaveData decksavedata){
        var tmp_data = new Dictionary<int, List<CardSystemInfo>>();
        for(int i = 0; i < decksavedata.index_list.Count; i++){
            if(decksavedata.index_list[i] == -1){
                continue;
            }
            int deck_index = decksavedata.index_list[i];
            tmp_data[deck_index] = new List<CardSystemInfo>();
        }
        for(int i = 0; i < decksavedata.list.Count; i++){
            if(decksavedata.list[i].deck_index == -1){
                continue;
            }
            var savedata = decksavedata.list[i];
            // T_deck_data keeps the ids as char arrays, which are turned back into strings here.
            string user_has_card_id = UtilityFunc.CharArrayToString(savedata.user_has_card_id);
            string card_id = UtilityFunc.CharArrayToString(savedata.card_id);

            if(card_id == "-1") {
                //♯中に何かカードが入ってくることがある
                continue;
            } 

            CardSystemInfo card_system = new CardSystemInfo( card_id );
            // Saved rows carry no borrowed flag, so a friend card read back by Load goes through
            // the owned-card lookup and is left out until ParseJson reads the server's decks again.
            if( savedata.start_at != -1 ) {//期間限定デッキカードの場合
                card_system.m_UniqueData.Add( new CardSystemInfo.UniqueData( user_has_card_id, savedata.start_at, savedata.end_at ) );
                card_system.m_IsTimeLimited = true;
            } else if( user_has_card_id != "-1" ) {//通常カードの場合
                // ここはユーザーがガルマス社交場なりで個人で持ってるカード情報チェックに行かないカードなのでFindでOK
                T_card_binder_data card_binder = UserCardDataManager.Get().Find(
                    (T_card_binder_data find_data) => {
                        return find_data.user_has_card_id == user_has_card_id;
                    }
                    );
                if( card_binder == null ){
                    Debug.LogWarning( "Not Found UserHasCard !!!!! user_has_card_id:" + user_has_card_id );
                    continue;
                }
                card_binder = new T_card_binder_data(card_binder);

                card_system.m_UniqueData.Add( new CardSystemInfo.UniqueData( user_has_card_id, "-1") );
                card_system.m_IsScanedCard = card_binder.is_serial_code != string.Empty;
                card_system.m_IsLendSetting = card_binder.is_rental;
            }
            tmp_data[savedata.deck_index].Add( card_system );
        }
        // The dictionary is replaced as a whole; lists taken from the old one are not updated.
        data = tmp_data;
    }

    /// <summary>
    /// Expects the keys to be exactly 1 to data.Count: with 3 decks it reads keys 1, 2 and 3, and a
    /// missing key throws. Each unique-data entry becomes one row, so a card with none is not
    /// written. start_at is kept only for time-limited cards (otherwise -1), and end_at is written
    /// as 0.
    /// </summary>
    public static DeckSaveData GetDeckData(){
        DeckSaveData savedata = new DeckSaveData();

        // The bound i is computed once as Count + 1, so index runs from 1 to Count.
        for(int i = ( data.Count + 1 ), index=1; index < i; index++) {
            int deckindex = 0;
            var list = data[index];
            savedata.SetDeckIndex(index);
            for(int j = 0; j < list.Count; j++) {
                for(int k = 0; k < list[j].m_UniqueData.Count; k++) {
                    T_deck_data userdata = new T_deck_data(
                        index,
                        deckindex,
                        list[j].m_Card.id,
                        list[j].m_UniqueData[k].m_UniqueId,
                        (list[j].m_IsTimeLimited == false)? -1:list[j].m_UniqueData[k].m_StartAt,
                        0
                    );

                    savedata.SetDeckData(userdata);
                    // deckindex counts rows within the deck from 0, so a card with two entries
                    // takes two positions.
                    deckindex++;
                }
            }
        }
        return savedata;
    }

	//================================================================
	// 解析結果を保持
	//================================================================
	static Dictionary<int, List<CardSystemInfo>> data;
	/// <summary>
	/// Parses rows as ParseJson does but without the period fields and without a save record. The
	/// result goes only to delete_data, so data and the file stay untouched.
	/// </summary>
	public void ParseJsonDelete( JsonData json ) {
		var tmp_data = new Dictionary<int, List<CardSystemInfo>>();
		for( int i=0 ; i<json.Count ; ++i ) {
			JsonData row = json[i];

			int deck_index = 0;//デッキインデックス(0-7)
			int index = 0;//0-7
			string card_id = string.Empty;
			string user_has_card_id = string.Empty;
			bool is_borrowed = false;

			JsonData field;
			field = JsonDataExtensions.GetField( row, "deck_index" );
			if( field != null ) {
				deck_index = int.Parse( field.ToString() );
			}
			field = JsonDataExtensions.GetField( row, "index" );
			if( field != null ) {
				index = int.Parse( field.ToString() );
			}
			field = JsonDataExtensions.GetField( row, "card_id" );
			if( field != null ) {
				card_id = field.ToString();
			}
			field = JsonDataExtensions.GetField( row, "user_has_card_id" );
			if( field != null ) {
				user_has_card_id = field.ToString();
			}
			field = JsonDataExtensions.GetField( row, "is_borrowed" );
			if( field != null ) {
				is_borrowed = bool.Parse( field.ToString() );
			}

			// デッキがまだ存在しなかったら追加する
			if( ! tmp_data.ContainsKey( deck_index ) ) {
				tmp_data[deck_index] = new List<CardSystemInfo>();
			}

			if( card_id == "-1" ) {
				//回数追加ボタンで増やしたデッキ数分、空で受け取ってくることがある。
				//マスターデータ上-1は入れている
				continue;
			}
			
			CardSystemInfo card_system = new CardSystemInfo( card_id );
			// The borrowed check comes first here, and a friend card gets its scan and lend flags
			// set to false explicitly.
			if( is_borrowed ) {//フレンド貸出カードの場合
				card_system.m_UniqueData.Add( new CardSystemInfo.UniqueData( user_has_card_id, "-1") );
				card_system.m_IsScanedCard = false;//フレンド貸出はスキャンしない
				card_system.m_IsLendSetting = false;
				card_system.m_IsFriendCard = true;
			} else if( user_has_card_id != "-1" ) {//通常カードの場合
                // As in ParseJson, owned cards missing from the user's collection are left out.
                T_card_binder_data card_binder = UserCardDataManager.Get().Find(
						(T_card_binder_data find_data) => {
							return find_data.user_has_card_id == user_has_card_id;
						}
				);
				if( card_binder == null ){
					Debug.LogWarning( "Not Found UserHasCard !!!!! user_has_card_id:" + user_has_card_id );
					continue;
				}
				card_binder = new T_card_binder_data(card_binder);
				card_system.m_UniqueData.Add( new CardSystemInfo.UniqueData( user_has_card_id, "-1") );
				card_system.m_IsScanedCard = card_binder.is_serial_code != string.Empty;
				card_system.m_IsLendSetting = card_binder.is_rental;
				card_system.m_IsFriendCard = false;
			}
			
			tmp_data[deck_index].Add( card_system );
		}

		// Replaced as a whole on each call.
		delete_data = tmp_data;//変更を反映
	}
	static Dictionary<int, List<CardSystemInfo>> delete_data;
	//================================================================
	// 解析結果を保持
	//================================================================
	static Dictionary<int, LimitedDeck> limited_data;
	/// <summary>
	/// Each row is a whole deck with its cards nested under limited_deck_card_data; a later row
	/// with the same deck_index replaces an earlier one.
	/// </summary>
	public void ParseJsonLimited( JsonData json ) {
		var tmp_data = new Dictionary<int, LimitedDeck>();

		for( int i=0 ; i<json.Count ; ++i ) {
			JsonData row = json[i];

			List<CardSystemInfo> card_list = new List<CardSystemInfo>();

			int deck_index = 0;//デッキインデックス(0-7)
			int start_at = -1;
			int end_at = -1;
			
			JsonData field;
			field = JsonDataExtensions.GetField( row, "deck_index" );
			if( field != null ) {
				deck_index = (int)field;
			}
			field = JsonDataExtensions.GetField( row, "start_at" );
			if( field != null ) {
				start_at = (int)field;
			}
			field = JsonDataExtensions.GetField( row, "end_at" );
			if( field != null ) {
				end_at = (int)field;
			}

			JsonData card_data_list;
			card_data_list = JsonDataExtensions.GetField( row, "limited_deck_card_data" );
			if( card_data_list != null ) {
				// num is read once, before the loop.
				for( int index=0, num=card_data_list.Count; index<num ; ++index ) {
					int card_index = 0;
					string card_id = string.Empty;

					field = JsonDataExtensions.GetField( card_data_list[index], "index" );
					if( field != null ) {
						card_index = int.Parse( field.ToString() );
					}
					field = JsonDataExtensions.GetField( card_data_list[index], "card_id" );
					if( field != null ) {
						card_id = field.ToString();
					}
					
					if( card_id == "-1" ) {
						//回数追加ボタンで増やしたデッキ数分、空で受け取ってくることがある。
						//マスターデータ上-1は入れている
						continue;
					}

					CardSystemInfo card_system = new CardSystemInfo( card_id );

					// A limited card has an empty unique id plus the deck's period; it is not tied
					// to any owned card.
					card_system.m_UniqueData.Add( new CardSystemInfo.UniqueData( string.Empty, start_at,end_at ) );
					card_system.m_IsTimeLimited = true;

					card_list.Add( card_system );
				}
			}

			LimitedDeck new_deck = new LimitedDeck();
			new_deck.m_Idx = deck_index;
			new_deck.m_StartAt = start_at;
			new_deck.m_EndAt = end_at;
			new_deck.m_CardList = card_list;
			tmp_data[deck_index] = new_deck;
		}
		limited_data = tmp_data;

		// Checks the current selection against the new set, so a deck that was removed or has
		// expired drops the selection to 0.
		UpdateLimitedActive();

	}
	//================================================================
	// 更新
	//================================================================
	void UpdateLimitedActive() {
		// The checks short-circuit, so the indexer runs only when the key exists. Example: if deck
		// 2 is selected and its period has ended, the selection becomes 0. m_ActiveDeckId is not
		// changed here.
		if( limited_data == null 
		 || ! limited_data.ContainsKey( m_LimitedActiveDeckId )
		 || ! limited_data[ m_LimitedActiveDeckId ].IsEnableDate() ) {
			m_LimitedActiveDeckId = 0;//期間外になると未選択扱いに戻す
		}
	}

    /// <summary>
    /// Adds num separate instances; a num of zero or less adds nothing.
    /// </summary>
    public static void AddDeckList(ref List<CardSystemInfo> deck, string sys_id, int num){
        for (int j = 0; j < num; j++) {

            deck.Add(new CardSystemInfo(sys_id));
        }
    }
    public static int DeckMaxNum(){
        // The base count GameDefine.DECK_NUM_MAX plus the extra slots that
        // DigitalItemDeckSlotManager reports.
        return GameDefine.DECK_NUM_MAX + DigitalItemDeckSlotManager.GetAddDeckSlot();
    }
    //デッキスロット増加
    public static void AddDeck(){
        // The next id is Count + 1, which keeps the keys 1 to N in sequence as GetDeckData needs.
        // Example: with 3 decks and a max of 5, key 4 is added empty. Nothing happens at the max
        // or when the key already exists, and nothing is saved.
        int slotNum = data.Count + 1;
        if (slotNum <= DeckMaxNum() && !data.ContainsKey(slotNum)) {
            data.Add(slotNum, new List<CardSystemInfo>());
        }
    }
}
