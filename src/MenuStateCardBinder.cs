/*
 * Shows the player's owned cards in a horizontally scrolling binder inside the menu scene, with a
 * detail popup and search and sort dialogs. Start builds the owned list once without expired
 * cards, creates the count display, sort control and scroll, then enters IN. UpdateProc waits for
 * the fade-in, enables scrolling and moves to UPDATE. Input handlers act only in UPDATE and switch
 * to VIEW_DIALOG while a dialog is open, and each dialog's close callback returns to UPDATE.
 * Search and sort both refill the scroll through GetBagCardList, and the return button fades out
 * through OUT to EXIT.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


internal class MenuStateCardBinder : MenuStateBase
{
    //=========================================================================
    //    private member-variables.
    //=========================================================================
    private enum PHASE
    {
        IN,
        UPDATE,
        VIEW_DIALOG,
        OUT,
        EXIT,
    }


    [SerializeField]
    private GameObject m_CardBinderScrollPrefab;

    [SerializeField]
    private GameObject m_CanvasCardDetailPrefab;

    [SerializeField]
    private GameObject m_OwnCardNumPrefab;

    [SerializeField]
    private GameObject m_CardSearchPrefab;

    [SerializeField]
    private GameObject m_CardSortPrefab;

    [SerializeField]
    private Text m_TitleText;

    [SerializeField]
    private EventButton m_ArrowBtnLeft;

    [SerializeField]
    private EventButton m_ArrowBtnRight;

    [SerializeField]
    private CanvasDummyButton m_CardSearchButton;

    [SerializeField]
    private CanvasDummyButton m_CardSortButton;

    private CardBinderScroll m_CardScroll;
    private CanvasCardDetail m_CanvasCardDetail;
    /// <summary>
    /// Built once in Start; GetBagCardList filters and sorts a deep copy, so this base list keeps
    /// every unexpired card.
    /// </summary>
    private List<CardSystemInfo> m_BagCardList;
    /// <summary>
    /// Created on the first search button press; while it is null, GetBagCardList applies no
    /// filter.
    /// </summary>
    private CardSearch       m_CardSearch;
    private CardSort         m_CardSort;
    private OwnCardNum       m_OwnCardNum;


    private void Start()
    {
        m_ParentScene.MenuFadeIn(0.2f);
        m_ParentScene.SetReturnBtnEnable(false);
        m_ParentScene.SetUserStatusVisible(false);
        m_ParentScene.SetStateChangeButtonVisible(false);
        m_ParentScene.SetUIBtnEnable(false);

        m_BagCardList = CardSystemInfo.GetSumEachCardList();
        // Expiry is judged against the current game time truncated to int.
        m_BagCardList = CardSystemInfo.RemoveExpiredCard(m_BagCardList,(int)GameTimer.GetNowTime());

        GameObject ownnum = GameObject.Instantiate(m_OwnCardNumPrefab);
        ownnum.transform.SetParent(transform,false);
        m_OwnCardNum = ownnum.GetComponent<OwnCardNum>();
        // The count comes from the full unexpired list and is not updated later, so a search that
        // narrows the scroll leaves it unchanged.
        m_OwnCardNum.SetOwnNum(CardSystemInfo.CalcSumCardType(m_BagCardList), true);

        GameObject sort = GameObject.Instantiate(m_CardSortPrefab);
        sort.transform.SetParent(transform,false);
        m_CardSort = sort.GetComponent<CardSort>();
        // The sort control must exist before CreateScroll, because GetBagCardList reads its
        // compare list without a null check; the starting order is level ascending.
        m_CardSort.Init();
        m_CardSort.SetSortType(CardSort.SORT_BUTTON.LEVEL_ASC);
        m_CardSort.SetOnClickSortButton(OnCardSort);

        CreateScroll( GetBagCardList() );

        m_ArrowBtnLeft.SetPointerClickProc(() =>
        {
            m_CardScroll.m_CustomScrollRect.StartAutoScrollLeft();
        });
        m_ArrowBtnRight.SetPointerClickProc(() =>
        {
            m_CardScroll.m_CustomScrollRect.StartAutoScrollRight();
        });
        // Moving both arrows to the end of their sibling order makes the UI draw them after, and
        // so over, the siblings before them.
        m_ArrowBtnLeft.transform .SetAsLastSibling();
        m_ArrowBtnRight.transform.SetAsLastSibling();

        // Arrows and scrollbar appear only when the content is wider than the viewport; with
        // content 1200 wide in a 960 viewport they show, and with equal widths they stay hidden.
        bool bMove = (m_CardScroll.m_ContentRect.rect.width > m_CardScroll.m_MyRect.rect.width);
        m_CardScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(bMove);
        m_ArrowBtnLeft.gameObject .SetActive(bMove);
        m_ArrowBtnRight.gameObject.SetActive(bMove);

        m_TitleText.text = StringTable.Instance.GetText( "munu_card_binder_title" );
        m_CardSearchButton.m_CanvasButton.SetTextFromStringTable( "card_search",true );
        m_CardSortButton.m_CanvasButton.SetTextFromStringTable( "card_sort",true );

        // Routes the scene's return button here; ProcReturnBtn ignores it outside UPDATE.
        m_ReturnProc = ProcReturnBtn;
        SetPhase( PHASE.IN );
    }

    /// <summary>
    /// Replaces any existing scroll with a fresh one sized for list.Count cards; Unity's Destroy
    /// takes effect at the end of the frame, so the old object lingers briefly. The shown code
    /// calls it only from Start, and later refreshes reuse the scroll.
    /// </summary>
    private void CreateScroll(List<CardSystemInfo> list)
    {
        if (m_CardScroll != null)
        {
            GameObject.Destroy(m_CardScroll.gameObject);
        }
        GameObject cardScrollObj = GameObject.Instantiate(m_CardBinderScrollPrefab);
        // SetParent with worldPositionStays false keeps this value as the local position under
        // this transform.
        cardScrollObj.transform.localPosition = new Vector3(0f,-4f);
        cardScrollObj.transform.SetParent(transform, false);
        m_CardScroll = cardScrollObj.GetComponent<CardBinderScroll>();
        {
            // GetComponentInChildren also checks the object itself, so this finds the scrollbar's
            // own RectTransform, whose y is pinned at -112.
            RectTransform rect = m_CardScroll.m_CustomScrollRect.horizontalScrollbar.GetComponentInChildren<RectTransform>();
            Vector2 pos = rect.anchoredPosition;
            pos.y = -112;
            rect.anchoredPosition = pos;
        }
        m_CardScroll.Init( list.Count,CanvasCard.SIZE_TYPE.LIST_SINGLE );
        m_CardScroll.SetLongPressProc( OnCardLongPress );
        m_CardScroll.SetClickProc( OnCardClick );
        m_CardScroll.SetCardList( list );
        m_CardScroll.RefreshCard(false);

        // 強制的に Scrollポジションを上書き
        Vector3 pos_tmp = m_CardScroll.m_CustomScrollRect.content.anchoredPosition;
        m_CardScroll.m_CustomScrollRect.Rebuild(UnityEngine.UI.CanvasUpdate.PostLayout);
        m_CardScroll.m_CustomScrollRect.content.anchoredPosition = new Vector3( 0,pos_tmp.y,pos_tmp.z );
        m_CardScroll.m_CustomScrollRect.velocity                 = Vector2.zero;

        // Scrolling stays off until the fade-in ends in the IN phase.
        m_CardScroll.m_CustomScrollRect.horizontal = false;
    }

    //=========================================================================
    //    override proc.
    //=========================================================================
    protected override void UpdateProc()
    {
        switch( (PHASE)GetPhase() )
        {
        case PHASE.IN:
            if( m_ParentScene.IsMenuFade() == false )
            {
                m_CardScroll.m_CustomScrollRect.horizontal = true;
                SetPhase( PHASE.UPDATE );
            }
            break;
        // Nothing runs per frame here; work arrives through the button and card callbacks.
        case PHASE.UPDATE:
            break;
        case PHASE.OUT:
            // IsPhaseInit makes the fade-out start only on the first frame of OUT, while the check
            // below polls until it ends.
            if (IsPhaseInit())
            {
                m_ParentScene.MenuFadeOut(0.2f);
            }
            if( m_ParentScene.IsMenuFade() == false )
            {
                SetPhase( PHASE.EXIT );
            }
            break;
        case PHASE.EXIT:
            if (IsPhaseInit())
            {
                SetFinishState(true);
            }
            break;
        }
    }

    /// <summary>
    /// Turning off scrolling and UI buttons first stops input during the fade-out.
    /// </summary>
    public override void StateOut()
    {
        m_CardScroll.m_CustomScrollRect.horizontal = false;
        m_ParentScene.SetUIBtnEnable( false );
        SetPhase( PHASE.OUT );
    }

    public override void ProcReturnBtn()
    {
        // Return presses during fades or while a dialog is open are ignored.
        if( GetPhase() != (int)PHASE.UPDATE ){ return; }

        ReqChangeState( MenuSceneMain.MenuState.CardTop );
        StateOut();
    }

    /// <summary>
    /// The detail popup is created on first use and reused; its click callback closes it and
    /// returns to UPDATE.
    /// </summary>
    public void OnCardClick(CanvasCard card)
    {
        if( GetPhase() != (int)PHASE.UPDATE ){ return; }
        SetPhase( PHASE.VIEW_DIALOG );

        if ( m_CanvasCardDetail == null )
        {
            GameObject detailObj = GameObject.Instantiate(m_CanvasCardDetailPrefab);
            detailObj.transform.SetParent(transform,false);
            m_CanvasCardDetail = detailObj.GetComponent<CanvasCardDetail>();
            m_CanvasCardDetail.SetSortingLayerName("GUI");
            m_CanvasCardDetail.SetOrderInLayer(75);
            m_CanvasCardDetail.SetOnClickProc( ()=>
            {
                SetPhase( PHASE.UPDATE );
                m_CanvasCardDetail.Close();
            } );
        }
        m_CanvasCardDetail.SetHowGet( card.m_CardInfo );
        m_CanvasCardDetail.SetCardID( card.m_CardInfo.m_Card.id );
        m_CanvasCardDetail.Open();
    }

    /// <summary>
    /// Does the same as OnCardClick for a long press, reading the card from a CanvasCardEvent.
    /// </summary>
    public void OnCardLongPress(CanvasCardEvent card)
    {
        if( GetPhase() != (int)PHASE.UPDATE ){ return; }
        SetPhase( PHASE.VIEW_DIALOG );

        if ( m_CanvasCardDetail == null )
        {
            GameObject detailObj = GameObject.Instantiate(m_CanvasCardDetailPrefab);
            detailObj.transform.SetParent(transform,false);
            m_CanvasCardDetail = detailObj.GetComponent<CanvasCardDetail>();
            m_CanvasCardDetail.SetSortingLayerName("GUI");
            m_CanvasCardDetail.SetOrderInLayer(75);
            m_CanvasCardDetail.SetOnClickProc( ()=>
            {
                SetPhase( PHASE.UPDATE );
                m_CanvasCardDetail.Close();
            } );
        }
        m_CanvasCardDetail.SetHowGet( card.m_CardInfo );
        m_CanvasCardDetail.SetCardID( card.m_CardInfo.m_Card.id );
        m_CanvasCardDetail.Open();
    }

    /// <summary>
    /// Steps run in a fixed order: copy m_BagCardList, filter by the current search conditions if a
    /// search exists, group with GetSumEachType, then sort with the sort control's compare list.
    /// Filtering before grouping means conditions see the ungrouped entries.
    /// </summary>
    List<CardSystemInfo> GetBagCardList()
    {
        List<CardSystemInfo> list;
        CardSystemInfo.DeepCopyList(out list,m_BagCardList);

        if (m_CardSearch != null)
        {
            CardSearch.SearchCondtions( ref list,m_CardSearch.GetSearchConditions() );
        }
        list = CardSystemInfo.GetSumEachType(list);

        CardSystemInfo.CardSort( ref list,m_CardSort.GetSortCompareList() );

        return list;
    }

    //-------------------------------------------------------------------------


    public void OnClickCardSearchButton()
    {
        if( GetPhase() != (int)PHASE.UPDATE ){ return; }
        SetPhase( PHASE.VIEW_DIALOG );

        // Search targets come from GetSumEachCardList directly, without the expiry removal applied
        // to m_BagCardList.
        if( m_CardSearch == null )
        {
            GameObject serarchObj = GameObject.Instantiate(m_CardSearchPrefab);
            serarchObj.transform.SetParent(transform,false);
            m_CardSearch = serarchObj.GetComponent<CardSearch>();

            List<CardSystemInfo> list = CardSystemInfo.GetSumEachCardList();
            m_CardSearch.SetSearchTargets(list);
            m_CardSearch.Init();
            m_CardSearch.SetOnClickSearchButton(OnCardSearch);
        }

        m_CardSearch.Open();
    }

    /// <summary>
    /// Refills the existing scroll rather than recreating it: data count, list, content width, then
    /// card refresh. The width check is repeated because a filtered count can change whether
    /// scrolling is needed.
    /// </summary>
    void OnCardSearch()
    {
        List<CardSystemInfo> list = GetBagCardList();

        m_CardScroll.SetDataNum( list.Count );
        m_CardScroll.SetCardList( list );
        m_CardScroll.ContentSizeStretch();
        m_CardScroll.RefreshCard(false);

        bool bMove = (m_CardScroll.m_ContentRect.rect.width > m_CardScroll.m_MyRect.rect.width);
        m_CardScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(bMove);
        m_ArrowBtnLeft.gameObject .SetActive(bMove);
        m_ArrowBtnRight.gameObject.SetActive(bMove);

        // The phase returns to UPDATE only in the close callback, so input stays blocked until the
        // dialog has closed.
        m_CardSearch.Close( ()=>
        {
            SetPhase( PHASE.UPDATE );
        } );
    }

    //-------------------------------------------------------------------------


    public void OnClickCardSortButton()
    {
        // The sort control already exists from Start, so it is only opened here.
        if( GetPhase() != (int)PHASE.UPDATE ){ return; }
        SetPhase( PHASE.VIEW_DIALOG );

        m_CardSort.Open();
    }

    /// <summary>
    /// Refills the scroll in the same order as OnCardSearch and keeps any active search filter,
    /// since GetBagCardList applies both.
    /// </summary>
    void OnCardSort()
    {
        List<CardSystemInfo> list = GetBagCardList();

        m_CardScroll.SetDataNum( list.Count );
        m_CardScroll.SetCardList( list );
        m_CardScroll.ContentSizeStretch();
        m_CardScroll.RefreshCard(false);

        bool bMove = (m_CardScroll.m_ContentRect.rect.width > m_CardScroll.m_MyRect.rect.width);
        m_CardScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(bMove);
        m_ArrowBtnLeft.gameObject .SetActive(bMove);
        m_ArrowBtnRight.gameObject.SetActive(bMove);

        m_CardSort.Close( ()=>
        {
            SetPhase( PHASE.UPDATE );
        } );
    }
}
