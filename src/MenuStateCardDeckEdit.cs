/*
 * Runs the deck-editing menu state. It first asks the server for rental cards, then builds two
 * horizontal card scrolls: the deck row on top and the bag row below. A separate slot holds the
 * deck leader, and cards are dragged between the rows. UpdateProc steps a phase machine from
 * CONNECT_FRIEND_CARD_GET through IN to UPDATE. The handlers that start an interaction act only in
 * UPDATE and move to VIEW_DIALOG, DRAG_CARD or INCORRECT_CONFIRM, so one interaction runs at a
 * time. m_DeckCardList, m_DeckLeaderCardInfo and m_AllCardList are the shared model. After each
 * change the visible rows are rebuilt from them through GetDeckCardList and GetBagCardList.
 * Deciding or returning sends either the edited deck or the snapshot taken at load, then the state
 * fades out.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;


public class MenuStateCardDeckEdit : MenuStateBase
{
	/// <summary>
	/// Phases polled by UpdateProc. DRAG_CARD, VIEW_DIALOG and INCORRECT_CONFIRM have no case
	/// there; being in them only blocks new input until a dialog, drag or tween callback sets
	/// UPDATE again.
	/// </summary>
	private enum PHASE
	{
		CONNECT_FRIEND_CARD_GET = 0,
		IN,
		UPDATE,
		DRAG_CARD,
		VIEW_DIALOG,
		INCORRECT_CONFIRM,
		CONNECT_EDIT_DECK_FINISH,
		OUT,
		EXIT
	}

	[SerializeField]
	private GameObject m_CardListPrefab = null;

	[SerializeField]
	private GameObject m_MenuCardPrefab = null;

	[SerializeField]
	private GameObject m_CanvasCardDetailPrefab = null;

	[SerializeField]
	private GameObject m_CardItemizeDialogPrefab = null;

	[SerializeField]
	private GameObject m_CardSearchPrefab = null;

	[SerializeField]
	private GameObject m_CardSortPrefab = null;

	/// <summary>
	/// Each of these is moved to the end of its sibling order in Init, after the scrolls and leader
	/// slot exist, so they draw over them.
	/// </summary>
	[SerializeField]
	private List<Transform> m_LastSiblingTrans = null;

	[SerializeField]
	private EventButton m_DeckArrowBtnLeft = null;

	[SerializeField]
	private EventButton m_DeckArrowBtnRight = null;

	[SerializeField]
	private EventButton m_BagArrowBtnLeft = null;

	[SerializeField]
	private EventButton m_BagArrowBtnRight = null;

	[SerializeField]
	private Text m_StateNameText = null;

	[SerializeField]
	private Text m_DeckNumText = null;

	[SerializeField]
	private CanvasDummyButton m_CardItemizeButton = null;

	[SerializeField]
	private CanvasDummyButton m_CardSearchButton = null;

	[SerializeField]
	private CanvasDummyButton m_CardSortButton = null;

	[SerializeField]
	private CanvasDummyButton m_DeckClearButton = null;

	[SerializeField]
	private CanvasDummyButton m_DecideButton = null;

	/// <summary>
	/// Duration in seconds shared by the menu fades, card fly tweens and the leader drop animation.
	/// </summary>
	private const float CARD_MOVE_TWEEN_TIME = 0.2f;

	private RectTransform m_MyRect = null;

	private CardScroll m_DeckCardScroll = null;

	private CardScroll m_BagCardScroll = null;

	private CanvasCardDetail m_CanvasCardDetail = null;

	private CardItemizeDialog m_CardItemizeDialog = null;

	private CanvasFollowInput m_CanvasFollowInput = null;

	private CardSearch m_CardSearch = null;

	private CardSort m_CardSort = null;

	private CanvasDialog m_CanvasDialog = null;

	/// <summary>
	/// Set by the rental-card callback, either on success or after its error dialog closes;
	/// UpdateProc polls it to leave the first phase.
	/// </summary>
	private bool m_FriendCardConnectFinishe = false;

	/// <summary>
	/// Stays null if the rental request fails, which is why Init and search check for null before
	/// using it.
	/// </summary>
	private List<CardSystemInfo> m_FriendCardList = null;

	private CardSystemInfo m_DeckLeaderCardInfo = null;

	/// <summary>
	/// Card id of the most recent leader sprite request; a load callback shows its sprite only if
	/// this still equals the id it asked for.
	/// </summary>
	private string m_DeckLeaderCardSpriteLoad = string.Empty;

	private CanvasCardEvent m_DeckLeaderCardEvent = null;

	/// <summary>
	/// Whether the leader gesture has moved far enough to decide if it is a drag; decided once per
	/// gesture.
	/// </summary>
	private bool m_DeckLeaderDragCheckFinished = false;

	/// <summary>
	/// True only if the leader gesture became a card drag; OnEndDragDeckLeader ends a drag only in
	/// that case.
	/// </summary>
	private bool m_DeckLeaderDraged = false;

	private Vector2 m_DeckLeaderDragStartPos = Vector2.zero;

	private GameObject m_DeckLeaderDropRoot = null;

	private Canvas m_DeckLeaderDropCanvas = null;

	/// <summary>
	/// Direction of the current drag: true when it started in the deck row or the leader slot,
	/// false when it started in the bag row. CardEndDrag reads it to choose which move is being
	/// requested.
	/// </summary>
	private bool m_IsDeckCardDrag = false;

	/// <summary>
	/// The card in a scroll (or the leader slot) that the drag started from; its count or
	/// transparency is changed during the drag and restored after.
	/// </summary>
	private CanvasCardEvent m_DragBaseCard = null;

	/// <summary>
	/// World position the drag clone returns to if the drop is rejected.
	/// </summary>
	private Vector2 m_DragBasePosition = Vector2.zero;

	private CanvasGroup m_DragBaseCanvasGroup = null;

	/// <summary>
	/// Clone of the dragged card that follows the finger; destroyed when its return or landing
	/// tween completes.
	/// </summary>
	private GameObject m_DragCardRoot = null;

	private CanvasCardEvent m_DragCardEvent = null;

	private Canvas m_DragCardCanvas = null;

	private CanvasGroup m_DragCardGroup = null;

	/// <summary>
	/// Every card the player can use: owned cards grouped per type plus rental cards, with expired
	/// cards removed. The bag row is this minus the deck and leader.
	/// </summary>
	private List<CardSystemInfo> m_AllCardList = null;

	/// <summary>
	/// Deck cards without the leader. Each entry groups one card variant, and its m_UniqueData
	/// holds one element per copy.
	/// </summary>
	private List<CardSystemInfo> m_DeckCardList = null;

	private int m_DeckId = 0;

	/// <summary>
	/// Invisible placeholder created after a successful drop; UpdateProc destroys it on its next
	/// run, whatever the phase.
	/// </summary>
	private GameObject m_DummyObj = null;

	/// <summary>
	/// Picks what CONNECT_EDIT_DECK_FINISH sends: false sends the edited deck, true sends the
	/// snapshot taken when the deck was loaded.
	/// </summary>
	private bool m_IsCancel = false;

	/// <summary>
	/// Set by any accepted drop or a confirmed clear; when it is false, returning skips the discard
	/// warning.
	/// </summary>
	private bool m_IsEdited = false;

	/// <summary>
	/// Snapshots of the leader and deck as loaded (after expired cards were removed), sent back
	/// when the edit is cancelled.
	/// </summary>
	private CardSystemInfo m_BeforDeckLeader = null;

	private List<CardSystemInfo> m_BeforDeckList = null;

	/// <summary>
	/// Hides the parent scene's shared buttons and status, creates this state's dialog on the "Top"
	/// sorting layer, routes the return button, and starts with the rental-card request.
	/// </summary>
	private void Start()
	{
		m_ParentScene.SetReturnBtnEnable(false);
		m_ParentScene.SetUserStatusVisible(false);
		m_ParentScene.SetStateChangeButtonVisible(false);

		GameObject obj = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
		obj.transform.SetParent(transform, false);
		m_CanvasDialog = obj.GetComponent<CanvasDialog>();
		m_CanvasDialog.SetSortingLayer("Top");
		m_CanvasDialog.SetOrderInLayer(301);
		m_CanvasDialog.AddFade();

		m_MyRect = GetComponent<RectTransform>();

		m_ReturnProc = ProcReturnBtn;
		SetPhase(PHASE.CONNECT_FRIEND_CARD_GET);
	}

	/// <summary>
	/// Called by the base state every frame; each phase's one-time work runs when IsPhaseInit
	/// reports the first frame of that phase.
	/// </summary>
	protected override void UpdateProc()
	{
		switch ((PHASE)GetPhase())
		{
			case PHASE.CONNECT_FRIEND_CARD_GET:
				{
					// The request is sent once on phase entry; the callback runs later, and this
					// phase keeps polling the finish flag meanwhile.
					if (IsPhaseInit())
					{
						new ConnectGetRentalCard(string.Empty, (ConnectBase connect, ResponseData response) =>
						{
							if (response.result)
							{
								JsonData json = JsonDataExtensions.ToObject(response.data);
								m_FriendCardList = new List<CardSystemInfo>();
								// A successful response with null or empty data still leaves an
								// empty, non-null rental list.
								if (json != null && json.GetJsonType() != JsonType.None)
								{
									Debug.Log("RentalCardListData:" + json.ToJson());
									JsonData cardListData = JsonDataExtensions.GetField(json, "RentalCardListData");
									if (cardListData != null)
									{
										for (int i = 0; i < cardListData.Count; i++)
										{
											string cardId = string.Empty;
											string displayUserId = string.Empty;

											JsonData data = JsonDataExtensions.GetField(cardListData[i], "card_id");
											if (data != null)
											{
												cardId = data.ToString();
											}
											data = JsonDataExtensions.GetField(cardListData[i], "disp_user_id");
											if (data != null)
											{
												displayUserId = data.ToString();
											}

											// Each rental entry becomes its own card with a single
											// unique entry built from "-1" and the display user
											// id, flagged as a friend card. A missing card_id
											// gives a card with an empty id.
											CardSystemInfo info = new CardSystemInfo(cardId);
											info.m_UniqueData.Add(new CardSystemInfo.UniqueData("-1", displayUserId));
											info.m_IsFriendCard = true;
											m_FriendCardList.Add(info);
										}
									}
								}

								m_FriendCardConnectFinishe = true;
							}
							else
							{
								// On failure an error dialog is shown, and pressing OK still
								// continues into the editor without rental cards.
								m_CanvasDialog.Init(response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
								m_CanvasDialog.Open();
								m_CanvasDialog.SetOnClickProc(() =>
								{
									m_CanvasDialog.Close(() =>
									{
										m_FriendCardConnectFinishe = true;
									});
								});
							}
						});
					}

					// Init builds both scrolls, so it must run after m_FriendCardList is final,
					// since the bag list includes rental cards.
					if (m_FriendCardConnectFinishe)
					{
						m_ParentScene.MenuFadeIn(CARD_MOVE_TWEEN_TIME);
						Init();
						SetPhase(PHASE.IN);
					}
				}
				break;

			case PHASE.IN:
				// Horizontal scrolling was switched off in CreateCardScroll and is enabled only
				// once the fade-in has finished.
				if (!m_ParentScene.IsMenuFade())
				{
					m_DeckCardScroll.m_CustomScrollRect.horizontal = true;
					m_BagCardScroll.m_CustomScrollRect.horizontal = true;

					SetPhase(PHASE.UPDATE);
				}
				break;

			// Idle; button, click and drag callbacks drive everything from here.
			case PHASE.UPDATE:
				break;

			// Sends the deck once on phase entry. Both branches call ReplaceOldGetCard on the
			// leader and on each deck entry against m_AllCardList before building the request. The
			// cancel branch sends the load-time snapshot, so the server receives a deck even when
			// nothing was changed.
			case PHASE.CONNECT_EDIT_DECK_FINISH:
				if (IsPhaseInit())
				{
					Dictionary<string, string> request = null;
					if (!m_IsCancel)
					{
						CardSystemInfo.ReplaceOldGetCard(m_DeckLeaderCardInfo, m_AllCardList);
						List<CardSystemInfo> sort_deck = SortOrderOldCard(m_DeckCardList, m_AllCardList);

						request = ConnectEditDeckFinish.CreateRequest(m_DeckId.ToString(), m_DeckLeaderCardInfo, sort_deck);
					}
					else
					{
						CardSystemInfo.ReplaceOldGetCard(m_BeforDeckLeader, m_AllCardList);
						List<CardSystemInfo> sort_deck = SortOrderOldCard(m_BeforDeckList, m_AllCardList);

						request = ConnectEditDeckFinish.CreateRequest(m_DeckId.ToString(), m_BeforDeckLeader, sort_deck);
					}
					new ConnectEditDeckFinish(request, (connect, response) =>
					{
						if (response.result)
						{
							// On success the parent is asked to switch to the deck list, and
							// StateOut starts the fade-out.
							ReqChangeState(MenuSceneMain.MenuState.CardDeckList);
							StateOut();
						}
						else
						{
							// On failure the error is shown and the phase returns to UPDATE, so
							// the player can keep editing or try again.
							m_CanvasDialog.Init(response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
							m_CanvasDialog.Open();
							m_CanvasDialog.SetOnClickProc(() =>
							{
								m_CanvasDialog.Close(() =>
								{
									SetPhase(PHASE.UPDATE);
								});
							});
						}
					});
				}
				break;

			// Starts the fade once, then waits until the parent reports the fade is over.
			case PHASE.OUT:
				if (IsPhaseInit())
				{
					m_ParentScene.MenuFadeOut(CARD_MOVE_TWEEN_TIME);
				}

				if (!m_ParentScene.IsMenuFade())
				{
					SetPhase(PHASE.EXIT);
				}
				break;

			case PHASE.EXIT:
				if (IsPhaseInit())
				{
					// Reports the state as finished once, on entry to EXIT.
					SetFinishState(true);
				}
				break;
		}

		// Runs after the phase switch every frame, so a placeholder made during a drop lives until
		// the next UpdateProc call.
		if (m_DummyObj != null)
		{
			Destroy(m_DummyObj);
			m_DummyObj = null;
		}
	}

	/// <summary>
	/// The leader slot's sprite was obtained through the resource cache, so it is handed back when
	/// this state is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		if (m_DeckLeaderCardEvent != null && m_DeckLeaderCardEvent.m_CardImage != null)
		{
			AssetBundleResourceCache.Release(m_DeckLeaderCardEvent.m_CardImage.sprite);
		}
	}

	/// <summary>
	/// Locks both scrolls and the parent's UI buttons before fading out, so no input reaches the
	/// rows during the exit.
	/// </summary>
	public override void StateOut()
	{
		m_DeckCardScroll.m_CustomScrollRect.horizontal = false;
		m_BagCardScroll.m_CustomScrollRect.horizontal = false;

		m_ParentScene.SetUIBtnEnable(false);

    	SetPhase(PHASE.OUT);
	}

	/// <summary>
	/// Routes the shared return button through OnClickReturn, which does nothing outside UPDATE.
	/// </summary>
	public override void ProcReturnBtn()
	{
		OnClickReturn();
	}

	/// <summary>
	/// Opens the detail view for a clicked card. The view is created on first use and reused
	/// afterwards; its close callback returns the phase to UPDATE.
	/// </summary>
	public void OnCardClick(CanvasCard card)
	{
		if (GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}

		SetPhase(PHASE.VIEW_DIALOG);

		if (m_CanvasCardDetail == null)
		{
			GameObject obj = Instantiate(m_CanvasCardDetailPrefab);
			obj.transform.SetParent(transform, false);

			m_CanvasCardDetail = obj.GetComponent<CanvasCardDetail>();
			m_CanvasCardDetail.SetSortingLayerName("GUI");
			// Order 75 on "GUI" puts the detail view above the drag clones, which use order 50 on
			// the same layer.
			m_CanvasCardDetail.SetOrderInLayer(75);
			m_CanvasCardDetail.SetOnClickProc(() =>
			{
				m_CanvasCardDetail.Close(() =>
				{
					SetPhase(PHASE.UPDATE);
				});
			});
		}

		m_CanvasCardDetail.SetHowGet(card.m_CardInfo);
		m_CanvasCardDetail.SetCardID(card.m_CardInfo.m_Card.id);
		m_CanvasCardDetail.Open();
	}

	/// <summary>
	/// Returns without saving. If nothing was edited, the load-time snapshot is sent at once.
	/// Otherwise a yes/no warning is shown first, and only yes sends the snapshot. The later
	/// SetPhase call replaces INCORRECT_CONFIRM in the unedited case.
	/// </summary>
	public void OnClickReturn()
	{
		if (GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}

		SetPhase(PHASE.INCORRECT_CONFIRM);
		if (!m_IsEdited)
		{
			m_IsCancel = true;
			SetPhase(PHASE.CONNECT_EDIT_DECK_FINISH);
		}
		else
		{
			string txt = StringTable.Instance.GetText("menu_card_deck_edit_cancel_warning");
			m_CanvasDialog.Init(txt, CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM);
			m_CanvasDialog.Open();
			m_CanvasDialog.SetOnClickProc((bool is_yes) =>
			{
				m_CanvasDialog.Close(() =>
				{
					if (is_yes)
					{
            			m_IsCancel = true;
						SetPhase(PHASE.CONNECT_EDIT_DECK_FINISH);
					}
					else
					{
						SetPhase(PHASE.UPDATE);
					}
				});
			});
		}
	}

	/// <summary>
	/// Shows the itemized list of the current deck and leader; its close callback, set in
	/// CreateCardScroll, returns to UPDATE.
	/// </summary>
	public void OnClickCardItemizeDialog()
	{
		if (GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}

		SetPhase(PHASE.VIEW_DIALOG);

		m_CardItemizeDialog.SetCardList(m_DeckCardList, m_DeckLeaderCardInfo);
		m_CardItemizeDialog.Open();
	}

	/// <summary>
	/// Shows each row's scrollbar and arrow buttons only when the row's content is wider than its
	/// viewport. For example, 900-wide content in a 780-wide viewport shows them, and equal widths
	/// hide them. The scrollbar is rebuilt so its handle matches the new content width.
	/// </summary>
	private void UpdateScrollEnable()
	{
		bool is_active = m_DeckCardScroll.m_ContentRect.rect.width > m_DeckCardScroll.m_MyRect.rect.width;
		m_DeckCardScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(is_active);
		m_DeckArrowBtnLeft.gameObject.SetActive(is_active);
		m_DeckArrowBtnRight.gameObject.SetActive(is_active);
		if (is_active)
		{
			m_DeckCardScroll.m_CustomScrollRect.horizontalScrollbar.Rebuild(CanvasUpdate.Prelayout);
		}

		is_active = m_BagCardScroll.m_ContentRect.rect.width > m_BagCardScroll.m_MyRect.rect.width;
		m_BagCardScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(is_active);
		m_BagArrowBtnLeft.gameObject.SetActive(is_active);
		m_BagArrowBtnRight.gameObject.SetActive(is_active);
		if (is_active)
		{
			m_BagCardScroll.m_CustomScrollRect.horizontalScrollbar.Rebuild(CanvasUpdate.Prelayout);
		}
	}

	

	/// <summary>
	/// Asks to empty the deck. On yes, the leader slot is hidden and the deck list is emptied, and
	/// both rows are rebuilt. Every card then reappears in the bag. The dialog closes and the phase
	/// returns to UPDATE for either answer.
	/// </summary>
	public void OnClickDeckClear()
	{
		if (GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}

		SetPhase(PHASE.VIEW_DIALOG);
		m_CanvasDialog.Init("デッキを空にしますか？", CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM);
		m_CanvasDialog.Open();
		m_CanvasDialog.SetOnClickProc((bool is_yes) =>
		{
			if (is_yes)
			{
				m_IsEdited = true;
				m_DeckLeaderCardInfo = null;
				SetDeckLeaderCard(m_DeckLeaderCardInfo);

				m_DeckCardList.Clear();
				List<CardSystemInfo> filtered_deck_list = GetDeckCardList();
				m_DeckCardScroll.SetDataNum(filtered_deck_list.Count);
				m_DeckCardScroll.SetCardList(filtered_deck_list);
				m_DeckCardScroll.ContentSizeStretch(true);
				m_DeckCardScroll.RefreshCard();


				List<CardSystemInfo> filtered_bag_list = GetBagCardList();
				m_BagCardScroll.SetDataNum(filtered_bag_list.Count);
				m_BagCardScroll.SetCardList(filtered_bag_list);
				m_BagCardScroll.ContentSizeStretch(true);
				m_BagCardScroll.RefreshCard();

				UpdateScrollEnable();

				m_CardItemizeDialog.SetCardList(m_DeckCardList, m_DeckLeaderCardInfo);

				UpdateDeckNumView();
			}

			m_CanvasDialog.Close(() =>
			{
				SetPhase(PHASE.UPDATE);
			});
		});
	}

	/// <summary>
	/// CalcSumAll counts only m_DeckCardList, so the leader is checked separately. A deck that
	/// matches DECK_NUM exactly and has a leader is sent straight away.
	/// </summary>
	public void OnClickDecide()
	{
		if (GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}

		int deck_num = CardSystemInfo.CalcSumAll(m_DeckCardList);
		bool is_have_leader = m_DeckLeaderCardInfo != null;

		if (deck_num == Battle.Defines.DECK_NUM && is_have_leader)
		{
			m_IsCancel = false;
			SetPhase(PHASE.CONNECT_EDIT_DECK_FINISH);
		}
		else
		{
			SetPhase(PHASE.INCORRECT_CONFIRM);
			StringTable table = StringTable.Instance;
			string text = string.Empty;
			// The warning names what is short: both cards and leader, only cards, or only the
			// leader. Yes still sends the deck as it is, and no returns to editing.
			if (deck_num < Battle.Defines.DECK_NUM && !is_have_leader)
			{
				text = table.GetText("menu_card_deck_edit_decide_warning_incorrect");
			}
			else if (deck_num < Battle.Defines.DECK_NUM)
			{
				text = table.GetText("menu_card_deck_edit_battle_num_small_warning");
			}
			else if (!is_have_leader)
			{
				text = table.GetText("menu_card_deck_edit_not_exist_leader_warning");
			}

			m_CanvasDialog.Init(text, CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM);
			m_CanvasDialog.Open();

			m_CanvasDialog.SetOnClickProc((bool is_yes) =>
			{
				m_CanvasDialog.Close(() =>
				{
					if (is_yes)
					{
              			m_IsCancel = false;
						SetPhase(PHASE.CONNECT_EDIT_DECK_FINISH);
					}
					else
					{
						SetPhase(PHASE.UPDATE);
					}
				});
			});
		}
	}

	/// <summary>
	/// Drags start only from visible cards that still have at least one copy. The direction flag is
	/// set here because CardEndDrag reads it.
	/// </summary>
	private void DeckCardBeginDrag(CanvasCardEvent card)
	{
		if(!card.gameObject.activeSelf || card.m_CardInfo.m_UniqueData.Count <= 0)
			return;

		m_IsDeckCardDrag = true;
		CardBeginDrag(card);
	}

	private void BagCardBeginDrag(CanvasCardEvent card)
	{
		if(!card.gameObject.activeSelf || card.m_CardInfo.m_UniqueData.Count <= 0)
			return;

		m_IsDeckCardDrag = false;
		CardBeginDrag(card);
	}

	/// <summary>
	/// Starts a drag. It makes a clone of the card that follows the touch, enlarges it, and draws
	/// it above both rows on its own canvas. The source card then shows one copy fewer, or turns
	/// transparent when its last copy is lifted. Leftovers from an earlier drag are removed first,
	/// and a clone still tweening is cancelled with its completion callback.
	/// </summary>
	private void CardBeginDrag(CanvasCardEvent card, bool use_card_size = true)
	{
		if(GetPhase() != (int)PHASE.UPDATE)
			return;

		SetPhase(PHASE.DRAG_CARD);

		m_DragBaseCard = card;

		if(m_DragBaseCanvasGroup != null)
		{
			Destroy(m_DragBaseCanvasGroup);
			m_DragBaseCanvasGroup = null;
		}
		if(m_CanvasFollowInput != null)
		{
			Destroy(m_CanvasFollowInput);
			m_CanvasFollowInput = null;
		}
		if(m_DragCardRoot != null && LeanTween.isTweening(m_DragCardRoot))
		{
			LeanTween.cancel(m_DragCardRoot, true);
		}
		if(m_DragCardRoot != null)
		{
			Destroy(m_DragCardRoot);
			m_DragCardRoot = null;
		}
		m_DragCardRoot = GameObject.Instantiate(m_DragBaseCard.gameObject);
		m_DragCardRoot.transform.SetParent(m_MyRect, false);
		m_DragCardEvent = m_DragCardRoot.GetComponent<CanvasCardEvent>();
		RectTransform drag_rect = m_DragCardRoot.GetComponent<RectTransform>();
		// Centred pivot and anchors let the follow component and the later move tweens place the
		// clone by its middle.
		drag_rect.pivot = drag_rect.anchorMin = drag_rect.anchorMax = Vector2.one * 0.5f;

		LeanTween.scale(m_DragCardRoot, Vector3.one * GameDefine.TOUCH_SCALE, 0.1f).setEase(LeanTweenType.easeOutExpo);

		m_CanvasFollowInput = m_DragCardRoot.AddComponent<CanvasFollowInput>();
		m_CanvasFollowInput.m_MyRect = drag_rect;
		m_CanvasFollowInput.m_ViewCanvas = m_ParentScene.m_MainCanvas;
		Vector2 input_pos = Vector2.zero;
		// Touch input only: the finger position is converted to world space so it can be compared
		// with the card's world position.
		input_pos = Input.GetTouch(0).position;
		input_pos = m_ParentScene.m_MainCanvas.worldCamera.ScreenToWorldPoint(input_pos);
		Vector2 card_pos = m_DragBaseCard.m_CardRect.position;
		// For scroll cards the reference point moves right by half the card width in world units.
		// For example, a 200-wide card on a canvas scaled 0.5 shifts it by 50. The leader slot
		// passes false and uses its position as is.
		if(use_card_size)
			card_pos.x += m_DragBaseCard.m_CardRect.rect.size.x * 0.5f * m_ParentScene.m_MainCanvasTrans.localScale.x;
		// Keeping the card-to-finger offset stops the clone from jumping under the finger when the
		// drag starts.
		Vector2 pos_ofs = (card_pos - input_pos);
		m_CanvasFollowInput.SetOffset(pos_ofs);
		m_CanvasFollowInput.Update();

		m_DragBasePosition = card_pos;

		m_DragCardCanvas = m_DragCardRoot.AddComponent<Canvas>();
		m_DragCardCanvas.overrideSorting = true;
		m_DragCardCanvas.sortingLayerName = "GUI";
		m_DragCardCanvas.sortingOrder = 50;

		m_DragCardEvent.FindCardDecoration();
		CanvasCardDecoration decoration = m_DragCardEvent.GetCardDecoration();
		decoration.FindCardDecorationComponent();
		decoration.SetLeaderIconVisible(false);
		decoration.SetCardNumVisible(false);

		// Example: a stack of 3 copies shows 2 while one is dragged; a single copy hides the
		// source card with alpha 0 instead.
		int drag_node_last = m_DragBaseCard.m_CardInfo.m_UniqueData.Count - 1;
		if(drag_node_last <= 0)
		{
			m_DragBaseCanvasGroup = m_DragBaseCard.gameObject.AddComponent<CanvasGroup>();
			m_DragBaseCanvasGroup.alpha = 0;
		}
		else
		{
			m_DragBaseCard.GetCardDecoration().SetCardNum(drag_node_last);
		}
	}

	/// <summary>
	/// Decides a drop: whether it lands in the other row, whether copy and deck-size limits allow
	/// it, and then updates the model and both rows. It then flies the clone to its target or back
	/// to where it started. Without a clone, for example when the drag never started, it only logs
	/// and returns to UPDATE.
	/// </summary>
	private void CardEndDrag(CanvasCardEvent card)
	{
		if(m_DragCardRoot == null)
		{
			Debug.LogWarning("Failed CardEndDrag !!!!! id:" + (card != null ? card.m_CardInfo.m_Card.id : "null") + " name:" + (card != null ? card.name : "null"));
			SetPhase(PHASE.UPDATE);
			return;
		}

		CardScroll src_scroll = null;
		CardScroll dst_scroll = null;
		// src_scroll is used only for bag-to-deck drops, where it is the deck scroll being centred
		// on the landing card.
		if(m_IsDeckCardDrag){
			src_scroll = m_BagCardScroll; dst_scroll = m_DeckCardScroll;
		}else{
			src_scroll = m_DeckCardScroll; dst_scroll = m_BagCardScroll;
		}

		Vector2 card_pos = m_DragCardRoot.transform.position;
		Vector2 card_ofs = Vector2.zero;
		// Half the finger offset is taken off the clone's position so the test uses a point nearer
		// the card. The y part is clamped so it can only push the point toward the target row: up
		// for bag drags, down for deck drags.
		if(m_CanvasFollowInput != null)
		{
			card_ofs = m_CanvasFollowInput.GetOffset() * 0.5f;
			if(m_IsDeckCardDrag)
				card_ofs.y = Mathf.Max(0, card_ofs.y);
			else
				card_ofs.y = Mathf.Min(0, card_ofs.y);
		}
		card_pos -= card_ofs;
		card_pos.x /= m_ParentScene.m_MainCanvasTrans.localScale.x;
		card_pos.y /= m_ParentScene.m_MainCanvasTrans.localScale.y;
		bool card_is_leader = m_DragBaseCard.m_CardInfo.m_Card.card_type_id == "1";
		// World y 0, after dividing by the canvas scale, is the line between the rows. Deck drags
		// must end below it and bag drags above it. Example: clone y -0.3 with offset y 0.4 gives
		// -0.5, which on a canvas scaled 0.01 is -50, so the card drops into the bag.
		bool drag_result = m_IsDeckCardDrag ? card_pos.y < 0 : card_pos.y > 0;

		int on_deck_idx = -1;
		// Copy limit for bag-to-deck drops: copies of this card id are summed over every deck
		// variant. Example: in_deck_num 3, with deck variants holding 2 and 1 copies, gives 3,
		// which is not below 3, so the drop fails. The index of the existing stack is then kept so
		// the deck row scrolls to it.
		if(drag_result && !card_is_leader && !m_IsDeckCardDrag)
		{
			int deck_node_num = 0;
			int one_card_max = m_DragBaseCard.m_CardInfo.m_Card.in_deck_num;
			List<CardSystemInfo> special_card_list = m_DeckCardList.FindAll(info => (info.m_Card.id == m_DragBaseCard.m_CardInfo.m_Card.id));
			if(special_card_list != null && special_card_list.Count > 0)
			{
				for(int i = 0, imax = special_card_list.Count; i < imax && deck_node_num <= one_card_max; i++)
				{
					deck_node_num += special_card_list[i].m_UniqueData.Count;
				}
			}

			drag_result = deck_node_num < one_card_max;
			if(!drag_result)
				on_deck_idx = m_DeckCardScroll.GetCardList().FindIndex(info => info.m_Card.id == m_DragBaseCard.m_CardInfo.m_Card.id);
		}

		// The deck-size limit applies only to non-leader cards and only when the deck already has
		// entries; a leader may always replace the current one.
		if(drag_result && !m_IsDeckCardDrag && m_DeckCardList != null && m_DeckCardList.Count > 0)
		{
			int card_num = CardSystemInfo.CalcSumAll(m_DeckCardList);
			if(!card_is_leader)
				drag_result = card_num < Battle.Defines.DECK_NUM;
			else
				drag_result = true;
		}

		if(drag_result)
		{
			if(!m_IsEdited)
			{
				m_IsEdited = true;
			}

			if(!m_IsDeckCardDrag)
			{
				// The old leader is animated falling toward the bag before the slot is cleared.
				// The new leader keeps only the first unique entry of the dragged stack, and the
				// slot is filled when the clone lands.
				if(card_is_leader)
				{
					SetDeckLeaderDrop();
					SetDeckLeaderCard(null);

					m_DeckLeaderCardInfo = new CardSystemInfo(m_DragBaseCard.m_CardInfo);
					m_DeckLeaderCardInfo.m_UniqueData = new List<CardSystemInfo.UniqueData> {
						m_DragBaseCard.m_CardInfo.m_UniqueData[0]
					};
				}
				else
				{
					AddDeckCard(m_DragBaseCard.m_CardInfo);
				}
			}
			else
			{
				if(card_is_leader)
				{
					m_DeckLeaderCardInfo = null;
					SetDeckLeaderCard(m_DeckLeaderCardInfo);
				}
				else
				{
					RemoveDeckCard(m_DragBaseCard.m_CardInfo);
				}
			}

			// Leader changes don't alter m_DeckCardList, so only non-leader moves rebuild the deck
			// row; the bag row is rebuilt for every accepted move.
			if(!card_is_leader)
			{
				List<CardSystemInfo> filtered_deck_list = GetDeckCardList();
				m_DeckCardScroll.SetDataNum(filtered_deck_list.Count);
				m_DeckCardScroll.SetCardList(filtered_deck_list);
				m_DeckCardScroll.ContentSizeStretch(true);
				m_DeckCardScroll.RefreshCard();

				// Finds the variant that just received the card in the rebuilt row, matching id
				// and all three flags, so the clone can fly to that slot.
				if(!m_IsDeckCardDrag)
					on_deck_idx = m_DeckCardScroll.GetCardList().FindIndex(info => (info.m_Card.id == m_DragBaseCard.m_CardInfo.m_Card.id 
																			&& info.m_IsFriendCard == m_DragBaseCard.m_CardInfo.m_IsFriendCard 
																			&& info.m_IsScanedCard == m_DragBaseCard.m_CardInfo.m_IsScanedCard 
																			&& info.m_IsTimeLimited == m_DragBaseCard.m_CardInfo.m_IsTimeLimited));
			}

			List<CardSystemInfo> filtered_bag_list = GetBagCardList();
			m_BagCardScroll.SetDataNum(filtered_bag_list.Count);
			m_BagCardScroll.SetCardList(filtered_bag_list);
			m_BagCardScroll.ContentSizeStretch(true);
			m_BagCardScroll.RefreshCard();

			UpdateScrollEnable();
			
			m_CardItemizeDialog.SetCardList(m_DeckCardList, m_DeckLeaderCardInfo);

			UpdateDeckNumView();

			if(m_DummyObj != null)
			{
				Destroy(m_DummyObj);
				m_DummyObj = null;
			}
			// The placeholder is a CustomImage with rendering and raycasts off, parented to this
			// state; UpdateProc removes it on its next run.
			m_DummyObj = new GameObject("dummy");
			CustomImage custom_image = m_DummyObj.AddComponent<CustomImage>();
			m_DummyObj.transform.SetParent(m_MyRect, false);
			custom_image.SetRenderEnable(false);
			custom_image.SetRaycastEnable(false);
		}

		Vector2 content_pos = Vector2.zero;
		// For bag-to-deck non-leader drops with a known stack, the deck row scrolls so that stack
		// lands near where the card was released. This also happens when the copy limit rejected
		// the drop. ofs_x is the release x minus the row's x, both in canvas units.
		if(!m_IsDeckCardDrag && !card_is_leader && on_deck_idx != -1)
		{
			float ofs_x = card_pos.x - src_scroll.m_MyRect.position.x / m_ParentScene.m_MainCanvasTrans.localScale.x;
			SetScrollCenter(ref content_pos, src_scroll, on_deck_idx, ofs_x);
		}

		if(drag_result)
		{
			DSM.Play("SE", "15_cardmove");

			if(m_DragBaseCanvasGroup != null)
			{
				Destroy(m_DragBaseCanvasGroup);
				m_DragBaseCanvasGroup = null;
			}

			if(m_CanvasFollowInput != null)
			{
				Destroy(m_CanvasFollowInput);
				m_CanvasFollowInput = null;
			}
			// Each accepted case ends with the clone destroyed, the phase back at UPDATE and both
			// scrolls released. A new leader flies to the slot and a bag card flies to its deck
			// stack. A card dropped into the bag shrinks back to normal size in place.
			if(m_DragCardRoot != null)
			{
				float move_time = CARD_MOVE_TWEEN_TIME;
				
				if(!m_IsDeckCardDrag)
				{
					if(card_is_leader)
					{
						Vector2 leader_pos = m_DeckLeaderCardEvent.transform.position;
						LeanTween.move(m_DragCardRoot, leader_pos, move_time).setEase(LeanTweenType.easeInOutExpo).setOnComplete(()=>
						{
							SetPhase(PHASE.UPDATE);

							SetDeckLeaderCard(m_DeckLeaderCardInfo);

							Destroy(m_DragCardRoot);
							m_DragCardRoot = null;

							m_DeckCardScroll.m_CustomScrollRect.SetScrollStop(false);
							m_BagCardScroll.m_CustomScrollRect.SetScrollStop(false);
						});
					}
					else
					{
						// Target slot in world space: the viewport's left edge plus the item's
						// offset and the content position that centring will reach, scaled by the
						// canvas x scale, then offset by the scroll's world position.
						Vector2 from_deck_pos = Vector2.zero;
						from_deck_pos.x += src_scroll.m_MyRect.rect.position.x;
						from_deck_pos.x += src_scroll.GetItemOffsetX(on_deck_idx);
						from_deck_pos += content_pos;
						from_deck_pos.x *= m_ParentScene.m_MainCanvasTrans.localScale.x;
						from_deck_pos += (Vector2)src_scroll.m_MyRect.transform.position;
						LeanTween.move(m_DragCardRoot, from_deck_pos, move_time).setEase(LeanTweenType.easeInOutExpo).setOnComplete(()=>
						{
							SetPhase(PHASE.UPDATE);

							Destroy(m_DragCardRoot);
							m_DragCardRoot = null;

							m_DeckCardScroll.m_CustomScrollRect.SetScrollStop(false);
							m_BagCardScroll.m_CustomScrollRect.SetScrollStop(false);
						});
					}
				}
				else
				{
					LeanTween.scale(m_DragCardRoot, Vector3.one, move_time).setEase(LeanTweenType.easeOutExpo).setOnComplete(()=>
					{
						SetPhase(PHASE.UPDATE);
						Destroy(m_DragCardRoot);
						m_DragCardRoot = null;

						m_DeckCardScroll.m_CustomScrollRect.SetScrollStop(false);
						m_BagCardScroll.m_CustomScrollRect.SetScrollStop(false);
					});
				}
			}
		}
		else
		{
			CardCancelDrag();
		}
	}

	/// <summary>
	/// Rejects a drop. The source card's count is restored from its copies and the card is made
	/// visible again. The clone flies back to where the drag began before the phase returns to
	/// UPDATE. Any tween still running on the clone, such as the enlarge tween, is stopped first.
	/// </summary>
	private void CardCancelDrag()
	{
		DSM.Play("SE", "14_cancel");

		if(m_DragBaseCard != null)
		{
			m_DragBaseCard.GetCardDecoration().SetCardNum(m_DragBaseCard.m_CardInfo.m_UniqueData.Count);
		}
		else
		{
			Debug.LogWarning("CardCancelDrag DragBaseCard is null");
		}

		if(m_DragBaseCanvasGroup != null)
		{
			Destroy(m_DragBaseCanvasGroup);
			m_DragBaseCanvasGroup = null;
		}

		if(m_CanvasFollowInput != null)
		{
			Destroy(m_CanvasFollowInput);
			m_CanvasFollowInput = null;
		}

		if(m_DragCardRoot != null)
		{
			if(LeanTween.isTweening(m_DragCardRoot))
			{
				LeanTween.cancel(m_DragCardRoot);
			}

			LeanTween.move(m_DragCardRoot, m_DragBasePosition, CARD_MOVE_TWEEN_TIME).setEase(LeanTweenType.easeOutExpo).setOnComplete(()=>
			{
				SetPhase(PHASE.UPDATE);

				Destroy(m_DragCardRoot);
				m_DragCardRoot = null;

				m_DeckCardScroll.m_CustomScrollRect.SetScrollStop(false);
				m_BagCardScroll.m_CustomScrollRect.SetScrollStop(false);
			});
		}
		else
		{
			SetPhase(PHASE.UPDATE);

			m_DeckCardScroll.m_CustomScrollRect.SetScrollStop(false);
			m_BagCardScroll.m_CustomScrollRect.SetScrollStop(false);
		}
	}

	/// <summary>
	/// Animates the leader being replaced. A copy of the current slot drops to the bag row's height
	/// over the shared tween time and is then destroyed. Nothing happens when the slot is empty,
	/// and a previous falling copy is removed first.
	/// </summary>
	private void SetDeckLeaderDrop()
	{
		if(!m_DeckLeaderCardEvent.gameObject.activeSelf)
			return;

		if(m_DeckLeaderDropCanvas != null)
		{
			Destroy(m_DeckLeaderDropCanvas);
			m_DeckLeaderDropCanvas = null;
		}

		if(m_DeckLeaderDropRoot != null)
		{
			if(LeanTween.isTweening(m_DeckLeaderDropRoot))
			{
				LeanTween.cancel(m_DeckLeaderDropRoot);
			}
			
			Destroy(m_DeckLeaderDropRoot);
			m_DeckLeaderDropRoot = null;
		}

		m_DeckLeaderDropRoot = GameObject.Instantiate(m_DeckLeaderCardEvent.gameObject);
		m_DeckLeaderDropRoot.transform.SetParent(m_MyRect, false);

		Vector2 drop_pos = new Vector2(m_DeckLeaderDropRoot.transform.position.x, m_BagCardScroll.m_MyRect.position.y);

		LeanTween.move(m_DeckLeaderDropRoot, drop_pos, CARD_MOVE_TWEEN_TIME).setEase(LeanTweenType.easeOutExpo).setOnComplete(()=>
		{
			Destroy(m_DeckLeaderDropRoot);
			m_DeckLeaderDropRoot = null;
		});

		m_DeckLeaderDropCanvas = m_DeckLeaderDropRoot.AddComponent<Canvas>();
		m_DeckLeaderDropCanvas.overrideSorting = true;
		m_DeckLeaderDropCanvas.sortingLayerName = "GUI";
		m_DeckLeaderDropCanvas.sortingOrder = 50;

		CanvasCardEvent event_card = m_DeckLeaderDropRoot.GetComponent<CanvasCardEvent>();
		event_card.FindCardDecoration();
		event_card.GetCardDecoration().FindCardDecorationComponent();
		event_card.GetCardDecoration().SetCardNumVisible(false);
	}

	/// <summary>
	/// Null hides the leader slot. Otherwise the slot gets its own copy of the info, updates its
	/// icon and count, and releases its current sprite before loading the one for the new card id.
	/// </summary>
	private void SetDeckLeaderCard(CardSystemInfo info)
	{
		if(info == null)
		{
			m_DeckLeaderCardEvent.gameObject.SetActive(false);
		}
		else
		{
			if(!m_DeckLeaderCardEvent.gameObject.activeSelf)
			{
				m_DeckLeaderCardEvent.gameObject.SetActive(true);
			}

			m_DeckLeaderCardEvent.m_CardInfo = new CardSystemInfo(info);

			CanvasCardDecoration decoration = m_DeckLeaderCardEvent.GetCardDecoration();
			if(decoration != null)
			{
				decoration.SetIconType(m_DeckLeaderCardEvent.m_CardInfo);
				decoration.SetCardNum(m_DeckLeaderCardEvent.m_CardInfo.m_UniqueData.Count);
			}
			else
			{
				Debug.LogWarning("decoration is null");
			}

			AssetBundleResourceCache.Release(m_DeckLeaderCardEvent.m_CardImage.sprite);
			m_DeckLeaderCardSpriteLoad = m_DeckLeaderCardEvent.m_CardInfo.m_Card.id;
			string load_id = m_DeckLeaderCardSpriteLoad;
			CardSpriteManager.LoadAsyncWithCache(m_DeckLeaderCardEvent.m_CardInfo.m_Card.id, (Sprite sprite)=> {
				// Loads can finish out of order. A sprite for an id other than the one requested
				// last is released instead of shown.
				if(m_DeckLeaderCardSpriteLoad == load_id)
				{
					m_DeckLeaderCardEvent.m_CardImage.sprite = sprite;
				}
				else
				{
					AssetBundleResourceCache.Release(sprite);
					Debug.LogWarning("<color=#a0ff00>Cancel LoadAsyncCache Sprite Set set_sprite:" + sprite.name + " card_evet:" + m_DeckLeaderCardEvent + " card_info:" + info + "</color>");
				}
			});
		}
	}

	/// <summary>
	/// Records where a leader gesture starts, in virtual screen coordinates, and resets the drag
	/// decision for this gesture.
	/// </summary>
	private void OnBeginDragDeckLeader(CanvasCardEvent card)
	{
		m_DeckLeaderDragStartPos = Input.GetTouch(0).position;
		m_DeckLeaderDragStartPos = CPositionConvert.ConvertRealToVirtualScreen(m_DeckLeaderDragStartPos);

		m_DeckLeaderDragCheckFinished   = false;
		m_DeckLeaderDraged = false;
	}

	/// <summary>
	/// A leader gesture that never became a drag ends without a drop; a plain tap is handled by the
	/// click callback instead.
	/// </summary>
	private void OnEndDragDeckLeader(CanvasCardEvent card)
	{
		if(m_DeckLeaderDraged)
		{
			CardEndDrag(card);
		}
	}

	/// <summary>
	/// Turns a leader gesture into a card drag once it has moved at least √200 (about 14.1) units,
	/// and only if it points within 60 degrees of straight down. The decision is made once per
	/// gesture. Example: delta (5, -20) gives 425 and about 14 degrees, so a drag starts. Delta
	/// (10, 10) gives 200 and 135 degrees, so none starts.
	/// </summary>
	private void OnDragDeckLeader(CanvasCardEvent card)
	{
		if(GetPhase() != (int)PHASE.UPDATE)
			return;

		Vector2 input_pos = Vector2.zero;
		input_pos = Input.GetTouch(0).position;
		input_pos = CPositionConvert.ConvertRealToVirtualScreen(input_pos);
		
		if(!m_DeckLeaderDragCheckFinished)
		{
			Vector2 delta = input_pos - m_DeckLeaderDragStartPos;
			m_DeckLeaderDragCheckFinished = delta.sqrMagnitude >= 200.0f;

			if(m_DeckLeaderDragCheckFinished)
			{
				float angle = Vector2.Angle(new Vector2(0, -1), delta);

				if(Mathf.Abs(angle) < 60)
				{
					card.SetInputMove();
					m_IsDeckCardDrag = true;
					m_DeckLeaderDraged = true;
					CardBeginDrag(card, false);
				}
			}
		}
	}

	/// <summary>
	/// The search panel is built on first use. It searches owned cards summed per type plus the
	/// rental list as it was received, and adds an "include deck" toggle. Its search button calls
	/// OnCardSearch.
	/// </summary>
	public void OnClickCardSearchButton()
	{
		if(GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}

		if (m_CardSearch == null)
		{
			GameObject obj = Instantiate(m_CardSearchPrefab);
			obj.transform.SetParent(transform, false);
			m_CardSearch = obj.GetComponent<CardSearch>();
			List<CardSystemInfo> search_list = CardSystemInfo.GetSumEachCardList();
			if (m_FriendCardList != null)
				search_list.AddRange(m_FriendCardList);
			m_CardSearch.SetSearchTargets(search_list);
			m_CardSearch.Init();
			m_CardSearch.AddToggle(StringTable.Instance.GetText("card_search_include_deck"));
			m_CardSearch.SetOnClickSearchButton(OnCardSearch);
		}

		SetPhase(PHASE.VIEW_DIALOG);
		m_CardSearch.Open();
	}

	/// <summary>
	/// Rebuilds both rows under the current search, then closes the panel and returns to UPDATE
	/// only after the close finishes.
	/// </summary>
	private void OnCardSearch()
	{
		List<CardSystemInfo> filtered_deck_list = GetDeckCardList();
		
		m_DeckCardScroll.SetDataNum(filtered_deck_list.Count);
		m_DeckCardScroll.SetCardList(filtered_deck_list);
		m_DeckCardScroll.ContentSizeStretch(false);
		m_DeckCardScroll.RefreshCard();

		List<CardSystemInfo> filtered_bag_list = GetBagCardList();
		
		m_BagCardScroll.SetDataNum(filtered_bag_list.Count);
		m_BagCardScroll.SetCardList(filtered_bag_list);
		m_BagCardScroll.ContentSizeStretch(false);
		m_BagCardScroll.RefreshCard();

		UpdateScrollEnable();

		m_CardSearch.Close(() => {
			SetPhase(PHASE.UPDATE);
		});
	}

	public void OnClickCardSortButton()
	{
		if(GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}

		SetPhase(PHASE.VIEW_DIALOG);
		m_CardSort.Open();
	}

	/// <summary>
	/// Rebuilds both rows under the new sort order, then closes the sort panel and returns to
	/// UPDATE.
	/// </summary>
	private void OnCardSort()
	{
		List<CardSystemInfo> filtered_deck_list = GetDeckCardList();
		
		m_DeckCardScroll.SetDataNum(filtered_deck_list.Count);
		m_DeckCardScroll.SetCardList(filtered_deck_list);
		m_DeckCardScroll.ContentSizeStretch(false);
		m_DeckCardScroll.RefreshCard();

		List<CardSystemInfo> filtered_bag_list = GetBagCardList();
		
		m_BagCardScroll.SetDataNum(filtered_bag_list.Count);
		m_BagCardScroll.SetCardList(filtered_bag_list);
		m_BagCardScroll.ContentSizeStretch(false);
		m_BagCardScroll.RefreshCard();

		UpdateScrollEnable();

		m_CardSort.Close(() => {
			SetPhase(PHASE.UPDATE);
		});
	}

	/// <summary>
	/// Order matters here. The sorter must exist before the scrolls because both use its compare
	/// list. The deck scroll is built before the bag because the bag list subtracts m_DeckCardList
	/// and the leader.
	/// </summary>
	private void Init()
	{
		GameObject obj = Instantiate(m_CardSortPrefab);
		obj.transform.SetParent(transform, false);
		m_CardSort = obj.GetComponent<CardSort>();
		m_CardSort.Init();
		m_CardSort.SetSortType(CardSort.SORT_BUTTON.LEVEL_ASC);
		m_CardSort.SetOnClickSortButton(OnCardSort);

		m_DeckId = DeckManager.Instance.GetActiveDeckId();
		CreateCardScroll(true);
		CreateCardScroll(false);

		UpdateScrollEnable();

		UpdateDeckNumView();

		if(m_LastSiblingTrans != null && m_LastSiblingTrans.Count > 0)
		{
			foreach(Transform trans in m_LastSiblingTrans)
			{
				trans.SetAsLastSibling();
			}
		}

		m_CardItemizeButton.m_CanvasButton.SetTextFromStringTable("card_itemize", true);
		m_CardSearchButton.m_CanvasButton.SetTextFromStringTable("card_search",   true);
		m_CardSortButton.m_CanvasButton.SetTextFromStringTable("card_sort",   true);
		m_DeckClearButton.m_CanvasButton.SetTextFromStringTable("menu_card_deck_edit_clear_button", true);
		m_DecideButton.m_CanvasButton.SetTextFromStringTable("menu_card_deck_edit_decide_button", true);

		m_StateNameText.text = StringTable.Instance.GetText("menu_card_deck_edit_state_name");
	}

	/// <summary>
	/// Builds one row. The deck row loads the active deck, takes the leader out into its own slot,
	/// records snapshots and adds a mask and arrow handlers. The bag row loads every owned and
	/// rental card. Both rows then get drag, click and list setup, and scrolling stays off until
	/// the fade-in has finished.
	/// </summary>
	private void CreateCardScroll(bool deck)
	{
		GameObject card_list_root = Instantiate(m_CardListPrefab);

		CardScroll card_scroll = card_list_root.GetComponent<CardScroll>();

		CanvasCard.SIZE_TYPE one_size;
		Vector2 drag_vec;
		List<CardSystemInfo> set_list;
		UnityEngine.Events.UnityAction<CanvasCardEvent> begin_drag_proc = null;

		if(deck)
		{
			m_DeckCardScroll = card_scroll;
			m_DeckCardScroll.m_MyRect.anchoredPosition3D = new Vector3(0, 0, -10);
			// The deck row is narrowed to 780, and the mask root below is 20 larger in each
			// dimension so it clips around it.
			m_DeckCardScroll.m_MyRect.sizeDelta = new Vector2(780, m_DeckCardScroll.m_MyRect.sizeDelta.y);
			m_DeckCardScroll.m_ScrollbarRect.sizeDelta = new Vector2(780, m_DeckCardScroll.m_ScrollbarRect.sizeDelta.y);
			
			one_size = CanvasCard.SIZE_TYPE.LIST_SINGLE;
			drag_vec = Vector2.up * -1;

			// なんかのマスクで使う
			GameObject mask_root = new GameObject("DeckCardScrollMaskRoot");
			mask_root.transform.SetParent(transform, false);
			RectTransform mask_rect = mask_root.AddComponent<RectTransform>();
			mask_rect.sizeDelta = m_DeckCardScroll.m_MyRect.sizeDelta + Vector2.one * 20;
			mask_rect.anchoredPosition3D = new Vector3(116, 106, -10);
			m_DeckCardScroll.m_MyRect.transform.SetParent(mask_rect, false);
			CustomImage mask_image = mask_root.AddComponent<CustomImage>();
			Mask mask_comp = mask_root.AddComponent<Mask>();
			mask_comp.showMaskGraphic = false;

			// デッキカードのセット
			CardSystemInfo.DeepCopyList(out m_DeckCardList, CardSystemInfo.DefaultSort(CardSystemInfo.GetSumEachType(DeckManager.Instance.GetDeck(m_DeckId))));
			// Expired cards are dropped before the snapshots are taken, so a cancelled edit sends
			// the deck without them.
			m_DeckCardList = CardSystemInfo.RemoveExpiredCard(m_DeckCardList, (int)GameTimer.GetNowTime());
			List<CardSystemInfo> leader_card_list = m_DeckCardList.FindAll(info => info.m_Card.card_type_id == "1");
			// リーダーを取り出す
			if(leader_card_list != null && leader_card_list.Count > 0)
			{
				// リーダーの欠片が複数所持されているときのリーダー生成を想定
				m_DeckLeaderCardInfo = new CardSystemInfo(leader_card_list[0]);
				// Only one copy of the leader is kept; extra copies stay out of the deck.
				if(m_DeckLeaderCardInfo.m_UniqueData.Count > 1)
				{
					m_DeckLeaderCardInfo.m_UniqueData.RemoveRange(1, m_DeckLeaderCardInfo.m_UniqueData.Count - 1);
				}

				if(leader_card_list.Count > 1)
				{
					Debug.LogWarning("Deck leader card num abnormal !!!!! num:" + leader_card_list.Count);
				}

				// リーダーカードをデッキからはずす
				CardSystemInfo.RemoveCard(ref m_DeckCardList, leader_card_list);
			}
			// ソートする
			CardSystemInfo.CardSort(ref m_DeckCardList, m_CardSort.GetSortCompareList());

			if(m_DeckLeaderCardInfo != null)
			{
				m_BeforDeckLeader = new CardSystemInfo(m_DeckLeaderCardInfo);
			}

			// 最初の状態を渡しておく
			CardSystemInfo.DeepCopyList(out m_BeforDeckList, m_DeckCardList);

			set_list = m_DeckCardList;
			begin_drag_proc = DeckCardBeginDrag;

			// デッキリーダー配置
			GameObject leader_obj = GameObject.Instantiate(m_MenuCardPrefab);
			leader_obj.transform.SetParent(transform, false);
			m_DeckLeaderCardEvent = leader_obj.GetComponent<CanvasCardEvent>();
			m_DeckLeaderCardEvent.SetCardSize(CanvasCard.SIZE_TYPE.LIST_SINGLE);
			m_DeckLeaderCardEvent.m_CardRect.anchoredPosition3D = new Vector3(-440, 110, -10);
			m_DeckLeaderCardEvent.SetLongPressEnable(false);

			m_DeckLeaderCardEvent.SetPointerClickProc(OnCardClick);
			m_DeckLeaderCardEvent.SetBeginDragProc(OnBeginDragDeckLeader);
			m_DeckLeaderCardEvent.SetEndDragProc(OnEndDragDeckLeader);
			m_DeckLeaderCardEvent.SetDragProc(OnDragDeckLeader);

			SetDeckLeaderCard(m_DeckLeaderCardInfo);

			m_DeckArrowBtnLeft.SetPointerClickProc(()=>{
				AutoScroll(m_DeckArrowBtnLeft, m_DeckCardScroll, false);
			});
			m_DeckArrowBtnRight.SetPointerClickProc(()=>{
				AutoScroll(m_DeckArrowBtnRight, m_DeckCardScroll, true);
			});
		}
		else
		{
			m_BagCardScroll = card_scroll;
			m_BagCardScroll.m_MyRect.anchoredPosition3D = new Vector3(0, -134, -5);

			one_size = CanvasCard.SIZE_TYPE.LIST_DOUBLE;
			drag_vec = Vector2.up;

			// ふくろのカードのセット
			CardSystemInfo.DeepCopyList(out m_AllCardList, CardSystemInfo.GetSumEachCardList());

			// 借りているカードをセットする
			if(m_FriendCardList != null && m_FriendCardList.Count > 0)
			{
				// Rental cards are grouped per type before being added, and expired cards are
				// removed only after merging.
				m_FriendCardList = CardSystemInfo.GetSumEachType(m_FriendCardList);
				m_AllCardList.AddRange(m_FriendCardList);
			}

			// 表示が終了しているカードを除去
			m_AllCardList = CardSystemInfo.RemoveExpiredCard(m_AllCardList, (int)GameTimer.GetNowTime());

			set_list = GetBagCardList();

			begin_drag_proc = BagCardBeginDrag;

			m_BagArrowBtnLeft.SetPointerClickProc(()=>{
				AutoScroll(m_BagArrowBtnLeft, m_BagCardScroll, false);
			});
			m_BagArrowBtnRight.SetPointerClickProc(()=>{
				AutoScroll(m_BagArrowBtnRight, m_BagCardScroll, true);
			});

			card_list_root.transform.SetParent(transform, false);
		}

		card_scroll.SetItemDragEnable(true);
		// Deck cards start a drag when pulled down and bag cards when pulled up. The angle limit
		// DRAG_CHECK_EULER_HALF is passed along with the direction.
		card_scroll.SetItemDragVec(drag_vec, CardScroll.DRAG_CHECK_EULER_HALF);
		card_scroll.SetLongPressEnable(false);

		card_scroll.Init(set_list.Count, one_size);
		card_scroll.SetBeginDragProc(begin_drag_proc);
		card_scroll.SetEndDragProc(CardEndDrag);
		card_scroll.SetClickProc(OnCardClick);
		card_scroll.SetCardList(set_list);
		card_scroll.RefreshCard();

		// Initial scrollbar visibility follows the same width rule as UpdateScrollEnable.
		card_scroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(card_scroll.m_ContentRect.rect.width > card_scroll.m_MyRect.rect.width);

		// After the layout rebuild the content is put back at x 0 with no leftover velocity, so
		// both rows start at their left end.
		Vector2 content_pos = card_scroll.m_CustomScrollRect.content.anchoredPosition;
		card_scroll.m_CustomScrollRect.Rebuild(CanvasUpdate.PostLayout);
		card_scroll.m_CustomScrollRect.content.anchoredPosition = new Vector2(0, content_pos.y);
		card_scroll.m_CustomScrollRect.velocity = Vector2.zero;
		card_scroll.m_CustomScrollRect.horizontal = false;

		// The itemize dialog is created with the deck row because it needs the deck list and
		// leader that were just loaded.
		if(deck)
		{
			GameObject itemize_obj = Instantiate(m_CardItemizeDialogPrefab);
			itemize_obj.transform.SetParent(transform, false);
			m_CardItemizeDialog = itemize_obj.GetComponent<CardItemizeDialog>();

			m_CardItemizeDialog.SetCardList(set_list, m_DeckLeaderCardInfo);
			m_CardItemizeDialog.SetCloseProc(()=>
			{
				SetPhase(PHASE.UPDATE);
			});
		}
	}

	/// <summary>
	/// Returns what the deck row shows. The search filters it only when the "include deck" toggle
	/// is on, and the result is then grouped per type and sorted.
	/// </summary>
	private List<CardSystemInfo> GetDeckCardList()
	{
		List<CardSystemInfo> filtered_deck_list;
		CardSystemInfo.DeepCopyList(out filtered_deck_list, m_DeckCardList);
		if(m_CardSearch != null && m_CardSearch.GetToggle() != null && m_CardSearch.GetToggle().m_Toggle.isOn)
		{
			CardSearch.SearchCondtions(ref filtered_deck_list, m_CardSearch.GetSearchConditions());
		}
		filtered_deck_list = CardSystemInfo.GetSumEachType(filtered_deck_list);
		CardSystemInfo.CardSort(ref filtered_deck_list, m_CardSort.GetSortCompareList());

		return filtered_deck_list;
	}

	/// <summary>
	/// Returns what the bag row shows: all cards minus the deck entries and the leader. It is
	/// always filtered by the search once the panel exists, then grouped per type and sorted.
	/// </summary>
	private List<CardSystemInfo> GetBagCardList()
	{
		List<CardSystemInfo> filtered_bag_list;
		CardSystemInfo.DeepCopyList(out filtered_bag_list, m_AllCardList);

		CardSystemInfo.RemoveCard(ref filtered_bag_list, m_DeckCardList);
		// デッキリーダー
		if(m_DeckLeaderCardInfo != null)
		{
			Debug.Log("<color=#afffaf>leader id:" + m_DeckLeaderCardInfo.m_Card.id + "</color>");
			List<CardSystemInfo> leader_list = new List<CardSystemInfo>();
			leader_list.Add(m_DeckLeaderCardInfo);
			CardSystemInfo.RemoveCard(ref filtered_bag_list, leader_list);
		}

		if (m_CardSearch != null)
		{
			CardSearch.SearchCondtions(ref filtered_bag_list, m_CardSearch.GetSearchConditions());
		}

		filtered_bag_list = CardSystemInfo.GetSumEachType(filtered_bag_list);
		CardSystemInfo.CardSort(ref filtered_bag_list, m_CardSort.GetSortCompareList());

		return filtered_bag_list;
	}

	/// <summary>
	/// Counts copies rather than entries, including the leader. Example: deck entries with 3 and 2
	/// copies plus a leader give 6. The fixed 51 is passed as the second format argument.
	/// </summary>
	private void UpdateDeckNumView()
	{
		int deck_card_num = 0;
		if(m_DeckCardList != null && m_DeckCardList.Count > 0)
		{
			foreach(CardSystemInfo info in m_DeckCardList)
				deck_card_num += info.m_UniqueData.Count;
		}

		if(m_DeckLeaderCardInfo != null)
			deck_card_num += m_DeckLeaderCardInfo.m_UniqueData.Count;

		m_DeckNumText.text = StringTable.Instance.GetFormat("menu_card_deck_edit_deck_card_num", deck_card_num, 51);
	}

	/// <summary>
	/// Adds one copy to the deck and returns the index of its entry. A matching variant gains one
	/// unique entry; otherwise a new one-copy entry is appended, and the list is regrouped and
	/// re-sorted. For owned cards, the first unique of the dragged stack not already in the entry
	/// is added. Example: dragged [A, B] with entry [A] adds B. If all are present nothing changes,
	/// and "-1" ids never count as present.
	/// </summary>
	private int AddDeckCard(CardSystemInfo add)
	{
		// デッキに同じカードはあるかどうか id compare only
		Debug.Log("<color=#ffaf00>add deck id:" + add.m_Card.id + "</color>");
		int deck_card_idx = m_DeckCardList.FindIndex(info=>(info.m_Card.id == add.m_Card.id 
														 && info.m_IsFriendCard == add.m_IsFriendCard 
														 && info.m_IsScanedCard == add.m_IsScanedCard 
														 && info.m_IsTimeLimited == add.m_IsTimeLimited));
		if(deck_card_idx != -1)
		{
			bool is_add = !add.m_IsFriendCard;
			if(is_add)
			{
				// UniqueData に含まれないのであれば追加
				int used_idx = 0;
				int add_target_uniqueidx = -1;
				for(int i = 0, imax = add.m_UniqueData.Count; i < imax; i++)
				{
					used_idx = m_DeckCardList[deck_card_idx].m_UniqueData.FindIndex(unique => unique.m_UniqueId == add.m_UniqueData[i].m_UniqueId && unique.m_UniqueId != "-1");
					if(used_idx == -1)
					{
						add_target_uniqueidx = i;
						break;
					}
				}

				if(used_idx == -1 && add_target_uniqueidx != -1)
				{
					// 見つからなかった
					// 追加
					m_DeckCardList[deck_card_idx].m_UniqueData.Add(new CardSystemInfo.UniqueData(add.m_UniqueData[add_target_uniqueidx]));
				}
				else
				{
					// 見つかった
					// 並びも変更され得ないのでなにもしない
				}
			}
			else
			{
				// Rental cards skip the duplicate check and always add the first unique entry of
				// the dragged stack.
				m_DeckCardList[deck_card_idx].m_UniqueData.Add(new CardSystemInfo.UniqueData(add.m_UniqueData[0]));
			}
		}
		else
		{
			CardSystemInfo add_info = new CardSystemInfo(add);
			add_info.m_UniqueData = new List<CardSystemInfo.UniqueData>();
			add_info.m_UniqueData.Add(new CardSystemInfo.UniqueData(add.m_UniqueData[0]));
			m_DeckCardList.Add(add_info);
			m_DeckCardList = CardSystemInfo.GetSumEachType(m_DeckCardList);
			m_DeckCardList = CardSystemInfo.DefaultSort(m_DeckCardList);

			// 増やした要素の場所を取り出す
			deck_card_idx = m_DeckCardList.FindIndex(info => (info.m_Card.id == add_info.m_Card.id 
														   && info.m_IsFriendCard == add_info.m_IsFriendCard 
														   && info.m_IsScanedCard == add_info.m_IsScanedCard 
														   && info.m_IsTimeLimited == add_info.m_IsTimeLimited));
		}

		return deck_card_idx;
	}

	/// <summary>
	/// Removes one copy of the dragged deck card. The entry is found by the dragged card's id and
	/// flags. Its first unique is removed, or the whole entry is removed when the dragged stack has
	/// one copy or fewer.
	/// </summary>
	private void RemoveDeckCard(CardSystemInfo remove)
	{
		Debug.Log("<color=#ffff00>remove deck id:" + remove.m_Card.id + "</color>");
		int idx = m_DeckCardList.FindIndex(info => (info.m_Card.id == m_DragBaseCard.m_CardInfo.m_Card.id 
												 && info.m_IsFriendCard == m_DragBaseCard.m_CardInfo.m_IsFriendCard 
												 && info.m_IsScanedCard == m_DragBaseCard.m_CardInfo.m_IsScanedCard 
												 && info.m_IsTimeLimited == m_DragBaseCard.m_CardInfo.m_IsTimeLimited));
		
		if(m_DragBaseCard.m_CardInfo.m_UniqueData.Count <= 1)
		{
			// 丸ごとを除去する
			// 一緒に移動するので再ソートをしない
			m_DeckCardList.RemoveAt(idx);

			m_DeckCardScroll.SetDataNum(m_DeckCardList.Count);
		}
		else
		{
			// 個体ベースを削除する
			m_DeckCardList[idx].m_UniqueData.RemoveAt(0);
		}
	}

	/// <summary>
	/// Returns a copy of the list in which each entry has had ReplaceOldGetCard applied against the
	/// full card list; used only to build the save request.
	/// </summary>
	private List<CardSystemInfo> SortOrderOldCard(List<CardSystemInfo> card_list, List<CardSystemInfo> all_list)
	{
		List<CardSystemInfo> sort_list;
		CardSystemInfo.DeepCopyList(out sort_list, card_list);
		for(int i = 0, imax = sort_list.Count; i < imax; i++)
		{
			// オールリストのランダムUNIQUE_IDを引き継ぎ
			CardSystemInfo.ReplaceOldGetCard(sort_list[i], all_list);
		}

		return sort_list;
	}

	/// <summary>
	/// Arrow button handler. It ignores the press and suppresses its one-shot sound outside UPDATE
	/// or when the row's content is narrower than its viewport. Otherwise it starts the row's own
	/// auto-scroll.
	/// </summary>
	private void AutoScroll(EventButton button, CardScroll scroll, bool right)
	{
		if(GetPhase() != (int)PHASE.UPDATE 
		|| scroll.m_ContentRect.rect.width < scroll.m_MyRect.rect.width)
		{
			button.SetNotPlayOnceSE();
			return;
		}

		if(right)
		{
			scroll.m_CustomScrollRect.StartAutoScrollRight();
		}
		else
		{
			scroll.m_CustomScrollRect.StartAutoScrollLeft();
		}
	}

	/// <summary>
	/// Scrolls a row so item idx sits at the centre, shifted by ofs_x and clamped to the scroll
	/// range. The target is written back through the ref at once, so the caller can aim a card at
	/// the final position while the 0.4 s tween is still running. On completion it releases the
	/// scroll stop and clears the auto-scroll state.
	/// </summary>
	private void SetScrollCenter(
		ref Vector2 target_content_pos, 
		CardScroll scroll, 
		int idx, float ofs_x)
	{
		scroll.m_CustomScrollRect.StartAutoScrollOther();

		target_content_pos = scroll.GetCenterViewContentPos(idx);
		target_content_pos.x += ofs_x;
		target_content_pos.x = scroll.ClampScrollX(target_content_pos.x);

		if(LeanTween.isTweening(scroll.m_ContentRect.gameObject))
		{
			LeanTween.cancel(scroll.m_ContentRect.gameObject);
		}
		LeanTween.move(scroll.m_ContentRect, target_content_pos, 0.4f).setEase(LeanTweenType.easeOutExpo).setOnComplete(()=>{
			scroll.m_CustomScrollRect.SetScrollStop(false);
			scroll.m_CustomScrollRect.ClearAutoScroll();
		});
	}
}
