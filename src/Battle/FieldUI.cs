/*
 * Runs the battle screen's overlay canvas: both sides' life and energy counters, the phase lamp
 * and turn frame, the NEXT/decide button, skill and two-choice buttons, the confirm dialog, fades,
 * scrolling cut-in banners and the rock-paper-scissors turn-order hands. Awake ties the canvas to
 * the UI camera. Init must come next, since it finds every child object and creates the info view,
 * banners and cut-in sprites that Update and the setters use. Callers push values and show or hide
 * requests, while Update advances the telop and banner state machines, hides finished effects and
 * applies the hands' pulse scale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

////////////////////////////////////////////////////////////////////////
namespace Battle
{
	////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// フィールドUI
	/// </summary>
	public class FieldUI : MonoBehaviour
	{
		///<summary>
		///フェイズランプ
		/// </summary>
		enum PHASE_LAMP
		{
			CHARGE = 0,
			MAIN,
			BATTLE,
			DEFENSE,
			END,
			NUM,
		};

		/// <summary>
		/// ネクストボタンのタイプ
		/// </summary>
		public enum NEXT_TYPE
		{
			/// <summary>
			/// NEXT and DECIDE double as indices into m_NextTextObject, which Init fills with the
			/// Next label object first and the Decide label object second.
			/// </summary>
			NEXT = 0, // NEXTボタン
			DECIDE,   // 決定ボタン
			NUM,      // 状態数

			/// <summary>
			/// INVALID is placed after NUM, so loops bounded by NUM visit only the two label slots.
			/// SetNextButtonType treats it as a greyed, untappable state that keeps whichever label
			/// was last shown.
			/// </summary>
			INVALID,  // 無効
		};

		/// <summary>
		/// じゃんけんボタン
		/// </summary>
		public enum ORDERDECIDE
		{
			/// <summary>
			/// Steps of the turn-order hand sequence, as used by SetOrderDecideButtonState and
			/// SetOrderDecideEnemyState. START brings the player's hands in, DECIDE keeps one hand,
			/// and DRAW, WIN and LOSE send the remaining hand off screen, WIN after a 0.5 second
			/// delay.
			/// </summary>
			START = 0,
			DECIDE,
			DRAW,
			WIN,
			LOSE,
		}

		/// <summary>
		/// telopTextの状態
		/// </summary>
		private enum TELOP_STATE
		{
			/// <summary>
			/// NONE means no telop has been shown yet. UPDATE means a text is on screen. OUT means
			/// the current text is scrolling out and m_TelopText is waiting to replace it once
			/// Update sees the scroll-out finish.
			/// </summary>
			NONE = 0,
			UPDATE,
			OUT,
		}

		/// <summary>
		/// カットイン演出の状態
		/// </summary>
		private enum CUTIN_STATE
		{
			/// <summary>
			/// Shared by both cut-in banners: IN while the banner fades in, UPDATE while its text
			/// scrolls, OUT while it fades out, and END when idle. IsCutInTextFinish reports END.
			/// </summary>
			END = 0,
			IN,
			UPDATE,
			OUT,
		}

		/// <summary>
		/// Two-slot arrays in this class use index 0 for the player side and 1 for the enemy side.
		/// Init looks up P_Button under slot 0 and E_Button under slot 1, and loads blue effects
		/// for 0 and red ones for 1.
		/// </summary>
		[SerializeField]
		private GameObject[] m_LifeBase = new GameObject[2];
		[SerializeField]
		private GameObject[] m_EnergyWheel = new GameObject[2];
		[SerializeField]
		private GameObject[] m_TimeText = new GameObject[2];
		[SerializeField]
		private GameObject m_PhaseBase = null;
		[SerializeField]
		private GameObject m_PhaseChangeBase = null;
		/// <summary>
		/// Three arrows that appear after the hands arrive in the START sequence and shrink away in
		/// DECIDE. Init hides them all.
		/// </summary>
		[SerializeField]
		private GameObject[] m_Arrow = new GameObject[3];
		[SerializeField]
		private GameObject m_NextButton = null;
		[SerializeField]
		private GameObject m_SkillButton = null;
		[SerializeField]
		private GameObject m_EvolutionButton = null;
		[SerializeField]
		private GameObject m_CooperationButton = null;

		[SerializeField]
		private GameObject m_TelopTextObj = null;
		[SerializeField]
		private Image m_FadePanelBattle = null;
		[SerializeField]
		private Image m_FadePanelCommon = null;
		[SerializeField]
		private GameObject m_ConfirmDialog = null;
		[SerializeField]
		private GameObject m_ConfirmButtonRed = null;
		[SerializeField]
		private GameObject m_ConfirmButtonBlue = null;
		[SerializeField]
		private GameObject m_SelectButtonR = null;
		[SerializeField]
		private GameObject m_SelectButtonL = null;
		[SerializeField]
		private GameObject m_SkillButton_1 = null;
		[SerializeField]
		private GameObject m_SkillButton_2 = null;
		[SerializeField]
		private GameObject m_SkillButton_Back = null;
		[SerializeField]
		private GameObject m_EvolutionAnimEffect = null;
		[SerializeField]
		private GameObject m_CooperationAnimEffect = null;
		[SerializeField]
		private GameObject m_LeaderCheckButton = null;
		[SerializeField]
		private CanvasGroup m_CanvasGroup = null;
		[SerializeField]
		private GameObject m_Rock = null;
		[SerializeField]
		private GameObject m_Scissors = null;
		[SerializeField]
		private GameObject m_Paper = null;
		[SerializeField]
		private GameObject m_E_Rock = null;
		[SerializeField]
		private GameObject m_E_Scissors = null;
		[SerializeField]
		private GameObject m_E_Paper = null;

		[SerializeField]
		private GameObject m_UIBoundsPanel = null;
		[SerializeField]
		public Transform m_UIBoundsPanelTrans = null;
		/// <summary>
		/// Parent for the enemy info view and for the phase and skill cut-in sprites that Init
		/// creates.
		/// </summary>
		[SerializeField]
		public RectTransform m_UIBoundsPanelRectTrans = null;

		/// <summary>
		/// Gap added below half the fitted sub-text background height when the skill banner places
		/// its sub text. With a background 60 high, the sub text sits at y = -(30 + 32.5) = -62.5.
		/// </summary>
		private const float CUTIN_HEIGHT = 32.5f;

		/// <summary>
		/// Turn and phase source read by PhaseChange and ChangePlayerView. It is assigned through
		/// SetStateInfo, which must run before either of them is called.
		/// </summary>
		private StateInfo m_StateInfo = null;

		private Image m_PhaseChangeImage = null;
		private GameObject m_PhaseText = null;
		private Image m_PhaseTextImage = null;

		//------------------------------------------
		//ゲージ
		//------------------------------------------
		private GameObject[] m_EnergyButton = new GameObject[2];
		private BattleEventButton[] m_EnergyEvent = new BattleEventButton[2];
		private GameObject[] m_LifeButton = new GameObject[2];
		private BattleEventButton[] m_LifeEvent = new BattleEventButton[2];
		/// <summary>
		/// The Number labels double as storage. SetEnergyNumber and SetLifeNumber parse the
		/// previous value back from this text to decide whether to play the gain or loss effect, so
		/// the text must always hold an integer or int.Parse throws.
		/// </summary>
		private Text[] m_EnergyNumber = new Text[2];
		private Text[] m_EnergyAllNumber = new Text[2];
		private Text[] m_LifeNumber = new Text[2];
		private Image[] m_LifeBlink = new Image[2];
		private TimerDisp[] m_TimeNumber = new TimerDisp[2];
		private Image[] m_TimeBlink = new Image[2];

		//------------------------------------------
		//情報
		//------------------------------------------
		private EnemyInfoView m_EnemyInfoView = null;

		//------------------------------------------
		//メッセージ
		//------------------------------------------
		private OperationText m_OperationText = null;
		private CanvasTextWindow m_ConfirmText = null;

		//------------------------------------------
		//ネクストボタン
		//------------------------------------------
		private Image m_TelopImage = null;
		private Image m_NextImage = null;
		private Image m_NextBlink = null;
		/// <summary>
		/// Last type applied by SetNextButtonType. It starts as NEXT, and Init forces DECIDE.
		/// </summary>
		private NEXT_TYPE m_NextType = NEXT_TYPE.NEXT;

		private BattleEventButton m_BlueEvent = null;
		private BattleEventButton m_RedEvent = null;
		private BattleEventButton m_SelectLEvent = null;
		private BattleEventButton m_SelectREvent = null;

		private MenuSprite m_EvolutionAnim = null;
		private MenuSprite m_CooperationAnim = null;

		private HyphenationJpn m_TextHyphenationJpn = null;

		private float m_DefaultSubTextWidth = 0.0f;

		//リーダーチェックボタン
		private BattleEventButton m_LeaderCheckEvent = null;

		//------------------------------------------
		//スキルグループ
		//------------------------------------------
		private Text m_SkillText_1 = null;
		private Text m_SkillText_2 = null;
		private BattleEventButton m_SkillEvent_1 = null;
		private BattleEventButton m_SkillEvent_2 = null;
		private BattleEventButton m_SkillBackEvent = null;
		private System.Action m_SkillAction_1 = null;
		private System.Action m_SkillAction_2 = null;
		private System.Action m_SkillBackAction = null;
		private Image m_SkillImage_1 = null;
		private Image m_SkillImage_2 = null;
		/// <summary>
		/// Font size and line spacing saved when SetSkillEffectConfirmActive opens the skill
		/// buttons, and written back when it closes them.
		/// </summary>
		private int m_Skill1FontSizeTmp = 0;
		private int m_Skill2FontSizeTmp = 0;
		private float m_Skill1LineSpacingTmp = 0.0f;
		private float m_Skill2LineSpacingTmp = 0.0f;

		/// <summary>
		/// Slot 0 holds the Next label and slot 1 the Decide label, matching the NEXT_TYPE values.
		/// </summary>
		private GameObject[] m_NextTextObject = new GameObject[2];

		//NEXTボタン
		private BattleEventButton m_NextEvent = null;

		//スキル使用ボタン
		private BattleEventButton m_SkillEvent = null;

		//進化ボタン
		private BattleEventButton m_EvolutionEvent = null;

		//合体ボタン
		private BattleEventButton m_CooperationEvent = null;

		//------------------------------------------
		//カットイン演出
		//------------------------------------------
		private CanvasScrollText m_CutInText = null;
		private Image m_CutInSubImage = null;
		private CanvasTextWindow m_CutInSubText = null;
		private GameObject m_CutInSubObject = null;
		private GameObject m_CutInSubBgObject = null;
		private CanvasScrollText m_PhaseCutInText = null;
		private Text m_PhaseCutInSubText = null;
		private Image m_PhaseCutInSubImage = null;

		//演出
		private MenuSprite[] m_LifeDecAnim = new MenuSprite[2];
		private MenuSprite[] m_EnergyAddAnim = new MenuSprite[2];
		private MenuSprite[] m_PhaseCutInAnim = new MenuSprite[2];
		private MenuSprite[] m_SkillCutInAnim = new MenuSprite[2];

		/// <summary>
		/// There is one state for both banners, so starting either banner while the other runs
		/// takes the state over. Update services m_CutInText first when both are active.
		/// </summary>
		private CUTIN_STATE m_CutInState = CUTIN_STATE.END;

		//メッセージ
		private TELOP_STATE m_TelopState = TELOP_STATE.NONE;
		/// <summary>
		/// Text waiting to be shown after the current telop scrolls out. GetTelopText also returns
		/// it.
		/// </summary>
		private string m_TelopText = null;

		//------------------------------------------
		//２択ボタン
		//------------------------------------------
		private System.Action m_BlueCallBack = null;
		private System.Action m_RedCallBack = null;
		private System.Action m_SelectLCallBack = null;
		private System.Action m_SelectRCallBack = null;
		private Text m_SelectLText = null;
		private Text m_SelectRText = null;

		private FillCanvas m_FillCanvas = null;

		//対象のRectTransform
		private RectTransform m_MyRect = null;

		//------------------------------------------
		//じゃんけん
		//------------------------------------------
		private OrderDecideButton m_RockEvent = null;
		private OrderDecideButton m_ScissorsEvent = null;
		private OrderDecideButton m_PaperEvent = null;
		/// <summary>
		/// Current pulse scale for idle hands. The ping-pong tween started in the START sequence
		/// drives it between 1.0 and 1.1, and Update applies it. Init sets it to 1.
		/// </summary>
		private float m_OrderDecideScale = 0.0f;

		private Text m_LeaderCheckText = null;

		private Camera m_UICamera = null;
		private Camera m_TopCamera = null;
		private Camera m_BattleCamera = null;
		private Camera m_MainCamera = null;

		////////////////////////////////////////////////////////////////////////
		// プロパティ

		/// <summary>
		/// Enemy情報ビューを取得
		/// </summary>
		public EnemyInfoView PalyerInfoView
		{
			// Returns the EnemyInfoView instantiated in Init, so it is null until Init has run.
			get
			{
				return m_EnemyInfoView;
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
        /// 起動時処理
        /// </summary>
        ////////////////////////////////////////////////////////////////////////
		void Awake()
		{
			//カメラ設定
			m_UICamera = CCameraControl.Instance.GetCamera("UICamera");
			// The canvas renders through the same UI camera that GetLifePos and GetEnergyPos use
			// to convert button positions.
			GetComponent<Canvas>().worldCamera = m_UICamera;

			m_TopCamera = CCameraControl.Instance.GetCamera("TopCamera");

			m_BattleCamera = CCameraControl.Instance.GetCamera("BattleCamera").GetComponent<Camera> ();

			m_MainCamera = CCameraControl.Instance.GetCamera("MainCamera");

			// Sizes this canvas rect to the current screen size in pixels.
			GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
        /// 塗りつぶし用Canvasを識別
        /// </summary>
        ////////////////////////////////////////////////////////////////////////
		public void SetFill (FillCanvas fill_canvas)
		{
			m_FillCanvas = fill_canvas;
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
        /// 初期化処理
        /// </summary>
        ////////////////////////////////////////////////////////////////////////
		public void Init ()
		{
			// Init must run once, after Awake and before the first Update, because Update
			// dereferences the telop, the cut-in banners and the effect sprites that are looked up
			// or created here.
			m_MyRect = this.gameObject.GetComponent<RectTransform> ();

			//telopText
			m_OperationText = m_TelopTextObj.GetComponent<OperationText>();
			// The telop window starts with dialog operation off and draws on the Top sorting layer
			// at order 0. SetTelopWindowEnable switches operation later.
			m_OperationText.SetEnableDialogOperation (false);
			m_TelopImage = m_TelopTextObj.GetComponent<Image>();
			m_OperationText.SetDialogSortingLayerName("Top");
			m_OperationText.SetDialogOrderInLayer(0);

			//EnemyInfo
			{
				// The info view prefab is loaded from Resources and parented without keeping its
				// world position, so it adopts the panel's layout. It stays closed until needed.
				string path = StringTable.Instance.GetBuiltInFilePath("prefab/battle/EnemyInfoViewPrefab");
				GameObject go = Instantiate(Resources.Load(path)) as GameObject;
				go.transform.SetParent(m_UIBoundsPanelRectTrans,false);
				m_EnemyInfoView = go.GetComponent<EnemyInfoView>();
				m_EnemyInfoView.Close();
			}

			//カットイン演出
			{
				string path = StringTable.Instance.GetBuiltInFilePath("prefab/battle/CutInTextPrefab");
				GameObject obj = Instantiate(Resources.Load(path)) as GameObject;
				// Both banners go under the battle bounds panel as its first sibling, so uGUI
				// draws them before, and therefore behind, the panel's other children. They start
				// inactive until a cut-in begins.
				obj.transform.SetParent(Field.Instance.m_BattleBoundsPanelTrans,false);
				obj.transform.SetAsFirstSibling();
				obj.SetActive(false);

				m_CutInText = obj.GetComponent<CanvasScrollText>();
				GameObject text_obj = obj.transform.Find("Text").gameObject;
				GameObject sub_obj = text_obj.transform.Find("SubText").gameObject;
				m_CutInSubBgObject = obj.transform.Find("SubBG").gameObject;
				// For the skill banner, the CanvasTextWindow lives on SubBG and the HyphenationJpn
				// on Text/SubText. PhaseCutInTextStart uses the pair to fit the sub-text
				// background and to place both objects.
				m_CutInSubText = m_CutInSubBgObject.GetComponent<CanvasTextWindow>();
				m_CutInSubImage = m_CutInSubBgObject.GetComponent<Image>();

				m_CutInSubObject = text_obj.transform.Find("SubText").gameObject;
				m_DefaultSubTextWidth = m_CutInSubObject.GetComponent<RectTransform>().rect.width;
				m_TextHyphenationJpn = m_CutInSubObject.GetComponent<HyphenationJpn>();
			}
			{
				string path = StringTable.Instance.GetBuiltInFilePath("prefab/battle/PhaseCutInTextPrefab");
				GameObject obj = Instantiate(Resources.Load(path)) as GameObject;
				obj.transform.SetParent(Field.Instance.m_BattleBoundsPanelTrans,false);
				obj.transform.SetAsFirstSibling();
				obj.SetActive(false);

				// The phase banner uses a plain Text for its sub line and an Image on SubBG. The
				// public PhaseCutInTextStart fades that Image in only for the player side.
				m_PhaseCutInText = obj.GetComponent<CanvasScrollText>();
				GameObject text_obj = obj.transform.Find("Text").gameObject;
				GameObject sub_obj = text_obj.transform.Find("SubText").gameObject;
				m_PhaseCutInSubText = sub_obj.GetComponent<Text>();
				GameObject sub_bg_obj = obj.transform.Find("SubBG").gameObject;
				m_PhaseCutInSubImage = sub_bg_obj.GetComponent<Image>();
			}

			//HPボタン
			for (int i = 0; i < m_LifeButton.Length; i++)
			{
				//点滅
				GameObject blink_obj = m_LifeBase[i].transform.Find("LifeBlink").gameObject;
				m_LifeBlink[i] = blink_obj.GetComponent<Image>();

				// The path is P_Button for slot 0 and E_Button for slot 1. transform.Find returns
				// null for a missing child, so a renamed object fails here with a
				// NullReferenceException when .gameObject is read.
				m_LifeButton[i] = m_LifeBase[i].transform.Find((i == 0 ? "P_" : "E_") + "Button").gameObject;
				m_LifeEvent[i] = m_LifeButton[i].GetComponent<BattleEventButton>();
				GameObject num_obj = m_LifeButton[i].transform.Find("Number").gameObject;
				m_LifeNumber[i] = num_obj.GetComponent<Text>();

				GameObject Effect_obj = m_LifeButton[i].transform.Find("Effect").gameObject;
				m_LifeDecAnim[i] = Effect_obj.GetComponent<MenuSprite>();
				//演出
				m_LifeDecAnim[i].ChangeAnime(BattleResource.Instance.GetAnim(i == 0 ? ANIM_NAME.LIFE_DEC_BLUE : ANIM_NAME.LIFE_DEC_RED), false);
				// Effects load without looping, are hidden, and are parked on frame 0.
				// SetLifeNumber shows and restarts them, and Update hides them again once they
				// stop playing.
				m_LifeDecAnim[i].SetRenderEnable(false, false);
				m_LifeDecAnim[i].Stop(0);
			}

			//エナジーホイールボタン
			for (int i = 0; i < m_EnergyButton.Length; i++)
			{
				m_EnergyButton[i] = m_EnergyWheel[i].transform.Find((i == 0 ? "P_" : "E_") + "Button").gameObject;
				m_EnergyEvent[i] = m_EnergyButton[i].GetComponent<BattleEventButton>();
				GameObject num_obj = m_EnergyButton[i].transform.Find("Number").gameObject;
				m_EnergyNumber[i] = num_obj.GetComponent<Text>();
				GameObject all_num_obj = m_EnergyButton[i].transform.Find("AllNumber").gameObject;
				m_EnergyAllNumber[i] = all_num_obj.GetComponent<Text>();

				GameObject Effect_obj = m_EnergyButton[i].transform.Find("Effect").gameObject;
				m_EnergyAddAnim[i] = Effect_obj.GetComponent<MenuSprite>();
				//演出
				m_EnergyAddAnim[i].ChangeAnime(BattleResource.Instance.GetAnim(i == 0 ? ANIM_NAME.ENERGY_UP_BLUE : ANIM_NAME.ENERGY_UP_RED), false);
				// The energy effects are parked the same way as the life effects. SetEnergyNumber
				// restarts them when the count rises.
				m_EnergyAddAnim[i].SetRenderEnable(false, false);
				m_EnergyAddAnim[i].Stop(0);
			}

			//フェイズランプ
			m_PhaseChangeImage = m_PhaseChangeBase.GetComponent<Image>();
			m_PhaseText = m_PhaseBase.transform.Find("PhaseText").gameObject;
			m_PhaseTextImage = m_PhaseText.GetComponent<Image>();
			// The phase text stays hidden until PhaseChange picks a sprite for the current phase.
			m_PhaseText.SetActive( false );

			//NEXTボタン
			m_NextEvent = m_NextButton.GetComponent<BattleEventButton>();
			m_NextImage = m_NextButton.GetComponent<Image>();
			GameObject next_blink_obj = m_NextButton.transform.Find("NextBlink").gameObject;
			m_NextBlink = next_blink_obj.GetComponent<Image>();
			m_NextTextObject[0] = m_NextButton.transform.Find("Next").gameObject;
			m_NextTextObject[1] = m_NextButton.transform.Find("Decide").gameObject;
			// The button starts in the DECIDE look. force_update applies the colours, label and
			// blink even when the stored type already matches.
			SetNextButtonType( NEXT_TYPE.DECIDE, true );

			//スキルグループ
			m_SkillEvent = m_SkillButton.GetComponent<BattleEventButton>();
			m_SkillButton.SetActive(false);

			//進化ボタン
			m_EvolutionEvent = m_EvolutionButton.GetComponent<BattleEventButton>();
			m_EvolutionButton.SetActive(false);

			//２択ボタン
			m_BlueEvent = m_ConfirmButtonBlue.GetComponent<BattleEventButton>();
			// The blue, red and select buttons get fixed private wrappers here, once. Callers swap
			// the System.Action each wrapper invokes through the Set...CallBack methods, and a
			// null action makes a click do nothing.
			m_BlueEvent.SetPointerClickProc(BlueButtonCallBack);
			m_ConfirmButtonBlue.SetActive(false);
			GameObject blue_text_obj = m_ConfirmButtonBlue.transform.Find("Text").gameObject;
			Text blue_text = blue_text_obj.GetComponent<Text>();
			// Labels come from StringTable keys: the blue button gets the word_yes text and the
			// red button gets word_no.
			blue_text.text = StringTable.Instance.GetText("word_yes");
			
			m_RedEvent = m_ConfirmButtonRed.GetComponent<BattleEventButton>();
			m_RedEvent.SetPointerClickProc(RedButtonCallBack);
			m_ConfirmButtonRed.SetActive(false);
			GameObject red_text_obj = m_ConfirmButtonRed.transform.Find("Text").gameObject;
			Text red_text = red_text_obj.GetComponent<Text>();
			red_text.text = StringTable.Instance.GetText("word_no");

			m_SelectLEvent = m_SelectButtonL.GetComponent<BattleEventButton>();
			m_SelectLEvent.SetPointerClickProc(SelectButtonLCallBack);
			m_SelectButtonL.SetActive(false);
			m_SelectREvent = m_SelectButtonR.GetComponent<BattleEventButton>();
			m_SelectREvent.SetPointerClickProc(SelectButtonRCallBack);
			m_SelectLText = m_SelectButtonL.transform.Find("Text").gameObject.GetComponent<Text>();
			m_SelectRText = m_SelectButtonR.transform.Find("Text").gameObject.GetComponent<Text>();
			m_SelectButtonR.SetActive(false);

			m_ConfirmDialog.SetActive(false);
			m_ConfirmText = m_ConfirmDialog.GetComponent<CanvasTextWindow>();
			
			//スキルグループ
			m_SkillEvent_1 = m_SkillButton_1.GetComponent<BattleEventButton>();
			m_SkillEvent_2 = m_SkillButton_2.GetComponent<BattleEventButton>(); 
			m_SkillBackEvent = m_SkillButton_Back.GetComponent<BattleEventButton>(); 
			// Like the two-choice buttons, the skill buttons click into private wrappers that call
			// whatever action SetSkillButton1CallBack, SetSkillButton2CallBack or
			// SetSkillBackCallBack stored last.
			m_SkillEvent_1.SetPointerClickProc(SkillEvent_1_CallBack);
			m_SkillEvent_2.SetPointerClickProc(SkillEvent_2_CallBack);
			m_SkillBackEvent.SetPointerClickProc(SkillBack_CallBack);
			m_SkillImage_1 = m_SkillButton_1.GetComponent<Image>();
			m_SkillImage_2 = m_SkillButton_2.GetComponent<Image>();
			m_SkillText_1 = m_SkillButton_1.transform.Find("Text").gameObject.GetComponent<Text>();
			m_SkillText_2 = m_SkillButton_2.transform.Find("Text").gameObject.GetComponent<Text>();
			m_SkillButton_1.SetActive(false);
			m_SkillButton_2.SetActive(false);
			m_SkillButton_Back.SetActive(false);

			//進化演出
			m_EvolutionAnim = m_EvolutionAnimEffect.GetComponent<MenuSprite>();
			// The evolution effect loads its animation without starting it.
			// SetEvolutionButtonActive starts and stops the loop.
			m_EvolutionAnim.ChangeAnime(BattleResource.Instance.GetAnim(ANIM_NAME.EVOL_BTN_ANIM), false);
			m_EvolutionAnimEffect.SetActive(false);
			
			//リーダーチェックボタン
			m_LeaderCheckEvent = m_LeaderCheckButton.GetComponent<BattleEventButton>();
			m_LeaderCheckButton.SetActive(false);
			m_LeaderCheckText = m_LeaderCheckButton.transform.Find("Text").gameObject.GetComponent<Text>();

			// The leader check button's caption is set once here. SetLeaderCheckButtonActive only
			// animates visibility and never rewrites it.
			m_LeaderCheckText.text = StringTable.Instance.GetText("Battle_prepare_check");
			
			//じゃんけん
			m_RockEvent = m_Rock.GetComponent<OrderDecideButton>();
			m_ScissorsEvent = m_Scissors.GetComponent<OrderDecideButton>();
			m_PaperEvent = m_Paper.GetComponent<OrderDecideButton>();
			m_Rock.SetActive(false);
			m_Scissors.SetActive(false);
			m_Paper.SetActive(false);
			m_E_Rock.SetActive(false);
			m_E_Scissors.SetActive(false);
			m_E_Paper.SetActive(false);
			// The player's hands, the enemy's hands and the arrows all start hidden. The
			// order-decide methods reveal them.
			for( int i = 0; i < m_Arrow.Length; i++ ) m_Arrow[i].SetActive(false);
			m_OrderDecideScale = 1.0f;

			// Zeroes both sides' counters. Each call parses the label's current text first, so the
			// prefab Number labels must start with integer text.
			SetEnergyNumber(0.0f, Defines.PLAYER.PLAY);
			SetEnergyNumber(0.0f, Defines.PLAYER.ENEMY_1);

			SetLifeNumber(0.0f, Defines.PLAYER.PLAY);
			SetLifeNumber(0.0f, Defines.PLAYER.ENEMY_1);

			for( int i = 0; i < m_PhaseCutInAnim.Length; i++ )
			{
				//フェイズカットインアニメーション
				m_PhaseCutInAnim[i] = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				// Assigning transform.parent keeps the world position, which is why local position
				// and scale are reset to zero and one right afterwards.
				m_PhaseCutInAnim[i].transform.parent = m_UIBoundsPanelRectTrans;		//親をUIBoundsPanelに設定
				m_PhaseCutInAnim[i].name = "PhaseCutInAnim";
				
				//演出
				m_PhaseCutInAnim[i].ChangeAnime(BattleResource.Instance.GetAnim( i == 0 ? ANIM_NAME.PHASE_BLUE : ANIM_NAME.PHASE_RED), false);
				// Cut-in sprites draw on the Top layer and the SelectCard sorting layer. Slot 0
				// plays the blue phase animation and slot 1 the red one.
				m_PhaseCutInAnim[i].SetLayer( LayerMask.NameToLayer("Top") );
				m_PhaseCutInAnim[i].SetSortingLayer( "SelectCard" );
				//ローカル座標初期化
				m_PhaseCutInAnim[i].transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				m_PhaseCutInAnim[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				m_PhaseCutInAnim[i].SetRenderEnable(false, false);
				// Hidden and stopped at frame 0 until a phase cut-in shows the slot for the acting
				// side.
				m_PhaseCutInAnim[i].Stop(0);
			}

			// Skill cut-in sprites are built the same way as the phase ones, with blue in slot 0
			// and red in slot 1. The public CutInTextStart shows one of them.
			for( int i = 0; i < m_SkillCutInAnim.Length; i++ )
			{
				//スキルカットインアニメーション
				m_SkillCutInAnim[i] = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_SkillCutInAnim[i].transform.parent = m_UIBoundsPanelRectTrans;		//親をUIBoundsPanelに設定
				m_SkillCutInAnim[i].name = "SkillCutInAnim";

				//演出
				m_SkillCutInAnim[i].ChangeAnime(BattleResource.Instance.GetAnim( i == 0 ? ANIM_NAME.SKILL_BLUE : ANIM_NAME.SKILL_RED), false);
				m_SkillCutInAnim[i].SetLayer( LayerMask.NameToLayer("Top") );
				m_SkillCutInAnim[i].SetSortingLayer( "SelectCard" );
				//ローカル座標初期化
				m_SkillCutInAnim[i].transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				m_SkillCutInAnim[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				m_SkillCutInAnim[i].SetRenderEnable(false, false);
				m_SkillCutInAnim[i].Stop(0);
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// レイアウト更新
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void UpdateLayout( BattleScene.SCREEN_SIZE_TYPE size )
		{
			// Picks the size handed to the UI camera's aspect. WIDTH_LONG keeps the fixed game
			// size, STRETCH uses the screen, and HEIGHT_LONG uses the screen width with a 4:3
			// height, so a screen 1536 wide gives 1536 by 1152. Any other value keeps the fixed
			// size.
			Vector2 camera_size = new Vector2(GameDefine.SCREEN_W, GameDefine.SCREEN_H);
			switch (size)
			{
			case BattleScene.SCREEN_SIZE_TYPE.WIDTH_LONG:
				break;
			case BattleScene.SCREEN_SIZE_TYPE.STRETCH:
				camera_size = new Vector2 (Screen.width, Screen.height);
				break;
			case BattleScene.SCREEN_SIZE_TYPE.HEIGHT_LONG:
				camera_size = new Vector2 (Screen.width, Screen.width * 3.0f / 4.0f);
				break;
			}
			CCameraControl.Instance.SetCameraAspect("UICamera",camera_size.x,camera_size.y);
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// ステート情報
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetStateInfo( StateInfo info )
		{
			m_StateInfo = info;
			// Refreshes the frame and telop colours without hiding the phase text. Init must
			// already have run, since ChangePlayer uses the objects found there.
			ChangePlayer( false );
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// 更新処理
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void Update()
		{
			if( m_TopCamera.orthographicSize != m_UICamera.orthographicSize ) {
				m_TopCamera.orthographicSize = m_UICamera.orthographicSize;
			}
			
			//テロップをスライドアウトしているときは、スライドアウト後に設定するものがないか常に確認する
			if( m_TelopState == TELOP_STATE.OUT && m_OperationText.IsScrollOut() ) {
				m_OperationText.SetText(m_TelopText);
				m_TelopState = TELOP_STATE.UPDATE;
			}
			
			//カットイン演出
			if( m_CutInText.gameObject.activeSelf ) {
				CutInTextUpdate(m_CutInText);
			}
			else if( m_PhaseCutInText.gameObject.activeSelf ) {
				CutInTextUpdate(m_PhaseCutInText);
			}

			// Effects play once. Each frame, any effect that has stopped is hidden again.
			for( int i = 0; i < m_EnergyAddAnim.Length; i++ )
			{
				if( !m_EnergyAddAnim[i].IsAnimPlaying() )
				{
					m_EnergyAddAnim[i].SetRenderEnable(false,false);
				}
			}
			for( int i = 0; i < m_LifeDecAnim.Length; i++ )
			{
				if( !m_LifeDecAnim[i].IsAnimPlaying() )
				{
					m_LifeDecAnim[i].SetRenderEnable(false,false);
				}
			}
			
			//じゃんけん
			if( m_Rock.activeSelf && !LeanTween.isTweening(m_Rock) && !m_RockEvent.IsDrag ) {
				RectTransform rect = m_Rock.GetComponent<RectTransform>();
				rect.localScale = new Vector3(m_OrderDecideScale,m_OrderDecideScale,1);
			}
			if( m_Scissors.activeSelf && !LeanTween.isTweening(m_Scissors) && !m_ScissorsEvent.IsDrag ) {
				RectTransform rect = m_Scissors.GetComponent<RectTransform>();
				rect.localScale = new Vector3(m_OrderDecideScale,m_OrderDecideScale,1);
			}
			if( m_Paper.activeSelf && !LeanTween.isTweening(m_Paper) && !m_PaperEvent.IsDrag ) {
				RectTransform rect = m_Paper.GetComponent<RectTransform>();
				rect.localScale = new Vector3(m_OrderDecideScale,m_OrderDecideScale,1);
			}
		}

		////////////////////////////////////////////////////////////////////////
		//ゲージ関連
		////////////////////////////////////////////////////////////////////////
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// エナジー数を変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetEnergyNumber( float param, object player_type )
		{
			// player_type arrives boxed. The unboxing cast works for a boxed int or an enum whose
			// underlying type is int, and throws InvalidCastException for anything else. param is
			// truncated, so 2.9 shows as 2.
			int index = (int)player_type;
			int val = (int)param;
			int old_val = int.Parse(m_EnergyNumber[index].text);
			
			// Both labels get the same value, so this overload shows no split between available
			// and total energy.
			m_EnergyNumber[index].text = val.ToString();
			m_EnergyAllNumber[index].text = val.ToString();

			// The gain effect and sound play only on an increase, e.g. from 3 to 4. An equal or
			// lower value only updates the text.
			if( old_val < val )
			{
				m_EnergyAddAnim[index].SetRenderEnable(true,false);
				m_EnergyAddAnim[index].ResetPlay(false);
				
				//効果音
				DSM.Play("SE", "61_EnergyUp");			//発生アニメーション開始時に鳴らす
			}
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// エナジーリストからエナジー数を取得してセットする。
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetEnergyNumber( List<CardInfo> energy_list, object player_type )
		{
			//ディスチャージ状態以外のエナジーを数える
			int count = 0;
			// Counts the cards not in REST. For example, five cards with two resting show 3 in
			// Number and 5 in AllNumber, and the gain effect plays only if 3 exceeds the previous
			// Number text. An empty list shows 0 and 0.
			for(int i = 0; i < energy_list.Count; i ++)
			{
				if(false == energy_list[i].IsState(CardInfo.STATE.REST))
				{
					count ++;
				}
			}
			
			int index = (int)player_type;
			int val = count;
			int old_val = int.Parse(m_EnergyNumber[index].text);
			
			m_EnergyNumber[index].text = val.ToString();
			m_EnergyAllNumber[index].text = energy_list.Count.ToString();

			if( old_val < val )
			{
				m_EnergyAddAnim[index].SetRenderEnable(true,false);
				m_EnergyAddAnim[index].ResetPlay(false);
				
				//効果音
				DSM.Play("SE", "61_EnergyUp");			//発生アニメーション開始時に鳴らす
			}
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// HPメーター数を変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetLifeNumber( float param, object player_type )
		{
			// This overload always asks for the loss effect.
			SetLifeNumber( param,player_type,true) ;
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// HPメーター数を変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetLifeNumber( float param, object player_type, bool is_anim )
		{
			int index = (int)player_type;
			int val = (int)param;
			int old_val = int.Parse(m_LifeNumber[index].text);
			
			m_LifeNumber[index].text = val.ToString();

			// With is_anim false the label changes silently, even on a decrease.
			if( !is_anim ) return;
			
			// The loss effect plays only on a drop, e.g. from 8 to 5. A rise or no change leaves
			// it alone.
			if( old_val > val )
			{
				m_LifeDecAnim[index].SetRenderEnable(true,false);
				m_LifeDecAnim[index].ResetPlay(false);
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// HP減算演出が再生中か
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public bool IsLifeDecAnimPlaying( object player_type )
		{
			int index = (int)player_type;
			// Lets callers wait for the loss effect to finish. Update hides the effect once this
			// turns false.
			return m_LifeDecAnim[index].IsAnimPlaying();
		}

		////////////////////////////////////////////////////////////////////////
		//UIの操作
		////////////////////////////////////////////////////////////////////////
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// UIボタンの操作変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetAllButtonEnable( bool enable )
		{
			// CanvasGroup.interactable switches input for the Selectable components under this
			// group in one step. The per-button SetEnable flags set by the other methods are left
			// untouched.
			m_CanvasGroup.interactable = enable;
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// エナジー周りのボタンの操作変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetEnergyEnable( bool enable )
		{
			// This method switches both sides' energy buttons together and offers no per-side
			// setting.
			for( int i = 0; i < m_EnergyButton.Length; i++ ) {
				m_EnergyEvent[i].SetEnable(enable);
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// HP周りのボタンの操作変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetLifeEnable( bool enable )
		{
			for( int i = 0; i < m_LifeButton.Length; i++ ) {
				m_LifeEvent[i].SetEnable(enable);
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// NEXTボタンの操作変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetNextEnable( bool enable )
		{
			m_NextEvent.SetEnable(enable);
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルボタンの操作変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetSkillEnable( bool enable )
		{
			m_SkillEvent.SetEnable(enable);
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// 進化ボタンの操作変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetEvolutionEnable( bool enable )
		{
			m_EvolutionEvent.SetEnable(enable);
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// 合体ボタンの操作変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetCooperationEnable( bool enable )
		{
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルボタンの表示状態変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetSkillButtonActive( bool active )
		{
			m_SkillButton.SetActive(active);
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// 進化ボタンの表示状態変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetEvolutionButtonActive( bool active )
		{
			m_EvolutionButton.SetActive(active);
			if( active )
			{
				m_EvolutionAnimEffect.SetActive(true);
				// The loop starts only when it is not already playing, so repeated show calls do
				// not restart it. Hiding stops the animation at frame 0 and deactivates the effect
				// object.
				if (!m_EvolutionAnim.IsAnimPlaying())
				{
					m_EvolutionAnim.LoopPlay(0,180,60);
				}
			}
			else
			{
				m_EvolutionAnim.Stop(0);
				m_EvolutionAnimEffect.SetActive(false);
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// 合体ボタンの表示状態変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetCooperationButtonActive( bool active )
		{
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// 進化ボタンの表示状態取得
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public bool IsActiveEvolutionButton()
		{
			return m_EvolutionButton.activeSelf;
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// 合体ボタンの表示状態取得
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public bool IsActiveCooperationButton()
		{
			return false;
		}

		//////////////////////////////////////////////
		//ボタンのコールバック設定系
		//////////////////////////////////////////////
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// エナジーボタンのコールバック設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetEnergyCallBack( UnityAction<GameObject, PointerEventData> proc )
		{
			// The same handler goes to both sides' buttons. It receives the clicked GameObject,
			// which is how it can tell the player's button from the enemy's.
			for( int i = 0; i < m_EnergyButton.Length; i++ ) {
				m_EnergyEvent[i].SetPointerClickProc(proc);
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// HPボタンのコールバック設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetLifeCallBack( UnityAction<GameObject, PointerEventData> proc )
		{
			for( int i = 0; i < m_LifeButton.Length; i++ ) {
				m_LifeEvent[i].SetPointerClickProc(proc);
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// NEXTボタンのコールバック設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetNextCallBack( UnityAction<GameObject, PointerEventData> proc )
		{
			m_NextEvent.SetPointerClickProc(proc);
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルボタンのコールバック設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetSkillCallBack( UnityAction<GameObject, PointerEventData> proc )
		{
			m_SkillEvent.SetPointerClickProc(proc);
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// 進化ボタンのコールバック設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetEvolutionCallBack( UnityAction<GameObject, PointerEventData> proc )
		{
			m_EvolutionEvent.SetPointerClickProc(proc);
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// 合体ボタンのコールバック設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetCooperationCallBack( UnityAction<GameObject, PointerEventData> proc )
		{
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// リーダーチェックボタンのコールバック設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetLeaderCheckButtonCallBack( UnityAction<GameObject, PointerEventData> proc )
		{
			m_LeaderCheckEvent.SetPointerClickProc(proc);
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// じゃんけんボタン(グー)のコールバック設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetRockButtonCallBack( UnityAction<GameObject, PointerEventData> proc )
		{
			m_RockEvent.SetPointerClickProc (proc);
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// じゃんけんボタン(チョキ)のコールバック設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetScissorsButtonCallBack( UnityAction<GameObject, PointerEventData> proc )
		{
			m_ScissorsEvent.SetPointerClickProc (proc);
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// じゃんけんボタン(パー)のコールバック設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetPaperButtonCallBack( UnityAction<GameObject, PointerEventData> proc )
		{
			m_PaperEvent.SetPointerClickProc (proc);
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// ２択ボタン(青)のコールバック設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetConfirmButtonBlueCallBack( System.Action callback )
		{
			// Stored for BlueButtonCallBack, the handler registered on the blue button in Init. A
			// later call replaces the previous action.
			m_BlueCallBack = callback;
		}

		/// <summary>
		/// ２択ボタン(青)のコールバック設定用
		/// </summary>
		private void BlueButtonCallBack( GameObject btn_obj, PointerEventData event_data )
		{
			// A click with no action set is ignored, and the pointer event arguments are not
			// passed on.
			if( m_BlueCallBack != null ) {
				m_BlueCallBack();
			}
		}


		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// ２択ボタン(赤)のコールバック設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetConfirmButtonRedCallBack( System.Action callback )
		{
			m_RedCallBack = callback;
		}

		/// <summary>
		/// ２択ボタン(赤)のコールバック設定用
		/// </summary>
		private void RedButtonCallBack( GameObject btn_obj, PointerEventData event_data )
		{
			if( m_RedCallBack != null ) {
				m_RedCallBack();
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Sボタン(右)のコールバック設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetSelectButtonRCallBack( System.Action callback )
		{
			m_SelectRCallBack = callback;
		}

		/// <summary>
		/// Sボタン(右)のコールバック設定用
		/// </summary>
		private void SelectButtonRCallBack( GameObject btn_obj, PointerEventData event_data )
		{
			if( m_SelectRCallBack != null ) {
				m_SelectRCallBack();
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Sボタン(左)のコールバック設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetSelectButtonLCallBack( System.Action callback )
		{
			m_SelectLCallBack = callback;
		}

		/// <summary>
		/// Sボタン(左)のコールバック設定用
		/// </summary>
		private void SelectButtonLCallBack( GameObject btn_obj, PointerEventData event_data )
		{
			if( m_SelectLCallBack != null ) {
				m_SelectLCallBack();
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルグループ(1枠目)のテキストを設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetSkillButton1Text(string text)
		{
			m_SkillText_1.text = text;
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルグループ(2枠目)のテキストを設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetSkillButton2Text(string text)
		{
			m_SkillText_2.text = text;
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルグループ(1枠目)のフォントを設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetSkillButton1Font(Font font, int size)
		{
			m_SkillText_1.font = font;
			m_SkillText_1.fontSize = size;
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルグループ(2枠目)のフォントを設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetSkillButton2Font(Font font, int size)
		{
			m_SkillText_2.font = font;
			m_SkillText_2.fontSize = size;
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルグループ(1枠目)のコールバックを設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetSkillButton1CallBack(System.Action callback)
		{
			m_SkillAction_1 = callback;
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルグループ(2枠目)のコールバックを設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetSkillButton2CallBack(System.Action callback)
		{
			m_SkillAction_2 = callback;
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルグループの戻るボタンのコールバックを設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetSkillBackCallBack(System.Action callback)
		{
			m_SkillBackAction = callback;
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルボタン１が押された時のコールバック
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		private void SkillEvent_1_CallBack( GameObject btn_obj, PointerEventData event_data )
		{
			if( m_SkillAction_1 != null )
			{
				m_SkillAction_1();
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルボタン２が押された時のコールバック
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		private void SkillEvent_2_CallBack( GameObject btn_obj, PointerEventData event_data )
		{
			if( m_SkillAction_2 != null )
			{
				m_SkillAction_2();
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルボタンのバックが押された時のコールバック
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		private void SkillBack_CallBack( GameObject btn_obj, PointerEventData event_data )
		{
			if( m_SkillBackAction != null )
			{
				m_SkillBackAction();
			}
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルグループの表示設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetSkillConfirmActive(bool active, bool is_skill_1 = false, bool is_skill_2 = false, bool is_back = true)
		{
			// Opening tints each skill button 0.5 grey when its flag is true and a darker 0.25
			// when it is false. The flags change only the tint, not whether the button can be
			// clicked.
			if (active == true)
			{
				//画像の色をデフォルトに	
				m_SkillImage_1.color = is_skill_1 ? new Color(0.5f,0.5f,0.5f,1.0f) : new Color(0.25f,0.25f,0.25f,1.0f);
				m_SkillImage_2.color = is_skill_2 ? new Color(0.5f,0.5f,0.5f,1.0f) : new Color(0.25f,0.25f,0.25f,1.0f);	

				m_SkillButton_1.SetActive (true);
				m_SkillButton_2.SetActive (true);
				// is_back only decides whether the back button is activated. It is still scaled
				// and tweened below either way.
				if ( is_back )
				{
					m_SkillButton_Back.SetActive (true);
				}

				//大きさをゼロに
				m_SkillButton_1.transform.localScale = new Vector3(0.0f,0.0f,0.0f);
				m_SkillButton_2.transform.localScale = new Vector3(0.0f,0.0f,0.0f);
				m_SkillButton_Back.transform.localScale = new Vector3(0.0f,0.0f,0.0f);

				// Cancelling before the new tween stops an unfinished close from deactivating a
				// button after it has reappeared.
				LeanTween.cancel(m_SkillButton_1.gameObject);
				LeanTween.cancel(m_SkillButton_2.gameObject);
				LeanTween.cancel(m_SkillButton_Back.gameObject);

				//拡大表示
				LeanTween.scale( m_SkillButton_1.gameObject, new Vector3( 1.0f, 1.0f, 1.0f ), Defines.UI_OPEN_TIME ).setEase( LeanTweenType.easeOutExpo  )
				.setOnComplete( ()=> 
				               {
					// Each button accepts clicks only once it has fully grown.
					m_SkillEvent_1.SetEnable(true);
				}
				               );	
				LeanTween.scale( m_SkillButton_2.gameObject, new Vector3( 1.0f, 1.0f, 1.0f ), Defines.UI_OPEN_TIME ).setEase( LeanTweenType.easeOutExpo  )
				.setOnComplete( ()=> 
				               {
					m_SkillEvent_2.SetEnable(true);
				}
				               );	
				LeanTween.scale( m_SkillButton_Back.gameObject, new Vector3( 1.0f, 1.0f, 1.0f ), Defines.UI_OPEN_TIME ).setEase( LeanTweenType.easeOutExpo  )
				.setOnComplete( ()=> 
				               {
					m_SkillBackEvent.SetEnable(true);
				}
				               );			
			}
			else
			{
				// Closing snaps visible skill buttons back to full size before shrinking, so the
				// shrink starts from 1 even if an open tween was interrupted. The back button is
				// reset whether or not it is active.
				if( m_SkillButton_1.activeSelf )
				{
					m_SkillButton_1.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				}
				if( m_SkillButton_2.activeSelf )
				{
					m_SkillButton_2.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				}
				m_SkillButton_Back.transform.localScale = new Vector3(1.0f,1.0f,1.0f);					

				LeanTween.cancel(m_SkillButton_1.gameObject);
				LeanTween.cancel(m_SkillButton_2.gameObject);
				LeanTween.cancel(m_SkillButton_Back.gameObject);

				// Input is cut immediately, before the shrink runs, so a button cannot be clicked
				// while it disappears.
				m_SkillEvent_1.SetEnable(false);
				m_SkillEvent_2.SetEnable(false);
				m_SkillBackEvent.SetEnable(false);

				//縮小非表示
				LeanTween.scale( m_SkillButton_1.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), Defines.UI_CLOSE_TIME ).setEase( LeanTweenType.easeOutExpo  )
				.setOnComplete( ()=> 
				               {
					// Deactivation waits for the shrink to finish.
					m_SkillButton_1.SetActive(false);
				}
				               );
				LeanTween.scale( m_SkillButton_2.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), Defines.UI_CLOSE_TIME ).setEase( LeanTweenType.easeOutExpo  )
				.setOnComplete( ()=> 
				               {
					m_SkillButton_2.SetActive(false);
				}
				               );	
				LeanTween.scale( m_SkillButton_Back.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), Defines.UI_CLOSE_TIME ).setEase( LeanTweenType.easeOutExpo  )
				.setOnComplete( ()=> 
				               {
					m_SkillButton_Back.SetActive(false);
				}
				               );	
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルグループエフェクトの表示設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetSkillEffectConfirmActive(bool active, int fontSize, float lineSpacing)
		{
			// Variant of SetSkillConfirmActive that uses a temporary font size and line spacing.
			// It shows no back button and tints both buttons 0.5 grey.
			if (active == true)
			{
				//画像の色をデフォルトに	
				m_SkillImage_1.color = new Color(0.5f,0.5f,0.5f,1.0f);
				m_SkillImage_2.color = new Color(0.5f,0.5f,0.5f,1.0f);
				
				m_SkillButton_1.SetActive (true);
				m_SkillButton_2.SetActive (true);
				
				//大きさをゼロに
				m_SkillButton_1.transform.localScale = new Vector3(0.0f,0.0f,0.0f);
				m_SkillButton_2.transform.localScale = new Vector3(0.0f,0.0f,0.0f);
				
				//フォントサイズと行間を支援スキル向けに保管、変更
				m_Skill1FontSizeTmp = m_SkillText_1.fontSize;
				m_Skill2FontSizeTmp = m_SkillText_2.fontSize;
				m_SkillText_1.fontSize = fontSize;
				m_SkillText_2.fontSize = fontSize;
				
				m_Skill1LineSpacingTmp = m_SkillText_1.lineSpacing;
				m_Skill2LineSpacingTmp = m_SkillText_2.lineSpacing;
				m_SkillText_1.lineSpacing = lineSpacing;
				m_SkillText_2.lineSpacing = lineSpacing;
				
				LeanTween.cancel(m_SkillButton_1.gameObject);
				LeanTween.cancel(m_SkillButton_2.gameObject);
				
				//拡大表示
				LeanTween.scale( m_SkillButton_1.gameObject, new Vector3( 1.0f, 1.0f, 1.0f ), Defines.UI_OPEN_TIME ).setEase( LeanTweenType.easeOutExpo  )
					.setOnComplete( ()=> 
					               {
						m_SkillEvent_1.SetEnable(true);
					}
					               );	
				LeanTween.scale( m_SkillButton_2.gameObject, new Vector3( 1.0f, 1.0f, 1.0f ), Defines.UI_OPEN_TIME ).setEase( LeanTweenType.easeOutExpo  )
					.setOnComplete( ()=> 
					               {
						m_SkillEvent_2.SetEnable(true);
					}
					               );	
			}
			else
			{
				if( m_SkillButton_1.activeSelf )
				{
					m_SkillButton_1.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				}
				if( m_SkillButton_2.activeSelf )
				{
					m_SkillButton_2.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				}
				
				LeanTween.cancel(m_SkillButton_1.gameObject);
				LeanTween.cancel(m_SkillButton_2.gameObject);
				
				m_SkillEvent_1.SetEnable(false);
				m_SkillEvent_2.SetEnable(false);
				// The back button's event is disabled too, although this variant never shows that
				// button.
				m_SkillBackEvent.SetEnable(false);
				
				//フォントサイズを支援スキル向けから元に戻す
				m_SkillText_1.fontSize = m_Skill1FontSizeTmp;
				m_SkillText_2.fontSize = m_Skill2FontSizeTmp;
				m_SkillText_1.lineSpacing = m_Skill1LineSpacingTmp;
				m_SkillText_2.lineSpacing = m_Skill2LineSpacingTmp;
				
				//縮小非表示
				LeanTween.scale( m_SkillButton_1.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), Defines.UI_CLOSE_TIME ).setEase( LeanTweenType.easeOutExpo  )
					.setOnComplete( ()=> 
					               {
						m_SkillButton_1.SetActive(false);
					}
					               );
				LeanTween.scale( m_SkillButton_2.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), Defines.UI_CLOSE_TIME ).setEase( LeanTweenType.easeOutExpo  )
					.setOnComplete( ()=> 
					               {
						m_SkillButton_2.SetActive(false);
					}
					               );	
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// テロップテキストの設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetTelopText( string text )
		{
			// Texts are shown one at a time. The first goes straight to the window, a later one
			// starts a scroll-out and waits, and any text arriving during the scroll-out replaces
			// the waiting one. So A, B and C set in quick succession show A, then C.
			switch(m_TelopState)
			{
			case TELOP_STATE.NONE:
				// This branch does not store the text, so GetTelopText returns null until a second
				// text has been set.
				m_OperationText.SetText(text);
				m_TelopState = TELOP_STATE.UPDATE;
				break;

			case TELOP_STATE.UPDATE:
				m_TelopText = text;
				m_OperationText.ScrollOut();
				m_TelopState = TELOP_STATE.OUT;
				break;

			default:
				m_TelopText = text;
				break;
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// テロップテキストの取得
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public string GetTelopText()
		{
			// Returns the last text that went through the pending path, which may already be on
			// screen.
			return m_TelopText;
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// テロップ用ウィンドウの表示設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetTelopWindowEnable( bool enable )
		{
			m_OperationText.SetEnableDialogOperation( enable );
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// フェイズカットインテキスト開始
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void PhaseCutInTextStart( string text, string sub_text, Defines.PLAYER player_type )
		{
			// Shows the phase animation slot for the acting side and loops its opening frames.
			// CutInTextUpdate later plays frames 20 to 29 once when the banner ends.
			m_PhaseCutInAnim[(int)player_type].SetRenderEnable(true,false);
			m_PhaseCutInAnim[(int)player_type].LoopPlay(0,20,9);

			m_PhaseCutInSubImage.gameObject.SetActive(false);
			// Sub text appears only for the player side and only when it is non-empty. Otherwise
			// it is cleared, so an enemy banner shows the main text alone. The sub background
			// fades from transparent to opaque over 0.05 seconds.
			if( sub_text != string.Empty && player_type == Defines.PLAYER.PLAY )
			{
				m_PhaseCutInSubImage.sprite = BattleResource.Instance.GetSprite(player_type == Defines.PLAYER.PLAY ? SPRITE_NAME.Texbox_BLUE : SPRITE_NAME.Texbox_RED);
				m_PhaseCutInSubImage.gameObject.SetActive(true);
				m_PhaseCutInSubImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
				
				LeanTween.alpha( m_PhaseCutInSubImage.gameObject.GetComponent<RectTransform>(), 1.0f, 0.05f ).setEase(LeanTweenType.linear);
			}
			else
			{
				sub_text = string.Empty;
			}
			// Runs the plain banner routine on the phase banner with a 1.2 second centre wait.
			CutInTextStart(m_PhaseCutInText,text,m_PhaseCutInSubText,sub_text,1.2f);

			//効果音
			DSM.Play("SE", "50_PhaseIn");
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// スキルカットインテキスト開始
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void CutInTextStart( string text, string sub_text, Defines.PLAYER player_type )
		{
			// Skill banner for either side. It loops that side's skill animation, fades in a blue
			// or red sub-text box over 0.05 seconds, and runs the hyphenated sub-text routine on
			// the skill banner with a 1.8 second centre wait.
			m_SkillCutInAnim[(int)player_type].SetRenderEnable(true,false);
			m_SkillCutInAnim[(int)player_type].LoopPlay(0,20,9);

			// PLAY picks the blue box, and any other side gets the red one.
			m_CutInSubImage.sprite = BattleResource.Instance.GetSprite(player_type == Defines.PLAYER.PLAY ? SPRITE_NAME.Texbox_BLUE : SPRITE_NAME.Texbox_RED);
			m_CutInSubImage.gameObject.SetActive(true);
			m_CutInSubImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			
			LeanTween.alpha( m_CutInSubImage.gameObject.GetComponent<RectTransform>(), 1.0f, 0.05f ).setEase(LeanTweenType.linear);

			PhaseCutInTextStart(m_CutInText,text,sub_text,1.8f);
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// カットインテキストが終了したか
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public bool IsCutInTextFinish()
		{
			// True before any banner has run, and again once the fade-out of the current banner
			// completes. Callers poll it to wait for a banner to finish.
			return m_CutInState == CUTIN_STATE.END;
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// フェイズ表示の切り替え
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void PhaseChange()
		{
			// The sprite colour follows the acting side: blue when StateInfo reports the play
			// player, red otherwise.
			int player_index = m_StateInfo.IsPlayPlayer() ? 0 : 1;
			switch( m_StateInfo.Phase )
			{
			case StateInfo.PHASE.CHARGE:
				m_PhaseText.SetActive( true );
				m_PhaseTextImage.sprite = BattleResource.Instance.GetSprite(player_index == 0 ? SPRITE_NAME.Tex_Phase00BLUE : SPRITE_NAME.Tex_Phase00RED);
				break;

			case StateInfo.PHASE.MAIN:
				m_PhaseText.SetActive( true );
				m_PhaseTextImage.sprite = BattleResource.Instance.GetSprite(player_index == 0 ? SPRITE_NAME.Tex_Phase01BLUE : SPRITE_NAME.Tex_Phase01RED);
				break;

			// BATTLE and DEFENSE reveal the phase text without setting a sprite, so it keeps
			// whichever sprite was assigned last. Phases not listed leave the text as it is.
			case StateInfo.PHASE.BATTLE:
			case StateInfo.PHASE.DEFENSE:
				m_PhaseText.SetActive( true );
				break;

			case StateInfo.PHASE.END:
				m_PhaseText.SetActive( true );
				m_PhaseTextImage.sprite = BattleResource.Instance.GetSprite(player_index == 0 ? SPRITE_NAME.Tex_Phase02BLUE : SPRITE_NAME.Tex_Phase02RED);
				break;
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// プレイヤー切り替えの演出をしない
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public int ChangePlayerView( bool is_defense = false )
		{
			// Returns the index whose life blink should pulse, or -1 when no turn order exists
			// yet. is_defense flips the result: during the player's turn it returns 0, or 1 with
			// is_defense, and during the enemy's turn 1, or 0 with is_defense.
			int active_index,wait_index;
			if( m_StateInfo.OrderArray != null )
			{
				if( m_StateInfo.IsPlayPlayer() )
				{
					active_index = is_defense ? 1 : 0;
					wait_index = is_defense ? 0 : 1;
				}
				else
				{
					active_index = is_defense ? 0 : 1;
					wait_index = is_defense ? 1 : 0;
				}
				
				//操作状態のアニメに変更
				SetBlinkImage( m_LifeBlink[wait_index], false );
				SetBlinkImage( m_LifeBlink[active_index], true );
			}
			else
			{
				// With no order, both blinks are turned off, and -1 tells ChangePlayer to leave
				// the frame sprites alone.
				active_index = 0;
				wait_index = 1;
				
				//操作状態のアニメに変更
				SetBlinkImage( m_LifeBlink[wait_index], false );
				SetBlinkImage( m_LifeBlink[active_index], false );

				return -1;
			}
			return active_index;
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// プレイヤーの変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void ChangePlayer( bool is_anim = true )
		{
			// Index 0 selects the blue frame and telop background, and 1 the red ones. The
			// animated path also hides the phase text, which PhaseChange shows again.
			int active_index = ChangePlayerView();
			if( active_index == -1 ) return;

			m_PhaseChangeImage.enabled = true;

			bool player_change = active_index == 0 ? true : false;
			if( is_anim )
			{
				m_PhaseText.SetActive( false );

				m_PhaseChangeImage.sprite = BattleResource.Instance.GetSprite(player_change ? SPRITE_NAME.Obj_FrameBLUE : SPRITE_NAME.Obj_FrameRED);
				m_TelopImage.sprite = BattleResource.Instance.GetSprite(player_change ? SPRITE_NAME.Obj_BLUE01 : SPRITE_NAME.Obj_RED01);
			}
			else 
			{
				m_PhaseChangeImage.sprite = BattleResource.Instance.GetSprite(player_change ? SPRITE_NAME.Obj_FrameBLUE : SPRITE_NAME.Obj_FrameRED);
				m_TelopImage.sprite = BattleResource.Instance.GetSprite(player_change ? SPRITE_NAME.Obj_BLUE01 : SPRITE_NAME.Obj_RED01);
			}
		}

		/// <summary>
		/// Sets the life blinks directly from the two given sides, without consulting StateInfo.
		/// Passing the same side twice leaves its blink pulsing, because the enable call comes
		/// last.
		/// </summary>
		public void ChangeActivePlayer( Defines.PLAYER active_player_type, Defines.PLAYER wait_player_type )
		{
			//操作状態のアニメに変更
			SetBlinkImage( m_LifeBlink[(int)wait_player_type], false );
			SetBlinkImage( m_LifeBlink[(int)active_player_type], true );
		}

		////////////////////////////////////////////////////////////////////////
		//フェード演出系
		////////////////////////////////////////////////////////////////////////
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// フェードパネルの表示状態を設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetBattleFadeActive( bool active )
		{
			m_FadePanelBattle.gameObject.SetActive(active);
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// フェードパネルを表示状態チェック
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public bool IsBattleFadeActive()
		{
			return m_FadePanelBattle.gameObject.activeSelf;
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// フェードパネルの透明度を設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetBattleFadeAlpha( float alpha )
		{
			// Only the alpha is replaced. The panel's RGB stays as it was set, e.g. by
			// SetFadeColor.
			Color color = m_FadePanelBattle.color;
			color.a = alpha;
			m_FadePanelBattle.color = color;
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// フェードパネルの表示状態を設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetFadeActive( bool active )
		{
			m_FadePanelCommon.gameObject.SetActive(active);
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// フェードパネルを表示状態チェック
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public bool IsFadeActive()
		{
			return m_FadePanelCommon.gameObject.activeSelf;
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// フェードパネルの透明度を設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetFadeAlpha( float alpha )
		{
			Color color = m_FadePanelCommon.color;
			color.a = alpha;
			m_FadePanelCommon.color = color;
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// フェードパネルのColorを設定
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetFadeColor( Color color )
		{
			m_FadePanelCommon.color = color;
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// フェードイン
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void FadeIn( float time = 0.4f )
		{
			// Activates the common panel, starts it transparent and tweens its alpha up to
			// Defines.FADE_ALPHA. There is no completion callback, and the tween sits on the panel
			// object.
			SetFadeActive(true);
			
			SetFadeAlpha( 0.0f );
			
			LeanTween.value( m_FadePanelCommon.gameObject, 0.0f, Defines.FADE_ALPHA, time ).setOnUpdate( SetFadeAlpha );
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// フェードアウト
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void FadeOut( System.Action comp_func = null, float delay = 0.0f )
		{
			// Fades from the current alpha to 0 in 0.2 seconds, so it also works part-way through
			// a FadeIn. It then runs comp_func and only afterwards deactivates the panel, so
			// comp_func still sees the panel active.
			var ltDescr = LeanTween.value( m_FadePanelCommon.gameObject, m_FadePanelCommon.color.a, 0.0f, 0.2f ).setOnUpdate( SetFadeAlpha ).setOnComplete( () => {
				if( comp_func != null ) {
					comp_func();
				}

				SetFadeActive(false);
			});
			// The default delay of 0 is applied. Only a negative delay skips setDelay.
			if( delay >= 0.0f ) {
				ltDescr.setDelay( delay );
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// ２択ウィンドウの位置変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetConfirmWindowPos( float pos_y )
		{
			// The position is local to the dialog's parent. Closing the window resets it to
			// Defines.CONFRIM_WIN_UP_Y, so a custom position lasts for one showing.
			m_ConfirmDialog.transform.localPosition = new Vector3(0.0f,pos_y,0.0f);
		}

		/// <summary>
		/// Moves only the blue button's y, keeping its x and z.
		/// </summary>
		public void SetConfirmButtonBluePos( float pos_y )
		{
			m_ConfirmButtonBlue.transform.localPosition = new Vector3(m_ConfirmButtonBlue.transform.localPosition.x,pos_y,m_ConfirmButtonBlue.transform.localPosition.z);
		}

		/// <summary>
		/// Moves only the red button's y, keeping its x and z.
		/// </summary>
		public void SetConfirmButtonRedPos( float pos_y )
		{
			m_ConfirmButtonRed.transform.localPosition = new Vector3(m_ConfirmButtonRed.transform.localPosition.x,pos_y,m_ConfirmButtonRed.transform.localPosition.z);
		}

		/// <summary>
		/// The text goes to the dialog's CanvasTextWindow. This does not open the dialog.
		/// </summary>
		public void SetConfirmText( string text )
		{
			m_ConfirmText.SetText( text );
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// ２択ウィンドウの表示切替
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetConfirmWindowActive( bool active, System.Action comp_func = null )
		{
			// The window grows and shrinks along y only, starting from a flat (1, 0, 1) scale.
			// comp_func runs when the grow finishes, or after a close has hidden the window and
			// reset its position.
			if( active )
			{
				m_ConfirmDialog.SetActive(true);
				
				//大きさをゼロに
				m_ConfirmDialog.transform.localScale = new Vector3(1.0f,0.0f,1.0f);
				
				// Passing false cancels earlier tweens without firing their completions. An
				// interrupted close therefore neither hides the reopened window nor runs its
				// callback.
				LeanTween.cancel(m_ConfirmDialog.gameObject,false);
				
				//拡大表示
				LeanTween.scale( m_ConfirmDialog.gameObject, new Vector3( 1.0f, 1.0f, 1.0f ), Defines.UI_OPEN_TIME ).setEase( LeanTweenType.easeOutExpo  )
				.setOnComplete( ()=> {
				               if(comp_func != null){ comp_func(); }
				});
			}
			else
			{
				m_ConfirmDialog.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				
				LeanTween.cancel(m_ConfirmDialog.gameObject,false);
				
				//縮小非表示
				LeanTween.scale( m_ConfirmDialog.gameObject, new Vector3( 1.0f, 0.0f, 1.0f ), Defines.UI_CLOSE_TIME ).setEase( LeanTweenType.easeOutExpo  )
				.setOnComplete( ()=> {
					m_ConfirmDialog.SetActive(false);
					SetConfirmWindowPos(Defines.CONFRIM_WIN_UP_Y);//位置初期化

					if(comp_func != null){ comp_func(); }
				});
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// ２択ボタンの表示切替
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetConfirmButtonActive( bool active )
		{
			if( active )
			{
				m_ConfirmButtonBlue.SetActive(true);
				m_ConfirmButtonRed.SetActive(true);

				//大きさをゼロに
				m_ConfirmButtonBlue.transform.localScale = new Vector3(0.0f,0.0f,0.0f);
				m_ConfirmButtonRed.transform.localScale = new Vector3(0.0f,0.0f,0.0f);

				LeanTween.cancel(m_ConfirmButtonBlue.gameObject);
				LeanTween.cancel(m_ConfirmButtonRed.gameObject);

				//拡大表示
				LeanTween.scale( m_ConfirmButtonBlue.gameObject, new Vector3( 1.0f, 1.0f, 1.0f ), Defines.UI_OPEN_TIME ).setEase( LeanTweenType.easeOutExpo  )
					.setOnComplete( ()=> { m_BlueEvent.SetEnable(true); } );
				LeanTween.scale( m_ConfirmButtonRed.gameObject, new Vector3( 1.0f, 1.0f, 1.0f ), Defines.UI_OPEN_TIME ).setEase( LeanTweenType.easeOutExpo  )
					.setOnComplete( ()=> { m_RedEvent.SetEnable(true); } );
			}
			else
			{
				m_ConfirmButtonBlue.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				m_ConfirmButtonRed.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				
				LeanTween.cancel(m_ConfirmButtonBlue.gameObject);
				LeanTween.cancel(m_ConfirmButtonRed.gameObject);

				// Each button's input is cut before its shrink starts, and each button is
				// deactivated only when its own shrink completes.
				m_BlueEvent.SetEnable(false);

				//縮小非表示
				LeanTween.scale( m_ConfirmButtonBlue.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), Defines.UI_CLOSE_TIME ).setEase( LeanTweenType.easeOutExpo  )
					.setOnComplete( ()=> { m_ConfirmButtonBlue.SetActive(false); } );
				
				m_RedEvent.SetEnable(false);

				//縮小非表示
				LeanTween.scale( m_ConfirmButtonRed.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), Defines.UI_CLOSE_TIME ).setEase( LeanTweenType.easeOutExpo  )
					.setOnComplete( ()=> { m_ConfirmButtonRed.SetActive(false); } );
			}
		}

		public bool GetConfirmButtonActive()
		{
			// Stays true while a close is shrinking the buttons, because they are deactivated only
			// when the shrink completes.
			return m_ConfirmButtonBlue.activeSelf || m_ConfirmButtonRed.activeSelf;
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Sボタンの表示切替
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetSelectButtonActive( bool active, string left_str = "はい", string right_str = "いいえ" )
		{
			// Labels are written only on open. The defaults apply whenever a caller omits them, so
			// a previous custom pair is not kept.
			if( active )
			{
				m_SelectButtonL.SetActive(true);
				m_SelectButtonR.SetActive(true);

				//大きさをゼロに
				m_SelectButtonL.transform.localScale = new Vector3(0.0f,0.0f,0.0f);
				m_SelectButtonR.transform.localScale = new Vector3(0.0f,0.0f,0.0f);

				m_SelectLText.text = left_str;
				m_SelectRText.text = right_str;

				LeanTween.cancel(m_SelectButtonL.gameObject);
				LeanTween.cancel(m_SelectButtonR.gameObject);

				//拡大表示
				LeanTween.scale( m_SelectButtonL.gameObject, new Vector3( 1.0f, 1.0f, 1.0f ), Defines.UI_OPEN_TIME ).setEase( LeanTweenType.easeOutExpo  )
					.setOnComplete( ()=> { m_SelectLEvent.SetEnable(true); } );
				LeanTween.scale( m_SelectButtonR.gameObject, new Vector3( 1.0f, 1.0f, 1.0f ), Defines.UI_OPEN_TIME ).setEase( LeanTweenType.easeOutExpo  )
					.setOnComplete( ()=> { m_SelectREvent.SetEnable(true); } );
			}
			else
			{
				m_SelectButtonL.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				m_SelectButtonR.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				
				LeanTween.cancel(m_SelectButtonL.gameObject);
				LeanTween.cancel(m_SelectButtonR.gameObject);

				m_SelectLEvent.SetEnable(false);

				//縮小非表示
				LeanTween.scale( m_SelectButtonL.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), Defines.UI_CLOSE_TIME ).setEase( LeanTweenType.easeOutExpo  )
					.setOnComplete( ()=> { m_SelectButtonL.SetActive(false); } );

				m_SelectREvent.SetEnable(false);

				//縮小非表示
				LeanTween.scale( m_SelectButtonR.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), Defines.UI_CLOSE_TIME ).setEase( LeanTweenType.easeOutExpo  )
					.setOnComplete( ()=> { m_SelectButtonR.SetActive(false); } );
			}
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// リーダーチェックボタンの表示切替
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetLeaderCheckButtonActive( bool active )
		{
			// Only visibility is animated here, and clicks are switched separately through
			// SetLeaderCheckButtonEnable. The grow targets m_LeaderCheckEvent's object, which Init
			// took from this same button, so it is the object just cancelled and reset.
			if( active )
			{
				m_LeaderCheckButton.SetActive(true);
				
				LeanTween.cancel(m_LeaderCheckButton.gameObject);

				//大きさをゼロに
				m_LeaderCheckButton.transform.localScale = new Vector3(0.0f,0.0f,0.0f);

				//拡大表示
				LeanTween.scale( m_LeaderCheckEvent.gameObject, new Vector3( 1.0f, 1.0f, 1.0f ), Defines.UI_OPEN_TIME ).setEase( LeanTweenType.easeOutExpo  )
					.setOnComplete( ()=> { } );
			}
			else
			{
				LeanTween.cancel(m_LeaderCheckButton.gameObject);
				
				m_LeaderCheckButton.transform.localScale = new Vector3(1.0f,1.0f,1.0f);

				//縮小非表示
				LeanTween.scale( m_LeaderCheckButton.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), Defines.UI_CLOSE_TIME ).setEase( LeanTweenType.easeOutExpo  )
					.setOnComplete( ()=> { m_LeaderCheckButton.SetActive(false); } );
			}
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// リーダーチェックボタンの操作切替
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetLeaderCheckButtonEnable( bool enable )
		{
			m_LeaderCheckEvent.SetEnable(enable);
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// じゃんけんボタンの状態切り替え
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetOrderDecideButtonState( ORDERDECIDE state, System.Action comp_func = null, Defines.ORDER_DECIDE order_type = Defines.ORDER_DECIDE.NONE )
		{
			switch (state)
			{
			case ORDERDECIDE.START:
				{
					// The confirm dialog is activated but left squashed flat on y, with its tweens
					// cancelled. Drag flags are cleared so that Update may apply the pulse to the
					// hands.
					m_ConfirmDialog.SetActive(true);
					m_Rock.SetActive(true);
					m_Scissors.SetActive(true);
					m_Paper.SetActive(true);

					m_RockEvent.IsDrag = false;
					m_ScissorsEvent.IsDrag = false;
					m_PaperEvent.IsDrag = false;
					LeanTween.cancel(m_ConfirmDialog.gameObject);
					LeanTween.cancel(m_Rock.gameObject);
					LeanTween.cancel(m_Scissors.gameObject);
					LeanTween.cancel(m_Paper.gameObject);
					
					m_ConfirmDialog.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
					m_Rock.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					m_Scissors.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					m_Paper.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

					RectTransform rock_rt		= m_Rock.gameObject.GetComponent<RectTransform>();
					RectTransform scissors_rt	= m_Scissors.gameObject.GetComponent<RectTransform>();
					RectTransform paper_rt		= m_Paper.gameObject.GetComponent<RectTransform>();
					// Hands start one screen height below centre: rock centred, scissors 200 to
					// the right and paper 200 to the left. They rise with an overshoot over 0.5
					// seconds to rock (0, 60), scissors (180, -200) and paper (-180, -200).
					rock_rt.localPosition		= new Vector3( 0f, - Screen.height, m_Rock.transform.localPosition.z);
					scissors_rt.localPosition	= new Vector3( 200f, -Screen.height, m_Scissors.transform.localPosition.z);
					paper_rt.localPosition		= new Vector3( -200f, -Screen.height, m_Paper.transform.localPosition.z);

					LeanTween.move(rock_rt		, new Vector3( 0f, 60f, 0f)		, 0.5f).setEase( LeanTweenType.easeOutBack );
					LeanTween.move(scissors_rt	, new Vector3( 180f, -200f, 0f)	, 0.5f).setEase( LeanTweenType.easeOutBack );
					// Only paper's move has a completion. It calls comp_func, grows the arrows
					// across from zero width to 0.75 in 0.2 seconds, and starts the endless 1.0 to
					// 1.1 pulse.
					LeanTween.move(paper_rt		, new Vector3( -180f, -200f, 0f), 0.5f).setEase( LeanTweenType.easeOutBack ).setOnComplete(()=>
					{
						if (comp_func != null)
						{
							comp_func();
						}

						for( int i = 0; i < m_Arrow.Length; i++ )
						{
							m_Arrow[i].SetActive(true);
							m_Arrow[i].transform.localScale = new Vector3(0.0f, 0.75f, 1.0f);
							LeanTween.scale( m_Arrow[i].gameObject, new Vector3( 0.75f, 0.75f, 1.0f ), 0.2f ).setEase( LeanTweenType.easeOutExpo  );
						}

						// The ping-pong tween is attached to this component's object, so
						// cancelling tweens on the hands does not stop it. It keeps writing
						// m_OrderDecideScale, which Update applies to idle hands.
						LeanTween.value(gameObject, 1.0f, 1.1f, 0.5f).setLoopPingPong(-1).setOnUpdate((float val)=>
						{
							m_OrderDecideScale = val;
						});
					});
					break;
				}

			case ORDERDECIDE.DECIDE:
				{
					// Any move still running on the hands is cancelled. The losing hands shrink to
					// nothing in 0.1 seconds and are hidden. The chosen hand waits 0.1 seconds,
					// slides to (0, -180) over 0.6 seconds, and calls comp_func on arrival.
					LeanTween.cancel(m_Rock.gameObject);
					LeanTween.cancel(m_Scissors.gameObject);
					LeanTween.cancel(m_Paper.gameObject);
					RectTransform rock_rt		= m_Rock.gameObject.GetComponent<RectTransform>();
					RectTransform scissors_rt	= m_Scissors.gameObject.GetComponent<RectTransform>();
					RectTransform paper_rt		= m_Paper.gameObject.GetComponent<RectTransform>();
					
					for( int i = 0; i < m_Arrow.Length; i++ )
					{
						// The arrow index is passed as the completion parameter, so each callback
						// hides its own arrow after squashing it flat in 0.1 seconds.
						LeanTween.scale( m_Arrow[i].gameObject, new Vector3( 0.75f, 0.0f, 1.0f ), 0.1f ).setOnCompleteParam(i).setOnComplete(( object index )=>
						                                                                                                                 {
							m_Arrow[(int)index].SetActive(false);
						}
						                                                                                               );
					}

					//決定した以外は縮小消滅
					if( order_type != Defines.ORDER_DECIDE.ROCK )
					{
						LeanTween.scale(rock_rt, new Vector3(0.0f, 0.0f, 0.0f), 0.1f).setEase( LeanTweenType.easeOutQuart ).setOnComplete(()=>{
							m_Rock.SetActive(false);
						});
					}
					if (order_type != Defines.ORDER_DECIDE.SCISSORS)
					{
						LeanTween.scale(scissors_rt, new Vector3(0.0f, 0.0f, 0.0f), 0.1f).setEase( LeanTweenType.easeOutQuart ).setOnComplete(()=>
						{
							m_Scissors.SetActive(false);
						});
					}
					if (order_type != Defines.ORDER_DECIDE.PAPER)
					{
						LeanTween.scale(paper_rt, new Vector3(0.0f, 0.0f, 0.0f), 0.1f).setEase( LeanTweenType.easeOutQuart ).setOnComplete(()=>
						{
							m_Paper.SetActive(false);
						});
					}

					// With order_type NONE every hand shrinks away and no case here matches, so
					// comp_func is not called.
					switch(order_type)
					{
					case Defines.ORDER_DECIDE.ROCK:
						LeanTween.move (rock_rt, new Vector3( 0f, -180f, 0f), 0.6f).setEase( LeanTweenType.easeOutExpo ).setDelay(0.1f).setOnComplete(()=>
						                                                                                                                                                      {
							if (comp_func != null)
							{
								comp_func();
							}
						});
						break;
					case Defines.ORDER_DECIDE.SCISSORS:
						LeanTween.move (scissors_rt, new Vector3( 0f, -180f, 0f), 0.6f).setEase( LeanTweenType.easeOutExpo ).setDelay(0.1f).setOnComplete(()=>
						                                                                                                                                                              {
							if (comp_func != null)
							{
								comp_func();
							}
						});
						break;
					case Defines.ORDER_DECIDE.PAPER:
						LeanTween.move (paper_rt, new Vector3( 0f, -180f, 0f), 0.6f).setEase( LeanTweenType.easeOutExpo ).setDelay(0.1f).setOnComplete(()=>
						                                                                                                                                                        {
							if (comp_func != null)
							{
								comp_func();
							}
						});
						break;
					}

					break;
				}

			case ORDERDECIDE.DRAW:
			case ORDERDECIDE.WIN:
			case ORDERDECIDE.LOSE:
				{
					// Takes the first active hand in rock, scissors, paper order, which after
					// DECIDE is the chosen one. If no hand is active, select_object stays null and
					// GetComponent throws a NullReferenceException.
					GameObject select_object = null;
					if (m_Rock.activeSelf)		select_object = m_Rock;
					else if (m_Scissors.activeSelf)	select_object = m_Scissors;
					else if (m_Paper.activeSelf)	select_object = m_Paper;

					RectTransform rt = select_object.GetComponent<RectTransform>();
					LeanTween.cancel(select_object.gameObject);
					// WIN holds the hand for 0.5 seconds before it leaves, while DRAW and LOSE
					// send it at once. The hand drops to one screen height below centre in 0.6
					// seconds, is then hidden, and comp_func runs.
					float delay = state == ORDERDECIDE.WIN ? 0.5f : 0.0f;
					LeanTween.move( rt, new Vector3(0f, - Screen.height, 0f), 0.6f ).setDelay( delay ).setEase( LeanTweenType.easeOutBack ).setOnComplete(()=>
					{
						select_object.SetActive(false);
						if (comp_func != null)
						{
							comp_func();
						}
					});
					break;
				}

			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// じゃんけんボタンの操作切り替え
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetOrderDecideButtonEnable( bool enable )
		{
			// Sets both the OrderDecideButton's own enable flag and its interactable property, so
			// each hand is switched in both places at once.
			m_RockEvent.SetEnable( enable );
			m_ScissorsEvent.SetEnable( enable );
			m_PaperEvent.SetEnable( enable );

			m_RockEvent.interactable = enable;
			m_ScissorsEvent.interactable = enable;
			m_PaperEvent.interactable = enable;
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// 相手のじゃんけん表示の状態切り替え
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetOrderDecideEnemyState( ORDERDECIDE state, System.Action comp_func = null, Defines.ORDER_DECIDE order_type = Defines.ORDER_DECIDE.NONE )
		{
			switch (state)
			{
			case ORDERDECIDE.DECIDE:
				{
					// order_type picks which enemy hand to show. NONE leaves select_object null,
					// and the GetComponent call then throws a NullReferenceException.
					GameObject select_object = null;
					switch(order_type)
					{
					case Defines.ORDER_DECIDE.ROCK:		select_object = m_E_Rock;		break;
					case Defines.ORDER_DECIDE.SCISSORS:	select_object = m_E_Scissors;	break;
					case Defines.ORDER_DECIDE.PAPER:	select_object = m_E_Paper;		break;
					}
					RectTransform rt = select_object.GetComponent<RectTransform>();

					select_object.SetActive(true);
					LeanTween.cancel(select_object.gameObject);
					// The enemy hand starts one screen height above, keeping its x, and turned 180
					// degrees about y. It drops to (0, 130) in 0.6 seconds while its rotation is
					// tweened to 0 over 0.8 seconds, and comp_func waits for the longer rotation.
					rt.localPosition = new Vector3(select_object.transform.localPosition.x, Screen.height, select_object.transform.localPosition.z);
					rt.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));

					LeanTween.move(rt	, new Vector3( 0f, 130f, 0f), 0.6f).setEase( LeanTweenType.easeOutBack );
					LeanTween.rotate(rt	, 0f, 0.8f).setEase(LeanTweenType.easeOutExpo).setOnComplete(()=>
					{
						if( comp_func != null )
						{
							comp_func();
						}
					});
					break;
				}

			case ORDERDECIDE.DRAW:
			case ORDERDECIDE.WIN:
			case ORDERDECIDE.LOSE:
				{
					// Mirrors the player case, but takes the first active enemy hand and sends it
					// up one screen height instead of down.
					GameObject select_object = null;
					if (m_E_Rock.activeSelf)		select_object = m_E_Rock;
					else if (m_E_Scissors.activeSelf)	select_object = m_E_Scissors;
					else if (m_E_Paper.activeSelf)	select_object = m_E_Paper;
					
					RectTransform rt = select_object.GetComponent<RectTransform>();
					LeanTween.cancel(select_object.gameObject);
					float delay = state == ORDERDECIDE.WIN ? 0.5f : 0.0f;
					LeanTween.move( rt, new Vector3(0f,  Screen.height, 0f), 0.6f ).setEase( LeanTweenType.easeOutBack ).setDelay( delay ).setOnComplete(()=>
					{
						select_object.SetActive(false);
						if( comp_func != null )
						{
							comp_func();
						}
					});
					break;
				}
			}
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// NEXTボタンの状態を変更
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public void SetNextButtonType( NEXT_TYPE type, bool force_update = false )
		{
			// Repeated calls with the current type are ignored unless forced, so a redundant call
			// does not restart the blink.
			if( type == m_NextType && !force_update ) return;
			
			// 無効状態: ボタンをタップできない状態
			if( type == NEXT_TYPE.INVALID )
			{
				// INVALID greys the image and both labels but leaves their active flags alone, so
				// the label shown before stays visible, greyed.
				m_NextImage.color = new Color( 0.5f, 0.5f, 0.5f, 1.0f );
				for( int i = 0; i < (int)NEXT_TYPE.NUM; i++ ) {
					m_NextTextObject[i].GetComponent<Image>().color = m_NextImage.color;
				}
				SetBlinkImage( m_NextBlink, false );
			}
			else
			{
				// タップできる状態
				m_NextImage.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
				for( int i = 0; i < (int)NEXT_TYPE.NUM; i++ ) {
					// Exactly one label is active: the slot equal to the type's value. For
					// example, DECIDE shows slot 1 and hides slot 0.
					m_NextTextObject[i].SetActive(i == (int)type);
					m_NextTextObject[i].GetComponent<Image>().color = m_NextImage.color;
				}
				SetBlinkImage( m_NextBlink, true );
			}
			
			// NEXTボタンのイベント状態変更
			m_NextEvent.SetEnable( type != NEXT_TYPE.INVALID );
			
			// Typeの管理
			m_NextType = type;
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// NEXTボタンの状態を取得
		/// ignore_invalidをtrueにすると表示中のボタンの状態を返す
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public NEXT_TYPE GetNextButtonType( bool ignore_invalid=false )
		{
			// With ignore_invalid, the visible label decides, so this still answers NEXT or DECIDE
			// while the stored type is INVALID, and NEXT's label is checked first. Without the
			// flag, or if neither label is active, the stored type is returned.
			if( ignore_invalid ) {
				if( m_NextTextObject[(int)NEXT_TYPE.NEXT].activeSelf ) {
					return NEXT_TYPE.NEXT;
				}
				if( m_NextTextObject[(int)NEXT_TYPE.DECIDE].activeSelf ) {
					return NEXT_TYPE.DECIDE;
				}
			}
			return m_NextType;
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// NEXTボタンが有効化を取得
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public bool IsEnableNextButton()
		{
			return m_NextEvent.IsEnable();
		}

		////////////////////////////////////////////////////////////////////////
		//その他
		////////////////////////////////////////////////////////////////////////
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// プレイヤーのHPボタンのワールド座標を取得
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public Vector3 GetLifePos(Defines.PLAYER player_type)
		{
			// Converts the button's position through the UI camera's viewport into the battle
			// camera's world space. The depth passed is the negated local z of the battle camera,
			// so a local z of -10 gives a point 10 units in front of that camera.
			Vector3 view_pos = m_UICamera.WorldToViewportPoint(m_LifeButton[(int)player_type].transform.position);
			return m_BattleCamera.ViewportToWorldPoint(new Vector3(view_pos.x, view_pos.y, -m_BattleCamera.transform.localPosition.z));
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// プレイヤーのエナジーボタンのワールド座標を取得
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		public Vector3 GetEnergyPos(Defines.PLAYER player_type)
		{
			// Same conversion as GetLifePos, applied to the energy button.
			Vector3 view_pos = m_UICamera.WorldToViewportPoint(m_EnergyButton[(int)player_type].transform.position);
			return m_BattleCamera.ViewportToWorldPoint(new Vector3(view_pos.x, view_pos.y, -m_BattleCamera.transform.localPosition.z));
		}

		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// カットインテキストの開始
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		private void CutInTextStart(CanvasScrollText scroll_text, string text, Text sub_text, string sub, float time)
		{
			// Used for the phase banner. end_pos grows with text length: a 5-character text gives
			// 300, which is used both as the centre-wait timing and as the starting offset (-300,
			// -7).
			int end_pos = text.Length * 60;

			// The state becomes IN at once and UPDATE only when the 0.05 second fade-in completes,
			// so CutInTextUpdate cannot end the banner before its text starts scrolling.
			m_CutInState = CUTIN_STATE.IN;

			scroll_text.gameObject.SetActive(true);
			scroll_text.SetText(string.Empty);
			scroll_text.SetLoopEnable(false);
			scroll_text.SetCenterWaitEnable(true);
			scroll_text.SetCenterWaitTiming(false,end_pos);
			scroll_text.SetTextOffset(new Vector2(-end_pos,-7.0f));
			scroll_text.SetScrollSpeed(175.0f,200.0f);
			scroll_text.SetCenterWaitTime(time);

			// The sub text is blanked during the fade-in and filled in together with the main
			// text.
			sub_text.text = string.Empty;


			LeanTween.alpha(scroll_text.gameObject,1.0f,0.05f).setEase(LeanTweenType.easeOutExpo).setOnComplete(()=>
			                {
				//テキストを流す
				scroll_text.SetText(text);
				sub_text.text = sub;
				scroll_text.Play(true);

				m_CutInState = CUTIN_STATE.UPDATE;
			});
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// サブテキスト付きカットインテキストの開始
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		private void PhaseCutInTextStart(CanvasScrollText scroll_text, string text, string sub, float time)
		{
			// Used for the skill banner. The scroll setup matches CutInTextStart except that only
			// the x offset is set, and the sub text goes through HyphenationJpn so the background
			// can be sized to fit it.
			int end_pos = text.Length * 60;

			m_CutInState = CUTIN_STATE.IN;

			scroll_text.gameObject.SetActive(true);
			scroll_text.SetText(string.Empty);
			scroll_text.SetLoopEnable(false);
			scroll_text.SetCenterWaitEnable(true);
			scroll_text.SetCenterWaitTiming(false,end_pos);
			scroll_text.SetTextOffsetX(-end_pos);
			scroll_text.SetScrollSpeed(175.0f,200.0f);
			scroll_text.SetCenterWaitTime(time);

			// The sub text is written briefly so the window can fit its text rect and background
			// height to it, then blanked until the fade-in completes.
			m_TextHyphenationJpn.SetText(sub);
			m_CutInSubText.UpdateTextRectFit();
			m_CutInSubText.UpdateTextBgRectFitHeight();
			m_CutInSubText.UpdateRectSizeHeight();

			// Both sub objects sit half the fitted background height plus CUTIN_HEIGHT below the
			// banner. A background 100 high gives y = -(50 + 32.5) = -82.5.
			float height = m_CutInSubText.m_BgRect.sizeDelta.y * 0.5f + CUTIN_HEIGHT;
			m_CutInSubObject.transform.localPosition = new Vector3(0.0f,-height,0.0f);
			m_CutInSubBgObject.transform.localPosition = new Vector3(0.0f,-height,0.0f);

			m_TextHyphenationJpn.SetText(string.Empty);

			LeanTween.alpha(scroll_text.gameObject,1.0f,0.05f).setEase(LeanTweenType.easeOutExpo).setOnComplete(()=>
                {
				//テキストを流す
				scroll_text.SetText(text);
				// Text of 27 or more characters uses size 28 instead of 35, so a 30-character text
				// gets 28.
				scroll_text.SetTextSize(text.Length >= 27 ? 28 : 35);
				m_TextHyphenationJpn.SetText(sub);
				scroll_text.Play(true);

				m_CutInState = CUTIN_STATE.UPDATE;
			});
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// カットインテキストの更新
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		private void CutInTextUpdate(CanvasScrollText scroll_text)
		{
			// Update calls this every frame for the active banner, but the block acts once. The
			// first frame in UPDATE with the scroll finished moves the state to OUT, so later
			// frames skip the block until a new banner starts.
			if(m_CutInState == CUTIN_STATE.UPDATE && scroll_text.IsScrollFinish())
			{
				m_CutInState = CUTIN_STATE.OUT;

				// Only sprites still playing get the closing frames 20 to 29, played once. The
				// fade-out completion then hides every cut-in sprite in both sets.
				for( int i = 0; i < m_PhaseCutInAnim.Length; i++ )
				{
					if( m_PhaseCutInAnim[i].IsAnimPlaying() ) m_PhaseCutInAnim[i].Play(20,29,false);
				}
				for( int i = 0; i < m_SkillCutInAnim.Length; i++ )
				{
					if( m_SkillCutInAnim[i].IsAnimPlaying() ) m_SkillCutInAnim[i].Play(20,29,false);
				}

				//SubBG
				if( m_PhaseCutInSubImage.gameObject.activeSelf )
				{
					m_PhaseCutInSubImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
					
					LeanTween.alpha( m_PhaseCutInSubImage.gameObject.GetComponent<RectTransform>(), 0.0f, 0.05f ).setEase(LeanTweenType.linear)
					.setOnComplete(()=>m_PhaseCutInSubImage.gameObject.SetActive(false));
				}
				//フェードアウト
				if( m_CutInSubImage.gameObject.activeSelf )
				{
					m_CutInSubImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
					
					LeanTween.alpha( m_CutInSubImage.gameObject.GetComponent<RectTransform>(), 0.0f, 0.05f ).setEase(LeanTweenType.linear)
					.setOnComplete(()=>m_CutInSubImage.gameObject.SetActive(false));
				}
				
				//フェードアウト
				LeanTween.alpha( scroll_text.gameObject, 0.0f, 0.05f ).setEase(LeanTweenType.easeOutExpo)
				.setOnComplete(()=>
                {
					for( int i = 0; i < m_PhaseCutInAnim.Length; i++ ) m_PhaseCutInAnim[i].SetRenderEnable(false,false);
					for( int i = 0; i < m_SkillCutInAnim.Length; i++ ) m_SkillCutInAnim[i].SetRenderEnable(false,false);

					scroll_text.gameObject.SetActive(false);

					// END is set only after the scroll text has faded out and been deactivated,
					// which is the moment IsCutInTextFinish waits for.
					m_CutInState = CUTIN_STATE.END;
				});
			}
		}
		
		/// ////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// 点滅画像切り替え
		/// </summary>
		////////////////////////////////////////////////////////////////////////
		private void SetBlinkImage( Image image, bool enable )
		{
			// Cancelling first removes any pulse already running on the image, so enabling twice
			// restarts the pulse from transparent instead of stacking two loops.
			LeanTween.cancel(image.gameObject);
			
			if( enable )
			{
				image.gameObject.SetActive(true);
				
				image.color = new Color( 1f, 1f, 1f, 0f );
				// Pulses the alpha between 0 and 0.8, taking 0.6 seconds per leg, and loops until
				// the next call cancels it.
				LeanTween.alpha( image.GetComponent<RectTransform>(), 0.8f, 0.6f ).setLoopPingPong(-1);
			}
			else
			{
				// Disabling hides the image and leaves it transparent, ready for the next enable.
				image.gameObject.SetActive(false);
				
				image.color = new Color( 1f, 1f, 1f, 0f );
			}
		}
	}
}
