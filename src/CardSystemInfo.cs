/*
 * Models a player's card holdings, where each CardSystemInfo pairs one card master record with a
 * list of per-copy UniqueData and flags for scanned, lent, friend and time-limited copies.
 * GetSumEachCardListCore builds such entries from the user's binder records, merging copies of one
 * card id by kind. The static helpers then count, filter, sort, merge, subtract and validate these
 * lists. Deck validation checks total count, per-card limits, leader count and usage windows in
 * that order, and IsValidDeckMyCardOnly then also rejects friend and time-limited copies. Several
 * helpers change the passed lists in place or through ref, while DeepCopyList, DefaultSort,
 * GetSumEachType and IsValidDeck build new lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

[Serializable]
public class CardSystemInfo
{
	// ユニーク情報管理
	public class UniqueData
	{
		/// <summary>
		/// The string "-1" marks an unset id; RemoveCard matches by m_UniqueId when m_OwnerUserId
		/// is "-1" and by m_OwnerUserId otherwise.
		/// </summary>
		public string m_UniqueId;				// ユニークID
		public string m_OwnerUserId;			// 所持UserID
		/// <summary>
		/// Start and end are compared with GameTimer.GetNowTime cast to int, and both ends count as
		/// usable: a copy with start 100 and end 200 is valid at 100 and at 200 but expired at 201.
		/// </summary>
		public int m_StartAt;					// 使用開始日時
		public int m_EndAt;						// 使用終了日時

		public UniqueData()
		{
			m_UniqueId		= "-1";
			m_OwnerUserId	= "-1";
			m_StartAt		= -1;
			m_EndAt			= -1;
		}

		public UniqueData(string unique_id, string owner_user_id = "-1")
		{
			m_UniqueId		= unique_id;
			m_OwnerUserId	= owner_user_id;
			m_StartAt		= -1;
			m_EndAt			= -1;
		}

		public UniqueData(string unique_id, int start_at, int end_at)
		{
			m_UniqueId		= unique_id;
			m_OwnerUserId	= "-1";
			m_StartAt		= start_at;
			m_EndAt			= end_at;
		}

		/// <summary>
		/// Builds new strings from both ids through ToCharArray, so neither id of the source may be
		/// null.
		/// </summary>
		public UniqueData(UniqueData obj)
		{
			m_UniqueId		= new string(obj.m_UniqueId.ToCharArray());
			m_OwnerUserId	= new string(obj.m_OwnerUserId.ToCharArray());
			m_StartAt		= obj.m_StartAt;
			m_EndAt			= obj.m_EndAt;
		}
	}
	public enum DECK_STATE{
		NONE,									// 何もなし
		INVALID_NOT_EXIST_LEADER,				// リーダーが存在しない
		INVALID_MANY_LEADER,					// リーダーが複数存在
		INVALID_NUM_LARGE,						// デッキの枚数が多すぎる
		INVALID_NUM_SMALL,						// デッキの枚数が少なすぎる
		INVALID_NUM_LARGE_ONCE,					// デッキに入れられる最大数を超えるカード
		INVALID_UNUSABLE_LIMITED_CARD,			// 期間限定カードが使用できない
		INVALID_UNUSABLE_FRIEND_CARD,			// フレンドカードが使用できない
		INVALID_UNUSABLE_LIMITED_AND_FRIEND_CARD,// 期間限定カードとフレンドカードが使用できない
		INVALID_EXPIRED_LIMITED_CARD,			// 使用期限が切れた期間限定カード
		VALID,									// 問題ない
	}
    public enum GET_TYPE
    {
        OTHER,
        FRIEND,
        SCAN,
        DIGITAL
    }

    public M_card m_Card;						// カード名
	/// <summary>
	/// Each element stands for one owned copy, so the list's Count is how many copies this entry
	/// represents in every sum below.
	/// </summary>
	public List<UniqueData> m_UniqueData = new List<UniqueData>();
												// ユニークデータ
	public bool m_IsScanedCard;					// スキャンしたカードか
	public bool m_IsLendSetting;				// 貸出設定がされているカードか
	public bool m_IsFriendCard;					// フレンドカードか
	public bool m_IsTimeLimited;				// 期間限定カードか

	public CardSystemInfo()
	{
	}

	/// <summary>
	/// The new list holds the same UniqueData objects, so adding or removing copies on one entry
	/// leaves the other's list alone, but editing a copy's fields shows through both.
	/// </summary>
	public CardSystemInfo(CardSystemInfo obj)
	{
		m_UniqueData	= new List<UniqueData>(obj.m_UniqueData);
		m_IsScanedCard	= obj.m_IsScanedCard;
		m_IsLendSetting	= obj.m_IsLendSetting;
		m_IsFriendCard	= obj.m_IsFriendCard;
		m_IsTimeLimited	= obj.m_IsTimeLimited;
		m_Card			= obj.m_Card;
	}

	/// <summary>
	/// Leaves m_Card null on an unknown id and only logs a warning; the static helpers in this
	/// class read m_Card fields without checking for null.
	/// </summary>
	public CardSystemInfo(string card_id)
	{
		this.m_Card = CardTable.Get(card_id);
		if(m_Card == null){
			Debug.LogWarning("CardSystemInfo() m_Card is null card_id:" + card_id);
		}
	}

	/// <summary>
	/// Comparers are tried in order and the first nonzero result decides: leaders first, then cost,
	/// color id and card id ascending, then scanned, friend and time-limited copies ahead of the
	/// rest.
	/// </summary>
	static private readonly List<Func<CardSystemInfo,CardSystemInfo,int>> DEFAULT_SORT = new List<Func<CardSystemInfo,CardSystemInfo,int>>() {
		(a, b) => CompareLeaderDesc(a, b)		// リーダー優先
		,(a, b) => CompareLevelAsc(a, b)		// 召喚レベル昇順
		,(a, b) => CompareColorAsc(a, b)		// 召喚属性昇順
		,(a, b) => CompareIdAsc(a, b)			// カードID昇順
		,(a, b) => CompareScanedDesc(a, b)		// スキャン済みカード優先
		,(a, b) => CompareFriendAsc(a, b)		// フレンドカード優先
		,(a, b) => CompareLimitedAsc(a, b)		// 期間限定カード優先
	};

	/// <summary>
	/// Always assigns a fresh list to target, empty when from is null or empty, so callers never
	/// receive null.
	/// </summary>
	static public void DeepCopyList(out List<CardSystemInfo> target, List<CardSystemInfo> from)
	{
		target = new List<CardSystemInfo>();
		if( from==null || 0 >= from.Count )
			return;

		foreach( var elem in from )
		{
			target.Add(new CardSystemInfo(elem));
		}
	}

	/// <summary>
	/// Counts copies rather than entries: entries holding 2 and 3 copies give 5.
	/// </summary>
	static public int CalcSumAll(List<CardSystemInfo> card_list)
	{
		if( card_list==null || 0 >= card_list.Count ) return 0;
		int sum = 0;
		foreach( var card in card_list )
		{
			sum += card.m_UniqueData.Count;
		}
		return sum;
	}

	/// <summary>
	/// Counts distinct card ids, so a scanned and a normal entry of one card count once;
	/// List.Contains makes this quadratic in the entry count.
	/// </summary>
	static public int CalcSumCardType(List<CardSystemInfo> card_list)
	{
		if( card_list==null || 0 >= card_list.Count ) return 0;
		List<string> list = new List<string>();
		foreach( var card in card_list )
		{
			if( !list.Contains(card.m_Card.id) )
			{
				list.Add(card.m_Card.id);
			}
		}
		return list.Count;
	}

	/// <summary>
	/// On null or empty input num and money keep whatever values the caller passed in. Otherwise an
	/// entry with 3 copies and sell_money 100 adds 3 to num and 300 to money.
	/// </summary>
	static public void CalcSellParam(List<CardSystemInfo> card_list, ref int num, ref int money )
	{
		if( card_list==null || 0 >= card_list.Count ) return;
		int sum_num = 0;
		int sum_money = 0;
		
		foreach( var card in card_list )
		{
			int sum = card.m_UniqueData.Count;
			sum_num += sum;
			sum_money += sum*card.m_Card.sell_money; 
		}
		money = sum_money;
		num = sum_num;
	}

	/// <summary>
	/// Each filter receives the previous filter's output; a filter returning null stops the chain,
	/// and a null result is replaced with an empty list so card_list is never null afterwards.
	/// </summary>
	static public void CardSearch(ref List<CardSystemInfo> card_list, List<Func<List<CardSystemInfo>,List<CardSystemInfo>>> compare_list)
	{
		if( compare_list!=null && 0 < compare_list.Count )
		{
			if( card_list!=null && 0 < card_list.Count )
			{
				for( int i=0,size=compare_list.Count; i<size && card_list!=null; i++ )
				{
					card_list = compare_list[i](card_list);
				}
			}
		}
		if(card_list == null)
		{
			card_list = new List<CardSystemInfo>();
		}
	}

	/// <summary>
	/// Sorts in place by chaining the comparers; List.Sort is not stable, so entries that tie on
	/// every comparer may come out in any order.
	/// </summary>
	static public void CardSort(ref List<CardSystemInfo> card_list, List<Func<CardSystemInfo,CardSystemInfo,int>> compare_list)
	{
		if( card_list==null || 0 >= card_list.Count || compare_list==null || 0 >= compare_list.Count )
			return;
		
		card_list.Sort( (a, b) => {
			foreach( var fn in compare_list )
			{
				int ret = fn(a, b);
				if( 0 != ret )
				{
					return ret;
				}
			}
			return 0;
		});
	}

	/// <summary>
	/// Discards the status values and keeps only the state.
	/// </summary>
	static public DECK_STATE IsValidDeck(List<CardSystemInfo> deck_card, CardSystemInfo leader_card=null)
	{
		List<int> dummy_status;
		return IsValidDeck(deck_card, leader_card, out dummy_status);
	}

    /// <summary>
    /// The checks stop at the first failure, and status_values then holds one number for that
    /// failure: the total count, the highest per-card count, the leader count or the number of
    /// expired copies.
    /// </summary>
    static public DECK_STATE IsValidDeck(List<CardSystemInfo> deck_card, CardSystemInfo leader_card, out List<int> status_values)
    {
        status_values = new List<int>();
        if (deck_card == null)
            return DECK_STATE.INVALID_NUM_SMALL;

        // デッキとリーダーのリストを作成する
        List<CardSystemInfo> all_list;
        // Works on a deep copy with the leader appended, so the leader counts toward the total of
        // 51 and the caller's lists are not changed.
        DeepCopyList(out all_list, deck_card);
        if (leader_card != null)
            all_list.Add(new CardSystemInfo(leader_card));

        // Read once so every time-limited copy is judged against the same moment.
        int now = (int)GameTimer.GetNowTime();

        // 上のチェックに使う枚数情報等を計算しつつ 1回でチェック
        int sum = 0;
        int max_num = 0;
        int sum_over_use_time_limit_card = 0 ;

        Dictionary<string, int> sum_card = new Dictionary<string, int>();
        bool is_over_num = false;

        foreach (CardSystemInfo elem in all_list)
        {
            sum += elem.m_UniqueData.Count;// 全体のカード総数

            // Totals are kept per card id across entries, so scanned, normal and limited entries
            // of one card add up together.
            if (!sum_card.ContainsKey(elem.m_Card.id))
            {
                sum_card[elem.m_Card.id] = elem.m_UniqueData.Count;
            }
            else
            {
                sum_card[elem.m_Card.id] += elem.m_UniqueData.Count;
            }

            // Tested on the running total after each entry: with in_deck_num 3, a normal entry of
            // 2 and a scanned entry of 2 of the same id reach 4 and set the flag.
            if (sum_card[elem.m_Card.id] > elem.m_Card.in_deck_num)
            {
                is_over_num = true;
            }

            // max_num is the largest running total of any id, which is what gets reported with
            // INVALID_NUM_LARGE_ONCE.
            if (sum_card[elem.m_Card.id] > max_num)
            {
                max_num = sum_card[elem.m_Card.id];
            }
			
			// 使用期間の確認
			if (elem.m_IsTimeLimited) {
				foreach(UniqueData data in elem.m_UniqueData) {
					// Only entries flagged time-limited are checked, and each copy outside its
					// start–end window counts once.
					if (now < data.m_StartAt || now > data.m_EndAt) {
						++sum_over_use_time_limit_card;
					}
				}
			}
        }

        // カード枚数チェック
        if (sum != 51)
        {
            // The deck plus leader must hold exactly 51 copies; 50 gives INVALID_NUM_SMALL with
            // status [50] and 52 gives INVALID_NUM_LARGE with [52].
            status_values.Add(sum);
            if (sum < 51)
            {
                return DECK_STATE.INVALID_NUM_SMALL;
            }
            return DECK_STATE.INVALID_NUM_LARGE;
        }

        // デッキに入れられる最大数を超えていないか
        if (is_over_num)
        {
            status_values.Add(max_num);
            return DECK_STATE.INVALID_NUM_LARGE_ONCE;
        }

        // リーダーがいるか
        List<CardSystemInfo> leader_list = all_list.FindAll((info) => {
            return info.m_Card.card_type_id == "1";
        });

        // Entries with card_type_id "1" are the leaders here; none at all gives
        // INVALID_NOT_EXIST_LEADER with status [0].
        if (leader_list == null || leader_list.Count == 0)
        {
            status_values.Add(0);
            return DECK_STATE.INVALID_NOT_EXIST_LEADER;
        }
        else
        {
            int leader_num = 0;
            foreach (CardSystemInfo leader in leader_list)
            {
                leader_num += leader.m_UniqueData.Count;
            }

            // Leader entries that hold no copies are reported as INVALID_NUM_SMALL with their
            // count, and more than one leader copy as INVALID_MANY_LEADER.
            if (leader_num <= 0)
            {
                status_values.Add(leader_num);
                return DECK_STATE.INVALID_NUM_SMALL;
            }
            if (leader_num > 1)
            {
                status_values.Add(leader_num);
                return DECK_STATE.INVALID_MANY_LEADER;
            }
        }

		// 使用制限切れの確認
		if (sum_over_use_time_limit_card > 0) {
			// Reached only after count, per-card and leader checks pass, so an expired copy is
			// reported only for an otherwise valid deck.
			status_values.Add(sum_over_use_time_limit_card);
			return DECK_STATE.INVALID_EXPIRED_LIMITED_CARD;
		}
		
        return DECK_STATE.VALID;

    }

	/// <summary>
	/// Runs the normal check first and only narrows a VALID result; any earlier failure is returned
	/// unchanged with its status values.
	/// </summary>
	static public DECK_STATE IsValidDeckMyCardOnly(List<CardSystemInfo> deck_card, CardSystemInfo leader_card, out List<int> status_values)
	{
		DECK_STATE status = IsValidDeck(deck_card, leader_card, out status_values);
		bool is_limited = false;
		int limited_count = 0;
		bool is_friend = false;
		int friend_count = 0;
		
		// Friend and time-limited copies are counted from the caller's original lists, with the
		// leader counted separately.
		if (status == DECK_STATE.VALID) {
			// Dectを調査
			if (deck_card != null && deck_card.Count > 0) {
				List<CardSystemInfo> limited_cards = deck_card.FindAll((_info) => {return _info.m_IsTimeLimited;});
				limited_count += CalcSumAll(limited_cards);
			}
			
			if (leader_card != null && leader_card.m_IsTimeLimited) {
				limited_count += leader_card.m_UniqueData.Count;
			}
			
			is_limited = (limited_count > 0);
			
			// Dectを調査
			if (deck_card != null && deck_card.Count > 0) {
				List<CardSystemInfo> friend_cards = deck_card.FindAll((_info) => {return _info.m_IsFriendCard;});
				friend_count += CalcSumAll(friend_cards);
			}

			if (leader_card != null && leader_card.m_IsFriendCard) {
				friend_count += leader_card.m_UniqueData.Count;
			}
			
			is_friend = (friend_count > 0);
			
			// When both kinds are present the combined state wins and status_values gets the
			// limited count, then the friend count.
			if (is_limited && is_friend) {
				status = DECK_STATE.INVALID_UNUSABLE_LIMITED_AND_FRIEND_CARD;
				status_values.Add(limited_count);
				status_values.Add(friend_count);
			} else if (is_limited) {
				status = DECK_STATE.INVALID_UNUSABLE_LIMITED_CARD;
				status_values.Add(limited_count);
			} else if (is_friend) {
				status = DECK_STATE.INVALID_UNUSABLE_FRIEND_CARD;
				status_values.Add(friend_count);
			}
		}
		return status;
	}

	/// <summary>
	/// Whole collection, rental copies included.
	/// </summary>
	static public List<CardSystemInfo> GetSumEachCardList()
	{
		return GetSumEachCardListCore(false, false);
	}

    static public List<CardSystemInfo> GetSumEachBattleCardList()
    {
        return GetSumEachCardListCore(true, false);
    }

	/// <summary>
	/// Groups every binder record into one entry per card id and kind. Records with a start time
	/// become time-limited entries, records with a non-empty serial code become scanned entries,
	/// and the rest become normal entries. The result lists time-limited entries, then scanned,
	/// then normal. Both public wrappers pass ignore_lend as false.
	/// </summary>
	static public List<CardSystemInfo> GetSumEachCardListCore( bool _battleOnly, bool ignore_lend )
	{
		Dictionary<string, CardSystemInfo> timelimit_card = new Dictionary<string,CardSystemInfo>();			// 期間限定カード
        Dictionary<string, CardSystemInfo> normal_card = new Dictionary<string, CardSystemInfo>();				// 普通カード
        Dictionary<string, CardSystemInfo> am_card = new Dictionary<string,CardSystemInfo>();					// 通常スキャンカード
        List<T_card_binder_data> user_card_data = UserCardDataManager.Get();
        foreach (T_card_binder_data card in user_card_data) {
            // Only card_type_id "2" or "3" passes; this looks up the card table once per record.
            if ( _battleOnly ) {
                // バトル用のカード種別に絞る
                string cardklass = CardTable.Get(card.card_id).card_type_id;
                if( !(cardklass=="2" || cardklass=="3" ) )
                    continue;
            }
            if (ignore_lend && card.is_rental) {
                continue;
            }

            // A start time other than -1 takes precedence, so a time-limited record with a serial
            // code still goes to the time-limited group.
            if (card.start_at != -1) {
                if (timelimit_card.ContainsKey(card.card_id)) {
                    // Later records are inserted at index 0, so within an entry the copies end up
                    // in reverse record order; ReplaceOldGetCard and ReplaceNewGetCard read from
                    // the front and back of this order.
                    timelimit_card[card.card_id].m_UniqueData.Insert(0, new UniqueData(card.user_has_card_id, card.start_at, card.end_at));
                }
                else {
                    CardSystemInfo tmp_info = new CardSystemInfo(card.card_id);
                    tmp_info.m_UniqueData.Add(new UniqueData(card.user_has_card_id, card.start_at, card.end_at));
                    tmp_info.m_IsTimeLimited = true;
                    timelimit_card[card.card_id] = tmp_info;
                }
            }
            else if (card.is_serial_code != String.Empty) {
                // The lend flag is a logical OR: one rental copy marks the whole merged entry as
                // lent.
                if (am_card.ContainsKey(card.card_id))
                {
                    am_card[card.card_id].m_UniqueData.Insert(0, new UniqueData(card.user_has_card_id));
                    if (card.is_rental) {
                        am_card[card.card_id].m_IsLendSetting = true;
                    }
                }
                else
                {
                    CardSystemInfo tmp_info = new CardSystemInfo(card.card_id);
                    tmp_info.m_UniqueData.Add(new UniqueData(card.user_has_card_id));
                    tmp_info.m_IsScanedCard = true;
                    tmp_info.m_IsLendSetting = card.is_rental;
                    am_card[card.card_id] = tmp_info;
                }
            }
			else{
				if( normal_card.ContainsKey(card.card_id) )
				{
					normal_card[card.card_id].m_UniqueData.Insert(0, new UniqueData(card.user_has_card_id));
                    if (card.is_rental)
                    {
                        normal_card[card.card_id].m_IsLendSetting = true;
                    }
                }
				else
				{
					CardSystemInfo tmp_info = new CardSystemInfo(card.card_id);
					tmp_info.m_UniqueData.Add(new UniqueData(card.user_has_card_id));
					tmp_info.m_IsScanedCard = false;
					tmp_info.m_IsLendSetting = card.is_rental;
					normal_card[card.card_id] = tmp_info;
				}
			}
		}
		List<CardSystemInfo> ret_data = new List<CardSystemInfo>();			// 戻り値
		// Group order is fixed here, but order within a group follows dictionary enumeration.
		if (timelimit_card.Values.Count > 0) {
			ret_data.AddRange(timelimit_card.Values);
		}
		if(am_card.Values.Count > 0)
		{
			ret_data.AddRange(am_card.Values);
		}
		if(normal_card.Values.Count > 0)
		{
			ret_data.AddRange(normal_card.Values);
		}
		
		return ret_data;
	}

    /// <summary>
    /// Builds one entry per rental record without merging, so two lent copies of one card give two
    /// entries of one copy each.
    /// </summary>
    static public List<CardSystemInfo> FindRendCardList()
    {
        List<CardSystemInfo> ret_data = new List<CardSystemInfo>();
        List<T_card_binder_data> user_card_data = UserCardDataManager.Get();

        foreach (T_card_binder_data card in user_card_data)
        {
            if (card.is_rental)
            {
                CardSystemInfo tmp_info = new CardSystemInfo(card.card_id);
                tmp_info.m_IsFriendCard = false;
                tmp_info.m_IsLendSetting = true;
                // A record counts as scanned when its serial code is non-empty, the same test
                // GetSumEachCardListCore uses.
                tmp_info.m_IsScanedCard = !(card.is_serial_code == string.Empty);
                tmp_info.m_UniqueData.Add(new UniqueData(card.user_has_card_id));

                ret_data.Add(tmp_info);
            }
        }

        return ret_data;
    }

	/// <summary>
	/// Edits and returns the same list; a negative now means the current game time.
	/// </summary>
	static public List<CardSystemInfo> RemoveExpiredCard(List<CardSystemInfo> card_list, int now=-1)
	{
		if (now < 0) now = (int)GameTimer.GetNowTime();
		
		for (int i = card_list.Count - 1, size = 0; i >= size; --i) {
			if (!card_list[i].m_IsTimeLimited) continue;
			
			for (int j = card_list[i].m_UniqueData.Count - 1, size_j = 0; j >= size_j; --j) {
				UniqueData unique_data = card_list[i].m_UniqueData[j];
				// A copy expires outside its inclusive window; the last copy is never removed from
				// the list, the whole entry is dropped instead.
				if (now < unique_data.m_StartAt || now > unique_data.m_EndAt) {
					if (card_list[i].m_UniqueData.Count > 1) {
						card_list[i].m_UniqueData.RemoveAt(j);
					}else{
						card_list.RemoveAt(i);
					}
				}
			}
		}
		
		return card_list;
	}

	/// <summary>
	/// Replaces the card's copies with the first copies of the matching entry in base_data, keeping
	/// their number; without base_data the whole collection is rebuilt by GetSumEachCardList.
	/// </summary>
	static public void ReplaceOldGetCard( CardSystemInfo card , List<CardSystemInfo> base_data = null)
	{
		if( card==null ) return;
		if(base_data==null){
			base_data = CardSystemInfo.GetSumEachCardList();
		}
		// Matches on card id and the friend, scanned and time-limited flags; the lend flag is not
		// compared.
		var found = base_data.Find(data =>	( data.m_Card.id == card.m_Card.id && data.m_IsFriendCard == card.m_IsFriendCard && data.m_IsScanedCard == card.m_IsScanedCard && data.m_IsTimeLimited == card.m_IsTimeLimited));
		if( found==null )
		{
			Debug.LogWarning("Not found Card !!!!! id:"+card.m_Card.id+" friend:"+card.m_IsFriendCard+" scaned:"+card.m_IsScanedCard );
			return;
		}
		int size = card.m_UniqueData.Count;
		card.m_UniqueData.Clear();
		// With 5 copies found and 2 on the card, indices 0 and 1 are taken; GetRange throws when
		// the card holds more copies than the match.
		card.m_UniqueData.AddRange(new CardSystemInfo(found).m_UniqueData.GetRange(0, size));
	}

	/// <summary>
	/// Same lookup as ReplaceOldGetCard but takes copies from the end of the match's list.
	/// </summary>
	static public void ReplaceNewGetCard( CardSystemInfo card , List<CardSystemInfo> base_data = null)
	{
		if( card==null ) return;
		if(base_data==null){
			base_data = CardSystemInfo.GetSumEachCardList();
		}
		var found = base_data.Find(data =>	( data.m_Card.id == card.m_Card.id && data.m_IsFriendCard == card.m_IsFriendCard && data.m_IsScanedCard == card.m_IsScanedCard && data.m_IsTimeLimited == card.m_IsTimeLimited));
		if( found==null )
		{
			Debug.LogWarning("Not found Card !!!!! id:"+card.m_Card.id+" friend:"+card.m_IsFriendCard+" scaned:"+card.m_IsScanedCard );
			return;
		}
		int size = card.m_UniqueData.Count;
		card.m_UniqueData.Clear();
		// With 5 copies found and 2 on the card, indices 3 and 4 are taken.
		card.m_UniqueData.AddRange(new CardSystemInfo(found).m_UniqueData.GetRange(found.m_UniqueData.Count-size, size));
	}

	/// <summary>
	/// Removes matching copies from target_list in place, one target copy per remove copy, dropping
	/// an entry once its last copy goes.
	/// </summary>
	static public void RemoveCard(ref List<CardSystemInfo> target_list, List<CardSystemInfo> remove_list)
	{
		if( target_list==null || 0 >= target_list.Count || remove_list == null || 0 >= remove_list.Count )
			return;

		List<CardSystemInfo> copy_list;
		// Copies of remove_list are consumed as they match, so one remove copy cancels at most one
		// target copy and the caller's remove_list keeps its copies.
		DeepCopyList(out copy_list, remove_list);

		for( int i=target_list.Count-1,size=0; i>=size; --i)
		{
			// The i bound guard is needed because target_list.RemoveAt(i) below can leave i past
			// the end.
			for( int j=copy_list.Count-1,size2=0; j>=size2 && i < target_list.Count; --j )
			{
				CardSystemInfo target = target_list[i];
				CardSystemInfo elem = copy_list[j];
				// Entries must agree on card id and all four flags, lend setting included, before
				// copies are compared.
				if( target.m_Card.id != elem.m_Card.id || target.m_IsFriendCard != elem.m_IsFriendCard || target.m_IsLendSetting != elem.m_IsLendSetting || target.m_IsScanedCard != elem.m_IsScanedCard || target.m_IsTimeLimited != elem.m_IsTimeLimited )
					continue;
				
				bool is_removed = false;
				int target_index = -1;
				int remove_index = -1;
				for( int k=target.m_UniqueData.Count-1,size3=0; k>=size3; --k )
				{
					UniqueData check_unique = target.m_UniqueData[k];
					// Copies without an owner are matched by unique id, owned copies by owner id.
					if( check_unique.m_OwnerUserId == "-1" )
					{
						remove_index = elem.m_UniqueData.FindIndex( (rmv_unq)=>{ return rmv_unq.m_UniqueId == check_unique.m_UniqueId; } );
					}
					else
					{
						remove_index = elem.m_UniqueData.FindIndex( (rmv_unq)=>{ return rmv_unq.m_OwnerUserId == check_unique.m_OwnerUserId; } );
					}
					// 削除対象が見つからない
					if( remove_index == -1 )
						continue;

					target_index = k;
					// The last copy removes the whole entry rather than leaving an entry with no
					// copies.
					if( copy_list[j].m_UniqueData.Count <= 1 )
					{
						copy_list.RemoveAt(j);
						is_removed = true;
					}
					else
					{
						copy_list[j].m_UniqueData.RemoveAt(remove_index);
					}
					if( target_list[i].m_UniqueData.Count <= 1 )
					{
						target_list.RemoveAt(i);
						is_removed = true;
					}
					else
					{
						target_list[i].m_UniqueData.RemoveAt(target_index);
					}
					// Once either entry is gone its index no longer points at the same entry, so
					// the copy loop stops and the search moves to the next remove entry.
					if( is_removed )
					{
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Time-limited entries use the OTHER bucket and friend entries the FRIEND bucket, each merged
	/// under one card id. The flags of the first entry in each bucket are the ones kept.
	/// </summary>
	static public List<CardSystemInfo> GetSumEachType(List<CardSystemInfo> card_list)
	{
		// カードIDをキーとしたマップ
		Dictionary<string,Dictionary<GET_TYPE,CardSystemInfo>> map = new Dictionary<string, Dictionary<GET_TYPE,CardSystemInfo>>();
		foreach ( CardSystemInfo target in card_list )
		{
			GET_TYPE type;
			// Time-limited is tested first, then friend, then scanned, so a scanned friend copy
			// falls in the FRIEND bucket.
			if (target.m_IsTimeLimited) {
				type = GET_TYPE.OTHER;
			} else if ( target.m_IsFriendCard ){
				type = GET_TYPE.FRIEND;
			} else if ( target.m_IsScanedCard ){
				type = GET_TYPE.SCAN;
			} else {
				type = GET_TYPE.DIGITAL;
			}

			if(!map.ContainsKey(target.m_Card.id)){
				map[target.m_Card.id] = new Dictionary<GET_TYPE, CardSystemInfo>();
			}
			
			Dictionary<GET_TYPE,CardSystemInfo> types = map[target.m_Card.id];
			if( !types.ContainsKey(type) ){
				// The first entry is copied, so appending later copies' lists changes the merged
				// entry and never the input entries; the lend flag is OR-ed across merged entries.
				types[type] = new CardSystemInfo(target);
			}else{
				types[type].m_UniqueData.AddRange(new List<UniqueData>(target.m_UniqueData)); 
                if(target.m_IsLendSetting)
                {
                    types[type].m_IsLendSetting = true;
                }
			}
		}
		List<CardSystemInfo> ret_list = new List<CardSystemInfo>();
		foreach( Dictionary<GET_TYPE,CardSystemInfo> List_data in map.Values)
		{
			ret_list.AddRange(List_data.Values.ToList());
		}
		return ret_list;
	}

	/// <summary>
	/// Sorts a deep copy, leaving the caller's list order as it was; entries in both lists still
	/// share their UniqueData objects.
	/// </summary>
	static public List<CardSystemInfo> DefaultSort(List<CardSystemInfo> card_list)
	{
		List<CardSystemInfo> copy_list;
		CardSystemInfo.DeepCopyList(out copy_list, card_list);
		
		CardSort(ref copy_list, DEFAULT_SORT);

		return copy_list;
	}

	/// <summary>
	/// Ids are compared as numbers, so "9" sorts before "10"; an id that does not parse makes the
	/// pair tie.
	/// </summary>
	static public int CompareIdAsc(CardSystemInfo a, CardSystemInfo b)
	{
		try{
			return int.Parse(a.m_Card.id) - int.Parse(b.m_Card.id);
		}catch{
			return 0;
		}
	}

	static public int CompareIdDesc(CardSystemInfo a, CardSystemInfo b)
	{
		try{
			return int.Parse(b.m_Card.id) - int.Parse(a.m_Card.id);
		}catch{
			return 0;
		}
	}

	/// <summary>
	/// A value of -1 is treated as below every other value, so it comes first ascending and last in
	/// CompareStrikeDesc; the same holds for power.
	/// </summary>
	static public int CompareStrikeAsc(CardSystemInfo a, CardSystemInfo b)
	{
		if( a.m_Card.strike == b.m_Card.strike ) return 0;
		if( b.m_Card.strike == -1 ) return  1;
		if( a.m_Card.strike == -1 ) return -1;
		return a.m_Card.strike - b.m_Card.strike;
	}

	static public int CompareStrikeDesc(CardSystemInfo a, CardSystemInfo b)
	{
		if( a.m_Card.strike == b.m_Card.strike ) return 0;
		if( a.m_Card.strike == -1 ) return  1;
		if( b.m_Card.strike == -1 ) return -1;
		return b.m_Card.strike - a.m_Card.strike;
	}

	static public int CompareLevelAsc(CardSystemInfo a, CardSystemInfo b)
	{
		return a.m_Card.cost - b.m_Card.cost;
	}

	static public int CompareLevelDesc(CardSystemInfo a, CardSystemInfo b)
	{
		return b.m_Card.cost - a.m_Card.cost;
	}

	static public int ComparePowerAsc(CardSystemInfo a, CardSystemInfo b)
	{
		if( a.m_Card.power == b.m_Card.power ) return 0;
		if( b.m_Card.power == -1 ) return  1;
		if( a.m_Card.power == -1 ) return -1;
		return a.m_Card.power - b.m_Card.power;
	}

	static public int ComparePowerDesc(CardSystemInfo a, CardSystemInfo b)
	{
		if( a.m_Card.power == b.m_Card.power ) return 0;
		if( a.m_Card.power == -1 ) return  1;
		if( b.m_Card.power == -1 ) return -1;
		return b.m_Card.power - a.m_Card.power;
	}

	static public int CompareColorAsc(CardSystemInfo a, CardSystemInfo b)
	{
		try{
			return int.Parse(a.m_Card.color_id) - int.Parse(b.m_Card.color_id);
		}catch{
			return 0;
		}
	}

	static public int CompareColorDesc(CardSystemInfo a, CardSystemInfo b)
	{
		try{
			return int.Parse(b.m_Card.color_id) - int.Parse(a.m_Card.color_id);
		}catch{
			return 0;
		}
	}

	/// <summary>
	/// Only card_type_id "1" is moved ahead; any two other differing types tie and are left to
	/// later comparers.
	/// </summary>
	static public int CompareLeaderDesc(CardSystemInfo a, CardSystemInfo b)
	{
		if( a.m_Card.card_type_id == b.m_Card.card_type_id ) return 0;
		if( a.m_Card.card_type_id == "1" ) return -1;
		if( b.m_Card.card_type_id == "1" ) return  1;
		return 0;
	}

	/// <summary>
	/// These three flag comparers all place the true side first, whatever their names say.
	/// </summary>
	static public int CompareScanedDesc(CardSystemInfo a, CardSystemInfo b)
	{
		if( a.m_IsScanedCard == b.m_IsScanedCard ) return 0;
		if( a.m_IsScanedCard ) return -1;
		return 1;
	}

	static public int CompareFriendAsc(CardSystemInfo a, CardSystemInfo b)
	{
		if( a.m_IsFriendCard == b.m_IsFriendCard ) return 0;
		if( a.m_IsFriendCard ) return -1;
		return 1;
	}

	static public int CompareLimitedAsc(CardSystemInfo a, CardSystemInfo b)
	{
		if( a.m_IsTimeLimited == b.m_IsTimeLimited ) return 0;
		if( a.m_IsTimeLimited ) return -1;
		return 1;
	}
}
