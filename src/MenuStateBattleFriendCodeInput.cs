/*
 * Lets the player type a friend code, save it to a stored name list, pick one from that list, and
 * start a friend battle with it. Start wires the input-field and button callbacks and builds one
 * CanvasDialog. Every notice or question below reuses that dialog, sets phase DIALOG or CONFIRM,
 * and on close returns to UPDATE, except when a battle is confirmed. Leaving always calls
 * ReqChangeState and then StateOut, which slides out through OUT and finishes in EXIT.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuStateBattleFriendCodeInput : MenuStateBase {
    public const string STATE_PARAM_FRIEND_NAME = "state_param_friend_name";

    private enum PHASE {
		IN = 0,
		CONNECT_WAIT,
		UPDATE,
		DIALOG,
        CONFIRM,	//! 確認
        OUT,
		EXIT,
	}

	[SerializeField]
	private InputField		m_InputField;		//!< 入力フィールド
	[SerializeField]
	private Text				m_TitleInfo;
	[SerializeField]
	private Text				m_MsgLimit;
	[SerializeField]
	private EventInputFieldChanged m_IdEventTextChanged;

	[SerializeField]
	private Text				m_CodeInputInfo;		// !< フレンドコード入力説明
    [SerializeField]
	private Text				m_FriendCodeInfoText;	//!< フレンドコードの入力説明イベント文
    [SerializeField]
	private Text				m_FriendCodeInputTitleText;	//!< フレンドコードのタイトル用イベント文

    [SerializeField]
	private EventButton		m_ButtonNameConfirm;
	[SerializeField]
	private EventButton		m_ButtonNameAdd;
    [SerializeField]
	private EventButton		m_ButtonBattle;

    [SerializeField]
	private GameObject		m_FriendNamePrefab;

    private CanvasDialog	m_CanvasDialog;
    private FriendName		m_FriendName;

	private string		m_NowUsername = string.Empty;

    void Start() {
		SlideIn( null, false );

		// 戻るボタンあり
		m_ParentScene.SetReturnBtnEnable( true );
		// 切替ボタンあり
		m_ParentScene.SetStateChangeButtonVisible( true );
        m_ParentScene.SetUserStatusVisible( true );

		m_NowUsername = UserStatusManager.data.name;


		// Each edit strips surrogate pairs from the text. Ending an edit passes the text through
		// StringRoundDown with a limit of 8.
		m_IdEventTextChanged.AddTextChangedProc( ChangedNameText );
		m_IdEventTextChanged.SetTextEndEditProc( EndEditNameText );

		m_ButtonNameConfirm.SetPointerClickProc( TouchClickNameConfirm );
		m_ButtonNameAdd.SetPointerClickProc( TouchClickNameAdd );
        m_ButtonBattle.SetPointerClickProc( TouchClickBattle );

		Text _DestinationText = m_InputField.placeholder.GetComponent<Text>();
		_DestinationText.text = StringTable.Instance.GetText( "menu_friend_code_input_frame" );

		m_TitleInfo.text = StringTable.Instance.GetText( "menu_friend_code_input_title" );
		m_CodeInputInfo.text = StringTable.Instance.GetText( "menu_friend_code_input_info" );
		m_FriendCodeInputTitleText.text = StringTable.Instance.GetText("menu_friend_code_input_friend_name");

		// Restores a code stored by an earlier confirmed battle. BattleFriend sets this to null
		// before opening this screen from its menu, so on that path only the placeholder shows.
		if (!string.IsNullOrEmpty(m_ParentScene.m_ChalengFriendId)) {
			m_InputField.text = m_ParentScene.m_ChalengFriendId;
		}

        // CanvasDialog
        GameObject	obj = Instantiate( m_ParentScene.m_CanvasDialogPrefab );
		obj.transform.SetParent( transform, false );
		m_CanvasDialog = obj.GetComponent<CanvasDialog>();
		m_CanvasDialog.SetSortingLayer( "GUI" );
		m_CanvasDialog.SetOrderInLayer( 75 );
		m_CanvasDialog.AddFade();

		SetPhase( PHASE.IN );
    }

    protected override void UpdateProc() {
		switch( ( PHASE )GetPhase() ) {
        case PHASE.IN:
            if( ! m_IsSlide ) {
                m_ParentScene.SetUIBtnEnable( true );
                SetPhase( PHASE.UPDATE );
            }
            break;
		case PHASE.CONNECT_WAIT:
            break;
		case PHASE.UPDATE:
			break;
		// DIALOG and CONFIRM do no per-frame work. They keep the phase out of UPDATE, so
		// ProcReturnBtn ignores the return button while a dialog is up.
		case PHASE.DIALOG:
			break;
		case PHASE.CONFIRM:
			break;
		case PHASE.OUT:
			if( IsPhaseInit() ) {
				SlideOut( null );
			}
			if( !m_IsSlide ) {
				// 次へ
				SetPhase( PHASE.EXIT );
			}
			break;
		case PHASE.EXIT:
			if( IsPhaseInit() ) {
				// 後始末完了
				SetFinishState( true );
			}
			break;
		}
	}

	public override void StateOut() {
		m_ParentScene.SetUIBtnEnable( false );
		SetPhase( PHASE.OUT );
	}

	public override void ProcReturnBtn() {
		if( GetPhase() != ( int )PHASE.UPDATE ){
			return;
		}

		//! 前に戻る.
		ReqChangeState( MenuSceneMain.MenuState.BattleFriend );
		StateOut();
	}

	public void SetFriendName(string name)
	{
		m_InputField.text = name;
	}

    public void TouchClickNameConfirm( GameObject btn_obj, PointerEventData event_data ) {
		Debug.Log( "TouchClickNameConfirm" );
		// With no saved names there is nothing to choose from, so a notice is shown instead of the
		// list.
		if( FriendNameManager.data.Count == 0 ) {
			// お知らせ表示.
			m_CanvasDialog.Init( StringTable.Instance.GetText( "menu_friend_code_input_name_add_empty" ), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
			m_CanvasDialog.Open();
			m_CanvasDialog.SetOnClickProc( () => {
				m_CanvasDialog.Close( () => {
					SetPhase( PHASE.UPDATE );
				});
			});
			SetPhase( PHASE.DIALOG );
			return;
		} else {
			// The FriendName list is built and its search callback registered only on the first
			// tap. Later taps only re-run Init, then open it with the current field text.
			if( m_FriendName == null ) {
				GameObject obj = Instantiate( m_FriendNamePrefab );
				obj.transform.SetParent( transform, false );
				m_FriendName = obj.GetComponent<FriendName>();
				m_FriendName.Init( this );
				m_FriendName.SetOnClickSearchButton(OnCardSearch);
			} else {
				m_FriendName.Init( this );
			}
			m_FriendName.Open( m_InputField.text, null );
		}
    }

	private void OnCardSearch()
	{
		// Closing the name list puts the phase back to UPDATE.
		m_FriendName.Close( ()=> {
			SetPhase( PHASE.UPDATE );
		});
	}

	public void TouchClickNameAdd( GameObject btn_obj, PointerEventData event_data ) {
		// Starts as the empty-input message. A code already in FriendNameManager.data ends as
		// name_exist. A new one that Add refuses ends as name_max. One that Add accepts is saved
		// and ends as add_name.
		string	message_id = "menu_friend_code_input_add_name_empty";
		if( m_InputField.text != string.Empty ) {
			if( !FriendNameManager.data.Contains( m_InputField.text ) ) {
				if( FriendNameManager.Add( m_InputField.text ) ) {
					FriendNameManager.Save();
					message_id = "menu_friend_code_input_add_name";
				} else {
					message_id = "menu_friend_code_input_name_max";
				}
			} else {
				message_id = "menu_friend_code_input_name_exist";
			}
		}

		// お知らせ表示.
		m_CanvasDialog.Init( StringTable.Instance.GetText( message_id ), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
		m_CanvasDialog.Open();
		m_CanvasDialog.SetOnClickProc( () => {
			m_CanvasDialog.Close( () => {
				SetPhase( PHASE.UPDATE );
			});
		});
		SetPhase( PHASE.DIALOG );
	}

	public void TouchClickBattle( GameObject btn_obj, PointerEventData event_data ) {
		// A non-empty code asks a YES/NO question. Only the yes path, after the dialog has closed,
		// stores the code, a new GUID in "N" format (32 hex digits, no hyphens), the FRIEND type,
		// the flag and FriendWait matching, and then moves to BattleDeckSelect.
		if( m_InputField.text != string.Empty ) {
			m_CanvasDialog.Init( StringTable.Instance.GetFormat( "menu_friend_code_input_name_battle", m_InputField.text ), CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM );
			m_CanvasDialog.Open();
			m_CanvasDialog.SetOnClickProc( ( bool is_yes ) => {
				if( is_yes ) {
					m_CanvasDialog.Close( () => {
						m_ParentScene.m_ChalengFriendId = m_InputField.text;
                        // Guidを生成
                        m_ParentScene.m_Guid = System.Guid.NewGuid().ToString("N");
                        m_ParentScene.m_BattleType = GameDefine.BATTLE_TYPE.FRIEND;
                        m_ParentScene.m_IsFriendCodeToBattle = true;
                        MenuStateBattleMatching.s_MatchingType = MenuStateBattleMatching.MATCHING_TYPE.FriendWait;
		                ReqChangeState( MenuSceneMain.MenuState.BattleDeckSelect );
						StateOut();
					} );
				} else {
					// Answering no returns to UPDATE and leaves the stored friend id, GUID and
					// battle type untouched.
					m_CanvasDialog.Close( () => {
						SetPhase( PHASE.UPDATE );
					} );
				}
			});
			SetPhase( PHASE.CONFIRM );
		} else {
			// お知らせ表示.
			m_CanvasDialog.Init( StringTable.Instance.GetText( "menu_friend_code_input_name_empty" ), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
			m_CanvasDialog.Open();
			m_CanvasDialog.SetOnClickProc( () => {
				m_CanvasDialog.Close( () => {
					SetPhase( PHASE.UPDATE );
				});
			});
			SetPhase( PHASE.DIALOG );
		}
    }

	private void ChangedNameText( InputField name ){
		name.text = UtilityFunc.RemoveSurrogatePair( name.text ) ;
	}
	
	private void EndEditNameText( string text ){
		// The shortened text is written back through the input field that m_IdEventTextChanged
		// returns.
		m_IdEventTextChanged.GetInputField().text = UtilityFunc.StringRoundDown( text, 8 ) ;
	}
}
