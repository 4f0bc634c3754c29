/*
 * Shows a notice screen with an admin tab and a friend tab, each listing notices in a horizontal
 * scroll. UpdateProc drives a phase machine: loading fills the notice dictionaries, IN builds the
 * scroll and slides in, and UPDATE waits for input. TouchClickBtn, the tab handlers and the return
 * button act only in UPDATE, and they move the machine into the dialog or request phases. Server
 * failures set m_DialogMessage and m_ReturnTitle and go to CONNECT_RESULT. Leaving always goes
 * through StateOut, then OUT and EXIT.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class MenuStateInfomation : MenuStateBase
{
	//==============================================================
	// ENUM
	//==============================================================
	private enum PHASE : int
	{
		CONNECT_GET_FRIEND = 0,
		CONNECT_GET_ADMIN,
		IN,
		UPDATE,
		NOTICE_DIALOG,
		NOTICE_DIALOG_GETITEM,
		RECEIVE_DIALOG,
		FRIEND_DIALOG,
        CONNECT_FRIEND_ACCEPT,
		CONNECT_FRIEND_REJECT,
		CONNECT_RESULT,
		OUT,
		EXIT,
	}
	//==============================================================
	// PROPERTY
	//==============================================================
	//==============================================================
	// VARIABLE(SerializeField)
	//==============================================================
	[SerializeField]
	private GameObject m_NoticeAdminPrefab;
	/// <summary>
	/// When the admin tab is shown, CreateScroll builds each list entry from this prefab; the
	/// friend tab uses the friend prefab below.
	/// </summary>
	[SerializeField]
	private GameObject m_NoticeFriendPrefab;
	[SerializeField]
	private GameObject m_NoticeListPrefab;
	[SerializeField]
	private GameObject m_CanvasFriendNoticeDialogPrefab;
	[SerializeField]
	private GameObject m_CanvasNoticeDialogPrefab;
	[SerializeField]
	private EventButton m_ArrowBtnLeft;
	[SerializeField]
	private EventButton m_ArrowBtnRight;
	[SerializeField]
	private Text m_NullNoticeText;
	[SerializeField]
	private DeckTab m_AdminTabBtn;
	[SerializeField]
	private DeckTab m_FriendTabBtn;
    //==============================================================
    // VARIABLE
    //==============================================================
    private MenuSceneMain.MenuState m_JumpState = MenuSceneMain.MenuState.None;
    /// <summary>
    /// Read only when m_JumpState is not None. For CardDeckList, index 0 and index 1 hold deck ids
    /// as text.
    /// </summary>
    private List<string> m_JumpParamList = new List<string>();
    private NoticeScroll m_NoticeScroll;
    private CanvasNoticeDialog m_CanvasFriendNoticeDialog;
    private CanvasDialogScroll m_CanvasNoticeDialog;
    private List<ReceiveResultData> m_ReceiveResultList = new List<ReceiveResultData>();
    /// <summary>
    /// Keyed by notice id. Both dictionaries are replaced with new empty ones each time
    /// CONNECT_GET_ADMIN starts.
    /// </summary>
    private Dictionary<string, NoticeInfo> m_AdminNoticeList;
	private Dictionary<string, NoticeInfo> m_FriendNoticeList;
	private List<string> m_ChallengerFriends = new List<string>();
	private List<string> m_ChallengerOthers = new List<string>();
	/// <summary>
	/// Tells which tab is active. IN, the tab handlers and TouchClickBtn read it to pick the
	/// dictionary and the prefab.
	/// </summary>
	private bool m_IsNoticeAdmin;
	private string m_DialogMessage;
	/// <summary>
	/// Chooses what the CONNECT_RESULT dialog does on OK: true leaves the screen for Home, false
	/// returns to UPDATE.
	/// </summary>
	private bool m_ReturnTitle;
	/// <summary>
	/// Chooses how OUT hides the screen: true uses a menu fade, false uses a slide.
	/// </summary>
	private bool m_IsFadeOut;
	/// <summary>
	/// Set by TouchClickBtn before it enters the NOTICE_DIALOG phases. Those phases read it to find
	/// the body text.
	/// </summary>
	private NoticeInfo m_SelectNotice;
    //==============================================================
    // METHOD
    //==============================================================
    //--------------------------------------------------------------
    // 初期化
    private void Start()
    {
		// Starts one screen width to the left at zero scale, so nothing shows until SlideIn in the
		// IN phase animates it.
		transform.position = new Vector3( -Screen.width, transform.position.y);
		transform.localScale = new Vector3(0.0f,0.0f,1.0f);
		m_ParentScene.SetReturnBtnEnable(false);
		m_ParentScene.SetStateChangeButtonVisible(true);
		m_ParentScene.SetUserStatusVisible(true);

		// 管理者メッセージタブ
		m_AdminTabBtn.SetAsLastSibling();
		// SetAsLastSibling draws the active tab above the other. Both tab handlers repeat this
		// order of calls.
		m_AdminTabBtn.SetActiveTab(true);
		m_FriendTabBtn.SetActiveTab(false);

		// テキストのセット
		m_AdminTabBtn.SetID(0, StringTable.Instance.GetText("menu_infomation_admin_tab"));
		m_FriendTabBtn.SetID(1, StringTable.Instance.GetText("menu_infomation_friend_tab"));
		// The admin tab is shown first, so IN builds the admin list.
		m_IsNoticeAdmin = true;
		m_ReturnTitle = false;

		// 左矢印
		m_ArrowBtnLeft.SetPointerClickProc(() => 
			{
				// The arrows drive whatever scroll exists at the time. With no notices
				// CreateScroll hides the arrows, so they cannot be pressed then.
				m_NoticeScroll.m_CustomScrollRect.StartAutoScrollLeft();
			}
		);                            

		// 右矢印
		m_ArrowBtnRight.SetPointerClickProc(() =>
			{
				m_NoticeScroll.m_CustomScrollRect.StartAutoScrollRight();
			}
		);
		
		// 取得データの初期化
		SetPhase(PHASE.CONNECT_GET_ADMIN);
    }
	//--------------------------------------------------------------
	protected override void UpdateProc()
	{
		switch ((PHASE)GetPhase())
		{
		case PHASE.CONNECT_GET_FRIEND:
			if (IsPhaseInit())
			{
				//サーバから取得したフレンド情報を保管
				m_ParentScene.m_FriendList.Clear();			
				// Replaces the parent's shared friend dictionary, so friends from an earlier load
				// never remain.
				m_ParentScene.m_FriendList = new Dictionary<string, FriendListInfo>();
				new ConnectGetFriendList(
					delegate(ConnectBase connect, ResponseData response)
					{
						if(response.result)
						{
							JsonData json1 = response.data.ToObject();
							
							if(json1 != null && json1.GetJsonType() != LitJson.JsonType.None)
							{
								JsonData friend_data_json = json1.GetField("FriendListData");
								if(friend_data_json != null && friend_data_json.Count > 0)
								{
									for(int i = 0;i < friend_data_json.Count; ++i)
									{

										Debug.Log("CommonData:" + friend_data_json.ToJson());
										FriendListInfo friendInfo = FriendListInfo.ParseJson(friend_data_json[i]);
										
										// Dictionary.Add throws on a duplicate key, so each friend
										// id in the response must be unique.
										m_ParentScene.m_FriendList.Add(friendInfo.m_Id, friendInfo);
									}
								}
							}
							// Friends are loaded before the notices. A failure at either step
							// skips the rest and shows the error.
							SetPhase(PHASE.CONNECT_GET_ADMIN);
						}
						else 
						{
							// リストエラーコネクト発信
							m_DialogMessage = response.error;
							m_ReturnTitle = true;
							// m_ReturnTitle is true, so OK on the error dialog leaves this screen
							// for Home.
							SetPhase(PHASE.CONNECT_RESULT);
						}
						
					}
				);
			}
			break;
		//--------------------------------------------------------------
		case PHASE.CONNECT_GET_ADMIN:
			if (IsPhaseInit())
			{
				m_AdminNoticeList = new Dictionary<string, NoticeInfo>();
				m_FriendNoticeList = new Dictionary<string, NoticeInfo>();
				new ConnectGetNotice( m_ChallengerOthers,
					delegate(ConnectBase connect, ResponseData response)
					{
						if(response.result)
						{
							// 暫定でStringTableから
							for (int i = 0; i < 1; ++i)
							{
								NoticeInfo n_info = new NoticeInfo();
								n_info.m_Id = i.ToString();
								// The response body is not read. Each notice comes from
								// string-table keys ending in its index, and its new flag comes
								// from UserStatusManager.info at that same index. With i = 0, the
								// id is "0" and the flag is info[0].
								n_info.m_Subject = StringTable.Instance.GetText ("admin_fixing_notice_head_" + i.ToString());
								n_info.m_Body = StringTable.Instance.GetText ("admin_fixing_notice_body_" + i.ToString());
								n_info.m_isNew = UserStatusManager.info[i];

								// Since the id is the index as text, TouchClickBtn can int.Parse
								// it back to clear the same saved flag.
								m_AdminNoticeList.Add(n_info.m_Id, n_info);
							}

							SetPhase(PHASE.IN);
						}
						else 
						{
							// リストエラーコネクト発信
							m_DialogMessage = response.error;
							m_ReturnTitle = true;
							SetPhase(PHASE.CONNECT_RESULT);
						}
					}
				);
			}
			break;

		//--------------------------------------------------------------
		case PHASE.IN:
			if (IsPhaseInit())
			{
				if(m_IsNoticeAdmin)
				{
					// Copies the dictionary values into a new list for CreateScroll, so the scroll
					// does not hold the dictionary itself.
					CreateScroll(new List<NoticeInfo>(m_AdminNoticeList.Values), m_NoticeAdminPrefab);
				}
				else
				{
					CreateScroll(new List<NoticeInfo>(m_FriendNoticeList.Values), m_NoticeFriendPrefab);
				}

				m_NullNoticeText.text = StringTable.Instance.GetText("menu_infomation_null");

				// Fades the menu back in only when a fade-out has finished.
				if (m_ParentScene.IsMenuFadeOutEnded())
				{
					m_ParentScene.MenuFadeIn(0.2f);
				}
				SlideIn();
			}				
			
			// This check runs on every frame of IN, not just the first. Horizontal scrolling and
			// the UI buttons are turned on only once the slide has stopped.
			if (!m_IsSlide)
			{
			    if(m_NoticeScroll != null)
				{
					m_NoticeScroll.m_CustomScrollRect.horizontal = true;
				}
				m_ParentScene.SetUIBtnEnable(true);
				SetPhase( PHASE.UPDATE );
			}
			break;
		//--------------------------------------------------------------
		case PHASE.UPDATE:
			if (IsPhaseInit())
			{
				// Runs each time UPDATE is entered, including after each dialog or error closes.
				m_ParentScene.UpdateStateBtnNum();
				if(m_NoticeScroll != null)
				{
					 m_NoticeScroll.m_CustomScrollRect.horizontal = true;
				}
			}
			break;
		case PHASE.NOTICE_DIALOG:
		case PHASE.NOTICE_DIALOG_GETITEM:
			if (IsPhaseInit())
			{
				// A notice whose type reports webview gets no dialog here.
				if(!m_SelectNotice.IsTypeWebview()){
				if(m_CanvasNoticeDialog == null)
				{
					m_CanvasNoticeDialog = CreateCanvasDialog();
				}

				// The body is looked up again by id from the admin dictionary. These dialog phases
				// are entered only from the admin tab.
				m_CanvasNoticeDialog.Init (m_AdminNoticeList[m_SelectNotice.m_Id].m_Body, CanvasDialogScroll.BTN_TYPE.OK, CanvasDialogScroll.SIZE_TYPE.INFO_DIALOG);
				m_CanvasNoticeDialog.Open ();

				m_CanvasNoticeDialog.SetOnClickProc (
					()=>{
						m_CanvasNoticeDialog.Close (
							()=>{
								// アイテム獲得へ
								if(GetPhase() == (int)PHASE.NOTICE_DIALOG_GETITEM)
								{
									SetPhase( PHASE.RECEIVE_DIALOG );
								}
								// 戻る
								else
								{
									InfomationShownCompleteProc();
								}
							}
						);
				});
				}
			}
			break;
		case PHASE.RECEIVE_DIALOG:
			if (IsPhaseInit())
			{
				string receive_text = string.Empty;

				// With one result, its text is followed by the finishing text. With several, every
				// result's text is joined in list order and the finishing text is added once at
				// the end.
				if(m_ReceiveResultList.Count <= 1){
					receive_text = m_ReceiveResultList[0].GetReceiveText() + StringTable.Instance.GetText("menu_infomation_receive_finish");
				}
				else
				{
					for(int i = 0, count = m_ReceiveResultList.Count; i < count; ++i)
					{
						receive_text += m_ReceiveResultList[i].GetReceiveText ();
					}

					receive_text += StringTable.Instance.GetText("menu_infomation_receive_finish");
			     }

				// The scroll dialog is created once, then kept and reused by both dialog phases.
				if(m_CanvasNoticeDialog == null)
				{
					m_CanvasNoticeDialog = CreateCanvasDialog();
				}

				m_CanvasNoticeDialog.Init (receive_text, CanvasDialogScroll.BTN_TYPE.OK, CanvasDialogScroll.SIZE_TYPE.MEDIUM);
				m_CanvasNoticeDialog.Open ();
				
				m_CanvasNoticeDialog.SetOnClickProc(()=>
					{
						m_CanvasNoticeDialog.Close(()=>
							{
								InfomationShownCompleteProc();
							}
						);
					}
				);
			}
			break;
		//--------------------------------------------------------------
		case PHASE.CONNECT_FRIEND_ACCEPT:
			if (IsPhaseInit())
			{

			}
			break;
		//--------------------------------------------------------------
		case PHASE.CONNECT_FRIEND_REJECT:
			if (IsPhaseInit())
			{
				
			}
			break;
			//--------------------------------------------------------------
		case PHASE.CONNECT_RESULT:
			if (IsPhaseInit())
			{
				// A new dialog is created each time this phase is entered, and its close callback
				// destroys it.
				GameObject target = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
				target.transform.SetParent(transform, false);

				CanvasDialog canvas_dialog = target.GetComponent<CanvasDialog>();
				canvas_dialog.SetSortingLayer("GUI");
				canvas_dialog.SetOrderInLayer(25);
				canvas_dialog.Init(m_DialogMessage, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
				canvas_dialog.AddFade();
				canvas_dialog.Open();

				//タイトルに戻す
				if(m_ReturnTitle)
				{
					// Stops any pending slide-in before offering the way out, since OK leaves the
					// screen.
					CancelSlideInReady();
					canvas_dialog.SetOnClickProc(
							() =>
							{
									canvas_dialog.Close(() =>
										{
										ReqChangeState(MenuSceneMain.MenuState.Home);
										StateOut();
										Destroy(canvas_dialog.gameObject);
										}
									);
							}
					);
				}
				else
				{
					canvas_dialog.SetOnClickProc(
							() =>
							{
								// The phase goes back to UPDATE at once on OK, before the close
								// animation finishes.
								SetPhase( PHASE.UPDATE );
								canvas_dialog.Close(() =>
									{
										Destroy(canvas_dialog.gameObject);
									}
								);
							}
					);
				}
			}
			break;
		//--------------------------------------------------------------
		case PHASE.OUT:
			if(IsPhaseInit())
			{
				if(m_IsFadeOut)
				{
					m_ParentScene.MenuFadeOut(0.2f);
				}
				else{
					
					SlideOut();
				}
			}
			
			// Waits for both the slide and the menu fade to end, whichever one OUT started, before
			// EXIT.
			if(!m_IsSlide && !m_ParentScene.IsMenuFade())
			{
				SetPhase( PHASE.EXIT );
			}
			break;
		//--------------------------------------------------------------
		case PHASE.EXIT:
			if( IsPhaseInit() )
			{
				// SetFinishState is called once, on the first frame of EXIT.
				SetFinishState(true);
			}
			break;
		}
	}
	//--------------------------------------------------------------
	// 終了
	public override void StateOut()
	{
		// Turns off the UI buttons before the exit animation, so nothing else can start while
		// leaving.
		m_ParentScene.SetUIBtnEnable(false);
		SetPhase( PHASE.OUT );
	}
	//--------------------------------------------------------------
	// メニューを戻るボタン
	public override void ProcReturnBtn()
	{
		// Ignored outside UPDATE, for example while a dialog is open or a request is pending.
		if (GetPhase() != (int)PHASE.UPDATE) return;
		
		ReqChangeState(MenuSceneMain.MenuState.Home);
		StateOut ();
	}
	//--------------------------------------------------------------
	public void TouchClickBtn(NoticeInfo notice)
	{
		//何かのボタンが押されて通信中は動かせなくする
		if (GetPhase() != (int)PHASE.UPDATE) return;

		// Each branch below first leaves UPDATE, so a second tap is ignored until that branch
		// returns to UPDATE.
		Debug.Log("button" + notice.m_Id);

		if(m_IsNoticeAdmin){
			//タッチしたお知らせの情報を保持
			m_SelectNotice = m_AdminNoticeList[ notice.m_Id];
			//お知らせが新着だった場合は受け取り処理を行う
			if(m_AdminNoticeList[notice.m_Id].m_isNew)
			{
				// Only a notice marked new is reported to the server. The local flag, the saved
				// flag and the count are cleared only after success, so a failed request leaves it
				// new for another try.
				// Wait in a phase with no per-frame work, so taps and tab presses are ignored
				// until the request answers.
				SetPhase( PHASE.FRIEND_DIALOG );
				new ConnectReceiveNoticePresent( notice.m_Id,
					delegate(ConnectBase connect, ResponseData response)
					{
						if(response.result)
						{

						m_AdminNoticeList[notice.m_Id].m_isReceived = true;
						m_AdminNoticeList[notice.m_Id].m_isNew = false;

						m_NoticeScroll.RefreshNotice(false);

						// Clears the saved flag whose index is the notice id, recomputes the
						// new-notice count from all flags, and saves. The order matters: the count
						// is read after the flag is cleared.
						UserStatusManager.info[int.Parse(notice.m_Id)] = false;
						UserStatusManager.data.notice_count = UserStatusManager.GetNewInfo();
						UserStatusManager.Save();
						// The body dialog opens only after the server accepts, and it reads
						// m_SelectNotice, which was set above.
						SetPhase( PHASE.NOTICE_DIALOG );
						}
						else 
						{
							// リストエラーコネクト発信
							m_DialogMessage = response.error;
							m_ReturnTitle = false;
							SetPhase(PHASE.CONNECT_RESULT);
						}
					}
				);
			}
			else
			{
				SetPhase(PHASE.NOTICE_DIALOG);
			}
		}
		// フレンド関連の通知である場合
		else
		{
			// FRIEND_DIALOG has no case in UpdateProc, so the machine sits idle until a dialog
			// callback sets the next phase.
			SetPhase( PHASE.FRIEND_DIALOG );

			NoticeInfo info = m_FriendNoticeList[notice.m_Id];
			//ユーザから対戦依頼が来ていた場合
            if (info.m_RequestType == NoticeInfo.NOTICE_BATTLE)
			{
				// The friend dialog is created once and reused. Each tap sets its text, image and
				// handlers again.
				if(m_CanvasFriendNoticeDialog == null)
				{
					GameObject notice_canvas = Instantiate (m_CanvasFriendNoticeDialogPrefab);
					notice_canvas.transform.SetParent(transform, false);
					
					m_CanvasFriendNoticeDialog = notice_canvas.GetComponent<CanvasNoticeDialog>();
					m_CanvasFriendNoticeDialog.SetSortingLayerName("GUI");
					m_CanvasFriendNoticeDialog.SetOrderInLayer(75);
				}

				m_CanvasFriendNoticeDialog.SetMessageText(StringTable.Instance.GetText("menu_infomation_battle_confirm"));
				m_CanvasFriendNoticeDialog.SetTypeImage(NoticeInfo.NOTICE_BATTLE);
				
				m_CanvasFriendNoticeDialog.SetOnCanselClickProc(()=>
					{
						m_CanvasFriendNoticeDialog.Close(() =>
						    {
								// Cancel returns to UPDATE only after the close animation has
								// finished.
								SetPhase( PHASE.UPDATE );
						    }
						);
					}
				);

				m_CanvasFriendNoticeDialog.SetOnOkClickProc(()=>
					{
						m_CanvasFriendNoticeDialog.Close (null);
						// Stores the challenge target and the battle mode on the parent scene
						// before the state change, so the deck select and matching screens can
						// read them.
						m_ParentScene.m_ChalengFriendId = info.m_FriendData.m_Id;
						m_ParentScene.m_BattleType = GameDefine.BATTLE_TYPE.FRIEND;
						MenuStateBattleMatching.s_MatchingType = MenuStateBattleMatching.MATCHING_TYPE.FriendJoin;
						ReqChangeState(MenuSceneMain.MenuState.BattleDeckSelect);
						StateOut ();
					}
				);
				m_CanvasFriendNoticeDialog.SetMenuCharID(info.m_FriendData.m_MenuCharId, info.m_FriendData.m_UserName);
				m_CanvasFriendNoticeDialog.Open();
			}
			else
			{
				if(m_CanvasFriendNoticeDialog == null)
				{
					GameObject notice_canvas = Instantiate (m_CanvasFriendNoticeDialogPrefab);
					notice_canvas.transform.SetParent(transform, false);
					
					m_CanvasFriendNoticeDialog = notice_canvas.GetComponent<CanvasNoticeDialog>();
					m_CanvasFriendNoticeDialog.SetSortingLayerName("GUI");
					m_CanvasFriendNoticeDialog.SetOrderInLayer(75);
				}

				m_CanvasFriendNoticeDialog.SetMessageText(StringTable.Instance.GetText("menu_infomation_friend_add_confirm"));
				m_CanvasFriendNoticeDialog.SetTypeImage(NoticeInfo.NOTICE_REQUEST);
				
				m_CanvasFriendNoticeDialog.SetOnOkClickProc(() =>
					{
						// フレンドリクエスト受諾
						m_CanvasFriendNoticeDialog.Close (null);
						// The dialog is closed with no callback, so the phase stays FRIEND_DIALOG
						// until the request answers.
						new ConnectFriendAccept( notice.m_Id, 
							delegate(ConnectBase connect, ResponseData response)
							{
								if(response.result)
								{
									// On success, the lists are reloaded through
									// CONNECT_GET_ADMIN, which rebuilds both dictionaries and then
									// runs IN to rebuild the scroll.
									SetPhase(PHASE.CONNECT_GET_ADMIN);

								}
								else 
								{
									// リストエラーコネクト発信
									m_DialogMessage = response.error;
									m_ReturnTitle = false;
									SetPhase(PHASE.CONNECT_RESULT);
								}
							}
						);
					}
				);
				
				m_CanvasFriendNoticeDialog.SetOnCanselClickProc(() =>
					{
						// フレンドリクエスト拒否
						m_CanvasFriendNoticeDialog.Close (null);
						new ConnectFriendReject( notice.m_Id, 
						     	delegate(ConnectBase connect, ResponseData response)
						     	{
						     		if(response.result)
						     		{
										SetPhase(PHASE.CONNECT_GET_ADMIN);
								
						     		}
						     		else 
						     		{
						     			// リストエラーコネクト発信
						     			m_DialogMessage = response.error;
										m_ReturnTitle = false;
						     			SetPhase(PHASE.CONNECT_RESULT);
						     		}
						     	}
						    );
					}
				);
				m_CanvasFriendNoticeDialog.SetMenuCharID(info.m_FriendData.m_MenuCharId, info.m_FriendData.m_UserName);
				m_CanvasFriendNoticeDialog.Open();
			}
		}
	}
	//--------------------------------------------------------------
	// 管理者メッセージタブ
	public void PressAdminTabButton()
	{
		// Acts only in UPDATE and only when switching from the other tab. Pressing the current tab
		// does nothing.
		if (GetPhase() != (int)PHASE.UPDATE || m_IsNoticeAdmin == true) return;

		// 管理者メッセージリストを生成
		CreateScroll( new List<NoticeInfo>(m_AdminNoticeList.Values), m_NoticeAdminPrefab);
		if( m_NoticeScroll != null )
		{
			// CreateScroll leaves horizontal scrolling off. The phase is already UPDATE, so it is
			// turned back on here.
			m_NoticeScroll.m_CustomScrollRect.horizontal = true;                                     
		}

		// タブ変更
		m_AdminTabBtn.SetAsLastSibling();
		m_AdminTabBtn.SetActiveTab(true);
		m_FriendTabBtn.SetActiveTab(false);
	    
		m_IsNoticeAdmin = true;
	}
	//--------------------------------------------------------------
	// フレンドリクエストタブ
	public void PressFriendTabButton()
	{
		if (GetPhase() != (int)PHASE.UPDATE || m_IsNoticeAdmin == false) return;

		CreateScroll( new List<NoticeInfo>(m_FriendNoticeList.Values), m_NoticeFriendPrefab);
		if( m_NoticeScroll != null )
		{
			m_NoticeScroll.m_CustomScrollRect.horizontal = true;
		}
		m_FriendTabBtn.SetAsLastSibling();
		m_FriendTabBtn.SetActiveTab(true);
		m_AdminTabBtn.SetActiveTab(false);

		m_IsNoticeAdmin = false;
	}
	//--------------------------------------------------------------
	// スクロールリストを生成
	private void CreateScroll(List<NoticeInfo> list, GameObject item)
	{
		// すでにスクロールがあったら削除
		if(m_NoticeScroll != null)
		{
			// Each call destroys the old scroll. Destroy takes effect later in the frame, and the
			// field keeps the old reference if the new list is empty.
			Destroy(m_NoticeScroll.gameObject);
		}

		// 通知があったら
		if(list.Count > 0){
			GameObject go = Instantiate(m_NoticeListPrefab);
			// The position is set before SetParent with worldPositionStays false, so the y of 25
			// is kept as the local offset under this screen.
			go.transform.localPosition = new Vector3(0,25);
			go.transform.SetParent(transform, false);
			go.transform.SetAsFirstSibling();
			m_NoticeScroll = go.GetComponent<NoticeScroll>();
			m_NoticeScroll.Init(list.Count, CanvasCard.SIZE_TYPE.LIST_SINGLE, item);
			// Taps on an entry reach TouchClickBtn through the scroll's long-press callback.
			m_NoticeScroll.SetLongPressProc(TouchClickBtn);

			m_NoticeScroll.SetFriendInfoList(list);
			
			m_NoticeScroll.RefreshNotice(false);
			
			//右から表示されるようにスクロールを調整
			Vector3 temp = m_NoticeScroll.m_CustomScrollRect.content.anchoredPosition;
			// Rebuilds the layout before x is reset to 0, so the reset is not undone by the layout
			// pass. The velocity is also cleared, so the list does not drift after it is built.
			m_NoticeScroll.m_CustomScrollRect.Rebuild(UnityEngine.UI.CanvasUpdate.PostLayout);
			m_NoticeScroll.m_CustomScrollRect.content.anchoredPosition = new Vector3(0, temp.y, temp.z);
			m_NoticeScroll.m_CustomScrollRect.velocity = Vector2.zero;
			
			// Turned off here and turned back on by IN after the slide, or right away by the tab
			// handlers.
			m_NoticeScroll.m_CustomScrollRect.horizontal = false;
			
			m_NullNoticeText.gameObject.SetActive(false);
		}
		else
		{
			m_NullNoticeText.gameObject.SetActive(true);
		}

		//通知が3件以上あれば左右ボタンを表示
		if (list.Count > 3)
		{
			if(m_NoticeScroll != null)
			{
				m_NoticeScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(true);
			}
			m_ArrowBtnLeft.gameObject.SetActive(true);
			m_ArrowBtnRight.gameObject.SetActive(true);
		}
		else
		{
			if(m_NoticeScroll != null)
			{
				m_NoticeScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(false);
			}
			m_ArrowBtnLeft.gameObject.SetActive(false);
			m_ArrowBtnRight.gameObject.SetActive(false);
		}
	}
	//--------------------------------------------------------------
	//管理者メッセージダイアログを生成
	private CanvasDialogScroll CreateCanvasDialog(){
		GameObject notice_canvas = Instantiate(m_CanvasNoticeDialogPrefab);
		notice_canvas.transform.SetParent(transform, false);
		CanvasDialogScroll canvas_dialog = notice_canvas.GetComponent<CanvasDialogScroll>();
		canvas_dialog.SetSortingLayer("GUI");
		canvas_dialog.SetOrderInLayer(75);
		// Sorted at order 75 on the GUI layer, the same as the friend dialog and above the error
		// dialog at 25.
		canvas_dialog.AddFade();
		return canvas_dialog;
	}
	//
	private void InfomationShownCompleteProc()
	{
        // With no jump target, showing a notice just returns to UPDATE. Otherwise the screen
        // leaves for the target state.
        bool is_jamp_to = (m_JumpState != MenuSceneMain.MenuState.None);
        if (is_jamp_to == false)
        {
            // 更新状態へ
            SetPhase(PHASE.UPDATE);
        }
        else
        {
            if (m_JumpParamList != null && m_JumpParamList.Count > 0)
            {
                int param_data = 0;

                switch (m_JumpState)
                {
                    case MenuSceneMain.MenuState.CardDeckList:
                        // A parameter is applied only if it parses as an int greater than zero.
                        // For example, "3" sets deck 3, while "0" or "x" leaves the deck
                        // unchanged.
                        if (int.TryParse(m_JumpParamList[0], out param_data) == true && param_data > 0)
                        {
                            DeckManager.Instance.SetLimitedActiveDeckId(param_data);
                        }
                        if (int.TryParse(m_JumpParamList[1], out param_data) == true && param_data > 0)
                        {
                            DeckManager.Instance.SetActiveDeckId(param_data);
                        }
                        break;
                }
            }
           
            ReqChangeState(m_JumpState);
            StateOut();
        }
	}
}
