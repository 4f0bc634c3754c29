/*
 * Runs the menu scene as a state machine in which each screen is a prefab loaded under the main
 * bounds panel and driven by a MenuStateBase component. Awake sets up the cameras and the fade,
 * and Start builds sound, canvases, background, user status, the return button and the state
 * change button. Update first waits in the Init step for the fade to finish and sound to load,
 * then in the Main step routes return presses, performs queued state changes and handles
 * date-change and jump-to-title dialogs that reload the scene. Parameters pass between states
 * through a give/take pair of string dictionaries that is swapped on each change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// メニューシーンの全体制御用クラス
//
public class MenuSceneMain : MonoBehaviour
{
	/// <summary>
	/// Each value names one screen. CreateState builds the prefab path from the value's name, so
	/// renaming a value needs a matching prefab under prefab/menu_state.
	/// </summary>
	public enum MenuState
	{
		/// <summary>
		/// CreateInitState accepts only values from 0 up to Max - 1, so None and Max both fall back
		/// to Title.
		/// </summary>
		None = -1,

		//ログイン前
		Title,				//遊び方パスワード表示
		PasswordHelp,		//ユーザーID/パスワードヘルプ
		Init,				//ユーザー登録

		//ログイン後
		Rule,				//利用規約
		CreateAccount,		//アカウント作成中
		DataDownload,		//マスタデータダウンロード
		NameEdit,			//名前変更
		InitConnect,		//サーバー接続中
		Home,				//ホーム
		ChallengeList,		//挑戦状リスト
		LotteryTicket,		//ロッタリー画面
		ScanTop,			//カードスキャン
		ScanResult,			//カードスキャン結果
		ScanNewCard,		//カードスキャン新規カード
		ScanDragonBall,		//ドラゴンボールスキャン
		ScanDragonBallResult,	//ドラゴンボールスキャン結果
		GachaTop,			//ガチャトップ
		GachaPaySelectNormal,	//ガチャ支払い方法選択通常(canvas)
		GachaPaySelectRare,	//ガチャ支払い方法選択レア(canvas)
		GachaLotEffect,		//ガチャ抽選エフェクト
		GachaResult,		//ガチャ結果
		GachaLineup,		//ガチャ排出カード一覧
		BattleTop,			//冒険の書
		BattleMatching,		//マッチング受付
		BattleDeckSelect,	//バトル時デッキ選択
		BattleResult,		//バトル結果画面
		BattleFriend,		//友達と戦う
		BattleFriendCodeInput,//友達コード入力
		TournamentTop,		//大会
		TournamentGasha,	//メダル交換
		BattleRankTop,		//LINQバトル
		BattleRanking,		//ランキング
		BattleMissionSelect,	//①チャプター選択
		BattleMissionEnemyDeck,	//②敵デッキ内容
		BattleMissionPlayerDeck,		//③自分デッキ選択
		BattleMissionMatching,	//④マッチング
		BattleSpecialCard,	//固有カード
		CardTop,			//カード管理トップ
		CardDeckList,		//デッキリスト
		CardDeckEdit,		//デッキ編集
		CardBinder,			//カードバインダー
		CardDragonRader,	//ドラゴンレーダー
		CardSell,			//カード売却
		FriendTop,			//友達
		FriendList,			//友達リスト
		FriendCode,			//友達コード
		FriendCardRentalSetting,	//貸出カードプリセット
		FriendLinq,			//LINQ
		PrizeDigitalItem,   // デジタルアイテムトップ
		PrizeDigitalItemPurchase,   // デジタルアイテム購入
		Infomation,			//インフォメーション
		OptionTop,			//オプショントップ
		OptionAccountSetting,	//アカウント設定
		OptionAccountChangeName,//アカウント名変更
		OptionAccountChangePassword,//パスワード変更
		OptionGameSetting,	//ゲーム設定
		FreeBattleSelectCpu,	//CPUとのフリーバトル選択
		Opening,			//オープニング (Home skips its slide-in after it)
		/// <summary>
		/// Max is used only as the exclusive upper bound of that range check.
		/// </summary>
		Max,

	}
	//フェードの色種類
	public enum MenuFadeColor
	{
		Black,
		White,
	}

	private static MenuSceneMain instance = null;
	/// <summary>
	/// Found lazily on first access with FindObjectOfType and then cached. If no MenuSceneMain
	/// exists, it logs an error and returns null, so callers that run before the scene loads get
	/// null.
	/// </summary>
	public static MenuSceneMain Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (MenuSceneMain)FindObjectOfType(typeof(MenuSceneMain));
				if (instance == null)
				{
					Debug.LogError("Instance Error");
				}
			}
			return instance;
		}
	}

	//ステート間の情報受け渡し用クラス
	public class StateParam
	{
		/// <summary>
		/// Keys and values are plain strings, so numbers go in through ToString and come back out
		/// through GetTakeStateParamInt.
		/// </summary>
		public Dictionary<string, string> Param = new Dictionary<string, string>();
		public StateParam()
		{
			Param.Clear();
		}
		/// <summary>
		/// Merges the other set into this one: keys already present are overwritten and keys that
		/// exist only here are kept.
		/// </summary>
		public void SetParam(StateParam param)
		{
			foreach (var i in param.Param) Param[i.Key] = i.Value;
		}
	};

	//パラメータの受け渡し
	private StateParam m_GiveStateParam = new StateParam();
	/// <summary>
	/// States write outgoing values into the give set with SetGiveStateParam, and the next state
	/// reads them from the take set; ChangeState moves the values across.
	/// </summary>
	private StateParam m_TakeStateParam = new StateParam();
	/// <summary>
	/// Non-null only between the frame in which a state asks to finish and the ChangeState that
	/// consumes it. It then points at the same object as m_GiveStateParam rather than at a copy.
	/// </summary>
	private StateParam m_TempStateParam = null;

	//パラメータの取得
	public string GetTakeStateParam(string key, bool output_warning = true)
	{
		// A missing key returns an empty string instead of throwing, and logs a warning unless
		// output_warning is false.
		if (!m_TakeStateParam.Param.ContainsKey(key))
		{
			if (output_warning)
			{
				Debug.LogWarning("TakeStateParam[ " + key + " ] is not contains !!!!!");
			}
			return string.Empty;
		}
		return m_TakeStateParam.Param[key];
	}

	//Int形でパラメータの取得
	public int GetTakeStateParamInt(string key)
	{
		int param = -1;
		// int.TryParse writes 0 to its out argument when parsing fails, so a missing key or a
		// non-numeric value returns 0 and the -1 initializer never reaches the caller.
		int.TryParse(GetTakeStateParam(key), out param);
		return param;
	}

	public void SetGiveStateParam(string key, string param)
	{
		m_GiveStateParam.Param[key] = param;
	}

	/// <summary>
	/// Stores the value's ToString text, so true becomes "True" and 5 becomes "5". A null
	/// reference-type argument throws at the ToString call.
	/// </summary>
	public void SetGiveStateParam<T>(string key, T param)
	{
		m_GiveStateParam.Param[key] = param.ToString();
	}

	//各ボタンの有効無効
	private bool m_IsUIBtnEnable = true;

	/// <summary>
	/// Disabling always hides the return button and sets its alpha to 0. Enabling restores it only
	/// if the group alpha is already 1, so after a disable the button needs its own
	/// SetReturnBtnEnable(true) call.
	/// </summary>
	public void SetUIBtnEnable(bool enable)
	{
		m_IsUIBtnEnable = enable;
		if (enable && m_ReturnBtnGroup.alpha >= 1.0f)
		{
			SetReturnBtnEnable(true);
		}
		else if (!enable)
		{
			SetReturnBtnEnable(false);
		}
		// The state change button accepts input and blocks raycasts only when UI buttons are
		// enabled and the button is also visible.
		m_StateChangeBtn.SetInteractable(enable && m_StateChangeBtn.IsVisible());
		m_StateChangeBtn.SetBlockRaycasts(enable && m_StateChangeBtn.IsVisible());
	}

	public bool GetUIBtnEnable()
	{
		return m_IsUIBtnEnable;
	}

	// メイン
	[System.NonSerialized]
	public Camera m_Camera;

	// 背景
	[System.NonSerialized]
	public Camera m_BgCamera;

	//縦16:10
	private bool m_HeightSmall_16_10 = false;

	//縦16:9
	private bool m_HeightLarge_16_9 = false;

	// Canvas
	[UnityEngine.SerializeField]
	public GameObject m_TextWindow1Prefab;
	[UnityEngine.SerializeField]
	public GameObject m_MenuDigitalItemPrefab;

	// BGM再生しないステート
	private readonly List<MenuState> NOT_PLAY_BGM_SETUP_STATE = new List<MenuState>();
	/// <summary>
	/// PlayBGM checks this list against m_ChangeState, the pending target state, so the BGM fades
	/// in when the scene starts into battle results or the tournament top.
	/// </summary>
	private readonly List<MenuState> FADE_IN_BGM_SETUP_STATE = new List<MenuState>(){
														MenuState.BattleResult,
														MenuState.TournamentTop,
														}; // フェードインしてBGM再生するステート

	private bool	m_IsSoundReady	= false;
	private bool	m_IsPlayingBGM	= false;
	private string m_PlayingBGM;
	/// <summary>
	/// The m_IsPlayingBGM guard stops repeated calls from restarting the track. Only StopBGM clears
	/// it.
	/// </summary>
	public void PlayBGM()
	{
		if (!m_IsPlayingBGM)
		{
			m_IsPlayingBGM = true;
			m_PlayingBGM = "02_menu01";
			DSM.Play("BGM", m_PlayingBGM);

			// 戦利品とトーナメントトップはフェードインする
			if (FADE_IN_BGM_SETUP_STATE.Exists(fade_play => fade_play == m_ChangeState))
			{
				DSM.FadeIn(0.5f);
			}
		}
	}

	/// <summary>
	/// Clears the playing flag, so the next PlayBGM call starts the track again.
	/// </summary>
	public void StopBGM()
	{
		m_IsPlayingBGM = false;
		DSM.Stop("BGM", m_PlayingBGM);
	}

	// サウンド初期化
	private void InitSound()
	{
		// Both banks are requested here, but the Init step of Update waits for m_IsSoundReady,
		// which SoundReady sets once loading has finished.
		DSM.SetBank("SE");		// ダウンロード
		DSM.SetBank("BGM");		// ダウンロード
		StartCoroutine(SoundReady());
	}

	// ロード待ち
	private IEnumerator SoundReady()
	{
		// Checks once per frame until DSM reports that it is ready and that no load is running.
		while (!DSM.IsReady() || DSM.IsLoadNow())
		{
			yield return null;
		}
		m_IsSoundReady = true;

		Debug.Log("SoundReady");

		// Saved volumes default to 1.0. The SE volume also drives the JINGLE and VOICE categories,
		// so these three always share one level.
		float se_vol	= PlayerPrefs.GetFloat("SAVE_SE_VOLUME",1.0f);
		float bgm_vol	= PlayerPrefs.GetFloat("SAVE_BGM_VOLUME",1.0f);
		DSM.ChangeCategoryVolume("SE",		se_vol);
		DSM.ChangeCategoryVolume("JINGLE",	se_vol);
		DSM.ChangeCategoryVolume("VOICE",	se_vol);
		DSM.ChangeCategoryVolume("BGM",		bgm_vol);
	}

	/// <summary>
	/// Called from OnDestroy. It stops every sound before the banks are released.
	/// </summary>
	private void DestroySound()
	{
		DSM.StopAll();
		DSM.ClearBank("SE");
		DSM.ClearBank("BGM");
	}

	//sortOrder
	[System.NonSerialized]
	public Canvas  m_TopCanvas;

	[System.NonSerialized]
	public Transform  m_TopCanvasTrans;

	[System.NonSerialized]
	public Canvas  m_MainCanvas;

	[System.NonSerialized]
	public Transform  m_MainCanvasTrans;

	[System.NonSerialized]
	public GameObject m_MainBoundsPanel;

	[System.NonSerialized]
	public Transform m_MainBoundsPanelTrans;

	[System.NonSerialized]
	public RectTransform m_MainBoundsPanelRectTrans;

	[System.NonSerialized]
	public Canvas  m_BgCanvas;

	[System.NonSerialized]
	public Transform  m_BgCanvasTrans;

	/// <summary>
	/// Called from Start and again on every screen resize. The canvases are created only when their
	/// fields are null, but the background fill sides are recomputed on every call, and the
	/// background hierarchy is built only on the first call.
	/// </summary>
	private void InitCanvas()
	{
		CanvasManager.DeleteInstance();
		// Drops and rebuilds the CanvasManager singleton so that the search sees the canvases of
		// the current scene.
		CanvasManager.Instance.SearchCanvas();

		//UI
		if (m_TopCanvas == null)
		{
			// 最前面Canvas
			m_TopCanvas = CanvasManager.Instance.InstantiateCanvas("TopCanvas", "Top", 0);
			m_TopCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			m_TopCanvas.worldCamera = m_Camera;
			// Setting the plane distance to the camera's negated z places the canvas plane at
			// world z = 0 for a camera on the negative z side.
			m_TopCanvas.planeDistance = -m_Camera.transform.position.z;
			m_TopCanvasTrans = m_TopCanvas.transform;
		}

		if (m_MainCanvas == null)
		{
			m_MainCanvas = CanvasManager.Instance.InstantiateCanvas("MainCanvas", "GUI", 0);	// メイン
			m_MainCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			m_MainCanvas.worldCamera = m_Camera;
			m_MainCanvas.planeDistance = -m_Camera.transform.position.z;
			m_MainCanvasTrans = m_MainCanvas.transform;

			// Every menu element (user status, return button, state prefabs, dialogs) is parented
			// under this panel, so later init steps depend on it existing.
			m_MainBoundsPanel = Instantiate(m_BoundsPanelPrefab);
			m_MainBoundsPanelTrans = m_MainBoundsPanel.transform;
			m_MainBoundsPanelRectTrans = m_MainBoundsPanel.GetComponent<RectTransform>();
			m_MainBoundsPanelTrans.SetParent(m_MainCanvasTrans, false);

			// ApplySafeArea sets the panel's localScale, and the fill choice below reads that
			// scale.
			ApplySafeArea(SafeArea.GetSafeArea());
		}

		if (m_BgCanvas == null)
		{
			m_BgCanvas = CanvasManager.Instance.InstantiateCanvas("BgCanvas", "GUI", 0); // 背景
			m_BgCanvas.gameObject.layer = LayerMask.NameToLayer("MenuBG");
			m_BgCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			m_BgCanvas.worldCamera = m_BgCamera;
			m_BgCanvas.sortingOrder = GameDefine.MENU_SORT_ORDER_BG_FRAME;
			m_BgCanvas.planeDistance = -m_BgCamera.transform.position.z;
			m_BgCanvasTrans = m_BgCanvas.transform;
		}

		// Three fill objects are created only if the background canvas has none, so repeated calls
		// reuse them. The fill branch below indexes all three.
		var fills = m_BgCanvasTrans.GetComponentsInChildren<BackgroungFill>();
		if (fills == null || fills.Length <= 0)
		{
			fills = new BackgroungFill[3];
			for (int i = 0, max = fills.Length; i < max; i++)
			{
				var fill = Instantiate(m_BgFillPrefab).GetComponent<BackgroungFill>();
				fill.transform.SetParent(m_BgCanvasTrans, false);
				fills[i] = fill;
			}
		}

		var trans_scale = m_MainBoundsPanelRectTrans.localScale;
		var bg_rect = m_BgCanvas.GetComponent<RectTransform>();
		// A safe-area inset makes the panel scale differ from one, which masks the left, right and
		// bottom edges. Without an inset, a 2436x1125 screen (wider than 16:9) gets side fills, a
		// 1024x768 screen (taller than 16:10) gets top and bottom fills, and a 1600x1000 screen,
		// which is in between, gets none.
		if (trans_scale != Vector3.one)
		{
			fills[0].SetSide(BackgroungFill.SIDE.LEFT, bg_rect, trans_scale);
			fills[1].SetSide(BackgroungFill.SIDE.RIGHT, bg_rect, trans_scale);
			fills[2].SetSide(BackgroungFill.SIDE.DOWN, bg_rect, trans_scale);
		}
		else if (!m_HeightLarge_16_9)		// 16:9より横長の画面
		{
			fills[0].SetSide(BackgroungFill.SIDE.LEFT, bg_rect);
			fills[1].SetSide(BackgroungFill.SIDE.RIGHT, bg_rect);
			fills[2].SetSide(BackgroungFill.SIDE.NONE, bg_rect);
		}
		else if (!m_HeightSmall_16_10)		// 16:10より縦長の画面
		{
			fills[0].SetSide(BackgroungFill.SIDE.UP, bg_rect);
			fills[1].SetSide(BackgroungFill.SIDE.DOWN, bg_rect);
			fills[2].SetSide(BackgroungFill.SIDE.NONE, bg_rect);
		}
		else if (GameDefine.STRETCH_VERTICAL_UI)
		{
			fills[0].SetSide(BackgroungFill.SIDE.NONE, bg_rect);
			fills[1].SetSide(BackgroungFill.SIDE.NONE, bg_rect);
			fills[2].SetSide(BackgroungFill.SIDE.NONE, bg_rect);
		}
		else
		{
			fills[0].SetSide(BackgroungFill.SIDE.UP, bg_rect);
			fills[1].SetSide(BackgroungFill.SIDE.DOWN, bg_rect);
			fills[2].SetSide(BackgroungFill.SIDE.NONE, bg_rect);
		}
			
		// 初回のみ
		if (!m_FirstInitialized)
		{
			// BGルート
			m_BgRoot = new GameObject("Bg_Root");
			// This block runs only on the first call, because Start sets m_FirstInitialized after
			// InitCanvas. Resize calls therefore do not duplicate the background objects.
			m_BgRoot.transform.SetParent(m_MainBoundsPanelTrans, false);
			var root_rect = m_BgRoot.AddComponent<RectTransform>();
			root_rect.sizeDelta = Vector2.zero;
			root_rect.anchorMin = Vector2.zero;
			root_rect.anchorMax = Vector2.one;

			// 決定時のバー
			var bg_deck_select = new GameObject("Bg_DeckSelectBg");
			bg_deck_select.transform.SetParent(m_BgRoot.transform, false);
			var bg_deck_select_img = bg_deck_select.AddComponent<CustomImage>();
			bg_deck_select_img.sprite = m_BgDeckSelectSprite;
			var rect2 = bg_deck_select.GetComponent<RectTransform>();
			rect2.anchorMin = new Vector2(0, 1);
			rect2.anchorMax = new Vector2(0, 1);
			rect2.pivot = new Vector2(0, 1);
			rect2.sizeDelta = new Vector2(m_BgDeckSelectSprite.rect.width, m_BgDeckSelectSprite.rect.height);
			// Anchored to the top-left corner and then moved 40 units down from that corner.
			bg_deck_select.transform.localPosition = new Vector3(bg_deck_select.transform.localPosition.x,
				bg_deck_select.transform.localPosition.y - 40, bg_deck_select.transform.localPosition.z);

			var text_obj = Instantiate(m_BgDeckSelectText);
			text_obj.name = "DeckSelectText";
			text_obj.transform.SetParent(bg_deck_select.transform, false);
			var text = text_obj.GetComponent<Text>();
			text.text = StringTable.Instance.GetText("menu_deck_select");
			var text_rect = text_obj.GetComponent<RectTransform>();
			text_rect.anchorMin = new Vector2(0, 1);
			text_rect.anchorMax = new Vector2(0, 1);
			text_rect.pivot = new Vector2(0, 1);
			// Starts hidden. Other code has to activate Bg_DeckSelectBg by itself.
			bg_deck_select.SetActive(false);

			// 上部のバー
			var bg_top = new GameObject("Bg_Top");
			bg_top.transform.SetParent(m_BgRoot.transform, false);
			var bg_top_img = bg_top.AddComponent<CustomImage>();
			bg_top_img.sprite = m_BgTopSprite;
			var top_rect = bg_top.GetComponent<RectTransform>();
			top_rect.anchorMin = new Vector2(0, 1);
			top_rect.anchorMax = new Vector2(1, 1);
			top_rect.pivot = new Vector2(0.5f, 1);
			// A width delta of 0 with anchors at 0 and 1 stretches the bar across the panel's full
			// width, at the sprite's own height.
			top_rect.sizeDelta = new Vector2(0, m_BgTopSprite.rect.height);

			// 下部のバー
			var bg_under = new GameObject("Bg_Under");
			bg_under.transform.SetParent(m_BgRoot.transform, false);
			var bg_under_img = bg_under.AddComponent<CustomImage>();
			bg_under_img.sprite = m_BgUnderSprite;
			var under_rect = bg_under.GetComponent<RectTransform>();
			under_rect.anchorMin = new Vector2(0, 0);
			under_rect.anchorMax = new Vector2(1, 0);
			under_rect.pivot = new Vector2(0.5f, 0);
			under_rect.sizeDelta = new Vector2(0, m_BgUnderSprite.rect.height);

			// ほかのBGと重なっているためCanvasで優先度を直接指定
			var canvas_go = new GameObject("BgOverride");
			canvas_go.transform.SetParent(m_BgRoot.transform, false);
			var canvas = canvas_go.AddComponent<Canvas>();
			canvas.overrideSorting = true;
			canvas.sortingLayerName = m_MainCanvas.sortingLayerName;
			// An overriding canvas with order -51 keeps this group behind the main canvas content
			// while it shares the main sorting layer.
			canvas.sortingOrder = -51;
			var rtrans = canvas_go.GetComponent<RectTransform>();
			rtrans.sizeDelta = Vector2.zero;
			rtrans.anchorMin = Vector2.zero;
			rtrans.anchorMax = Vector2.one;

			var rtrans_bg_parent = canvas_go.transform;

			// 背景(草)
			var bg_back = new GameObject("Bg_Back");
			bg_back.transform.SetParent(rtrans_bg_parent, false);
			var img = bg_back.AddComponent<CustomImage>();
			img.sprite = m_BgBackSprite;
			img.type = Image.Type.Simple;
            RectTransform tmp_rtrans = bg_back.GetComponent<RectTransform>();
            tmp_rtrans.sizeDelta = new Vector2(1136, 710);
			bg_back.AddComponent<Canvas>();
			bg_back.GetComponent<Canvas>().overrideSorting = true;
			bg_back.GetComponent<Canvas>().sortingLayerName = m_MainCanvas.sortingLayerName;
			// Bg_Back gets its own canvas at -52, so it draws one step below the other children of
			// BgOverride.
			bg_back.GetComponent<Canvas>().sortingOrder = -52;

			// 見かえす塔
			var bg_object = MenuCommon.InstantiateMenuSsSprite();
			bg_object.transform.SetParent(rtrans_bg_parent, false);
			MenuSprite menu_bg_sprite = bg_object.GetComponent<MenuSprite>();
			menu_bg_sprite.SetSortingLayer(m_MainCanvas.sortingLayerName);
			// The animated sprite uses GameDefine.MENU_SORT_ORDER_BG inside the same sorting
			// layer, which places it relative to Bg_Back and BgOverride.
			menu_bg_sprite.SetSortingOrder(GameDefine.MENU_SORT_ORDER_BG);
			menu_bg_sprite.ChangeAnime(m_BgAnimation, true);
		}
	}

	//----------------------------------------------------------------
	// Background
	//----------------------------------------------------------------
	//背景
	[System.NonSerialized]
	public GameObject m_BgRoot;

	[UnityEngine.SerializeField]
	private Sprite m_BgSprite;

	[UnityEngine.SerializeField]
	private Sprite m_BgBackSprite;

	[UnityEngine.SerializeField]
	private Sprite m_BgTopSprite;

	[UnityEngine.SerializeField]
	private Sprite m_BgUnderSprite;

	[UnityEngine.SerializeField]
	private Sprite m_BgDeckSelectSprite;

	[UnityEngine.SerializeField]
	private GameObject m_BgDeckSelectText;

	[UnityEngine.SerializeField]
	private Sprite m_BgLine1Sprite;

	[UnityEngine.SerializeField]
	private Sprite m_BgLine2Sprite;

	[UnityEngine.SerializeField]
	private GameObject m_BgFillPrefab;

	[UnityEngine.SerializeField]
	private SsAnimation m_BgAnimation;

	[UnityEngine.SerializeField]
	private GameObject m_BoundsPanelPrefab;

	[UnityEngine.SerializeField]
	public GameObject m_CanvasDialogPrefab = null;


	//フェード
	[UnityEngine.SerializeField]
	public GameObject m_FadeGUIPrefab = null;

	[UnityEngine.SerializeField]
	public GameObject m_CanvasFadeGUIPrefab = null;

	//フェードオブジェクト
	private CanvasFadeGUI m_FadeGUI = null;

	//メニューフェード
	public void SetMenuFadeColor(MenuFadeColor color)
	{
		if (color == MenuFadeColor.Black)
		{
			m_FadeGUI.SetFadeColor(Color.black);
		}
		else if (color == MenuFadeColor.White)
		{
			m_FadeGUI.SetFadeColor(Color.white);
		}
	}
	/// <summary>
	/// Starts a fade-in only from a fading-out or faded-out screen, so calling it while the screen
	/// is visible or already fading in does nothing.
	/// </summary>
	public void MenuFadeIn(float time = 0.2f)
	{
		if (IsMenuFadeOut() || IsMenuFadeOutEnded())
		{
			m_FadeGUI.StartFade(true, time);
		}
	}
	public void MenuFadeOut(float time = 0.2f)
	{
		m_FadeGUI.StartFade(false, time);
	}
	public bool IsMenuFade()
	{
		return m_FadeGUI.IsFade();
	}
	public bool IsMenuFadeOut()
	{
		return m_FadeGUI.IsFadeOut();
	}
	public bool IsMenuFadeOutEnded()
	{
		return m_FadeGUI.IsFadeOutEnded();
	}
	public void SetMenuFadeVisible(bool is_visible)
	{
		m_FadeGUI.SetVisible(is_visible);
	}
	//フェード初期化
	void InitFade()
	{
		// Uses the persistent fade canvas from DontDestroyManager and makes it black and visible,
		// so the scene starts covered until a fade-in is requested.
		m_FadeGUI = DontDestroyManager.m_CanvasFade;
		m_FadeGUI.GetCanvas().worldCamera = Camera.main;
		m_FadeGUI.SetFadeColor(Color.black, true);
		m_FadeGUI.SetVisible(true);
	}

	//ユーザーステータス
	[UnityEngine.SerializeField]
	private GameObject m_UserStatusViewPrefab;
	private UserStatusView m_UserStatusView = null;

	//ユーザーステータス　表示設定
	public void SetUserStatusVisible(bool visible)
	{
		m_UserStatusView.SetVisible(visible);
	}
	/// <summary>
	/// Must run after InitCanvas because it parents the view under the bounds panel. The view
	/// starts hidden with its data already refreshed.
	/// </summary>
	private void InitUserStatus()
	{
		GameObject ins_obj = Instantiate(m_UserStatusViewPrefab);
		ins_obj.transform.SetParent(m_MainBoundsPanelTrans, false);
		m_UserStatusView = ins_obj.GetComponent<UserStatusView>();
		SetUserStatusVisible(false);
		// ユーザー名などを更新するのは表示する前に行う
		m_UserStatusView.UpdateStatus();
	}

	//ReturnButton
	[UnityEngine.SerializeField]
	private GameObject m_ReturnBtnPrefab;
	private GameObject m_ReturnBtnObj = null;
	private bool m_ReturnBtnEnable = false;
	private CanvasGroup m_ReturnBtnGroup = null;
	private EventButtonScale m_ReturnBtnEvent = null;
	private bool m_ReqReturnBtn = false;

	/// <summary>
	/// Alpha, interactable and raycast blocking always change together, so a hidden button cannot
	/// be clicked.
	/// </summary>
	public void SetReturnBtnEnable(bool enable)
	{
		m_ReturnBtnEnable = enable;

		m_ReturnBtnGroup.alpha = enable ? 1.0f: 0.0f;
		m_ReturnBtnGroup.interactable = enable;
		m_ReturnBtnGroup.blocksRaycasts = enable;
	}

	public bool IsPushReturnBtn()
	{
		// Returns true for the Escape key or a pending click, but only once m_CanReturnPress is
		// set, which Start does.
		return m_CanReturnPress ? Input.GetKeyDown(KeyCode.Escape) || m_ReqReturnBtn : false;
	}

	/// <summary>
	/// Grants a return only when UI buttons and the return button are enabled and the fade is
	/// neither running nor faded out. A click that arrives while this guard fails stays pending
	/// until it passes or until ChangeState clears it.
	/// </summary>
	public bool IsReqRetrunState()
	{
		//判定ガード
		if (!m_IsUIBtnEnable || !m_ReturnBtnEnable)
		{
			return false;
		}
		if (!IsMenuFade() && !IsMenuFadeOut())
		{
			if (IsPushReturnBtn())
			{
				// Consumes the click so that one press produces exactly one return.
				m_ReqReturnBtn = false;
				return true;
			}
		}
		return false;
	}

	// リターンボタンのイメージを更新
	private void UpdateReturnBtnImage()
	{
		var button = m_ReturnBtnObj.GetComponent<ReturnButton>();
		if (button)
		{
			button.UpdateImage();
		}
	}

	private void InitReturnBtn()
	{
		m_ReturnBtnObj = Instantiate(m_ReturnBtnPrefab);
		m_ReturnBtnObj.transform.SetParent(m_MainBoundsPanelTrans, false);
		m_ReturnBtnEvent = m_ReturnBtnObj.GetComponentInChildren<EventButtonScale>();
		// The click handler only raises a flag. The flag is acted on during the next Main step of
		// Update, through IsReqRetrunState.
		m_ReturnBtnEvent.SetPointerClickProc((GameObject obj, UnityEngine.EventSystems.PointerEventData event_data) =>
		{
			m_ReqReturnBtn = true;
		});
		m_ReturnBtnGroup = m_ReturnBtnObj.GetComponent<CanvasGroup>();
		SetReturnBtnEnable(false);
	}

	// ステートチェンジボタン
	[UnityEngine.SerializeField]
	private GameObject m_StateChangeButtonPrefab = null;

	private const float INTERVAL_STATE_BUTTON_UPDATE		= 2.0f;		// 2秒間隔で更新

	private StateChangeButton m_StateChangeBtn = null;

	public void SetStateChangeButtonVisible(bool visible)
	{
		m_StateChangeBtn.SetVisible(visible);
		m_StateChangeBtn.SetInteractable(visible);
	}

	private void InitStateChangeBtn()
	{
		var ins_obj = Instantiate(m_StateChangeButtonPrefab);
		ins_obj.transform.SetParent(m_MainBoundsPanelTrans, false);
		m_StateChangeBtn = ins_obj.GetComponent<StateChangeButton>();
		m_StateChangeBtn.SetVisible(false);

		// Started by name, so StopCoroutine with the same string can stop it.
		StartCoroutine("StateBtnCoroutine");
	}

	public void UpdateStateBtnNum()
	{
		// ガチャ番号を更新
		m_StateChangeBtn.UpdateGachaNum();

		// インフォメーション番号を更新
		m_StateChangeBtn.UpdateInfoNum();
	}

	private IEnumerator StateBtnCoroutine()
	{
		// Refreshes the gacha and information counts every 2 seconds and ends once this component
		// or the button is destroyed.
		while (this != null && m_StateChangeBtn != null)
		{
			UpdateStateBtnNum();
			yield return new WaitForSeconds(INTERVAL_STATE_BUTTON_UPDATE);
		}
		yield break;
	}

	// メニューステートを更新できるか
	public bool CanUpdateMenuState()
	{
		// True only in the Main step, which means after the initial state exists and before any
		// reload dialog has switched the step.
		return m_SceneProc == MenuSceneProc.Main;
	}

	// リターンを押せるか
	public bool CanReturnPress()
	{
		return m_CanReturnPress;
	}


	//初期化ステート
	private static MenuState m_StartState = MenuState.None;
	private GameObject m_MenuStateObj = null;
	private MenuStateBase m_MenuState = null;
	private bool m_ReqChangeState = false;
	private MenuState m_ChangeState = MenuState.None;
	private MenuState m_State = MenuState.None;
	private MenuState m_PrevState = MenuState.None;
	private MenuState m_BackState = MenuState.None;

	//戻り先ステートの設定
	public void SetReturnState(MenuState state)
	{
		m_PrevState = state;
	}

	public MenuState GetPrevState()
	{
		return m_PrevState;
	}

	public void SetBackState(MenuState state)
	{
		m_BackState = state;
	}

	public MenuState GetBackState()
	{
		return m_BackState;
	}

	private void CreateInitState()
	{
		// m_StartState is static and survives a scene reload, so code can choose the first screen
		// by calling SetStartState before MenuScene loads. Update resets it to Title right after
		// it is used.
		int state = (int)m_StartState;
		if (state > -1 && state < (int)MenuState.Max)
		{
			m_ChangeState = (MenuState)state;
			// The skip list starts empty, so any in-range start state plays BGM here. The Title
			// fallback does not call PlayBGM.
			if (!NOT_PLAY_BGM_SETUP_STATE.Exists(not_play_state => not_play_state == m_ChangeState))
			{
				PlayBGM();
			}
		}
		else
		{
			m_ChangeState = MenuState.Title;
		}
		// Clears any queued change so that Update does not switch again on top of the initial
		// state.
		m_ReqChangeState = false;
		ChangeState(m_ChangeState);
	}

	//ステート生成
	private MenuStateBase CreateState(MenuState state)
	{
		// Only one state object exists at a time. The previous one gets its own Destroy call
		// before its GameObject is destroyed.
		if (m_MenuStateObj != null)
		{
			MenuStateBase menuState = m_MenuStateObj.GetComponent<MenuStateBase>();
			if(menuState!=null){
				menuState.Destroy();
			}
			Destroy(m_MenuStateObj);
			m_MenuStateObj = null;
		}

		Debug.Log("<color=#ffcf7f>CreateState: " + state + "</color>");
		
		// The path comes from the enum name. For example, MenuState.Home loads
		// "prefab/menu_state/MenuStateHome" through StringTable's built-in path mapping.
		string mbs_path = StringTable.Instance.GetBuiltInFilePath("prefab/menu_state/MenuState" + state);
		m_MenuStateObj = Instantiate(Resources.Load(mbs_path)) as GameObject;
		m_MenuStateObj.transform.SetParent(m_MainBoundsPanelTrans, false);
		// The game settings screen tells this class when it is clicked, so the return button image
		// can be refreshed.
		if (state == MenuState.OptionGameSetting)
		{
			var script = m_MenuStateObj.GetComponent<MenuStateOptionGameSetting>();
			if (script)
			{
				script.OnClicked.AddListener(UpdateReturnBtnImage);
			}
		}
		
		return m_MenuStateObj.GetComponent<MenuStateBase>();
	}

	//ステート変更
	private void ChangeState(MenuState state)
	{
		// ログイン前とバトル結果は日付変更をチェックしない
		bool check_date = false;
		// The login flow screens and BattleResult skip the date check. Every other state checks
		// it.
		switch (state)
		{
		case MenuState.Title:
		case MenuState.PasswordHelp:
		case MenuState.Init:
		case MenuState.Rule:
		case MenuState.CreateAccount:
		case MenuState.DataDownload:
		case MenuState.NameEdit:
			break;
		case MenuState.BattleResult:
			break;
		default:
			check_date = true;
			break;
		}

		if (check_date)
		{
			// On a date change the switch is abandoned and m_MenuState stays as it was. The next
			// Main step sees m_IsDateChange and shows the reload dialog.
			CheckDateUpdate();
			if (m_IsDateChange)
			{
				return;
			}
		}

		// The state being left becomes the previous state and overwrites any value set earlier
		// through SetReturnState.
		m_PrevState = m_State;
		m_State = state;
		m_ReqReturnBtn = false;
		m_MenuState = CreateState(m_State);
		if (m_MenuState != null)
		{
			Debug.Log("state:" + m_State.ToString());
			// Because m_TempStateParam refers to the same object as the give set, its values must
			// be copied into the take set before the give set is cleared. Reversing the two steps
			// would hand the new state an empty set.
			if (m_TempStateParam != null)
			{
				m_TakeStateParam.Param.Clear();
				m_TakeStateParam.SetParam(m_TempStateParam);
				m_GiveStateParam.Param.Clear();
				m_TempStateParam = null;
			}
		}
		else
		{
			Debug.Log("MenuState == null");
		}
		Debug.Log("m_State " + m_State);
	}

	//メモリ解放
	public static void CheckMemAndReleaseMem()
	{
		// Logs the managed heap size, then starts unloading unused assets and runs a full garbage
		// collection.
		Debug.Log("CheckMemAndReleaseMem() System.GC.GetTotalMemory(false)" + System.GC.GetTotalMemory(false).ToString());
		Debug.Log("Resources.UnloadUnusedAssets()");
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	//日付変更チェック
	public void CheckDateUpdate()
	{
		// Reads login_time from PlayerPrefs as Unix seconds, shifts it by the UTC offset and
		// compares it with the local game time. A value that is not numeric makes long.Parse
		// throw.
		m_IsDateChange = false;
		string login_time = PlayerPrefs.GetString("login_time");
		if (login_time != null && login_time != string.Empty)
		{
			System.DateTime login_date = UtilityFunc.ConvertUnixTimeToDateTime(long.Parse(login_time)).AddSeconds(UtilityFunc.GetUtcOffset());
			System.DateTime now_date = UtilityFunc.ConvertUnixTimeToDateTime(GameTimer.GetNowTimeLocal());
			string login_day = login_date.ToString("yyyy/MM/dd");
			string now_day = now_date.ToString("yyyy/MM/dd");
			// The days are compared as formatted text. A login at 23:50 and a check at 00:10 the
			// next day give different strings, and that difference sets the flag.
			if (login_day != now_day)
			{
				if ((now_date - login_date).Hours >= 24 || now_date.Hour >= 0)
				{
					m_IsDateChange = true;
				}
			}
			else
			{
				// On the same calendar day, this branch compares the login time with midnight of
				// the current day.
				System.DateTime change_time = new System.DateTime(now_date.Year, now_date.Month, now_date.Day, 0, 0, 0);
				if (now_date >= change_time && login_date < change_time)
				{
					m_IsDateChange = true;
				}
			}
		}
	}

	/// <summary>
	/// Static, so it can be called before the scene exists. CreateInitState reads the value.
	/// </summary>
	public static void SetStartState(MenuState state)
	{
		m_StartState = state;
	}

	public MenuState GetState()
	{
		return m_State;
	}

	public bool IsStateTouchReady()
	{
		if (m_MenuState == null)
		{
			return false;
		}
		return m_MenuState.IsTouchReady();
	}

	public bool SendStateCommand(string commandStr, int param, bool touchBegin)
	{
		if (m_MenuState == null)
		{
			return false;
		}
		// The current state builds the command from the string, touch flag and parameter, then
		// runs it. Without a state the call returns false.
		return m_MenuState.ExecCommand(m_MenuState.CreateCommand(commandStr, touchBegin, param));
	}

	//フレンド情報の取得
	public FriendListInfo GetWaitFrined(string friendId)
	{
		// Looks the friend up by id in m_FriendList and returns null when it is absent.
		if (m_FriendList.ContainsKey(friendId))
		{
			return m_FriendList[friendId];
		}
		return null;
	}

	public void SetFooterShow(bool is_show)
	{
		// Finds the bar by the object name Bg_Top that InitCanvas gives it, so renaming that
		// object breaks this lookup.
		Transform bg_top = m_BgRoot.transform.Find("Bg_Top");
		bg_top.gameObject.SetActive(is_show);
	}

	//メニューシーンのパラメータ
	public GameDefine.BATTLE_TYPE m_BattleType = GameDefine.BATTLE_TYPE.NONE;	// 対戦モード
	public bool m_IsFriendCodeToBattle = false;									// フレンドコードから直接対戦か
	public string m_SoloAdventureId;											// ソロアドベンチャー用のID
	public GameDefine.GACHA_TYPE m_GachaType = GameDefine.GACHA_TYPE.NONE;		// 表示ガチャタイプ
	public List<GachaLotEffect.CardInfo> m_GachaCardList = new List<GachaLotEffect.CardInfo>();	// 排出されたカードIDリスト
	public int m_GachaIndex = 0;												// ガチャ直視リストインデックス
	public bool m_CanReturnPress = false;										// リターンボタンが押せるか?
	public bool m_isLoginBonus;													// ガチャボタンが押せるか?
	public bool m_isBattle;														// バトルボタンが押せるか?
	public string m_ChalengFriendId;											// 挑戦状にのせる用のフレンドID
	public string m_Guid;														// バトル開始時に受け取ったGUID
	public Dictionary<string, FriendListInfo> m_FriendList = new Dictionary<string, FriendListInfo>();// フレンドリスト情報(フレンドコードを入力して表示するため)
	public bool m_ViewInfomationDialog = true;


	//メニューシーンの進行状態
	private enum MenuSceneProc
	{
		Init = 0,
		Main,
		Return,
		ChangeDate,
		ConnectError,
		Maintenance,
		RestoreSuccess,
		RestoreFailed,
		Exit,
	}

	/// <summary>
	/// Only Init and Main do work in Update. The other steps leave the scene idle until a dialog
	/// reloads it.
	/// </summary>
	private MenuSceneProc m_SceneProc;
	/// <summary>
	/// Counts Update calls since the last ChangeMenuSceneProc and stops at 10000.
	/// </summary>
	private int m_SceneCnt;

	// サーバー接続チェックを終了させないフラグ
	private bool m_IsConnectErrorCheck;

	//再初期化しない
	private	bool		m_FirstInitialized	= false;

	//変更された？
	private Vector2 m_ScreenSizeOld;
	/// <summary>
	/// Set at the end of the Update in which the screen size changed, and cleared at the start of
	/// the next one, so other scripts reading it see it for about one frame.
	/// </summary>
	public bool m_ChangedScreenSize;

	private bool m_IsDateChange;

	/// <summary>
	/// Resets the counter so that per-step timing such as the fade hide in Main counts from the
	/// switch.
	/// </summary>
	private void ChangeMenuSceneProc(MenuSceneProc proc)
	{
		m_SceneProc = proc;
		m_SceneCnt = 0;
	}

	/// <summary>
	/// Runs before Start, so the cameras and the fade exist before InitCanvas uses m_Camera and
	/// m_BgCamera.
	/// </summary>
	void Awake()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		Application.targetFrameRate = GameDefine.FPS;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;	//自動スリープ無効
		GameData.Init();
		LogLoad();
		InitCamera();
		InitFade();
		m_ScreenSizeOld = new Vector2(Screen.width, Screen.height);
	}

	// サウンド初期化
	void Start()
	{
		// The order matters: InitCanvas creates the bounds panel that the user status, return
		// button and state change button attach to.
		DontDestroyManager.CreateInstance ();
		InitSound();

		InitCanvas();
		InitUserStatus();
		InitReturnBtn();
		InitStateChangeBtn();
		ChangeMenuSceneProc(MenuSceneProc.Init);
		// Return presses are accepted from here on, and later InitCanvas calls skip building the
		// background.
		m_CanReturnPress = true;
		m_FirstInitialized	= true;
	}

	private void InitCamera()
	{
		// Mainカメラは横1136、縦639になるように設定
		var width = GameDefine.SCREEN_W; 
		var height = GameDefine.SCREEN_H;
		var aspect = (float)Screen.height / Screen.width;

		Debug.Log("aspect = " + aspect);
        float wRatio = (float)Screen.width/ Screen.height;
		// For 1600x1000 the ratio is 1.6, which sets both flags, and
		// GameDefine.STRETCH_VERTICAL_UI becomes true. For 2436x1125 the ratio is about 2.17,
		// which fails the 16:9 test. For 1024x768 it is about 1.33, which fails the 16:10 test.
		m_HeightSmall_16_10 = wRatio >= 1.6f;
		m_HeightLarge_16_9 = wRatio <= 1.7777778f;

		GameDefine.STRETCH_VERTICAL_UI = m_HeightSmall_16_10 && m_HeightLarge_16_9;
		if (GameDefine.STRETCH_VERTICAL_UI)
		{
			height = Screen.height;
			width = Screen.width;
		}
		CCameraControl.Instance.SearchCamera();
		CCameraControl.Instance.SetCameraAspect("MainCamera", width, height);
		// The background camera always uses the real screen size. The main camera uses the screen
		// size only in the stretch case.
		CCameraControl.Instance.SetCameraAspect("BGCamera", Screen.width , Screen.height );

		if (m_Camera == null)
		{
			m_Camera = CCameraControl.Instance.GetCamera("MainCamera");
		}
		if (m_BgCamera == null)
		{
			m_BgCamera = CCameraControl.Instance.GetCamera("BGCamera");
		}
	}

	// オンフレーム
	private Rect lastSafeArea = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
	void Update(){
		// lastSafeArea starts as an empty rectangle, so the first frame reapplies the area unless
		// it matches.
		Rect curSafeArea = SafeArea.GetSafeArea();
		if (curSafeArea != lastSafeArea)
		{
			ApplySafeArea(curSafeArea);
		}

		switch (m_SceneProc)
		{
		case MenuSceneProc.Init:
			{
				// The Init step waits for the fade to finish and for sound to be ready before
				// creating the first state.
				if (!IsMenuFade())
				{
					if (m_IsSoundReady)
					{
						if (m_MenuState == null)
						{
							CreateInitState();
						}
						// Highlights the button for the initial state.
						m_StateChangeBtn.SetOneButtonActive(m_ChangeState);
						// Resets the start state, so a later reload that does not set one opens
						// Title.
						SetStartState(MenuState.Title);
						ChangeMenuSceneProc(MenuSceneProc.Main);
					}
				}
			}
			break;
		case MenuSceneProc.Main:
			{
				// The counter reaches 2 on the second Update that runs this branch, which hides
				// the fade overlay after the first state has had a frame to draw.
				if (m_SceneCnt == 2)
				{
					SetMenuFadeVisible(false);
				}

				// The current state handles the return itself, so a state can choose where to go
				// back to.
				if (IsReqRetrunState())
				{
					Debug.Log("Press BackBtn");
					if( m_MenuState != null ){
						m_MenuState.ProcReturnBtn();		//リターンボタン(オプションでは戻り先メニュー変更のため)
					}
				}

				// The step changes first, so the dialog is built only once. After the player
				// confirms and the dialog is closed or destroyed, MenuScene is reloaded.
				if (m_IsDateChange)
				{
					ChangeMenuSceneProc(MenuSceneProc.ChangeDate);
					GameObject ins_obj = Instantiate(m_CanvasDialogPrefab);
					ins_obj.transform.SetParent(m_MainBoundsPanelTrans, false);
					var dialog = ins_obj.GetComponent<CanvasDialog>();
					dialog.SetSortingLayer("Top");
					dialog.SetOrderInLayer(GameDefine.SORT_ORDER_SYSTEM);
					dialog.AddFade();
					string message = StringTable.Instance.GetText("menu_date_change");
					dialog.Init(message, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
					dialog.Open();
					dialog.SetOnClickProc(()=>
					{
						dialog.Close();
						// Polls every frame until the dialog is destroyed or reports CLOSED, and
						// then reloads.
						StartCoroutine(WaitCallbackCoroutine(() =>
						{
							return dialog != null && dialog.GetViewState() != CanvasDialog.VIEW_STATE.CLOSED;
						}, () =>
						{
							// メニューシーンの新規ロードを強制で行う
							Application.LoadLevel("MenuScene");
						}));
					});
				}

				// A change queued in an earlier frame is carried out here. A state that finishes
				// later in this same Update is switched on the next frame.
				if (m_ReqChangeState)
				{
					// 解凍前の状態を確認
					if( SessionDataManager.IsJumpToTitle() && m_ChangeState != MenuState.BattleResult )
					{
						// A pending jump to title reloads the scene unless the target is
						// BattleResult, or TournamentTop with a tournament result set.
						if (m_ChangeState != MenuState.TournamentTop || string.IsNullOrEmpty(Battle.Setting.Instance.m_TournamentFinishData.result))
						{
							Debug.Log("<color=#ffaf00>jump_to_title to_state:" + m_ChangeState + "</color>");
							
							// ----- バトル結果でなければ、最起動する

							// 破棄タイミング次第なので、CanvasDirect は共通Prefabからロードさせる
							string mbs_path = StringTable.Instance.GetBuiltInFilePath("prefab/common/CanvasDialogPrefab");
							// The dialog uses a screen-space overlay canvas, so it does not depend
							// on the menu canvases or the cameras.
							GameObject ins_obj = (GameObject)Instantiate(Resources.Load(mbs_path));

							UnityEngine.UI.CanvasScaler rs = ins_obj.AddComponent< UnityEngine.UI.CanvasScaler >();
							rs.referencePixelsPerUnit = 1.0f;

							string message = StringTable.Instance.GetText("ERRSTR_EXIST_UPDATE");

							CanvasDialog dialog = ins_obj.GetComponent<CanvasDialog>();
							dialog.m_Canvas.renderMode = RenderMode.ScreenSpaceOverlay;
							dialog.m_Canvas.sortingOrder = GameDefine.SORT_ORDER_SYSTEM;
							dialog.Init(message, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
							dialog.AddFade(new Color(0,0,0,1));
							dialog.Open();
							dialog.VisibleClosedEnable(true);
							dialog.SetOnClickProc(()=>
							{
								dialog.Close(()=>{
									// メニューシーンの新規ロードを強制で行う
									Application.LoadLevel("MenuScene");
								}
								);
							});
							// Returning here skips the rest of Update, including the screen size
							// check and the counter increment.
							ChangeMenuSceneProc(MenuSceneProc.Return);
							return;
						}
					}

					// Button highlight, the queue flag and the counts update before ChangeState,
					// so they reflect the target even if the date check stops the switch.
					m_StateChangeBtn.SetOneButtonActive(m_ChangeState);
					m_ReqChangeState = false;
					UpdateStateBtnNum();
					ChangeState(m_ChangeState);
				}

				if (m_MenuState != null)
				{
					// A state hands over only once it has both requested a change and finished its
					// exit. The give set becomes the pending parameters, and the state is
					// destroyed and released here.
					if (m_MenuState.IsReqChangeState() && m_MenuState.IsFinishState())
					{
						m_ChangeState = m_MenuState.GetChangeState();
						m_TempStateParam = m_GiveStateParam;
						m_ReqChangeState = true;
						m_MenuState.Destroy();
						m_MenuState = null;
					}
				}

				if (m_StateChangeBtn.IsRequestChangeState())
				{
					// A button press starts the exit of the current state, which later finishes
					// through the block above. Pressing the current state's button, or pressing
					// while a change is already queued, only clears the request.
					if(!m_ReqChangeState){
						MenuState changeState = m_StateChangeBtn.GetChangeRequestState();
						if (changeState != m_State)
						{
							m_MenuState.ReqChangeState(changeState);
							m_MenuState.StateOut();
		                    m_StateChangeBtn.ResetRequestChangeState();
		                    m_StateChangeBtn.SetOneButtonActive(changeState);
						}
					}else{
	                    m_StateChangeBtn.ResetRequestChangeState();
					}
				}
			}
			break;

		case MenuSceneProc.Return:
			{
			}
			break;

		case MenuSceneProc.ChangeDate:
			{
			}
			break;

			//エラーの後処理
		case MenuSceneProc.ConnectError:
			{
			}
			break;

			//リストア成功後
		case MenuSceneProc.RestoreSuccess:
			{
			}
			break;
			//リストア失敗後
		case MenuSceneProc.RestoreFailed:
			{
			}
			break;

		case MenuSceneProc.Exit:
			{
			}
			break;
		}

		// Clears the flag that was raised during the previous frame.
		if (m_ChangedScreenSize)
		{
			m_ChangedScreenSize = false;
		}

		//スクリーンサイズチェック
		if (m_ScreenSizeOld.x != Screen.width || m_ScreenSizeOld.y != Screen.height)
		{
			m_ScreenSizeOld = new Vector2(Screen.width, Screen.height);
			m_ChangedScreenSize = true;

			// The cameras are rebuilt before the canvases because InitCanvas reads the camera
			// positions and the aspect flags.
			InitCamera();
			InitCanvas();
			m_UserStatusView.UpdateLayout();
			m_StateChangeBtn.UpdateLayout();
		}
		// The cap keeps the counter from overflowing while the scene stays open.
		if (m_SceneCnt < 10000)
		{
			m_SceneCnt++;
		}
	}

	//---------------------------------
	//-- ログ初期化
	//---------------------------------
	void LogLoad()
	{
	}

	// アプリケーション終了
	void OnApplicationQuit()
	{
		Debug.Log("OnApplicationQuit()");
	}

	// 中断処理
	void OnApplicationPause(bool pauseStatus)
	{
		// Suspend and resume are forwarded to GameTimer, which CheckDateUpdate uses for the
		// current time.
		if (pauseStatus)
		{
			Debug.Log("OnApplicationPause() Close");
			GameTimer.OnSuspend();
		}
		else
		{
			Debug.Log("OnApplicationPause() ReStart");
			GameTimer.OnResume();
			LogLoad();
		}
	}

	//破棄
	void OnDestroy()
	{
		// Unused assets are released and every sound is stopped, with both sound banks cleared.
		Resources.UnloadUnusedAssets();
		DestroySound();
		Debug.Log ("MenuSceneMain:OnDestroy()");
	}

	/// <summary>
	/// 待機コルーチン
	/// </summary>
	/// <param name="wait_proc">Wait proc.</param>
	/// <param name="finish_proc">Finish proc.</param>
	/// <returns></returns>
	private IEnumerator WaitCallbackCoroutine(System.Func<bool> wait_proc, System.Action finish_proc)
	{
		// Checks the condition once per frame. If it never turns false, finish_proc never runs.
		while (wait_proc())
		{
			yield return null;
		}
		finish_proc();
	}

	void CheckToDebugScene()
	{
	}

	/// <summary>
	/// セーフエリアの適用
	/// </summary>
	/// <param name="area">Area.</param>
	void ApplySafeArea(Rect area)
	{
		// The safe area comes in pixels and is turned into 0–1 fractions of the screen.
		Vector2 anchorMin = area.position;
		Vector2 anchorMax = area.position + area.size;

		anchorMin.x /= Screen.width;
		anchorMin.y /= Screen.height;
		anchorMax.x /= Screen.width;
		anchorMax.y /= Screen.height;

		// Only the left inset is used for width (it is assumed symmetric) and only the bottom
		// inset for height. For example, a 2436x1125 screen with a 132, 63 offset gives a scale of
		// about 0.89 by 0.94 and a y shift of about 639 × 0.056 × 0.5 ≈ 17.9.
		float width = (1 - anchorMin.x * 2.0f);
		float height = (1 - anchorMin.y);

		m_MainBoundsPanelRectTrans.localScale = new Vector3(width, height, 1.0f);
		m_MainBoundsPanelRectTrans.localPosition = new Vector3(0.0f, 639.0f * anchorMin.y * 0.5f, 0.0f);
		// Stored so that Update reapplies the area only when it changes.
		lastSafeArea = area;
	}
}
