/*
 * Runs a horizontally scrolling strip of deck cards with a separate leader card slot, plus search,
 * sort, itemize and card detail dialogs. Awake builds the child objects from prefabs. SetDeckData
 * supplies the base list, and UpdateDeckData derives the shown list by copying it, pulling out the
 * leader, merging identical cards, filtering and sorting. UpdateDeckView then pushes the result to
 * the scroll and the leader slot. One PHASE value gates input: handlers act only in UPDATE, switch
 * to VIEW_DIALOG while a dialog is open, and each dialog's close callback sets UPDATE again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class DeckCardList : MonoBehaviour {
	/// <summary>
	/// EMPTY blocks input until a non-empty deck arrives, UPDATE is idle and accepts input, and
	/// VIEW_DIALOG means a dialog currently owns input.
	/// </summary>
	public enum PHASE {
		EMPTY = 0,
		UPDATE,
		VIEW_DIALOG,
	}

	[SerializeField] protected GameObject						m_CardListPrefab;
	[SerializeField] protected GameObject						m_MenuCardPrefab;
	[SerializeField] protected GameObject						m_CanvasCardDetailPrefab;
	[SerializeField] protected GameObject						m_CardItemizeDialogPrefab;
	[SerializeField] protected GameObject						m_CardSearchPrefab;
	[SerializeField] protected GameObject						m_CardSortPrefab;

	/// <summary>
	/// Init moves these to the end of their sibling order after its prefabs are instantiated, so
	/// they draw above those new children.
	/// </summary>
	[SerializeField] protected List<Transform>					m_LastSiblingTrans;

	[SerializeField] protected EventButton						m_ArrowBtnLeft;
	[SerializeField] protected EventButton						m_ArrowBtnRight;
	[SerializeField] public    CanvasDummyButton				m_CardItemizeButton;
	[SerializeField] public    CanvasDummyButton				m_SearchButton;
	[SerializeField] public    CanvasDummyButton				m_SortButton;

	public		 CardScroll										m_CardScroll;

	private		 CanvasCardDetail								m_CanvasCardDetail;
	private		 CardItemizeDialog								m_CardItemizeDialog;

	/// <summary>
	/// List as passed to SetDeckData; UpdateDeckData reads it through a deep copy and never edits
	/// it.
	/// </summary>
	private		 List<CardSystemInfo>							m_DeckCardListBase;
	/// <summary>
	/// Derived list without the leader card, merged, filtered and sorted; UpdateDeckData replaces
	/// it with a new list object on each rebuild.
	/// </summary>
	private		 List<CardSystemInfo>							m_DeckCardList;

	private		 CardSearch										m_CardSearch;							// 一応GameObject単位で入れかえため、なければ最初に呼ばれたときにInstantiate
	private		 CardSort										m_CardSort;

	/// <summary>
	/// Copy of the first leader found, trimmed to one unique data entry; null when the deck has no
	/// leader.
	/// </summary>
	private		 CardSystemInfo									m_DeckLeaderCardInfo;
	private		 CanvasCardEvent								m_DeckLeaderCardEvent;
	/// <summary>
	/// Card id of the latest leader sprite request; load callbacks compare against it to drop stale
	/// results.
	/// </summary>
	private string												m_DeckLeaderCardSpriteLoad = string.Empty;

	private		 PHASE											m_Phase;								// デッキ編集の排他制御
	private		 bool											m_IsEnabelDetail;
	/// <summary>
	/// Captured by SetDeckData after the rebuild and restored by ResetContentsPos.
	/// </summary>
	private		 Vector3										m_DefaultContentPos;


	/// <summary>
	/// Init runs here so the scroll, sort and dialogs exist before Start and before any SetDeckData
	/// call.
	/// </summary>
	void Awake() {
		m_IsEnabelDetail = true;
		Init();

		SetPhase(PHASE.EMPTY);	// オープンするまでに整う
	}

	void Start () {
		ViewInit();
	}

	/// <summary>
	/// Returns the leader sprite held from the resource cache.
	/// </summary>
	void OnDestroy() {
		if( m_DeckLeaderCardEvent != null && m_DeckLeaderCardEvent.m_CardImage != null ){
			AssetBundleResourceCache.Release( m_DeckLeaderCardEvent.m_CardImage.sprite );
		}
	}

	// ----------------------------------------

	public void SetPhase( PHASE ph ) {
		m_Phase = ph;
	}

	public PHASE GetPhase() {
		return m_Phase;
	}

	/// <summary>
	/// With viewUpdate false only the lists are rebuilt and the scroll keeps its old contents. The
	/// phase becomes UPDATE when the base list has any entry, the leader included, otherwise EMPTY,
	/// which makes every input handler return early.
	/// </summary>
	public void SetDeckData( List<CardSystemInfo> list, bool viewUpdate ) {
		m_DeckCardListBase = list;

		// 元データと検索・ソート結果とのデータを保持
		UpdateDeckData(viewUpdate);
		m_DefaultContentPos = m_CardScroll.m_ContentRect.localPosition;

		// ビジーフラグを下す
		m_Phase = (m_DeckCardListBase != null && m_DeckCardListBase.Count > 0) ? PHASE.UPDATE : PHASE.EMPTY;
	}

	public void ResetContentsPos() {
		m_CardScroll.m_ContentRect.localPosition = m_DefaultContentPos;
	}

	// 画像スクロールのドラッグ
	public void SetEnableScroll( bool flg ) {
		m_CardScroll.m_CustomScrollRect.horizontal = flg;
	}

	public void SetEnableDetailView( bool flg ) {
		m_IsEnabelDetail = flg;
	}

	// 待機中であればtrue
	public bool IsStandby() {
		return m_Phase == PHASE.UPDATE;
	}

	// ----------------------------------------

	// カード表示部分のクリック
	public void OnCardClick( CanvasCard card ) {
		// Ignored while a dialog is open or no deck is set, so only one dialog opens at a time.
		if (!IsStandby())
		{
			return;
		}

		if( !m_IsEnabelDetail ){
			return;
		}

		SetPhase(PHASE.VIEW_DIALOG);	// 表示してみる
		OpenCardDetail(card);
	}

	/// <summary>
	/// Shares the detail path with clicks; the leader slot disables long press in Init, so only
	/// scroll cards arrive here.
	/// </summary>
	public void OnCardLongPress( CanvasCardEvent card ) {
		if (!IsStandby())
		{
			return;
		}

		if( !m_IsEnabelDetail ){
			return;
		}

		SetPhase(PHASE.VIEW_DIALOG);	// 表示してみる
		OpenCardDetail(card);
	}

	public void OnClickCardItemizeDialog() {
		if (!IsStandby())
		{
			return;
		}

		SetPhase(PHASE.VIEW_DIALOG);	// 表示してみる
		// Passed again because UpdateDeckData replaces the list object after Init handed the first
		// one over; the close proc set in Init restores UPDATE.
		m_CardItemizeDialog.SetCardList( m_DeckCardList );
		m_CardItemizeDialog.Open(null);
	}

	// ----------------------------------------

	// カード検索イベント
	public void OnClickCardSearchButton() {
		if (!IsStandby())
		{
			return;
		}

		// Created on first use, and its targets are a copy of the base list taken at that moment.
		if (m_CardSearch == null)
		{
			GameObject cardSearch = GameObject.Instantiate(m_CardSearchPrefab);
			cardSearch.transform.SetParent(transform, false);
			m_CardSearch = cardSearch.GetComponent<CardSearch>();

			List<CardSystemInfo> searchTargets = new List<CardSystemInfo>();
			searchTargets.AddRange(m_DeckCardListBase);
			m_CardSearch.SetSearchTargets(searchTargets);

			m_CardSearch.Init();
			m_CardSearch.SetOnClickSearchButton(OnCardSearch);
		}

		SetPhase(PHASE.VIEW_DIALOG);	// 表示してみる
		m_CardSearch.Open(null);
	}

	private void OnCardSearch()
	{
		// Rebuilds with the conditions just chosen before closing; UPDATE is set only when the
		// close callback fires, so input stays blocked while the dialog closes.
		UpdateDeckData();

		m_CardSearch.Close(delegate()
		{
			SetPhase(PHASE.UPDATE);
		});
	}

	// ----------------------------------------

	// カードソート
	public void OnClickCardSortButton() {
		// No null check is needed because Init always creates the sort object.
		if (!IsStandby())
		{
			return;
		}

		SetPhase(PHASE.VIEW_DIALOG);	// 表示してみる
		m_CardSort.Open(null);
	}
	/// <summary>
	/// Same flow as OnCardSearch: rebuild with the new sort order, then return to UPDATE only after
	/// closing finishes.
	/// </summary>
	private void OnCardSort()
	{
		UpdateDeckData();

		m_CardSort.Close(delegate()
		{
			SetPhase(PHASE.UPDATE);
		});
	}

	// ----------------------------------------

	// リーダー表示スプライトの変更
	private void SetDeckLeaderCard( CardSystemInfo info ) {
		// A null leader hides the slot; a non-null one reactivates it.
		if( info == null ){
			m_DeckLeaderCardEvent.gameObject.SetActive(false);
		}
		else {
			if( !m_DeckLeaderCardEvent.gameObject.activeSelf ){
				m_DeckLeaderCardEvent.gameObject.SetActive(true);
			}

			m_DeckLeaderCardEvent.m_CardInfo = new CardSystemInfo( info );
			// NONE hides an existing decoration without creating one. CARD_NUM_ONLY shows just the
			// count, and ALL also sets the leader icon and the icon type. The count is
			// m_UniqueData.Count, which UpdateDeckData trims to one, so a leader with three
			// entries shows 1.
			CardScroll.DECOLATION type = m_CardScroll.GetDecorationVisible();
			switch( type ) {
			case CardScroll.DECOLATION.NONE:
				CanvasCardDecoration deco = m_DeckLeaderCardEvent.GetCardDecorationNotInstantiate();
				if( deco != null ){
					deco.gameObject.SetActive(false);
				}
				break;
			case CardScroll.DECOLATION.CARD_NUM_ONLY:
			case CardScroll.DECOLATION.ALL:
				CanvasCardDecoration decoration = m_DeckLeaderCardEvent.GetCardDecoration();
				if( decoration != null ){
					if( type != CardScroll.DECOLATION.CARD_NUM_ONLY ){
						// Holds for every info from UpdateDeckData, since the leader was chosen by
						// this same test.
						decoration.SetLeaderIconVisible(m_DeckLeaderCardEvent.m_CardInfo.m_Card.card_type_id == "1");	// リーダー固定
						decoration.SetIconType(m_DeckLeaderCardEvent.m_CardInfo);
					}

					decoration.SetCardNumVisible(true);	// リーダーは常に表示
					decoration.SetCardNum(m_DeckLeaderCardEvent.m_CardInfo.m_UniqueData.Count);
				}
				else {
					Debug.LogWarning("decoration is null");
				}
				break;
			}

			// カード画像の変更
			AssetBundleResourceCache.Release( m_DeckLeaderCardEvent.m_CardImage.sprite );
			// The previous sprite is released before the request. If leader A is requested and
			// then B before A loads, A's callback sees the token B, releases A's sprite and leaves
			// B's to be assigned.
			m_DeckLeaderCardSpriteLoad = m_DeckLeaderCardEvent.m_CardInfo.m_Card.id;
			string requestedCardId = m_DeckLeaderCardSpriteLoad;
			CardSpriteManager.LoadAsyncWithCache( m_DeckLeaderCardEvent.m_CardInfo.m_Card.id, (UnityEngine.Sprite sprite)=>{
				if( m_DeckLeaderCardSpriteLoad == requestedCardId ){
					m_DeckLeaderCardEvent.m_CardImage.sprite = sprite;
				}
				else {
					AssetBundleResourceCache.Release( sprite );
					Debug.LogWarning("<color=#a0ff00>Cancel LoadAsyncCache Sprite Set set_sprite:"+sprite.name+" card_evet:"+m_DeckLeaderCardEvent+" card_info:"+info+"</color>");
				}
			} );
		}
	}

	// ----------------------------------------

	private void ViewInit() {
		// Labels come from string table keys and are set in Start, after Init created the buttons'
		// owner objects.
		m_SearchButton.m_CanvasButton.SetTextFromStringTable("card_search");
		m_SortButton.m_CanvasButton.SetTextFromStringTable("card_sort");
		m_CardItemizeButton.m_CanvasButton.SetTextFromStringTable("card_itemize");
	}

	/// <summary>
	/// Sort is created first because UpdateDeckData reads its compare list. The leader slot is
	/// built after the scroll because UpdateDeckView touches both.
	/// </summary>
	private void Init() {
		// カード
		{
			// カードソートボタン用
			GameObject cardSort = GameObject.Instantiate(m_CardSortPrefab);
			cardSort.transform.SetParent(transform, false);
			m_CardSort = cardSort.GetComponent<CardSort>();

			m_CardSort.Init();
			m_CardSort.SetSortType(CardSort.SORT_BUTTON.LEVEL_ASC);	// デフォルト
			m_CardSort.SetOnClickSortButton(OnCardSort);			// ソートボタンを押したときの処理
		}

		// カードのスクロール
		{
			GameObject go = GameObject.Instantiate(m_CardListPrefab);
			go.transform.localPosition = new Vector3(0.0f, 24.0f);
			go.transform.SetParent(transform, false);
			m_CardScroll = go.GetComponent<CardScroll>();
			m_CardScroll.m_MyRect.anchoredPosition3D = new Vector3(0.0f, 0.0f, -10.0f);
			m_CardScroll.m_MyRect.sizeDelta = new Vector2(780.0f, m_CardScroll.m_MyRect.sizeDelta.y);
			m_CardScroll.m_ScrollbarRect.sizeDelta = new Vector2(780.0f, m_CardScroll.m_ScrollbarRect.sizeDelta.y);
			// Wraps the scroll in a masked parent 20 units larger in each dimension, 800 wide for
			// the 780 scroll, so cards outside it are clipped; showMaskGraphic false keeps the
			// image only as the mask shape.
			GameObject maskRoot = new GameObject("DeckCardScrollMaskRoot");
			maskRoot.transform.SetParent(transform, false);
			RectTransform maskXform = maskRoot.AddComponent<RectTransform>();
			maskXform.sizeDelta = m_CardScroll.m_MyRect.sizeDelta + Vector2.one * 20.0f;
			maskXform.anchoredPosition3D = new Vector3(116.0f, 24.0f, -10.0f);
			m_CardScroll.m_MyRect.transform.SetParent(maskXform, false);
			maskRoot.AddComponent<CustomImage>();
			var mask = maskRoot.AddComponent<Mask>();
			mask.showMaskGraphic = false;

			// ソートの通過に並び替えてアイテムをセットする
			UpdateDeckData(false);

			// データの数・表示サイズを登録
			int cardNum = m_DeckCardList.Count;
			m_CardScroll.Init( cardNum, CanvasCard.SIZE_TYPE.LIST_SINGLE );
			m_CardScroll.SetClickProc(OnCardClick);					// カードが押されたときの処理
			m_CardScroll.SetLongPressProc(OnCardLongPress);
			m_CardScroll.SetCardList(m_DeckCardList);
			m_CardScroll.RefreshCard();

			// After a PostLayout rebuild the content x is reset to 0 and velocity cleared, so the
			// strip starts at its left edge without drifting.
			Vector3 pos = m_CardScroll.m_CustomScrollRect.content.anchoredPosition;
			m_CardScroll.m_CustomScrollRect.Rebuild(CanvasUpdate.PostLayout);
			m_CardScroll.m_CustomScrollRect.content.anchoredPosition = new Vector3( 0.0f, pos.y, pos.z );
			m_CardScroll.m_CustomScrollRect.velocity = Vector2.zero;

			// Dragging starts off; SetEnableScroll turns it on.
			m_CardScroll.m_CustomScrollRect.horizontal = false;	// ドラッグできないように
		}

		// リーダー画像
		{
			GameObject go = GameObject.Instantiate(m_MenuCardPrefab);
			go.transform.SetParent(transform, false);

			m_DeckLeaderCardEvent = go.GetComponent<CanvasCardEvent>();
			m_DeckLeaderCardEvent.SetCardSize( CanvasCard.SIZE_TYPE.LIST_SINGLE );
			m_DeckLeaderCardEvent.m_CardRect.anchoredPosition3D = new Vector3( -440.0f, 32.0f, -10.0f );
			m_DeckLeaderCardEvent.SetLongPressEnable(false);
			m_DeckLeaderCardEvent.SetPointerClickProc( OnCardClick );

			UpdateDeckView(false);
		}


		// とりあえずここで最前面に配置
		if( m_LastSiblingTrans != null && m_LastSiblingTrans.Count > 0 ){
			foreach( var trans in m_LastSiblingTrans ){
				trans.SetAsLastSibling();
			}
		}

		// 左右に押したらスクロールするように
		m_ArrowBtnLeft.SetPointerClickProc(()=>{ AutoScroll(m_ArrowBtnLeft, false); });
		m_ArrowBtnRight.SetPointerClickProc(()=>{ AutoScroll(m_ArrowBtnRight, true); });

		// デッキを分解する
		{
			GameObject go = GameObject.Instantiate(m_CardItemizeDialogPrefab);
			go.transform.SetParent(transform, false);
			m_CardItemizeDialog = go.GetComponent<CardItemizeDialog>();
			m_CardItemizeDialog.SetCardList( m_DeckCardList );
			// Closing this dialog is what returns the phase to UPDATE after
			// OnClickCardItemizeDialog.
			m_CardItemizeDialog.SetCloseProc(delegate{ SetPhase(PHASE.UPDATE); });
		}
	}

	private List<CardSystemInfo> GetDeckCardList()
	{
		List<CardSystemInfo> cardInfos;
		// Works on a copy of the shown list and filters before merging, the reverse of the order
		// in UpdateDeckData.
		CardSystemInfo.DeepCopyList( out cardInfos, m_DeckCardList );

		// 検索情報がある場合
		if (m_CardSearch != null)
		{
			CardSearch.SearchCondtions( ref cardInfos, m_CardSearch.GetSearchConditions() );
		}

		cardInfos = CardSystemInfo.GetSumEachType(cardInfos);
		CardSystemInfo.CardSort( ref cardInfos, m_CardSort.GetSortCompareList() );

		return cardInfos;
	}

	private void UpdateDeckData( bool view_refresh = true ) {
		CardSystemInfo.DeepCopyList( out m_DeckCardList, m_DeckCardListBase );

		// リーダー（最初に見つかった１枚のみ）抽出して分ける、データ上はなくなる
		List<CardSystemInfo> list = m_DeckCardList.FindAll(info => info.m_Card.card_type_id == "1");	// リーダー
		if( list != null && list.Count > 0 ){
			m_DeckLeaderCardInfo = new CardSystemInfo( list[ 0 ] );
			if( m_DeckLeaderCardInfo.m_UniqueData.Count > 1 ){
				m_DeckLeaderCardInfo.m_UniqueData.RemoveRange(1, m_DeckLeaderCardInfo.m_UniqueData.Count - 1 );
			}
		}
		else {
			m_DeckLeaderCardInfo = null;
		}

		if( m_DeckLeaderCardInfo != null ) {
			// Removes every entry matching the leader's id and all three flags, not just one. An
			// entry with the same id but a different m_IsFriendCard stays in the list.
			m_DeckCardList.RemoveAll(info => (info.m_Card.id == m_DeckLeaderCardInfo.m_Card.id
											&& info.m_IsFriendCard == m_DeckLeaderCardInfo.m_IsFriendCard
											&& info.m_IsScanedCard == m_DeckLeaderCardInfo.m_IsScanedCard
											&& info.m_IsTimeLimited == m_DeckLeaderCardInfo.m_IsTimeLimited));
		}

		// 同じカードはまとめる
		m_DeckCardList = CardSystemInfo.GetSumEachType( m_DeckCardList );

		// 検索条件がありの場合
		if (m_CardSearch != null)
		{
			// Filtering runs after merging, so conditions see merged entries.
			CardSearch.SearchCondtions(ref m_DeckCardList, m_CardSearch.GetSearchConditions());
		}

		// ソート
		CardSystemInfo.CardSort(ref m_DeckCardList, m_CardSort.GetSortCompareList());

		// 表示を更新
		if( view_refresh ) {
			UpdateDeckView(true);
		}
	}

	private void UpdateDeckView(bool check_normalize_position)
	{
		// Count, list, stretch, refresh in that order so the content width matches the new data
		// before visibility is checked.
		m_CardScroll.SetDataNum(m_DeckCardList.Count);
		m_CardScroll.SetCardList(m_DeckCardList);
		m_CardScroll.ContentSizeStretch(check_normalize_position);
		m_CardScroll.RefreshCard();

		// Scrollbar and arrows show only when content is wider than the viewport, for example 900
		// against 780.
		bool bActive = m_CardScroll.m_ContentRect.rect.width > m_CardScroll.m_MyRect.rect.width;
		m_CardScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(bActive);
		m_ArrowBtnLeft.gameObject.SetActive(bActive);
		m_ArrowBtnRight.gameObject.SetActive(bActive);

		SetDeckLeaderCard( m_DeckLeaderCardInfo );
	}

	// スクロールできるときはスクロールさせて、SEを鳴らす、スクロールできないときは、SEを鳴らさない
	private void AutoScroll( EventButton button, bool right ) {
		// The sound is muted when input is blocked or the content is narrower than the viewport;
		// equal widths still start a scroll.
		if( !IsStandby() || m_CardScroll.m_ContentRect.rect.width < m_CardScroll.m_MyRect.rect.width ){
			button.SetNotPlayOnceSE();
		}
		else {
			if( right ) {
				m_CardScroll.m_CustomScrollRect.StartAutoScrollRight();
			}
			else {
				m_CardScroll.m_CustomScrollRect.StartAutoScrollLeft();
			}
		}
	}


	// カードの情報ビュー作成
	private void OpenCardDetail(CanvasCard card)
	{
		// Created once and reused. Subtracting this object's anchored position cancels its offset,
		// since the detail becomes its child.
		if (m_CanvasCardDetail == null) {
			var obj = Object.Instantiate(m_CanvasCardDetailPrefab);
			obj.transform.SetParent(transform, false);

			RectTransform rect = obj.GetComponent<RectTransform>();
			RectTransform objRect = GetComponent<RectTransform>();
			rect.anchoredPosition -= objRect.anchoredPosition;

			m_CanvasCardDetail = obj.GetComponent<CanvasCardDetail>();
			m_CanvasCardDetail.SetSortingLayerName ("GUI");
			m_CanvasCardDetail.SetOrderInLayer (75);	// なんとなく
			// Clicking the detail closes it, and UPDATE returns only once closing completes.
			m_CanvasCardDetail.SetOnClickProc( delegate() {
				m_CanvasCardDetail.Close( delegate() {
					SetPhase(PHASE.UPDATE);	// 閉じてアップデートにもどる
				}
				);
			}
			);
		}

		// Both calls read the clicked card's info, so card must carry a non-null m_CardInfo.
		m_CanvasCardDetail.SetHowGet ( card.m_CardInfo );
		m_CanvasCardDetail.SetCardID ( card.m_CardInfo.m_Card.id );
		m_CanvasCardDetail.Open ( );
	}
}
