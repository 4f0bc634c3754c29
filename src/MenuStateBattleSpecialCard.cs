/*
 * Loads the player's star-obtain leader data from the server, builds a list of special cards from
 * it, and shows the info text of the selected card. Start prepares a dialog, the fixed texts and
 * the fade or slide-in, then enters CONNECT. UpdateProc then steps through the phases. The
 * connection callback parses the response, builds the list through initSpecialCardList and moves
 * to IN. On failure it shows an error dialog that returns to BattleTop. Leaving always goes
 * through StateOut, which slides out and then finishes the state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using LitJson;

public class MenuStateBattleSpecialCard : MenuStateBase
{
    /// <summary>
    /// On success the phases run in this order: CONNECT sends the request, CONNECT_WAIT idles until
    /// the callback sets IN, IN waits for the slide and fade, UPDATE takes input, and OUT then EXIT
    /// close the state.
    /// </summary>
    enum PHASE
    {
        CONNECT = 0,
        CONNECT_WAIT,
        IN,
        UPDATE,
        VIEW_DIALOG,
        OUT,
        EXIT,
    }

    [SerializeField]
    GameObject m_SpecialCardListPrefab;
    [SerializeField]
    Text m_SpecialCardHelpText;
    [SerializeField]
    Text m_SpecialCardTitlePrefab;
    [SerializeField]
    Text m_SpecialCardInfoTextPrefab;
    [SerializeField]
    EventButton m_ArrowBtnLeft;
    [SerializeField]
    EventButton m_ArrowBtnRight;
    [SerializeField]
    Text m_SpecialCardNoneText;

    SpecialCardList m_SpecialCardList;
    CanvasDialog m_CanvasDialog;

    List<ResponseStarObtainLeaderData> m_StarObtainLeaderList;

    bool m_EnableScroll;

    void Start()
    {
        m_ParentScene.SetUIBtnEnable(false);

        // This dialog is drawn at order 75, above the order-25 error dialog made on connection
        // failure.
        GameObject dialog_go = GameObject.Instantiate(m_ParentScene.m_CanvasDialogPrefab);
        dialog_go.transform.SetParent(this.transform, false);
        m_CanvasDialog = dialog_go.GetComponent<CanvasDialog>();
        m_CanvasDialog.SetSortingLayer("GUI");
        m_CanvasDialog.SetOrderInLayer(75);
        m_CanvasDialog.AddFade();

        Init();

        m_SpecialCardTitlePrefab.text = StringTable.Instance.GetText("menu_battle_specialcard_title");
        m_SpecialCardHelpText.text = StringTable.Instance.GetText("menu_battle_specialcard_help");
        m_SpecialCardNoneText.text = StringTable.Instance.GetText("menu_battle_specialcard_none");

        // If the menu has already faded out, it fades back in over 0.2 seconds; otherwise the
        // state slides in. The IN phase waits for whichever of the two runs.
        if (m_ParentScene.IsMenuFadeOutEnded())
        {
            m_ParentScene.MenuFadeIn(0.2f);
        }
        else
        {
            SlideIn(null, true);
        }

        // Starting with an empty list lets UPDATE read Count safely even when the response holds
        // no data.
        m_StarObtainLeaderList = new List<ResponseStarObtainLeaderData>();

        SetPhase(PHASE.CONNECT);
    }

    protected override void UpdateProc()
    {
        switch(GetPhase())
        {
            case (int)PHASE.CONNECT:
                {
                    // CONNECT moves straight to CONNECT_WAIT below, so only one request is sent,
                    // and only this callback advances the phase from there.
                    new ConnectGetStarObtainLeader(delegate (ConnectBase connect, ResponseData response)
                    {
                        if(response.result)
                        {
                            JsonData data = response.data.ToObject();

                            // A null body or one of JsonType.None skips building the list but
                            // still moves to IN.
                            if(data != null)
                            {
                                if(data.GetJsonType() != JsonType.None)
                                {
                                    m_StarObtainLeaderList = ResponseStarObtainLeaderData.ParseJson(data);
                                    initSpecialCardList(m_StarObtainLeaderList);
                                }
                            }

                            SetPhase(PHASE.IN);
                        }
                        else
                        {
                            GameObject dialog_go = GameObject.Instantiate(m_ParentScene.m_CanvasDialogPrefab);
                            dialog_go.transform.SetParent(this.transform, false);
                            CanvasDialog dialog = dialog_go.GetComponent<CanvasDialog>();
                            dialog.SetSortingLayer("GUI");
                            dialog.SetOrderInLayer(25);
                            dialog.Init(response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
                            dialog.AddFade();
                            dialog.Open();
                            // Pressing OK takes the same path as the return button: request
                            // BattleTop, then leave.
                            dialog.SetOnClickProc(() =>
                            {
                                this.ReqChangeState(MenuSceneMain.MenuState.BattleTop);
                                this.StateOut();
                            });

                        }
                    });

                    SetPhase(PHASE.CONNECT_WAIT);
                }
                break;
            case (int)PHASE.CONNECT_WAIT:
                {
                    
                }
                break;
            case (int)PHASE.IN:
                // Buttons stay disabled until both the slide and the menu fade have finished.
                if (!m_IsSlide && !m_ParentScene.IsMenuFade())
                {
                    m_ParentScene.SetUIBtnEnable(true);
                    SetPhase(PHASE.UPDATE);
                }
                break;
            case (int)PHASE.UPDATE:
                // Runs once, on entering UPDATE. initSpecialCardList locked horizontal scrolling,
                // and it is unlocked here only for more than three cards: four cards scroll, three
                // stay fixed.
                if (IsPhaseInit() && (3 < m_StarObtainLeaderList.Count))
                {
                    m_SpecialCardList.m_CustomScrollRect.horizontal = true;
                }
                break;
            case (int)PHASE.OUT:
                // SlideOut starts once on entering OUT, and EXIT follows as soon as m_IsSlide
                // clears.
                if (IsPhaseInit())
                {
                    SlideOut();
                }
                if (!m_IsSlide)
                {
                    SetPhase(PHASE.EXIT);
                }
                break;
            case (int)PHASE.EXIT:
                if (IsPhaseInit())
                {
                    SetFinishState(true);
                }
                break;
        }
    }

    private void OnDestroy()
    {
    }

    public override void StateOut()
    {
        m_ParentScene.SetUIBtnEnable(false);
        SetPhase(PHASE.OUT);
    }

    public override void ProcReturnBtn()
    {
        // Outside UPDATE the button is ignored, so it cannot interrupt the connection or a slide.
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }
        ReqChangeState(MenuSceneMain.MenuState.BattleTop);
        StateOut();
    }

    public void TouchClickBtn(GameObject obj, PointerEventData event_data)
    {
        // The clicked object is a child of the card, so the SpecialCard component is read from its
        // parent.
        GameObject parent = obj.transform.parent.gameObject;

        SpecialCard card = parent.GetComponent<SpecialCard>();
        // A selected card replaces the help text with its own info text; a deselected card brings
        // the help text back.
        if(card.m_IsSelect)
        {
            m_SpecialCardHelpText.gameObject.SetActive(false);
            m_SpecialCardInfoTextPrefab.gameObject.SetActive(true);
            m_SpecialCardInfoTextPrefab.text = card.m_InfoText;
        }
        else
        {
            m_SpecialCardHelpText.gameObject.SetActive(true);
            m_SpecialCardInfoTextPrefab.gameObject.SetActive(false);
        }
        
    }

    void Init()
    {
        m_ParentScene.SetReturnBtnEnable(true);
        m_ParentScene.SetUserStatusVisible(true);
        m_ParentScene.SetStateChangeButtonVisible(true);
    }

    void initSpecialCardList(List<ResponseStarObtainLeaderData> data)
    {
        GameObject list = GameObject.Instantiate(m_SpecialCardListPrefab);
        list.transform.SetParent(this.transform, false);
        m_SpecialCardList = list.GetComponent<SpecialCardList>();
        m_SpecialCardList.SetClickProc(TouchClickBtn);
        m_SpecialCardList.Init(data);
        // The default selection's info text is shown at once, without waiting for a click.
        SpecialCard card = m_SpecialCardList.setDefaultSelect();
        if (card != null)
        {
            m_SpecialCardHelpText.gameObject.SetActive(false);
            m_SpecialCardInfoTextPrefab.gameObject.SetActive(true);
            m_SpecialCardInfoTextPrefab.text = card.m_InfoText;
        }
        // Scrolling is reset to the start and locked until the UPDATE phase.
        m_SpecialCardList.m_CustomScrollRect.content.anchoredPosition = Vector2.zero;
        m_SpecialCardList.m_CustomScrollRect.horizontal = false;

        // With more than three cards the arrows start auto-scrolling. Otherwise they are disabled
        // and hidden, and the list is set not to scroll.
        if (3 < data.Count)
        {
            m_ArrowBtnLeft.SetPointerClickProc(() =>
            {
                AutoScroll(true);
            });

            m_ArrowBtnRight.SetPointerClickProc(() =>
            {
                AutoScroll(false);
            });
        }
        else
        {
            m_ArrowBtnLeft.SetEnable(false);
            m_ArrowBtnRight.SetEnable(false);
            m_ArrowBtnLeft.gameObject.SetActive(false);
            m_ArrowBtnRight.gameObject.SetActive(false);

            m_SpecialCardList.setNotScroll();
        }

        // A single card narrows the list to a width of 255, keeping its height.
        if (data.Count == 1)
        {
            RectTransform canvasSize = m_SpecialCardList.GetComponent<RectTransform>();
            canvasSize.sizeDelta = new Vector2(255f, canvasSize.sizeDelta.y);
        }

        // With zero cards the list is still built, and only the "none" text marks that it is
        // empty.
        if (data.Count == 0)
        {
            m_SpecialCardNoneText.gameObject.SetActive(true);
        }
    }

    void AutoScroll(bool left)
    {
        // Returns only when the phase is not UPDATE and m_EnableScroll is false, so either one
        // allows the scroll.
        if (GetPhase() != (int)PHASE.UPDATE && !m_EnableScroll) {
            return;
        }
        if (left)
        {
            m_SpecialCardList.m_CustomScrollRect.StartAutoScrollLeft();
        }
        else
        {
            m_SpecialCardList.m_CustomScrollRect.StartAutoScrollRight();
        }
    }
}
