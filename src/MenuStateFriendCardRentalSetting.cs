/*
 * Runs the menu state in which the player picks the card lent to friends: one rental slot sits
 * above a horizontally scrolling "bag" of owned cards. A card is dragged from the bag onto the
 * slot to set it, or pulled downward out of the slot to clear it. Both drags clone the source card
 * into a floating copy that follows the finger, and every drop rebuilds the bag as all owned cards
 * minus the slot contents, filtered and sorted. UpdateProc runs a phase machine: input handlers
 * act only in UPDATE, panels hold VIEW_DIALOG, and the return button sends the slot contents to
 * the server before fading out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

internal class MenuStateFriendCardRentalSetting : MenuStateBase
{
	[SerializeField]
	private GameObject m_CardListPrefab;

	[SerializeField]
	private GameObject m_RentalCardSettingPrefab;

	[SerializeField]
	private GameObject m_CanvasCardDetailPrefab;

	[SerializeField]
	private GameObject m_CardSearchPrefab;

	[SerializeField]
	private GameObject m_CardSortPrefab;

	[SerializeField]
	private GameObject m_OwnCardNumPrefab;

	[SerializeField]
	private List<Transform> m_LastSiblingTrans;

	[SerializeField]
	private EventButton m_BagArrowBtnLeft;

	[SerializeField]
	private EventButton m_BagArrowBtnRight;

	[SerializeField]
	private Text m_StateNameText;

	[SerializeField]
	private Text m_InfoText;

	[SerializeField]
	private CanvasDummyButton m_CardSearchButton;

	[SerializeField]
	private CanvasDummyButton m_CardSortButton;

	/// <summary>
	/// Number of slots Init creates; each extra slot would sit 250 units further right.
	/// </summary>
	private const int RENTAL_CARD_NUM_MAX = 1;
	/// <summary>
	/// Shared by the menu fades and every card move or scale tween.
	/// </summary>
	private const float CARD_MOVE_TWEEN_TIME = 0.2F;

	private RectTransform m_MyRect;
	private CardScroll m_BagCardScroll;
	private CanvasCardDetail m_CanvasCardDetail;
	private CardItemizeDialog m_CardItemizeDialog;
	private CanvasFollowInput m_CanvasFollowInput;
	private CardSearch m_CardSearch;
	private CardSort m_CardSort;
	private CanvasDialog m_CanvasDialog;
	private bool m_FriendCardConnectFinishe = false;
	private List<CardSystemInfo> m_FriendCardList = null;

	/// <summary>
	/// Pre-drag check for the rental slot: OnBeginDragRentalCard records the start point, and
	/// OnDragRentalCard decides once per gesture whether it becomes a real drag.
	/// </summary>
	private bool m_RentalCardDragCheckFinished;
	private bool m_RentalCardDraged;
	private Vector2 m_RentalCardDragStartPos;

	/// <summary>
	/// Temporary clone that animates the previous slot card sliding down toward the bag when it is
	/// replaced.
	/// </summary>
	private GameObject m_RentalCardDropRoot;
	private Canvas m_RentalCardDropCanvas;

	/// <summary>
	/// True when the current drag started from the rental slot and false when it started from the
	/// bag; CardEndDrag picks its drop rule from it.
	/// </summary>
	private bool m_IsRentalCardDrag = false;
	/// <summary>
	/// Source card of the current drag, the point a cancelled clone flies back to, and the group
	/// used to hide the source when its last copy is dragged away.
	/// </summary>
	private CanvasCardEvent m_DragBaseCard = null;
	private Vector2 m_DragBasePosition = Vector2.zero;
	private CanvasGroup m_DragBaseCanvasGroup = null;

	/// <summary>
	/// Floating clone that follows the finger; it is destroyed at the end of its tween or when the
	/// next drag begins.
	/// </summary>
	private GameObject m_DragCardRoot = null;
	private CanvasCardEvent m_DragCardEvent = null;
	private Canvas m_DragCardCanvas = null;
	private CanvasGroup m_DragCardGroup = null;

	/// <summary>
	/// Owned battle cards without time-limited ones, deep-copied once in Init; each bag list is
	/// derived from this copy.
	/// </summary>
	private List<CardSystemInfo> m_AllCardList;
	/// <summary>
	/// Slot the current rental drag started from, found by matching GameObjects.
	/// </summary>
	private RentalCardSetting m_DragBaseRentalCard = null;
	private List<RentalCardSetting> m_RentalCardSettingList;

	private enum PHASE
	{
		IN,
		UPDATE,
		VIEW_DIALOG,
		CONNECT_RENTAL_SETTING,
		ERROR,
		OUT,
		EXIT
	}

	public MenuStateFriendCardRentalSetting()
	{
	}

	/// <summary>
	/// Needs m_ParentScene to be set; the return button is routed to ProcReturnBtn so leaving
	/// always goes through the save request.
	/// </summary>
	private void Start()
	{
		m_ParentScene.MenuFadeIn(CARD_MOVE_TWEEN_TIME);
		m_ParentScene.SetReturnBtnEnable(false);
		m_ParentScene.SetUserStatusVisible(false);
		m_ParentScene.SetStateChangeButtonVisible(false);

		m_MyRect = GetComponent<RectTransform>();

		Init();
		m_ReturnProc = ProcReturnBtn;
		SetPhase(PHASE.IN);
	}

	protected override void UpdateProc()
	{
		// IN waits for the fade; CONNECT_RENTAL_SETTING, OUT and EXIT do their one-off work only
		// on the frame their phase starts.
		switch ((PHASE)GetPhase())
		{
		case PHASE.IN:
			// Horizontal scrolling stays off from CreateCardScroll until the fade-in finishes.
			if (!m_ParentScene.IsMenuFade())
			{
				m_BagCardScroll.m_CustomScrollRect.horizontal = true;
				SetPhase(PHASE.UPDATE);
			}
			break;

		case PHASE.UPDATE:
			break;

		case PHASE.CONNECT_RENTAL_SETTING:
			// The request is sent only once per entry into this phase. The slot cards are turned
			// into a list, passed through SortOrderOldCard against the grouped owned-card list,
			// and posted. Success changes to FriendTop and fades out. Failure shows the server
			// error, and its OK button returns to UPDATE so the player can press return again to
			// retry.
			if (IsPhaseInit())
			{
				List<CardSystemInfo> rental = RentalCardSetting.CreateCardInfoList(m_RentalCardSettingList);
				List<CardSystemInfo> sortRental = SortOrderOldCard(rental, CardSystemInfo.GetSumEachCardList());
				Dictionary<string, string> param = ConnectRegisterRentalCard.CreateRequest(sortRental);
				new ConnectRegisterRentalCard(
					param,
					(ConnectBase connect, ResponseData response) => {
						if(response.result) {
							ReqChangeState((MenuSceneMain.MenuState.FriendTop));
							StateOut();
						} else {
							m_CanvasDialog.Init(response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
							m_CanvasDialog.Open();
							m_CanvasDialog.SetOnClickProc(() =>
							{
								SetPhase(PHASE.UPDATE);
								m_CanvasDialog.Close(null);
							});
						}
					}
				);
			}
			break;

		case PHASE.OUT:
			// Starts the fade once, then waits for it to end before EXIT sets the finish flag.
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
				SetFinishState(true);
			}
			break;
		}
	}

	/// <summary>
	/// Disables scrolling and UI buttons first so no input reaches the state while it fades out.
	/// </summary>
	public override void StateOut()
	{
		m_BagCardScroll.m_CustomScrollRect.horizontal = false;
		m_ParentScene.SetUIBtnEnable(false);
		SetPhase(PHASE.OUT);
	}

	public override void ProcReturnBtn()
	{
		// Leaving is deferred: OnClickReturn only starts the save request, and the state changes
		// after the server replies.
		OnClickReturn();
	}

	/// <summary>
	/// The detail panel is created on first use and reused; its order 75 draws above the error
	/// dialog (25) and drag clones (50). Closing it returns the phase to UPDATE.
	/// </summary>
	public void OnCardClick(CanvasCard card)
	{
		if ((PHASE)GetPhase() != PHASE.UPDATE)
		{
			return;
		}

		SetPhase(PHASE.VIEW_DIALOG);

		if (m_CanvasCardDetail == null)
		{
			GameObject obj = GameObject.Instantiate(m_CanvasCardDetailPrefab);
			obj.transform.SetParent(transform, false);

			m_CanvasCardDetail = obj.GetComponent<CanvasCardDetail>();
			m_CanvasCardDetail.SetSortingLayerName("GUI");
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
	/// Same flow as OnCardClick, for handlers that pass a CanvasCardEvent.
	/// </summary>
	public void OnCardLongPress(CanvasCardEvent card)
	{
		if ((PHASE)GetPhase() != PHASE.UPDATE)
		{
			return;
		}

		SetPhase(PHASE.VIEW_DIALOG);

		if (m_CanvasCardDetail == null)
		{
			GameObject obj = GameObject.Instantiate(m_CanvasCardDetailPrefab);
			obj.transform.SetParent(transform, false);

			m_CanvasCardDetail = obj.GetComponent<CanvasCardDetail>();
			m_CanvasCardDetail.SetSortingLayerName("GUI");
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

	public void OnClickReturn()
	{
		// Only acts in UPDATE, so repeated presses during a pending request are ignored.
		if ((PHASE)GetPhase() != PHASE.UPDATE)
		{
			return;
		}

		SetPhase(PHASE.CONNECT_RENTAL_SETTING);
	}

	/// <summary>
	/// Ignores inactive cards and empty slots (no unique data). Unlike bag cards, the drag offset
	/// is measured without the half-width shift.
	/// </summary>
	private void RentalCardBeginDrag(CanvasCardEvent card)
	{
		if ((PHASE)GetPhase() != PHASE.UPDATE)
		{
			return;
		}

		if (!card.gameObject.activeSelf || card.m_CardInfo.m_UniqueData.Count <= 0)
		{
			return;
		}

		m_DragBaseRentalCard = m_RentalCardSettingList.Find((RentalCardSetting rental) =>
		{
			return rental.m_CanvasCardEvent.gameObject == card.gameObject;
		});

		m_IsRentalCardDrag = true;
		CardBeginDrag(card, false);
	}

	/// <summary>
	/// Called by the bag scroll when an item drag begins; empty or inactive entries are ignored.
	/// </summary>
	private void BagCardBeginDrag(CanvasCardEvent card)
	{
		if ((PHASE)GetPhase() != PHASE.UPDATE)
		{
			return;
		}

		if (!card.gameObject.activeSelf || card.m_CardInfo.m_UniqueData.Count <= 0)
		{
			return;
		}

		m_IsRentalCardDrag = false;
		CardBeginDrag(card, true);
	}

	/// <summary>
	/// Clears anything left from an earlier drag (hiding group, follow component, running tween and
	/// clone) before building a new clone, so only one floating card exists at a time.
	/// </summary>
	private void CardBeginDrag(CanvasCardEvent card, bool use_card_size = true)
	{
		m_DragBaseCard = card;

		if (m_DragBaseCanvasGroup != null)
		{
			GameObject.Destroy(m_DragBaseCanvasGroup);
			m_DragBaseCanvasGroup = null;
		}

		if (m_CanvasFollowInput != null)
		{
			GameObject.Destroy(m_CanvasFollowInput);
			m_CanvasFollowInput = null;
		}

		if ((m_DragCardRoot != null) && LeanTween.isTweening(m_DragCardRoot))
		{
			LeanTween.cancel(m_DragCardRoot,true);
		}

		if (m_DragCardRoot != null)
		{
			GameObject.Destroy(m_DragCardRoot);
			m_DragCardRoot = null;
		}

		// The clone is centred on its pivot and anchors so that CanvasFollowInput positions it by
		// its middle.
		m_DragCardRoot = GameObject.Instantiate(m_DragBaseCard.gameObject);
		m_DragCardRoot.transform.SetParent(m_MyRect, false);
		m_DragCardEvent = m_DragCardRoot.GetComponent<CanvasCardEvent>();

		RectTransform rectTransform = m_DragCardRoot.GetComponent<RectTransform>();
		rectTransform.pivot = rectTransform.anchorMin = rectTransform.anchorMax = Vector2.one * 0.5F;

		LeanTween.scale(m_DragCardRoot, Vector3.one * GameDefine.TOUCH_SCALE, 0.1F).setEase(LeanTweenType.easeOutExpo);

		m_CanvasFollowInput = m_DragCardRoot.AddComponent<CanvasFollowInput>();
		m_CanvasFollowInput.m_MyRect = rectTransform;
		m_CanvasFollowInput.m_ViewCanvas = m_ParentScene.m_MainCanvas;

		// The offset keeps the card where it was relative to the finger. For bag cards the
		// reference point first moves right by half the card width in world units. For example,
		// width 200 at canvas scale 0.01 adds 1.0.
		Vector2 fingerPos = Input.GetTouch(0).position;
		fingerPos = m_ParentScene.m_MainCanvas.worldCamera.ScreenToWorldPoint(fingerPos);
		Vector2 cardPos = m_DragBaseCard.m_CardRect.position;
		if (use_card_size)
		{
			cardPos.x += m_DragBaseCard.m_CardRect.rect.size.x * 0.5F * m_ParentScene.m_MainCanvasTrans.localScale.x;
		}
		Vector2 offset = cardPos - fingerPos;
		m_CanvasFollowInput.SetOffset(offset);
		m_CanvasFollowInput.Update();

		// Recorded so CardCancelDrag can fly the clone back here.
		m_DragBasePosition = cardPos;

		// Own canvas at order 50 so the clone draws above the lists but below the detail panel.
		m_DragCardCanvas = m_DragCardRoot.AddComponent<Canvas>();
		m_DragCardCanvas.overrideSorting = true;
		m_DragCardCanvas.sortingLayerName = "GUI";
		m_DragCardCanvas.sortingOrder = 50;

		m_DragCardEvent.FindCardDecoration();
		CanvasCardDecoration deco = m_DragCardEvent.GetCardDecoration();
		deco.FindCardDecorationComponent();
		deco.SetLeaderIconVisible(false);
		deco.SetCardNumVisible(false);

		// The source shows one copy fewer while dragging; for example, a stack of 3 shows 2.
		// Dragging the last copy gives 0, so the source is hidden with a zero-alpha group instead.
		int setNum = m_DragBaseCard.m_CardInfo.m_UniqueData.Count - 1;
		if (setNum <= 0)
		{
			m_DragBaseCanvasGroup = m_DragBaseCard.gameObject.AddComponent<CanvasGroup>();
			m_DragBaseCanvasGroup.alpha = 0.0F;
		}
		else
		{
			m_DragBaseCard.GetCardDecoration().SetCardNum(setNum);
		}
	}

	/// <summary>
	/// Reached from the bag scroll's end-drag callback and from OnEndDragRentalCard. Without a
	/// clone there is nothing to drop, so it only logs.
	/// </summary>
	private void CardEndDrag(CanvasCardEvent card)
	{
		if (m_DragCardRoot == null)
		{
			Debug.LogWarning("Failed CardEndDrag !!!!! id:" + (card != null ? card.m_CardInfo.m_Card.id : "null") + " name:" + (card != null ? card.name : "null"));
			return;
		}

		CardScroll srcScroll = null;
		CardScroll dstScroll = null;
		if (m_IsRentalCardDrag)
		{
			srcScroll = m_BagCardScroll;
		}
		else
		{
			dstScroll = m_BagCardScroll;
		}

		// Converts the clone's world position to canvas units, then subtracts half the finger
		// offset. The y part is clamped so a rental drag can only pull the point down and a bag
		// drag can only push it up. For example, a bag offset of (0, -40) gives a correction of
		// (0, -20), raising the point by 20.
		Vector2 dragPoint = m_DragCardRoot.transform.position;
		dragPoint.x /= m_ParentScene.m_MainCanvasTrans.localScale.x;
		dragPoint.y /= m_ParentScene.m_MainCanvasTrans.localScale.y;
		Vector2 dragCorrect = Vector2.zero;
		if (m_CanvasFollowInput != null)
		{
			dragCorrect = m_CanvasFollowInput.GetOffset() * 0.5F;
			if (m_IsRentalCardDrag)
			{
				dragCorrect.y = Mathf.Max(0, dragCorrect.y);
			}
			else
			{
				dragCorrect.y = Mathf.Min(0, dragCorrect.y);
			}
		}
		dragPoint -= dragCorrect;

		bool successDrop = false;
		RentalCardSetting target_rental = null;
		if (m_IsRentalCardDrag)
		{
			// A slot card counts as removed once the point is below y = 0.
			successDrop = (dragPoint.y < 0.0F);
		}
		else
		{
			// A bag card lands in the first slot whose area contains the point.
			foreach (RentalCardSetting rental in m_RentalCardSettingList)
			{
				if (rental.CheckInnerPoint(dragPoint))
				{
					successDrop = true;
					target_rental = rental;
					break;
				}
			}
		}

		if (successDrop)
		{
			if (!m_IsRentalCardDrag)
			{
				// The old slot card is cloned and animated out before the slot is cleared. The
				// slot then gets a copy of the dragged card trimmed to its first unique entry, so
				// dragging a stack of 3 places just one card.
				SetRentalCardDrop(target_rental);
				target_rental.SetCardInfo(null, true);
				CardSystemInfo cardInfo = new CardSystemInfo(m_DragBaseCard.m_CardInfo);
				if (cardInfo.m_UniqueData.Count > 1)
				{
					cardInfo.m_UniqueData.RemoveRange(1, cardInfo.m_UniqueData.Count - 1);
				}
				target_rental.SetCardInfo(cardInfo, false);
			}
			else
			{
				if (m_DragBaseRentalCard.m_CanvasCardEvent.m_CardInfo != null)
				{
					Debug.Log("<color=#ffffff>remove rental id:" + m_DragBaseRentalCard.m_CanvasCardEvent.m_CardInfo.m_Card.id + "</color>");
				}
				// Emptying the slot returns that card to the bag on the rebuild below.
				m_DragBaseRentalCard.SetCardInfo(null, true);
			}

			// The bag is rebuilt because slot contents changed. The scrollbar and arrows show only
			// when the content is wider than the viewport.
			List<CardSystemInfo> bagList = GetBagCardList();
			m_BagCardScroll.SetDataNum(bagList.Count);
			m_BagCardScroll.SetCardList(bagList);
			m_BagCardScroll.ContentSizeStretch(true);
			m_BagCardScroll.RefreshCard();
			bool active = (m_BagCardScroll.m_ContentRect.rect.width > m_BagCardScroll.m_MyRect.rect.width);
			m_BagCardScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(active);
			m_BagArrowBtnLeft.gameObject.SetActive(active);
			m_BagArrowBtnRight.gameObject.SetActive(active);

			DSM.Play("SE", "15_cardmove");

			// The bag rebuild redraws the source card, so the hiding group goes. Removing the
			// follow component stops the clone tracking the finger before it tweens.
			if (m_DragBaseCanvasGroup != null)
			{
				GameObject.Destroy(m_DragBaseCanvasGroup);
				m_DragBaseCanvasGroup = null;
			}

			if (m_CanvasFollowInput != null)
			{
				GameObject.Destroy(m_CanvasFollowInput);
				m_CanvasFollowInput = null;
			}

			if (m_DragCardRoot != null)
			{
				float t = CARD_MOVE_TWEEN_TIME;
				// A bag drop flies the clone onto the slot and refreshes the slot view when it
				// lands. A rental drop shrinks the clone back to normal size, then removes it.
				if (!m_IsRentalCardDrag)
				{
					Vector2 target = target_rental.m_CanvasCardEvent.m_CardRect.position;

					LeanTween.move(m_DragCardRoot, target, t)
						.setEase(LeanTweenType.easeInOutExpo)
						.setOnComplete(() =>
					{
						target_rental.CardViewUpdate();
						GameObject.Destroy(m_DragCardRoot);
						m_DragCardRoot = null;
					});
				}
				else
				{
					LeanTween.scale(m_DragCardRoot, Vector3.one, t).setEase(LeanTweenType.easeOutExpo)
						.setOnComplete(() => {
							GameObject.Destroy(m_DragCardRoot);
							m_DragCardRoot = null;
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
	/// Returns the source card to its full count, unhides it, stops any tween on the clone, and
	/// flies the clone back to where the drag began before destroying it.
	/// </summary>
	private void CardCancelDrag()
	{
		DSM.Play("SE", "14_cancel");

		if (m_DragBaseCard != null)
		{
			m_DragBaseCard.GetCardDecoration().SetCardNum(m_DragBaseCard.m_CardInfo.m_UniqueData.Count);
		}
		else
		{
			Debug.LogWarning("CardCancelDrag DragBaseCard is null");
		}

		if (m_DragBaseCanvasGroup != null)
		{
			GameObject.Destroy(m_DragBaseCanvasGroup);
			m_DragBaseCanvasGroup = null;
		}

		if (m_CanvasFollowInput != null)
		{
			GameObject.Destroy(m_CanvasFollowInput);
			m_CanvasFollowInput = null;
		}

		if (m_DragCardRoot != null)
		{
			if (LeanTween.isTweening(m_DragCardRoot))
			{
				LeanTween.cancel(m_DragCardRoot);
			}

			LeanTween.move(m_DragCardRoot, m_DragBasePosition, CARD_MOVE_TWEEN_TIME).setEase(LeanTweenType.easeOutExpo)
				.setOnComplete(() => {
					GameObject.Destroy(m_DragCardRoot);
					m_DragCardRoot = null;
				});
		}
	}

	private void SetRentalCardDrop(RentalCardSetting rental)
	{
		// Does nothing when the slot's card object is inactive.
		if (!rental.m_CanvasCardEvent.gameObject.activeSelf)
		{
			return;
		}

		if (m_RentalCardDropCanvas != null)
		{
			GameObject.Destroy(m_RentalCardDropCanvas);
			m_RentalCardDropCanvas = null;
		}

		// Only one outgoing clone exists; a previous one is stopped and destroyed first.
		if (m_RentalCardDropRoot != null)
		{
			if (LeanTween.isTweening(m_RentalCardDropRoot))
			{
				LeanTween.cancel(m_RentalCardDropRoot);
			}
			GameObject.Destroy(m_RentalCardDropRoot);
			m_RentalCardDropRoot = null;
		}

		m_RentalCardDropRoot = GameObject.Instantiate(rental.m_CanvasCardEvent.gameObject);
		m_RentalCardDropRoot.transform.SetParent(m_MyRect, false);
		m_RentalCardDropRoot.transform.position = rental.m_CanvasCardEvent.m_CardRect.position;
		// Moves straight down from the slot to the bag row's height, keeping x.
		Vector2 target = new Vector2(m_RentalCardDropRoot.transform.position.x, m_BagCardScroll.m_MyRect.position.y);
		LeanTween.move(m_RentalCardDropRoot, target, CARD_MOVE_TWEEN_TIME).setEase(LeanTweenType.easeOutExpo)
			.setOnComplete(() => {
				GameObject.Destroy(m_RentalCardDropRoot);
				m_RentalCardDropRoot = null;
			});

		// Drawn on its own order-50 canvas with the count hidden, like the drag clone.
		m_RentalCardDropCanvas = m_RentalCardDropRoot.AddComponent<Canvas>();
		m_RentalCardDropCanvas.overrideSorting = true;
		m_RentalCardDropCanvas.sortingLayerName = "GUI";
		m_RentalCardDropCanvas.sortingOrder = 50;

		CanvasCardEvent cardEvent = m_RentalCardDropRoot.GetComponent<CanvasCardEvent>();
		cardEvent.FindCardDecoration();
		cardEvent.GetCardDecoration().FindCardDecorationComponent();
		cardEvent.GetCardDecoration().SetCardNumVisible(false);
	}

	/// <summary>
	/// Only records the start point in virtual screen units and resets the check; no drag begins
	/// yet.
	/// </summary>
	private void OnBeginDragRentalCard(CanvasCardEvent card)
	{
		m_RentalCardDragStartPos = Input.GetTouch(0).position;
		m_RentalCardDragStartPos = CPositionConvert.ConvertRealToVirtualScreen(m_RentalCardDragStartPos);
		m_RentalCardDragCheckFinished = false;
		m_RentalCardDraged = false;
	}

	private void OnEndDragRentalCard(CanvasCardEvent card)
	{
		// Ends a drag only if OnDragRentalCard started one; taps and rejected gestures are
		// ignored.
		if (m_RentalCardDraged)
		{
			CardEndDrag(card);
		}
	}

	private void OnDragRentalCard(CanvasCardEvent card)
	{
		if ((PHASE)GetPhase() != PHASE.UPDATE)
		{
			return;
		}
		Vector2 touchPos = Vector2.zero;
		touchPos = Input.GetTouch(0).position;
		touchPos = CPositionConvert.ConvertRealToVirtualScreen(touchPos);
		if (!m_RentalCardDragCheckFinished)
		{
			// Decided once per gesture, after the finger moves at least sqrt(200), about 14.1
			// virtual units. A move of (0, -20) gives 400 and 0 degrees from straight down, so the
			// drag starts. A move of (20, 0) is 90 degrees off, so the check ends without a drag
			// until the next begin.
			Vector2 diff = touchPos - m_RentalCardDragStartPos;

			m_RentalCardDragCheckFinished = diff.sqrMagnitude >= 200.0F;
			if (m_RentalCardDragCheckFinished)
			{
				// 移動方向が限定角度範囲内の場合のみ
				float angle = Vector2.Angle(new Vector2(0.0F, -1.0F), diff);
				if (Mathf.Abs(angle) < 60.0F)
				{
					card.SetInputMove();

					// BeginDrag
					m_IsRentalCardDrag = true;
					m_RentalCardDraged = true;
					RentalCardBeginDrag(card);
				}
			}
		}
	}

	public void OnClickCardSearchButton()
	{
		if ((PHASE)GetPhase() != PHASE.UPDATE)
		{
			return;
		}

		SetPhase(PHASE.VIEW_DIALOG);

		// Created on first use, with its targets set to the grouped owned-card list once at
		// creation.
		if (m_CardSearch == null)
		{
			GameObject obj = GameObject.Instantiate(m_CardSearchPrefab);
			obj.transform.SetParent(transform,false);
			m_CardSearch = obj.GetComponent<CardSearch>();

			//リアル生成消滅を利用して検索対象を絞る為、
			//ここで代入してしまう
			List<CardSystemInfo> cardSumList = CardSystemInfo.GetSumEachCardList();
			m_CardSearch.SetSearchTargets(cardSumList);

			m_CardSearch.Init();
			m_CardSearch.SetOnClickSearchButton(OnCardSearch);
		}
		m_CardSearch.Open(null);
	}

	/// <summary>
	/// カードの検索が確定した時
	/// </summary>
	private void OnCardSearch()
	{
		// Applies the confirmed search by rebuilding the bag, then closes the panel and returns to
		// UPDATE.
		List<CardSystemInfo> cardList = GetBagCardList();
		m_BagCardScroll.SetDataNum(cardList.Count);
		m_BagCardScroll.SetCardList(cardList);
		m_BagCardScroll.ContentSizeStretch(false);
		m_BagCardScroll.RefreshCard();
		bool active = (m_BagCardScroll.m_ContentRect.rect.width > m_BagCardScroll.m_MyRect.rect.width);
		m_BagCardScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(active);
		m_BagArrowBtnLeft.gameObject.SetActive(active);
		m_BagArrowBtnRight.gameObject.SetActive(active);
		m_CardSearch.Close(() =>
		{
			SetPhase(PHASE.UPDATE);
		});
	}

	public void OnClickCardSortButton()
	{
		if ((PHASE)GetPhase() != PHASE.UPDATE)
		{
			return;
		}

		SetPhase(PHASE.VIEW_DIALOG);

		// The sort panel already exists from Init, so it only needs opening.
		m_CardSort.Open(null);
	}

	private void OnCardSort()
	{
		// Applies the chosen order by rebuilding the bag, then closes the panel and returns to
		// UPDATE.
		List<CardSystemInfo> cardList = GetBagCardList();
		m_BagCardScroll.SetDataNum(cardList.Count);
		m_BagCardScroll.SetCardList(cardList);
		m_BagCardScroll.ContentSizeStretch(false);
		m_BagCardScroll.RefreshCard();
		bool active = (m_BagCardScroll.m_ContentRect.rect.width > m_BagCardScroll.m_MyRect.rect.width);
		m_BagCardScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(active);
		m_BagArrowBtnLeft.gameObject.SetActive(active);
		m_BagArrowBtnRight.gameObject.SetActive(active);
		m_CardSort.Close(() =>
		{
			SetPhase(PHASE.UPDATE);
		});
	}

	private void Init()
	{
		// Order matters here: the sort panel and the slots must exist before CreateCardScroll,
		// because GetBagCardList reads the sort order and subtracts the slot cards.
		GameObject dialogObj = GameObject.Instantiate(m_ParentScene.m_CanvasDialogPrefab);
		dialogObj.transform.SetParent(transform, false);
		m_CanvasDialog = dialogObj.GetComponent<CanvasDialog>();
		m_CanvasDialog.SetSortingLayer("GUI");
		m_CanvasDialog.SetOrderInLayer(25);
		m_CanvasDialog.AddFade();

		GameObject cardSortObj = GameObject.Instantiate(m_CardSortPrefab);
		cardSortObj.transform.SetParent(transform, false);
		m_CardSort = cardSortObj.GetComponent<CardSort>();
		m_CardSort.Init();
		m_CardSort.SetSortType(CardSort.SORT_BUTTON.LEVEL_ASC);
		m_CardSort.SetOnClickSortButton(OnCardSort);

		// Time-limited cards are dropped so they never appear in the bag and cannot be lent.
		CardSystemInfo.DeepCopyList(out m_AllCardList, CardSystemInfo.GetSumEachBattleCardList());
		m_AllCardList = m_AllCardList.FindAll((CardSystemInfo _card) => {return !_card.m_IsTimeLimited;});

		GameObject ownCardNumObj = GameObject.Instantiate(m_OwnCardNumPrefab);
		ownCardNumObj.transform.SetParent(transform, false);
		OwnCardNum ownCardNum = ownCardNumObj.GetComponent<OwnCardNum>();
		ownCardNum.SetOwnNum(UserCardDataManager.GetNumHasCard(), false);	// GetNumHasCard は、期間限定カードも数に含んでいます


		//--- ここから貸し出しカード選択系処理
		//--- --- ここから貸し出しカード枠作成
		List<CardSystemInfo> rentalList = CardSystemInfo.FindRendCardList();
		m_RentalCardSettingList = new List<RentalCardSetting>();
		float localPosX = 0 - 0;
		for (int i = 0, end = RENTAL_CARD_NUM_MAX; i < end; ++i)
		{
			GameObject obj = GameObject.Instantiate(m_RentalCardSettingPrefab);
			RentalCardSetting rental = obj.GetComponent<RentalCardSetting>();
			rental.m_Rect.SetParent(transform, false);
			// Slots are 250 units apart on x at a height of 100.
			rental.m_Rect.anchoredPosition = new Vector2(localPosX + i * 250.0F, 100.0F);
			rental.m_CanvasCardEvent.SetLongPressEnable(false);
			rental.m_CanvasCardEvent.SetPointerClickProc(OnCardClick);
			rental.m_CanvasCardEvent.SetBeginDragProc(OnBeginDragRentalCard);
			rental.m_CanvasCardEvent.SetEndDragProc(OnEndDragRentalCard);
			rental.m_CanvasCardEvent.SetDragProc(OnDragRentalCard);

			// セーブデータを元にデフォルト表示
			if (rentalList != null && i < rentalList.Count)
			{
				rental.SetCardInfo(new CardSystemInfo(rentalList[i]), true);
			}
			else
			{
				rental.SetCardInfo(null, true);
			}

			m_RentalCardSettingList.Add(rental);
		}
		//--- --- ここまで貸し出しカード枠作成

		//--- --- ここから貸し出しカード枠にセットできるカードリスト枠作成
		CreateCardScroll();
		//--- --- ここまで貸し出しカード枠にセットできるカードリスト枠作成
		//--- ここまで貸し出しカード選択系処理

		if (m_LastSiblingTrans != null && m_LastSiblingTrans.Count > 0)
		{
			// Each transform is moved last in list order, so the final entry draws on top of the
			// panels created above.
			foreach (var trans in m_LastSiblingTrans)
			{
				trans.SetAsLastSibling();
			}
		}

		m_CardSearchButton.m_CanvasButton.SetTextFromStringTable("card_search", true);
		m_CardSortButton.m_CanvasButton.SetTextFromStringTable("card_sort", true);

		m_InfoText.text = StringTable.Instance.GetText("menu_friend_card_rental_info");
		m_StateNameText.text = StringTable.Instance.GetText("menu_card_rental_setting_state_name");
	}

	private void CreateCardScroll()
	{
		// Bag items drag upward within CardScroll.DRAG_CHECK_EULER_HALF. Begin drag goes to
		// BagCardBeginDrag, end drag to CardEndDrag, and click to the detail panel.
		GameObject cardScrollObj = GameObject.Instantiate(m_CardListPrefab);
		CardScroll cardScroll = cardScrollObj.GetComponent<CardScroll>();
		m_BagCardScroll = cardScroll;
		m_BagCardScroll.m_MyRect.anchoredPosition3D = new Vector3(0.0F, -134.0F, -5.0F);		// デザインResのオリジナル座標値
		CanvasCard.SIZE_TYPE cardSize = CanvasCard.SIZE_TYPE.LIST_DOUBLE;

		Vector2 dragVec = Vector2.up;
		List<CardSystemInfo> cardList = GetBagCardList();
		UnityAction<CanvasCardEvent> selectObjectProc = BagCardBeginDrag;

		//左矢印をクリックしたら、左にスクロールする処理
		UnityAction leftBtnProc = () =>
		{
			// Arrow scrolling goes through AutoScroll, so it works only in UPDATE and when content
			// overflows.
			AutoScroll(m_BagCardScroll, false);
		};
		m_BagArrowBtnLeft.SetPointerClickProc(leftBtnProc);

		//右矢印をクリックしたら、右にスクロールする処理
		UnityAction rightBtnProc = () =>
		{
			AutoScroll(m_BagCardScroll, true);
		};
		m_BagArrowBtnRight.SetPointerClickProc(rightBtnProc);

		cardScrollObj.transform.SetParent(transform, false);
		cardScroll.SetItemDragEnable(true);
		cardScroll.SetItemDragVec(dragVec, CardScroll.DRAG_CHECK_EULER_HALF);
		cardScroll.SetLongPressEnable(false);
		cardScroll.Init(cardList.Count, cardSize);
		cardScroll.SetBeginDragProc(selectObjectProc);
		cardScroll.SetEndDragProc(CardEndDrag);
		cardScroll.SetClickProc(OnCardClick);
		cardScroll.SetCardList(cardList);
		cardScroll.RefreshCard();
		bool active = (cardScroll.m_ContentRect.rect.width > cardScroll.m_MyRect.rect.width);
		cardScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(active);
		m_BagArrowBtnLeft.gameObject.SetActive(active);

		m_BagArrowBtnRight.gameObject.SetActive(active);
		// After the rebuild, content returns to x 0 with the old y and zero velocity, and
		// horizontal scrolling stays off until the IN phase finishes.
		Vector2 prePos = cardScroll.m_CustomScrollRect.content.anchoredPosition;
		cardScroll.m_CustomScrollRect.Rebuild(CanvasUpdate.PostLayout);
		cardScroll.m_CustomScrollRect.content.anchoredPosition = new Vector2(0.0F, prePos.y);
		cardScroll.m_CustomScrollRect.velocity = Vector2.zero;
		cardScroll.m_CustomScrollRect.horizontal = false;
}

	private List<CardSystemInfo> GetBagCardList()
	{
		List<CardSystemInfo> bagList;
		// Each call builds a new list from a copy of the owned cards. It removes the slot cards,
		// applies search conditions once the search panel exists, groups by card type and sorts by
		// the sort panel's order.
		CardSystemInfo.DeepCopyList(out bagList, m_AllCardList);
		int debugListCount = bagList.Count;
		List<CardSystemInfo> rentalList = RentalCardSetting.CreateCardInfoList(m_RentalCardSettingList);
		CardSystemInfo.RemoveCard(ref bagList, rentalList);

		if (m_CardSearch != null)
		{
			CardSearch.SearchCondtions(ref bagList, m_CardSearch.GetSearchConditions());
		}

		bagList = CardSystemInfo.GetSumEachType(bagList);
		CardSystemInfo.CardSort(ref bagList, m_CardSort.GetSortCompareList());

		return bagList;
	}

	/// <summary>
	/// 所持数マスターのカードリストと比較して、ゲットしていない場合はマスター内のカードリストのカードで上書きする
	/// 上書きした場合、scene_start_idなどがズレる為、それが修正されたカード情報リストを返す
	/// </summary>
	private List<CardSystemInfo> SortOrderOldCard(List<CardSystemInfo> card_list, List<CardSystemInfo> all_list)
	{
		List<CardSystemInfo> sortList;
		// Works on a deep copy so the slot's own card data is left unchanged; each entry is passed
		// to ReplaceOldGetCard with all_list.
		CardSystemInfo.DeepCopyList(out sortList, card_list);
		for (int i = 0, end = sortList.Count; i < end; ++i)
		{
			CardSystemInfo.ReplaceOldGetCard(sortList[i], all_list);
		}

		return sortList;
	}

	private void AutoScroll(CardScroll scroll, bool right)
	{
		// Ignored outside UPDATE and when the content is narrower than the viewport.
		if ((PHASE)GetPhase() != PHASE.UPDATE)
		{
			return;
		}

		if (scroll.m_ContentRect.rect.width < scroll.m_MyRect.rect.width)
		{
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
}
