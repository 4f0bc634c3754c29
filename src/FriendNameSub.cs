/*
 * Shows a popup that asks whether to apply a given friend name, with set, delete and close
 * actions. Init must run first: it links the parent FriendName and the menu, prepares the fade,
 * places the buttons and creates a confirmation dialog once. Open and Close animate the window's
 * vertical scale with LeanTween, and on the main instance they also animate a background fade,
 * tracking progress in m_ViewState. The set button passes the chosen name to both the parent and
 * the menu. Delete runs a yes/no dialog, then a completion dialog, before asking the parent to
 * remove the name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FriendNameSub : MonoBehaviour
{
	#region define
	public readonly Vector2 BUTTON_SIZE = new Vector2(340, 80);								// カード画像ボタンのサイズ

	private readonly Color FADE_COLOR = new Color(0.0f, 0.0f, 0.0f, 0.5f);					// フェードの色
	private readonly Vector2 TOGGLE_OFS = new Vector2(250.0f, -7.0f);							// フィルターのオフセット

	/// <summary>
	/// Entry with id "0": white text with a half-transparent black shadow.
	/// </summary>
	public static readonly TextColorSet DEFAULT_COLOR = new TextColorSet("0", new Color(1.0f, 1.0f, 1.0f, 1.0f), new Color(0.0f, 0.0f, 0.0f, 0.5f));

	/// <summary>
	/// Four more color entries with ids "1" to "4"; each uses the same half-transparent black
	/// shadow and differs only in text color.
	/// </summary>
	public static readonly List<TextColorSet> COLOR_LIST = new List<TextColorSet>()
	{
		new TextColorSet("1", new Color(0.85f, 0.0f, 0.0f), new Color(0.00f, 0.0f, 0.0f, 0.5f)),
		new TextColorSet("2", new Color(0.0f, 0.39f, 0.82f), new Color(0.00f, 0.0f, 0.0f, 0.5f)),
		new TextColorSet("3", new Color(0.0f, 0.70f, 0.13f), new Color(0.00f, 0.0f, 0.0f, 0.5f)),
		new TextColorSet("4", new Color(1.0f, 0.90f, 0.06f), new Color(0.00f, 0.0f, 0.0f, 0.5f)),
	};

	/// <summary>
	/// Open sets OPEN and the completion of its scale tween sets OPEN_DONE; Close sets CLOSE and
	/// its completion sets CLOSE_DONE, so the *_DONE values mean the tween has finished.
	/// </summary>
	public enum VIEW_STATE															// ボックスの状態
	{
		CLOSE = 0,																// 閉じてる
		CLOSE_DONE,																// 閉じてる
		OPEN,																	// 開いている
		OPEN_DONE,																// 開いている
	}
	#endregion

	#region 継承クラス
	public class TextColorSet																		// テキストの色をカスタマイズします
	{
		public string m_ColorId;																	// 色カスタマイズID
		public Color m_TextColor;																	// 文字の色
		public Color m_ShadowColor;                                                                 // 文字の影の色

		private TextColorSet() { }

		public TextColorSet(string color_id, Color text, Color shadow)
		{
			m_ColorId = color_id;																	// 色カスタマイズID
			m_TextColor = text;																		// 文字の色
			m_ShadowColor = shadow;                                                                 // 文字の影の色
		}
	}

	private class MainInstancePropety														// 格納するのが独自のプロパティ
	{
		public UnityAction m_OnClickProc;													    //ボタンを押した時に起動する
		public CustomImage m_FadeImage;															// 背景フェード
		public RectTransform m_FadeRect;                                                        // 背景フェードのレクト情報
		public CanvasToggleText m_ToggleText;                                                       // 属性別の表示・非表示フィルター
		public List<CardSystemInfo> m_TargetCardList;											// 表示対象カードリスト

		public MainInstancePropety() { }

		public void ClearCondtions()															// クリアします
		{
		}
	}

	/// <summary>
	/// Backing field for m_MainProp; it stays null until the property is first read.
	/// </summary>
	private MainInstancePropety mainprop;                                                       // 汎用独自プロパティであり特殊処理のはずなので独自プロパティに全て籠めようと思ってる
	/// <summary>
	/// Creates the holder on first access with an empty card list, so callers never get a null
	/// holder or a null m_TargetCardList.
	/// </summary>
	private MainInstancePropety m_MainProp
	{
		get
		{
			if (mainprop == null)
			{
				mainprop = new MainInstancePropety();
				mainprop.m_TargetCardList = new List<CardSystemInfo>();
				mainprop.ClearCondtions();
			}
			return mainprop;
		}
	}
	#endregion

	#region Serialize
	[SerializeField]
	GameObject m_FriendNameSubPrefab;														// 複製するのに必要
	[SerializeField]
	GameObject m_CanvasDialogPrefab;														// ダイアログ
	[SerializeField]
	public Canvas m_Canvas;																	// キャンバス
	[SerializeField]
	public RectTransform m_Rect;															// 自分のRect

	[SerializeField]
	public RectTransform m_WindowRect;														// ウィンドウサイズを設定するためのRect
	
	[SerializeField]
	CanvasButton m_CloseButton;                                                         // 閉じるボタン
	[SerializeField]
	private CanvasButton m_SetButton;														// セットボタン
	[SerializeField]
	private CanvasButton m_DeleteButton;													// 削除ボタン
	[SerializeField] 
	Text m_FriendTitleText;																	// 「この名前を設定しますか?」
	[SerializeField]
	Text m_FriendNameText;																	// 「”フレンド名”」
	#endregion

	#region メンバ変数
	public const float WINDOW_HEADER = 380.0f;													// ウィンドウヘッダーの高さ
	public const int MAX_NUM = 12;															// ボタンを生成する最大数
	private const float SCALE_TIME = 0.2f;													// スケールする時に掛かる時間

	/// <summary>
	/// Starts as CLOSE_DONE, which matches the collapsed scale that Awake applies.
	/// </summary>
	private VIEW_STATE m_ViewState = VIEW_STATE.CLOSE_DONE;									// 自分の状態
	private int m_ButtonNum = 0;															// ボタンを生成する数
	private int m_ColumnNum = 3;															// 一行のボタンの数
	private float m_WindowHeight = 0.0f;													// 計算された全体の高さ
	private float m_CloseButtonPosY = 0.0f;													// 閉じるボタンの配置位置(y軸)

	private MenuStateBattleFriendCodeInput m_MenuStateBattleFriendCodeInput;					// 親のメニュー
	private string m_SelectText;															// 表示用の名前
	//プロパティ情報はそれぞれ独自のプロパティにする
	private FriendName m_ParentInstance;													// 名付けが出した時の親インスタンスを取る

	/// <summary>
	/// Init sets this to this instance. Open, Close and OnClickClose compare against it, so only
	/// the main instance drives the fade and the stored click callback.
	/// </summary>
	private FriendNameSub m_MainInstance;													// メインで起動したインスタンスを取る
	private CanvasDialog m_CanvasDialog;													// ダイアログ
	#endregion

	// Use this for initialization--------初期化---------------------------
	public void Init (MenuStateBattleFriendCodeInput menu, FriendName parent)
	{
		m_ParentInstance = parent;															// 親のプロパティ
		m_MenuStateBattleFriendCodeInput = menu;
		// まだ未設定なら複製
		if (m_FriendNameSubPrefab == null)
		{
			// When no prefab is assigned, a copy of this whole GameObject is kept in
			// m_FriendNameSubPrefab as a child of this object, and it is deactivated so it does
			// not show.
			m_FriendNameSubPrefab = Instantiate(gameObject);
			m_FriendNameSubPrefab.transform.SetParent(transform, false);
			m_FriendNameSubPrefab.SetActive(false);
		}

		// メインインスタンスに自分を格納
		m_MainInstance = this;

		// フェード画像
		{
			m_Canvas.overrideSorting = true;
			// The fade image is the CustomImage on this same GameObject, so switching the fade on
			// or off also shows or hides the whole window. That is why the object starts inactive
			// here and Open activates it again.
			m_MainProp.m_FadeImage = gameObject.GetComponent<CustomImage>();
			m_MainProp.m_FadeImage.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			m_MainProp.m_FadeImage.gameObject.SetActive(false);
			m_MainProp.m_FadeRect = gameObject.GetComponent<RectTransform>();
		}

		// ボタンの初期化
		{
			InitButton();
		}
		// ウィンドウを初期化
		{
			// Width 0 and height WINDOW_HEADER (380); only the middle part is meant to change
			// size.
			m_WindowRect.sizeDelta = new Vector2(0.0f, WINDOW_HEADER);						// 真ん中だけ変更可能な空間
		}
		
		// 「この名前を設定しますか?」
		{
			m_FriendTitleText.rectTransform.anchoredPosition = new Vector2(0, 125);
			m_FriendTitleText.text = StringTable.Instance.GetText("menu_friend_code_input_friend_name");		
		}
		// 「”フレンド名”」
		{
			m_FriendNameText.rectTransform.anchoredPosition = new Vector2(0.0f, 70.0f);
		}
		//セットボタン
		{
			m_SetButton.SetTextFromStringTable("menu_friend_code_input_set", false);
			// With TOGGLE_OFS (250, -7), the set button goes to (-250, -30) and the delete button
			// below mirrors it at (250, -30).
			m_SetButton.m_Rect.anchoredPosition = new Vector2(-TOGGLE_OFS.x , TOGGLE_OFS.y - 23);
		}
		//削除ボタン
		{
			m_DeleteButton.SetTextFromStringTable("menu_friend_code_input_delete", false);
			m_DeleteButton.m_Rect.anchoredPosition = new Vector2(TOGGLE_OFS.x, TOGGLE_OFS.y - 23);
		}
		//閉じるボタン
		{
			m_CloseButton.SetTextFromStringTable("word_close", true);
			m_CloseButton.m_Rect.anchoredPosition = new Vector2(0.0f, -130.0f);
		}
		//ダイアログ
		if (m_CanvasDialog == null)
		{
			// The dialog is created only once per instance, even if Init runs again; it sits on
			// the GUI sorting layer at order 85 and has its own fade.
			GameObject dlg = Instantiate(m_CanvasDialogPrefab);
			dlg.transform.SetParent(transform, false);
			m_CanvasDialog = dlg.GetComponent<CanvasDialog>();
			m_CanvasDialog.SetSortingLayer("GUI");
			m_CanvasDialog.SetOrderInLayer(85);
			m_CanvasDialog.AddFade();
		}
	}
	//ボタンを押した時に起動する関数を設定
	public void SetOnClickSearchButton(UnityAction proc)
	{
		// The callback is stored on the main instance's holder, whichever instance receives it,
		// and OnClickClose invokes it.
		m_MainInstance.m_MainProp.m_OnClickProc = proc;
	}

	//ウィンドウを開く
	public void Open(string text)
	{
		// メインのみ実施
		if (this == m_MainInstance)
		{
			// A running fade is cancelled before a new one starts, so the completion of an earlier
			// Close cannot hide the fade while the window is opening.
			if (LeanTween.isTweening(m_MainProp.m_FadeImage.gameObject))
			{
				LeanTween.cancel(m_MainProp.m_FadeImage.gameObject);
			}
			m_MainProp.m_FadeImage.gameObject.SetActive(true);
			// Fades to half-transparent black over SCALE_TIME (0.2 s) with an ease-out curve.
			LeanTween.color(m_MainProp.m_FadeRect, FADE_COLOR, SCALE_TIME).setEase(LeanTweenType.easeOutExpo);
		}

		// ウィンドウを開く
		m_WindowRect.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		// The window starts collapsed (Y scale 0) and is activated if hidden, so the scale tween
		// below can be seen.
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
		//文字表示する
		m_SelectText = text;
		// The name is kept without quotes in m_SelectText for set and delete, and is shown in
		// double quotes; for example, abc is displayed as "abc".
		m_FriendNameText.text = "\"" + text + "\"";

		// Any running window tween, such as a pending Close, is cancelled so its completion cannot
		// deactivate the window after this Open.
		if (LeanTween.isTweening(m_WindowRect.gameObject))
		{
			LeanTween.cancel(m_WindowRect.gameObject);
		}
		m_ViewState = VIEW_STATE.OPEN;
		LeanTween.scale(m_WindowRect.gameObject, Vector3.one, SCALE_TIME).setEase(LeanTweenType.easeOutExpo)
				.setOnComplete(() =>
				{
					m_WindowRect.localScale = Vector3.one;
					m_ViewState = VIEW_STATE.OPEN_DONE;
				});
	}

	//ウィンドウを閉じる
	public void Close(UnityAction on_complete_proc = null)
	{
		// The state changes at once; the *_DONE state comes only from the tween's completion.
		m_ViewState = VIEW_STATE.CLOSE;
		// メインのみ実施
		if (this == m_MainInstance)
		{
			if (LeanTween.isTweening(m_MainProp.m_FadeImage.gameObject))
			{
				LeanTween.cancel(m_MainProp.m_FadeImage.gameObject);
			}
			// Fades back to fully transparent, then deactivates the fade object, which is this
			// GameObject itself.
			LeanTween.color(m_MainProp.m_FadeRect, new Color(0.0f, 0.0f, 0.0f, 0.0f), SCALE_TIME).setEase(LeanTweenType.easeOutExpo)
				.setOnComplete(() =>
				{
					m_MainProp.m_FadeImage.gameObject.SetActive(false);
				});
		}

		// Collapses the window's Y scale to 0. When the tween completes, the object is
		// deactivated, the state becomes CLOSE_DONE and the optional callback runs last, after
		// everything is hidden.
		LeanTween.scale(m_WindowRect.gameObject, new Vector3(1.0f, 0.0f, 1.0f), SCALE_TIME).setEase(LeanTweenType.easeOutExpo)
				.setOnComplete(() =>
				{
					m_WindowRect.localScale = new Vector3(1.0f, 0.0f, 1.0f);
					gameObject.SetActive(false);
					m_ViewState = VIEW_STATE.CLOSE_DONE;
					if (on_complete_proc != null)
						on_complete_proc();
				});
		
	}
	public void OnSetButtonClick()
	{
		// Close only starts the tween and returns, so the name reaches the parent and the menu
		// while the window is still animating out.
		Close();
		m_ParentInstance.SetString(m_SelectText);//名前を表示するように返す
		m_MenuStateBattleFriendCodeInput.SetFriendName(m_SelectText);
	}
	public void OnDeleteButtonClick()
	{
		// The dialog is set up again each time because the same instance shows both the
		// confirmation and the completion messages.
		m_CanvasDialog.Init(StringTable.Instance.GetText("menu_friend_code_input_delete_confirm"), CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM);
		m_CanvasDialog.Open();
		m_CanvasDialog.SetOnClickProc((bool is_yes) =>
		{
			if (is_yes)
			{   //はいなら削除完了ダイアログを表示する
				// The completion message is set up only after the confirmation dialog has finished
				// closing, because both use the same CanvasDialog.
				m_CanvasDialog.Close(() =>
				{
					m_CanvasDialog.Init(StringTable.Instance.GetText("menu_friend_code_input_delete_complete"), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
					m_CanvasDialog.Open();
					m_CanvasDialog.SetOnClickProc(() =>
					{
						// ダイアログを閉じる
						m_CanvasDialog.Close(() =>
						{
							// ウィンドウを閉じて名前を削除
							Close();
							// The name is deleted only after the user presses OK in the completion
							// dialog and that dialog has closed.
							m_ParentInstance.DeleteBtn(m_SelectText);
						});
					});
				});
			}
			else
			{   //戻る
				// Choosing no just closes the dialog and leaves the window open.
				m_CanvasDialog.Close();
			}
		});
	}
	//読み込んだ関数を起動するだけ
	public void OnClickClose()
	{
		// On the main instance, the close button runs the callback set by SetOnClickSearchButton
		// instead of closing; other instances close themselves.
		if (m_MainInstance == this)
		{
			//読み込んだ時の関数を動かす
			m_MainInstance.m_MainProp.m_OnClickProc();
		}
		else
		{
			Close();
		}
	}
	#region 非公開関数
	private void Awake()
	{
		// Collapses the window before the first Open so it never appears at full size.
		m_WindowRect.localScale = new Vector3(1.0f, 0.0f, 1.0f);
	}

	// ボタンの初期化
	private void InitButton()
	{
		bool is_main = (m_MainInstance == this);

		List<string> bonus_list = new List<string>();									// フレンド名のリスト

		//表示する内容を記入する情報
		for (int i = 0; i < FriendNameManager.data.Count; i++)
		{
				// Copies every name from FriendNameManager.data into a local list.
				bonus_list.Add(FriendNameManager.data[i]);
		}

		StringTable st = StringTable.Instance;

		// ボタン数を出す
		m_ButtonNum = bonus_list.Count;
		// m_ButtonNum, set just above from the name count, is paired with a fixed three columns.
		m_ColumnNum = 3;
	}
	#endregion

}
