/*
 * Name entry screen. Start hides the parent's controls, fills the labels from StringTable, hooks
 * the input field's change and end-edit events, and enters IN, which fades in and then rests in
 * WAIT. The OK button moves to CONNECT, which checks the typed name against the NG word list. A
 * blocked name shows an error and returns to WAIT. Otherwise the name is saved to
 * UserStatusManager, the Init state is requested, and StateOut runs OUT (fade-out) and then EXIT.
 * The return button requests Title and goes to OUT.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

class MenuStateNameEdit : MenuStateBase {

	enum PHASE {
		IN,
		WAIT,
		CONNECT,
		NG_WORD,
		OUT,
		EXIT,
	}

	FadeGUI m_FadeGUI = null;
	Canvas m_DialogCanvas = null;

	[SerializeField]
	private Text m_ErrorText;

	//入力フィールド
	[SerializeField]
	InputField m_NameInputText = null;
	// OKボタン
	[SerializeField]
	CanvasDummyButton m_OKButton = null;
	[SerializeField]
	Text m_NameEditTitleText = null;
	//入力文字数制限メッセージ
	[SerializeField]
	Text m_InputMsgText = null;
	//ニックネーム警告文
	[SerializeField]
	Text m_WarningText = null;
	//  入力フィールドのイベント
	[SerializeField]
	EventInputFieldChanged m_IdEventTextChanged = null;

	void Start()
	{
		// フェード作成
		m_FadeGUI = Instantiate(m_ParentScene.m_FadeGUIPrefab).GetComponent<FadeGUI>();
		m_FadeGUI.SetParent(this.transform);
		m_FadeGUI.SetVisible(false);

		m_ParentScene.SetReturnBtnEnable(false);

		//リターンボタン
		m_ParentScene.SetStateChangeButtonVisible(false);
		//「プレイヤーランク：◯」
		m_ParentScene.SetUserStatusVisible(false);

		//OKボタン
		m_OKButton.Instantiate();
        m_OKButton.m_CanvasButton.SetTextFromStringTable("word_ok", true);
		//タイトル
		m_NameEditTitleText.text = StringTable.Instance.GetText("menu_name_edit_title");
		//入力文字数注意
		m_InputMsgText.text = StringTable.Instance.GetText("menu_input_char_limit");
		//警告メッセージ文
		m_WarningText.text = StringTable.Instance.GetText("menu_input_name_warning");
		//入力フィールドのプレースホルダー
		m_NameInputText.placeholder.GetComponent<Text>().text = StringTable.Instance.GetText("menu_name_input");
		// In Unity's InputField a limit of 0 means no limit. Length is capped instead when editing
		// ends, in EndEditNameText.
		m_NameInputText.characterLimit = 0;

		m_IdEventTextChanged.AddTextChangedProc(ChangedNameText);
		m_IdEventTextChanged.SetTextEndEditProc(EndEditNameText);

		ConnectingIcon.HideForce();

		SetPhase(PHASE.IN);
	}

	public override void Destroy()
	{
	}

	protected override void UpdateProc()
	{
		switch (GetPhase()) {

		case (int)PHASE.IN:
			if (IsPhaseInit()) {
				m_ParentScene.MenuFadeIn();
			}
			if (!m_ParentScene.IsMenuFade()) {
				SetPhase(PHASE.WAIT);
			}
			break;

		case (int)PHASE.WAIT:
			//入力フォーカスの管理
			UpdateInputFieldFocus();
			break;

		case (int)PHASE.CONNECT:
			if (IsPhaseInit()) {
                bool isNgWord = false;
                M_ng_word[] ngWordList = ParameterM_ng_word.Get();

                for (int i = 0; i < ngWordList.Length; ++i)
                {
                    // The match is exact equality on the whole string. A name that only contains a
                    // listed word, or differs in case, is accepted.
                    if (ngWordList[i].word == m_NameInputText.text)
                    {
                        isNgWord = true;
                        break;
                    }
                }
                if (isNgWord)
                {
                    m_ErrorText.text = StringTable.Instance.GetText("menu_ng_word");
                    SetPhase(PHASE.WAIT);
                    // This break leaves the switch before the save, so a blocked name is never
                    // stored. The error text stays shown.
                    break;
                }

				UserStatusManager.data.name = m_NameInputText.text;
				UserStatusManager.Save();
				// This flag is set after the save so the status display picks up the new name.
				UserStatusView.status_update = true;
                ReqChangeState(MenuSceneMain.MenuState.Init);
                // StateOut switches to OUT, whose fade-out leads to EXIT. The Init change was
                // queued just above.
                StateOut();
			}
			break;

		case (int)PHASE.OUT:
			if (IsPhaseInit()) {
				m_ParentScene.MenuFadeOut();
			}
			if (!m_ParentScene.IsMenuFade()) {
				SetPhase(PHASE.EXIT);
			}
			break;

		case (int)PHASE.EXIT:
			SetFinishState(true);
			break;
		}
	}

	public override void StateOut()
	{
		SetPhase(PHASE.OUT);
	}

	public override void ProcReturnBtn()
	{
	}

	///入力フォーカスの管理
	private void UpdateInputFieldFocus()
	{
	}

	/// 決定ボタンのコールバック
	public void PressOKButton()
	{
		// Presses are ignored outside WAIT, so a second tap during the fade or the check cannot
		// run CONNECT again.
		if (GetPhase() != (int)PHASE.WAIT)
			return;

		SetPhase(PHASE.CONNECT);
	}

	public void PressReturnButton()
	{
		if (GetPhase() != (int)PHASE.WAIT)
			return;

		// Title is requested before the fade-out begins. The change is then pending when EXIT
		// finishes the state.
		ReqChangeState(MenuSceneMain.MenuState.Title);
		SetPhase(PHASE.OUT);
	}

	private void ChangedNameText(InputField name)
	{
        // Runs on every edit and strips surrogate pairs, such as many emoji, so characters outside
        // the basic plane never stay in the name.
        name.text = UtilityFunc.RemoveSurrogatePair(name.text);
	}

    private void EndEditNameText(string text)
    {
        // Cuts the finished text down to GameDefine.PLAYER_NAME_LENGTH_MAX, since the field itself
        // has no limit.
        m_IdEventTextChanged.GetInputField().text = UtilityFunc.StringRoundDown(text, GameDefine.PLAYER_NAME_LENGTH_MAX);
    }
}
