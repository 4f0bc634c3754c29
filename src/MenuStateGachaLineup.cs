/*
 * Shows the cards a gacha can award, as a horizontal card scroll for high rarities and as a
 * scrolling text table of every card. Start hides the menu's status and navigation, builds both
 * lists from the GashaListDataManager rewards and starts a fade-in. UpdateProc then moves through
 * the PHASE values and enables input only after the fade ends. Card taps and long presses open one
 * shared detail dialog while the phase is VIEW_DIALOG, and the return button leaves for the pay
 * selection state through the fade-out and EXIT phases.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/***
 * @brief ガシャの当たるカードのリストを表示するクラス
 */
public class MenuStateGachaLineup : MenuStateBase {
	enum PHASE {
		LOAD_WAIT,
		IN,
		UPDATE,
		VIEW_DIALOG,
		OUT,
		EXIT,
	}

	[SerializeField]
	private GameObject m_CardListPrefab;
	[SerializeField]
	private ContentSizeFitter m_CardListTextFitter;
	[SerializeField]
	private	HyphenationJpn	m_CardListTextCardNumber;
	[SerializeField]
	private HyphenationJpn m_CardListText;
	[SerializeField]
	private RectTransform m_CardListTextRect;
	[SerializeField]
	private RectTransform m_CardListTextMaskRect;
	[SerializeField]
	private CustomScrollRect m_CardListTextScrollRect;

	[SerializeField]
	private GameObject m_CanvasCardDetailPrefab;

	[SerializeField]
	private List<Transform> m_LastSiblingTrans;
	[SerializeField]
	private EventButton m_ArrowBtnLeft;
	[SerializeField]
	private EventButton m_ArrowBtnRight;
	[SerializeField]
	private Text m_StateNameText;

	/// カードの情報
	private List<CardSystemInfo> m_ImageCardList;
	/// <summary>
	/// Holds every reward whose card resolved, in list_order order; m_ImageCardList holds the
	/// subset that IsImageCardList accepts.
	/// </summary>
	private List<CardSystemInfo> m_TextCardList;
	private CardScroll m_CardScroll;
	private CanvasCardDetail m_CanvasCardDetail;

	void Start() {
		m_ParentScene.SetUIBtnEnable(false);

		m_ParentScene.MenuFadeIn( 0.2f);
		m_ParentScene.SetReturnBtnEnable(false);
		m_ParentScene.SetUserStatusVisible(false);
		m_ParentScene.SetStateChangeButtonVisible(false);

		CreateCardList();
		// Moves each listed transform to the end of its sibling list so that it draws above the
		// card scroll created just before.
		if( m_LastSiblingTrans != null && m_LastSiblingTrans.Count > 0 ) {
			foreach( var trans in m_LastSiblingTrans ) {
				trans.SetAsLastSibling();
			}
		}
		m_StateNameText.text = StringTable.Instance.GetText("menu_gacha_lineup_state_name");

		SetPhase( (int)PHASE.IN );
	}

	protected override void UpdateProc() {
		switch( (PHASE)GetPhase() ) {
		case PHASE.LOAD_WAIT:
			break;
		// 表示ステート
		case PHASE.IN:
			// フェードインが終わったので終了
			if( m_ParentScene.IsMenuFade() == false ) {
				m_ParentScene.SetUIBtnEnable(true);
				
				// Horizontal scrolling is switched off in CreateCardList and turned on only here,
				// once the fade-in is done.
				m_CardScroll.m_CustomScrollRect.horizontal = true;
				
				SetPhase( (int)PHASE.UPDATE );
			}
			break;
		case PHASE.UPDATE:
			break;
		// 退出ステート
		case PHASE.OUT:
			// The fade-out starts once, on the first update of this phase; EXIT follows when the
			// fade reports finished.
			if( IsPhaseInit() ) {
				m_ParentScene.MenuFadeOut( 0.2f );
			}
			
			if( m_ParentScene.IsMenuFade() == false ) {
				SetPhase( (int)PHASE.EXIT );
			}
			break;
		case PHASE.EXIT:
			if( IsPhaseInit() ) {
				SetFinishState(true);
			}
			break;
		}
	}

	public override void StateOut() {
		m_ParentScene.SetUIBtnEnable(false);
		SetPhase( (int)PHASE.OUT );
	}

	public override void ProcReturnBtn() {
		// Ignored during the fade and while the detail dialog is open.
		if( GetPhase() != (int)PHASE.UPDATE ) {
			return;
		}

		ReqChangeState( MenuSceneMain.MenuState.GachaPaySelectNormal );
		StateOut();
	}

	/**
	 * エラーダイアログの生成
	 */
	private void setErrorDialog( string message ) {
		var obj = Instantiate<GameObject>( m_ParentScene.m_CanvasDialogPrefab );
		obj.transform.SetParent( this.transform, false );
		
		var dialog = obj.GetComponent<CanvasDialog>();
		dialog.SetSortingLayer( "GUI" );
		dialog.SetOrderInLayer( 25 );		
		dialog.Init( message, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
		dialog.AddFade();
		dialog.Open();
		
		// OK leaves for the home state through the usual fade-out.
		dialog.SetOnClickProc(() => {
			ReqChangeState( MenuSceneMain.MenuState.Home );
			StateOut();
		});
	}

	private void AutoScroll( EventButton button, bool right ) {
		// Outside UPDATE, or when the content is narrower than the viewport, the click only calls
		// SetNotPlayOnceSE on the button and nothing scrolls.
		if( GetPhase() != (int)PHASE.UPDATE || m_CardScroll.m_ContentRect.rect.width < m_CardScroll.m_MyRect.rect.width) { 
			button.SetNotPlayOnceSE();
			return;
		}
		if( right ) { m_CardScroll.m_CustomScrollRect.StartAutoScrollRight(); }
		else { m_CardScroll.m_CustomScrollRect.StartAutoScrollLeft(); }

	}

	/**
	 * カードがクリックされた
	 */
	public void OnCardClick( CanvasCard card ) {
		if( GetPhase() != (int)PHASE.UPDATE ) {
			return;
		}
		
		SetPhase( (int)PHASE.VIEW_DIALOG );
		
		// The detail dialog is created on the first tap and reused afterwards; its close handler
		// sets the phase back to UPDATE so that taps work again.
		if( m_CanvasCardDetail == null ) {
			var obj = GameObject.Instantiate<GameObject>( m_CanvasCardDetailPrefab );
			obj.transform.SetParent( this.transform, false );
			
			m_CanvasCardDetail = obj.GetComponent<CanvasCardDetail>();
			m_CanvasCardDetail.SetSortingLayerName( "GUI" );			
			m_CanvasCardDetail.SetOrderInLayer( 75 );
			m_CanvasCardDetail.SetOnClickProc(() => {
				SetPhase( (int)PHASE.UPDATE );
				m_CanvasCardDetail.Close( null );			
			});
		}
			
		m_CanvasCardDetail.SetHowGet( card.m_CardInfo );
		m_CanvasCardDetail.SetCardID( card.m_CardInfo.m_Card.id );
		m_CanvasCardDetail.Open();
	}

	/// <summary>
	/// Same flow as OnCardClick for a long press, taking the card info from a CanvasCardEvent.
	/// </summary>
	public void OnCardLongPress( CanvasCardEvent card ) {
		if( GetPhase() != (int)PHASE.UPDATE ) {
			return;
		}
		
		SetPhase( (int)PHASE.VIEW_DIALOG );
		
		if( m_CanvasCardDetail == null ) {
			var obj = GameObject.Instantiate<GameObject>( m_CanvasCardDetailPrefab );
			obj.transform.SetParent( this.transform, false );
			
			m_CanvasCardDetail = obj.GetComponent<CanvasCardDetail>();
			m_CanvasCardDetail.SetSortingLayerName( "GUI" );			
			m_CanvasCardDetail.SetOrderInLayer( 75 );
			m_CanvasCardDetail.SetOnClickProc(() => {
				SetPhase( (int)PHASE.UPDATE );
				m_CanvasCardDetail.Close( null );			
			});
		}
			
		m_CanvasCardDetail.SetHowGet( card.m_CardInfo );
		m_CanvasCardDetail.SetCardID( card.m_CardInfo.m_Card.id );
		m_CanvasCardDetail.Open();
	}

	private void CreateCardList() {
		var obj = GameObject.Instantiate<GameObject>( m_CardListPrefab );
		obj.transform.SetParent( this.transform, false );
		m_CardScroll = obj.GetComponent<CardScroll>();
		m_CardScroll.m_MyRect.anchoredPosition3D = new Vector3( 0, 12, -10 );
		m_CardScroll.m_MyRect.sizeDelta = new Vector2( 1060, m_CardScroll.m_MyRect.sizeDelta.y );
		m_CardScroll.m_ScrollbarRect.sizeDelta = new Vector2( 1060, m_CardScroll.m_ScrollbarRect.sizeDelta.y );
		
		// A masking parent 20 units larger than the scroll in each dimension is created and the
		// scroll is moved under it, so the cards are clipped to that area; showMaskGraphic false
		// keeps the mask image itself invisible.
		var maskRootObj = new GameObject("DeckCardScrollMaskRoot");
		maskRootObj.transform.SetParent( this.transform, false );
		var maskRootRect = maskRootObj.AddComponent<RectTransform>();
		maskRootRect.sizeDelta = m_CardScroll.m_MyRect.sizeDelta + Vector2.one * 20;
		maskRootRect.anchoredPosition3D = new Vector3( 0, 92, -10 );
		
		m_CardScroll.m_MyRect.transform.SetParent( maskRootRect, false );
		maskRootObj.AddComponent<CustomImage>();
		var mask = maskRootObj.AddComponent<UnityEngine.UI.Mask>();
		mask.showMaskGraphic = false;
		
		m_ImageCardList = new List<CardSystemInfo>();
		m_TextCardList = new List<CardSystemInfo>();
		List<T_gasha_shown_rewad_data>list = new List<T_gasha_shown_rewad_data>(GashaListDataManager.GetReward());
		// Sorts by list_order in ascending order: for orders 3 and 1 the comparer returns 2, so
		// the entry with order 1 goes first.
		list.Sort( (a,b) => { return a.list_order - b.list_order; });
		foreach(T_gasha_shown_rewad_data Data in list)
		{
			CardSystemInfo cardInfo = new CardSystemInfo(Data.card_id);
			// Rewards whose card id does not resolve to a card are left out of both lists.
			if(cardInfo.m_Card == null)
			{
				continue;
			}
			
			bool is_normal = IsImageCardList(cardInfo.m_Card);
			if( is_normal )
			{
				m_ImageCardList.Add( cardInfo );
			}
			m_TextCardList.Add( cardInfo );
		}

		m_CardScroll.Init( 0, CanvasCard.SIZE_TYPE.LIST_SINGLE );
		m_CardScroll.SetClickProc ( OnCardClick );
		m_CardScroll.SetLongPressProc ( OnCardLongPress );
		
		Vector3 contentPos = m_CardScroll.m_CustomScrollRect.content.anchoredPosition;
		// Rebuilds the layout, then resets the content to x = 0 and stops any motion, so the
		// scroll starts at its left edge.
		m_CardScroll.m_CustomScrollRect.Rebuild( UnityEngine.UI.CanvasUpdate.PostLayout );
		m_CardScroll.m_CustomScrollRect.content.anchoredPosition = new Vector3( 0, contentPos.y, contentPos.z );
		m_CardScroll.m_CustomScrollRect.velocity = Vector2.zero;
		m_CardScroll.m_CustomScrollRect.horizontal = false;
		
		m_ArrowBtnLeft.SetPointerClickProc( () => { AutoScroll(m_ArrowBtnLeft, false); } );
		m_ArrowBtnRight.SetPointerClickProc( () => { AutoScroll(m_ArrowBtnRight, true); } );
		
		m_CardScroll.SetDataNum(m_ImageCardList.Count);
		m_CardScroll.SetCardList(m_ImageCardList);
		m_CardScroll.ContentSizeStretch(true);
		m_CardScroll.SetDecorationVisible( CardScroll.DECOLATION.NONE );
		m_CardScroll.RefreshCard();
		
		// The scrollbar and arrows appear only when the cards are wider than the viewport; with
		// equal widths they stay hidden.
		bool is_enable = m_CardScroll.m_ContentRect.rect.width > m_CardScroll.m_MyRect.rect.width;
		m_CardScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive( is_enable );
		m_ArrowBtnLeft.gameObject.SetActive( is_enable );
		m_ArrowBtnRight.gameObject.SetActive( is_enable );
		
		StringTable stringTable = StringTable.Instance;
		string format = "{0}{1}{2}{3}";
		string textStr = string.Empty;
		string dictionaryStr = string.Empty;
		
		string leaderStr = stringTable.GetText("word_leader");
		string battleStr = stringTable.GetText("word_battle");
		for( int n = 0; n < m_TextCardList.Count; n++ ) {
			M_card card = m_TextCardList[n].m_Card;
			// A card counts as a leader when either its before or its after card id is not "0";
			// otherwise it is labelled as a battle card.
			bool isLeaderCard = card.after_card_id != "0" || card.before_card_id != "0";
			
			// Rows are joined with newlines in two parallel strings, card numbers in one and the
			// other fields in the other, so both columns line up row for row.
			if(textStr != string.Empty) {
				textStr += "\n";
			}
			if(dictionaryStr != string.Empty) {
				dictionaryStr += "\n";
			}
			dictionaryStr += card.dictionary_number;
			// Each field is padded with full-width spaces, the color to 2 characters, the type to
			// 5 and the rarity to 3, so that the names start in one column.
			textStr += string.Format(format, CardTable.GetColorText(card.color_id).PadRight(2, '　'),
			                         (isLeaderCard ? (leaderStr) : (battleStr)).PadRight(5, '　'),
			                         CardTable.GetRarityText(card.rarity_id).PadRight(3, '　'),
			                         stringTable.GetText(card.name_text_id)
			                         );
		}
		
		m_CardListTextCardNumber.SetText(dictionaryStr);
		m_CardListText.SetText(textStr);
		m_CardListTextFitter.SetLayoutVertical();
		
		// Vertical scrolling and its scrollbar are on only when the fitted text is taller than its
		// mask; a scrollbar value of 1 puts the view at the top.
		bool is_value = m_CardListTextRect.sizeDelta.y > m_CardListTextMaskRect.sizeDelta.y;
		m_CardListTextScrollRect.vertical = is_value;
		m_CardListTextScrollRect.verticalScrollbar.gameObject.SetActive( is_value );
		m_CardListTextScrollRect.verticalScrollbar.value = 1;
	}

	private bool IsImageCardList(M_card card)
	{
		// Only rarity ids "3", "4" and "7" qualify for the image scroll; any other id, or a null
		// card, returns false.
		if(card == null) return false;
		// レアリティA.S.Lのみ
		return (card.rarity_id == "4" || card.rarity_id == "3" || card.rarity_id == "7" );

	}
}
