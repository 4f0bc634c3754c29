/*
 * Screen for sending a friend request by code. It shows the player's own display id, takes a code
 * in an input field and sends it through ConnectFriendRequest. Start fills the labels and enters
 * IN. UpdateProc waits for the slide-in, enables the UI buttons and moves to UPDATE, the only
 * phase in which the return button and TouchClickBtn act. A send holds the state in CONNECT_WAIT
 * until its result dialog is closed, and StateOut drives OUT and then EXIT through the slide-out.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フレンド用検索画面.
/// </summary>
public class MenuStateFriendCode : MenuStateBase
{
	/// <summary>
	/// PHASE.
	/// </summary>
	private enum PHASE
	{
		IN = 0,			// イン演出.
		UPDATE,			// 処理中.
		CONNECT_WAIT,	// 接続処理中.
		OUT,			// アウト演出.
		EXIT			// 演出終了.
	}

	// マイフレンドコードメッセージ.
	[SerializeField]
	private Text m_MyCodeMsg = null;

	// マイフレンドコードメッセージ背景.
	[SerializeField]
	private CustomImage m_MyCodeBack = null;

	// フレンドコードメッセージ.
	[SerializeField]
	private Text m_FriendCodeMsg = null;

	// フレンドコードメッセージ背景.
	[SerializeField]
	private CustomImage m_FriendCodeBack = null;
    // テキスト.
    [SerializeField]
	private Text m_MyCodeText = null;

	// 検索テキスト.
	[SerializeField]
	private InputField m_CodeInputText = null;

	// 完了ボタン.
	[SerializeField]
	private CanvasDummyButton m_FinishButton = null;

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start() {

		// スライドイン.
		SlideIn(null, false);

		m_ParentScene.SetReturnBtnEnable(true);

		m_ParentScene.SetUserStatusVisible(true);

        m_MyCodeText.text = UserStatusManager.data.disp_user_id;

		m_CodeInputText.text = string.Empty;

		m_MyCodeMsg.text = StringTable.Instance.GetText("menu_friendcode_mycode");

		// Background width follows the label length at 25 units per character plus one character
		// of margin, with the height fixed at 30; a 6-character label gives 25 * 7 = 175.
		m_MyCodeBack.rectTransform.sizeDelta = new Vector2(25 * (m_MyCodeMsg.text.Length + 1), 30); 

		m_FriendCodeMsg.text = StringTable.Instance.GetText("menu_friendcode");

		// Same sizing rule as the own-code background above.
		m_FriendCodeBack.rectTransform.sizeDelta = new Vector2(25 * (m_FriendCodeMsg.text.Length + 1), 30);

		var inputText = m_CodeInputText.placeholder.GetComponent<Text>();

		inputText.text = StringTable.Instance.GetText("menu_friendcode_input");

		m_FinishButton.Instantiate();
		m_FinishButton.m_CanvasButton.SetTextFromStringTable("word_ok", true);

		SetPhase((int)PHASE.IN);
	} // Start()

	/// <summary>
	/// Updates the main state.
	/// </summary>
	override protected void UpdateProc() {

		switch (GetPhase()) {
			case (int)PHASE.IN:      // イン演出.

				// スライド中でないなら.
				if (!m_IsSlide) {
					// UI buttons are enabled only once the slide-in has ended.
					m_ParentScene.SetUIBtnEnable(true);

					SetPhase((int)PHASE.UPDATE);
				}

				break;

			case (int)PHASE.UPDATE:
				// InputField のフォーカスを更新する.
				UpdateInputFieldFocus();
				break;
			// Nothing runs here; the phase only makes TouchClickBtn and the return button return
			// early until the result dialog sets UPDATE again.
			case (int)PHASE.CONNECT_WAIT:

				break;

			case (int)PHASE.OUT:

				// 移行演出開始.
				if (IsPhaseInit()) {
					// SlideOut is started under the IsPhaseInit check, and the state then stays in
					// OUT until m_IsSlide clears.
					SlideOut(null);
				}

				// スライド中でないなら.
				if (!m_IsSlide) {
					SetPhase((int)PHASE.EXIT);
				}

				break;

			case (int)PHASE.EXIT:

				// 移行演出開始.
				if (IsPhaseInit()) {
					SetFinishState(true);
				}

				break;
		}
	}

	/// <summary>
	/// ステート終了要求.
	/// </summary>
	override public void StateOut() {
		
		// UI buttons are disabled before switching to OUT, so the slide-out runs without button
		// input.
		m_ParentScene.SetUIBtnEnable(false);

		SetPhase((int)PHASE.OUT);
	}

	/// <summary>
	/// 戻るボタン入力されたときの処理.
	/// </summary>
	override public void ProcReturnBtn() {
		// Ignored outside UPDATE, so a return press during the slide, a pending send or the exit
		// does nothing; otherwise it goes back to FriendTop.
		if(GetPhase() != (int)PHASE.UPDATE) {
			return;
		}

		ReqChangeState(MenuSceneMain.MenuState.FriendTop);

		StateOut();
	}

	/// <summary>
	/// InputField のフォーカスを更新する.
	/// </summary>
	private void UpdateInputFieldFocus() {
	} // UpdateInputFieldFocus().

	/// <summary>
	/// ボタンがクリックされた時の処理.
	/// </summary>
	public void TouchClickBtn() {
		if(GetPhase() != (int)PHASE.UPDATE) {
			return;
		}
		
		// Entering CONNECT_WAIT before the request makes repeated taps return early at the phase
		// check above.
		SetPhase((int)PHASE.CONNECT_WAIT);

		// The typed text is sent as entered. Success shows the string-table completion text and
		// failure shows response.error; in both cases, closing the OK dialog sets UPDATE and then
		// destroys the dialog object.
		new ConnectFriendRequest(m_CodeInputText.text, delegate(ConnectBase connect, ResponseData response) {
			if (response.result) {
				string str = StringTable.Instance.GetText("menu_friendcode_send_complate");

				// ダイアログ生成.
				var dialog = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
				dialog.transform.SetParent(transform, false);
				var canvas_dialog = dialog.GetComponent<CanvasDialog>();
				canvas_dialog.SetSortingLayer("GUI");
				canvas_dialog.SetOrderInLayer(25);
				canvas_dialog.Init(str, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
				canvas_dialog.AddFade();

				// 開く
				canvas_dialog.Open();

				canvas_dialog.SetOnClickProc(() => {
					canvas_dialog.Close(() => {

						SetPhase((int)PHASE.UPDATE);

						// ダイアログを開放する.
						Destroy(canvas_dialog.gameObject);
					});
				});

			} else {
				string str = response.error;

				var dialog = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
				dialog.transform.SetParent(transform, false);
				var canvas_dialog = dialog.GetComponent<CanvasDialog>();
				canvas_dialog.SetSortingLayer("GUI");
				canvas_dialog.SetOrderInLayer(25);
				canvas_dialog.Init(str, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
				canvas_dialog.AddFade();

				// 開く
				canvas_dialog.Open();

				canvas_dialog.SetOnClickProc(() => {
					canvas_dialog.Close(() => {
						SetPhase((int)PHASE.UPDATE);

						// ダイアログを開放する.
						Destroy(canvas_dialog.gameObject);
					});
				});
			}
		});

	} // TouchClickBtn().
}
