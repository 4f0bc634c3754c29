/*
 * Friend list screen. It reloads the friend list from the server into the parent scene's
 * m_FriendList, builds a horizontal scroll of friends, and lets a name tap either start a friend
 * battle or open that friend's rental cards. UpdateProc runs a phase machine from
 * CONNECT_GET_FRIEND through IN to UPDATE, the only phase in which name taps, arrow buttons and
 * the return button act; CONNECT_GET_RENTALCARD, FRIEND_DISP and DIALOG hold the state while a
 * request or dialog is pending. m_DialogMessage carries text into DIALOG, m_OpenFriend carries the
 * tapped friend id into the rental-card request, and the parent's m_isBattle chooses both the tap
 * behaviour and the screen returned to.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// フレンド選択画面.
/// </summary>
public class MenuStateFriendList : MenuStateBase
{
	/// <summary>
	/// PHASE.
	/// </summary>
	private enum PHASE
	{
		CONNECT_GET_FRIEND = 0,
		CONNECT_GET_RENTALCARD,
		IN,				// イン演出.
		UPDATE,			// 処理中.
		FRIEND_DISP,	// ソート中
		DIALOG,
		OUT,			// アウト演出.
		EXIT			// 演出終了.
	}

	[SerializeField]
	private GameObject m_ScrollContentObj = null;
	[SerializeField]
	private GameObject m_FriendListPrefab = null;
	[SerializeField]
	private GameObject m_CanvasCardDetailPrefab = null;
	[SerializeField]
	private GameObject m_CanvasRentalCardPrefab = null;

	[SerializeField]
	private EventButton m_ArrowBtnLeft = null;
	[SerializeField]
	private EventButton m_ArrowBtnRight = null;

	[SerializeField]
	private Text m_NullFriendText = null;
	/// <summary>
	/// Created by CreateScroll only when there is at least one friend, so it stays null for an
	/// empty list; StateOut, IN and UPDATE check it before touching the scroll rect.
	/// </summary>
	private FrienedScroll m_FriendScroll = null;

	/// <summary>
	/// Both canvases are created on first use and then reused, opened and closed rather than
	/// destroyed.
	/// </summary>
	private CanvasCardDetail m_CanvasCardDetail = null;
	private CanvasFriendRentalCard m_CanvasRentalCard = null;
	//----------------------------------------------------------
	// フォント
	//----------------------------------------------------------
	[SerializeField]
	private Font m_NameFont = null;

	//----------------------------------------------------------
	// フレンド情報
	//----------------------------------------------------------
	private float m_UpdateInfoTime = 0.0f;
	/// <summary>
	/// UPDATE resets m_UpdateInfoTime once more than this many seconds have passed and the list is
	/// not empty; with the timer set at 100 s, the first reset comes on the first UPDATE frame
	/// after 110 s.
	/// </summary>
	private const float UPDATE_INFO_TIME = 10.0f;

	/// <summary>
	/// Text shown by the next DIALOG phase; each path that enters DIALOG sets it just before the
	/// phase change.
	/// </summary>
	private string m_DialogMessage = null;
	/// <summary>
	/// Friend id from the last name tap outside battle mode; CONNECT_GET_RENTALCARD uses it both as
	/// the request key and as the m_FriendList key for the user name.
	/// </summary>
	private string m_OpenFriend = null;

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start () {
		//ロード時シーン外に配置する.
		transform.position = new Vector3 (-Screen.width, transform.position.y);
		// The x and y scale are set to 0 along with the off-screen position while the friend list
		// loads; IN starts the slide-in only after the request returns.
		transform.localScale = new Vector3 (0, 0, 1);

		m_ParentScene.SetReturnBtnEnable (true);
		m_ParentScene.SetUserStatusVisible (true);
		// Both arrows go through AutoScroll, which ignores presses outside UPDATE.
		m_ArrowBtnLeft.SetPointerClickProc (()=> {
			AutoScroll(m_ArrowBtnLeft, false);
		});
		m_ArrowBtnRight.SetPointerClickProc (()=> {
			AutoScroll(m_ArrowBtnRight, true);
		});
		// Loading starts here, and m_UpdateInfoTime starts counting from this moment.
		SetPhase ((int)PHASE.CONNECT_GET_FRIEND);
		m_UpdateInfoTime = Time.time;
	} // Start().
	
	/// <summary>
	/// Updates the main state.
	/// </summary>
	override protected void UpdateProc() {

		switch(GetPhase()) {
            case (int)PHASE.CONNECT_GET_FRIEND:

                // On entry, the parent's friend list is emptied and replaced with a new dictionary
                // before the request, so only the server's current list is kept.
                if (IsPhaseInit()) {
					//リストを全削除。
					m_ParentScene.m_FriendList.Clear ();
					m_ParentScene.m_FriendList = new Dictionary<string, FriendListInfo>();
                    new ConnectGetFriendList(delegate (ConnectBase connect, ResponseData response) {
                        if (response.result) {
                            LitJson.JsonData data = response.data.ToObject();

                            if (data != null && data.GetJsonType() != LitJson.JsonType.None) {
                                LitJson.JsonData jdata = data.GetField("FriendListData");
                                // Each FriendListData entry is parsed and keyed by its m_Id, and
                                // Dictionary.Add throws if the same id comes twice. With data
                                // missing or an empty array, the list stays empty and IN still
                                // runs, showing the empty-list text.
                                if (jdata != null && jdata.Count > 0) {
                                    for (int i = 0; i < jdata.Count; i++) {
										Debug.Log("CommonData:" + jdata[i].ToJson());
                                        FriendListInfo friend = FriendListInfo.ParseJson(jdata[i]);
                                        m_ParentScene.m_FriendList.Add(friend.m_Id, friend);
                                    }
                                    SetPhase((int)PHASE.IN);
                                    return;
                                }

                            }
                            SetPhase((int)PHASE.IN);

                        }
                        else {
                            // On failure the slide-in is cancelled and an error dialog is shown;
                            // closing it leaves the screen the same way the return button does.
                            CancelSlideInReady(null);
                            string str = response.error;

                            // ダイアログ生成.
                            GameObject obj = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
                            obj.transform.SetParent(transform, false);
                            CanvasDialog canvas_dialog = obj.GetComponent<CanvasDialog>();
                            canvas_dialog.SetSortingLayer("GUI");
                            canvas_dialog.SetOrderInLayer(25);
                            canvas_dialog.Init(str, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
                            canvas_dialog.AddFade();

                            // 開く
                            canvas_dialog.Open();

                            canvas_dialog.SetOnClickProc(() => {
                                canvas_dialog.Close(() =>
                                {
                                    // ステート終了.
                                    if (m_ParentScene.m_isBattle)
                                    {
                                        ReqChangeState(MenuSceneMain.MenuState.BattleFriend);
                                    }
                                    else
                                    {
                                        ReqChangeState(MenuSceneMain.MenuState.FriendTop);
                                    }
										StateOut();
										// m_isBattle is cleared only after the return target has
										// been chosen from it.
										m_ParentScene.m_isBattle = false;
                                    // ダイアログを開放する.
                                    Destroy(canvas_dialog.gameObject);
                                });
                            });
                        }

                    });
                }
                break;
			case (int)PHASE.IN:      // イン演出.
				// On entry, the empty-list text is set, the scroll is built from the loaded list
				// and the slide-in starts.
				if(IsPhaseInit()) {
					m_NullFriendText.text = StringTable.Instance.GetText("menu_friend_list_null");
					CreateScroll();
					SlideIn (null, false);
				}

				if (!m_IsSlide) {
					// Horizontal drag, turned off by CreateScroll, is re-enabled only after the
					// slide-in ends, together with the UI buttons.
					if (m_FriendScroll != null) {
						m_FriendScroll.m_CustomScrollRect.horizontal = true;
					}
					m_ParentScene.SetUIBtnEnable(true);
					SetPhase((int)PHASE.UPDATE);
				}

				break;

			case (int)PHASE.CONNECT_GET_RENTALCARD:
				if(IsPhaseInit()) {
					// Fetches the rental cards of the friend stored by OnNameButtonPress.
					new ConnectGetRentalCard(m_OpenFriend, delegate(ConnectBase connect, ResponseData response) {
						if (response.result) {
							LitJson.JsonData data = response.data.ToObject();

							string str = string.Empty;
							if (data != null && data.GetJsonType() != LitJson.JsonType.None) {
								Debug.Log("RentalCardListData:" + data.ToJson());

								LitJson.JsonData jdata = data.GetField("RentalCardListData");
								if (jdata != null) {
									// The card_id values are joined with commas into one string
									// for SetCardID, so ids 10 and 20 give "10,20"; with no data
									// the string stays empty.
									for (int i = 0; i < jdata.Count; i++) {
										if (str != string.Empty) {
											str += ",";
										}

										LitJson.JsonData card = jdata[i].GetField("card_id");
										if (card != null) {
											str += card.ToString();

										}
									}
								}
							}
							// The rental canvas is built once; order 75 puts it above the dialogs
							// at order 25.
							if (m_CanvasRentalCard == null) {
								GameObject obj = Instantiate(m_CanvasRentalCardPrefab);
								obj.transform.SetParent(transform, false);
								m_CanvasRentalCard = obj.GetComponent<CanvasFriendRentalCard>();
								m_CanvasRentalCard.SetSortingLayerName("GUI");
								m_CanvasRentalCard.SetOrderInLayer(75);
								m_CanvasRentalCard.SetOnClickProc(()=> {
									m_CanvasRentalCard.Close(null);
								});

								m_CanvasRentalCard.SetCardClickProc(OnRentalCardPress);
								m_CanvasRentalCard.SetOnClickProc(FriendDeleateButtonPress);
							}

							// The message names the friend through m_FriendList[m_OpenFriend], so
							// that id must still be in the list when the response arrives.
							m_CanvasRentalCard.SetMessageText(StringTable.Instance.GetFormat("menu_friend_list_rental", m_ParentScene.m_FriendList[m_OpenFriend].m_UserName));

							m_CanvasRentalCard.SetCardID(str, m_OpenFriend);

							m_CanvasRentalCard.Open();
							// On success the state returns to UPDATE with the canvas open; on
							// failure the error goes through DIALOG, which also ends in UPDATE.
							SetPhase((int)PHASE.UPDATE);
						}
						else {
							m_DialogMessage = response.error;
							SetPhase((int)PHASE.DIALOG);
						}

					});
				}
				break;
			case (int)PHASE.UPDATE:
				// Entering UPDATE again after a dialog or request re-enables horizontal drag,
				// which CreateScroll turns off whenever it rebuilds the scroll.
				if(IsPhaseInit()) {
					if (m_FriendScroll != null) {
						m_FriendScroll.m_CustomScrollRect.horizontal = true;
					}
				}
				// Each time more than UPDATE_INFO_TIME seconds have passed with at least one
				// friend, the timer restarts and a line is logged.
				if (m_ParentScene.m_FriendList.Count > 0 && Time.time - m_UpdateInfoTime > UPDATE_INFO_TIME) {
					m_UpdateInfoTime = Time.time;
					Debug.Log ("friendinfo update-----------------------------");
				}
			break;

			// Held while the battle confirmation from OnNameButtonPress is open, so taps that
			// require UPDATE are ignored.
			case (int)PHASE.FRIEND_DISP:
				break;
			case (int)PHASE.DIALOG:
				if(IsPhaseInit()) {
					// ダイアログ生成.
					GameObject obj = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
					obj.transform.SetParent(transform, false);
					CanvasDialog canvas_dialog = obj.GetComponent<CanvasDialog>();
					canvas_dialog.SetSortingLayer("GUI");
					canvas_dialog.SetOrderInLayer(25);
					canvas_dialog.Init(m_DialogMessage,
						CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
					canvas_dialog.AddFade();

					// 開く
					canvas_dialog.Open();

					canvas_dialog.SetOnClickProc((bool isYes) => {

						// The phase goes back to UPDATE before the close starts, so input is
						// accepted again while the dialog is closing.
						SetPhase((int)PHASE.UPDATE);

						canvas_dialog.Close(()=> {
							// ダイアログを開放する.
							Destroy(canvas_dialog.gameObject);
						});
					});
				}
				break;

			case (int)PHASE.OUT:

				// 移行演出開始.
				if(IsPhaseInit()) {
					SlideOut(null);
				}

				// スライド中でないなら.
				if(!m_IsSlide) {
					SetPhase((int)PHASE.EXIT);
				}

				break;

			case (int)PHASE.EXIT:

				// 移行演出開始.
				if(IsPhaseInit()) {
					SetFinishState(true);
				}

				break;
		}
	}

	/// <summary>
	/// ステート終了要求.
	/// </summary>
	override public void StateOut() {
		if (m_FriendScroll !=  null) {
			// Drag and UI buttons are turned off before OUT, so the list cannot move or take taps
			// during the slide-out.
			m_FriendScroll.m_CustomScrollRect.horizontal = false;
		}
		m_ParentScene.SetUIBtnEnable(false);

		SetPhase((int)PHASE.OUT);
	}

	/// <summary>
	/// 戻るボタン入力されたときの処理.
	/// </summary>
	override public void ProcReturnBtn() {
		// Acts only in UPDATE. The return target is BattleFriend in battle mode and FriendTop
		// otherwise, and m_isBattle is cleared after StateOut.
		if (GetPhase() != (int)PHASE.UPDATE) {
			return;
		}
		//ステート終了.
		if (m_ParentScene.m_isBattle)
		{
			ReqChangeState(MenuSceneMain.MenuState.BattleFriend);
		}
		else
		{
			ReqChangeState(MenuSceneMain.MenuState.FriendTop);
		}
		StateOut ();
		m_ParentScene.m_isBattle = false;
	}

	//==========================================================================
	//スクロールバーの生成.
	//==========================================================================
	private void CreateScroll() {
		//フレンドリストがnullでないなら。
		if (m_FriendScroll != null) {
			// Any earlier scroll is destroyed first, so each call rebuilds the list from the
			// current m_FriendList.
			Destroy(m_FriendScroll.gameObject);
		}
		if (m_ParentScene.m_FriendList.Count > 0) {
			//全てのフレンドリストを作成する。
			GameObject friend = Instantiate (m_FriendListPrefab);
			// The local position is set before SetParent with worldPositionStays false, so the (0,
			// 25) offset is kept relative to this screen.
			friend.transform.localPosition = new Vector3 (0, 25);//生成位置を少しずらす。（親バーの都合上）
			friend.transform.SetParent (this.transform, false);
			// As the first sibling, the scroll is drawn behind this screen's other children.
			friend.transform.SetAsFirstSibling ();
			m_FriendScroll = friend.GetComponent<FrienedScroll> ();

			m_FriendScroll.Init (m_ParentScene.m_FriendList.Count, CanvasCard.SIZE_TYPE.LIST_SINGLE);
			m_FriendScroll.SetNameButtonPressProc(OnNameButtonPress);
			// The scroll gets a new list holding the dictionary's values, in the dictionary's
			// enumeration order.
			m_FriendScroll.SetFriendInfoList(new List<FriendListInfo>(m_ParentScene.m_FriendList.Values));
			m_FriendScroll.RefreshFriend (false);

			//スクロールバーの位置を再生成。再生成前に座標保存して再生成後に反映させる(親バーのややこしい問題回避)
			Vector3 tempPos = m_FriendScroll.m_CustomScrollRect.content.anchoredPosition;
			m_FriendScroll.m_CustomScrollRect.Rebuild(UnityEngine.UI.CanvasUpdate.PostLayout);
			m_FriendScroll.m_CustomScrollRect.content.anchoredPosition = new Vector3(0, tempPos.y, tempPos.z);
			m_FriendScroll.m_CustomScrollRect.velocity = Vector2.zero;

			//Dragを無効に。
			m_FriendScroll.m_CustomScrollRect.horizontal = false;
			m_NullFriendText.gameObject.SetActive(false);
		}else{
			m_NullFriendText.gameObject.SetActive(true);
		}
		// The scrollbar and arrows show only with more than three friends: 4 friends shows them,
		// and 3 hides them.
		if (m_ParentScene.m_FriendList.Count > 3)
		{
			if (m_FriendScroll != null) 
			{
				m_FriendScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(true);
			}

			m_ArrowBtnLeft.gameObject.SetActive(true);
			m_ArrowBtnRight.gameObject.SetActive(true);
		}
		else
		{
			if (m_FriendScroll != null) 
			{
				m_FriendScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(false);
			}

			m_ArrowBtnLeft.gameObject.SetActive(false);
			m_ArrowBtnRight.gameObject.SetActive(false);
		}
	}
	public void OnNameButtonPress(string friend_id)
	{
		if(GetPhase() != (int)PHASE.UPDATE){
			return;
		}
		// In battle mode the tap asks for confirmation while holding FRIEND_DISP. Yes stores the
		// friend id and the FRIEND battle type, clears m_IsFriendCodeToBattle and moves to
		// BattleDeckSelect; No returns to UPDATE. Outside battle mode, the id is stored for
		// CONNECT_GET_RENTALCARD.
		if (m_ParentScene.m_isBattle)
		{
			SetPhase((int)PHASE.FRIEND_DISP);
				m_DialogMessage = m_ParentScene.m_FriendList[friend_id].m_UserName+StringTable.Instance.GetText("menu_battle_mathing_friend_confirm");
			GameObject obj = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
			obj.transform.SetParent(transform, false);
			CanvasDialog canvas_dialog = obj.GetComponent<CanvasDialog>();
			canvas_dialog.SetSortingLayer("GUI");
			canvas_dialog.SetOrderInLayer(25);
			canvas_dialog.Init(
				m_DialogMessage,
				new Vector3(0.0f, 20.0f, -10.0f),
					CanvasDialog.BTN_TYPE.YES_NO,
					new Vector3(0.0f, -130.0f),
				CanvasDialog.SIZE_TYPE.MIDIUM,
				m_NameFont);
			canvas_dialog.AddFade();

			// 開く
			canvas_dialog.Open();

			canvas_dialog.SetOnClickProc((bool isYes) => {
				if (isYes)
				{
					m_ParentScene.m_ChalengFriendId = friend_id;
					m_ParentScene.m_BattleType = GameDefine.BATTLE_TYPE.FRIEND;
					m_ParentScene.m_IsFriendCodeToBattle = false;
					//デッキ選択へ飛ばす。
					ReqChangeState(MenuSceneMain.MenuState.BattleDeckSelect);
					StateOut();
				}
				else
				{

					SetPhase((int)PHASE.UPDATE);
				}

				canvas_dialog.Close(()=> {
					// ダイアログを開放する.
					Destroy(canvas_dialog.gameObject);
				});
			});
		}
		else
		{
			m_OpenFriend = friend_id;
			SetPhase((int)PHASE.CONNECT_GET_RENTALCARD);
		}
	}

	/// <summary>
	/// Ignores cards with no card data or an empty id. Otherwise the detail canvas replaces the
	/// rental canvas, and closing the detail reopens the rental canvas.
	/// </summary>
	public void OnRentalCardPress(CanvasCard card_id) {
		if (card_id.m_CardInfo.m_Card == null) {
			return;
		}
		if (card_id.m_CardInfo.m_Card.id == string.Empty) {
			return;
		}

		// 決定 SE を鳴らす.
		DSM.Play ("SE", "02_menu01");

		if (m_CanvasCardDetail == null) {
			GameObject obj = Instantiate (m_CanvasCardDetailPrefab);
			obj.transform.SetParent (this.transform, false);
			m_CanvasCardDetail = obj.GetComponent<CanvasCardDetail> ();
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

	/// <summary>
	/// The rental canvas is closed while the delete confirmation is up. Yes sets UPDATE and sends
	/// the delete: on success the friend is removed from m_FriendList and the scroll is rebuilt
	/// before DIALOG shows the result, and on failure DIALOG shows the error. No reopens the rental
	/// canvas.
	/// </summary>
	public void FriendDeleateButtonPress(string friend_id) {
		m_CanvasRentalCard.Close(null);
		m_DialogMessage = StringTable.Instance.GetText("menu_friend_list_delete_confirm");
		GameObject obj = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
		obj.transform.SetParent(transform, false);
		CanvasDialog canvas_dialog = obj.GetComponent<CanvasDialog>();
		canvas_dialog.SetSortingLayer("GUI");
		canvas_dialog.SetOrderInLayer(25);
		canvas_dialog.Init(m_DialogMessage,
			CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM);
		canvas_dialog.AddFade();

		// 開く
		canvas_dialog.Open();

		canvas_dialog.SetOnClickProc((bool isYes) => {

			if (isYes) {
				SetPhase((int)PHASE.UPDATE);
				new ConnectFriendDelete(friend_id, delegate(ConnectBase connect, ResponseData response) {
					if (response.result) {
						m_ParentScene.m_FriendList.Remove(friend_id);
						CreateScroll();
						m_DialogMessage = StringTable.Instance.GetText("menu_friend_list_delete");
						SetPhase((int)PHASE.DIALOG);
					}
					else {
						m_DialogMessage = response.error;
						SetPhase((int)PHASE.DIALOG);
					}

				});
			} else {
				SetPhase((int)PHASE.UPDATE);
				m_CanvasRentalCard.Open();
			}

			canvas_dialog.Close(()=> {
				// ダイアログを開放する.
				Destroy(canvas_dialog.gameObject);
			});
		});
	}

	private void AutoScroll(EventButton button, bool right)
	{
		// Outside UPDATE, SetNotPlayOnceSE is called on the button and the press is dropped.
		if(GetPhase() != (int)PHASE.UPDATE){
			button.SetNotPlayOnceSE();
			return;
		}
		if (right)
		{
			m_FriendScroll.m_CustomScrollRect.StartAutoScrollRight();
		}
		else
		{
			m_FriendScroll.m_CustomScrollRect.StartAutoScrollLeft();
		}
	}
}
