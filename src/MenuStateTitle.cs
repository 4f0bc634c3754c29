/*
 * Runs the title screen as a phase machine that UpdateProc steps once per frame. Start prepares
 * the UI, restores any saved login ID and password, and starts the web connection. Button handlers
 * act only in WAIT and choose the next phase. The login and password-help paths pass through
 * CONNECT_GET_CONNECTION and CONNECT_REQUEST_DATA, which then jump to the phase held in
 * m_NextPhase. Starting the game runs LOAD, an optional terms-of-service dialog and UPDATE_CHECK
 * before CHANGE_INIT requests the Init menu state. Every exit goes through OUT to EXIT, which
 * undoes the background and camera changes made in IN.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// タイトル
/// </summary>
class MenuStateTitle : MenuStateBase
{
	/// <summary>
	/// Key under which TO_PASSWORD_HELP hands the typed ID to the next state, and only when that ID
	/// is non-empty.
	/// </summary>
	public const string STATE_PARAM_ID = "state_param_id";
	/// <summary>
	/// Values are passed through SetPhase and GetPhase as ints, and UpdateProc switches on those
	/// ints.
	/// </summary>
	private enum PHASE
	{
		SAVE_CHECK			= 0,
		SAVE_BREAK			,
		IN					,
		CAUTION				,
		WAIT				,
		CONNECT_GET_CONNECTION,
		CONNECT_REQUEST_DATA,
		CONNECT_LOG_IN		,
		LOG_IN_FAILED		,
		CONNECT_INIT		,
		LOAD				,
		LOAD_ERROR			,
		MOVE_SAVE			,
		SAVE_ERROR			,
		ToS_WAIT			,
		UPDATE_CHECK		,
		UPDATE_INFO_WAIT	,
		CHANGE_INIT			,
		TO_CREATE_ACCOUNT	,
		TO_PASSWORD_HELP	,
		CAPACITY_SHORTAGE	,
		OUT					,
		EXIT				,
	}

	/// <summary>
	/// Preference key that the caution dialog's close callback sets to the string "true" or "false"
	/// from its toggle.
	/// </summary>
	public const string CAUTION_FLAG_NAME = "title_caution_flag";
	/// <summary>
	/// Preference key that LOAD compares with the exact string "true". Only a yes in the terms
	/// dialog writes it, so a missing key shows the dialog again.
	/// </summary>
	public const string AGREE_ToS = "title_agree_terms_of_service";

	public const int NECESSARY_CAPACITY = 5;

	// ID・パスワード保存用の暗号化キー
	private const string ID_PASS_ENCRYPT_KEY = "ENCRYPT_KEY_PLACEHOLDER";
	private const string ID_PASS_ENCRYPT_IV = "ENCRYPT_IV_PLACEHOLDER";

	FadeGUI				m_FadeGUI = null;
	Canvas				m_DialogCanvas = null;
	[SerializeField] private InputField		m_IDInputText = null;
	[SerializeField] private InputField		m_PassInputText = null;
	[SerializeField] private Text				m_VersionText = null;
	[SerializeField] private Text				m_CopyrightText = null;
	[SerializeField] private Toggle				m_IDSaveToggle = null;
	[SerializeField] private Text				m_IDSaveText = null;

	// ログインウィンドウ
	[SerializeField] private GameObject			m_LoginWindow = null;

	// ボタン
	[SerializeField] private CanvasDummyButton	m_LoginButton = null;
	[SerializeField] private CanvasDummyButton	m_CreateAccountButton = null;
	[SerializeField] private CanvasDummyButton	m_StartGameButton = null;
	[SerializeField] private RectTransform		m_CreateAccountRectTransform = null;
	[SerializeField] private GameObject			m_PasswordHelpButton = null;
	[SerializeField] private Text				m_PasswordHelpButtonText = null;

	[SerializeField] private GameObject			m_CanvasCautionDialogPrefab = null;
	[SerializeField] private GameObject			m_CanvasDialogScrollPrefab = null;
	[SerializeField] private Font				m_CanvasDialogScrollFont = null;
	/// <summary>
	/// The phase that CONNECT_REQUEST_DATA moves to. PressLoginButton and PressPasswordHelpButton
	/// set it before entering CONNECT_GET_CONNECTION, so the shared connection steps end at the
	/// right place.
	/// </summary>
	PHASE				m_NextPhase = PHASE.SAVE_CHECK;
	/// <summary>
	/// Text that LOG_IN_FAILED shows. It is filled by a failed login or connection and by the
	/// cache-clear handler.
	/// </summary>
	string				m_ConnectErrorMessage = string.Empty;
	bool				m_RequestDataConnect = false;
	MenuTitleBG			m_MenuTitleBG = null;
	bool				m_IsSaveBreak = false;

	/// <summary>
	/// A single dialog created in Start and reused, through a fresh Init each time, for connection
	/// errors and the save-break prompts. LOG_IN_FAILED and CAPACITY_SHORTAGE instead build and
	/// destroy their own dialog.
	/// </summary>
	CanvasDialog		m_CanvasDialog = null;

	/// <summary>
	/// 初期化
	/// </summary>
	void	Start()
	{
		SessionDataManager.SetCommonData( false );

		m_ParentScene.PlayBGM();

		// The fade starts hidden, and CHANGE_INIT later fades it to leave the screen.
		m_FadeGUI = Instantiate( m_ParentScene.m_FadeGUIPrefab ).GetComponent<FadeGUI>();
		m_FadeGUI.SetParent( transform );
		m_FadeGUI.SetVisible( false );

		m_ParentScene.SetReturnBtnEnable( false );
		m_ParentScene.SetStateChangeButtonVisible( false );
		m_ParentScene.SetUserStatusVisible( false );
		m_ParentScene.SetUIBtnEnable( false );

		m_LoginButton.Instantiate();
		m_LoginButton.m_CanvasButton.SetTextFromStringTable( "menu_title_login", true );
		m_CreateAccountButton.Instantiate();
		m_CreateAccountButton.m_CanvasButton.SetTextFromStringTable( "menu_title_create_new_account", true );
		m_StartGameButton.Instantiate();
		m_StartGameButton.m_CanvasButton.SetTextFromStringTable( "menu_title_start_game", false );
		m_StartGameButton.gameObject.SetActive( false );
		m_PasswordHelpButtonText.text = StringTable.Instance.GetText( "menu_title_password_help_button" );
		m_CopyrightText.text = StringTable.Instance.GetText( "menu_title_copyright" );
		m_IDSaveText.text = StringTable.Instance.GetText( "menu_title_save_id_password" );

		// The same layout step runs again from UpdateProc whenever the parent scene reports a
		// changed screen size.
		UpdateStretchTextPos();

		m_IDInputText.placeholder . GetComponent<Text>().text = StringTable.Instance.GetText( "menu_address_input" );
		m_PassInputText.placeholder . GetComponent<Text>().text = StringTable.Instance.GetText( "menu_password_input" );

		m_VersionText.text = "Ver.2.3.0." + 1323.ToString();

		GameObject dialog_prefab = Instantiate( m_ParentScene.m_CanvasDialogPrefab );
		dialog_prefab.transform.SetParent( transform, false );
		m_CanvasDialog = dialog_prefab.GetComponent<CanvasDialog>();
		m_CanvasDialog.SetSortingLayer( "GUI" );
		m_CanvasDialog.SetOrderInLayer( 25 );
		m_CanvasDialog.AddFade();
		
		// The older plain entry is read first. Only when it is empty is the encrypted entry read
		// and decrypted. A non-empty result is split at the comma into ID and password, and the
		// save toggle is turned on.
		string nowText = PlayerPrefs.GetString( "SAVE_ID_PASS", string.Empty );
		
		//暗号化されたIDPassがあるかどうか
		if (nowText == string.Empty)
		{
			nowText = PlayerPrefs.GetString( "SAVE_ENCRYPT_ID_PASS", string.Empty );
			if (!string.IsNullOrEmpty(nowText)){
				nowText = StringEncrypter.DecryptString (nowText, ID_PASS_ENCRYPT_KEY, ID_PASS_ENCRYPT_IV, false);
			}
		 }
		if ( nowText != string.Empty ){

			string[] idpass = nowText.Split(',');
			m_IDInputText.text = idpass[0];
			m_PassInputText.text = idpass[1];
			m_IDSaveToggle.isOn = true;
		}
		
		m_MenuTitleBG = gameObject.GetComponentInChildren<MenuTitleBG>();
		ConnectingIcon.HideForce();

		m_IsSaveBreak = false;

		// The web connection starts here so that UPDATE_CHECK can later poll its state instead of
		// starting it then.
		Webview.Instance.StartConect ();

		SetPhase( (int)PHASE.SAVE_CHECK );
	}

	/// <summary>
	/// 破棄.
	/// </summary>
	public override void Destroy()
	{
	}

	/// <summary>
	/// 更新
	/// </summary>
	protected override void UpdateProc()
	{
		// Each case either waits or sets the next phase. LOAD, MOVE_SAVE and SAVE_CHECK do their
		// work in the same frame they are seen.
		int			phase = GetPhase();

		if ( m_ParentScene.m_ChangedScreenSize )
		{
			UpdateStretchTextPos();
		}

		switch( phase )
		{
		// Hides the login window, the create-account button and the password-help button, clears
		// the connect flag and moves straight on to IN.
		case (int)PHASE.SAVE_CHECK:
			m_LoginWindow.SetActive( false );
			m_CreateAccountButton.gameObject.SetActive( false );
			m_PasswordHelpButton.SetActive( false );
			ConnectDefine.SetConnectFlag( false );
			SetPhase( (int)PHASE.IN );
			break;

		case (int)PHASE.IN:
			if ( IsPhaseInit() )
			{
				// パーツ回収しつつ、カメラのclearFlagsをDepthに。
				MenuSceneMain.Instance.m_BgRoot.SetActive( false );
				// Depth-only clearing goes with hiding the menu's background root. EXIT sets both
				// back, to Skybox and active.
				Camera.main.clearFlags = CameraClearFlags.Depth;
				m_ParentScene.MenuFadeIn( 0.2f );
			}
			// The title background starts only after the menu fade-in has finished, and then the
			// screen goes idle in WAIT.
			if ( !m_ParentScene.IsMenuFade() )
			{
				m_MenuTitleBG.PlayBG();
				SetPhase( (int)PHASE.WAIT );
			}
			break;

		case (int)PHASE.CAUTION:
			if ( IsPhaseInit() )
			{
				GameObject prefab = Instantiate( m_CanvasCautionDialogPrefab );
				prefab.transform.SetParent( transform, false );
				CanvasModeOutlinePopup canvas = prefab.GetComponent<CanvasModeOutlinePopup>();
				canvas.SetOutlineType( CanvasModeOutlinePopup.OUTLINE_TYPE.TITLE_CAUTION );
				canvas.Open();
				canvas.SetClosedProc( ( bool is_toggle_on ) =>
				{
					PlayerPrefs.SetString( CAUTION_FLAG_NAME, ( is_toggle_on ) ? "true" : "false" );
					PlayerPrefs.Save();
					SetPhase( (int)PHASE.WAIT );
				});
			}
			break;

		case (int)PHASE.WAIT:
			// WAIT is the idle phase. Every Press handler returns at once in any other phase, so
			// presses made during a connection or a dialog are ignored.
			UpdateInputFieldFocus();
			break;

		// サーバー接続
		case (int)PHASE.CONNECT_GET_CONNECTION:
			if ( IsPhaseInit() )
			{
				new ConnectGetConnection( delegate( ConnectBase connect, ResponseData response )
				{
					if( response.result )
					{
						// Reads ConnectionData.url from the reply. Any missing level skips the URL
						// update but still moves on to CONNECT_REQUEST_DATA.
						JsonData	json = JsonDataExtensions.ToObject( response.data );
						if ( json != null && json.GetJsonType() != JsonType.None )
						{
							JsonData	connectionInfo = JsonDataExtensions.GetField( json, "ConnectionData" );
							if ( connectionInfo != null )
							{
								JsonData jsonData = JsonDataExtensions.GetField( connectionInfo, "url" );
								if ( jsonData != null )
								{
									Debug.Log("<color=#a0f000>GetConnection Url: "+ jsonData.ToString()+"</color>");
									// When the server URL differs from the stored one, the session
									// encryption key is reset to empty strings before the new URL
									// is kept. CONNECT_REQUEST_DATA checks that key next.
									if (ConnectDefine.GOT_URL != jsonData.ToString())
									{
										SessionDataManager.SetEncryptionKey(string.Empty,string.Empty);
									}
									ConnectDefine.GOT_URL = jsonData.ToString();
								}
							}
						}
						// When ConnectBase.IsFaildedSave() reports true, the phase is not changed
						// here.
						if ( !ConnectBase.IsFaildedSave() )
						{
							SetPhase( (int)PHASE.CONNECT_REQUEST_DATA );
						}
					}
					else
					{
						// On failure the connecting icon is hidden, and the user returns to WAIT
						// only after pressing OK and the shared dialog has closed.
						ConnectingIcon.HideForce();
						m_ConnectErrorMessage = response.error;
						m_CanvasDialog.Init( m_ConnectErrorMessage, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
						m_CanvasDialog.Open();
						m_CanvasDialog.SetOnClickProc( delegate()
						{
							m_CanvasDialog.Close( delegate()
							{
								SetPhase( (int)PHASE.WAIT );
							} );
						} );
					}
				});
			}
			break;
		// リクエストデータ取得
		case (int)PHASE.CONNECT_REQUEST_DATA:
			if ( IsPhaseInit() )
			{
			// If an encryption key already exists, the request-data call is skipped and the flow
			// goes straight to m_NextPhase.
			if ( SessionDataManager.IsExistEncryotionKey() == true )
				{
					SetPhase( (int)m_NextPhase );
				}
				else
				{
				new ConnectGetRequestData( delegate( ConnectBase connect, ResponseData response )
				{
					if( response.result )
					{
						if ( !ConnectBase.IsFaildedSave() )
						{
							SetPhase( (int)m_NextPhase );
						}
					}
					else
					{
						ConnectingIcon.HideForce();
						m_ConnectErrorMessage = response.error;
						m_CanvasDialog.Init( m_ConnectErrorMessage, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
						m_CanvasDialog.Open();
						m_CanvasDialog.SetOnClickProc( delegate()
						{
							m_CanvasDialog.Close( delegate()
							{
										SetPhase( (int)PHASE.WAIT );
							} );
						} );
					}
				});
			}
			}
			break;
		// ログイン
		case (int)PHASE.CONNECT_LOG_IN:
			if ( IsPhaseInit() )
			{
				// The login request sends the two input fields as typed, under the keys
				// private_user_id and password.
				Dictionary<string, string> connectData = new Dictionary<string, string>();
				connectData.Add ("private_user_id", m_IDInputText.text);
				connectData.Add ("password", m_PassInputText.text);
				new ConnectLogin(connectData, 
				                                           delegate(ConnectBase connect, ResponseData response) {
					// If saving has failed, nothing is done and the phase stays CONNECT_LOG_IN.
					if (ConnectBase.IsFaildedSave()) {
					    // 保存失敗チェック
					} else if( response.result ) {
						// With the toggle on, the ID and password are joined with a comma,
						// encrypted, Base64-encoded and stored under SAVE_ENCRYPT_ID_PASS. With it
						// off, that entry is emptied.
						if ( m_IDSaveToggle.isOn )
						{
							string s = m_IDInputText.text+ "," + m_PassInputText.text;
							s = Convert.ToBase64String( StringEncrypter.EncryptString( s, ID_PASS_ENCRYPT_KEY, ID_PASS_ENCRYPT_IV, false ));
							PlayerPrefs.SetString( "SAVE_ENCRYPT_ID_PASS", s);
						}
						else
						{
							PlayerPrefs.SetString( "SAVE_ENCRYPT_ID_PASS", string.Empty );
						}
						PlayerPrefs.SetString( "SAVE_ID_PASS" , string.Empty ); //暗号化以前のフォーマットが残っていたら削除する
						PlayerPrefs.Save();
						// A new login clears the parent scene's login-bonus flag and gacha card
						// list.
						m_ParentScene.m_isLoginBonus = false;
						m_ParentScene.m_GachaCardList.Clear();
						// The save-failure check runs again after the preference writes and before
						// moving on to CONNECT_INIT.
						if ( !ConnectBase.IsFaildedSave() ) {
							SetPhase( (int)PHASE.CONNECT_INIT );
						}
					} else {
						m_ConnectErrorMessage = response.error;
						SetPhase( (int)PHASE.LOG_IN_FAILED );
					}
				});
			}
			break;
		// ログイン失敗
		case (int)PHASE.LOG_IN_FAILED:
			if ( IsPhaseInit() )
			{
				// Builds its own dialog for m_ConnectErrorMessage. The cache-clear handler uses
				// this same phase to show its completion text.
				ConnectingIcon.HideForce();
				GameObject	prefab = Instantiate( m_ParentScene.m_CanvasDialogPrefab );
				prefab.transform.SetParent( transform, false );
				CanvasDialog	canvas_dialog = prefab.GetComponent<CanvasDialog>();
				canvas_dialog.SetSortingLayer( "GUI" );
				canvas_dialog.SetOrderInLayer( 25 );
				canvas_dialog.Init( m_ConnectErrorMessage, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
				canvas_dialog.AddFade();
				canvas_dialog.Open();
				canvas_dialog.SetOnClickProc( delegate()
				{
					// The phase is back to WAIT before the close animation starts, and the dialog
					// object is destroyed once it has closed.
					SetPhase( (int)PHASE.WAIT );
					canvas_dialog.Close( delegate()
					{
						GameObject.Destroy( canvas_dialog.gameObject );
					});
				});
			}
			break;
		// 初期化
		case (int)PHASE.CONNECT_INIT:
			if ( IsPhaseInit() )
			{
				new ConnectInit( delegate( ConnectBase connect, ResponseData response )
				{
					if( response.result )
					{
						// After a successful init the connect flag is cleared and the screen moves
						// on to CHANGE_INIT.
						ConnectDefine.SetConnectFlag(false);
						SetPhase( (int)PHASE.CHANGE_INIT );
					}
					else
					{
						m_CanvasDialog.Init( response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
						m_CanvasDialog.Open();
						m_CanvasDialog.SetOnClickProc( delegate()
					    	{
								m_CanvasDialog.Close( delegate()
								{
									// A failed init goes back to CONNECT_INIT rather than WAIT
									// once OK is pressed.
									SetPhase( (int)PHASE.CONNECT_INIT );
								} );
							} );
					}
				});
			}
			break;

		// ローカルファイル読み込み
		case (int)PHASE.LOAD:
			// LOAD has no init guard, so every branch below must leave LOAD in the same frame. The
			// terms branch sets ToS_WAIT before it builds its dialog.
			DeckManager.InitTutorialDeck(0);
			ConnectDefine.SetConnectFlag(false);
				// PlayerPrefs.GetString returns an empty string for a missing key, so a player who
				// has never agreed is shown the terms dialog.
				bool	is_agree_rule= (PlayerPrefs.GetString( AGREE_ToS ) == "true" ) ? true : false;
				if ( is_agree_rule )
				{
					// Webview の状態にあわせて返事を聞かずに更新チェックに移る。
					if ( Webview.Instance != null )
					{
						SetPhase( (int)PHASE.UPDATE_CHECK );
					}
					else
					{
						SetPhase( (int)PHASE.CHANGE_INIT );
					}
				}
				else
				{
					SetPhase( (int)PHASE.ToS_WAIT );
					// Builds a scrolling YES/NO dialog for the rules text. It adds an empty text
					// element, sets its font and left alignment, and turns off its outline.
					GameObject	prefab = Instantiate( m_CanvasDialogScrollPrefab );
					prefab.transform.SetParent( transform, false );
					CanvasDialogScroll	canvas_dialog = prefab.GetComponent<CanvasDialogScroll>();
					canvas_dialog.SetSortingLayer( "GUI" );
					canvas_dialog.SetOrderInLayer( 75 );
					canvas_dialog.AddFade();
					// ToS 用の改造
					GameObject textObj = canvas_dialog.GetText( canvas_dialog.AddText( string.Empty ) ).gameObject;
					Text text = textObj.GetComponent<Text>();
					text.font = m_CanvasDialogScrollFont;
					text.alignment = TextAnchor.MiddleLeft;
					textObj.GetComponent<Outline>().enabled = false;

					canvas_dialog.Init( StringTable.Instance.GetText( "menu_rule" ), CanvasDialogScroll.BTN_TYPE.YES_NO, CanvasDialogScroll.SIZE_TYPE.INFO_DIALOG );
					canvas_dialog.Open();
					canvas_dialog.SetOnClickProc( ( bool is_yes )=>
					{
						// The click handler is cleared first, so further clicks during the close
						// do nothing.
						canvas_dialog.SetOnClickProc( (Action)null );
						if ( is_yes )
						{
							// Webview の状態にあわせて返事を聞かずに更新チェックに移る。
							if ( Webview.Instance != null )
							{
								SetPhase( (int)PHASE.UPDATE_CHECK );
							}
							else
							{
								SetPhase( (int)PHASE.CHANGE_INIT );
							}
							// Agreement is stored only on yes. No returns to WAIT without storing
							// it, so the next start press asks again.
							PlayerPrefs.SetString( AGREE_ToS, "true" );
							PlayerPrefs.Save();
						}
						else
						{
							SetPhase( (int)PHASE.WAIT );
						}
						canvas_dialog.Close(delegate() { Destroy( prefab ); }  );
					});
				}
			break;

		// Goes straight to CHANGE_INIT after clearing the connect flag.
		case (int)PHASE.MOVE_SAVE:
			ConnectDefine.SetConnectFlag(false);
			SetPhase( (int)PHASE.CHANGE_INIT );
			break;

		// Idle while the terms dialog is open. The dialog's click handler chooses the next phase.
		case (int)PHASE.ToS_WAIT:
			break;
			
		// アップデートチェック
		case (int)PHASE.UPDATE_CHECK:
		{
			// Stays in UPDATE_CHECK, because this break leaves the switch, until the web
			// connection reports Error or End.
			if ( Webview.Instance != null )
			{
				if ( Webview.Instance.GetConnectState() != Webview.EWebConnectState.Error
				    && Webview.Instance.GetConnectState() != Webview.EWebConnectState.End )
				{
					break;
				}
				// If a newer version is reported, UPDATE_INFO_WAIT, which has no case, holds the
				// flow until OK is pressed. Closing the dialog then destroys it and moves on to
				// CHANGE_INIT.
				if ( Webview.Instance.CheckNewVertion())
				{
					SetPhase( (int)PHASE.UPDATE_INFO_WAIT );
					GameObject	prefab = Instantiate( m_CanvasDialogScrollPrefab );
					prefab.transform.SetParent( transform, false );
					CanvasDialogScroll	canvas_dialog = prefab.GetComponent<CanvasDialogScroll>();
					canvas_dialog.SetSortingLayer( "GUI" );
					canvas_dialog.SetOrderInLayer(75);
					canvas_dialog.AddFade();
					GameObject textObj = canvas_dialog.GetText( canvas_dialog.AddText( string.Empty ) ).gameObject;
					Text text = textObj.GetComponent<Text>();
					text.font = m_CanvasDialogScrollFont;
					text.alignment = TextAnchor.MiddleCenter;
					textObj.GetComponent<Outline>().enabled = false;
					canvas_dialog.Init( StringTable.Instance.GetText( "menu_update_info" ), CanvasDialogScroll.BTN_TYPE.OK, CanvasDialogScroll.SIZE_TYPE.MEDIUM );
					canvas_dialog.Open();
					canvas_dialog.SetOnClickProc( ()=>
					                             {
						canvas_dialog.SetOnClickProc( (Action)null );
						canvas_dialog.Close( delegate() { Destroy( prefab );
							SetPhase( (int)PHASE.CHANGE_INIT ); }  );
					});

				}
				else
				{
					// A check that ended in Error still leads on to CHANGE_INIT, after an info
					// dialog. An End state with no new version goes on at once.
					if ( Webview.Instance.GetConnectState() == Webview.EWebConnectState.Error )
					{
						// アップデートチェックができなくてもゲームをスタートさせる
						SetPhase( (int)PHASE.UPDATE_INFO_WAIT );
						GameObject	prefab = Instantiate( m_CanvasDialogScrollPrefab );
						prefab.transform.SetParent( transform, false );
						CanvasDialogScroll	canvas_dialog = prefab.GetComponent<CanvasDialogScroll>();
						canvas_dialog.SetSortingLayer( "GUI" );
						canvas_dialog.SetOrderInLayer(75);
						canvas_dialog.AddFade();
						GameObject textObj = canvas_dialog.GetText( canvas_dialog.AddText( string.Empty ) ).gameObject;
						Text text = textObj.GetComponent<Text>();
						text.font = m_CanvasDialogScrollFont;
						text.alignment = TextAnchor.MiddleCenter;
						textObj.GetComponent<Outline>().enabled = false;
						canvas_dialog.Init( StringTable.Instance.GetText( "menu_update_info_error" ), CanvasDialogScroll.BTN_TYPE.OK, CanvasDialogScroll.SIZE_TYPE.MEDIUM );
						canvas_dialog.Open();
						canvas_dialog.SetOnClickProc( ()=>
	                             {
							canvas_dialog.SetOnClickProc( (Action)null );
							canvas_dialog.Close( delegate() { Destroy( prefab );
								SetPhase( (int)PHASE.CHANGE_INIT ); }  );
						});
					}
					else
					{
						SetPhase( (int)PHASE.CHANGE_INIT );
					}
				}
			}
			else
			{
				// Without a Webview instance the update check is skipped.
				SetPhase( (int)PHASE.CHANGE_INIT );
			}
			break;
		}
		case (int)PHASE.CHANGE_INIT:
			// Starts the fade and requests the Init menu state once. StateOut is called on the
			// first frame the fade reports finished.
			if ( IsPhaseInit() )
			{
				m_FadeGUI.StartFade( false, 0.2f );
				ReqChangeState( MenuSceneMain.MenuState.Init );
			}
			if ( !m_FadeGUI.IsFade() )
			{
				StateOut();
			}
			break;

		case (int)PHASE.TO_CREATE_ACCOUNT:
			if ( IsPhaseInit() )
			{
				// Requests the Rule state and leaves at once, without the FadeGUI fade. OUT still
				// fades the menu.
				ReqChangeState( MenuSceneMain.MenuState.Rule );
				StateOut();
			}
			break;

		case (int)PHASE.TO_PASSWORD_HELP:
			if ( IsPhaseInit() )
			{
				ReqChangeState( MenuSceneMain.MenuState.PasswordHelp );
				StateOut();
				string id = m_IDInputText.text;
				if ( !string.IsNullOrEmpty( id ) )
				{
					// The ID is handed over after StateOut, which is still within this frame and
					// before OUT runs.
					m_ParentScene.SetGiveStateParam( STATE_PARAM_ID, id );
				}
			}
			break;

		case (int)PHASE.OUT:
			if ( IsPhaseInit() )
			{
				// Starts the menu fade-out once, and moves to EXIT when it ends.
				m_ParentScene.MenuFadeOut( 0.2f );
			}
			if ( !m_ParentScene.IsMenuFade() )
			{
				SetPhase( (int)PHASE.EXIT );
			}
			break;

		case (int)PHASE.CAPACITY_SHORTAGE:
			if ( IsPhaseInit() )
			{
				GameObject	prefab = Instantiate( m_ParentScene.m_CanvasDialogPrefab );
				prefab.transform.SetParent( transform, false );
				CanvasDialog	canvas_dialog = prefab.GetComponent<CanvasDialog>();
				canvas_dialog.SetSortingLayer( "GUI" );
				canvas_dialog.SetOrderInLayer( 25 );
				// Shows the capacity-shortage text in its own dialog. The phase returns to WAIT as
				// soon as OK is pressed, and the dialog is destroyed after it closes.
				canvas_dialog.Init( StringTable.Instance.GetText( "ERRSTR_CAPACITY_SHORTAGE" ), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
				canvas_dialog.AddFade();
				canvas_dialog.Open();
				canvas_dialog.SetOnClickProc( delegate()
				{
					SetPhase( (int)PHASE.WAIT );
					canvas_dialog.Close( delegate()
					{
						GameObject.Destroy( canvas_dialog.gameObject );
					});
				});
			}
			break;

		// 終了
		case (int)PHASE.EXIT:
			// Undoes what IN changed, then marks this state as finished.
			MenuSceneMain.Instance.m_BgRoot.SetActive( true );
			Camera.main.clearFlags = CameraClearFlags.Skybox;
			SetFinishState( true );
			break;
		}
	}

	/// <summary>
	/// 状態終了
	/// </summary>
	public override void StateOut()
	{
		SetPhase( (int)PHASE.OUT );
	}

	/// <summary>
	/// 戻るボタン押下
	/// </summary>
	public override void ProcReturnBtn()
	{
	}
	
	/// <summary>
	/// InputFieldのフォーカス
	/// </summary>
	private void UpdateInputFieldFocus()
	{
	}

	/// <summary>
	/// 新規作成ボタン押下.
	/// </summary>
	public void PressCreateAccountButton()
	{
		if ( GetPhase() != (int)PHASE.WAIT )
		{
			return;
		}

		// Clears the connect flag, then either shows the capacity dialog or leaves for the Rule
		// state.
		ConnectDefine.SetConnectFlag(false);
		if( !IsNecessaryCapacityCheck() )
		{
	    	SetPhase( (int)PHASE.CAPACITY_SHORTAGE );
		}
	    else
	    {	
		    SetPhase((int)PHASE.TO_CREATE_ACCOUNT);
	    }
	}
	
	/// <summary>
	/// ログインボタン押下.
	/// </summary>
	public void PressLoginButton()
	{
		if ( GetPhase() != (int)PHASE.WAIT )
		{
			return;
		}
		if( !IsNecessaryCapacityCheck() )
		{
	    	SetPhase( (int)PHASE.CAPACITY_SHORTAGE );
		}
	    else
	    {		
			// Only the login path shows the connecting icon here. The error branches of the
			// connection phases hide it again.
			ConnectingIcon.DispForce( 0, "Top", 500 );
			// m_NextPhase must be set before CONNECT_GET_CONNECTION, because CONNECT_REQUEST_DATA
			// reads it when the shared steps finish.
			m_NextPhase = PHASE.CONNECT_LOG_IN;
			SetPhase( (int)PHASE.CONNECT_GET_CONNECTION );
	    }
	}

	/// <summary>
	/// キャッシュクリアボタン押下.
	/// </summary>
	public void PressCacheClearButton()
	{
		if ( GetPhase() != (int)PHASE.WAIT )
		{
			return;
		}

		// Clears Unity's asset cache, then reuses LOG_IN_FAILED to show the completion message and
		// return to WAIT.
		Caching.CleanCache();
		m_ConnectErrorMessage = StringTable.Instance.GetText( "menu_title_cache_clear_complate" );
		SetPhase( (int)PHASE.LOG_IN_FAILED );
	}

	/// <summary>
	/// パスワードヘルプボタン
	/// </summary>
	public void PressPasswordHelpButton()
	{
		if ( GetPhase() != (int)PHASE.WAIT )
		{
			return;
		}
		// Password help needs the connection steps first, so it routes through
		// CONNECT_GET_CONNECTION with TO_PASSWORD_HELP as the target.
		m_NextPhase = PHASE.TO_PASSWORD_HELP;
		SetPhase( (int)PHASE.CONNECT_GET_CONNECTION );
	}

	public void PressStartGame()
	{
		if ( GetPhase() != (int)PHASE.WAIT )
		{
			return;
		}
		// With the save-break flag set, the delete prompt opens and the phase becomes SAVE_BREAK,
		// which has no case, so the dialog callbacks move the flow on. Otherwise LOAD starts the
		// game path.
		if ( m_IsSaveBreak )
		{
			SetSaveBreakFlow();
			SetPhase( (int)PHASE.SAVE_BREAK );
		}
		else
		{
			SetPhase( (int)PHASE.LOAD );
		}
	}

	/// <summary>
	/// Uses the shared dialog. Yes deletes the data of each listed manager, shows a completion
	/// message, and on OK requests the Title state and leaves. No closes the dialog and returns to
	/// WAIT.
	/// </summary>
	private void SetSaveBreakFlow()
	{
		m_CanvasDialog.Init( StringTable.Instance.GetText( "menu_title_save_break" ), CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM );
		m_CanvasDialog.Open();
		m_CanvasDialog.SetOnClickProc( delegate( bool is_yes )
		{
			if ( is_yes )
			{
				// セーブデータ削除
				UserStatusManager.DataDelete();
				DeckManager.DataDelete();
				UserCardDataManager.DataDelete();
				DigitalItemBattleBgManager.DataDelete();
				DigitalItemBattleEffectManager.DataDelete();
				DigitalItemCardSleeveManager.DataDelete();
				DigitalItemDeckSlotManager.DataDelete();
				DigitalItemMatchingMessageManager.DataDelete();
				DigitalItemMenuCharManager.DataDelete();
				FriendNameManager.DataDelete();
				MissionDataManager.DataDelete();

				m_CanvasDialog.Init( StringTable.Instance.GetText( "menu_title_save_delete_complete" ), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
				m_CanvasDialog.Open();
				m_CanvasDialog.SetOnClickProc( delegate()
				{
					ReqChangeState( MenuSceneMain.MenuState.Title );
					StateOut();
				} );
			}
			else
			{
				m_CanvasDialog.Close( delegate()
				{
					SetPhase( (int)PHASE.WAIT );
				} );
			}
		});
	}

	/// <summary>
	/// サーバ上の上限時間取得（所詮はO/Sの時間、辻褄合わせする）
	/// </summary>
	private long GetServerDeadlineTime()
	{
		DateTime time = new DateTime();
		time = new DateTime( 2016, 12, 22, 14, 59, 59, DateTimeKind.Utc );
		var start   = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ); 
		return (long)(time - start).TotalSeconds; 
	}

	/// <summary>
	/// Anchors are first reset to the centre, so repeated calls after a screen-size change don't
	/// add up the offset.
	/// </summary>
	private void UpdateStretchTextPos()
	{
		// 座標調整
		m_VersionText.rectTransform.anchorMax = m_VersionText.rectTransform.anchorMin = Vector2.one * 0.5f;
		m_CopyrightText.rectTransform.anchorMax = m_CopyrightText.rectTransform.anchorMin = Vector2.one * 0.5f;

		if( GameDefine.STRETCH_VERTICAL_UI )
		{
			float scaleRatio = Screen.width / 1136.0f;
			float screenTop = 639 * scaleRatio;
			float extendHeight = Screen.height - screenTop;	// 伸びた領域の高さ
			float extendRatio = extendHeight / Screen.height * 0.5f;

			Vector2 offset = new Vector2( 0.0f, -extendRatio );
			m_VersionText.rectTransform.anchorMin -= offset;
			m_VersionText.rectTransform.anchorMax -= offset;
			m_CopyrightText.rectTransform.anchorMin += offset;
			m_CopyrightText.rectTransform.anchorMax += offset;
		}
	}

	// 残容量が必要かどうか
	private bool IsNecessaryCapacityCheck()
	{
    	return true;
	}
}
