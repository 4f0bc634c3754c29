/*
 * Runs the account-creation screen as a phase machine stepped by UpdateProc. IN fades the menu in
 * and WAIT takes input; the OK button moves to ID_CREATE, which checks the re-entered password and
 * registers through ConnectRegister, and DIALOG shows the outcome. After a successful
 * registration, the dialog's OK stores the credentials and LOG_IN logs in with them, reading any
 * login-bonus card into the parent scene before OUT fades out and EXIT finishes. A failed check or
 * registration returns to WAIT, and the return button, honoured only in WAIT, requests the Rule
 * state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using LitJson;

internal class MenuStateCreateAccount : MenuStateBase
{
	/// <summary>
	/// Phases are compared as plain integers elsewhere in this class: WAIT is 1, the literal the
	/// button handlers test, so reordering these values changes which phase accepts input.
	/// </summary>
	private enum PHASE
	{
		IN = 0,
		WAIT,
		ID_CREATE,
		PASS_CREATE,
		DIALOG,
		LOG_IN,
		OUT,
		EXIT,
	}
	
	private FadeGUI				m_FadeGUI;

	private Canvas				m_DialogCanvas;
	
	[SerializeField]
	private Text[]				m_InputMsgText;
	[SerializeField]
	private Text				m_TitleText;

	[SerializeField]
	private InputField			m_IDInputText;
	[SerializeField]
	private InputField			m_PassInputText;
	[SerializeField]
	private InputField			m_ReInputText;
	[SerializeField]
	private Toggle				m_IDSaveToggle;
	[SerializeField]
	private CanvasDummyButton	m_OKButton;

	private string				m_DialogMessage;
	/// <summary>
	/// Reset on each entry into IN and set only on a successful registration; the DIALOG click
	/// handler reads it to choose between saving and logging in or returning to WAIT.
	/// </summary>
	private bool				createAccountFlg=false;

	// =========================================================================
	// MonoBehaviour methods
	
	private void Start( )
	{
		m_FadeGUI = Instantiate( m_ParentScene.m_FadeGUIPrefab ).GetComponent<FadeGUI>();
		m_FadeGUI.SetParent( this.transform );
		m_FadeGUI.SetVisible( false );
		m_ParentScene.SetReturnBtnEnable( false );
		m_ParentScene.SetStateChangeButtonVisible( false );
		m_ParentScene.SetUserStatusVisible( false );

		m_TitleText.text = StringTable.Instance.GetText("menu_create_account_title");
		m_IDInputText.placeholder.GetComponent<Text>().text = StringTable.Instance.GetText("menu_address_input");
		m_PassInputText.placeholder.GetComponent<Text>().text = StringTable.Instance.GetText("menu_password_input");
		m_ReInputText.placeholder.GetComponent<Text>().text = StringTable.Instance.GetText("menu_create_account_reinput");
		
		for(int i = 0; i < m_InputMsgText.Length; ++i)
		{
			m_InputMsgText[i].text = StringTable.Instance.GetText("menu_input_char_num");
		}

		m_OKButton.Instantiate();
		m_OKButton.m_CanvasButton.SetTextFromStringTable("word_ok");

		SetPhase( (int)PHASE.IN );
	}

	public override void Destroy()
	{
	}

	protected override void UpdateProc( )
	{
		switch( (PHASE)GetPhase() ) {
		case PHASE.IN :
			// MenuFadeIn starts only on the first update of IN, and the phase then stays here
			// until the scene reports the fade over.
			if( IsPhaseInit() )
			{
				createAccountFlg = false;
				m_ParentScene.MenuFadeIn(0.2f);
			}
			if( !m_ParentScene.IsMenuFade() ) {
				SetPhase( (int)PHASE.WAIT );
			}
			break;
		case PHASE.WAIT :
			UpdateInputFieldFocus();
			break;
		case PHASE.ID_CREATE :
			// The request is sent once per entry. The phase stays ID_CREATE until the callback
			// moves it to DIALOG, and because the phase is no longer 1, further OK presses are
			// ignored.
			if( IsPhaseInit() ) {
				// PASSと再入力がﾁｪｯｸ
				if( m_PassInputText.text != m_ReInputText.text ) {
					m_DialogMessage = StringTable.Instance.GetText("menu_create_account_reinput_error");
					SetPhase( (int)PHASE.DIALOG );
				}else {
					new ConnectRegister( m_IDInputText.text, m_PassInputText.text, (connect, response) =>{
						if( response.result ) {
							m_DialogMessage = StringTable.Instance.GetText("menu_create_account_complate")+"\n\n"+m_IDInputText.text;
							createAccountFlg = true;
							SetPhase( (int)PHASE.DIALOG );
						}else {
							m_DialogMessage = response.error;
							SetPhase( (int)PHASE.DIALOG );
						}
					});
				}
			}
			break;
		case PHASE.DIALOG :
			if( IsPhaseInit() ) {
				GameObject dialog_obj = Instantiate( m_ParentScene.m_CanvasDialogPrefab );
				dialog_obj.transform.SetParent( this.transform, false );
				CanvasDialog canvas_dialog = dialog_obj.GetComponent<CanvasDialog>();

				canvas_dialog.SetSortingLayer( "GUI" );
				canvas_dialog.SetOrderInLayer( 25 );
				canvas_dialog.Init( m_DialogMessage, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
				canvas_dialog.AddFade();
				canvas_dialog.Open();
				canvas_dialog.SetOnClickProc( ()=>{
					if( createAccountFlg ) {
						//IDを保存
						if(m_IDSaveToggle.isOn)
						{
							// The ID and password are joined as "id,password", encrypted with
							// StringEncrypter and stored Base64-encoded; with the toggle off, that
							// entry is overwritten with an empty string instead.
							string idPass = m_IDInputText.text + "," + m_PassInputText.text;
							idPass = System.Convert.ToBase64String(StringEncrypter.EncryptString(idPass, "ENCRYPT_KEY_PLACEHOLDER", "ENCRYPT_IV_PLACEHOLDER", false));
							PlayerPrefs.SetString("SAVE_ENCRYPT_ID_PASS", idPass);
						}
						else
						{
							PlayerPrefs.SetString("SAVE_ENCRYPT_ID_PASS", string.Empty);
						}
						// In both toggle cases the SAVE_ID_PASS entry is emptied, and Save writes
						// the preferences out immediately.
						PlayerPrefs.SetString("SAVE_ID_PASS", string.Empty);
						PlayerPrefs.Save();

						canvas_dialog.Close( ()=>{
							Destroy( canvas_dialog.gameObject );
						});
						// Init is requested before logging in; LOG_IN requests Init again on
						// success or Title on failure.
						ReqChangeState( MenuSceneMain.MenuState.Init );
						SetPhase( (int)PHASE.LOG_IN );
					}else{
						// Returning to WAIT lets the user edit the fields and press OK again; the
						// dialog is destroyed only after its close finishes.
						SetPhase( (int)PHASE.WAIT );
						
						canvas_dialog.Close( ()=>{
							Destroy( canvas_dialog.gameObject );
						});
					}
				});
			}
			break;
		case PHASE.LOG_IN :
			if( IsPhaseInit() ) {
				Dictionary<string,string>	dic = new Dictionary<string, string>();
				dic.Add( "private_user_id", m_IDInputText.text );
				dic.Add( "password", m_PassInputText.text );
				new ConnectLogin( dic, ( connect, response ) =>{
					if( response.result ) {
						// Cleared before parsing so that a response without a bonus card leaves
						// the flag false and the list empty.
						m_ParentScene.m_isLoginBonus = false;
						m_ParentScene.m_GachaCardList.Clear();
						
						JsonData data = response.data.ToObject();
						// The bonus is read only when the response data is non-null and has a JSON
						// type other than None.
						if (data != null && data.GetJsonType() != JsonType.None )
						{
							JsonData jsonData = data.GetField("LoginBonusData");
							if(jsonData != null)
							{
								Debug.Log("LoginBonusData:" + jsonData.ToJson());
								bool	isNew = false;
								JsonData cardData = jsonData.GetField("card_id");
								// A bonus needs card_id. is_new stays false when absent, and
								// bool.Parse throws on any text other than true or false.
								if( cardData != null )
								{
									M_card	card = CardTable.Get( cardData.ToString() );
									cardData = jsonData.GetField("is_new");
									if(cardData != null) isNew = bool.Parse(cardData.ToString());
									GachaLotEffect.CardRarity	rarity = GachaLotEffect.GetCardRarity(card.rarity_id);
									m_ParentScene.m_GachaCardList.Add( new GachaLotEffect.CardInfo( int.Parse(card.id), rarity, isNew ) );
									m_ParentScene.m_isLoginBonus = true;
								}
							}
						}
						ReqChangeState( MenuSceneMain.MenuState.Init );
						SetPhase( (int)PHASE.OUT );
					}else {
						// On login failure the server error is shown, and the dialog's OK sends
						// the user to the Title state through OUT.
						m_DialogMessage = response.error;
						GameObject dialog_obj = Instantiate( m_ParentScene.m_CanvasDialogPrefab );
						dialog_obj.transform.SetParent( this.transform, false );
						CanvasDialog canvas_dialog = dialog_obj.GetComponent<CanvasDialog>();
						
						canvas_dialog.SetSortingLayer( "GUI" );
						canvas_dialog.SetOrderInLayer( 25 );
						canvas_dialog.Init( m_DialogMessage, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
						canvas_dialog.AddFade();
						canvas_dialog.Open();
						canvas_dialog.SetOnClickProc( ()=>{
							ReqChangeState( MenuSceneMain.MenuState.Title );
							SetPhase( (int)PHASE.OUT );
						});
					}

				});

			}
			break;

		case PHASE.OUT :
			if( IsPhaseInit() ) {
				m_ParentScene.MenuFadeOut(0.2f);
			}
			if( !m_ParentScene.IsMenuFade() ) {
				SetPhase( (int)PHASE.EXIT );
			}
			break;

		case PHASE.EXIT :
			SetFinishState( true );
			break;
		}
	}

	public override void StateOut()
	{
		// Forces the fade-out from whatever phase is current.
		SetPhase( (int)PHASE.OUT );
	}

	public override void ProcReturnBtn( ) {
		int	phase = GetPhase();
		if( phase !=1 ) return;		//	入力可能状態じゃない

		PressReturnButton();
	}

	// =========================================================================
	// normal methods
	private void UpdateInputFieldFocus()
	{
		// 特別な実装は特にしなくてもよさそう
	}
	
	// =========================================================================
	// public methods
	
	public void PressReturnButton( ) {
		int	phase = GetPhase();
		if( phase !=1 ) return;		//	入力可能状態じゃない
		
		ReqChangeState( MenuSceneMain.MenuState.Rule );			
		SetPhase( (int)PHASE.OUT );
	}
	
	//	OKボタン
	public void PressOKButton( ) {
		int	phase = GetPhase();
		if( phase !=1 ) return;		//	入力可能状態じゃない

		SetPhase( (int)PHASE.ID_CREATE );
	}

}
