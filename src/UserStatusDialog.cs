/*
 * Drives a user status dialog that shows the player's name, win counts and owned-card count, and
 * animates it open and closed. Open sets the state, refreshes the texts through Init, then
 * bounce-scales the background to full size while fading this object's color to a dim overlay.
 * Close squeezes the background to zero width and fades the overlay out. The tween completion
 * callbacks move the view state to OPENED or CLOSED, and callers can poll that state with
 * GetViewState. Button clicks are forwarded to callbacks set from outside.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserStatusDialog : MonoBehaviour {

	[SerializeField] public	 Canvas					m_Canvas;				// Canvas
	[SerializeField] public	 GraphicRaycaster		m_GraphicRaycaster;		// GraphicRayCaster
	[SerializeField] private RectTransform			m_BgRectTrans;			// 背景RectTransform
	[SerializeField] private CustomImage			m_FadeImage;			// フェード画像
	[SerializeField] private CanvasButton			m_OkButton;				// OKボタン
	[SerializeField] private CanvasButton			m_ToRankButton;			// ミニランキングへボタン
	[SerializeField] private GameObject				m_RankerClassPefab;		// ランカークラスプレハブ
	[SerializeField] private Text					m_UserNameText;			// ユーザ名テキスト
	[SerializeField] private Text					m_RandomWinText;		// ランダム勝利数テキスト
	[SerializeField] private Text					m_RandomWinNumText;		// ランダム勝利数値テキスト
	[SerializeField] private Text					m_RankWinText;			// ランク勝利数テキスト
	[SerializeField] private Text					m_RankWinNumText;		// ランク勝利数値テキスト
	[SerializeField] private Text					m_OwnCardText;			// 所持カードテキスト
	[SerializeField] private	Text				m_OwnCardNumText;		// 所持カード値テキスト

	private	 const	  string					BTN_NAME		= "DialogButton";			// ボタン名
	private	 const	  float						SCALE_TIME		= 0.2f;						// スケール変更時間
	private readonly Vector3					FRONT_OFS		= new Vector3(0f, 20f, -10f);			// 手前になるオフセット座標
	private readonly Vector3					BTN_POS			= new Vector3(0f, -130f);				// ボタンの位置
	private readonly Vector3					BTN_WIDTH_OFS	= new Vector3(200f, 0f);				// ボタン横幅オフセット座標
	private readonly Vector3					RANK_POS		= new Vector3(0f, 120f, 0f);			// ランカークラスの座標
	/// <summary>
	/// Semi-transparent black that Open applies to this object's own color; Close fades to the same
	/// black with zero alpha.
	/// </summary>
	private readonly Color						FADE_COLOR		= new Color(0f, 0f, 0f, 0.7f);		// フェードの色

	private RankerClass							m_RankerClass;			// ランカークラス
	private	VIEW_STATE							m_ViewState;			// ビューステート
	private RectTransform						m_MyRectTrans;			// 自分RectTransform
	private System.Action						m_OnPointerClick;
	private System.Action						m_OnToRankClick;
	private Color								m_FadeColor;

	/// <summary>
	/// The state stays at INIT, the enum's default value, until Open is first called; OPEN and
	/// CLOSE last only while their scale tween is running.
	/// </summary>
	public enum VIEW_STATE {
		INIT,	 	// 初期化
		OPEN,		// 開く演出中
		OPENED,		// 開いた
		CLOSE,		// 閉じる演出中
		CLOSED,		// 閉じた
	}


	// ポインタクリック時コールバックのセット
	public void SetOnPointerClick(System.Action proc) {
		m_OnPointerClick	= proc;
	}

	// ミニランキングへクリック時コールバックのセット
	public void SetOnToRankClick(System.Action proc) {
		m_OnToRankClick = proc;
	}

	// 初期化
	public void Init() {
		// Without loaded status data the texts keep whatever they held before, and Open still runs
		// its animation after this early return.
		if(UserStatusManager.data == null) {
			Debug.LogWarning("Failed UserStatusDialog.Init !!!!!");
			return;
		}

		//----------------------------------------
		// ユーザー情報の更新
		//----------------------------------------
		T_user_status_data	data = UserStatusManager.data;
		StringTable			str	= StringTable.Instance;

		m_UserNameText.text		= data.name;	
		// Counts above GameDefine.BATTLE_COUNT_VIEW_MAX are shown as that cap; the owned-card
		// count below is capped the same way by GameDefine.CARD_VIEW_MAX.
		m_RandomWinNumText.text	= str.GetFormat(
									  "menu_battle_result_score_unit",
									  Mathf.Min(data.win_count, GameDefine.BATTLE_COUNT_VIEW_MAX)
								  );
		m_RankWinNumText.text	= str.GetFormat(
									  "menu_battle_result_score_unit",
									  Mathf.Min(data.ranked_match_win_count, GameDefine.BATTLE_COUNT_VIEW_MAX)
								  );
		m_OwnCardNumText.text	= str.GetFormat(
									  "menu_card_list_own_card_num_format",
									  Mathf.Min(UserCardDataManager.GetNumHasCard(), GameDefine.CARD_VIEW_MAX)
								  );
	}

	// ソートレイヤー名の設定
	public void SetSortingLayer(string sorting_layer_name) {
		// overrideSorting has to be on for this canvas to use its own sorting layer and order
		// instead of taking them from a parent canvas.
		m_Canvas.overrideSorting	= true;
		m_Canvas.sortingLayerName	= sorting_layer_name;
	}

	// レイヤー値の設定
	public void SetOrderInLayer(int order_in_layer) {
		m_Canvas.overrideSorting	= true;
		m_Canvas.sortingOrder		= order_in_layer;
	}

	// ダイアログ座標の設定
	public void SetDialogPosition(Vector2 pos) {
		m_BgRectTrans.anchoredPosition = pos;
	}

	// ビューステートの取得
	public VIEW_STATE GetViewState() {
		return m_ViewState;
	}

	// ダイアログオープン
	public void Open() {
		// The state is set before Init so that callers polling GetViewState see OPEN even when
		// Init returns early.
		m_ViewState		= VIEW_STATE.OPEN;
		Init();

		// 拡大アニメーション
		if(LeanTween.isTweening(m_BgRectTrans.gameObject)) {
			LeanTween.cancel(m_BgRectTrans.gameObject);
		}
		LeanTween.scale(m_BgRectTrans, Vector3.one, SCALE_TIME)
		.setEase(LeanTweenType.easeOutBounce)
		.setOnComplete(
			// 完了時処理
			() => {
				m_ViewState	= VIEW_STATE.OPENED;
			}
		);

		// 背景フェードイン
		if(LeanTween.isTweening(m_MyRectTrans.gameObject)) {
			LeanTween.cancel(m_MyRectTrans.gameObject);
		}
		// Tweens the color of this object's own rect toward FADE_COLOR over the same time as the
		// scale, so the overlay and the dialog finish together.
		LeanTween.color(m_MyRectTrans, FADE_COLOR, SCALE_TIME);
	}

	// ダイアログクローズ
	public void Close(System.Action on_complete = null) {
		m_ViewState	= VIEW_STATE.CLOSE;

		// 縮小アニメーション
		if(LeanTween.isTweening(m_BgRectTrans.gameObject)) {
			LeanTween.cancel(m_BgRectTrans.gameObject);
		}
		// Scaling to (0,1,1) squeezes the background to zero width while keeping its height, which
		// matches the collapsed scale Awake sets before the first display.
		LeanTween.scale(
			m_BgRectTrans,
			new Vector3(0f, 1f, 1f),
			SCALE_TIME
		)
		.setEase(LeanTweenType.easeOutExpo)
		.setOnComplete(
			// 完了時処理
			() => {
				m_ViewState	= VIEW_STATE.CLOSED;
				if(on_complete != null) {
					on_complete();
				}
			}
		);

		// 背景フェードアウト
		if(LeanTween.isTweening(m_MyRectTrans.gameObject)) {
			LeanTween.cancel(m_MyRectTrans.gameObject);
		}
		LeanTween.color(m_MyRectTrans, new Color(0f, 0f, 0f, 0f), SCALE_TIME);
	}

	/// <summary>
	/// Collapses the background and fills the fixed labels and button texts once; the per-user
	/// values are filled later by Init when Open is called.
	/// </summary>
	void Awake() {
		//----------------------------------------
		// 変数初期化
		//----------------------------------------
		m_MyRectTrans				= this.gameObject.GetComponent<RectTransform>();

		//----------------------------------------
		// 見た目の設定
		//----------------------------------------
		// 表示する前は横長にしておく
		m_BgRectTrans.localScale	= new Vector3(0f, 1f, 1f);

		// 文字列設定
		StringTable	str				= StringTable.Instance;
		m_OkButton		.SetTextFromStringTable("word_ok", true);
		m_ToRankButton	.SetTextFromStringTable("menu_to_rank", false);
		m_RandomWinText	.text		= str.GetText("menu_battle_random_win_num");
		m_RankWinText	.text		= str.GetText("menu_battle_rank_win_num");
		m_OwnCardText	.text		= str.GetText("menu_home_userstatus_dialog_own_card_num");

		return;
	}

	// ポインタクリック時処理
	public void OnPointerClick() {
		// With no callback set, the click is ignored.
		if(m_OnPointerClick != null) {
			m_OnPointerClick();
			return;
		}
		return;
	}

	// ランキングへクリック時処理
	public void OnToRankClick() {
		// Like OnPointerClick, this only forwards the click to the callback set through
		// SetOnToRankClick.
		if(m_OnToRankClick != null) {
			m_OnToRankClick();
			return;
		}
		return;
	}

}
