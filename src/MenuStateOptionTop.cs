/*
 * Runs the option top menu state. Start fades the parent scene in if its fade-out has ended,
 * slides the panel in, builds a button list from the BTN names and sprites, and wires the arrow
 * buttons and item callbacks. UpdateProc then steps through the phases: IN waits for the slide and
 * fade to end, then enables input and horizontal scrolling and moves to UPDATE. OUT slides out and
 * moves to EXIT, which marks the state finished. TouchClickBtn accepts clicks only in UPDATE, and
 * either requests another menu state and calls StateOut or opens the contact page.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// MenuSceneにアタッチするステートのスクリプト.
/// オプションのTOPです。
/// </summary>
public class MenuStateOptionTop : MenuStateBase {
	/// <summary>
	/// Key passed with the value "OK" to SetGiveStateParam when the KIYAKU button is pressed, just
	/// before the Rule state is requested.
	/// </summary>
	public static readonly string OPTION_RULE_KEY = "OptionRuleId";

	[SerializeField]
	private GameObject m_OptionButtonListPrefab = null;

	[SerializeField]
	private GameObject m_CreditDialogPrefab = null;

	[SerializeField]
	private GameObject m_MenuButtonTipsPrefab = null;

	[SerializeField]
	private EventButton m_ArrowBtnLeft = null;
	[SerializeField]
	private EventButton m_ArrowBtnRight = null;

	[SerializeField]
	private List<Transform> m_LastSiblingTrans;

	/// <summary>
	/// 選択ボタンはindexで比較しているので、順番を変えた時は気をつけて我
	/// </summary>
	public enum BTN {
		/// <summary>
		/// OnUpdateItem casts a list item index straight to BTN, so the value order must match the
		/// item order built in Start.
		/// </summary>
		SETTING,
		ACCOUNT_SETTING,
		CONTACT,
		KIYAKU,
		/// <summary>
		/// Not a button: Start loops up to it as the count, and TouchClickBtn uses it as the value
		/// for a failed parse.
		/// </summary>
		BTN_NUM,
	}

	//フェーズ
	private enum PHASE {
		IN,
		UPDATE,
		VIEW_CREDIT,
		OUT,
		EXIT,
	}

	private CanvasButtonList m_OptionButtonList;
	/// <summary>
	/// Keyed by button slot, not by raw item index, so one tips instance per slot is created on
	/// first update and reused afterwards.
	/// </summary>
	private Dictionary<int, MenuButtonTips> m_ButtonTipsDic = new Dictionary<int, MenuButtonTips>();
	/// <summary>
	/// Set in Start to whether there are more than three items; with the four BTN buttons it is
	/// true.
	/// </summary>
	private bool m_EnableScroll;

	[SerializeField]
	private Sprite[] m_SpriteList = new Sprite[4];

	//-------------------------------------------------------------------
	//Private Functions.
	//-------------------------------------------------------------------

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start() {

		//フェード状態を調整
		if(m_ParentScene.IsMenuFadeOutEnded()){
			m_ParentScene.MenuFadeIn();
		}
		SlideIn();
				
		//親のUI状態変更
		m_ParentScene.SetReturnBtnEnable(false);
		m_ParentScene.SetStateChangeButtonVisible(true);
		m_ParentScene.SetUserStatusVisible(true);

		EventButtonScale[] button_scale_array = transform.GetComponentsInChildren<EventButtonScale>();

		// Item names are the enum names, e.g. "SETTING", and TouchClickBtn parses the clicked
		// button's parent name back into BTN.
		List<string> item_name_list = new List<string>();
		for (int i = 0; i < (int)BTN.BTN_NUM; ++i) {
			var item = (BTN)i;
			item_name_list.Add(item.ToString());
		}

		var button_list_go = GameObject.Instantiate<GameObject>(m_OptionButtonListPrefab);
		button_list_go.transform.SetParent(transform, false);
		m_OptionButtonList = button_list_go.GetComponent<CanvasButtonList>();
		m_OptionButtonList.SetOnClickProc(TouchClickBtn);
		m_OptionButtonList.SetOnItemUpdate(OnUpdateItem);
		m_OptionButtonList.Init(item_name_list, m_SpriteList.ToList());
		// Horizontal dragging stays off until the IN phase ends, when UpdateProc turns it on.
		m_OptionButtonList.m_CustomScrollRect.content.anchoredPosition = new Vector2(0, 20);
		m_OptionButtonList.m_CustomScrollRect.horizontal = false;
		//矢印イベント登録
		m_ArrowBtnLeft.SetPointerClickProc(()=> {
			AutoScroll(true);
		});
		m_ArrowBtnRight.SetPointerClickProc(() => {
			AutoScroll(false);
		});
		// The scrollbar, both arrows and the scroll rect are shown or enabled together from this
		// single flag.
		m_EnableScroll = item_name_list.Count > 3;
		m_OptionButtonList.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(m_EnableScroll);
		m_ArrowBtnLeft.gameObject.SetActive(m_EnableScroll);
		m_ArrowBtnRight.gameObject.SetActive(m_EnableScroll);
		m_OptionButtonList.m_CustomScrollRect.enabled = m_EnableScroll;

		//最前面に持ってくるUIがあれば
		if(m_LastSiblingTrans != null && m_LastSiblingTrans.Count > 0){
			foreach(Transform trans in m_LastSiblingTrans){
				trans.SetAsLastSibling();
			}
		}

		SetPhase(PHASE.IN);

	}


	/// <summary>アップデート処理 </summary>
	override protected void UpdateProc() {

		switch ((PHASE)GetPhase()) {

		case PHASE.IN:

			//スライドインが終わり、フェードが終わったらタッチ処理を開始する
			if (m_IsSlide == false && !m_ParentScene.IsMenuFade()) {

				m_ParentScene.SetUIBtnEnable(true);
				m_OptionButtonList.m_CustomScrollRect.horizontal = true;
				SetPhase(PHASE.UPDATE);
			}
			break;

		case PHASE.UPDATE:

			break;

		case PHASE.VIEW_CREDIT:

			break;

		case PHASE.OUT:

			//フェーズ開始時に一度だけ呼ぶ
			if (IsPhaseInit()) {

				SlideOut();

			}

			//スライドアウト完了で終了
			if (m_IsSlide == false) {

				SetPhase(PHASE.EXIT);

			}
			break;

		case PHASE.EXIT:

			//フェーズ開始時に一度だけ呼ぶ
			if (IsPhaseInit()) {

				SetFinishState(true);

			}
			break;
		}
	}

	//-------------------------------------------------------------------
	//Public Functions.
	//-------------------------------------------------------------------

	/// <summary>
	/// 外部から状態を終了させるメソッド.
	/// </summary>
	override public void StateOut() {
		// UI buttons are disabled before OUT so no further input arrives during the slide-out.
		m_ParentScene.SetUIBtnEnable(false);
		SetPhase(PHASE.OUT);
	}

	private void OnUpdateItem(int idx, GameObject go) {
		// Inactive items get no tips and no text update.
		if (!go.activeSelf) {
			return;
		}
		// Reduces the item index to a slot within the button count, so the dictionary holds at
		// most one tips object per slot.
		int tips_idx = idx % m_OptionButtonList.GetButtonNum();
		MenuButtonTips tips = null;
		if (!m_ButtonTipsDic.ContainsKey(tips_idx)) {
			var go_tips = GameObject.Instantiate<GameObject>(m_MenuButtonTipsPrefab);
			tips = go_tips.GetComponent<MenuButtonTips>();
			tips.m_BgRect.SetParent(go.transform, false);
			tips.SetOffset(new Vector2(0, tips.OFFSET[0]));
			tips.SetWidth(MenuButtonTips.WIDTH_TYPE.LARGE);
			m_ButtonTipsDic[tips_idx] = tips;
		}
		else {
			tips = m_ButtonTipsDic[tips_idx];
		}

		var btn_id = (BTN)idx;
		switch (btn_id) {
		case BTN.SETTING:tips.SetTipsText(MenuButtonTips.TEXT.GAME_SETTING);break;
		case BTN.ACCOUNT_SETTING:tips.SetTipsText(MenuButtonTips.TEXT.ACCOUNT_SETTING);break;
		case BTN.CONTACT:tips.SetTipsText(MenuButtonTips.TEXT.CONTACT);break;
		case BTN.KIYAKU: tips.SetTipsText(MenuButtonTips.TEXT.RULE); break;
		}
	}

	/// <summary>
	/// ボタン押下時の通知を受けます.
	/// </summary>
	public void TouchClickBtn(GameObject btn_obj, UnityEngine.EventSystems.PointerEventData event_data) {
		BTN btn_id = BTN.BTN_NUM;
		// Rejects a name that is not a BTN value, the BTN_NUM sentinel, and any click that arrives
		// outside UPDATE, such as during IN or OUT.
		if (!UtilityFunc.TryParse<BTN>(btn_obj.transform.parent.name, out btn_id, true) || btn_id == BTN.BTN_NUM || GetPhase() != (int)PHASE.UPDATE) {
			Debug.LogWarning("TouchStartBtn invalid btn name: " + name);
			return;
		}

		switch (btn_id) {
		case BTN.SETTING:
			// State-changing buttons request the next state before StateOut starts the slide-out,
			// whereas CONTACT only opens a page and leaves this state in UPDATE.
			ReqChangeState(MenuSceneMain.MenuState.OptionGameSetting);
			StateOut();
			break;
		case BTN.ACCOUNT_SETTING:
			ReqChangeState(MenuSceneMain.MenuState.OptionAccountSetting);
			StateOut();
			break;
		case BTN.CONTACT:
			//お問い合わせへ
			Application.OpenURL("https://support.example/club/docs/contact/");
			break;
		case BTN.KIYAKU:
			//利用規約
			MenuSceneMain.Instance.SetGiveStateParam(OPTION_RULE_KEY, "OK");
			ReqChangeState(MenuSceneMain.MenuState.Rule);
			StateOut();
			break;
	
		default:
			UnityEngine.Debug.LogError("Button Error!!!");
			break;
		}
	}

	private void AutoScroll(bool left) {
		if (GetPhase() != (int)PHASE.UPDATE && !m_EnableScroll) {
			return;
		}

		// The left arrow passes true and the right arrow passes false.
		if (left) {
			m_OptionButtonList.m_CustomScrollRect.StartAutoScrollLeft();
		} else {
			m_OptionButtonList.m_CustomScrollRect.StartAutoScrollRight();
		}
	}
}
