/*
 * Drives a friend-challenge menu screen as a phase machine that UpdateProc advances once per frame
 * through the PHASE values. A login-wait phase is timed out after 60 seconds. Next, a friend-list
 * request rebuilds the parent scene's m_FriendList dictionary. The screen then shows either an
 * empty-list prompt or a horizontally scrolling friend list. Tapping a name opens a confirmation,
 * writes the battle set-up onto the parent scene and requests the deck-select state; a rental-card
 * panel and a friend-delete request report back through m_DialogMessage and the DIALOG phase.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LitJson;

public class MenuStateChallengeList : MenuStateBase
{
	[SerializeField]
	private GameObject  m_ScrollContentObj;
	[SerializeField]
	private GameObject  m_FriendListPrefab;
	[SerializeField]
	private GameObject  m_CanvasCardDetailPrefab;
	[SerializeField]
	private GameObject	m_CanvasRentalCardPrefab;
	[SerializeField]
	private EventButton	m_ArrowBtnLeft;
	[SerializeField]
	private EventButton	m_ArrowBtnRight;
	[SerializeField]
	private UnityEngine.UI.Text	m_NullFriendText;
	[SerializeField]
	private Font	m_NameFont;

	/// <summary>
	/// Rebuilt by CreateScroll and null until a list with at least one friend has been built, so
	/// every use is null-checked except AutoScroll, which only runs in UPDATE.
	/// </summary>
	private FrienedScroll	m_FriendScroll		= null;
	/// <summary>
	/// Created on the first rental-card tap and reused afterwards.
	/// </summary>
	private CanvasCardDetail	m_CanvasCardDetail	= null;
	/// <summary>
	/// Created on the first successful rental-card response and reused, so its click handlers are
	/// registered only once.
	/// </summary>
	private CanvasFriendRentalCard	m_CanvasRentalCard	= null;

	/// <summary>
	/// Time.time of the last periodic tick in UPDATE; a tick at 25.0s stores 25.0, and the next
	/// fires once Time.time passes 35.0.
	/// </summary>
	private float m_UpdateInfoTime;
	private const float UPDATE_INFO_TIME = 10f; // 10秒毎

	/// <summary>
	/// GetPhase returns an int, so every case below casts these values to int for comparison.
	/// </summary>
	enum PHASE
	{
		PUN_LOG_IN = 0,
		PUN_LOG_IN_WAIT,
		PUN_LOG_IN_SUCCESS,
		PUN_LOG_IN_FAILED,

		PUN_SET_FRIEND,
		PUN_SET_FRIEND_WAIT,

		CONNECT_GET_FRIEND,
		CONNECT_GET_RENTALCARD,
		EMPTY,
		IN,
		UPDATE,
		FRIEND_DISP,
		DIALOG,
		OUT,
		EXIT,
	}

	private string m_ConnectErrorMessage = string.Empty;

	/// <summary>
	/// Set by each path before it enters DIALOG, which reads it when the phase starts;
	/// OnNameButtonPress also uses it for its confirmation text.
	/// </summary>
	private string	m_DialogMessage	= null;
	/// <summary>
	/// Friend id used by CONNECT_GET_RENTALCARD both for the request and to look up the user name,
	/// so it must be a key of m_FriendList or the dictionary indexer throws.
	/// </summary>
	private string	m_OpenFriend	= null;
	private string	m_SelectFriendName	= null;
	private const float	TIMEOUT_TIME = 60f;
	/// <summary>
	/// Seconds spent in PUN_LOG_IN_WAIT, built up from Time.deltaTime and compared with
	/// TIMEOUT_TIME.
	/// </summary>
	private float	m_TimeoutCnt;

	/// <summary>
	/// Only the EMPTY phase uses this shared dialog; the other dialogs are created per use and
	/// destroyed after closing.
	/// </summary>
	CanvasDialog	m_CanvasDialog;

	private void Start()
	{
		transform.localScale = new Vector3(1, 1, 1);
		m_ParentScene.SetReturnBtnEnable(true);
		m_ParentScene.SetUserStatusVisible(true);

		m_ArrowBtnLeft.SetPointerClickProc(() => { AutoScroll(m_ArrowBtnLeft, false); });
		m_ArrowBtnRight.SetPointerClickProc(() => { AutoScroll(m_ArrowBtnRight, true); });

		// The arrows stay hidden until CreateScroll decides from the friend count whether they are
		// needed.
		m_ArrowBtnLeft.gameObject.SetActive(false);
		m_ArrowBtnRight.gameObject.SetActive(false);

		GameObject obj;
		obj = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
		obj.transform.SetParent(transform, false);
		m_CanvasDialog = obj.GetComponent<CanvasDialog>();
		m_CanvasDialog.SetSortingLayer("Top");
		m_CanvasDialog.SetOrderInLayer(GameDefine.SORT_ORDER_SYSTEM);

		// Starts the periodic UPDATE timer from the moment the state starts, not from the moment
		// the list appears.
		m_UpdateInfoTime = Time.time;
	}

	protected override void UpdateProc()
	{
		switch (GetPhase())
		{
		case (int)PHASE.PUN_LOG_IN:
			ConnectingIcon.Disp(0, "Top", 500);

			m_TimeoutCnt = 0;
			SetPhase(PHASE.PUN_LOG_IN_WAIT);
			break;
		// At 60 fps the counter reaches 60 seconds after about 3600 frames and then switches to
		// the failure dialog with the timeout text.
		case (int)PHASE.PUN_LOG_IN_WAIT:
			if (m_TimeoutCnt >= TIMEOUT_TIME)
			{
				m_ConnectErrorMessage = StringTable.Instance.GetText("PUN_ERRSTR_TIMEOUT");
				SetPhase(PHASE.PUN_LOG_IN_FAILED);
			}
			else
			{
				m_TimeoutCnt += Time.deltaTime;
			}
			break;
		case (int)PHASE.PUN_LOG_IN_SUCCESS:
			SetPhase(PHASE.PUN_SET_FRIEND);
			break;

		case (int)PHASE.PUN_LOG_IN_FAILED:
			// The failure dialog is built once; its OK button returns to BattleFriend, finishes
			// this state and destroys the dialog after its close animation.
			if (IsPhaseInit())
			{
				ConnectingIcon.HideForce();
				var obj = Instantiate (m_ParentScene.m_CanvasDialogPrefab);
				obj.transform.SetParent(transform, false);
				var canvas_dialog = obj.GetComponent<CanvasDialog>();
				canvas_dialog.SetSortingLayer("Top");
				canvas_dialog.SetOrderInLayer(301);
				canvas_dialog.Init(m_ConnectErrorMessage, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
				canvas_dialog.AddFade();
				canvas_dialog.Open();
				canvas_dialog.SetOnClickProc(() => {
					ReqChangeState(MenuSceneMain.MenuState.BattleFriend);
					SetFinishState(true);
					canvas_dialog.Close(()=>{
						Destroy(canvas_dialog.gameObject);
					});
				});
			}
			break;
		// Friend取得
		case (int)PHASE.PUN_SET_FRIEND:
			// The request completes in a callback, so the phase moves to PUN_SET_FRIEND_WAIT
			// straight away to keep the request from being sent again on the next frame.
			new ConnectGetFriendList(
				(ConnectBase connect, ResponseData response) => {
					if (response.result)
					{
						JsonData jsonData = response.data.ToObject();
						JsonData res;

						// If the data is empty or has no FriendListData field, m_FriendList is
						// left as it was and the success path still continues.
						if ((jsonData != null) && (jsonData.GetJsonType () != JsonType.None)) {
							if((res = jsonData.GetField("FriendListData")) != null) {
								List<string> friendList = new List<string>();
								// The dictionary is replaced on each success; a friend id that
								// repeats in the response makes Add throw.
								m_ParentScene.m_FriendList = new Dictionary<string, FriendListInfo>();
								for (int i=0;i<res.Count;i++)
								{
									Debug.Log("CommonData:" + res.ToJson());
									FriendListInfo friendListInfo = FriendListInfo.ParseJson(res[i]);
									m_ParentScene.m_FriendList.Add(friendListInfo.m_Id, friendListInfo);
									friendList.Add(friendListInfo.m_Id);
								}
							}
						}

						ConnectingIcon.Hide();
						// CONNECT_GET_FRIEND then picks IN or EMPTY from the friend count.
						SetPhase(PHASE.CONNECT_GET_FRIEND);
					}
					else
					{
						ConnectingIcon.HideForce();
						string message = response.error;
						var obj = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
						obj.transform.SetParent(transform, false);
						var canvas_dialog = obj.GetComponent<CanvasDialog>();
						canvas_dialog.SetSortingLayer("GUI");
						canvas_dialog.SetOrderInLayer(25);
						canvas_dialog.Init(message, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
						canvas_dialog.AddFade();
						canvas_dialog.Open();
						canvas_dialog.SetOnClickProc(() => {
							ReqChangeState(MenuSceneMain.MenuState.BattleFriend);
							SetFinishState(true);
							canvas_dialog.Close(()=>{Destroy(canvas_dialog.gameObject);});
						});
					}
				});
			SetPhase(PHASE.PUN_SET_FRIEND_WAIT);
			break;
		// Friend取得待ち
		case (int)PHASE.PUN_SET_FRIEND_WAIT:
			// Does nothing; only the request callback moves the phase on.
			break;

		case (int)PHASE.CONNECT_GET_FRIEND:
			if(IsPhaseInit())
			{
				SetPhase(m_ParentScene.m_FriendList.Count > 0 ? PHASE.IN : PHASE.EMPTY);
			}
			break;
		case (int)PHASE.EMPTY:
			if(IsPhaseInit ())
			{
				m_CanvasDialog.Init(StringTable.Instance.GetText("menu_challenge_empty"), CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM);
				m_CanvasDialog.AddFade();
				m_CanvasDialog.Open();
				// Yes restarts the whole sequence from PUN_LOG_IN; No requests BattleFriend and
				// slides this state out through StateOut.
				m_CanvasDialog.SetOnClickProc((bool is_yes) => {
					if(is_yes)
					{
						SetPhase(PHASE.PUN_LOG_IN);
					}
					else
					{
						//マルチのトップ に戻る
						ReqChangeState(MenuSceneMain.MenuState.BattleFriend);
						StateOut();
					}
					m_CanvasDialog.Close(null);
				});
				m_ArrowBtnLeft.gameObject.SetActive(false);
				m_ArrowBtnRight.gameObject.SetActive(false);
			}
			break;

		case (int)PHASE.IN:
			if (IsPhaseInit())
			{
				m_NullFriendText.text = StringTable.Instance.GetText("menu_challenge_empty");
				// CreateScroll leaves horizontal scrolling off, and it stays off until the
				// slide-in has finished.
				CreateScroll();

				SlideIn(null, false);
			}
			// Once m_IsSlide clears, scrolling and the parent's UI buttons are enabled and the
			// screen settles in UPDATE.
			if (!m_IsSlide)
			{
				if (m_FriendScroll != null)
				{
					m_FriendScroll.m_CustomScrollRect.horizontal = true;;
				}
				m_ParentScene.SetUIBtnEnable(true);
				SetPhase(PHASE.UPDATE);
			}
			break;

		case (int)PHASE.CONNECT_GET_RENTALCARD:
			if (IsPhaseInit())
			{
				new ConnectGetRentalCard(m_OpenFriend,
					(ConnectBase connect, ResponseData response) => {
						if (response.result)
						{
							JsonData jsonData = response.data.ToObject();
							JsonData res;

							// Collects card ids into a comma-separated string such as "12,40". The
							// comma goes in before card_id is checked, so entries 12, missing, 40
							// give "12,,40", and a missing first entry adds nothing.
							string idList = string.Empty;

							if ((jsonData != null) && (jsonData.GetJsonType () != JsonType.None)) {
								Debug.Log("RentalCardListData:" + jsonData.ToJson());
								if((res = jsonData.GetField("RentalCardListData")) != null) {
									for (int i=0;i<res.Count;i++)
									{
										if (idList != string.Empty)
										{
											idList += ",";
										}
										JsonData cardId = res[i].GetField("card_id");
										if (cardId != null)
										{
											idList += cardId.ToString();
										}
									}
								}
							}

							// Built only once. The second SetOnClickProc takes a string, so it
							// registers the delete handler next to the close handler.
							if (m_CanvasRentalCard == null)
							{
								var obj = Instantiate(m_CanvasRentalCardPrefab);
								obj.transform.SetParent(transform, false);
								m_CanvasRentalCard = obj.GetComponent<CanvasFriendRentalCard>();
								m_CanvasRentalCard.SetSortingLayerName("GUI");
								m_CanvasRentalCard.SetOrderInLayer(75);
								m_CanvasRentalCard.SetOnClickProc(() => {
									m_CanvasRentalCard.Close(null);
								});
								m_CanvasRentalCard.SetCardClickProc(OnRentalCardPress);
								m_CanvasRentalCard.SetOnClickProc(
									(string friendName) =>
									{
										FriendDeleateButtonPress(friendName);
									}
								);
							}
							m_CanvasRentalCard.SetMessageText(StringTable.Instance.GetFormat("menu_friend_list_rental", m_ParentScene.m_FriendList[m_OpenFriend].m_UserName));
							m_CanvasRentalCard.SetCardID(idList, m_OpenFriend);
							m_CanvasRentalCard.Open();

							SetPhase(PHASE.UPDATE);
						}
						else
						{
							m_DialogMessage = response.error;
							SetPhase(PHASE.DIALOG);
						}
					});
			}
			break;

		case (int)PHASE.UPDATE:
			// Horizontal scrolling is switched back on when UPDATE is entered, because other
			// phases and StateOut may have turned it off.
			if ((IsPhaseInit ()) && (m_FriendScroll != null)) {
				m_FriendScroll.m_CustomScrollRect.horizontal = true;;
			}

			// The periodic tick needs at least one friend and more than UPDATE_INFO_TIME seconds
			// since the last tick; for now it only logs.
			if (m_ParentScene.m_FriendList.Count > 0 && (Time.time - m_UpdateInfoTime > UPDATE_INFO_TIME)) {
				m_UpdateInfoTime = Time.time;

				Debug.Log ("friendinfo update-----------------------------");
			}
			break;
		case (int)PHASE.FRIEND_DISP:
			// Placeholder phase while a friend's confirmation dialog is open, so name taps and
			// arrow buttons are ignored.
			break;

		case (int)PHASE.DIALOG:
			// Generic OK dialog for m_DialogMessage; closing it always returns to UPDATE.
			if (IsPhaseInit())
			{
				var obj = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
				obj.transform.SetParent(transform, false);
				var canvas_dialog = obj.GetComponent<CanvasDialog>();
				canvas_dialog.SetSortingLayer("GUI");
				canvas_dialog.SetOrderInLayer(25);
				canvas_dialog.Init(m_DialogMessage, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
				canvas_dialog.AddFade();
				canvas_dialog.Open();
				canvas_dialog.SetOnClickProc((bool isYes) => {
					SetPhase(PHASE.UPDATE);
					canvas_dialog.Close(()=>{Destroy(canvas_dialog.gameObject);});
				});
			}
			break;
		case (int)PHASE.OUT:
			if (IsPhaseInit())
			{
				// Once the slide-out finishes, EXIT marks the state as finished.
				SlideOut(null);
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

	/// <summary>
	/// ステートアウト
	/// </summary>
	public override void StateOut()
	{
		// Scrolling and the parent's UI buttons are locked before OUT starts the slide-out, so no
		// input arrives during the transition.
		if (m_FriendScroll != null) {
			m_FriendScroll.m_CustomScrollRect.horizontal = false;
		}

		m_ParentScene.SetUIBtnEnable(false);
		SetPhase(PHASE.OUT);
	}

	public override void ProcReturnBtn()
	{
		// Only PUN_LOG_IN_WAIT and UPDATE respond to the return button; in every other phase it is
		// ignored. It clears the challenge target and the battle flag on the parent scene.
		switch (GetPhase())
		{
		case (int)PHASE.PUN_LOG_IN_WAIT:
		case (int)PHASE.UPDATE:
			m_ParentScene.m_ChalengFriendId = null;
			ReqChangeState(MenuSceneMain.MenuState.BattleFriend);
			StateOut();
			m_ParentScene.m_isBattle = false;
			break;
		}
	}

	private void CreateScroll()
	{
		// Destroys any earlier list so that a rebuild after a delete does not stack two scroll
		// views.
		if (m_FriendScroll != null)
		{
			Destroy(m_FriendScroll.gameObject);
		}

		if (m_ParentScene.m_FriendList.Count > 0)
		{
			var FriendListInst = Instantiate(m_FriendListPrefab);
			// SetParent with worldPositionStays false keeps this local position, so the list sits
			// 25 units above the parent's origin.
			FriendListInst.transform.localPosition = new Vector3(0f, 25f);
			FriendListInst.transform.SetParent(transform, false);
			// As first sibling, the list is drawn behind this state's other UI elements.
			FriendListInst.transform.SetAsFirstSibling();
			m_FriendScroll = FriendListInst.GetComponent<FrienedScroll>();

			m_FriendScroll.Init(m_ParentScene.m_FriendList.Count, CanvasCard.SIZE_TYPE.LIST_SINGLE);
			m_FriendScroll.SetNameButtonPressProc(OnNameButtonPress);

			m_FriendScroll.SetFriendInfoList(new List<FriendListInfo>(m_ParentScene.m_FriendList.Values));
			m_FriendScroll.RefreshFriend(false);

			// After the layout rebuild the content keeps its vertical offset but its x is reset to
			// 0, so the list starts at the left edge; zero velocity stops any leftover momentum.
			Vector3 pos = m_FriendScroll.m_CustomScrollRect.content.anchoredPosition;
			m_FriendScroll.m_CustomScrollRect.Rebuild(UnityEngine.UI.CanvasUpdate.Layout);
			m_FriendScroll.m_CustomScrollRect.content.anchoredPosition = new Vector3(0f, pos.y, pos.z);
			m_FriendScroll.m_CustomScrollRect.velocity = Vector2.zero;

			m_FriendScroll.m_CustomScrollRect.horizontal = false;

			m_NullFriendText.gameObject.SetActive(false);
		}
		else
		{
			m_NullFriendText.gameObject.SetActive(true);
		}

		// The scrollbar and arrows appear only for more than three friends: four friends show
		// them, three hide them.
		if( m_ParentScene.m_FriendList.Count > 3 )
		{
			if (m_FriendScroll != null) {
				m_FriendScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(true);
			}

			m_ArrowBtnLeft.gameObject.SetActive(true);
			m_ArrowBtnRight.gameObject.SetActive(true);
		}
		else
		{
			if (m_FriendScroll != null) {
				m_FriendScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(false);
			}

			m_ArrowBtnLeft.gameObject.SetActive(false);
			m_ArrowBtnRight.gameObject.SetActive(false);
		}
	}

	public void OnNameButtonPress(string friend_id)
	{
		// Works only in UPDATE; moving to FRIEND_DISP blocks further taps while the confirmation
		// is open.
		if (GetPhase() != (int)PHASE.UPDATE) { return; }
		SetPhase(PHASE.FRIEND_DISP);

		m_DialogMessage = m_ParentScene.m_FriendList[friend_id].m_UserName + StringTable.Instance.GetText("menu_battle_mathing_friend_confirm");

		var obj = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
		obj.transform.SetParent(transform, false);
		var canvas_dialog = obj.GetComponent<CanvasDialog>();
		canvas_dialog.SetSortingLayer("GUI");
		canvas_dialog.SetOrderInLayer(25);
		canvas_dialog.Init(m_DialogMessage, new Vector3(0, 20, -10), CanvasDialog.BTN_TYPE.YES_NO, new Vector3(0, -130, 0), CanvasDialog.SIZE_TYPE.MIDIUM, m_NameFont);
		canvas_dialog.AddFade();
		canvas_dialog.Open();
		canvas_dialog.SetOnClickProc((bool isYes) => {
			if(isYes)
			{
				// Yes writes the battle set-up onto the parent scene for the following states,
				// then leaves for deck selection; No returns to UPDATE.
				m_ParentScene.m_ChalengFriendId = friend_id;
				m_ParentScene.m_BattleType = GameDefine.BATTLE_TYPE.FRIEND;
				m_ParentScene.m_IsFriendCodeToBattle = false;
				m_ParentScene.m_ChalengFriendId = m_ParentScene.m_FriendList[friend_id].m_UserName;
				m_ParentScene.m_Guid = m_ParentScene.m_FriendList[friend_id].m_Guid;
				MenuStateBattleMatching.s_MatchingType = MenuStateBattleMatching.MATCHING_TYPE.FriendJoin;
				ReqChangeState(MenuSceneMain.MenuState.BattleDeckSelect);
				StateOut();
			}
			else
			{
				SetPhase(PHASE.UPDATE);
			}
			canvas_dialog.Close(()=>{Destroy(canvas_dialog.gameObject);});
		});
	}

	public void OnRentalCardPress(CanvasCard card_id)
	{
		// Empty card slots, with no card or an empty id, are ignored without playing a sound.
		if (card_id.m_CardInfo.m_Card == null) { return; }

		if (card_id.m_CardInfo.m_Card.id == string.Empty)
		{
			return;
		}

		DSM.Play("SE", "02_menu01");
		// The detail view replaces the rental panel on screen; closing the detail view reopens the
		// rental panel.
		if (m_CanvasCardDetail == null)
		{
			var obj = Instantiate(m_CanvasCardDetailPrefab);
			obj.transform.SetParent(transform, false);
			m_CanvasCardDetail = obj.GetComponent<CanvasCardDetail>();
			m_CanvasCardDetail.SetSortingLayerName("GUI");
			m_CanvasCardDetail.SetOrderInLayer(75);
			m_CanvasCardDetail.SetOnClickProc(() => {
				m_CanvasCardDetail.Close(null);
				m_CanvasRentalCard.Open();
			});
		}

		m_CanvasCardDetail.SetCardID(card_id.m_CardInfo.m_Card.id);
		m_CanvasCardDetail.Open();
		m_CanvasRentalCard.Close(null);
	}

	public void FriendDeleateButtonPress(string friend_id)
	{
		// The rental panel is hidden while the confirmation is shown; No reopens it.
		m_CanvasRentalCard.Close(null);

		m_DialogMessage = StringTable.Instance.GetText("menu_friend_list_delete_confirm");
		
		var obj = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
		obj.transform.SetParent(transform, false);
		var canvas_dialog = obj.GetComponent<CanvasDialog>();
		canvas_dialog.SetSortingLayer("GUI");
		canvas_dialog.SetOrderInLayer(25);
		canvas_dialog.Init(m_DialogMessage, CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM);
		canvas_dialog.AddFade();
		canvas_dialog.Open();
		canvas_dialog.SetOnClickProc((bool isYes) => {
			if(isYes)
			{
				// The phase returns to UPDATE before the delete request is sent, so the list stays
				// usable while waiting; both outcomes then report through DIALOG.
				SetPhase(PHASE.UPDATE);
				new ConnectFriendDelete(friend_id,
					(ConnectBase connect, ResponseData response) => {
						if (response.result)
						{
							// The friend is removed locally and the list is rebuilt, which also
							// re-evaluates the three-friend threshold for the arrows.
							m_ParentScene.m_FriendList.Remove(friend_id);
							CreateScroll();

							m_DialogMessage = StringTable.Instance.GetText("menu_friend_list_delete");
							SetPhase(PHASE.DIALOG);
						}
						else
						{
							m_DialogMessage = response.error;
							SetPhase(PHASE.DIALOG);
						}
					});
			}
			else
			{
				SetPhase(PHASE.UPDATE);
				m_CanvasRentalCard.Open();
			}
			canvas_dialog.Close(()=>{Destroy(canvas_dialog.gameObject);});
		});

	}

	private void AutoScroll(EventButton button, bool right)
	{
		// Outside UPDATE the button's one-shot sound effect is suppressed and no scrolling starts.
		if (GetPhase() != (int)PHASE.UPDATE)
		{
			button.SetNotPlayOnceSE();
			return;
		}

		if(right)
		{
			m_FriendScroll.m_CustomScrollRect.StartAutoScrollRight();
		}
		else
		{
			m_FriendScroll.m_CustomScrollRect.StartAutoScrollLeft();
		}
	}

	private string GetRoomMasterName(string _roomName)
	{
		// Removes everything from the first '#' to the end of the line, so "host#1234" gives
		// "host"; a name without '#' is returned unchanged.
		string result = _roomName;

		Regex regex = new Regex("#.*"); //!<Regex
		//Replace関数を使用し置換処理
		result = regex.Replace(result, string.Empty);

		return result;
	}
}
