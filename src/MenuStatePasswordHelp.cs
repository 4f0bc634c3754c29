/*
 * Password reminder screen. Start hides the parent's controls, prefills the ID from the
 * "state_param_id" state parameter, builds a dialog and enters CONNECT_GET_TEXT. That phase
 * fetches the screen's labels from the server. On success it moves to IN and fills the labels. On
 * failure it shows an error dialog and leaves through StateOut. IN fades in and rests in WAIT. OK
 * sends the ID with ConnectRemindPassword and shows the reply in the dialog during DIALOG, then
 * returns to WAIT. Return, or the OS back button, leaves for Title through OUT and EXIT.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;

class MenuStatePasswordHelp : MenuStateBase {

	//==========
	const string DIALOG_SORTING_LAYER_DEFAULT = "GUI";
	/// <summary>
	/// These are the dialog's normal layer and order. The failed text fetch raises the dialog to
	/// "Top"/301 and restores these values when it closes.
	/// </summary>
	const int DIALOG_ORDER_IN_LAYER_DEFAULT = 76;

	enum PHASE {
		CONNECT_GET_TEXT,
		IN,
		WAIT,
		CONNECT_REMIND_PASSWORD,
		DIALOG,
		OUT,
		EXIT,
	}

	enum TEXT_LABEL {
		RETURN_BTN,
		OK_BUTTON,
		REMIND_WARNING,
		INPUTT_CHAR_NUM,
		ADDRESS_INPUT_AREA,
		
		MAX,
	};
	/// <summary>
	/// Keys must stay in TEXT_LABEL order, because the response entries are mapped back by
	/// position. A new label needs an enum member before MAX and a key at the same index.
	/// </summary>
	readonly string[] TEXT_LABEL_LIST = new string[(int)TEXT_LABEL.MAX] {
		"word_return",
		"word_ok",
		"menu_password_help_warning",
		"menu_input_char_num",
		"menu_address_input",
	};

	// ID入力領域
	[SerializeField]
	private InputField m_IDInputText = null;
	// OKボタン
	[SerializeField]
	private CanvasDummyButton m_OKButton = null;
	// テキストボタン用
	[SerializeField]
	private Text m_ReturnBtnText;
	[SerializeField]
	private Text m_WarningText;
	// 入力領域表示用
	[SerializeField]
	private Text m_InputDefaultText;
	// 文字数表示用
	[SerializeField]
	private Text m_InputMsgText;

	CanvasDialog m_CanvasDialog;

	void Start()
	{
		// コントロールのボタンを非表示
		m_ParentScene.SetReturnBtnEnable(false);
		m_ParentScene.SetStateChangeButtonVisible(false);
		m_ParentScene.SetUserStatusVisible(false);

		// OKボタン生成
		m_OKButton.Instantiate();

		// 0 means no limit in Unity's InputField, so any ID length can be typed.
		m_IDInputText.characterLimit = 0;
		// ステートパラメータ取得
		string param = m_ParentScene.GetTakeStateParam("state_param_id");
		// The ID is filled only when the parameter is neither null nor empty. Otherwise the field
		// keeps its own content.
		if( !string.IsNullOrEmpty( param ) )
		{
			m_IDInputText.text = param;
		}

		//	ダイアログ作成
		var dialog = Instantiate( m_ParentScene.m_CanvasDialogPrefab );
		dialog.transform.SetParent( this.transform,false );
		m_CanvasDialog = dialog.GetComponent<CanvasDialog>();
		m_CanvasDialog.SetSortingLayer(DIALOG_SORTING_LAYER_DEFAULT);
		m_CanvasDialog.SetOrderInLayer( DIALOG_ORDER_IN_LAYER_DEFAULT );
		m_CanvasDialog.AddFade();


		// Registering ProcReturnBtn sends the back action through PressReturnButton, so it obeys
		// the same WAIT guard as the on-screen button.
		m_ReturnProc = this.ProcReturnBtn;

		SetPhase(PHASE.CONNECT_GET_TEXT);
	}

	protected override void UpdateProc()
	{
		switch ( GetPhase() ) {
		case (int)PHASE.CONNECT_GET_TEXT:
			if( IsPhaseInit() ) {
				new ConnectGetText (ConnectGetText.CreateRequest(TEXT_LABEL_LIST), (ConnectBase connect, ResponseData response) => {
					if (response.result) {
						// The phase moves to IN before the labels are parsed, so a missing or
						// empty payload still lets the screen open with its default texts.
						SetPhase (PHASE.IN);
						
						JsonData jsonData = response.data.ToObject();
						if (jsonData != null && jsonData.GetJsonType () != LitJson.JsonType.None) {
							Debug.Log ("GotTextData: " + jsonData.ToJson ());

							// データコレクション
							JsonData textData = jsonData.GetField("TextData");
							if (textData != null) {
								// Entry i is treated as TEXT_LABEL i. For example, entry 2 fills
								// m_WarningText. Extra entries fall to default and are ignored,
								// and an entry without "value" keeps the existing text.
								for (int i = 0; i < textData.Count; ++i)
								{
									JsonData content = textData [i].GetField ("value");
									if (content != null) {
										switch ((TEXT_LABEL)i) {
										case TEXT_LABEL.RETURN_BTN:
											m_ReturnBtnText.text = content.ToString ();
											break;
										case TEXT_LABEL.OK_BUTTON:
											m_OKButton.SetText (content.ToString ());
											break;
										case TEXT_LABEL.REMIND_WARNING:
											m_WarningText.text = content.ToString ();
											break;
										case TEXT_LABEL.INPUTT_CHAR_NUM:
											m_InputMsgText.text = content.ToString ();
											break;
										case TEXT_LABEL.ADDRESS_INPUT_AREA:
											m_InputDefaultText.text = content.ToString ();
											break;
										default:
											break;
										}
									}
								}
							}
						}

					} else {
						// The error dialog is raised to "Top"/301. On close the default layer is
						// restored and StateOut leaves for Title, because the screen cannot open
						// without its texts.
						m_CanvasDialog.SetSortingLayer("Top");
						m_CanvasDialog.SetOrderInLayer(301);
						m_CanvasDialog.Init(response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
						m_CanvasDialog.Open();
						m_CanvasDialog.SetOnClickProc(()=>{
							// ダイアログを戻した後に、前の状態へ
							m_CanvasDialog.Close(()=>{
								m_CanvasDialog.SetSortingLayer (DIALOG_SORTING_LAYER_DEFAULT);
								m_CanvasDialog.SetOrderInLayer (DIALOG_ORDER_IN_LAYER_DEFAULT);
								StateOut ();
							});
						});
					}
				});

			}
			break;

		case (int)PHASE.IN:
			if (IsPhaseInit()) {
				ConnectingIcon.HideForce();
				m_ParentScene.MenuFadeIn();
			}
			if (!m_ParentScene.IsMenuFade()) {
				SetPhase(PHASE.WAIT);
			}
			break;

		case (int)PHASE.WAIT:

			break;

		case (int)PHASE.CONNECT_REMIND_PASSWORD:
			if (IsPhaseInit()) {
				// 忘れたパスワードをリクエストし、結果をダイアログで表示
				new ConnectRemindPassword( m_IDInputText.text, (ConnectBase connect, ResponseData response ) => 
					{
						// "ERROR" is what remains when a successful reply lacks
						// RemindPasswordResultData.message. Successful replies use the LARGE
						// dialog and failures use MIDIUM.
						string txt = "ERROR";
						CanvasDialog.SIZE_TYPE type = CanvasDialog.SIZE_TYPE.MIDIUM;
						if (response.result) {
							type = CanvasDialog.SIZE_TYPE.LARGE;
							JsonData jsonData = response.data.ToObject();
							if (jsonData != null && jsonData.GetJsonType () != LitJson.JsonType.None) {
								JsonData sectionData = jsonData.GetField ("RemindPasswordResultData");
								if (sectionData != null) {
									JsonData message = sectionData.GetField("message");
									if (message != null) {
										Debug.Log ("<color=#a0f000>Get RemindPasswordResultData</color>");
										txt = message.ToString();
									}
								}
							}
						}else{
							txt = response.error;
						}

						// DIALOG has no case in UpdateProc. OK and return presses need WAIT, so
						// both are ignored until the dialog's close callback sets WAIT again.
						SetPhase(PHASE.DIALOG);
						m_CanvasDialog.Init(txt, CanvasDialog.BTN_TYPE.OK, type);
						m_CanvasDialog.Open();
						m_CanvasDialog.SetOnClickProc(()=>{
							// ダイアログを戻した後に、WAITへ
							m_CanvasDialog.Close(()=>{
								SetPhase(PHASE.WAIT);
							});
						});
					});
			}
			break;

		case (int)PHASE.OUT:
			// The fade-out starts only if the parent's menu fade-out has not already ended. EXIT
			// follows once no fade is running.
			if (IsPhaseInit() && !m_ParentScene.IsMenuFadeOutEnded()) {
				m_ParentScene.MenuFadeOut();
			}
			if (!m_ParentScene.IsMenuFade()) {
				SetPhase(PHASE.EXIT);
			}
			break;

		case (int)PHASE.EXIT:
			SetFinishState (true);
			break;

		}
	}

	public override void StateOut()
	{
		// Every exit goes to Title, whether it starts from the return button, the back button or a
		// failed text fetch.
		ReqChangeState(MenuSceneMain.MenuState.Title);
		SetPhase(PHASE.OUT);
	}

	/// OSバックボタンのコールバック処理
	public override void ProcReturnBtn()
	{
		PressReturnButton();
	}

	/// 決定ボタンのコールバック
	public void PressOKButton()
	{
		// The reminder can only be sent from WAIT, so repeated taps while a request or dialog is
		// open do nothing.
		if (GetPhase() != (int)PHASE.WAIT)
			return;

		SetPhase(PHASE.CONNECT_REMIND_PASSWORD);
	}

	public void PressReturnButton()
	{
		if(GetPhase() != (int)PHASE.WAIT)
			return;

		StateOut();
	}
}
