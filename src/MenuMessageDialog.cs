/*
 * Shows a modal message window with a title, a message, up to two buttons and an optional name
 * input box. All of these are built once in Awake under a root object, which is then hidden. Each
 * Disp variant places the texts and buttons for one window size and hands off to _Disp. _Disp
 * picks the buttons by Type, activates the object and tweens the root open, firing the one-shot
 * open callback when done. A button release comes back through ProcBtnTouchEnded, which decides
 * yes or no and calls HideWindow. HideWindow reports the result and tweens closed, and
 * CloseHandler then hides the object.
 */
using UnityEngine;

public class MenuMessageDialog : MonoBehaviour
{
	// サイズ.
	public enum Size {
		Small,		// スモール
		Medium,		// ミディアム
		Large,		// ラージ
	};

	// 表示するダイアログの種類(追加時にはResourceに追加).
	public enum Type
	{
		Ok,			// Ok確認
		YesNo,		// Yes No確認
		NameEdit,	// 名前変更
		Update,		// 更新確認
		Purchase,	// 購入確認
		RetryPurchase,		// 購入リトライ
		Retry,
		MessageOnly,	//ボタン表示しないメッセージのみ

		/// <summary>
		/// Count entry; _Disp has no branch for it, so it shows no buttons.
		/// </summary>
		Max,
	};

	// ボタン用Calbackの定義.
	public delegate void BtnCallback( bool isYes );

	// ウィンドウ表示完了のcallback
	public delegate void WindowOpenCallback();

	/// <summary>
	/// Opening grows the root from scale 0 to 1 in 0.2 s. Closing shrinks it to 0.1 in 0.05 s.
	/// </summary>
	private const float OPEN_SEC = 0.2f;		// 開く時間
	private const float CLOSE_SEC = 0.05f;		// 閉じる時間

	private Type m_Type;

	// オブジェクト保持用
	private GameObject m_Root;		// ベースになるもの
	private MenuText m_TitleText;
	private MenuText m_MenuText;
	private GameObject m_ObjBaseSprite;
	private MenuDialogBtn m_Btn1;
	private MenuDialogBtn m_Btn2;

	private ColorPlate m_BG;		// 背景。
	private bool m_UseBG;			// 背景使用フラグ。
	private bool m_PlaySE;			// 効果音再生フラグ。

	// ボタンタッチ判定のcallback.
	protected BtnCallback m_CallbackProc;

	// ウィンドウ開くの終わったの判定のcallback.
	protected WindowOpenCallback m_OpenCallbackProc;

	/// <summary>
	/// The actual collision names are the dialog object's name, then '_', then one of these.
	/// ProcBtnTouchEnded tells the buttons apart by rebuilding the second name from the current
	/// object name, so renames must go through SetObjName.
	/// </summary>
	private string COL_NAME1 = "Dialog_BtnCol_1";
	private string COL_NAME2 = "Dialog_BtnCol_2";


	// インプットテキストボックス
	private MenuInputTextBox m_InputTextBox;


	public bool IsDisp()
	{
		// Stays true during the close tween until CloseHandler deactivates the object.
		return gameObject.activeSelf;
	}
	public string GetText()
	{
		return m_MenuText.GetText();
	}

	public void UseBG()
	{
		// One-shot: HideWindow and CloseHandler clear it. Call UseBG before each Disp that should
		// fade in a background.
		m_UseBG = true;
	}

	public void PlaySE()
	{
		m_PlaySE = true;
	}

	public void Disp(string title, string message, Type type, BtnCallback proc)
	{
		m_ObjBaseSprite.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);

		// レイアウト変更
		MenuSprite ssa = m_ObjBaseSprite.GetComponent<MenuSprite>();

		// Split counts lines. For example, 'a\nb\nc\nd' yields 4 parts, which is over 3, so the
		// buttons drop to y -90. Three or fewer lines keep -65.
		if(message.Split('\n').Length >3)
		{
			ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			m_Btn1.SetYPos(-90.0f);
			m_Btn2.SetYPos(-90.0f);
		}
		else
		{
			ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			m_Btn1.SetYPos(-65.0f);
			m_Btn2.SetYPos(-65.0f);
		}

		m_TitleText.gameObject.transform.localPosition = new Vector3(-230.0f, 118.0f, -10.0f);
		m_MenuText.gameObject.transform.localPosition = new Vector3(0.0f, 20.0f, -10.0f);
		// Only an exactly empty title moves the message up. A null title keeps y 20, and _Disp
		// then shows 'Infomation.' as the title.
		if (title == string.Empty){
			if (type == Type.NameEdit){
				m_MenuText.gameObject.transform.localPosition = new Vector3(0.0f, 75.0f, -10.0f);
			}
			else{	//Ok
				m_MenuText.gameObject.transform.localPosition = new Vector3(0.0f, 40.0f, -10.0f);
			}
		}
		_Disp(title, message, type, proc);
	}

	public void DispMideum(string title, string message, Type type, BtnCallback proc)
	{
		// More than 7 lines, for example 8 newline-separated parts, switches to the taller
		// DispMideum2 layout.
		if (message.Split('\n').Length > 7)
		{
			// ダイアログの位置が異なる
			DispMideum2(title, message, type, proc);
			return;
		}

		m_ObjBaseSprite.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);

		// レイアウト変更
		MenuSprite ssa = m_ObjBaseSprite.GetComponent<MenuSprite>();
		ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
		m_TitleText.gameObject.transform.localPosition = new Vector3(-220.0f, 190.0f, -10.0f);
		m_MenuText.gameObject.transform.localPosition = new Vector3(0.0f, 30.0f, -10.0f);

		m_Btn1.SetYPos(-150.0f);
		m_Btn2.SetYPos(-150.0f);
		_Disp(title, message, type, proc);
	}

	/// <summary>ミディアム(大)</summary>
	public void DispMideum2(string title, string message, Type type, BtnCallback proc)
	{
		m_ObjBaseSprite.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);

		// レイアウト変更
		MenuSprite ssa = m_ObjBaseSprite.GetComponent<MenuSprite>();
		ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
		m_TitleText.gameObject.transform.localPosition = new Vector3(-235.0f, 226.0f, -10.0f);
		m_MenuText.gameObject.transform.localPosition = new Vector3(0.0f, 40.0f, -10.0f);

		m_Btn1.SetYPos(-170.0f);
		m_Btn2.SetYPos(-170.0f);
		_Disp(title, message, type, proc);
	}

	/// <summary>ミディアム(MAX)</summary>
	public void DispMideum3(string title, string message, Type type, BtnCallback proc)
	{
		m_ObjBaseSprite.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);

		// レイアウト変更
		MenuSprite ssa = m_ObjBaseSprite.GetComponent<MenuSprite>();
		ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
		m_TitleText.gameObject.transform.localPosition = new Vector3(-235.0f, 290.0f, -10.0f);
		m_MenuText.gameObject.transform.localPosition = new Vector3(0.0f, 30.0f, -10.0f);

		m_Btn1.SetYPos(-170.0f);
		m_Btn2.SetYPos(-170.0f);
		_Disp(title, message, type, proc);
	}
	public void DispLarge(string title, string message, Type type, BtnCallback proc)
	{
		m_ObjBaseSprite.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);

		// レイアウト変更
		MenuSprite ssa = m_ObjBaseSprite.GetComponent<MenuSprite>();
		ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
		m_TitleText.gameObject.transform.localPosition = new Vector3(-200.0f, 210.0f, -10.0f);
		m_MenuText.gameObject.transform.localPosition = new Vector3(0.0f, 30.0f, -10.0f);

		m_Btn1.SetYPos(-180.0f);
		m_Btn2.SetYPos(-180.0f);
		_Disp(title, message, type, proc);
	}

	public void SetPosition(Vector3 pos)
	{
		// Only position is set here; the scale tweens in _Disp and HideWindow act on scale and are
		// unaffected.
		m_Root.transform.localPosition = pos;
	}

	public void SetBtnPosition(Vector3 pos, bool btn1=true)
	{
		if (btn1) {
			m_Btn1.SetPosition(pos);
		} else {
			m_Btn2.SetPosition(pos);
		}
	}

	public void SetTextPosition(float x, float y)
	{
		m_MenuText.gameObject.transform.localPosition = new Vector3(x, y, -10.0f);
	}

	private void _Disp(string title, string message, Type type, BtnCallback proc)
	{
		// The background is made visible here and hidden again at the end of this method unless
		// UseBG was called.
		m_BG.gameObject.transform.localPosition = new Vector3(0, 0, 1);
		m_BG.SetVisible(true);

		m_Type = type;
		gameObject.SetActive(true);

		// タイトル設定
		string str = title != null ? title : "Infomation.";
		m_TitleText.SetText(str);

		// メッセージ設定
		m_MenuText.SetText(message);

		// ボタンタッチ判定のcalbackセット
		SetProcBtnTouchEnded( proc );


		// ボタンは一旦非表示にする
		m_Btn1.SetVisible(false);
		m_Btn2.SetVisible(false);

		m_InputTextBox.SetVisible(false);
		// Clears the input box on every show, passing 11 as SetInputText does.
		m_InputTextBox.SetInputText(string.Empty, 11);

		// Types with no branch below (Purchase, MessageOnly, Max) leave both buttons hidden. Such
		// a window closes only through a direct HideWindow call.
		if (type == Type.Ok)
		{
			// OKボタン表示
			m_Btn1.SetVisible(true);
			// Each button SetText rebuilds that button's collision and look. Labels not listed in
			// MenuDialogBtn.SetText, such as '更新' and 'サポートへ', get its default font and part.
			m_Btn1.SetText("OK");
			m_Btn1.SetXPos(0.0f);
		}
		else if (type == Type.YesNo)
		{
			// Yesボタン表示
			m_Btn1.SetVisible(true);
			m_Btn1.SetText("はい");
			m_Btn1.SetXPos(-100.0f);

			// Noボタン表示
			m_Btn2.SetVisible(true);
			m_Btn2.SetText("いいえ");
			m_Btn2.SetXPos(100.0f);
		}
		else if (type == Type.NameEdit)
		{
			// 変更するボタン表示
			m_Btn1.SetVisible(true);
			m_Btn1.SetText("変更する");
			m_Btn1.SetXPos(-100.0f);

			// キャンセルボタン表示
			m_Btn2.SetVisible(true);
			m_Btn2.SetText("キャンセル");
			m_Btn2.SetXPos(100.0f);

			// 入力テキストボックス
			m_InputTextBox.SetVisible(true);
			m_InputTextBox.SetPos( new Vector3(0.0f, 10.0f, -10.0f) );
		}
		else if (type == Type.Update)
		{
			// 更新ボタン表示
			m_Btn1.SetVisible(true);
			m_Btn1.SetText("更新");
			m_Btn1.SetXPos(0.0f);
		}
		else if( type == Type.RetryPurchase )
		{
			// リトライボタン表示
			m_Btn1.SetVisible(true);
			m_Btn1.SetText("リトライ");
			m_Btn1.SetXPos(-100.0f);

			// サポートボタン表示
			m_Btn2.SetVisible(true);
			m_Btn2.SetText("サポートへ");
			m_Btn2.SetXPos(100.0f);
		}
		else if( type == Type.Retry )
		{
			// リトライボタン表示
			m_Btn1.SetVisible(true);
			m_Btn1.SetText("リトライ");
			m_Btn1.SetXPos(0.0f);
		}

		// アニメーション設定
		LeanTween.cancel(m_Root);
		LeanTween.cancel(m_BG.gameObject);
		// Starting from scale 0 keeps Update's Escape check off until the open tween reaches
		// exactly 1.
		m_Root.transform.localScale = new Vector3(0, 0, 1);
		LeanTween.scale(m_Root, Vector3.one, OPEN_SEC)
			.setEase(LeanTweenType.easeOutCubic)
			.setOnComplete(TweenCompleteHandler);

		// 背景アニメ.
		if( m_UseBG ){
			m_BG.SetColor(new Color(0,0,0,0));
			LeanTween.color(m_BG.gameObject, new Color(0,0,0,0.5f), OPEN_SEC );
		}
		else {
			m_BG.SetVisible( false );
		}
	}

	private void TweenCompleteHandler()
	{
		// ウィンドウ開ききったのでcallback打つ.
		if( m_OpenCallbackProc != null ){
			m_OpenCallbackProc();
			m_OpenCallbackProc = null;	// 関数参照時間が経っていないので一度きり.
		}
	}

	// ボタンタッチ判定のcallbackセット
	protected void SetProcBtnTouchEnded( BtnCallback proc )
	{
		m_CallbackProc = proc;
	}

	public void SetProcWinOepnCallBack( WindowOpenCallback proc )
	{
		m_OpenCallbackProc = proc;
	}

	private void ProcBtnTouchEnded(MenuPlaneBase sprite, TouchScreen.TouchState state)
	{
		// close becomes true only for a NameEdit confirm whose input is blank or whitespace, and
		// in that case the window stays open. Button 2 always closes the window with isYes false.
		bool close = false;
		bool isYes = true;
		// どちらが押されたか見て動かしていく
		if (sprite.GetCollisionName() == gameObject.transform.name + "_" + COL_NAME2)
		{
			isYes = false;
		}
		else if ( m_Type == Type.NameEdit ){	// 名前変更ダイアログの場合

			// テキストボックスの中身が空の場合は決定できないようにする.
			if ( m_InputTextBox.GetInputText().Trim() == string.Empty )
			{
				close = true;
			}
		}


		if (close == false)
		{
			// Only the Ended state closes the window; any other end state leaves it open.
			if (state == TouchScreen.TouchState.Ended)
			{
				HideWindow(isYes);
				
			}
		}
	}
	
	/// <summary>
	/// The result callback fires after the close tween starts, while the dialog is still active.
	/// CloseHandler deactivates the object after CLOSE_SEC.
	/// </summary>
	public void HideWindow(bool isYes = true)
	{
		LeanTween.scale(m_Root, new Vector3(0.1f,0.1f), CLOSE_SEC)
			.setEase(LeanTweenType.easeInCubic)
			.setOnComplete(CloseHandler);
		
		if( m_UseBG ){
			LeanTween.color(m_BG.gameObject, new Color(0,0,0,0), CLOSE_SEC );
		}
		// Both flags reset on every close, so the next Disp has no background fade unless UseBG is
		// called again.
		m_UseBG = false;
		m_PlaySE = false;

		// The callback runs synchronously. A Disp call made inside it cancels the close tween just
		// started and reopens the window.
		if( m_CallbackProc != null ){
			m_CallbackProc( isYes );
		}

	}

	private void CloseHandler()
	{
		m_UseBG = false;
		m_PlaySE = false;
		gameObject.SetActive(false);
	}

	public void SetObjName(string nm)
	{
		// The old collisions are removed before the rename because their names embed the previous
		// object name.
		m_Btn1.RemoveCollision();
		m_Btn2.RemoveCollision();
		gameObject.name = nm;
		m_Btn1.CreateCollision(nm + "_" + COL_NAME1);
		m_Btn2.CreateCollision(nm + "_" + COL_NAME2);
	}


	//--------------------------------------------------
	#region MonoBehaviour
	//--------------------------------------------------

	// Use this for initialization
	private void Awake()
	{
		// -------------- プレートつくるよっ
		//プレート作成
		m_Root = new GameObject("_Dialog_Root");
		m_Root.transform.parent = gameObject.transform;
		m_Root.transform.localPosition = new Vector3(0, 0, 0);

		m_BG = ColorPlate.Create( gameObject, "messageDialog_BG" );
		m_BG.SetColor( new Color( 0.0f, 0.0f, 0.0f, 0.5f ) );
		m_BG.SetSize( 1136, 739 );

		m_BG.SetVisible( false );
		m_UseBG = false;

		// Collision names come from the object name at Awake time. Later renames need SetObjName
		// to keep button detection working.
		string name = gameObject.transform.name;

		// アニメ作成
		GameObject ssa = MenuCommon.InstantiateMenuSsSprite();
		ssa.transform.parent = m_Root.transform;
		ssa.transform.localPosition = new Vector3(0,0,0);
		m_ObjBaseSprite = ssa;

		MenuSprite spr_ssa = ssa.GetComponent<MenuSprite>();
		spr_ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);

		// -------------- テキストつくるよっ
		// タイトル
		GameObject txt1 = MenuCommon.InstantiateMenuText();
		txt1.transform.parent = m_Root.transform;
		txt1.transform.localPosition = new Vector3(0.0f, 50.0f, -1.0f);
		m_TitleText = txt1.GetComponent<MenuText>();
		m_TitleText.SetAnchor(TextAnchor.UpperLeft);
		m_TitleText.SetAlignment(TextAlignment.Center);
		m_TitleText.SetCharacterSize(11.0f);
		m_TitleText.SetText("Infomation.");


		// メッセージ
		GameObject txt2 = MenuCommon.InstantiateMenuText();
		txt2.transform.parent = m_Root.transform;
		txt2.transform.localPosition = new Vector3(0.0f, 50.0f, -1.0f);
		m_MenuText = txt2.GetComponent<MenuText>();
		m_MenuText.SetAnchor(TextAnchor.MiddleCenter);
		m_MenuText.SetAlignment(TextAlignment.Center);
		m_MenuText.SetCharacterSize(11.0f);
		m_MenuText.SetText("message");

		// “はい”ボタン
		m_Btn1 = new MenuDialogBtn("btn_1", m_Root);
		m_Btn1.CreateCollision( name + "_" + COL_NAME1 );
		// Both buttons share one release handler, which identifies the pressed button by its
		// collision name.
		m_Btn1.SetDecideCallbackFunc(ProcBtnTouchEnded);
		
		// “いいえ”ボタン
		m_Btn2 = new MenuDialogBtn("btn_2", m_Root);
		m_Btn2.CreateCollision( name + "_" + COL_NAME2 );
		m_Btn2.SetDecideCallbackFunc(ProcBtnTouchEnded);

		// インプットテキストボックス
		m_InputTextBox = new MenuInputTextBox();
		m_InputTextBox.Init( m_Root, "col_message_dialog_inputTextBox", 10, false, 11 );

		// Defaults to Ok, so Update does nothing special before the first Disp.
		m_Type = Type.Ok;

		// 非表示にする
		gameObject.SetActive(false);
	}

	private void Start()
	{

	}

	// Update is called once per frame
	private void Update()
	{
		// The input box is polled only while a NameEdit window is the current type.
		if (m_Type == Type.NameEdit)
		{
			 m_InputTextBox.Update();
		}

		if (m_Type == Type.YesNo)
		{
			// 表示中のみ、戻る動作ができる
			bool bOpen = true;
			// Escape counts only when the root is at exactly scale 1, that is, after the open
			// tween ends and before HideWindow starts shrinking it. This keeps a single window
			// from being closed twice.
			if( m_Root.transform.localScale.x != 1.0f )
			{
				bOpen = false;
			}
			if( m_Root.transform.localScale.y != 1.0f )
			{
				bOpen = false;
			}

			if( bOpen == true ){

				if( Input.GetKeyDown(KeyCode.Escape) ){

					HideWindow(false);
				}
			}
		}

	}

	#endregion

	public string GetInputText()
	{
		return m_InputTextBox.GetInputText();
	}

	public void SetInputText(string str)
	{
		m_InputTextBox.SetInputText(str, 11);
	}

	public void SetBtnText(int idx, string btn)
	{
		// Any index other than 0, such as 1 or -1, addresses the second button.
		if (idx == 0) {
			m_Btn1.SetText(btn);
		} else {
			m_Btn2.SetText(btn);
		}
	}

	/// <summary>ダイアログを親子付けするオブジェクトを取得する.</summary>
	public GameObject GetDialogRoot(){
		// Returns the scaled root, so children added to it open and close with the window.
		return m_Root;
	}
}
