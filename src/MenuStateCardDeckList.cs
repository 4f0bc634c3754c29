/*
 * Runs the card deck list menu state as a phase machine driven by UpdateProc. It loads the
 * selected deck, slides or fades in, waits in UPDATE for tab, card, search, sort, itemize and edit
 * input, then slides or fades out. The deck tabs list period-limited decks first, then numbered
 * normal decks, then an optional add tab, and two fields record which kind of deck is selected.
 * UpdateDeckData copies the chosen deck from DeckManager, pulls out the leader card, then merges,
 * filters and sorts the rest; UpdateDeckView pushes the result to the card scroll and the leader
 * card. Each input handler requires PHASE.UPDATE and moves to a dialog phase whose close callback
 * returns to UPDATE.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

//================================================================================
// カードデッキ変更
//================================================================================
public class MenuStateCardDeckList : MenuStateBase
{
	//======================================================================
	// define
	//======================================================================
	private enum PHASE
	{
		/// <summary>
		/// Values are stored through SetPhase and GetPhase as ints, so member order is the phase
		/// number; CONNECT_GET_DECK_DATA is 0 and is the phase Start enters.
		/// </summary>
		CONNECT_GET_DECK_DATA = 0,   // デッキデータ取得
		IN,          // イン
		UPDATE,      // 通常時
		VIEW_DIALOG, // ダイアログ表示中
		DECK_ADD_COFIRM, // デッキ追加確認
		CONNECT_ADD_DECK,// デッキ追加
		DECK_EDIT_CONFIRM, // デッキ編集確認
		CONNECT_EDIT_DECK,// デッキ編集
		OUT,         // アウト
		EXIT         // 抜ける
	}
	
	//======================================================================
	// variable(SerializeField)
	//======================================================================
	[SerializeField] private GameObject m_CanvasTabListPrefab;    // タブリストのPrefab
	[SerializeField] private GameObject m_CardListPrefab;         // カードリスト
	[SerializeField] private GameObject m_MenuCardPrefab;         // カードのPrefab
	[SerializeField] private GameObject m_CanvasCardDetailPrefab; // カード詳細のPrefab
	[SerializeField] private GameObject m_CardItemizeDialogPrefab; // カードアイテマイズのダイアログPrefab
	[SerializeField] private GameObject m_CardSearchPrefab;	    // カード検索
	[SerializeField] private GameObject m_CardSortPrefab;			// カード並び替え
	/// <summary>
	/// Each of these is moved to the last position among its siblings at the end of Init, after the
	/// runtime prefabs have been parented under this transform.
	/// </summary>
	[SerializeField] private List<Transform> m_LastSiblingTrans;  // 親にしても常に最前面にある必要のあるもの
	[SerializeField] private EventButton m_ArrowBtnLeft;            // カードスクロールの左矢印
	[SerializeField] private EventButton m_ArrowBtnRight;           // カードスクロールの右矢印
	[SerializeField] private CanvasDummyButton m_CardItemizeButton;	// カードアイテマイズ ボタン
	[SerializeField] private CanvasDummyButton m_SearchButton;	    // 検索 ボタン
	[SerializeField] private CanvasDummyButton m_SortButton;		// 並び替え ボタン
	[SerializeField] private GameObject m_EditButtonRoot;		    // デッキ編集ボタンのRoot
	[SerializeField] private CanvasDummyButton m_EditButton;		// デッキ編集ボタン
	[SerializeField] private GameObject m_LimitedDateRoot;		    // 限定デッキ日時のRoot
	[SerializeField] private Text m_LimitedDatetext;		        // 限定デッキ日時テキスト
	[SerializeField] private Text m_StateNameText;                  // ステートのテキスト

	//======================================================================
	// variable
	//======================================================================
	int m_DeckNum;           // デッキの総数
	/// <summary>
	/// Set by UpdateTabView from GetLimitedDeckNum at the state start time. Tab ids 1 to this value
	/// are limited deck tabs, and normal deck n is tab m_LimitedDeckNum + n.
	/// </summary>
	int m_LimitedDeckNum;	 // 期間限定デッキの総数

	/// <summary>
	/// Zero means a limited deck is selected; otherwise this is the normal deck id passed to
	/// DeckManager.GetDeck and ConnectEditDeckStart. Example: with two limited tabs, clicking tab 4
	/// sets this to 2.
	/// </summary>
	int m_ActiveDeckTab;      // 選択中のデッキのタブ(0:limited 1...:通常デッキ)
	/// <summary>
	/// Zero means a normal deck is selected; otherwise this is the m_Idx of the chosen limited
	/// deck, which is passed to GetLimitedDeck.
	/// </summary>
	int m_LimitedActiveDeckTab;   // 選択中の限定デッキ(0:通常 1...: 限定自由デッキ)

	CanvasTabList     m_DeckTabList; // デッキタブのリスト
	CardScroll        m_CardScroll;  // カードのスクロール

	CanvasCardDetail  m_CanvasCardDetail; // カードの詳細

	CardItemizeDialog m_CardItemizeDialog; // カードアイテマイズのダイアログ

	/// <summary>
	/// Rebuilt by UpdateDeckData as a deep copy without the leader card, then merged, filtered and
	/// sorted; this is the list shown by m_CardScroll and given to the itemize dialog.
	/// </summary>
	List<CardSystemInfo> m_DeckCardList; // 選択中のデッキのカードリスト

	CardSearch     m_CardSearch;    // カード検索のオブジェクト
	CardSort       m_CardSort;	    // カード並び替えのオブジェクト

	CardSystemInfo m_DeckLeaderCardInfo;	// デッキリーダーカードの情報
	CanvasCardEvent m_DeckLeaderCardEvent;  // デッキリーダーカードのイベント
	/// <summary>
	/// Holds the card id of the most recent leader sprite request, so the callback of an older
	/// request can tell that its result is stale.
	/// </summary>
	string m_DeckLeaderCardSpriteLoad = string.Empty;	//デッキリーダーカードの画像を取りに行ったカードのid

	CanvasDialog m_CanvasDialog;		// ダイアログ
	bool         m_IsSlideIn;           // スライドインするか
	/// <summary>
	/// Captured once in Start. Every limited deck period check and card expiry check in this state
	/// uses this time, so their results do not change while the screen stays open.
	/// </summary>
	long         m_StateStartTime;      // ステートが開始した時間	

	/// <summary>
	/// 初期化
	/// </summary>
	void Start() 
	{
		// フッターのボタンを隠す
		m_ParentScene.SetUIBtnEnable(false);

		// フェードで戻って来ると既にフェードが全部終わっているので
		// その場合はフェードで戻る、それ以外はスライドで戻る
		m_IsSlideIn = !m_ParentScene.IsMenuFadeOutEnded();

		// When the menu fade has not finished, SlideInReady is called here, and SlideIn runs later
		// in CONNECT_GET_DECK_DATA after Init has built the screen.
		if (m_IsSlideIn) {
			SlideInReady(null);
		}

		{
			// Shared dialog for confirmations and request errors; order 75 on the GUI layer
			// matches the card detail canvas.
			GameObject obj = GameObject.Instantiate(m_ParentScene.m_CanvasDialogPrefab);
			obj.transform.SetParent(this.transform, false);
			
			m_CanvasDialog = obj.GetComponent<CanvasDialog>();
			m_CanvasDialog.SetSortingLayer("GUI");
			m_CanvasDialog.SetOrderInLayer(75);
			m_CanvasDialog.AddFade();
		}

		//--------------------------------
		// 初期化
		//--------------------------------
		m_StateStartTime = GameTimer.GetNowTime();
		// ViewInit only sets the button labels; the rest of the screen is built by Init on the
		// first UpdateProc pass.
		ViewInit();

		SetPhase((int)PHASE.CONNECT_GET_DECK_DATA);
	}

	/// <summary>
	/// 更新
	/// </summary>
	protected override void UpdateProc()
	{
		switch( (PHASE)GetPhase() ) {
		// デッキデータ取得
		case PHASE.CONNECT_GET_DECK_DATA:
			// Runs once on entry. Init builds the screen, then the matching transition starts: a
			// fade in if the previous screen faded out, otherwise the slide prepared in Start.
			if (IsPhaseInit()) {
				//--------------------------------
				// 初期化
				//--------------------------------
				Init();

				if (m_ParentScene.IsMenuFadeOutEnded()) {
					m_ParentScene.MenuFadeIn(0.2f);
				} else {
					SlideIn(null, true);
				}

				SetPhase((int)PHASE.IN);
			}

			break;

		// イン
		case PHASE.IN:
			// Waits until both the slide and the menu fade are over before enabling the footer
			// buttons and horizontal card scrolling, which Init turned off, so no input arrives
			// mid-transition.
			if (m_IsSlide == false &&
				m_ParentScene.IsMenuFade() == false) {

				// フッターのボタンを表示
				m_ParentScene.SetUIBtnEnable(true);

				// スクロールの横方向の動きを開始
				m_DeckTabList.UpdateScrollEnable();
				m_CardScroll.m_CustomScrollRect.horizontal = true;

				SetPhase((int)PHASE.UPDATE);
			}
			
			break;

		// 更新
		case PHASE.UPDATE:
			// Idle phase; input arrives through the public handlers, and each of them checks for
			// this phase.
			break;

		// デッキ追加
		case PHASE.CONNECT_ADD_DECK:
			if (IsPhaseInit()) {

				//----------------
				// ここでデッキを追加する
				//----------------
				{
					// The deck is added and saved before the tabs are rebuilt, because
					// UpdateTabView reads the deck count from DeckManager and also resets
					// m_ActiveDeckTab and m_LimitedActiveDeckTab from DeckManager's stored
					// selection, which UpdateDeckData then loads.
					DeckManager.AddDeck();
					DeckManager.Save();
				}

				// タブ表示の更新
				UpdateTabView(false);

				// デッキデータを更新
				UpdateDeckData(true);

				// カードボックスの横座標を戻す
				{
					// Puts the card content back at x 0 and zeroes its velocity, so a scroll still
					// moving on the previous deck does not carry over.
					Vector3 pos = m_CardScroll.m_CustomScrollRect.content.anchoredPosition;
					m_CardScroll.m_CustomScrollRect.content.anchoredPosition = new Vector3(0, pos.y, pos.z);
					m_CardScroll.m_CustomScrollRect.velocity = Vector2.zero;
				}

				SetPhase((int)PHASE.UPDATE);
			}

			break;

		// デッキ編集確認
		case PHASE.DECK_EDIT_CONFIRM:

			// Waits on the friend card confirmation dialog opened by OnClickDeckEdit; that
			// dialog's callback picks the next phase.
			break;

		// デッキ編集
		case PHASE.CONNECT_EDIT_DECK:
			if (IsPhaseInit()) {

				// フッターのボタンを隠す
				m_ParentScene.SetUIBtnEnable(false);
				// The return button stays enabled while the edit request is in flight even though
				// the footer is hidden; ProcReturnBtn still ignores it unless the phase is UPDATE.
				m_ParentScene.SetReturnBtnEnable(true);		// 戻るボタンで戻れるように

				// Requests an edit session for the selected normal deck id. On success the target
				// is set to CardDeckEdit before StateOut, because OUT reads m_ChangeState to
				// choose a fade over a slide. On failure the response's error text is shown, and
				// UPDATE resumes once the dialog has closed.
				new ConnectEditDeckStart(m_ActiveDeckTab.ToString(), (connect, response) => {

					if (response.result) {
						// シーンの変更
						ReqChangeState(MenuSceneMain.MenuState.CardDeckEdit);

						// ステートアウト
						StateOut();
					} else {
						m_CanvasDialog.Init(response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
						m_CanvasDialog.Open();
						m_CanvasDialog.SetOnClickProc(() => {
							m_CanvasDialog.Close(() => {

								// フッターのボタンを表示
								m_ParentScene.SetUIBtnEnable(true);

								SetPhase((int)PHASE.UPDATE);
							});
						});
					}
				});
			}

			break;

		// アウト
		case PHASE.OUT:
			if (IsPhaseInit()) {

				//--------------------------
				// 選んでいるタブのデッキを記憶しておく
				//--------------------------
				if (m_LimitedActiveDeckTab != 0) {
					// Stores the selection in DeckManager so UpdateTabView restores the same tab
					// when this state is entered again; a limited selection takes priority over
					// the normal deck id.
					DeckManager.Instance.SetLimitedActiveDeckId(m_LimitedActiveDeckTab);
				} else {
					DeckManager.Instance.SetActiveDeckId(m_ActiveDeckTab);
				}

				// シーンを変更する場合にはフェードアウトしない
				if (m_ChangeState != MenuSceneMain.MenuState.CardDeckEdit) {
					SlideOut();
				} else {
					m_ParentScene.MenuFadeOut(0.2f);
				}
			}

			// A move to CardDeckEdit waits on the menu fade, while any other target waits on the
			// slide; EXIT follows once that transition ends.
			if (m_ChangeState != MenuSceneMain.MenuState.CardDeckEdit) {
				if (m_IsSlide == false) {
					SetPhase((int)PHASE.EXIT);
				}
			}
			// 変更先がカードデッキ編集ならフェードアウトを待つ
			else {
				if (m_ParentScene.IsMenuFade() == false) {
					SetPhase((int)PHASE.EXIT);
				}
			}

			break;

		// 抜ける
		case PHASE.EXIT:
			if (IsPhaseInit()) {
				// SetFinishState runs only once, on the first frame of EXIT.
				SetFinishState();
			}

			break;
		}
	}

	private void OnDestroy()
	{
		// Releases the leader card sprite taken through AssetBundleResourceCache when this object
		// is destroyed; skipped if Init never built the leader card.
		if (m_DeckLeaderCardEvent != null && 
			m_DeckLeaderCardEvent.m_CardImage != null)
		{
			AssetBundleResourceCache.Release(m_DeckLeaderCardEvent.m_CardImage.sprite);
		}
	}
	
	/// <summary>
	/// ステートの終了
	/// </summary>
	public override void StateOut()
	{
		// スクロールの横方向の動きを停止
		m_CardScroll.m_CustomScrollRect.horizontal = false;

		// フッターのボタンを隠す
		m_ParentScene.SetUIBtnEnable(false);
		// Callers set the next state with ReqChangeState first, because OUT reads m_ChangeState.
		SetPhase((int)PHASE.OUT);
	}

	/// <summary>
	/// 戻るボタンが押された
	/// </summary>
	public override void ProcReturnBtn()
	{
		// Ignored during transitions, dialogs and requests, so the return button cannot interrupt
		// them.
		if (GetPhase() != (int)PHASE.UPDATE) {
			return;
		}

		// カードトップに戻る
		ReqChangeState(MenuSceneMain.MenuState.CardTop);

		// Stateアウト
		StateOut();
	}


	#region -- Canvasのボタン --
	
	/// <summary>
	/// 通常デッキと限定デッキのタブ
	/// </summary>
	public void OnPointerClickDeckTab(int id)
	{
		if (GetPhase() != (int)PHASE.UPDATE) {
			return;
		}

		// 新規にデッキを追加するか判断する
		int t_DeckMaxNum = m_DeckNum - DigitalItemDeckSlotManager.GetAddDeckSlot();// デッキの最大値(５だけはデッキスロット拡張アイテムにじゃまされない)
		// A click whose id equals GetTabNum() counts as an add request only while the deck count
		// minus the slots from deck slot items is under GameDefine.DECK_NUM_MAX. UpdateTabView
		// uses the same test to append the add tab.
		bool t_NewAdd = t_DeckMaxNum < GameDefine.DECK_NUM_MAX && id == m_DeckTabList.GetTabNum();

		if (t_NewAdd && t_DeckMaxNum >= GameDefine.DECK_NUM_MAX) {
			Debug.LogError("Failed OnPointerClickDeckTab !!!!! id:" + id + " tab_num:" + m_DeckTabList.GetTabNum() + " deck_num:" + m_DeckNum + " limited_deck_num:" + m_LimitedDeckNum);
			return;
			
		}
		// デッキ追加の場合
		else if (t_NewAdd) {
			//------------------------------
			// 一番最後のタブがクリックされた場合
			//------------------------------
			SetPhase((int)PHASE.DECK_ADD_COFIRM);
			// The phase stays DECK_ADD_COFIRM until the dialog finishes closing; yes then moves to
			// CONNECT_ADD_DECK and no returns to UPDATE.
			m_CanvasDialog.Init( StringTable.Instance.GetText("menu_card_list_tab_add_deck_confirm" ), CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM);
			m_CanvasDialog.Open();
			m_CanvasDialog.SetOnClickProc((is_yes) => {
				if (is_yes) {
					m_CanvasDialog.Close(() => {
						SetPhase((int)PHASE.CONNECT_ADD_DECK);
					});
				} else {
					m_CanvasDialog.Close(() => {
						SetPhase((int)PHASE.UPDATE);
					});
				}
			});
		}
		// それ以外はデッキの更新
		else {

			//------------------------------
			// 限定デッキか判断
			if (id <= m_LimitedDeckNum) {

				//m_StateStartTime内に使われる限定デッキカウント
				int t_LimitedCnt = 0;
				// Tab id n selects the n-th limited deck, in dictionary iteration order, that is
				// within its period at the state start time, which matches the order UpdateTabView
				// used for the limited tab names. Example: with A expired and B and C valid, tab 2
				// selects C.
				bool t_Flag = false;
				Dictionary<int, DeckManager.LimitedDeck> t_LimitedDeckData = DeckManager.Instance.GetLimitedDeck();

				//限定デッキは
				//タブのIDをもとにどの限定デッキを選択しているか探す
				if (t_LimitedDeckData != null) {
					foreach (KeyValuePair<int, DeckManager.LimitedDeck> t_LimitedDeck in t_LimitedDeckData) {

						//期間チェック
						if (t_LimitedDeck.Value.IsEnableDate(m_StateStartTime) == false) {
							continue;
						}

						t_LimitedCnt++;
						if (t_LimitedCnt == id) {
							t_Flag = true;
							m_LimitedActiveDeckTab = t_LimitedDeck.Value.m_Idx;
							break;
						}
					}
				}
				// 該当する限定デッキが見つからない場合は通常デッキを選択する
				m_ActiveDeckTab = 0;
				// If no valid limited deck matches, normal deck 1 is selected instead; otherwise
				// m_ActiveDeckTab stays 0 to mark the limited selection.
				if (!t_Flag) {
					m_LimitedActiveDeckTab = 0;
					m_ActiveDeckTab = 1;
				}
			} else {
				m_LimitedActiveDeckTab = 0;
				// Normal tabs follow the limited tabs, so subtracting the limited count gives the
				// deck id. Example: with 2 limited tabs, clicking tab 5 gives deck 3.
				m_ActiveDeckTab = id - m_LimitedDeckNum;
			}
			//------------------------------

			m_DeckTabList.SetActiveTab(id);

			// デッキ情報の更新
			UpdateDeckData();
			
			// デッキ編集ボタンの更新
			UpdateDecideButton();

			// カードボックスの横座標を戻す
			{
				// The new deck's cards start scrolled to the left edge with no leftover motion.
				Vector3 pos = m_CardScroll.m_CustomScrollRect.content.anchoredPosition;
				m_CardScroll.m_CustomScrollRect.content.anchoredPosition = new Vector3(0, pos.y, pos.z);
				m_CardScroll.m_CustomScrollRect.velocity = Vector2.zero;
			}
		}
	}
	
	/// <summary>
	/// カードをタップしたとき
	/// </summary>
	public void OnCardClick(CanvasCard card) 
	{
		// The detail view is created on first use and then reused, and its close callback returns
		// to UPDATE. The leader card also sends its clicks here.
		if (GetPhase() != (int)PHASE.UPDATE) {
			return;
		}

		// ダイアログ表示中に
		SetPhase((int)PHASE.VIEW_DIALOG);
	
		// カード詳細がNULLなら作る
		if (m_CanvasCardDetail == null) {
			GameObject prefab = GameObject.Instantiate(m_CanvasCardDetailPrefab);
			prefab.transform.SetParent(this.transform, false);
			
			m_CanvasCardDetail = prefab.GetComponent<CanvasCardDetail>();
			
			// Canvasのソートを指定
			m_CanvasCardDetail.SetSortingLayerName( "GUI" );
			m_CanvasCardDetail.SetOrderInLayer(75);

			// カード詳細の閉じるを押したときの処理
			m_CanvasCardDetail.SetOnClickProc(() => {
				m_CanvasCardDetail.Close(() => {
					SetPhase((int)PHASE.UPDATE);
				});
			});
		}


		// クリックしたカード情報
		m_CanvasCardDetail.SetHowGet(card.m_CardInfo);
		m_CanvasCardDetail.SetCardID(card.m_CardInfo.m_Card.id);

		m_CanvasCardDetail.Open();
	}
	
	/// <summary>
	/// カードを長押ししたとき
	/// </summary>
	public void OnCardLongPress(CanvasCardEvent card) 
	{
		// Same flow as OnCardClick, but receives the CanvasCardEvent from the card scroll's long
		// press.
		if (GetPhase() != (int)PHASE.UPDATE) {
			return;
		}

		// ダイアログ表示中に
		SetPhase((int)PHASE.VIEW_DIALOG);
	
		// カード詳細がNULLなら作る
		if (m_CanvasCardDetail == null) {
			GameObject prefab = GameObject.Instantiate(m_CanvasCardDetailPrefab);
			prefab.transform.SetParent(this.transform, false);
			
			m_CanvasCardDetail = prefab.GetComponent<CanvasCardDetail>();
			
			// Canvasのソートを指定
			m_CanvasCardDetail.SetSortingLayerName( "GUI" );
			m_CanvasCardDetail.SetOrderInLayer(75);

			// カード詳細の閉じるを押したときの処理
			m_CanvasCardDetail.SetOnClickProc(() => {
				m_CanvasCardDetail.Close(() => {
					SetPhase((int)PHASE.UPDATE);
				});
			});
		}

		// クリックしたカード情報
		m_CanvasCardDetail.SetHowGet(card.m_CardInfo);
		m_CanvasCardDetail.SetCardID(card.m_CardInfo.m_Card.id);

		m_CanvasCardDetail.Open();
	}

	/// <summary>
	/// デッキ編集ボタン
	/// </summary>
	public void OnClickDeckEdit() 
	{
		if (GetPhase() != (int)PHASE.UPDATE) {
			return;
		}

		bool isHaveFriendCard = false;
		// Scans the selected normal deck and stops at the first friend card. If one exists, the
		// player must confirm before the edit request; otherwise the request phase starts at once.
		var activeDeck = DeckManager.Instance.GetDeck(m_ActiveDeckTab);
		if (activeDeck != null && 
			activeDeck.Count > 0){
			for (int i = 0,iMax = activeDeck.Count; i < iMax && isHaveFriendCard == false; i++) {
				if (activeDeck[i].m_IsFriendCard) {
					isHaveFriendCard = true;
				}
			}
		}
		if (isHaveFriendCard) {
			SetPhase((int)PHASE.DECK_EDIT_CONFIRM);
			m_CanvasDialog.Init(StringTable.Instance.GetText("menu_card_list_remove_friend_card_confirm"), CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM);
			m_CanvasDialog.Open();

			// Here the phase is set and Close is called without waiting for the close to finish,
			// unlike the add deck dialog, which changes phase in the close callback.
			m_CanvasDialog.SetOnClickProc((isYes) => {
				if (isYes) {
					SetPhase((int)PHASE.CONNECT_EDIT_DECK);
				} else {
					SetPhase((int)PHASE.UPDATE);
				}

				m_CanvasDialog.Close();
			});
		} else {
			SetPhase((int)PHASE.CONNECT_EDIT_DECK);
		}
	}

	/// <summary>
	/// カードアイテマイズのダイアログの表示
	/// </summary>
	public void OnClickCardItemizeDialog()
	{
		if (GetPhase() != (int)PHASE.UPDATE) {
			return;
		}

		// ダイアログ表示中に
		SetPhase((int)PHASE.VIEW_DIALOG);

		// The list is set again on each open, because UpdateDeckData has replaced m_DeckCardList
		// and the leader info since Init first passed them.
		m_CardItemizeDialog.SetCardList(m_DeckCardList, m_DeckLeaderCardInfo);

		m_CardItemizeDialog.Open();
	}

	/// <summary>
	/// カード検索ボタン
	/// </summary>
	public void OnClickCardSearchButton()
	{
		if (GetPhase() != (int)PHASE.UPDATE) {
			return;
		}

		// インスタンスがなければ作る
		if (m_CardSearch == null) {
			// Created only on first use, so the search targets are the owned cards plus all deck
			// cards as they stand at that moment; SetSearchTargets is called nowhere else.
			GameObject prefab = GameObject.Instantiate(m_CardSearchPrefab);
			prefab.transform.SetParent(this.transform, false);
			
			m_CardSearch = prefab.GetComponent<CardSearch>();

			//持っているカードと通常デッキのカードを持ってくる
			List<CardSystemInfo> t_SearchTarget = CardSystemInfo.GetSumEachCardList();
			t_SearchTarget.AddRange(DeckManager.Instance.GetAllDeckCard());
		
			m_CardSearch.SetSearchTargets(t_SearchTarget);
			m_CardSearch.Init();
			m_CardSearch.SetOnClickSearchButton(OnCardSearch);
		}

		// ダイアログ表示中に
		SetPhase((int)PHASE.VIEW_DIALOG);
		m_CardSearch.Open();
	}
	
	private void OnCardSearch()
	{
		// Applies the chosen search conditions and the current sort to the selected deck before
		// the search panel closes.
		UpdateDeckData();

		// 閉じる
		m_CardSearch.Close(() => {
			SetPhase((int)PHASE.UPDATE);
		});
	}

	/// <summary>
	/// カード並び替えボタン
	/// </summary>
	public void OnClickCardSortButton()
	{
		// m_CardSort already exists from Init, so no lazy creation is needed here; OnCardSort
		// handles the chosen order.
		if (GetPhase() != (int)PHASE.UPDATE) {
			return;
		}

		// ダイアログ表示中に
		SetPhase((int)PHASE.VIEW_DIALOG);

		// 開く
		m_CardSort.Open();
	}
	
	/// <summary>
	/// カード並び替えボタン
	/// </summary>
	private void OnCardSort()
	{
		// デッキデータ更新
		UpdateDeckData();

		// 閉じる
		m_CardSort.Close(() => {
			// UPDATE resumes only after the sort panel finishes closing; by then UpdateDeckData
			// has already re-sorted the list with the newly chosen compare list.
			SetPhase((int)PHASE.UPDATE);
		});
	}

	#endregion
	//======================================================================
	// function
	//======================================================================
	//---------------------------------------
	// デッキリーダーカード関連
	//---------------------------------------
	private void SetDeckLeaderCard(CardSystemInfo info) 
	{
		// A null info means the deck has no leader; the leader card is hidden and its current
		// sprite is left in place.
		if (info == null) {
			m_DeckLeaderCardEvent.gameObject.SetActive(false);
			return;
		} else {
			if (m_DeckLeaderCardEvent.gameObject.activeSelf == false) {
				m_DeckLeaderCardEvent.gameObject.SetActive(true);
			}
		}
		
		// 情報をセットする
		m_DeckLeaderCardEvent.m_CardInfo = new CardSystemInfo(info);
		// カードの分解持ちアイコンの変更とカード枚数
		CanvasCardDecoration decoration = m_DeckLeaderCardEvent.GetCardDecoration();
		if (decoration != null) {

			decoration.SetIconType(m_DeckLeaderCardEvent.m_CardInfo);
			// Shows the number of unique data entries, which UpdateDeckData trimmed to at most
			// one.
			decoration.SetCardNum(m_DeckLeaderCardEvent.m_CardInfo.m_UniqueData.Count);

		} else {
			Debug.LogWarning("decoration is null");
		}
		
		// 既存のデッキリーダーカードがあったら先にリリースしておく
		AssetBundleResourceCache.Release(m_DeckLeaderCardEvent.m_CardImage.sprite);

		// 画像を読み込む
		string t_LoadCardId = m_DeckLeaderCardEvent.m_CardInfo.m_Card.id;
		// The previous sprite was released just above. If another call starts a load before this
		// one returns, the callback sees a different id and releases its sprite instead of showing
		// it.
		m_DeckLeaderCardSpriteLoad = t_LoadCardId;
		CardSpriteManager.LoadAsyncWithCache(t_LoadCardId, sprite => {

			// デッキリーダー取得中に表示を変更することがあるので、取得の際引いたIDと比較する
			if (m_DeckLeaderCardSpriteLoad == t_LoadCardId) {
				m_DeckLeaderCardEvent.m_CardImage.sprite = sprite;
			}
			// 読み込みキャンセル
			else {
				// すでにロードにきているカードを表示しているのでロードしたspriteを捨てる
				AssetBundleResourceCache.Release(sprite);
				Debug.LogWarning("<color=#a0ff00>Cancel LoadAsyncCache Sprite Set set_sprite:" + sprite.name + " card_evet:" + m_DeckLeaderCardEvent + " card_info:" + info + "</color>");
			}
		});
	}

	//---------------------------------------
	// 初期化
	//---------------------------------------
	/// <summary>
	/// 画面初期化
	/// </summary>
	private void ViewInit()
	{
		//-----------------------
		// Canvas上のテキスト設定
		//-----------------------
		m_SearchButton.m_CanvasButton.SetTextFromStringTable( "card_search" );
		m_SortButton.m_CanvasButton.SetTextFromStringTable( "card_sort" );
		m_EditButton.m_CanvasButton.SetTextFromStringTable( "word_edit" );
		m_StateNameText.text = StringTable.Instance.GetText("menu_card_list_state_name");

		m_CardItemizeButton.m_CanvasButton.SetTextFromStringTable( "card_itemize" );
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
		//-----------------
		// ボタン情報を設定
		//-----------------
		m_ParentScene.SetReturnBtnEnable(true);
		m_ParentScene.SetUserStatusVisible(true);
		m_ParentScene.SetStateChangeButtonVisible(true);

		//-----------------
		// カードの並び替え
		//-----------------
		{
			// Created before the deck data is read, because UpdateDeckData sorts with m_CardSort's
			// compare list; the default order is level ascending.
			GameObject prefab = GameObject.Instantiate(m_CardSortPrefab);
			prefab.transform.SetParent(this.transform, false);
			
			m_CardSort = prefab.GetComponent<CardSort>();
			m_CardSort.Init();
			m_CardSort.SetSortType(CardSort.SORT_BUTTON.LEVEL_ASC);
			m_CardSort.SetOnClickSortButton(OnCardSort);
		}
	
		//-----------------
		// デッキのタブ
		//-----------------
		UpdateTabView(true);

		// デッキ編集ボタンの更新
		UpdateDecideButton();

		//-----------------
		// カードのスクロール
		//-----------------
		{
			// The scroll is resized to 780 wide and then reparented under a generated mask object,
			// so cards outside the mask area are clipped.
			GameObject prefab = GameObject.Instantiate(m_CardListPrefab);
			prefab.transform.localPosition = new Vector3(0, 24);
			prefab.transform.SetParent(this.transform, false);
			
			m_CardScroll = prefab.GetComponent<CardScroll>();
			m_CardScroll.m_MyRect.anchoredPosition3D = new Vector3(0,0,-10);
			m_CardScroll.m_MyRect.sizeDelta = new Vector2(780, m_CardScroll.m_MyRect.sizeDelta.y);
			m_CardScroll.m_ScrollbarRect.sizeDelta = new Vector2(780, m_CardScroll.m_ScrollbarRect.sizeDelta.y);

			//-------------------
			// カードスクロール用のマスクを作成
			//-------------------
			GameObject t_Mask = new GameObject("DeckCardScrollMaskRoot");
			t_Mask.transform.SetParent(this.transform, false);
			RectTransform t_Rect = t_Mask.AddComponent<RectTransform>();

			//20単位で余裕を持たせマスクをかける
			t_Rect.sizeDelta = m_CardScroll.m_MyRect.sizeDelta + (Vector2.one * 20.0f);
			// The mask is 20 units larger than the scroll in each dimension, e.g. 800 wide for the
			// 780-wide scroll.
			t_Rect.anchoredPosition3D = new Vector3(116f, 24, -10f);

			// Transform置き換え
			((RectTransform)m_CardScroll.m_MyRect.transform).SetParent(t_Rect, false);

			t_Mask.AddComponent<CustomImage>();	//レイキャストを作成
			// Mask clips to this object's graphic, and with showMaskGraphic off that graphic
			// itself is not drawn.
			var t_CardMask = t_Mask.AddComponent<Mask>();	//マスクをかける
			t_CardMask.showMaskGraphic = false;
		}

		// デッキカードリストを更新
		UpdateDeckData(false);
		int cardScrollCount = m_DeckCardList.Count;
			
		// 表示
		m_CardScroll.Init(0, CanvasCard.SIZE_TYPE.LIST_SINGLE);

		// カードを押したとき
		m_CardScroll.SetClickProc(OnCardClick);
		m_CardScroll.SetLongPressProc(OnCardLongPress);

		{
			// 横座標を戻す
			Vector3 pos = m_CardScroll.m_CustomScrollRect.content.anchoredPosition;
			m_CardScroll.m_CustomScrollRect.Rebuild(CanvasUpdate.PreRender);
			m_CardScroll.m_CustomScrollRect.content.anchoredPosition = new Vector3(0, pos.y, pos.z);
			m_CardScroll.m_CustomScrollRect.velocity = Vector2.zero;
		}

		// スクロールの横方向の動きを停止
		m_CardScroll.m_CustomScrollRect.horizontal = false;

		//-------------------
		// リーダーカード
		//-------------------
		{
			// The leader card sits left of the scroll with long press disabled, and uses
			// OnCardClick to open its details.
			GameObject prefab = GameObject.Instantiate(m_MenuCardPrefab);
			prefab.transform.SetParent(this.transform, false);
			
			m_DeckLeaderCardEvent = prefab.GetComponent<CanvasCardEvent>();
			m_DeckLeaderCardEvent.SetCardSize(CanvasCard.SIZE_TYPE.LIST_SINGLE);
			m_DeckLeaderCardEvent.m_CardRect.anchoredPosition3D = new Vector3( -440, 32, -10 );
			m_DeckLeaderCardEvent.SetLongPressEnable( false );
			m_DeckLeaderCardEvent.SetPointerClickProc( OnCardClick );
		}
		
		//---------------------
		// カード情報の更新
		//---------------------
		UpdateDeckView(false);

		if (m_LastSiblingTrans != null &&
			m_LastSiblingTrans.Count > 0) {
			foreach (Transform trans in m_LastSiblingTrans) {

				// 親にした場合に最前面にするものは、親にするコードの下に配置したくもなく、
				// 設定で配置すると、表示優先度が低くなってしまう
				// なのでここでラストに移動する
				trans.SetAsLastSibling();
			}
		}

		// 左右矢印ボタンを押したときの処理
		m_ArrowBtnLeft.SetPointerClickProc(() => {
			// Both arrows share AutoScroll, which ignores the click outside UPDATE or when the
			// cards fit.
			AutoScroll(m_ArrowBtnLeft, false);
		});
		m_ArrowBtnRight.SetPointerClickProc(() => {
			AutoScroll(m_ArrowBtnRight, true);
		});

		//-------------------
		// カードアイテマイズのダイアログ
		//-------------------
		{
			// The itemize dialog gets the deck list now and again each time it is opened; closing
			// it returns to UPDATE.
			GameObject prefab = GameObject.Instantiate(m_CardItemizeDialogPrefab);
			prefab.transform.SetParent(this.transform, false);
			
			m_CardItemizeDialog = prefab.GetComponent<CardItemizeDialog>();
			m_CardItemizeDialog.SetCardList(m_DeckCardList, m_DeckLeaderCardInfo);
			m_CardItemizeDialog.SetCloseProc(() => {
				SetPhase((int)PHASE.UPDATE);
			});
		}
	}

	/// <summary>
	/// デッキのカード情報を更新
	/// </summary>
	private void UpdateDeckData(bool view_refresh = true)
	{
		//------------------------------
		// 期間限定デッキか判断
		//------------------------------
		if (m_LimitedActiveDeckTab != 0) {
			// Reads the selected limited deck when one is chosen, otherwise the normal deck with
			// id m_ActiveDeckTab; a limited id with no deck passes null to DeepCopyList.
			DeckManager.LimitedDeck t_LimitedDeck = DeckManager.Instance.GetLimitedDeck(m_LimitedActiveDeckTab);
			// デッキに入れたままDictionary化したら表示がバグになるのでdeep copy
			CardSystemInfo.DeepCopyList(out m_DeckCardList, t_LimitedDeck != null ? t_LimitedDeck.m_CardList : null);
		} else {
			// デッキに入れたままDictionary化したら表示がバグになるのでdeep copy
			CardSystemInfo.DeepCopyList(out m_DeckCardList, DeckManager.Instance.GetDeck(m_ActiveDeckTab));
		}
		//------------------------------
		

		//------------------------------
		// デッキから表示するカードリストを作成
		//------------------------------
		//期間が切れているカードは外す
		m_DeckCardList = CardSystemInfo.RemoveExpiredCard(m_DeckCardList, (int)m_StateStartTime);
		
		// デッキリーダーカードを検索
		List<CardSystemInfo> t_Find = m_DeckCardList.FindAll((CardSystemInfo info)=>{
			return info.m_Card.card_type_id == "1";	// 今のところ機能は地てnいませんがカードタイプをIDで入れ込んでいるため、タイプリーダーは"1"になります
		});

		// 見つかれば編集する
		if (t_Find != null && t_Find.Count > 0) {
			// デッキの1枚目にあるリーダーカードをデッキリーダーにする
			m_DeckLeaderCardInfo = new CardSystemInfo(t_Find[0]);
			// 一枚以上持っていたら、強化状態は削除する
			if( m_DeckLeaderCardInfo.m_UniqueData.Count > 1 )
			{
				// Only the first unique data entry is kept, so the leader shows as a single card.
				// Example: a leader with three entries keeps index 0 and drops the other two.
				m_DeckLeaderCardInfo.m_UniqueData.RemoveRange(1, m_DeckLeaderCardInfo.m_UniqueData.Count - 1 );
			}
		} else {
			m_DeckLeaderCardInfo = null;
		}

		// デッキリーダーはリストから削除
		if (m_DeckLeaderCardInfo != null) {
			m_DeckCardList.RemoveAll((CardSystemInfo info)=>{
				// Removes every entry that matches the leader's id and its friend, scanned and
				// time-limited flags, so copies of the same card with different flags stay in the
				// list.
				return (info.m_Card.id == m_DeckLeaderCardInfo.m_Card.id && 
						info.m_IsFriendCard == m_DeckLeaderCardInfo.m_IsFriendCard &&
						info.m_IsScanedCard == m_DeckLeaderCardInfo.m_IsScanedCard &&
						info.m_IsTimeLimited == m_DeckLeaderCardInfo.m_IsTimeLimited);
			});
		}
		
		// 同じカードの所持数を合算する
		m_DeckCardList = CardSystemInfo.GetSumEachType(m_DeckCardList);
		
		// 検索
		if (m_CardSearch != null) {
			// The order matters: leader removal runs before merging so the merged counts exclude
			// the leader, and search runs before sort so only matching cards are ordered. Search
			// is skipped until the search panel has been created.
			CardSearch.SearchCondtions(ref m_DeckCardList, m_CardSearch.GetSearchConditions());
		}
		// ソート
		CardSystemInfo.CardSort(ref m_DeckCardList, m_CardSort.GetSortCompareList());

		// 表示更新
		if (view_refresh) {
			// Init passes false, because the card scroll and the leader card are not built yet
			// when it first calls here.
			UpdateDeckView(true);
		}
	}

	/// <summary>
	/// デッキのカード情報を更新
	/// </summary>
	private void UpdateDeckView(bool check_normalize_position)
	{
		//-------------------
		// カード情報の更新
		//-------------------
		// 各所持数
		m_CardScroll.SetDataNum(m_DeckCardList.Count);
		// The data count is set before the list and the content size, so the content is sized for
		// the new count before the cards are redrawn.
		m_CardScroll.SetCardList(m_DeckCardList);
		m_CardScroll.ContentSizeStretch(check_normalize_position);
		m_CardScroll.RefreshCard();

		//-------------------
		// カードが画面内から余っているか判断
		//-------------------
		bool isNeedScroll = m_CardScroll.m_ContentRect.rect.width > m_CardScroll.m_MyRect.rect.width;
		// The scrollbar and both arrows show only when the content is wider than the visible
		// scroll area.
		m_CardScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(isNeedScroll);
		m_ArrowBtnLeft.gameObject.SetActive(isNeedScroll);
		m_ArrowBtnRight.gameObject.SetActive(isNeedScroll);

		//-------------------
		// リーダーカードの更新
		//-------------------
		SetDeckLeaderCard(m_DeckLeaderCardInfo);
	}

	/// <summary>
	/// タブの表示初期化
	/// </summary>
	/// <param name="first">初回だったらタブを作成する</param>
	private void UpdateTabView(bool first = false)
	{
		StringTable t_StrTable = StringTable.Instance;
		DeckManager t_DeckManager = DeckManager.Instance;
		Dictionary<int, DeckManager.LimitedDeck> t_LimitedDeckData = DeckManager.Instance.GetLimitedDeck();

		//--------------
		// デッキの情報を更新
		//--------------
		List<string> t_TabName = new List<string>();						// タブ名のテキストリスト
		string t_TabNameFormat = t_StrTable.GetText("menu_card_list_tab_name_format");	// 通常タブのテキスト
		string t_LimitedTabNameHeader = "menu_card_list_limited_tab_name_";			// 限定デッキのStringTable文字列のheader数値を入れると文字列になる
		m_DeckNum = t_DeckManager.GetDeckNum();
		// m_DeckNum and m_LimitedDeckNum are refreshed here, and the tab click handler reads them
		// afterwards.
		m_LimitedDeckNum = t_DeckManager.GetLimitedDeckNum(true, (int)m_StateStartTime);	// 有効期限内のカードを持っている限定デッキの数
		int t_ActiveNum = 1;	// タブIDは1始まりなのでここは1
		// 限定デッキの有効中フラグが立っている場合は限定デッキタブがクリックされた場合
		if (t_DeckManager.IsActiveDeckLimited()) {
			// デッキIndexは0を基本値として扱う限定デッキ選択中は0に通常デッキは検索方法が違うので最初から1
			m_ActiveDeckTab = 0;
			// When DeckManager marks a limited deck as active, its stored m_Idx is searched for
			// among the limited decks valid at the state start time, and its position becomes the
			// active tab id. Example: stored idx 7 with valid decks idx 3 and 7 gives tab 2.
			m_LimitedActiveDeckTab = t_DeckManager.GetLimitedActiveDeckId();

			int t_LimitedCnt = 0;
			bool t_IsFind = false;
			//限定デッキInfoタブリストの作成
			if (t_LimitedDeckData != null) {
				foreach (KeyValuePair<int, DeckManager.LimitedDeck> t_LimitedDeck in t_LimitedDeckData) {

					//期間チェック
					if (t_LimitedDeck.Value.IsEnableDate(m_StateStartTime) == false) {
						continue;
					}
					
					t_LimitedCnt++;
					if (t_LimitedDeck.Value.m_Idx == m_LimitedActiveDeckTab) {
						t_IsFind = true;
						t_ActiveNum = t_LimitedCnt;
						break;
					}
				}
			}

			//タブのIDがおかしかった場合は通常デッキを選択させる
			if (!t_IsFind) {
				// If the stored limited deck is not among the valid ones, normal deck 1 is
				// selected.
				m_ActiveDeckTab = 1;
				m_LimitedActiveDeckTab = 0;
			}
		} 
		// 通常デッキが選択されている場合（デフォルトで通常デッキ）
		else {
			m_ActiveDeckTab = t_DeckManager.GetActiveDeckId();
			m_LimitedActiveDeckTab = 0;
			// Example: with 2 limited tabs and stored deck 3, the active tab is 5.
			t_ActiveNum = m_LimitedDeckNum + m_ActiveDeckTab;	//限定デッキの数足してからデッキ数足したほうが楽
		}
		//限定デッキInfoタブリストの作成
		if (t_LimitedDeckData != null) {
			foreach (KeyValuePair<int, DeckManager.LimitedDeck> t_LimitedDeck in t_LimitedDeckData) {

				//期間チェック
				if (t_LimitedDeck.Value.IsEnableDate(m_StateStartTime) == false) {
					continue;
				}

				// Each limited tab name comes from a string table key built from the deck's m_Idx,
				// in the same valid-deck order as the lookups above.
				t_TabName.Add(t_StrTable.GetText(t_LimitedTabNameHeader + t_LimitedDeck.Value.m_Idx.ToString()));
			}
		}
		// 通常デッキの名前を作成
		for (int i = 0; i < m_DeckNum; i++) {
			// Normal tab names format the 1-based deck number.
			t_TabName.Add(string.Format(t_TabNameFormat, (i + 1).ToString()));
		}
		
		// デッキ追加を行うことが出来るかの確認　デッキの最大数-デッキ拡張アイテムでデッキが増えている場合(デッキの最大数が５デッキ以下なら row_countは変動しないはず)
		if (m_DeckNum - DigitalItemDeckSlotManager.GetAddDeckSlot() < GameDefine.DECK_NUM_MAX) {
			// 「追加」タブ
			t_TabName.Add(t_StrTable.GetText("menu_card_list_tab_name_add"));
		}	
		
		//------------------------
		// タブの作成
		//------------------------
		if (first) {
			GameObject prefab = GameObject.Instantiate(m_CanvasTabListPrefab);
			prefab.transform.SetParent(this.transform, false);
			
			m_DeckTabList = prefab.GetComponent<CanvasTabList>();
			// Created only on the first build and placed first among its siblings, so UI added
			// later draws above it.
			m_DeckTabList.SetTabClickEvent(OnPointerClickDeckTab);


			{
				// 最背面に配置する
				prefab.transform.SetAsFirstSibling();
			}
		}

		//------------------------
		// 表示更新
		//------------------------
		{
			m_DeckTabList.SetTabList(t_TabName, t_ActiveNum);

			// 受け取ったIDを選択状態にし、表示位置を調整
			// ※カードデッキ編集にいってリストに戻ってきた時に既に動かしておいたり
			//   リストの要素の表示幅を変更すると、動かしておいたところに
			//   セットするので、左に詰まってよくわからないことになる
			if (first) {
				m_DeckTabList.SetContentPositionFromId(t_ActiveNum);
			} else {
				m_DeckTabList.UpdateScrollEnable();
			}
		}
	}

	/// <summary>
	/// タブで選択しているデッキによって、編集ボタンと日時の切り替え
	/// </summary>
	private void UpdateDecideButton()
	{
		// 現在、タブで選択しているデッキ
		bool t_IsTabActiveLimited = (m_LimitedActiveDeckTab != 0);

		// 限定デッキの場合
		m_LimitedDateRoot.SetActive(t_IsTabActiveLimited);
		// Limited decks show their period instead of the edit button, so editing is offered only
		// for normal decks.
		m_EditButtonRoot.SetActive(!t_IsTabActiveLimited);

		// 限定デッキの場合、日時を設定
		if (t_IsTabActiveLimited) {
			// 限定デッキの日時を表示
			DeckManager.LimitedDeck t_LimitedDeckData = DeckManager.Instance.GetLimitedDeck(m_LimitedActiveDeckTab);
			long t_UTCOffset = UtilityFunc.GetUtcOffset();
			// m_StartAt and m_EndAt are Unix times; the UTC offset in seconds is added so the
			// period shows in local time.
			DateTime t_StartAt = UtilityFunc.ConvertUnixTimeToDateTime(t_LimitedDeckData.m_StartAt).AddSeconds(t_UTCOffset);
			DateTime t_EndAt = UtilityFunc.ConvertUnixTimeToDateTime(t_LimitedDeckData.m_EndAt).AddSeconds(t_UTCOffset);
			m_LimitedDatetext.text = StringTable.Instance.GetFormat("menu_card_limited_deck_date", 
			                                                        t_StartAt.Year, t_StartAt.Month,  t_StartAt.Day,  t_StartAt.Hour,  t_StartAt.Minute,
			                                                        t_EndAt.Year,   t_EndAt.Month,    t_EndAt.Day,    t_EndAt.Hour,    t_EndAt.Minute);
		}
	}

	/// <summary>
	/// 左右矢印押したときの動作
	/// </summary>
	/// <param name="right">Right.</param>
	private void AutoScroll(EventButton button, bool right){

		// カードがスクロールしないなら実行しない
		if (GetPhase() != (int)PHASE.UPDATE ||
			m_CardScroll.m_ContentRect.rect.width < m_CardScroll.m_MyRect.rect.width){

			// SE鳴らさない
			button.SetNotPlayOnceSE();
			// A click that cannot scroll suppresses the button's one-shot sound effect.
			return;
		}

		if (right) {
			m_CardScroll.m_CustomScrollRect.StartAutoScrollRight();
		} else {
			m_CardScroll.m_CustomScrollRect.StartAutoScrollLeft();
		}
	}
}
