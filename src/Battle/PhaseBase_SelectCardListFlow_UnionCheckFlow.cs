/*
 * Handles picking cards from a scrolling battle card list and runs a union skill as a step-by-step
 * state flow. Picks are stored in selection order in parallel arrays of UIDs and position indices.
 * The arrays stay packed when a pick is cancelled. Each selection rule (character, differing
 * character, SysID, level, total cost, count) keeps its own list of cards it dimmed. A cancel can
 * then release only the cards that no remaining pick still justifies, and the dim state of the
 * whole list is rebuilt afterwards. UnionCheckFlow is driven by repeated Update calls through cost
 * check, confirmation, energy payment, hand drop and logging. UnionEffectFlow's Init moves the
 * chosen card from the hand into the character list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	/// <remarks>
	/// PhaseBase:戦闘フェイズ入り口
	/// </remarks>
	public partial class PhaseBase
	{
		/// <summary>
		/// カードリストのフロー
		/// </summary>
		public partial class SelectCardListFlow
		{

			/// <summary>
			/// カードリストのステート
			/// </summary>
			public enum STATE
			{
				NONE,
				WAIT,
				SELECT,
				DETAIL,
				COMPLETE,
				LOG_PLAY,
			}

			public enum SELECT_PARAM
			{
				NUM,				//位選択数
				POS_INDEX_START,	//いサーバー送付ポジインデックス（末尾から）
			}

			#region 公開関数


			/// <summary>
			/// カードリストを格納する
			/// </summary>
			/// <param name='comp_func'>
			/// 格納した後に呼ばれる完了関数.
			/// </param>
			public void OutDrop( Action comp_func )
			{
				// Only a list whose selection has reached COMPLETE is stored; in any other state
				// the call does nothing and comp_func is never invoked.
				if( m_State == STATE.COMPLETE )
				{
					Field.Instance.BlackBackOut();
					// SelectComplete and the caller's callback run only after the list animation
					// ends, while state and position below are cleared at once, before that
					// animation finishes.
					Field.Instance.m_ScrollCardList.OutSelectDrop
					(
					       m_Player,
					       delegate
					       {
						SelectComplete();
						if( comp_func != null )
						{
							comp_func();
						}
					}
					);
					m_State = STATE.NONE;
					m_Position = CardInfo.POSITION.NONE;
				}
			}

			/// <summary>
			/// カードリストを格納する
			/// </summary>
			/// <param name='comp_func'>
			/// 格納した後に呼ばれる完了関数.
			/// </param>
			public void OutbyForce( Action comp_func )
			{
				// Unlike OutDrop this runs in any state and cancels every pick first, so cost,
				// per-character counts and rule dim lists are unwound before the list is hidden
				// with Out rather than OutSelectDrop.
				SelectCardClear();
				Field.Instance.BlackBackOut();
				Field.Instance.m_ScrollCardList.Out(
				       delegate
				       {
					SelectComplete();
					if( comp_func != null )
					{
						comp_func();
					}
				}
				);
				m_State = STATE.NONE;
				m_Position = CardInfo.POSITION.NONE;
			}

			/// <summary>
			/// 選択した数を取得する
			/// </summary>
			/// <returns>
			/// 選択した数.
			/// </returns>
			public int GetSelectNum()
			{
				return m_SelectNum;
			}

			/// <summary>
			/// 選択したカードを取得する
			/// </summary>
			/// <returns>
			/// カードクラス.
			/// </returns>
			/// <param name='index'>
			/// カードを選択した順.
			/// </param>
			public Card GetSelectCard( int index )
			{
				// index is a selection order, not a list position; the stored UID is found by a
				// linear search over the first m_CardNum cards, and null comes back if no listed
				// card has it.
				int uid = m_SelectUID[index];
				for( int i = 0; i < m_CardNum; ++i )
				{
					CardInfo info = m_CardList[i];
					if( info.UID == uid )
					{
						return m_CardList[i].Card;
					}
				}
				return null;
			}

			/// <summary>
			/// 選択していないカードを取得する
			/// </summary>
			/// <returns>
			/// カードクラスのリスト.
			/// </returns>
			public List<CardInfo> GetNotSelectCard(){
				List<CardInfo> not_select_info = new List<CardInfo>();
				// A card is added once when it differs from every selected UID.
				for (int i2 = 0 ; i2 < m_CardNum ; ++i2){
					CardInfo info = m_CardList[i2];
					bool is_select = false;
					for (int i = 0 ; i < m_HeadDrawNum ; ++i){
						int uid = m_SelectUID[i];
						if (info.UID == uid){
							is_select = true;
							break;
						}
					}
					if (!is_select){
						// Unselected cards keep their list order in the result.
						not_select_info.Add(info);
					}
				}
				return not_select_info;
			}

			/// <summary>
			/// 選択したカードのポジションインデックスを取得する
			/// </summary>
			/// <returns>
			/// ポジションインデックス.
			/// </returns>
			/// <param name='index'>
			/// カードを選択した順.
			/// </param>
			public int GetSelectCardIndex( int index )
			{
				// Returns the PosIndex recorded when the card was added, so it reflects where the
				// card was at selection time; slots freed by a cancel hold -1.
				return m_SelectPosIndex[index];
			}

			#endregion
			#region 内部関数

			/// <summary>
			/// 既にカードが選択されているかを調べる
			/// </summary>
			/// <returns>
			/// 選択した順のインデックス.
			/// </returns>
			/// <param name='info'>
			/// カード情報.
			/// </param>
			int IsExistCard( CardInfo info )
			{
				// Gives the selection-order slot holding the card's UID, or -1 if none; UIDs of
				// zero or below are skipped, so empty slots, which hold -1, never match.
				int cnt = -1;
				for( int i = 0; i < m_SelectUID.Length; ++i )
				{
					if( m_SelectUID[i] > 0 && m_SelectUID[i] == info.UID )
					{
						cnt = i;
						break;
					}
				}
				return cnt;
			}

			/// <summary>
			/// カード選択をキャンセルする
			/// </summary>
			/// <param name='index'>
			/// 選択したカードの順番
			/// </param>
			/// <param name='info'>
			/// カード情報
			/// </param>
			void SelectCardCancel( int index, CardInfo info )
			{
				// Removes slot index and shifts later slots down one so picks stay packed in
				// order, e.g. UIDs [7,9,4,-1] cancelling index 1 becomes [7,4,-1,-1].
				m_SelectUID[index] = -1;
				m_SelectPosIndex[index] = -1;
				for( int i = index + 1; i < m_SelectUID.Length; ++i )
				{
					m_SelectUID[i - 1] = m_SelectUID[i];
					m_SelectPosIndex[i - 1] = m_SelectPosIndex[i];
				}
				// The shift loop leaves the last slot holding its old value, so it is cleared
				// here.
				m_SelectUID[m_SelectUID.Length - 1] = -1;
				m_SelectPosIndex[m_SelectPosIndex.Length - 1] = -1;
				// The running cost drops so the total cost rule below sees the budget freed by
				// this card.
				m_SelectCost -= info.Cost;
				info.SetState( CardInfo.STATE.SELECT, false );
				info.SelectNumber = 0;
				DSM.Play("SE", "14_cancel");

				//	選択
				if( m_SelectNum > 0 )
				{
					--m_SelectNum;
				}

				// Order badges are used only when more than one card can be picked; the remaining
				// picks are renumbered 1..n so the badges close the gap, while cards from the LIFE
				// position never get a number.
				if( m_MaxSelectNum != 1 && m_NeedSelectNum != 1 )
				{
					for( int j = 0; j < m_SelectNum; ++j )
					{
						Card card = GetSelectCard( j );
						if (m_Position != CardInfo.POSITION.LIFE){
							card.Info.SelectNumber = j + 1;
						}
					}
				}

				//	ターゲットがキャラ
				if( IsSelectType( SelectCardList.TYPE.TARGET_CHARA ) )
				{
					// The count is adjusted only for characters already present as keys; no key is
					// created here.
					if ( m_SelectCharaNum.ContainsKey(info.CharaID) )
					{
						m_SelectCharaNum[info.CharaID]--;
					}
					
					// With the count lowered, every card dimmed by the character rule is rechecked
					// against each target character, and those IsDimTrueChara no longer dims for
					// any target are released; removal is deferred to a second loop because a List
					// cannot change while foreach walks it.
					List<CardInfo> removeList = new List<CardInfo>();
					foreach( CardInfo dim_list in m_DIMTrueCardOnCharaOverList )
					{
						bool search_flag = false;
						for ( int k = 0 ; k < m_TargetCharaID.Count ; k++ )
						{
							if( IsDimTrueChara( dim_list, m_TargetCharaID[k] ) )
							{
								search_flag = true;
								break;
							}
						}
						if( !search_flag )
						{
							removeList.Add( dim_list );
						}
					}
					foreach( CardInfo remove in removeList )
					{
						m_DIMTrueCardOnCharaOverList.Remove( remove );
					}
				}

				//	ターゲットが違うキャラ
				if( IsSelectType( SelectCardList.TYPE.TARGET_DIFF_CHARA ) )
				{
					// A card dimmed for sharing a character with a pick stays in the list only
					// while some remaining pick still has that CharaID.
					List<CardInfo> removeList = new List<CardInfo>();
					foreach( CardInfo dim_list in m_DIMTrueCardOnCharaOverList )
					{
						bool search_flag = false;
						//	選択したカードと同じ場合はナシ
						for( int i = 0; i < m_SelectNum; ++i )
						{
							CardInfo selectInfo = GetSelectCard( i ).Info;
							if( selectInfo.CharaID == dim_list.CharaID )
							{
								search_flag = true;
								break;
							}
						}
						if( !search_flag )
						{
							removeList.Add( dim_list );
						}
					}
					foreach( CardInfo remove in removeList )
					{
						m_DIMTrueCardOnCharaOverList.Remove( remove );
					}
				}

				//	ターゲットがカードSysID
				if( IsSelectType( SelectCardList.TYPE.TARGET_ID ) )
				{
					// Same release rule as above, keyed on SysID instead of CharaID.
					List<CardInfo> removeList = new List<CardInfo>();
					foreach( CardInfo dim_list in m_DIMTrueCardOnSysIDOverList )
					{
						bool search_flag = false;
						//	選択したカードと同じ場合はナシ
						for( int i = 0; i < m_SelectNum; ++i )
						{
							CardInfo selectInfo = GetSelectCard( i ).Info;
							if( selectInfo.SysID == dim_list.SysID )
							{
								search_flag = true;
								break;
							}
						}
						if( !search_flag )
						{
							removeList.Add( dim_list );
						}
					}
					foreach( CardInfo remove in removeList )
					{
						m_DIMTrueCardOnSysIDOverList.Remove( remove );
					}
				}

				//	ターゲットがレベル同一
				if( IsSelectType( SelectCardList.TYPE.TARGET_LEVEL_EQUAL ) )
				{
					// Level equality is compared through Cost here and in AddSelectCard.
					List<CardInfo> removeList = new List<CardInfo>();
					foreach( CardInfo dim_list in m_DIMTrueCardOnLevelOverList )
					{
						bool search_flag = false;
						//	選択したカードと同じ場合はナシ
						for( int i = 0; i < m_SelectNum; ++i )
						{
							CardInfo selectInfo = GetSelectCard( i ).Info;
							if( selectInfo.Cost == dim_list.Cost )
							{
								search_flag = true;
								break;
							}
						}
						if( !search_flag )
						{
							removeList.Add( dim_list );
						}
					}
					foreach( CardInfo remove in removeList )
					{
						m_DIMTrueCardOnLevelOverList.Remove( remove );
					}
				}

				//	ターゲットがトータルオーバーコスト
				if ( IsSelectType( SelectCardList.TYPE.TARGET_TOTAL_COST ) ){
					// A card stays dimmed only while its cost still exceeds the budget left, e.g.
					// total 10 and remaining picks costing 7 leaves 3, so a cost-4 card stays
					// dimmed and a cost-3 card is released.
					List<CardInfo> removeList = new List<CardInfo>();
					foreach ( CardInfo dim_list in m_DIMTrueCardOnTotalCostOeverList ){
						bool search_flag = false;
						int restReturnCost = m_TotalCost - m_SelectCost;
						if (dim_list.Cost > restReturnCost){
							search_flag = true;
						}
						if (!search_flag){
							removeList.Add(dim_list);
						}
					}
					foreach ( CardInfo remove in removeList ){
						m_DIMTrueCardOnTotalCostOeverList.Remove(remove);
					}
				}

				//	ターゲットが個数
				if ( IsSelectType (SelectCardList.TYPE.NUM_NEED) || IsSelectType( SelectCardList.TYPE.NUM_MIN_MAX ) ){
					// Every card dimmed by the count rule is released on any cancel, with no
					// further test.
					List<CardInfo> removeList = new List<CardInfo>();
					foreach ( CardInfo dim_list in m_DIMTrueCardOnNumOverList ){
						removeList.Add(dim_list);
					}
					foreach ( CardInfo remove in removeList ){
						m_DIMTrueCardOnNumOverList.Remove(remove);
					}
				}

				//	ターゲットがデフォルトDIM
				//	DIMOFF IF
				for ( int list_cnt = 0 ; list_cnt < m_CardNum ; list_cnt++ ){
					bool dim_true_flag = false;
					CardInfo list_info = m_CardList[list_cnt];
					if( IsSelectType( SelectCardList.TYPE.TARGET_CHARA ) )
					{
						if( m_DIMTrueCardOnCharaOverList.Find( dim_list => dim_list.UID == list_info.UID ) != null )
						{
							dim_true_flag = true;
						}
					}
					if( IsSelectType( SelectCardList.TYPE.TARGET_DIFF_CHARA ) )
					{
						if( m_DIMTrueCardOnCharaOverList.Find( dim_list => dim_list.UID == list_info.UID ) != null )
						{
							dim_true_flag = true;
						}
					}
					if( IsSelectType( SelectCardList.TYPE.TARGET_ID ) )
					{
						if( m_DIMTrueCardOnSysIDOverList.Find( dim_list => dim_list.UID == list_info.UID ) != null )
						{
							dim_true_flag = true;
						}
					}
					if( IsSelectType( SelectCardList.TYPE.TARGET_LEVEL_EQUAL ) )
					{
						if( m_DIMTrueCardOnLevelOverList.Find( dim_list => dim_list.UID == list_info.UID ) != null )
						{
							dim_true_flag = true;
						}
					}		
					if ( IsSelectType( SelectCardList.TYPE.TARGET_TOTAL_COST ) ){
						if ( m_DIMTrueCardOnTotalCostOeverList.Find ( dim_list => dim_list.UID == list_info.UID ) != null ){
							dim_true_flag = true;
						}
					}
					if ( IsSelectType (SelectCardList.TYPE.NUM_NEED) || IsSelectType( SelectCardList.TYPE.NUM_MIN_MAX ) ){
						if ( m_DIMTrueCardOnNumOverList.Find( dim_list => dim_list.UID == list_info.UID ) != null){
							dim_true_flag = true;
						}
					}
					if( m_DIMTrueCardOnDefaultList.Find( dim_list => dim_list.UID == list_info.UID ) != null )
					{
						dim_true_flag = true;
					}
					list_info.SetState( CardInfo.STATE.DIM, dim_true_flag );
					list_info.IsUpdateParam = true;
				}
			}

			/// <summary>
			/// カード選択をキャンセルする
			/// </summary>
			/// <param name='info'>
			/// カードのクラス
			/// </param>
			void SelectCardCancel( CardInfo info )
			{	
				// This overload only clears the SELECT flag; the selection arrays, cost, count and
				// dim lists stay unchanged.
				info.SetState( CardInfo.STATE.SELECT, false );
			}

			/// <summary>
			/// カードを追加する
			/// </summary>
			/// <returns>
			/// 成功かどうか.
			/// </returns>
			/// <param name='info'>
			/// カードのクラス
			/// </param>
			bool AddSelectCard( CardInfo info )
			{
				//	リストにあるカードかチェック
				if( !IsListInCard(info) )
				{
					return false;
				}

				// The pick is written to slot m_SelectNum with no check against existing picks, so
				// the array length bounds how many picks fit and repeated calls with one card
				// store it more than once.
				m_SelectUID[m_SelectNum] = info.UID;
				m_SelectPosIndex[m_SelectNum] = info.PosIndex;
				m_SelectCost += info.Cost;
				++m_SelectNum;
				info.SetState( CardInfo.STATE.SELECT, true );

				// The badge equals the new count, so the first pick shows 1, matching the
				// renumbering in SelectCardCancel.
				if( m_MaxSelectNum != 1 && m_NeedSelectNum != 1 && m_Position != CardInfo.POSITION.LIFE)
				{
					info.SelectNumber = m_SelectNum;
				}

				DSM.Play("SE", "13_decide");

				// ターゲットがキャラ
				if( IsSelectType( SelectCardList.TYPE.TARGET_CHARA ) )
				{
					if ( m_SelectCharaNum.ContainsKey(info.CharaID) )
					{
						m_SelectCharaNum[info.CharaID]++;
					}
					// Every other unselected card is tested against each target character; a card
					// IsDimTrueChara reports as having no room left is dimmed and recorded once in
					// the character dim list, so a later cancel can reconsider it.
					for( int j = 0; j < m_CardNum; ++j )
					{
						bool dim_true_flag = false;
						CardInfo list_info = m_CardList[j];
						if( list_info.UID == info.UID )
						{
							//	選んだカードと同じ
							continue;
						}
						if( list_info.IsState( CardInfo.STATE.SELECT ) )
						{
							//	既に選んでいる
							continue;
						}
						//	選んだカードと。。。
						for ( int targetCnt = 0 ; targetCnt < m_TargetCharaID.Count ; targetCnt++ )
						{
							if( IsDimTrueChara( list_info, m_TargetCharaID[targetCnt] ) )
							{
								// The Find check keeps each UID in the dim list at most once.
								if( m_DIMTrueCardOnCharaOverList.Find( dim_list => dim_list.UID == list_info.UID ) == null )
								{
									dim_true_flag = true;
									m_DIMTrueCardOnCharaOverList.Add( list_info );
								}
							}
						}
						if( dim_true_flag )
						{
							list_info.SetState( CardInfo.STATE.DIM, true );
							list_info.IsUpdateParam = true;
						}
					}
				}
				//	ターゲットが異なるキャラ
				if( IsSelectType( SelectCardList.TYPE.TARGET_DIFF_CHARA ) )
				{
					// Only one pick per character is allowed, so unselected cards sharing the new
					// pick's CharaID are dimmed and recorded.
					for( int j = 0; j < m_CardNum; ++j )
					{
						bool dim_true_flag = false;
						CardInfo list_info = m_CardList[j];
						if( list_info.UID == info.UID )
						{
							//	選んだカードと同じ
							continue;
						}
						if( list_info.IsState( CardInfo.STATE.SELECT ) )
						{
							//	既に選んでいる
							continue;
						}
						//	選んだカードと違うキャラID
						if( info.CharaID == list_info.CharaID )
						{
							if( m_DIMTrueCardOnCharaOverList.Find( dim_list => dim_list.UID == list_info.UID ) == null )
							{
								dim_true_flag = true;
								m_DIMTrueCardOnCharaOverList.Add( list_info );
							}
						}
						if( dim_true_flag )
						{
							list_info.SetState( CardInfo.STATE.DIM, true );
							list_info.IsUpdateParam = true;
						}
					}
				}
				//	カードSysID同一
				if( IsSelectType( SelectCardList.TYPE.TARGET_ID ) )
				{
					// Unselected cards with the same SysID as the new pick are dimmed and recorded
					// for later release.
					for( int j = 0; j < m_CardNum; ++j )
					{
						bool dim_true_flag = false;
						CardInfo list_info = m_CardList[j];
						if( list_info.UID == info.UID )
						{
							//	選んだカードと同じ
							continue;
						}
						if( list_info.IsState( CardInfo.STATE.SELECT ) )
						{
							//	既に選んでいる
							continue;
						}
						//	選んだカードと同じSysID
						if( info.SysID == list_info.SysID )
						{
							if( m_DIMTrueCardOnSysIDOverList.Find( dim_list => dim_list.UID == list_info.UID ) == null )
							{
								dim_true_flag = true;
								m_DIMTrueCardOnSysIDOverList.Add( list_info );
							}
						}
						if( dim_true_flag )
						{
							list_info.SetState( CardInfo.STATE.DIM, true );
							list_info.IsUpdateParam = true;
						}
					}
				}
				//	カードレベル同一
				if( IsSelectType( SelectCardList.TYPE.TARGET_LEVEL_EQUAL ) )
				{
					// Unselected cards whose Cost equals the new pick's are dimmed and recorded
					// for later release.
					for( int j = 0; j < m_CardNum; ++j )
					{
						bool dim_true_flag = false;
						CardInfo list_info = m_CardList[j];
						if( list_info.UID == info.UID )
						{
							//	選んだカードと同じ
							continue;
						}
						if( list_info.IsState( CardInfo.STATE.SELECT ) )
						{
							//	既に選んでいる
							continue;
						}
						//	選んだカードと同じコスト
						if( info.Cost == list_info.Cost )
						{
							if( m_DIMTrueCardOnLevelOverList.Find( dim_list => dim_list.UID == list_info.UID ) == null )
							{
								dim_true_flag = true;
								m_DIMTrueCardOnLevelOverList.Add( list_info );
							}
						}
						if( dim_true_flag )
						{
							list_info.SetState( CardInfo.STATE.DIM, true );
							list_info.IsUpdateParam = true;
						}
					}
				}
				//	トータルオーバーコスト
				if( IsSelectType( SelectCardList.TYPE.TARGET_TOTAL_COST ) ){
					for( int j = 0; j < m_CardNum; ++j ){
						bool dimtrue = false;
						CardInfo list_info = m_CardList[j];
						if ( list_info.UID == info.UID ){
							continue;
						}
						if ( list_info.IsState( CardInfo.STATE.SELECT ) ){
							continue;
						}
						// Cards costing more than the budget left are dimmed, e.g. total 10 after
						// picks costing 6 leaves 4, so a cost-5 card is dimmed and a cost-4 card
						// is not.
						int restReturnCost = m_TotalCost - m_SelectCost;
						if ( restReturnCost < list_info.Cost ){
							if ( m_DIMTrueCardOnTotalCostOeverList.Find( dim_list => dim_list.UID == list_info.UID ) == null ){
								dimtrue = true;
								m_DIMTrueCardOnTotalCostOeverList.Add(list_info);
							}
						}
						if (dimtrue){
							list_info.SetState( CardInfo.STATE.DIM, true );
							list_info.IsUpdateParam = true;
						}
					}
				}

				//	カード個数指定
				if ( (IsSelectType(SelectCardList.TYPE.NUM_MIN_MAX) && m_SelectNum >= m_MaxSelectNum) || (IsSelectType(SelectCardList.TYPE.NUM_NEED) && m_SelectNum >= m_NeedSelectNum) ){
					for ( int allCnt = 0 ; allCnt < m_CardNum ; ++allCnt ){
						CardInfo list_info = m_CardList[allCnt];
						//	選んだカードと同じ
						if ( list_info.UID == info.UID ){
							continue;
						}
						//	既に選ばれているカード
						if (list_info.IsState(CardInfo.STATE.SELECT)){
							continue;
						}
						//	既にDIM状態
						if (list_info.IsState(CardInfo.STATE.DIM)){
							continue;
						}
						list_info.SetState( CardInfo.STATE.DIM, true );
						list_info.IsUpdateParam = true;
						m_DIMTrueCardOnNumOverList.Add(list_info);
					}
				}
				return true;
			}

			/// <summary>
			/// 選択先頭のカードを取得＆除去
			/// </summary>
			/// <returns>
			/// 同期リスト順UID.
			/// </returns>
			int PopFrontSelectCard()
			{
				// Takes the earliest pick and shifts the rest forward, e.g. [7,4,9] returns 7 and
				// leaves [4,9,-1]; cost, card states and dim lists are not touched.
				int uid = m_SelectUID[0];

				for( int i=0; i<m_SelectUID.Length-1; ++i )
				{
					m_SelectUID[i] = m_SelectUID[i+1];
					m_SelectPosIndex[i] = m_SelectPosIndex[i+1];
				}
				m_SelectUID[ m_SelectUID.Length-1 ] = -1;
				m_SelectPosIndex[ m_SelectPosIndex.Length-1 ] = -1;

				if( m_SelectNum > 0 )
				{
					--m_SelectNum;
				}
				return uid;
			}

			/// <summary>
			/// 選択終了した
			/// </summary>
			void SelectComplete()
			{
				int target_cnt = m_CardNum;
				for( int i = 0; i < target_cnt; ++i )
				{
					//	終了時はデフォルトDIM
					//	既存の表裏IFの都合・・・こっち
					if( !IsSelectType( SelectCardList.TYPE.OLREADY_DIM_IGNORE ) ){
						m_CardList[i].SetState( CardInfo.STATE.DIM, false );
					}else {
						if( m_DIMTrueCardOnDefaultList.Find( dim_list => dim_list.UID == m_CardList[i].UID ) != null )
						{
							m_CardList[i].SetState( CardInfo.STATE.DIM, true );
						}else{
							m_CardList[i].SetState( CardInfo.STATE.DIM, false );
						}
					}
					m_CardList[i].SelectNumber = 0;
					m_CardList[i].IsUpdateParam = true;
				}
				// LIST_DIM is cleared on every hand card of the player, not only on the listed
				// cards.
				for( int i = 0; i < m_Player.HandCard.Count; ++i )
				{
					m_Player.HandCard[i].SetState( CardInfo.STATE.LIST_DIM, false );
					m_Player.HandCard[i].IsUpdateParam = true;
				}

			}

			/// <summary>
			/// ランダム選択のカードをセットする
			/// </summary>
			/// <param name='random_select_card'>
			/// カード.
			/// </param>
			public void SetRandomCard( Card random_select_card )
			{
				// Goes through AddSelectCard, so rule dimming and sound match a manual pick; its
				// result is ignored, so a card missing from the list is skipped without notice.
				AddSelectCard( random_select_card.Info );
			}

			/// <summary>
			/// ランダム選択が終了した
			/// </summary>
			public void RandomCardSetFinish()
			{
				// m_NeedSelectNum of -1 selects the min rule, where completion needs at least
				// m_MinSelectNum picks; otherwise at least m_NeedSelectNum are needed, and when
				// short only the cancel sound plays and the state stays as it was.
				if( m_NeedSelectNum == -1 )
				{
					// 最低値を満たしていない
					if( m_SelectNum < m_MinSelectNum )
					{
						DSM.Play("SE", "14_cancel");
					}
					else
					{
						m_Phase.SetActiveChoice( false );
						DSM.Play("SE", "15_cardmove");
						// COMPLETE is the state OutDrop requires before it stores the list.
						m_State = STATE.COMPLETE;
					}
				}
				else
				{
					if( m_SelectNum >= m_NeedSelectNum )
					{
						m_Phase.SetActiveChoice( false );
						DSM.Play("SE", "15_cardmove");
						m_State = STATE.COMPLETE;
					}
					else
					{
						DSM.Play("SE", "14_cancel");
					}
				}
			}

			/// <summary>
			/// カードの選択をキャンセルする
			/// </summary>
			public void SelectCardClear()
			{
				// Walks from the last pick backward, so each cancel removes the tail entry and the
				// shift never moves an entry still to be visited.
				for( int i = m_SelectNum - 1; i >= 0; --i )
				{
					SelectCardCancel( i, GetSelectCard(i).Info );
				}
			}

			/// <summary>
			/// 選択可能対象キャラのMaxを選択残しをした状態で取得
			/// </summary>
			public int GetNumCardInTargetChara( CardInfo select_info, string search_chara_id )
			{
				// Sums, over target entries equal to search_chara_id that select_info's character
				// fits under CardTable.IsContainChar, target count minus selected count, e.g.
				// target 3 with 1 selected gives 2.
				int MaxCharaNum = 0;
				for ( int sp_cnt = 0 ; sp_cnt < m_TargetCharaID.Count ; sp_cnt++ ){
					if ( m_TargetCharaID[sp_cnt] != search_chara_id ){
						continue;
					}
					if ( CardTable.IsContainChar( select_info.CharaID, m_TargetCharaID[sp_cnt], null ) ){
						MaxCharaNum += m_TargetCharaNum[m_TargetCharaID[sp_cnt]] - m_SelectCharaNum[m_TargetCharaID[sp_cnt]];
					}
				}
				return MaxCharaNum;
			}

			/// <summary>
			/// DIMTrue検索（キャラ名称）
			/// </summary>
			public bool IsDimTrueChara( CardInfo info, string target_chara_id )
			{
				// A card that does not fit target_chara_id is never dimmed by this check.
				if ( !CardTable.IsContainChar( info.CharaID, target_chara_id, null ) ){
					return false;
				}

				int ExsitCharaIndex = m_TargetCharaID.IndexOf( target_chara_id );

				// RestMaxCharaNum starts as each target's remaining capacity, in m_TargetCharaID
				// order.
				int[] RestMaxCharaNum = new int[m_TargetCharaID.Count];
				for ( int sp_cnt = 0 ; sp_cnt < m_TargetCharaID.Count ; sp_cnt++ ){
					RestMaxCharaNum[sp_cnt] = m_TargetCharaNum[m_TargetCharaID[sp_cnt]] - m_SelectCharaNum[m_TargetCharaID[sp_cnt]];
				}

				// Picks whose CharaID is a tracked key are already counted; each other pick is
				// charged to the first other target it fits that still has room, or else to
				// target_chara_id. E.g. targets A and B with 1 left each and one such pick fitting
				// both: checking A charges B, so A keeps 1 and a card fitting A stays selectable.
				for ( int SelectCount = 0 ; SelectCount < m_SelectNum ; SelectCount++ ){
					Card SelectCard = GetSelectCard ( SelectCount );
					if ( m_SelectCharaNum.ContainsKey( SelectCard.Info.CharaID ) ){
						continue;
					}
					bool isSelectReplece = false;
					for ( int replaceCnt = 0 ; replaceCnt < m_TargetCharaID.Count ; replaceCnt++ ){
						if ( target_chara_id == m_TargetCharaID[replaceCnt] ){
							continue;
						}
						if ( CardTable.IsContainChar( SelectCard.Info.CharaID, m_TargetCharaID[replaceCnt], null ) 
						    && RestMaxCharaNum[replaceCnt] > 0 ){
							RestMaxCharaNum[replaceCnt]--;
							isSelectReplece = true;
							break;
						}
					}
					if ( !isSelectReplece ){
						RestMaxCharaNum[ExsitCharaIndex]--;
					}
				}

				// The card is dimmed only when no target character it fits has room left; any positive
				// remainder keeps it selectable.
				for ( int offsetCount = 0 ; offsetCount < RestMaxCharaNum.Length ; offsetCount++ ){
					if ( RestMaxCharaNum[offsetCount] > 0 && CardTable.IsContainChar( info.CharaID, m_TargetCharaID[offsetCount], null ) ){
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// リスト検査
			/// </summary>
			public bool IsListInCard( CardInfo info )
			{
				// Membership is by UID over the first m_CardNum entries only.
				for( int i = 0; i < m_CardNum; ++i )
				{
					if( m_CardList[i].UID == info.UID )
					{
						return true;
					}
				}
				return false;
			}

			#endregion
		}
	}
	/// <summary>
	/// 進化フロー
	/// </summary>
	public partial class PhaseBase
	{
		/// <summary>
		/// ユニオンチェックフロー
		/// </summary>
		public class UnionCheckFlow
		{
			/// <summary>
			/// Live play runs EXEC_CHECK, UP_CONFIRM, ENERGY_PAY, HAND_DROP, EXEC_SKILL, END; a
			/// replay enters at LOG_WAIT and goes straight to ENERGY_PAY.
			/// </summary>
			public enum STATE
			{
				NONE,
				LOG_WAIT,
				EXEC_CHECK,
				UP_CONFIRM,
				ENERGY_PAY,
				HAND_DROP,
				EXEC_SKILL,
				END,
			}
			/// <summary>
			/// Update returns NONE while running; NON_EXEC after a failed check or a declined
			/// confirm, EXEC after the union ran.
			/// </summary>
			public enum FINISH_STATE
			{
				NONE,
				NON_EXEC,
				EXEC,
			}

			STATE m_State;
			STATE m_NextState;
			FINISH_STATE m_FinishState;
			bool m_IsInit;

			PhaseBase m_Phase;
			StateInfo m_StateInfo;
			SkillFlow m_SkillFlow;
			Player m_SkillUser;
			CardInfo m_SelectCardInfo;
			public Card SkillCard {
				get{
					return m_SelectCardInfo.Card;
				}
			}
			/// <summary>
			/// Cost and the hand indices to drop are both taken from the card's union skill in
			/// Init.
			/// </summary>
			CardInfo.CostInfo m_UnionCost;
			List<int> m_UnionDropList;
			DefaultUnion m_UnionSkill;

			/// <summary>
			/// Sub-flows are created on the first Init and reused by later runs.
			/// </summary>
			PhaseBase.EnergyPayFlow m_EnergyPayFlow;
			MultiHandToDrop m_MultiHandToDrop;

			#region メイン

			/// <summary>
			/// Each state change raises the init flag, so the new state's one-time setup runs on
			/// its next Update.
			/// </summary>
			protected void SetState( STATE st )
			{
				m_IsInit = true;
				m_State = st;
			}

			/// <summary>
			/// Returns true once after SetState, then false until the next state change.
			/// </summary>
			protected bool IsInit()
			{
				bool is_init = m_IsInit;
				m_IsInit = false;
				return is_init;
			}


			/// <summary>
			/// Replay overload: log Param[0] holds the position and Param[1] the index, the slots
			/// LogSkillUse writes, so the same card is found again.
			/// </summary>
			public void Init( PhaseBase phase, StateInfo stateInfo, SkillFlow skillFlow, Player player, PlayLogInfo log )
			{
				CardInfo.POSITION pos = ( CardInfo.POSITION )( log.Param[0] );
				int index = log.Param[1];
				m_SelectCardInfo = player.FindCard( pos, index );
				Init( phase, stateInfo, skillFlow, player, m_SelectCardInfo, log );
			}
			public void Init( PhaseBase phase, StateInfo stateInfo, SkillFlow skillFlow, Player player, CardInfo selectCard, PlayLogInfo log )
			{
				if( m_EnergyPayFlow == null )
				{
					m_EnergyPayFlow = new PhaseBase.EnergyPayFlow();
				}
				if( m_MultiHandToDrop == null )
				{
					m_MultiHandToDrop = new MultiHandToDrop();
				}

				m_Phase = phase;
				m_StateInfo = stateInfo;
				m_SkillFlow = skillFlow;
				m_SkillUser = player;
				m_SelectCardInfo = selectCard;
				m_PlayLogInfo = log;

				m_FinishState = FINISH_STATE.NON_EXEC;

				// The loop does not stop early, so if several skills are UNION type, the last one
				// that casts to DefaultUnion supplies cost and drop list.
				for( int i=0 ; i<m_SelectCardInfo.SkillList.Count ; ++i ){
					if (m_SelectCardInfo.SkillList[i].GetSkillType() == SKILL_TYPE.UNION){
						m_UnionSkill = m_SelectCardInfo.SkillList[i] as DefaultUnion;
						if (m_UnionSkill != null){
							m_UnionCost = m_UnionSkill.CostList;
							m_UnionDropList = m_UnionSkill.DropIndexList;
						}
					}
				}

				// The static flag stays set for the whole flow; SetFinish clears it only when the
				// union is not executed.
				PhaseBase.m_IsOutsideFlow = true;
				// Without a log the flow is a live play and begins with the cost check; with one
				// it replays from LOG_WAIT.
				bool isNoLog = (log == null);
				if (isNoLog){
					SetState( STATE.EXEC_CHECK );
				}else{
					SetState( STATE.LOG_WAIT );
				}
			}

			/// <summary>
			/// 進化フロー更新
			/// 終了時、該当ステートを返す。それ以外はFINISH_STATE.NONE
			/// true=NEXTボタン押した直後で、一瞬でもタッチを受け付けない場合や
			/// メッセージが流れている場合に使用する
			/// </summary>
			public PhaseBase.UnionCheckFlow.FINISH_STATE Update( bool next )
			{
				// Called repeatedly; returns NONE until END, where the window is closed and the
				// stored result returned.
				switch (m_State){
				// A replay skips the cost check and confirmation and goes straight to payment.
				case STATE.LOG_WAIT:
					SetState( STATE.ENERGY_PAY );
					break;
				case STATE.EXEC_CHECK:
				{
					// Continues only if a union skill was found and the player's energy cards can
					// pay m_UnionCost; otherwise it finishes as NON_EXEC without showing anything.
					bool confirmCheck = true;
					if (m_UnionSkill == null){
						confirmCheck = false;
					}
					if (!BattleUtility.IsExistPayCost( m_SkillUser.EnergyCard, m_UnionCost, true )){
						confirmCheck = false;
					}
					if ( confirmCheck ){
						m_SelectCardInfo.SetState(CardInfo.STATE.CONTROL, true );
						// The card is raised toward the viewer over 0.6 seconds and moved to the
						// BattleTop layer before the confirm dialog.
						m_SelectCardInfo.Card.SetMoveTween( new Vector3( 100, 0, -360 ), 0.6f, 0, false, null );
						m_SelectCardInfo.Card.SetRotateTween( new Vector3( 0, 0, 0 ), 0.6f, 0, false, null );
						m_SelectCardInfo.Card.SetScaleTween( new Vector3( 0.8f, 0.8f, 0.8f ), 0.6f, 0, null );
						m_SelectCardInfo.Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
						SetState(STATE.UP_CONFIRM);
					}else{
						SetFinish(false);
					}
				}
					break;
				case STATE.UP_CONFIRM:
					// The dialog is set up only on first entry; later Updates here do nothing
					// until a button callback changes state.
					if( IsInit() )
					{
						Field.Instance.m_HandScrollList.End();

						m_SelectCardInfo.SetState( CardInfo.STATE.CONTROL, true );

						Field.Instance.m_FieldUI.FadeIn(0.4f);
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Union_Confirm" ) );
						Field.Instance.m_FieldUI.SetConfirmButtonBluePos( Defines.CONFRIM_BUTTON_DOWN_Y );
						Field.Instance.m_FieldUI.SetConfirmButtonRedPos( Defines.CONFRIM_BUTTON_DOWN_Y );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true, null );
						Field.Instance.m_FieldUI.SetConfirmButtonActive( true );
						// Red declines: Reset restores the card and the flow finishes NON_EXEC.
						// Blue accepts: the card is marked UNION_SELECT and payment starts.
						Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack( 
						       delegate { 
							Reset();
							SetFinish(false);
						} );
						Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack( 
						       delegate {
							Reset();
							m_SelectCardInfo.SetState( CardInfo.STATE.CONTROL, true );
							m_SelectCardInfo.SetState( CardInfo.STATE.MOVE, false );
							m_SelectCardInfo.SetState( CardInfo.STATE.UNION_SELECT, true );
							m_SelectCardInfo.IsUpdateParam = true;
							
							SetState( STATE.ENERGY_PAY );
						} );

						Field.Instance.m_UpgradeArrowAnim.gameObject.SetActive(true);
						Field.Instance.m_UpgradeArrowAnim.ResetPlay( true );

					}
					break;
				case STATE.ENERGY_PAY:
					// Payment setup runs once; the energy flow is then updated on each call until
					// it reports COMPLETE.
					if( IsInit() )
					{
						WindowClose();
						m_EnergyPayFlow.Init( m_Phase, m_SkillUser, m_SkillUser.IsType(), m_SelectCardInfo, m_SelectCardInfo.Card, true, m_UnionCost, true, m_PlayLogInfo );
					}
					PhaseBase.EnergyPayFlow.ENERGY_PAY flow_ret = m_EnergyPayFlow.Update( next, false );
					if( flow_ret == PhaseBase.EnergyPayFlow.ENERGY_PAY.COMPLETE )
					{
						m_SelectCardInfo.SetState( CardInfo.STATE.UNION_SELECT, false );
						m_SelectCardInfo.IsUpdateParam = true;

						// The multi-drop flow is cleared first so no earlier indices remain, then
						// given the skill's DropIndexList as the hand indices to drop.
						m_MultiHandToDrop.Clear();
						for( int i=0; i<m_UnionDropList.Count; ++i )
						{
							m_MultiHandToDrop.m_SelectHandIndex.Add( m_UnionDropList[i] );
						}
						m_MultiHandToDrop.StartFlow( false, m_UnionDropList.Count );

						SetState( STATE.HAND_DROP );
					}
					break;
				case STATE.HAND_DROP:
					// Waits until UpdateFlow reports done before running the skill step.
					if( m_MultiHandToDrop.UpdateFlow( m_SelectCardInfo, m_SkillUser )){
						SetState( STATE.EXEC_SKILL );
					}
					break;
				case STATE.EXEC_SKILL:
					// The log is built for every user but added to PlayLog only when the skill
					// user is the operating player.
					PlayLogInfo logInfo = LogSkillUse();
					if( m_SkillUser.IsOperationPlayer() ){
						PlayLog.Instance.AddLog( logInfo );
					}

					// SetFinish(true) leaves m_IsOutsideFlow set.
					SetFinish(true);
					break;
				case STATE.END:
					WindowClose();
					return m_FinishState;
				}
				return FINISH_STATE.NONE;
			}

			void Reset()
			{
				// Undoes the raised presentation: UI faded out at once, card movable again on the
				// Default layer, arrow hidden.
				Field.Instance.m_FieldUI.FadeOut(null, 0.0f);
				m_SelectCardInfo.SetState(CardInfo.STATE.CONTROL, false );
				m_SelectCardInfo.SetState(CardInfo.STATE.MOVE, true );
				m_SelectCardInfo.Card.SetLayer( LayerMask.NameToLayer("Default") );
				Field.Instance.m_UpgradeArrowAnim.gameObject.SetActive(false);
			}

			void WindowClose()
			{
				m_SelectCardInfo.SetState( CardInfo.STATE.CONTROL, false );
				// Button positions go back up only after the window has finished closing, through
				// the callback.
				Field.Instance.m_FieldUI.SetConfirmWindowActive( false, delegate
				{
					Field.Instance.m_FieldUI.SetConfirmButtonBluePos( Defines.CONFRIM_BUTTON_UP_Y );
					Field.Instance.m_FieldUI.SetConfirmButtonRedPos( Defines.CONFRIM_BUTTON_UP_Y );
				} );
				Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
			}

			void SetFinish(bool isExec)
			{
				if (!isExec){
					PhaseBase.m_IsOutsideFlow = false;
				}
				m_FinishState = isExec ? FINISH_STATE.EXEC : FINISH_STATE.NON_EXEC;
				SetState( STATE.END );
			}

			#endregion

			#region メッセージ生成

			protected PlayLogInfo m_PlayLogInfo;
			protected PlayLogInfo LogSkillUse()
			{
				// Records the energy chosen in the pay flow, then the card's position and index in
				// Param[0] and Param[1], the slots the replay Init reads.
				PlayLogInfo play_info = new PlayLogInfo( m_StateInfo );
				m_EnergyPayFlow.SetPlayLogSelectEnergy( play_info );

				play_info.LogType = PlayLogInfo.TYPE.UNION;
				play_info.Param[0] = ( int )( m_SelectCardInfo.Position );
				play_info.Param[1] = m_SelectCardInfo.PosIndex;

				return play_info;
			}
			
			#endregion

		}
	}
	/// <summary>
	/// 進化発生フロー
	/// </summary>
	public partial class PhaseBase
	{
		/// <summary>
		/// 進化エフェクトフロー
		/// </summary>
		public partial class UnionEffectFlow
		{
			const float EVOL_SWIPE_ROT = 180f;	//エボル演出回転角度

			STATE m_State;
			STATE m_NextState;
			protected bool m_IsInit;
			Player m_SkillUser;
			CardInfo m_SelectCardInfo;
			DefaultUnion m_UnionSkill;

			#region メイン

			protected void SetState( STATE st )
			{
				m_IsInit = true;
				m_State = st;
			}

			protected bool IsInit()
			{
				bool is_init = m_IsInit;
				m_IsInit = false;
				return is_init;
			}


			public void Init( Player player, CardInfo selectCard )
			{
				m_SkillUser = player;
				m_SelectCardInfo = selectCard;
				// The card gets CHARACTER position and PosIndex equal to the current character
				// count before it is appended, e.g. 2 characters give index 2; TrimList is then
				// called on the hand with the HAND position.
				m_SelectCardInfo.Position = CardInfo.POSITION.CHARACTER;
				m_SelectCardInfo.PosIndex = m_SkillUser.CharacterCard.Count;
				m_SkillUser.AppendList( m_SkillUser.CharacterCard, m_SelectCardInfo );
				m_SkillUser.TrimList( m_SkillUser.HandCard, CardInfo.POSITION.HAND );
				SetState( STATE.CARD_MOVE );
			}

			#endregion
		}
	}
}
