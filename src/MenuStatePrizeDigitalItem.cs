/*
 * Drives the digital-item menu state, which lists cosmetic items by category tab and either equips
 * an owned item through a server call or hands the item to the purchase state. Start builds the
 * tab names, inserting one character tab per table version that has rows, and UpdateProc then runs
 * the phases IN, CONNECT, CONNECT_WAIT, UPDATE, OUT and EXIT in that order. Once the item-list
 * request succeeds, initScrollList creates the tab and list views. getDigitalItemSystemInfoList
 * builds rows from the master tables, and setDigitalItemSetting overlays the user's saved
 * ownership and equipped ids on them. Input handlers act only in UPDATE, and CONNECT_WAIT blocks
 * input while a request is pending.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class MenuStatePrizeDigitalItem : MenuStateBase
{
	/// <summary>
	/// Keys for SetGiveStateParam values that OnClickItem hands to the purchase state before
	/// leaving this state.
	/// </summary>
	public static readonly string PURCHASE_ITEMID_KEY = "DigitalItemPurchaseItemID";
	public static readonly string PURCHASE_CATEGORY_KEY = "DigitalItemPurchaseCategory";
	public static readonly string PURCHASE_UNLOCK_KEY = "DigitalItemPurchaseAavilable";
	public static readonly string PURCHASE_PURCHASED_KEY = "DigitalItemPurchased";
	public static readonly string PURCHASE_NOTPURCHASE_KEY = "DigitalItemNotPurchase";

	[SerializeField]
	private GameObject m_ItemTabScrollPrefab = null; ///< アイテムタブスクロールプレハブ.
	[SerializeField]
	private GameObject m_DigitalItemListPrefab = null; ///< アイテムリストプレハブ.
	[SerializeField]
	private GameObject m_CanvasDigitalItemSetDialogPrefab = null; ///< アイテムセット確認ダイアログプレハブ.
	[SerializeField]
	private List<Transform> m_LastSiblingTrans = null; ///< アイテム側使用して他と被る親Transformのため、親から呼び出される形のTransform.
	[SerializeField]
	private EventButton m_ArrowBtnLeft = null; ///< スクロールの左矢印ボタン.
	[SerializeField]
	private EventButton m_ArrowBtnRight = null; ///< スクロールの右矢印ボタン.
	[SerializeField]
	private EventButton m_TabArrowBtnLeft = null; ///< タブの左矢印ボタン.
	[SerializeField]
	private EventButton m_TabArrowBtnRight = null; ///< タブの右矢印ボタン.
	[SerializeField]
	private GameObject m_TabLine = null; ///< タブの土台の線.

	/// <summary>
	/// 1-based tab id, matching ItemCategory values up to and including MENU_CHAR.
	/// m_CategoryName[m_ActiveTab - 1] is the tab's label.
	/// </summary>
	private int m_ActiveTab = 0; ///< 表示中のタブid.
	private MenuTabScroll m_ItemTabScroll = null; ///< アイテムタブスクロール.
	private bool m_IsNextStatePurchase = false; ///< 次がパーチェスか判定のフラグ.
	private DigitalItemScroll m_DigitalItemScroll = null; ///< アイテムリストにスクロール.
	private CanvasDigitalItemSetDialog m_CanvasDigitalItemSet = null; ///< アイテムセット確認ダイアログ.
	private List<string> m_CategoryName = new List<string>(); ///< カテゴリ名.
	/// <summary>
	/// Tab count at or below which setHideTabArrow hides the tab arrows and turns off horizontal
	/// tab scrolling.
	/// </summary>
	private const int m_CategoryNotScrollNum = 6; ///< カテゴリの矢印が必要ない分の個数.

	/// <summary>
	/// Number of inserted character tabs. Every tab id from MATCHING_MESSAGE onward is shifted by
	/// m_menu_char_num - 1.
	/// </summary>
	private int m_menu_char_num = 0; ///< キャラクターのデジタルアイテム個数.

	//--------------------------------------------------------------
	/// @brief	デジタルアイテムカテゴリ.
	//--------------------------------------------------------------
	private enum ItemCategory
	{
		/// <summary>
		/// Base tab ids. BATTLE_BG and BATTLE_EFFECT are used as is. MENU_CHAR is the first
		/// character tab (version 1). The later values are offset by m_menu_char_num - 1.
		/// </summary>
		BATTLE_BG = 1, //「対戦用マット」.
		BATTLE_EFFECT = 2, //「フィールドエフェクト」.
		MENU_CHAR = 3, //「キャラクター」.
		MATCHING_MESSAGE = 4, //「ひとこと」.
		CARD_SLEEVE = 5, //「スリーブ」.
		DECK_SLOT = 6, //「デッキボックス」.
	}

	//--------------------------------------------------------------
	/// @brief	ゲームフェイズ.
	//--------------------------------------------------------------
	private enum PHASE
	{
		/// <summary>
		/// IN waits for the slide-in, CONNECT sends the list request once, CONNECT_WAIT blocks
		/// buttons while a request is pending, UPDATE accepts input, OUT slides out, and EXIT
		/// finishes the state.
		/// </summary>
		IN,
		CONNECT,
		CONNECT_WAIT,
		UPDATE,
		OUT,
		EXIT
	}

	/// <summary>
	/// Card sleeve tab id with no character tabs beyond the first. GetCardSleeveID adds the extra
	/// ones.
	/// </summary>
	public static readonly int CardSleeveID = 5;//スリーブID
	/// <summary>
	/// Returns the card sleeve tab id without an instance, by the same rule Start uses. It counts
	/// the distinct versions in the character table, then adds one for each of versions 2 through
	/// Count that has rows. Example: versions {1,2,3} that all have rows give 5 + 2 = 7. That
	/// equals CARD_SLEEVE + (m_menu_char_num - 1) with m_menu_char_num = 3, provided version 1 has
	/// rows.
	/// </summary>
	public static int GetCardSleeveID()
	{
		int cardsleeveID = CardSleeveID;

		//パック別キャラを増えた数返す
		HashSet<int> verList = new HashSet<int>();
		foreach (M_menu_char param in DigitalItemMenuCharTable.Get())
		{
			if (verList.Contains(param.version) == false)
			{
				verList.Add(param.version);
			}
		}

		// Starts at cnt = 1, so version 1 is never checked. Its tab is already counted in the base
		// value of 5.
		for (int cnt = 1; cnt < verList.Count; cnt++)
		{
			if (isContainItemMenuCharOnVersion(cnt+1))
			{
				cardsleeveID += 1;
			}
		}

		return cardsleeveID;
	}

	/// @brief	スタート関数
	private void Start()
	{
		// Fades in only if a previous fade-out has ended.
		if( m_ParentScene.IsMenuFadeOutEnded() )
		{
			m_ParentScene.MenuFadeIn( 0.2f );
		}

		SlideIn();
		//メニューのUI
		m_ParentScene.SetStateChangeButtonVisible(true);
		m_ParentScene.SetUserStatusVisible(true);
		//パーチェス表示判定フラグ
		m_IsNextStatePurchase = false;

		//パック別キャラを増えた数返す
		HashSet<int> verList = new HashSet<int>();
		foreach (M_menu_char param in DigitalItemMenuCharTable.Get())
		{
			if (verList.Contains(param.version) == false)
			{
				verList.Add(param.version);
			}
		}

		//カテゴリー設定
		m_CategoryName = new List<string>()
		{ 
			StringTable.Instance.GetText("meun_digitalitem_category_battle_bg"), //対戦用マット
			StringTable.Instance.GetText("meun_digitalitem_category_battle_effect"), //フィールドエフェクト
			StringTable.Instance.GetText("meun_digitalitem_category_matching_message"), //ひとこと
			StringTable.Instance.GetText("meun_digitalitem_category_card_sleeve"), //スリーブ
			StringTable.Instance.GetText("meun_digitalitem_category_ex_deck") //デッキボックス
		};

		// Character tabs go in front of the matching-message label, so they follow the two battle
		// tabs. Each insert bumps item_int, which keeps the tabs in version order.
		int item_int = m_CategoryName.IndexOf(StringTable.Instance.GetText("meun_digitalitem_category_matching_message"));
		m_menu_char_num = 0;
		// Checks versions 1 through verList.Count and not the version values themselves. A
		// character tab for version v lands at id v + 2 only when versions 1..n all have rows.
		// Example: versions {1,2} give the tabs bg=1, effect=2, char v1=3, char v2=4, message=5,
		// sleeve=6, deck=7.
		for (int cnt = 0; cnt < verList.Count; cnt++)
		{
			if (isContainItemMenuCharOnVersion(cnt+1))
			{
				m_CategoryName.Insert(item_int, string.Format(StringTable.Instance.GetText("meun_digitalitem_category_menu_char_format"), cnt+1));
				item_int++;
				m_menu_char_num++;
			}
		}

		SetPhase(PHASE.IN);
	}

	/// @brief	毎フレーム更新時の処理
	protected override void UpdateProc()
	{
		switch( (PHASE)GetPhase() )
		{
		// Stays in IN until the slide-in animation clears m_IsSlide.
		case PHASE.IN:
			if (!m_IsSlide)
			{
				m_ParentScene.SetUIBtnEnable( true );
				SetPhase( PHASE.CONNECT );
			}
			break;
		case PHASE.CONNECT:
			// The phase moves to CONNECT_WAIT before the request is created, so the next frame
			// does not send a second request.
			SetPhase(PHASE.CONNECT_WAIT);

			new ConnectGetDigitalItemList( delegate( ConnectBase connect, ResponseData response ) {
				if( response.result )
				{
					initScrollList();

					SetPhase( PHASE.UPDATE );
				}
				else
				{
					// On failure the phase stays CONNECT_WAIT. The error dialog's OK button then
					// sends the menu Home.
					setErrorDialog( response.error );
				}
			});
			break;
		case PHASE.CONNECT_WAIT:
			// Re-applied every frame, so buttons stay disabled for as long as a request is
			// pending.
			m_ParentScene.SetUIBtnEnable( false );
			break;
		case PHASE.UPDATE:
			m_ParentScene.SetUIBtnEnable( true );
			break;
		case PHASE.OUT:
			// IsPhaseInit is true only on the first frame of the phase, so the slide-out starts
			// once.
			if (IsPhaseInit())
			{
				SlideOut();
			}
			//スライド終了後
			if (!m_IsSlide)
			{
				SetPhase(PHASE.EXIT);
			}
			break;
		case PHASE.EXIT:
			if (IsPhaseInit())
			{
				// Unless the next state is the purchase screen, the saved item index goes back to
				// 1. Coming back from a purchase therefore re-centres on the item that was
				// clicked.
				if (!m_IsNextStatePurchase)
				{
					//タブ情報保持(マイページ→デジアイ→パーチェスした後の最新のタブを取るか最初表示のタブにするか)
					MenuDigitalItemTabManager.Instance.ItemIndex = 1;
				}
				SetFinishState(true);
			}
			break;
		}
	}

	/// @brief シーンを抜ける時の処理
	public override void StateOut()
	{
		m_ParentScene.SetUIBtnEnable( false );
		SetPhase( PHASE.OUT );
	}

	/// @brief	戻るボタン処理
	public override void ProcReturnBtn()
	{
		// Ignores Back during slides and pending requests.
		if (GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}

		ReqChangeState(MenuSceneMain.MenuState.Home);
		StateOut();
	}

	/// @brief	タブのインスタンス用意
	private void initScrollList()
	{
		//現在のタブのサーバー検索
		m_ActiveTab = MenuDigitalItemTabManager.Instance.ActiveTabId;

		//タブ
		GameObject scroll_obj = Object.Instantiate(m_ItemTabScrollPrefab);
		// Passing false keeps the prefab's local layout instead of preserving its world position.
		scroll_obj.transform.SetParent(this.transform, false);
		m_ItemTabScroll = scroll_obj.GetComponent<MenuTabScroll>();
		m_ItemTabScroll.Init(m_ActiveTab, m_CategoryName);
		m_ItemTabScroll.SetTabClickEvent(OnPointerClickDeckTab);
		//ライン化
		m_TabLine.transform.SetAsLastSibling();
		//タブスクロール
		SetScrollTab(m_ItemTabScroll, m_ActiveTab);

		//リスト
		GameObject cardlist_obj = GameObject.Instantiate(m_DigitalItemListPrefab);
		cardlist_obj.transform.localPosition = new Vector3(0, 20.0f);
		cardlist_obj.transform.SetParent(this.transform, false);
		m_DigitalItemScroll = cardlist_obj.GetComponent<DigitalItemScroll>();
		// Rows are built from the master tables. Ownership and equipped flags are then overlaid
		// from saved user data, and hidden rows are removed.
		List<DigitalItemSystemInfo> datas = getDigitalItemSystemInfoList(m_ActiveTab);

		setDigitalItemSetting(m_ActiveTab, ref datas);

		//マイデータにあってサーバーにないのはもう出さないため
		for (int cnt = datas.Count -1; cnt >= 0; cnt--)
		{
			if (!datas[cnt].IsShown)
			{
				datas.Remove(datas[cnt]);
			}
		}

		//リスト類
		m_DigitalItemScroll.Init(datas.Count);
		m_DigitalItemScroll.SetClickProc(OnClickItem);
		m_DigitalItemScroll.SetItemList(datas);
		m_DigitalItemScroll.ContentSizeStretch();
		m_DigitalItemScroll.RefreshItem();

		//横がスクロールバーが必要以上長くなるのを防ぎ。正常に見せるMovementType.Clampedによって、いる処理
		Vector3 pos = m_DigitalItemScroll.m_CustomScrollRect.content.anchoredPosition;
		// Forces a post-layout rebuild so the content size is final. x is then reset to 0, so the
		// list starts flush left.
		m_DigitalItemScroll.m_CustomScrollRect.Rebuild(UnityEngine.UI.CanvasUpdate.PostLayout);
		m_DigitalItemScroll.m_CustomScrollRect.content.anchoredPosition = new Vector3(0, pos.y, pos.z);
		// Clears any inertia left over from the position change.
		m_DigitalItemScroll.m_CustomScrollRect.velocity = Vector2.zero;
		//左寄せのため横のスクロールを防ぐ
		m_DigitalItemScroll.m_CustomScrollRect.horizontal = false;

		//センタリングに当たるありえないiはしないための条件
		SetScrollCenter(m_DigitalItemScroll, MenuDigitalItemTabManager.Instance.ItemIndex);

		//最前面に出すヒトコマ
		if (m_LastSiblingTrans != null && m_LastSiblingTrans.Count > 0)
		{
			foreach (Transform item in m_LastSiblingTrans)
			{
				item.transform.SetAsLastSibling();
			}
		}

		//アイテム矢印設定
		m_ArrowBtnLeft.SetPointerClickProc(delegate ()
		{
			// Each arrow handler repeats the UPDATE check, so arrows do nothing while a request is
			// pending or a slide is running.
			if (GetPhase() != (int)PHASE.UPDATE)
			{
				return;
			}
			m_DigitalItemScroll.m_CustomScrollRect.StartAutoScrollLeft();
		});
		m_ArrowBtnRight.SetPointerClickProc(delegate ()
		{
			if (GetPhase() != (int)PHASE.UPDATE)
			{
				return;
			}
			m_DigitalItemScroll.m_CustomScrollRect.StartAutoScrollRight();
		});

		//タブ矢印設定
		m_TabArrowBtnLeft.SetPointerClickProc(delegate ()
		{
			if (GetPhase() != (int)PHASE.UPDATE)
			{
				return;
			}
			m_ItemTabScroll.m_CustomScrollRect.StartAutoScrollLeft();
		});
		m_TabArrowBtnRight.SetPointerClickProc(delegate ()
		{
			if (GetPhase() != (int)PHASE.UPDATE)
			{
				return;
			}
			m_ItemTabScroll.m_CustomScrollRect.StartAutoScrollRight();
		});

		//矢印の表示隠し判定
		setHideScroll(datas.Count);
		setHideTabArrow(m_CategoryName.Count);
	}

	/// @brief	タブのリセット処理
	private void resetScrollList()
	{
		List<DigitalItemSystemInfo> datas = getDigitalItemSystemInfoList(m_ActiveTab);

		setDigitalItemSetting(m_ActiveTab, ref datas);

		//マイデータにあってサーバーにないのはもう出さないため
		for (int cnt = datas.Count -1; cnt >= 0; cnt--)
		{
			if (!datas[cnt].IsShown)
			{
				datas.Remove(datas[cnt]);
			}
		}
		//矢印の表示隠し判定
		setHideScroll(datas.Count);

		//アイテム初期化
		m_DigitalItemScroll.SetItemList(datas);
		m_DigitalItemScroll.ContentSizeStretch();
		m_DigitalItemScroll.RefreshItem();
		//左寄せのためのリセット処理
		Vector3 pos = m_DigitalItemScroll.m_CustomScrollRect.content.anchoredPosition;
		// Snaps the new content back to x = 0 and stops inertia, so the previous tab's scroll
		// offset does not carry over.
		m_DigitalItemScroll.m_CustomScrollRect.content.anchoredPosition = new Vector3(0, pos.y, pos.z);
		m_DigitalItemScroll.m_CustomScrollRect.velocity = Vector2.zero;
	}

	/// @brief	情報取得
	private List<DigitalItemSystemInfo> getDigitalItemSystemInfoList(int idx)
	{
		List<DigitalItemSystemInfo> datas = new List<DigitalItemSystemInfo>();

		if( idx == (int)ItemCategory.BATTLE_BG )
		{
			//バトルBG
			M_battle_bg[] BattleBgMaster = (M_battle_bg[])DigitalItemBattleBgTable.Get().Clone();
			// The comparer subtracts list_order values, giving ascending order.
			System.Array.Sort(BattleBgMaster, delegate (M_battle_bg a, M_battle_bg b) { return a.list_order - b.list_order; });

			foreach( M_battle_bg param in BattleBgMaster)
			{
				DigitalItemSystemInfo systeminfo = new DigitalItemSystemInfo(param);

				//アバター情報の初期化
				if( UserStatusManager.data.win_count >= int.Parse( param.clear_value ) )
				{
					systeminfo.IsBuyable = true;
					systeminfo.IsUnlock = true;
				}
				if( param.consume_money == 0 )
				{
					systeminfo.IsOwned = true;
				}

				systeminfo.IsShown = true;

				datas.Add(systeminfo);
			}
		}
		else if( idx == (int)ItemCategory.BATTLE_EFFECT )
		{
			//バトルエフェクト
			M_battle_effect[] BattleEffectMaster = (M_battle_effect[])DigitalItemBattleEffectTable.Get().Clone();
			System.Array.Sort(BattleEffectMaster, delegate (M_battle_effect a, M_battle_effect b) { return a.list_order - b.list_order; });
			foreach( M_battle_effect param in BattleEffectMaster)

			{
				DigitalItemSystemInfo systeminfo = new DigitalItemSystemInfo(param);

				//アバター情報の初期化
				if( UserStatusManager.data.win_count >= int.Parse( param.clear_value ) )
				{
					systeminfo.IsBuyable = true;
					systeminfo.IsUnlock = true;
				}
				if( param.consume_money == 0 )
				{
					systeminfo.IsOwned = true;
				}

				systeminfo.IsShown = true;

				datas.Add(systeminfo);
			}
		}
		else if( idx == ( int )ItemCategory.MATCHING_MESSAGE + ( m_menu_char_num - 1 ) )
		{
			//メッセージエフェクト
			M_matching_message[] MatchingMessageMaster = (M_matching_message[])DigitalItemMatchingMessageTable.Get().Clone();
			System.Array.Sort(MatchingMessageMaster, delegate (M_matching_message a, M_matching_message b) { return a.list_order - b.list_order; });
			foreach( M_matching_message param in MatchingMessageMaster)
			{
				DigitalItemSystemInfo systeminfo = new DigitalItemSystemInfo(param);

				//アバター情報の初期化
				if( UserStatusManager.data.win_count >= int.Parse( param.clear_value ) )
				{
					systeminfo.IsBuyable = true;
					systeminfo.IsUnlock = true;
				}
				
				if( param.consume_money == 0 )
				{
					systeminfo.IsOwned = true;
				}

				systeminfo.IsShown = true;

				datas.Add(systeminfo);
			}
		}
		else if( idx == ( int )ItemCategory.CARD_SLEEVE + ( m_menu_char_num - 1 ) )
		{
			//カードスリーブ
			M_card_sleeve[] CardSleeveMaster = ( M_card_sleeve[] )DigitalItemCardSleeveTable.Get().Clone();
			System.Array.Sort( CardSleeveMaster, delegate( M_card_sleeve a, M_card_sleeve b ) { return a.list_order - b.list_order; } );
			foreach( M_card_sleeve param in CardSleeveMaster )
			{
				DigitalItemSystemInfo struct_info = new DigitalItemSystemInfo( param );
				// The two listed clear_value values are looked up as keys in UserCardDataManager
				// instead of being compared with win_count. If that data exists, the row is
				// unlocked and buyable, and it is hidden when is_buyable is "false". If it does
				// not exist, the row is hidden when is_buyable is "true". is_buyable is compared
				// as the exact strings "true" and "false".
				switch(param.clear_value)
				{
				case "591":
				case "694":
					T_card_binder_data cardbinder_data = UserCardDataManager.Get( param.clear_value );
					if( cardbinder_data != null )
					{
						//使用可能なものがある場合
						struct_info.IsUnlock = true;
						struct_info.IsBuyable = true;
						if(param.is_buyable == "false")
						{
							//使用できるベースのものは表示しないように
							struct_info.IsShown = false;
						}
						else
						{
							struct_info.IsShown = true;
						}
					}
					else
					{
						if(param.is_buyable == "true")
						{
							//使うことのないベースのものは表示しないように
							struct_info.IsShown = false;
						}
						else
						{
							struct_info.IsShown = true;
						}
					}
					break;
				default:
					// Sleeves that are not buyable are shown only when
					// DigitalItemCardSleeveManager reports them owned. Otherwise they stay hidden
					// and are dropped by the caller's IsShown filter.
					if(param.is_buyable == "true")
					{
						struct_info.IsShown = true;
						//アバター情報の初期化
						if( UserStatusManager.data.win_count >= int.Parse( param.clear_value ) )
						{
							struct_info.IsBuyable = true;
							struct_info.IsUnlock = true;
						}
						
						if( param.consume_money == 0 )
						{
							struct_info.IsOwned = true;
						}
					}else if( DigitalItemCardSleeveManager.IsOwned( param.id ) )
					{
						struct_info.IsUnlock = true;
						struct_info.IsBuyable = false;
						struct_info.IsShown = true;
						struct_info.IsOwned = true;
					}else
					{
						struct_info.IsUnlock = false;
						struct_info.IsBuyable = false;
						struct_info.IsShown = false;
						struct_info.IsOwned = false;
					}
					break;
				}
				datas.Add( struct_info );
			}

		}
		else if( idx == ( int )ItemCategory.DECK_SLOT + ( m_menu_char_num - 1 ) )
		{
			//デッキスロット
			M_deck_slot[] DeckSlotMaster = ( M_deck_slot[] )DigitalItemDeckSlotTable.Get().Clone();
			System.Array.Sort( DeckSlotMaster, delegate( M_deck_slot a, M_deck_slot b ){ return a.list_order - b.list_order; } );
			foreach( M_deck_slot param in DeckSlotMaster )
			{
				// Deck slots never get IsOwned from consume_money here. Ownership comes only from
				// the saved data in setDigitalItemSetting.
				DigitalItemSystemInfo struct_info = new DigitalItemSystemInfo( param );
				//アバター情報の初期化
				if( UserStatusManager.data.win_count >= int.Parse( param.clear_value ) )
				{
					struct_info.IsBuyable = true;
					struct_info.IsUnlock = true;
				}

				struct_info.IsShown = true;

				datas.Add( struct_info );
			}
		}
		else
		{
			//キャラ
			M_menu_char[] MenuCharMaster = (M_menu_char[])DigitalItemMenuCharTable.Get().Clone();
			System.Array.Sort(MenuCharMaster, delegate(M_menu_char a, M_menu_char b) { return a.list_order - b.list_order; });

			foreach (M_menu_char param in MenuCharMaster)
			{
				// Keeps only rows whose version maps to this tab. Version v belongs to tab v + 2,
				// so tab 3 is version 1 and tab 4 is version 2.
				if ( idx == ( param.version - 1 + ( int )ItemCategory.MENU_CHAR ))
				{
					DigitalItemSystemInfo systeminfo = new DigitalItemSystemInfo(param);
					// Same card-data rule as for card sleeves. The default case uses win_count and
					// consume_money and always shows the row.
					switch(param.clear_value)
					{
					case "591":
					case "694":
						T_card_binder_data cardbinder_data = UserCardDataManager.Get( param.clear_value );
						if( cardbinder_data != null )
						{
							//使用可能なものがある場合
							systeminfo.IsUnlock = true;
							systeminfo.IsBuyable = true;
							if(param.is_buyable == "false")
							{
								//使用できるベースのものは表示しないように
								systeminfo.IsShown = false;
							}
							else
							{
								systeminfo.IsShown = true;
							}
						}
						else
						{
							if(param.is_buyable == "true")
							{
							//使うことのないベースのものは表示しないように
								systeminfo.IsShown = false;
							}
							else
							{
								systeminfo.IsShown = true;
							}
						}
						break;
					default:
						//アバター情報の初期化
						if( UserStatusManager.data.win_count >= int.Parse( param.clear_value ) )
						{
							systeminfo.IsBuyable = true;
							systeminfo.IsUnlock = true;
						}
						
						if( param.consume_money == 0 )
						{
							systeminfo.IsOwned = true;
						}

						systeminfo.IsShown = true;
						break;
					}
					
					datas.Add(systeminfo);
				}
			}
		}

		return datas;
	}

	/// @brief	モデルのものが非表示状態になっているのにも対応するためのもの
	private void setDigitalItemSetting(int idx, ref List<DigitalItemSystemInfo> systeminfo_list)
	{
		string item_id = "0";
		List<T_digital_item_data> datas = null;

		if( idx == ( int )ItemCategory.BATTLE_BG ) //バトルBG
		{
			datas = DigitalItemBattleBgManager.GetClone();
			item_id = UserStatusManager.data.battle_bg_id;
		}
		else if( idx == ( int )ItemCategory.BATTLE_EFFECT ) //バトルエフェクト
		{
			datas = DigitalItemBattleEffectManager.GetClone();
			item_id = UserStatusManager.data.battle_effect_id;
		}
		else if( idx == ( int )ItemCategory.MATCHING_MESSAGE + ( m_menu_char_num - 1 ) ) //ひとこと
		{
			datas = DigitalItemMatchingMessageManager.GetClone();
			item_id = UserStatusManager.data.matching_message_id;
		}
		else if( idx == ( int )ItemCategory.CARD_SLEEVE + ( m_menu_char_num - 1 ) ) //スリーブ
		{
			datas = DigitalItemCardSleeveManager.GetClone();
			item_id = UserStatusManager.data.card_sleeve_id;
		}
		else if( idx == ( int )ItemCategory.DECK_SLOT + ( m_menu_char_num - 1 ) ) //デッキスロット
		{
			datas = DigitalItemDeckSlotManager.GetClone();
			// Deck slots have no single equipped id, so the id comparison below never marks one as
			// set by itself.
			item_id = string.Empty;
		}
		else
		{
			datas = DigitalItemMenuCharManager.GetClone();
			item_id = UserStatusManager.data.menu_char_id;
		}

		//アバター所持とセット情報を持たせるように
		foreach (DigitalItemSystemInfo info in systeminfo_list)
		{
			if(datas != null)
			{
				T_digital_item_data digitaldata = datas.Find( delegate ( T_digital_item_data item ) { return item.digital_item_id == info.m_ItemSystemID; } );
				
				if( digitaldata != null && digitaldata.is_shown )
				{
					info.IsOwned = digitaldata.is_owned;
					// Only one row per tab can match the user's equipped id. That row becomes
					// IsSet, and OnClickItem then routes it to the purchase screen instead of
					// re-equipping it.
					info.IsSet = ( item_id == digitaldata.digital_item_id );
					// For deck slots, every owned row is marked set.
					if( ( idx == ( int )ItemCategory.DECK_SLOT + ( m_menu_char_num - 1 ) ) && info.IsOwned )
					{
						//デッキスロットはセットしなくても持ってるだけで増えるような処理なので
						info.IsSet = true;
					}
				}
			}

		}
	}

	/// @brief	指定バージョンのキャラクターアイテムがあるか
	private static bool isContainItemMenuCharOnVersion(int version)
	{
		List<DigitalItemSystemInfo> list = new List<DigitalItemSystemInfo>();
		foreach (M_menu_char param in DigitalItemMenuCharTable.Get())
		{
			if (param.version == version)
			{
				DigitalItemSystemInfo systeminfo = new DigitalItemSystemInfo(param);
				list.Add(systeminfo);
			}
		}

		return list.Count != 0;
	}

	/// @brief	矢印の表記隠し条件
	private void setHideScroll(int item_num)
	{
		//データ数が基準以下ならスクロールバーと、矢印の表示無し
		if( item_num <= 3 )
		{ 
			m_DigitalItemScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive( false );
			m_ArrowBtnLeft.gameObject.SetActive( false );
			m_ArrowBtnRight.gameObject.SetActive( false );
			m_DigitalItemScroll.m_CustomScrollRect.horizontal = false;
		}
		else
		{ 
			m_DigitalItemScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive( true );
			m_ArrowBtnLeft.gameObject.SetActive( true );
			m_ArrowBtnRight.gameObject.SetActive( true );
			m_DigitalItemScroll.m_CustomScrollRect.horizontal = true;
		}
	}

	/// @brief	矢印表記隠し条件
	private void setHideTabArrow(int num)
	{
		//タブ数が基準以下なら矢印の表示無し
		if (num <= m_CategoryNotScrollNum)
		{
			m_TabArrowBtnLeft.gameObject.SetActive( false );
			m_TabArrowBtnRight.gameObject.SetActive( false );
			m_ItemTabScroll.m_CustomScrollRect.horizontal = false;
		}
		else
		{
			m_TabArrowBtnLeft.gameObject.SetActive( true );
			m_TabArrowBtnRight.gameObject.SetActive( true );
			m_ItemTabScroll.m_CustomScrollRect.horizontal = true;
		}
	}

	//--------------------------------------------------------------
	/// @brief	アイテム情報が無いエラー時に使用する
	/// @param[in]	message	表示文.
	//--------------------------------------------------------------
	private void setErrorDialog(string message)
	{
		GameObject dialogObj = Object.Instantiate( m_ParentScene.m_CanvasDialogPrefab );
		dialogObj.transform.SetParent( this.transform, false );
		CanvasDialog dialog = dialogObj.GetComponent<CanvasDialog>();
		dialog.SetSortingLayer( "GUI" );
		// Order 25 is below the set-confirmation dialog's 75 on the same GUI layer.
		dialog.SetOrderInLayer( 25 );
		dialog.Init( message, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
		dialog.AddFade();
		dialog.Open();
		dialog.SetOnClickProc( delegate() {
			ReqChangeState(MenuSceneMain.MenuState.Home);
			StateOut();
		} );
	}

	/// @brief	タブ選択時処理
	public void OnPointerClickDeckTab( int id )
	{
		if (GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}
		
		//アイテム内容
		//レアリティを変更
		m_ActiveTab = id;
		//レアリティ情報の保存
		MenuDigitalItemTabManager.Instance.ActiveTabId = id;
		if (m_ItemTabScroll != null)
		{
			m_ItemTabScroll.SetActiveTabSet(m_ActiveTab);
		}
		//スクロールリストを入れ替え
		resetScrollList();
	}
	
	/// @brief	スクロールリストのボタン押下時処理.
	/// @param[in]	obj	押下されたGameObject.
	/// @param[in]	eventdata	押下時情報.
	public void OnClickItem(GameObject obj, PointerEventData eventdata)
	{
		//リスト遷移にしておかないと複数回押せる
		if (GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}

		// The click target is a child of the item. If the parent has no CanvasDigitalItemEvent,
		// the grandparent is tried next.
		GameObject itembase = obj.transform.parent.gameObject;

		CanvasDigitalItemEvent data = itembase.GetComponent<CanvasDigitalItemEvent>();

		//何故か一個ずれたインスタンスをとっているときがあるので
		if (data == null)
		{
			GameObject nextitembase = itembase.transform.parent.gameObject;
			data = nextitembase.GetComponent<CanvasDigitalItemEvent>();
		}

		//リスト処理実行
		if( data.m_DigitalItemInfo.IsOwned )
		{
			if (!data.m_DigitalItemInfo.IsSet)
			{
				// The set dialog is created once and closed right away, so it stays hidden until a
				// successful equip opens it. Later clicks reuse it.
				if (m_CanvasDigitalItemSet == null)
				{
					//アイテム設定ダイアログ
					GameObject dialogObj = Object.Instantiate(m_CanvasDigitalItemSetDialogPrefab);
					dialogObj.transform.SetParent(this.transform, false);
					m_CanvasDigitalItemSet = dialogObj.GetComponent<CanvasDigitalItemSetDialog>();
					m_CanvasDigitalItemSet.SetSortingLayer("GUI");
					m_CanvasDigitalItemSet.SetOrderInLayer(75);

					m_CanvasDigitalItemSet.SetOnClickProc(delegate ()
					{
						m_CanvasDigitalItemSet.Close();
					});

					m_CanvasDigitalItemSet.Close( null );
				}

				//アバターの使用を行う
				SetPhase(PHASE.CONNECT_WAIT);

				new ConnectChangeDigitalItem(data.m_DigitalItemInfo.m_ItemCategory, data.m_DigitalItemInfo.m_ItemSystemID, delegate(ConnectBase connect, ResponseData response)
				{
					if (response.result)
					{
						//リスト処理実行
						m_CanvasDigitalItemSet.Open();
						// The category label comes from m_CategoryName[m_ActiveTab - 1], because
						// tab ids are 1-based.
						m_CanvasDigitalItemSet.ReSetItem(data.m_DigitalItemInfo.m_ItemSystemID, data.m_DigitalItemInfo.m_ItemName, m_CategoryName[m_ActiveTab - 1], data.m_DigitalItemInfo.m_ItemCategory);

						//再設定を行う
						m_DigitalItemScroll.SetItemListEquip(data.m_DigitalItemInfo.m_ItemSystemID);
						//リフレッシュをかけてきちんとインスタンスが設定されたときに現れるように
						m_DigitalItemScroll.ContentSizeStretch();
						m_DigitalItemScroll.RefreshItem();

						T_digital_item_data digitaldata = new T_digital_item_data(data.m_DigitalItemInfo.m_ItemSystemID, true, true, true, true, string.Empty);

						//外見情報の保存
						switch (data.m_DigitalItemInfo.m_ItemCategory)
						{
							case "battle_bg":
								//保存
								DigitalItemBattleBgManager.ContainsCheck(digitaldata.digital_item_id);
								DigitalItemBattleBgManager.Save();
								//UserStatusManagerのファイル書き換え
								UserStatusManager.data.battle_bg_id = data.m_DigitalItemInfo.m_ItemSystemID;
								break;
							case "battle_effect":
								//保存
								DigitalItemBattleEffectManager.ContainsCheck(digitaldata.digital_item_id);
								DigitalItemBattleEffectManager.Save();
								//UserStatusManagerのファイル書き換え
								UserStatusManager.data.battle_effect_id = data.m_DigitalItemInfo.m_ItemSystemID;
								break;
							case "menu_char":
								//保存
								DigitalItemMenuCharManager.ContainsCheck(digitaldata.digital_item_id);
								DigitalItemMenuCharManager.Save();
								//UserStatusManagerのファイル書き換え
								UserStatusManager.data.menu_char_id = data.m_DigitalItemInfo.m_ItemSystemID;
								break;
							case "matching_message":
								//保存
								DigitalItemMatchingMessageManager.ContainsCheck(digitaldata.digital_item_id);
								DigitalItemMatchingMessageManager.Save();
								//UserStatusManagerのファイル書き換え
								UserStatusManager.data.matching_message_id = data.m_DigitalItemInfo.m_ItemSystemID;
								break;
							case "card_sleeve":
								//保存
								DigitalItemCardSleeveManager.ContainsCheck(digitaldata.digital_item_id);
								DigitalItemCardSleeveManager.Save();
								//UserStatusManagerのファイル書き換え
								UserStatusManager.data.card_sleeve_id = data.m_DigitalItemInfo.m_ItemSystemID;
								break;
						}

						//UserStatusManager保存
						UserStatusManager.Save();

						// Input reopens only after the local saves finish.
						SetPhase(PHASE.UPDATE);
					}
					else
					{
						//結果エラー時エラーダイアログ
						setErrorDialog(response.error);
					}
				});
			}
			else
			{
				//パーチェスに飛ぶ
				ReqChangeState(MenuSceneMain.MenuState.PrizeDigitalItemPurchase);

				MenuSceneMain.Instance.SetGiveStateParam(PURCHASE_ITEMID_KEY, data.m_DigitalItemInfo.m_ItemSystemID);
				MenuSceneMain.Instance.SetGiveStateParam(PURCHASE_CATEGORY_KEY, data.m_DigitalItemInfo.m_ItemCategory);
				MenuSceneMain.Instance.SetGiveStateParam<bool>(PURCHASE_UNLOCK_KEY, data.m_DigitalItemInfo.IsUnlock);
				MenuSceneMain.Instance.SetGiveStateParam(PURCHASE_PURCHASED_KEY, "Ture");
				MenuSceneMain.Instance.SetGiveStateParam(PURCHASE_NOTPURCHASE_KEY, ( !data.m_DigitalItemInfo.IsBuyable ) ? "Ture" : "False");

				//所持してないアイテムでも買えないならどうするか
				MenuDigitalItemTabManager.Instance.ItemIndex = this.getItemIndex(data.m_DigitalItemInfo);
				m_IsNextStatePurchase = true;
				StateOut();
			}
		}
		else
		{
			//パーチェスに飛ぶ
			ReqChangeState(MenuSceneMain.MenuState.PrizeDigitalItemPurchase);

			MenuSceneMain.Instance.SetGiveStateParam(PURCHASE_ITEMID_KEY, data.m_DigitalItemInfo.m_ItemSystemID);
			MenuSceneMain.Instance.SetGiveStateParam(PURCHASE_CATEGORY_KEY, data.m_DigitalItemInfo.m_ItemCategory);
			MenuSceneMain.Instance.SetGiveStateParam<bool>(PURCHASE_UNLOCK_KEY, data.m_DigitalItemInfo.IsUnlock);
			MenuSceneMain.Instance.SetGiveStateParam(PURCHASE_PURCHASED_KEY, "False");
			MenuSceneMain.Instance.SetGiveStateParam(PURCHASE_NOTPURCHASE_KEY, ( !data.m_DigitalItemInfo.IsBuyable ) ? "Ture" : "False");

			//所持してないアイテムでも買えないならどうするか
			MenuDigitalItemTabManager.Instance.ItemIndex = this.getItemIndex(data.m_DigitalItemInfo);
			m_IsNextStatePurchase = true;
			StateOut();
		}
	}

	/// <summary>
	/// Computes the value saved as ItemIndex, which the list centres on after returning from the
	/// purchase state. Most categories use the table's list_order. Card sleeves use the 1-based
	/// position in the list currently shown, because hidden rows have already been removed there.
	/// Returns 0 when nothing matches.
	/// </summary>
	private int getItemIndex(DigitalItemSystemInfo info)
	{
		switch (info.m_ItemCategory)
		{
			case "menu_char":
				//BG周り判定
				int item_version = DigitalItemMenuCharTable.Get(info.m_ItemSystemID).version;

				foreach(M_menu_char item in DigitalItemMenuCharTable.Get())
				{
					if(item_version == item.version && item.id == info.m_ItemSystemID)
					{
						return item.list_order;
					}
				}

				break;
			case "battle_bg":
				//BG周り判定
				M_battle_bg battle_bg = DigitalItemBattleBgTable.Get(info.m_ItemSystemID);

				if(battle_bg != null)
				{
					return battle_bg.list_order;
				}
				break;
			case "battle_effect":
				//BG周り判定
				M_battle_effect battle_effect = DigitalItemBattleEffectTable.Get(info.m_ItemSystemID);
				
				if(battle_effect != null)
				{
					return battle_effect.list_order;
				}
				break;
			case "matching_message":
				//BG周り判定
				M_matching_message matching_message = DigitalItemMatchingMessageTable.Get(info.m_ItemSystemID);
				
				if(matching_message != null)
				{
					return matching_message.list_order;
				}
				break;
			case "card_sleeve":
				//BG周り判定
				M_card_sleeve card_sleeve = DigitalItemCardSleeveTable.Get(info.m_ItemSystemID);
				
				if(card_sleeve != null)
				{
					//カードスリーブだけ順番が逆にいくのでこの表記
					List<DigitalItemSystemInfo> item_list = m_DigitalItemScroll.GetList();

					for(int cnt = 0; cnt < item_list.Count; cnt++)
					{
						if(item_list[cnt].m_ItemSystemID == info.m_ItemSystemID)
						{
							// Adds 1 because ItemIndex is 1-based, matching the default value of
							// 1.
							return cnt + 1;
						}
					}
				}
				break;
			case "deck_slot":
				//BG周り判定
				M_deck_slot deck_slot = DigitalItemDeckSlotTable.Get(info.m_ItemSystemID);
				
				if(deck_slot != null)
				{
					return deck_slot.list_order;
				}
				break;
		}

		return 0;
	}

	/// <summary>
	/// Moves the list content so that item idx is centred, clamped to the scroll range, over 0.4 s
	/// with ease-out. Auto-scroll is started before the move. The completion callback calls
	/// SetScrollStop(false) and ClearAutoScroll.
	/// </summary>
	private void SetScrollCenter(DigitalItemScroll scroll, int idx)
	{
		Vector2 res = Vector2.zero;
		scroll.m_CustomScrollRect.StartAutoScrollOther();

		res = scroll.GetCenterViewContentPos(idx);
		res.x = scroll.ClampScrollX(res.x);

		// A running tween on the content is cancelled first, so two moves do not compete for the
		// same RectTransform.
		if (LeanTween.isTweening(scroll.GetContentRect().gameObject))
		{
			LeanTween.cancel(scroll.GetContentRect().gameObject);
		}
		LeanTween.move(scroll.GetContentRect(), res, 0.4f).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
		{
			scroll.m_CustomScrollRect.SetScrollStop(false);
			scroll.m_CustomScrollRect.ClearAutoScroll();
		});
	}

	/// <summary>
	/// Same centring tween as SetScrollCenter, applied to the tab strip and the active tab id.
	/// </summary>
	private void SetScrollTab(MenuTabScroll tab_scroll, int idx)
	{
		Vector2 res = Vector2.zero;
		tab_scroll.m_CustomScrollRect.StartAutoScrollOther();

		res = tab_scroll.GetCenterViewContentPos(idx);
		res.x = tab_scroll.ClampScrollX(res.x);
		if (LeanTween.isTweening(tab_scroll.GetContentRect().gameObject))
		{
			LeanTween.cancel(tab_scroll.GetContentRect().gameObject);
		}
		LeanTween.move(tab_scroll.GetContentRect(), res, 0.4f).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
		{
			tab_scroll.m_CustomScrollRect.SetScrollStop( false );
			tab_scroll.m_CustomScrollRect.ClearAutoScroll();
		});
	}
}
