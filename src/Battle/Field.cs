/*
 * Builds and runs one card battle board. The constructor stores the instance in a static slot,
 * players are added by ID, InitUI spawns the canvases, dialogs and button callbacks, and Init
 * builds the state record, card objects, board areas, effects and one handler object per battle
 * phase. Update is then called once per frame and drives a small sub-state machine (cut-in, init,
 * update, timeout, end) around whichever phase handler StateInfo.Phase selects, returning a
 * non-NONE END_STATE once a phase hands back PREPARE as its next phase. Button callbacks forward
 * clicks to the current phase handler, except Next, which only raises a flag that Update consumes
 * and clears each frame. The remaining public methods tween and place counters, power texts and a
 * dimming plate, and UpdateLayout rescales effects and the camera field of view to the screen
 * shape.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace Battle
{
	/// <summary>
	/// Other code reaches the battle board through Field.Instance, as PowerParamUpdateTween itself
	/// does, so only the most recently constructed Field is visible that way.
	/// </summary>
	public class Field
	{
		/// <summary>
		/// Result of GetOrderType; UNKNOWN is returned until Init has produced a StateInfo that
		/// carries an order array.
		/// </summary>
		public enum ORDER_TYPE
		{
			UNKNOWN = 0,
			PLAY_FIRST,
			DRAW_FIRST
		}

		/// <summary>
		/// Value Update returns each frame: NONE while the battle continues, otherwise chosen in
		/// the END sub-state when a phase reports PREPARE as the next phase.
		/// </summary>
		public enum END_STATE
		{
			NONE = 0,
			RESULT,
			TUTORIAL,
			TOURNAMENT,
			ERROR,
			TUTORIAL_CLEAR,
			TUTORIAL_NEXT,
		}
		/// <summary>
		/// Sub-state that Update steps through for the current phase: CUT_IN waits for the turn
		/// animation and starts the caption, INIT waits for the caption and runs BaseInit, UPDATE
		/// runs BaseUpdate each frame, END closes the phase and picks the next one, TIMEOUT forces
		/// JUDGE.
		/// </summary>
		private enum PHASE_STATE
		{
			CUT_IN = 0,
			INIT,
			UPDATE,
			TIMEOUT,
			END
		};

		/// <summary>
		/// Read in the TIMEOUT sub-state: SELF awards the win to the ENEMY_1 list entry, NONSELF to
		/// the PLAYER entry, and NONE leaves WinPlayerID unchanged.
		/// </summary>
		public enum TIMEOUT_TYPE
		{
			NONE = 0,
			SELF,
			NONSELF
		}

		/// <summary>
		/// Initial capacity for m_CardList in Init; it only pre-sizes the list, which still grows
		/// past 85 if more cards are added.
		/// </summary>
		private const int MAX_CARD_OBJECT = 85;
		/// <summary>
		/// Base vertical field of view in degrees for UpdateLayout; the computed view never drops
		/// below it.
		/// </summary>
		private const float DEFAULT_FOV = 50.0f;
		/// <summary>
		/// Divisor in UpdateLayout: a camera aspect of 50 × 0.0355 = 1.775 (about 16:9) leaves the
		/// view at DEFAULT_FOV, and narrower aspects widen it.
		/// </summary>
		private const float ASPCET_RAITO = 0.0355f;
		private const int SELECT_NUM = 6;

		/// <summary>
		/// Base y scale of the front evolution effect; UpdateLayout sets y to this value or adds up
		/// to 0.06 to it.
		/// </summary>
		private const float SCALE_EVO_EFF_FRONT = 0.65f;
		private const float SCALE_EVO_EFF_FRONT_Y = 0.65f;

		/// <summary>
		/// Shared 0.65 scale, applied in CreateFieldObject to the cooperation back effect.
		/// </summary>
		private readonly Vector3 EvolEffectScale = new Vector3 ( SCALE_EVO_EFF_FRONT, SCALE_EVO_EFF_FRONT, SCALE_EVO_EFF_FRONT );
		// 協力アニメーションのスケーリング
		private readonly Vector3 CoopEffectScale = new Vector3 ( 0.55f, 0.55f, 0.55f );

		/// <summary>
		/// Set by every constructor call, so Instance returns the latest Field; nothing here clears
		/// it.
		/// </summary>
		private static Field s_instance = null;

		// 初期化終了フラグ
		private bool m_IsInitilized = false;
		/// <summary>
		/// Created in Init and null before that, so phase lookups and Update need Init to have run
		/// first, while GetNowTurn and GetOrderType tolerate null.
		/// </summary>
		private StateInfo m_StateInfo = null;
		// プレイヤー
		private List<Player> m_PlayerList = new List<Player> ();
		// 現在のフェイズ
		private Field.PHASE_STATE	m_PhaseState;
		// フェイズのインスタンスを格納している配列
		private PhaseBase[] m_PhaseArray = new PhaseBase[10];
		/// <summary>
		/// Main camera fetched in the constructor; shared with the scroll lists and the target
		/// arrow, and retuned by UpdateLayout.
		/// </summary>
		private Camera m_MainCamera = null;
		
		// カードのオブジェクトを格納しているリスト
		public List<Card> m_CardList = new List<Card> ();

		/// <summary>
		/// Selects the winner when Update reaches the TIMEOUT sub-state; it starts at NONE.
		/// </summary>
		private Field.TIMEOUT_TYPE m_TimeoutType = TIMEOUT_TYPE.NONE;
		private bool m_IsReconnect = false;
		private bool m_sendTimeoutPvp = false;

		// バトルシーンのインスタンス
		public BattleScene m_Parent = null;
		// フィールドのルート
		public GameObject m_Root = null;
		public GameObject m_BattleCanvas = null;
		// 各プレイヤーのルート
		public GameObject[] m_PlayerRoot = null;
		public bool m_IsPlayerRootChange = false;
		public GameObject m_HintFrameRoot = null;
		public GameObject m_HandRoot = null;
		/// <summary>
		/// Raised by OnNextClick and passed to the current phase's BaseUpdate; Update clears it at
		/// the end of every call, so a click counts for one frame only.
		/// </summary>
		public bool m_IsNextClick = false;
		public GameObject[] m_BattleArea = new GameObject[2];
		public GameObject[] m_HeroArea = new GameObject[2];
		public GameObject[] m_DropArea = new GameObject[2];
		// コンボエリア
		public GameObject[] m_ComboArea = new GameObject[2];
		public GameObject[] m_BattleAreaFrame = new GameObject[2];
		public MenuText[] m_BattleAreaFramePower = new MenuText[2];
		public FieldUI m_FieldUI = null;
		public Sprite2D m_FieldBG = null;
		// obsolete
		public GameObject m_OldBulletArea = null;
		public ColorPlate m_BlackBack = null;
		public Sprite2D m_ChoiceFrame = null;
		// 矢印のオブジェクト
		public TargetArrow m_TargetArrow = null;
		public KidanLauncher m_KidanLauncher = null;
		public KidanLauncher[] m_KidanLauncherK = new KidanLauncher[2];
		// パワー格納
		public MenuText[] m_PowerParam = new MenuText[2];
		public MenuText[] m_StrikeParam = new MenuText[2];
		public MenuText[] m_PowerParamLarge = new MenuText[2];
		/// <summary>
		/// Six selection frames laid out in a row by CreateFieldObject and left inactive.
		/// </summary>
		public Sprite2D[] m_SelectFrame = new Sprite2D[6];
		public ThinkingRoutineManager m_ThinkingRoutineManager = null;
		// ミッション情報
		public MissionData m_MissionData = null;
		public ScrollCardList m_ScrollCardList = null;
		public HandScrollList m_HandScrollList = null;

		/// <summary>
		/// Pool of 50 hint frames, all created inactive under m_HintFrameRoot; the pool size is
		/// fixed here.
		/// </summary>
		public Sprite2D[] m_HintFrame = new Sprite2D[50];
		public PhaseBase.CardListView m_CardListView = null;
		public PhaseBase.SelectCardListFlow	m_SelectCardListFlow = null;
		// 進化ムービーオブジェクト
		public MenuSprite m_EvolutionEffectFront = null;
		public MenuSprite m_EvolutionEffectBack = null;
		public MenuSprite m_SwipeAnim = null;
		private MenuSprite m_EvolutionAfterAnim = null;
		public MenuSprite m_UpgradeArrowAnim = null;
		// 合体ムービーオブジェクト
		public MenuSprite m_CooperationEffectFront = null;
		public MenuSprite m_CooperationEffectBack = null;
		public TransitionFade m_CooperationFade = null;

		public MenuText[] m_DeckNumber = new MenuText[2];
		public MenuText[] m_DropNumber = new MenuText[2];
		// Card Detail.
		public CanvasCardDetail m_CanvasCardDetail = null;
		// Energy Window
		public GameObject m_EnergyWindow = null;
		public Text m_EnergyText = null;
		public Text m_EnergyNumber = null;
		public Text m_EnergyTitleText = null;
		public CustomImage[] m_EnergyColor = new CustomImage[ Defines.COST_COLOR_MAX ];
		// TutorialDialog
		public TutorialDialog m_TutorialDialog = null;
		// TurnChangeAnim
		public MenuSprite m_TurnChangeAnim = null;
		// TargetAnim
		public MenuSprite m_TargetAnim = null;

		public GameObject m_ConfirmDialog = null;
		public CanvasTextWindow m_ConfirmText = null;

		// 切断し再接続アニメーション
		public MenuSprite m_ReConnectAnim = null;
		// 降参用
		public GiveupConfirm m_GiveupConfirm = null;
		// カットイン
		public MenuSprite m_CutInAnim = null;
		public Sprite m_CutInSprite = null;
		// 協力時のカットイン
		public Sprite[ , ] m_CooperationCutInSprite = new Sprite[ 2, 3 ];
		// バトルのUIのルート
		public GameObject m_BattleBoundsPanel = null;
		public Transform m_BattleBoundsPanelTrans = null;
		public RectTransform m_BattleBoundsPanelRectTrans = null;

		/// <summary>
		/// Registers the instance, creates FieldRoot under the scene object so all board objects
		/// follow the scene, and grabs the main camera; players, UI and phases come later through
		/// AddPlayer, InitUI and Init, in that order.
		/// </summary>
		public Field ( BattleScene scene, MissionData mission_data )
		{
			m_Parent = scene;
			s_instance = this;
			
			m_Root = new GameObject("FieldRoot");
			m_Root.transform.parent = m_Parent.gameObject.transform;

			m_MissionData = mission_data;
			m_MainCamera = CCameraControl.Instance.GetCamera("MainCamera");
		}

		// 初期化が終了しているかどうか
		public bool isInitilized
		{
			get{ return m_IsInitilized; }

		}
		// インスタンスを取得する
		public static Field Instance
		{
			get
			{
				// Logs when no Field has been built yet but still returns null, so callers must
				// not dereference the result before construction.
				if( s_instance == null )
				{
					Debug.LogError( "Field Instance Error" );
				}
				return s_instance;
			}
		}
		// 何巡目か取得する
		public int GetNowTurn()
		{
			// Turn counter from StateInfo, or 0 before Init.
			return ( ( m_StateInfo != null ) ? ( m_StateInfo.Turn ) : ( 0 ) );
		}
		// 現在のフェイズのインスタンス
		public PhaseBase GetNowPhaseInstance(){
			// Indexes the phase table by the numeric phase value; this throws before Init because
			// m_StateInfo is still null.
			return this.m_PhaseArray[(int)m_StateInfo.Phase];
		}
		// ステート情報を取得する
		public StateInfo GetStateInfo()
		{
			return m_StateInfo;
		}
		// タイムアウトの種類を取得する
		public TIMEOUT_TYPE GetTimeoutType()
		{
			return m_TimeoutType;
		}
		// 自分が先攻か後攻か
		public ORDER_TYPE GetOrderType()
		{
			// Both the state and its order array must exist; StateInfo.IsPlayFirst then decides
			// between the two known orders.
			if( ( m_StateInfo != null ) && ( m_StateInfo.OrderArray != null ) )
			{
				return ( m_StateInfo.IsPlayFirst() ) ? ( ORDER_TYPE.PLAY_FIRST ) : ( ORDER_TYPE.DRAW_FIRST );
			}
			return ORDER_TYPE.UNKNOWN;
		}
		
		// プレイヤーの情報をListに登録する
		public void AddPlayer( PlayerInfo info, Deck deck )
		{
			// Players are keyed by Info.ID; a second AddPlayer with an ID already present is
			// logged and ignored, so the first deck is kept.
			for( int i = 0; i < m_PlayerList.Count; i++ )
			{
				if( info.ID == m_PlayerList[i].Info.ID )
				{
					Debug.Log( "Exist Player !" );
					return;
				}
			}
			
			// なければ情報登録
			m_PlayerList.Add( new Player( info, deck, new AreaInfo() ) );
		}
		// リスト全体を返す
		public List<Player> GetPlayer()
		{
			return m_PlayerList;
		}
		// リストから指定したIDのプレイヤーを返す
		public Player GetPlayer( int id )
		{
			// Linear search by ID. It returns null when no player matches, so an ID taken from
			// StateInfo must have been registered through AddPlayer.
			for( int i = 0; i < m_PlayerList.Count; i++ )
			{
				if( m_PlayerList[i].Info.ID == id )
				{
					return m_PlayerList[i];
				}
			}
			return null;
		}
		// UIの初期化
		public void InitUI()
		{
			// Must run before Init: Init and CreateFieldObject use m_FieldUI and its bounds panel,
			// and UpdateLayout reads m_BattleBoundsPanelRectTrans set here.
			string	path;

			// UIのルート
			path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/UICanvasAnchored" );
			// The anchored UI canvas carries the FieldUI component taken below; it is parented
			// with worldPositionStays false so the prefab's layout is kept.
			GameObject root = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
			root.transform.SetParent( m_Parent.gameObject.transform, false );
			path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/BattleCanvas" );
			m_BattleCanvas = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
			m_BattleCanvas.transform.SetParent( m_Parent.gameObject.transform, false );
			// The battle canvas renders through TopCamera and is sized to the current screen
			// pixels, so every panel parented to it below inherits that size.
			m_BattleCanvas.GetComponent<Canvas>().worldCamera = CCameraControl.Instance.GetCamera("TopCamera").GetComponent<Camera>();
			m_BattleCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);

			m_FieldUI = root.GetComponent<FieldUI>();
			path = StringTable.Instance.GetBuiltInFilePath( "prefab/common/BoundsPanel" );
			m_BattleBoundsPanel = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
			m_BattleBoundsPanelTrans = m_BattleBoundsPanel.transform;
			// Detail view, confirm dialog and give-up confirm are parented to this bounds panel
			// rather than to the canvas directly.
			m_BattleBoundsPanelTrans.SetParent( m_BattleCanvas.transform, false );
			m_BattleBoundsPanelRectTrans = m_BattleBoundsPanel.GetComponent<RectTransform>();
			
			// FieldUI.Init runs before the button callbacks are attached further down.
			m_FieldUI.Init();
			// Card Detail.
			path = StringTable.Instance.GetBuiltInFilePath( "prefab/common/CanvasCardDetailPrefab" );
			GameObject detail = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
			detail.transform.SetParent( m_BattleBoundsPanelTrans, false );
			
			m_CanvasCardDetail = detail.GetComponent<CanvasCardDetail>();
			// Tapping the detail view closes it; it is also closed right away so the battle starts
			// with it hidden.
			m_CanvasCardDetail.SetOnClickProc( () =>
				{
					this.m_CanvasCardDetail.Close( null );
				} );
			m_CanvasCardDetail.Close( null );
			
			// Dialog
			path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/ConfirmDialog" );
			m_ConfirmDialog = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
			m_ConfirmDialog.transform.SetParent( m_BattleBoundsPanelTrans, false );
			m_ConfirmText = m_ConfirmDialog.GetComponent<CanvasTextWindow>();
			// The confirm dialog starts hidden; m_ConfirmText is its text window.
			m_ConfirmDialog.SetActive( false );
			
			// 降参
			path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/GiveupConfirmPrefab" );
			GameObject giveupConfirm = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
			giveupConfirm.transform.SetParent( m_BattleBoundsPanelTrans, false );
			m_GiveupConfirm = giveupConfirm.GetComponent<GiveupConfirm>();
			
			// チュートリアルダイアログ
			path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/TutorialDialog" );
			GameObject tutorial = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
			m_TutorialDialog = tutorial.GetComponent<TutorialDialog>();
			// The tutorial dialog is not parented to the battle canvas; it receives the configured
			// tutorial stage.
			m_TutorialDialog.Init( Setting.Instance.m_TutorialStage );
			
			// Applied after the children above were attached, so the Top layer reaches every
			// object placed under the battle canvas so far.
			UtilityFunc.SetLayerRecursively( m_BattleCanvas, LayerMask.NameToLayer("Top") );
			
			// Each button callback forwards to the current phase handler, except Next, which only
			// raises m_IsNextClick.
			m_FieldUI.SetEnergyCallBack( OnEnergyClick );
			m_FieldUI.SetLifeCallBack( OnLifeClick );
			
			// PvP以外なら
			if( Setting.Instance.m_IsPvp == false )
			{
				// Outside PvP the life button is disabled, though its callback is still registered
				// below.
				m_FieldUI.SetLifeEnable( false );
			}
			
			m_FieldUI.SetNextCallBack( OnNextClick );
			m_FieldUI.SetSkillCallBack( OnSkillClick );
			m_FieldUI.SetEvolutionCallBack( OnEvolutionClick );
			m_FieldUI.SetCooperationCallBack( OnCooperationClick );
		}
		// 初期化
		public void
		Init( int[] order_array )
		{
			// Marks initialisation first, then builds the state from the first two registered
			// players, so at least two AddPlayer calls must come before; order_array is handed to
			// StateInfo as the play order (see CalcPlayOrder).
			m_IsInitilized = true;
			m_StateInfo = new StateInfo( 0, m_PlayerList[0].Info.ID, m_PlayerList[1].Info.ID, order_array );
			m_FieldUI.SetStateInfo( m_StateInfo );
			
			// The thinking routine manager is attached to FieldRoot and shares the same StateInfo.
			m_ThinkingRoutineManager = m_Root.AddComponent<ThinkingRoutineManager>();
			m_ThinkingRoutineManager.Init( m_StateInfo );
			
			// Scripted tutorials register a routine for both sides with the tutorial flag set;
			// otherwise only the second player gets one, and only when it is an AI, with the
			// tutorial setting passed through.
			if( Setting.Instance.m_IsTutorial && !Setting.Instance.m_IsTutorialFreeBattle )
			{
				m_ThinkingRoutineManager.AddThinkingRoutine( m_PlayerList[0], m_PlayerList[1], true );
				m_ThinkingRoutineManager.AddThinkingRoutine( m_PlayerList[1], m_PlayerList[0], true );
			}
			else if( m_PlayerList[ 1 ].IsAI() == true )
			{
				m_ThinkingRoutineManager.AddThinkingRoutine( m_PlayerList[1], m_PlayerList[0], Setting.Instance.m_IsTutorial );
			}
			
			// fog material
			Material[] fog_mat_array = new Material[2];
			// Two translucent white materials, one per side; side i uses the sleeve sprite at
			// DEGITAL_ITEM.SLEEVE_PLAYER + i, so the second side's sleeve must be the enum value
			// right after the first.
			for ( int i = 0; i < 2; ++i )
			{
				fog_mat_array[i] = new Material( Shader.Find( "ICE/CardColor" ) );
				fog_mat_array[i].color = new Color(1f, 1f, 1f, 0.5f);
				Sprite sprite = SingletonMonoBehaviour<BattleResource>.Instance.GetDegitalItemSprite( ( DEGITAL_ITEM.SLEEVE_PLAYER + i ) );
				fog_mat_array[i].mainTexture = sprite.texture;
			}
			
			// Pre-sizes the card list. List order ends up as player 0's hero, that player's deck
			// cards, then the same for player 1.
			m_CardList.Capacity = MAX_CARD_OBJECT;
			
			// One root per player, offset by PLAYER_ROOT_X; board areas and counters are later
			// parented under these by index, so side index equals player list index.
			m_PlayerRoot = new GameObject[m_PlayerList.Count];
			
			for( int i = 0; i < m_PlayerList.Count; i++ )
			{
				m_PlayerRoot[i] = new GameObject( "Player_"+i );
				m_PlayerRoot[i].transform.parent = m_Root.transform;
				m_PlayerRoot[i].transform.localPosition = new Vector3( Defines.PLAYER_ROOT_X, 0f, 0f );
				
				// ヒーローカード
				CardInfo[] cardinfo = m_PlayerList[i].Deck.GetHero();
				string path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/HeroCard" );
				
				GameObject obj = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
				HeroCard card = obj.GetComponent<HeroCard>();
				
				// SetPosition is called after parenting, so the hero is placed relative to its
				// player root.
				card.SetHeroCard( cardinfo );
				card.transform.parent = m_PlayerRoot[i].transform;
				card.SetPosition();
				
				m_CardList.Add( card );
				
				// デッキのカード
				List<CardInfo> deckInfo = m_PlayerList[i].Deck.GetCard( CardInfo.POSITION.NONE );
				
				// Every deck card gets its side's material and is then moved onto the deck pile,
				// overriding SetPosition: the PLAYER side's pile sits right and low, any other
				// side's pile left and high.
				for( int j = 0; j < deckInfo.Count; j++ )
				{
					path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/Card" );
					
					GameObject deck_obj = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
					Card deck_card = deck_obj.GetComponent<Card>();
					
					deck_card.SetCard( deckInfo[j], fog_mat_array[i] );
					deck_card.transform.parent = m_PlayerRoot[i].transform;
					deck_card.SetPosition();
					
					if( deck_card.GetCardInfo().PlayerType == Defines.PLAYER.PLAYER )
					{
						deck_card.transform.localPosition = new Vector3( 810f, -5f, -60f );
					}
					else
					{
						deck_card.transform.localPosition = new Vector3( -800f, 110f, -10f );
					}
					
					m_CardList.Add( deck_card );
				}
			}
			
			// 手札のルートを作る。
			m_HandRoot = new GameObject("HandCardRoot");
			// Hand cards get their own root under FieldRoot, not under a player root.
			m_HandRoot.transform.parent = m_Root.transform;

			// 自分と敵のヒーローカードを設定。
			Player it_self = GetPlayer( m_StateInfo.PlayPlayerID );
			// Each side's HeroCard is the first hero entry of its deck; this must happen before
			// CreateFieldObject, which reads HeroCard to decide on the evolution and cooperation
			// effects.
			CardInfo[] me = it_self.Deck.GetHero();
			it_self.HeroCard = me[0];
			
			Player it_enemy = GetPlayer( m_StateInfo.EnemyPlayerID );
			CardInfo[] he = it_enemy.Deck.GetHero();
			it_enemy.HeroCard = he[0];

			// フィールド上のオブジェクトを作る。
			CreateFieldObject();

			// Builds ten phase handlers by walking the PHASE enum from PREPARE, so slot i holds
			// phase PREPARE + i. Lookups by (int)StateInfo.Phase match this only while PREPARE is
			// 0 and the ten values are consecutive, each with a case here, because SetInfo runs on
			// every slot.
			StateInfo.PHASE it_num = StateInfo.PHASE.PREPARE;
			
			for(int i=0;i< 10;i++){

				// フェイズごとのインスタンスを作成する。
				
				switch( it_num )
				{
				case StateInfo.PHASE.PREPARE:
					m_PhaseArray[i] = new PhasePrepare();
					break;
				case StateInfo.PHASE.START:
					m_PhaseArray[i] = new PhaseStart();
					break;
				case StateInfo.PHASE.DRAW:
					m_PhaseArray[i] = new PhaseDraw();
					break;
				case StateInfo.PHASE.CHARGE:
					m_PhaseArray[i] = new PhaseCharge();
					break;
				case StateInfo.PHASE.MAIN:
					m_PhaseArray[i] = new PhaseMain();
					break;
				case StateInfo.PHASE.BATTLE:
					m_PhaseArray[i] = new PhaseBattle();
					break;
				case StateInfo.PHASE.DEFENSE:
					m_PhaseArray[i] = new PhaseDefense();
					break;
				case StateInfo.PHASE.RESULT:
					m_PhaseArray[i] = new PhaseResult();
					break;
				case StateInfo.PHASE.END:
					m_PhaseArray[i] = new PhaseEnd();
					break;
				case StateInfo.PHASE.JUDGE:
					m_PhaseArray[i] = new PhaseJudge();
					break;
				}
				
				// Every handler gets the same root, UI, state and card list, plus the player count
				// minus one (1 with two players).
				m_PhaseArray[i].SetInfo( m_Root, m_FieldUI, m_StateInfo, (m_PlayerList.Count-1), m_CardList );
				it_num = ( it_num + 1 );
			}
			
			// プレイヤーの情報を渡す
			PlayLog.Instance.SetPlayPlayer( m_PlayerList[0] );
			// コモンのステートを何もない状態に設定する
			PhaseBase.m_CommonState = PhaseBase.COMMON_STATE.NONE;

			// The first Update starts in INIT and skips the cut-in; the shared static
			// m_CommonState is reset just before so state from an earlier battle does not carry
			// into this one.
			m_PhaseState = PHASE_STATE.INIT;

		}
		// フィールド上のオブジェクトを作る。
		private void
		CreateFieldObject()
		{
			// Called only from Init, after the player roots and hero cards exist; it reads
			// m_PlayerRoot, HeroCard and m_FieldUI.
			Transform trans_root = m_Root.transform;
			Camera it_cam = CCameraControl.Instance.GetCamera( "BGCamera" );
			
			// Set bg
			m_FieldBG = it_cam.transform.Find( "FieldBG" ).GetComponent<Sprite2D>();
			// BG IDs 1 to 3 pick a background sprite, and any other value keeps whatever sprite
			// FieldBG already has; the background is then pushed far back (z 2150) and doubled in
			// size.
			switch ( Setting.Instance.m_BgID )
			{
			case "1":
				m_FieldBG.SetSprite( SingletonMonoBehaviour<BattleResource>.Instance.GetDegitalItemSprite( DEGITAL_ITEM.BG ) );
				break;
			case "2":
				m_FieldBG.SetSprite( SingletonMonoBehaviour<BattleResource>.Instance.GetDegitalItemSprite( DEGITAL_ITEM.BG2 ) );
				break;
			case "3":
				m_FieldBG.SetSprite( SingletonMonoBehaviour<BattleResource>.Instance.GetDegitalItemSprite( DEGITAL_ITEM.BG3 ) );
				break;
			default:
				break;
			}
			
			m_FieldBG.SetSortingLayer( "BG" );
			m_FieldBG.gameObject.transform.localScale = new Vector3( 2f, 2f, 1f );
			m_FieldBG.gameObject.transform.localPosition = new Vector3( 0f, 0f, 2150f );

			string path;
			// For each side, the battle, hero, drop and combo areas are instantiated under that
			// side's player root; only the side whose index equals Defines.PLAYER.PLAYER gets the
			// player battle area and the player combo name.
			for( int i = 0; i < m_BattleArea.Length; i++ )
			{
				string name = ( i == (int)Defines.PLAYER.PLAYER ) ? ( "BattleAreaPrefab_Player" ) : ( "BattleAreaPrefab_Enemy" );
				path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/"+name );
				m_BattleArea[i] = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
				m_BattleArea[i].transform.parent = m_PlayerRoot[i].transform;
				m_BattleArea[i].name = "BattleArea";
				m_BattleArea[i].transform.localScale = new Vector3( 0.9f, 1.0f, 1.0f );
				
				// The power frame under the battle area starts hidden; its PowerText is what
				// PowerParamUpdate writes.
				m_BattleAreaFrame[i] = m_BattleArea[i].transform.Find( "Frame" ).gameObject;
				m_BattleAreaFramePower[i] = m_BattleAreaFrame[i].transform.Find( "PowerText" ).gameObject.GetComponent<MenuText>();
				
				m_BattleAreaFrame[i].SetActive( false );
				
				// ヒーローエリアを作る
				path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/HeroAreaPrefab" );
				m_HeroArea[i] = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
				m_HeroArea[i].transform.parent = m_PlayerRoot[i].transform;
				m_HeroArea[i].name = "HeroArea";
				m_HeroArea[i].transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
				
				// ドロップエリア作る
				path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/DropAreaPrefab" );
				m_DropArea[i] = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
				m_DropArea[i].transform.parent = m_PlayerRoot[i].transform;
				m_DropArea[i].name = "DropArea";
				m_DropArea[i].transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
				
				// コンボエリア
				path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/ComboAreaPrefab" );
				m_ComboArea[i] = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
				m_ComboArea[i].transform.parent = m_PlayerRoot[i].transform;
				m_ComboArea[i].name = ( i == (int)Defines.PLAYER.PLAYER ) ? ( "ComboArea_Player" ) : ( "ComboArea_Enemy" );
				m_ComboArea[i].transform.localScale = new Vector3( 0.94f, 1.0f, 1.0f );
			}
			
			// 各エリアの位置と角度。
			m_BattleArea[0].transform.localPosition = new Vector3( 46.0f, -46.0f, 75.0f );
			m_BattleArea[0].transform.localRotation = Quaternion.Euler( new Vector3( 30.0f, 0.0f, 0.0f ) );
			
			m_BattleArea[1].transform.localPosition = new Vector3( -112.0f, 139.0f, 185.0f );
			// The opposite side keeps the 30 degree x tilt but adds a 180 degree z turn, so its
			// areas face the other way from side 0.
			m_BattleArea[1].transform.localRotation = Quaternion.Euler( new Vector3( 30.0f, 0.0f, 180.0f ) );
			
			m_HeroArea[0].transform.localPosition = new Vector3( -354.0f, -46.0f, 75.0f );
			m_HeroArea[0].transform.localRotation = Quaternion.Euler( new Vector3( 30.0f, 0.0f, 0.0f ) );
			
			m_HeroArea[1].transform.localPosition = new Vector3( 286.0f, 139.0f, 185.0f );
			m_HeroArea[1].transform.localRotation = Quaternion.Euler( new Vector3( 30.0f, 0.0f, 180.0f ) );
			
			m_DropArea[0].transform.localPosition = new Vector3( 420.0f, -188.0f, 1.0f );
			m_DropArea[0].transform.localRotation = Quaternion.Euler( new Vector3( 30.0f, 0.0f, 0.0f ) );
			
			m_DropArea[1].transform.localPosition = new Vector3( -479.0f, 290.0f, 262.0f );
			m_DropArea[1].transform.localRotation = Quaternion.Euler( new Vector3( 30.0f, 0.0f, 180.0f ) );
			
			m_ComboArea[ 0 ].transform.localPosition = new Vector3( -30.0f, -203.0f, -19.0f );
			m_ComboArea[ 0 ].transform.localRotation = Quaternion.Euler( new Vector3( 30.0f, 0.0f, 0.0f ) );
			
			m_ComboArea[ 1 ].transform.localPosition = new Vector3( -36.0f, 299.0f, 276.0f );
			m_ComboArea[ 1 ].transform.localRotation = Quaternion.Euler( new Vector3( 30.0f, 0.0f, 180.0f ) );
			
			// Inactive holder for the power and strike texts; while it stays inactive nothing
			// parented to it is drawn, whatever each text's own render flag says.
			m_OldBulletArea = new GameObject();
			m_OldBulletArea.name = "m_OldBulletArea";
			m_OldBulletArea.transform.parent = m_Root.transform;
			m_OldBulletArea.transform.localPosition = Vector3.zero;
			m_OldBulletArea.transform.localScale = Vector3.one;
			m_OldBulletArea.transform.localRotation = Quaternion.Euler( Vector3.zero );
			m_OldBulletArea.SetActive( false );
			
			// フェイズ--パワー--格納用
			for(int i=0;i<2;i++){
				
				// For each side, power, strike and large power texts are created empty and hidden;
				// the large one differs in its GUI sorting layer and in the per-side fonts set
				// after the loop.
				m_PowerParam[i] = MenuCommon.InstantiateMenuText().GetComponent<MenuText>();
				m_PowerParam[i].transform.parent = m_OldBulletArea.transform;
				m_PowerParam[i].SetAnchor( TextAnchor.MiddleCenter );
				m_PowerParam[i].SetSortingLayer( "Card" );
				m_PowerParam[i].name = "PowerList";
				m_PowerParam[i].SetText( String.Empty );
				m_PowerParam[i].SetRenderEnable( false );
				m_PowerParam[i].ChangeFont( "font/custom_font/Custom10" );
				m_PowerParam[i].transform.localRotation	= Quaternion.Euler( new Vector3( 0.0f, 0.0f, 0.0f ) );
				m_PowerParam[i].transform.localScale = new Vector3( 0.8f, 0.8f, 0.8f );

				m_StrikeParam[i] = MenuCommon.InstantiateMenuText().GetComponent<MenuText>();
				m_StrikeParam[i].transform.parent = m_OldBulletArea.transform;
				m_StrikeParam[i].SetAnchor( TextAnchor.MiddleCenter );
				m_StrikeParam[i].SetSortingLayer( "Card" );
				m_StrikeParam[i].name = "StrikeList";
				m_StrikeParam[i].SetText( String.Empty );
				m_StrikeParam[i].SetRenderEnable( false );
				m_StrikeParam[i].ChangeFont( "font/custom_font/Custom05" );
				m_StrikeParam[i].transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, 0.0f, 0.0f ) );
				m_StrikeParam[i].transform.localScale = new Vector3( 0.35f, 0.35f, 0.35f );

				m_PowerParamLarge[i] = MenuCommon.InstantiateMenuText().GetComponent<MenuText>();
				m_PowerParamLarge[i].transform.parent = m_OldBulletArea.transform;
				m_PowerParamLarge[i].SetSortingLayer( "GUI" );
				m_PowerParamLarge[i].name = "PowerListLarge";
				m_PowerParamLarge[i].SetText( String.Empty );
				m_PowerParamLarge[i].SetRenderEnable( false );
				m_PowerParamLarge[i].transform.localScale = new Vector3( 0.7f, 0.7f, 0.7f );
			}
			
			m_PowerParamLarge[(int)Defines.PLAYER.PLAYER].ChangeFont( "font/custom_font/Custom05" );
			m_PowerParamLarge[(int)Defines.PLAYER.ENEMY_1].ChangeFont( "font/custom_font/Custom06" );
			
			// Per-side positions are mirrored: the PLAYER side lower left, the ENEMY_1 side upper
			// right.
			m_PowerParam[(int)Defines.PLAYER.PLAYER].transform.localPosition = new Vector3( -236f, -75.0f, -45.0f );
			m_PowerParam[(int)Defines.PLAYER.ENEMY_1].transform.localPosition = new Vector3( 226f, 35.0f, -60.0f );
			
			m_StrikeParam[(int)Defines.PLAYER.PLAYER].transform.localPosition = new Vector3( -90f, -75.0f, -45.0f );
			m_StrikeParam[(int)Defines.PLAYER.ENEMY_1].transform.localPosition = new Vector3( 90f, 35.0f, -60.0f );
			
			m_PowerParamLarge[(int)Defines.PLAYER.PLAYER].transform.localPosition = new Vector3( -222f, 15.0f, -45.0f );
			m_PowerParamLarge[(int)Defines.PLAYER.ENEMY_1].transform.localPosition = new Vector3( 220, 15.0f, -55.0f );
			
			// CUT_IN
			m_CutInAnim = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			// The cut-in animation is prepared on the BattleTop layer, hidden and stopped at frame
			// 0.
			m_CutInAnim.transform.parent = m_Root.transform;
			m_CutInAnim.name = "CutInAnim";
			m_CutInAnim.ChangeAnime( SingletonMonoBehaviour<BattleResource>.Instance.GetAnim( ANIM_NAME.CUT_IN ) );
			m_CutInAnim.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
			m_CutInAnim.SetSortingLayer( "SelectCard" );
			m_CutInAnim.transform.localScale = new Vector3( 1.2f, 1.2f, 1f );
			m_CutInAnim.SetRenderEnable( false );
			m_CutInAnim.Stop( 0 );
			
			// Both scroll lists share FieldRoot and the main camera.
			m_ScrollCardList = new ScrollCardList( this.m_Root, this.m_MainCamera );
			
			m_HandScrollList = new HandScrollList( this.m_Root, this.m_MainCamera );

			m_CardListView = new PhaseBase.CardListView();

			m_SelectCardListFlow = new PhaseBase.SelectCardListFlow();

			// Targetの矢印の初期化
			path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/TargetArrowPrefab" );
			GameObject target = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
			target.transform.parent = m_Root.transform;
			m_TargetArrow = target.GetComponent<TargetArrow>();
			m_TargetArrow.SetCamera( m_MainCamera );
			
			// blackの背景
			m_BlackBack = ColorPlate.Create( m_Root, "BlackBack" );
			// A 2000 by 2000 black plate with alpha 0, hidden until BlackBackIn fades it to 0.32.
			m_BlackBack.SetSize( 2000.0f, 2000.0f );
			m_BlackBack.transform.localPosition = new Vector3( 0.0f, -150.0f, -249.0f );
			m_BlackBack.SetColor( new Color( 0.0f, 0.0f, 0.0f, 0.0f ) );
			m_BlackBack.SetVisible( false );
			m_BlackBack.SetSortingLayer( "FadePlate" );
			
			
			// キダン
			path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/KidanLauncher" );
			// One common launcher is built, then one extra launcher for each entry in m_EffectID.
			m_KidanLauncher = ((GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) )).GetComponent<KidanLauncher>();
			m_KidanLauncher.transform.parent = m_Root.transform;
			
			// Entry i fills slot i of the two-slot array, and IDs 1 to 11 map to fixed prefabs;
			// the slot is reparented right after the switch, so every entry must match one of the
			// cases and there can be no more than two entries.
			for( int i = 0; i < Setting.Instance.m_EffectID.Length; i++ )
			{
				switch( Setting.Instance.m_EffectID[i] )
				{
				case ("1"):
					path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/KidanLauncherK" );
					m_KidanLauncherK[i] = ((GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) )).GetComponent<KidanLauncher>();
					break;
					
				case ("2"):
					path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/KidanLauncherGodKame" );
					m_KidanLauncherK[i] = ((GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) )).GetComponent<KidanLauncher>();
					break;
					
				case ("3"):
					path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/KidanLauncherHakaidama" );
					m_KidanLauncherK[i] = ((GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) )).GetComponent<KidanLauncher>();
					break;
					
				case ("5"):
					path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/KidanLauncherDeathBall" );
					m_KidanLauncherK[i] = ((GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) )).GetComponent<KidanLauncher>();
					break;
				case ("4"):
					path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/KidanLauncherFinalFlash" );
					m_KidanLauncherK[i] = ((GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) )).GetComponent<KidanLauncher>();
					break;
				case ("6"):
					path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/KidanLauncherMCC" );
					m_KidanLauncherK[i] = ((GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) )).GetComponent<KidanLauncher>();
					break;
				case ("7"):
					path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/KindaLauncherBJK" );
					m_KidanLauncherK[i] = ((GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) )).GetComponent<KidanLauncher>();
					break;
				case ("8"):
					path = StringTable.Instance.GetBuiltInFilePath ("prefab/battle/KidanLauncherPKH");
					m_KidanLauncherK[i] = ((GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) )).GetComponent<KidanLauncher>();
					break;
				case  ("9"):
					path = StringTable.Instance.GetBuiltInFilePath ("prefab/battle/KidanLauncherGG_OMEGA");
					m_KidanLauncherK[i] = ((GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) )).GetComponent<KidanLauncher>();
					break;
				case  ("10"):
					path = StringTable.Instance.GetBuiltInFilePath ("prefab/battle/KidanLauncherBBKame");
					m_KidanLauncherK[i] = ((GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) )).GetComponent<KidanLauncher>();
					break;
				case  ("11"):
					path = StringTable.Instance.GetBuiltInFilePath ("prefab/battle/KidanLauncherKingsBlazer");
					m_KidanLauncherK[i] = ((GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) )).GetComponent<KidanLauncher>();
					break;
				}
				m_KidanLauncherK[i].transform.parent = m_Root.transform;
			}
			
			//選択しているカードが分かるフレーム(初期状態は、カードにかぶさる大きさにしておく)
			// Target選択時と枠を共通に
			m_ChoiceFrame = MenuCommon.InstantiateSprite2D( m_Root ).GetComponent<Sprite2D>();
			// One choice frame, shared by card selection and target selection, sized slightly
			// larger than a card and hidden.
			m_ChoiceFrame.SetSprite( SingletonMonoBehaviour<BattleResource>.Instance.GetSprite( SPRITE_NAME.Card_Select00 ) );
			m_ChoiceFrame.SetSortingLayer( "Card" );
			m_ChoiceFrame.SetSortingOrder( 0 );
			m_ChoiceFrame.transform.localPosition = new Vector3( 0.0f, -0.5f, 0.0f );
			m_ChoiceFrame.transform.localScale = new Vector3( 1.33f, 1.38f, 1.0f );
			m_ChoiceFrame.gameObject.SetActive( false );
			
			// 進化演出の生成をここで行う。
			bool evoFlg = false;
			// Scans every hero; the evolution and cooperation effects are built only when at least
			// one hero has that event type, so those fields stay null otherwise and their users
			// must check them.
			bool coopFlg = false;
			for (int i = 0; i < m_PlayerList.Count; i++) {
				switch( m_PlayerList[ i ].HeroCard.m_EvertInfo )
				{
				case ( CardInfo.EVERT_INFO.EVOLUTION ):
					evoFlg = true;
					break;
				case ( CardInfo.EVERT_INFO.COOPERATION ):
					coopFlg = true;
					break;
				}
			}
			
			if( evoFlg == true )
			{
				// 前面
				m_EvolutionEffectFront = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				// The front evolution effect sits closer to the camera (z -290) than the back one
				// (z -270).
				m_EvolutionEffectFront.transform.parent = m_Root.transform;
				m_EvolutionEffectFront.name = "EvolutionEffect_Front";
				m_EvolutionEffectFront.ChangeAnime( SingletonMonoBehaviour<BattleResource>.Instance.GetAnim( ANIM_NAME.EVOLUTION_EF01 ) );
				m_EvolutionEffectFront.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
				m_EvolutionEffectFront.SetSortingLayer( "SelectCard" );
				m_EvolutionEffectFront.transform.localPosition = new Vector3( 0.0f, 0.0f, -290.0f );
				m_EvolutionEffectFront.transform.localScale = new Vector3( SCALE_EVO_EFF_FRONT, SCALE_EVO_EFF_FRONT, SCALE_EVO_EFF_FRONT );
				m_EvolutionEffectFront.SetRenderEnable( false );
				m_EvolutionEffectFront.Stop( 0 );
				
				// 奥
				m_EvolutionEffectBack = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_EvolutionEffectBack.transform.parent = m_Root.transform;
				m_EvolutionEffectBack.name = "EvolutionEffect_Back";
				m_EvolutionEffectBack.ChangeAnime( SingletonMonoBehaviour<BattleResource>.Instance.GetAnim( ANIM_NAME.EVOLUTION_EF00 ) );
				m_EvolutionEffectBack.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
				m_EvolutionEffectBack.SetSortingLayer( "SelectCard" );
				m_EvolutionEffectBack.transform.localPosition = new Vector3( 0.0f, 0.0f, -270.0f );
				m_EvolutionEffectBack.transform.localScale = new Vector3( 0.65f, 0.65f, 0.65f );
				m_EvolutionEffectBack.SetRenderEnable( false );
				m_EvolutionEffectBack.Stop( 0 );

				//進化演出--演出後--
				m_EvolutionAfterAnim = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				// The after-evolution animation goes on the BattleBG layer and stays inactive
				// until SetEvolutionAfterAnim.
				m_EvolutionAfterAnim.transform.SetParent( trans_root, false );
				m_EvolutionAfterAnim.name = "EvolutionEffect_After";
				m_EvolutionAfterAnim.ChangeAnime( SingletonMonoBehaviour<BattleResource>.Instance.GetAnim( ANIM_NAME.EVOLUTION_EF03 ) );
				m_EvolutionAfterAnim.SetLayer( LayerMask.NameToLayer( "BattleBG" ) );
				m_EvolutionAfterAnim.Stop( 0 );
				m_EvolutionAfterAnim.gameObject.SetActive( false );
			}

			// 進化演出--中--
			m_SwipeAnim = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			// The swipe animation is built every time, unlike the other evolution effects.
			m_SwipeAnim.transform.parent = m_Root.transform;
			m_SwipeAnim.name = "EvolutionEffect_Swipe";
			m_SwipeAnim.ChangeAnime( SingletonMonoBehaviour<BattleResource>.Instance.GetAnim( ANIM_NAME.EVOLUTION_EF02 ) );
			m_SwipeAnim.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
			m_SwipeAnim.SetSortingLayer( "SelectCard" );
			m_SwipeAnim.transform.localPosition = new Vector3( 0.0f, 0.0f, -400.0f );
			m_SwipeAnim.transform.localScale = new Vector3( 0.6f, 0.6f, 0.6f );
			m_SwipeAnim.SetRenderEnable( false );
			m_SwipeAnim.Stop( 0 );
			
			if( coopFlg == true )
			{
				// 協力演出アニメーション
				//前面
				m_CooperationEffectFront = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				// The cooperation front uses CoopEffectScale (0.55) at z -350; the back reuses the
				// evolution scale (0.65).
				m_CooperationEffectFront.transform.parent = m_Root.transform;
				m_CooperationEffectFront.name = "CooperationEffect_Front";
				m_CooperationEffectFront.ChangeAnime( SingletonMonoBehaviour<BattleResource>.Instance.GetAnim( ANIM_NAME.COOPERATION_EF06 ) );
				m_CooperationEffectFront.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
				m_CooperationEffectFront.SetSortingLayer( "SelectCard" );
				m_CooperationEffectFront.transform.localPosition = new Vector3( 0.0f, 0.0f, -350.0f );
				m_CooperationEffectFront.transform.localScale = CoopEffectScale;
				m_CooperationEffectFront.SetRenderEnable( false );
				m_CooperationEffectFront.Stop( 0 );
				
				//奥
				m_CooperationEffectBack = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_CooperationEffectBack.transform.parent = m_Root.transform;
				m_CooperationEffectBack.name = "CooperationEffect_Back";
				m_CooperationEffectBack.ChangeAnime( SingletonMonoBehaviour<BattleResource>.Instance.GetAnim( ANIM_NAME.COOPERATION_EF05 ) );
				m_CooperationEffectBack.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
				m_CooperationEffectBack.SetSortingLayer( "SelectCard" );
				m_CooperationEffectBack.transform.localPosition = new Vector3( 0.0f, 0.0f, -270.0f );
				m_CooperationEffectBack.transform.localScale = EvolEffectScale;
				m_CooperationEffectBack.SetRenderEnable( false );
				m_CooperationEffectBack.Stop( 0 );

				// Cooperation Cut In Fade
				m_CooperationFade = TransitionFade.Create( m_Root, "CooperationFade" );
				// The fade plate for the cooperation cut-in starts hidden at full alpha.
				m_CooperationFade.SetVisible( false );
				m_CooperationFade.SetSortingLayer( "FadePlate" );
				m_CooperationFade.SetLayer( LayerMask.NameToLayer( "Top" ) );
				m_CooperationFade.SetAlpha( 1.0f );
			}

			for(int i=0;i<m_SelectFrame.Length;i++){
				
				m_SelectFrame[i] = MenuCommon.InstantiateSprite2D( m_Root ).GetComponent<Sprite2D>();
				m_SelectFrame[i].SetSprite( SingletonMonoBehaviour<BattleResource>.Instance.GetSprite( SPRITE_NAME.Card_Select03 ) );
				m_SelectFrame[i].SetSortingLayer( "GUI" );
				m_SelectFrame[i].SetLayer(LayerMask.NameToLayer("BattleTop"));
				// x = -200 + i × 200 gives -200, 0, 200, 400, 600 and 800 for the six frames.
				m_SelectFrame[i].transform.localPosition = new Vector3( -200 + ( i * 200 ) , 0.0f, -300 );
				m_SelectFrame[i].transform.localScale = new Vector3( 1.35f, 1.4f, 1f );
				m_SelectFrame[i].gameObject.SetActive( false );

			}
			
			// Deck counter 0 gets the shader, and its material is then shared with the other deck
			// counter and both drop counters; deck counter 0 is built in the first pass, before
			// any drop counter reads it.
			for(int i=0;i<m_DeckNumber.Length;i++){
				
				path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/DeckNumber" );
				GameObject deckNum = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
				m_DeckNumber[i] = deckNum.GetComponent<MenuText>();
				m_DeckNumber[i].transform.parent = m_PlayerRoot[i].transform;
				if( i == 0 ){
					m_DeckNumber[i].SetShader( "ICE/BattleText" );
				}
				else{
					m_DeckNumber[i].SetShardMaterial( m_DeckNumber[0].GetMaterial() );
				}
				// Starts at Defines.DECK_NUM and hidden; DeckParamUpdate shows and moves it.
				m_DeckNumber[i].SetNumber( Defines.DECK_NUM );
				deckNum.SetActive( false );
				
				path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/DropNumber" );
				GameObject dropNum = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
				m_DropNumber[i] = dropNum.GetComponent<MenuText>();
				m_DropNumber[i].transform.parent = m_PlayerRoot[i].transform;
				m_DropNumber[i].SetShardMaterial( m_DeckNumber[0].GetMaterial() );
				m_DropNumber[i].SetText( string.Empty );
				dropNum.SetActive( false );
			}
			
			m_DeckNumber[(int)Defines.PLAYER.PLAYER].transform.localPosition = new Vector3( 400.0f, -40f, -65.0f );
			m_DeckNumber[(int)Defines.PLAYER.ENEMY_1].transform.localPosition = new Vector3( -490f, 105.0f, -10f );
			
			m_DropNumber[(int)Defines.PLAYER.PLAYER].transform.localPosition = new Vector3( 370f, -173f, -155.0f );
			m_DropNumber[(int)Defines.PLAYER.ENEMY_1].transform.localPosition = new Vector3( -478f, 230f, 40.0f );

			// Energy Window
			path = StringTable.Instance.GetBuiltInFilePath( "prefab/battle/EnergyWindow" );
			m_EnergyWindow = (GameObject) UnityEngine.Object.Instantiate( Resources.Load( path ) );
			// The energy window lives in FieldUI's bounds panel and starts hidden.
			m_EnergyWindow.transform.SetParent( m_FieldUI.m_UIBoundsPanelTrans, false );
			m_EnergyWindow.name = "EnergyWindow";
			m_EnergyWindow.SetActive( false );
			
			GameObject textRoot = m_EnergyWindow.transform.Find( "Text" ).gameObject;
			
			m_EnergyText = textRoot.GetComponent<Text>();
			
			GameObject numRoot = m_EnergyWindow.transform.Find( "NumberBG" ).gameObject;
			
			m_EnergyNumber = numRoot.transform.Find( "Number" ).gameObject.GetComponent<Text>();
			m_EnergyTitleText = numRoot.transform.Find( "Text" ).gameObject.GetComponent<Text>();
			
			m_EnergyTitleText.text = StringTable.Instance.GetText( "Battle_Energy_Title" );
			// Titles of 18 characters or more drop to font size 14.
			if( ( m_EnergyTitleText.text.Length ) >= 18 )
			{
				m_EnergyTitleText.fontSize = 14;
			}
			
			// Looks up children CostColor_0 up to CostColor_(COST_COLOR_MAX - 1) by name, so each
			// one must exist in the prefab.
			for( int i = 0; i < Defines.COST_COLOR_MAX; i++ )
			{
				m_EnergyColor[i] = numRoot.transform.Find( "CostColor_" + i ).gameObject.GetComponent<CustomImage>();
			}
			
			// TurnChangeAnim
			m_TurnChangeAnim = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			// The turn change animation is parented to the UI panel and shown only when a DRAW
			// phase begins on the local player's turn.
			m_TurnChangeAnim.transform.parent = m_FieldUI.m_UIBoundsPanelRectTrans;
			m_TurnChangeAnim.name = "TurnChangeAnim";
			m_TurnChangeAnim.ChangeAnime( SingletonMonoBehaviour<BattleResource>.Instance.GetAnim( ANIM_NAME.YOURTURN_ANIM ) );
			m_TurnChangeAnim.SetLayer( LayerMask.NameToLayer( "Top" ) );
			m_TurnChangeAnim.SetSortingLayer( "SelectCard" );
			m_TurnChangeAnim.transform.localPosition = new Vector3( 0.0f, 0.0f, -290.0f );
			m_TurnChangeAnim.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
			m_TurnChangeAnim.SetRenderEnable( false );
			m_TurnChangeAnim.Stop( 0 );

			// ターゲットアイコンAnimation
			m_TargetAnim = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			// The target icon animation draws on the Card sorting layer at order 99, above the
			// hint frames at order 10.
			m_TargetAnim.transform.parent = m_Root.transform;
			m_TargetAnim.name = "TargetAnim";
			m_TargetAnim.ChangeAnime( SingletonMonoBehaviour<BattleResource>.Instance.GetAnim( ANIM_NAME.TARGET_ANIM ) );
			m_TargetAnim.SetLayer( LayerMask.NameToLayer( "Default" ) );
			m_TargetAnim.SetSortingLayer( "Card" );
			m_TargetAnim.SetSortingOrder( 99 );
			m_TargetAnim.transform.localScale = new Vector3( 0.6f, 0.6f, 1.0f );
			m_TargetAnim.SetRenderEnable( false );

			m_HintFrameRoot = new GameObject( "HintFrameRoot" );
			m_HintFrameRoot.transform.parent = m_Root.transform;
			
			// Pre-builds the 50-frame hint pool; nothing here reuses or extends it.
			for( int i = 0; i < 50; i++ )
			{
				m_HintFrame[i] = MenuCommon.InstantiateSprite2D( this.m_HintFrameRoot ).GetComponent<Sprite2D>();
				m_HintFrame[i].SetSprite( SingletonMonoBehaviour<BattleResource>.Instance.GetSprite( SPRITE_NAME.Card_Select04 ) );
				m_HintFrame[i].SetSortingLayer( "Card" );
				m_HintFrame[i].SetSortingOrder( 10 );
				m_HintFrame[i].transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
				m_HintFrame[i].transform.localScale = new Vector3( 1.35f, 1.4f, 1f );
				m_HintFrame[i].gameObject.SetActive( false );
			}

			// 再接続
			m_ReConnectAnim = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			// The reconnect and upgrade-arrow animations load SsAnimation assets directly and
			// start inactive.
			m_ReConnectAnim.transform.SetParent( trans_root, false );
			m_ReConnectAnim.name = "ReConnectAnim";
			path = StringTable.Instance.GetBuiltInFilePath( "ssa/common/assets/loading2_ssa" );
			m_ReConnectAnim.ChangeAnime( Resources.Load( path ) as SsAnimation );
			m_ReConnectAnim.SetLayer( LayerMask.NameToLayer( "Top" ) );
			m_ReConnectAnim.gameObject.SetActive( false );

			// EVOLUTION ANIME
			m_UpgradeArrowAnim = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_UpgradeArrowAnim.transform.SetParent( trans_root, false );
			m_UpgradeArrowAnim.name = "UpgradeArrow";
			path = StringTable.Instance.GetBuiltInFilePath( "ssa/battle/assets/ANM_EvolveArrow_ssa" );
			m_UpgradeArrowAnim.ChangeAnime( Resources.Load( path ) as SsAnimation );
			m_UpgradeArrowAnim.SetLayer( LayerMask.NameToLayer( "Top" ) );
			m_UpgradeArrowAnim.gameObject.SetActive( false );
		}
		// スプライトのリリース等
		private void
		DestroyFieldObject()
		{
			// Releases the cut-in sprite and its texture when one was assigned, then clears the
			// reference so a second call does nothing.
			if( m_CutInSprite != null )
			{
				Resources.UnloadAsset( m_CutInSprite.texture );
				Resources.UnloadAsset( m_CutInSprite );
			}
			m_CutInSprite = null;
		}
		
		/// <summary>
		/// Called each frame after Init. The state machine runs only when the current phase slot is
		/// filled, but Card.SelectUpdate runs and the Next flag is cleared on every call.
		/// </summary>
		public END_STATE Update()
		{
			END_STATE endState = END_STATE.NONE;

			if( m_PhaseArray[ (int)m_StateInfo.Phase ] != null )
			{
				PhaseBase nowPhase = m_PhaseArray[ (int)m_StateInfo.Phase ];

				switch (m_PhaseState)
				{
				case PHASE_STATE.CUT_IN:
					// Stays in CUT_IN until the turn change animation finishes, then hides it and
					// starts the phase caption.
					if ( m_TurnChangeAnim.IsAnimPlaying() )
					{
						break;
					}
					m_TurnChangeAnim.SetRenderEnable( false );
					
					// The caption side follows the player whose turn it is.
					Defines.PLAYER playerIndex = ( ( m_StateInfo.IsPlayPlayer() ) ? ( Defines.PLAYER.PLAYER ) : ( Defines.PLAYER.ENEMY_1 ) );
					
					// Only DRAW, MAIN, DEFENSE and END get captions, and DRAW uses the
					// Phase_Charge text pair; other phases move to INIT without starting a
					// caption.
					switch( m_StateInfo.Phase )
					{
					case StateInfo.PHASE.DRAW:
						m_FieldUI.PhaseCutInTextStart( StringTable.Instance.GetText( "Phase_Charge" ),
						                              StringTable.Instance.GetText( "Phase_Charge_Sub" ),
						                              playerIndex );
						break;
					case StateInfo.PHASE.MAIN:
						m_FieldUI.PhaseCutInTextStart( StringTable.Instance.GetText( "Phase_Main" ),
						                              StringTable.Instance.GetText( "Phase_Main_Sub" ),
						                              playerIndex );
						break;
					case StateInfo.PHASE.DEFENSE:
						// The DEFENSE caption goes to the side opposite the turn player.
						m_FieldUI.PhaseCutInTextStart( StringTable.Instance.GetText( "Phase_Defense" ),
						                              StringTable.Instance.GetText( "Phase_Defense_Sub" ),
						                              ( ( playerIndex == Defines.PLAYER.ENEMY_1 ) ? ( Defines.PLAYER.PLAYER ) : ( Defines.PLAYER.ENEMY_1 ) ) );
						break;
					case StateInfo.PHASE.END:
						m_FieldUI.PhaseCutInTextStart( StringTable.Instance.GetText( "Phase_End" ),
						                              StringTable.Instance.GetText( "Phase_End_Sub" ),
						                              playerIndex );
						break;
					}

					m_PhaseState = Field.PHASE_STATE.INIT;
					break;
					
				case Field.PHASE_STATE.INIT:

					// カットイン演出終了
					if ( !m_FieldUI.IsCutInTextFinish() )
					{
						// Waits for the caption, then binds players: the one matching
						// GetCurrentPlayerID becomes current and each other one becomes target.
						break;
					}
					
					int currentPlayerID = m_StateInfo.GetCurrentPlayerID();
					
					for ( int i = 0; i < m_PlayerList.Count; ++i )
					{
						if ( currentPlayerID == m_PlayerList[i].Info.ID )
						{
							nowPhase.SetCurrentPlayer( m_PlayerList[i] );
						}
						else
						{
							nowPhase.SetTargetPlayer( m_PlayerList[i] );
						}
					}

					// When BaseInit returns false, UPDATE is skipped and the phase is ended on the
					// next call.
					if ( nowPhase.BaseInit( m_StateInfo.IsPlayPlayer() ) )
					{
						m_FieldUI.PhaseChange();
						m_PhaseState = Field.PHASE_STATE.UPDATE;
					}
					else
					{
						m_PhaseState = Field.PHASE_STATE.END;
					}

					break;

				case Field.PHASE_STATE.UPDATE:

					if( m_StateInfo.Phase != StateInfo.PHASE.JUDGE )
					{
						Defines.PLAYER currentPlayer;

						switch( m_StateInfo.Phase )
						{
						case StateInfo.PHASE.PREPARE:
							currentPlayer = ( ( nowPhase.IsPlayerTurn() ) ? ( Defines.PLAYER.PLAYER ) : ( Defines.PLAYER.ENEMY_1 ) );
							break;

						default:
							currentPlayer = SingletonMonoBehaviour<ChessClock>.Instance.GetCountPlayer();
							break;
						}
					}

					SetReConnectButtonEnable();

					// BaseUpdate gets this frame's Next flag and returns true when the phase is
					// done.
					if( nowPhase.BaseUpdate( this.m_IsNextClick ) )
					{
						m_PhaseState = Field.PHASE_STATE.END;
					}

					break;

				case Field.PHASE_STATE.TIMEOUT:

					// A timeout ends the match: judge type TIME_OUT, winner by m_TimeoutType, and
					// the next call enters INIT with the JUDGE handler, bypassing the cut-in.
					m_StateInfo.JudgeType = StateInfo.JUDGE.TIME_OUT;

					switch( m_TimeoutType )
					{
					case Field.TIMEOUT_TYPE.SELF:
						m_StateInfo.WinPlayerID = m_PlayerList[ (int)Defines.PLAYER.ENEMY_1 ].Info.ID;
						break;
					case Field.TIMEOUT_TYPE.NONSELF:
						m_StateInfo.WinPlayerID = m_PlayerList[ (int)Defines.PLAYER.PLAYER ].Info.ID;
						break;
					}

					m_StateInfo.Phase = StateInfo.PHASE.JUDGE;
					m_PhaseState = Field.PHASE_STATE.INIT;
					break;

				case Field.PHASE_STATE.END:

					// End returns the next phase; Clear runs on the finished handler before
					// anything else changes.
					StateInfo.PHASE eEndPhase = nowPhase.End();
					nowPhase.Clear();

					m_PhaseState = Field.PHASE_STATE.CUT_IN;

					// Phase still holds the finished phase here; finishing END passes the turn to
					// the next player.
					if( m_StateInfo.Phase == StateInfo.PHASE.END )
					{
						m_StateInfo.ChangeNextPlayer();
						m_FieldUI.ChangePlayer( true );

						// ターンチェンジ時だけならした。
						DSM.Play ("SE", "33_turnchange");
					}

					// A next phase of PREPARE means the battle is over: tournament is checked
					// first, then tutorial (a win splits into NEXT or CLEAR by HasNextTutorial on
					// the first player), and otherwise RESULT.
					switch( eEndPhase )
					{
					case StateInfo.PHASE.PREPARE:
						if( Setting.Instance.m_BattleType == GameDefine.BATTLE_TYPE.TOURNAMENT )
						{
							endState = END_STATE.TOURNAMENT;
						}
						else if( Setting.Instance.m_IsTutorial )
						{
							if( m_StateInfo.WinPlayerID == m_StateInfo.PlayPlayerID )
							{
								bool isNextTutorial = m_ThinkingRoutineManager.HasNextTutorial( m_PlayerList[0] );
								if( isNextTutorial )
								{
									//-----------------------
									// 次があるという返り値
									//-----------------------
									endState = END_STATE.TUTORIAL_NEXT;
								}
								else
								{
									//-----------------------------
									// クリアしましたという返り値
									//-----------------------------
									endState = END_STATE.TUTORIAL_CLEAR;
								}
							}
							else
							{
								// Any tutorial outcome where the winner is not the play player
								// returns TUTORIAL.
								endState = END_STATE.TUTORIAL;
							}
						}
						else
						{
							endState = END_STATE.RESULT;
						}
						break;

					case StateInfo.PHASE.DRAW:

						// Entering DRAW replays the turn change animation, visible only on the
						// local player's turn; CUT_IN then waits for it to finish.
						m_TurnChangeAnim.SetRenderEnable( m_StateInfo.IsPlayPlayer() );
						m_TurnChangeAnim.ResetPlay( false );
						break;
					case StateInfo.PHASE.DEFENSE:
						break;
					}

					// Assigned last so the checks above still saw the finished phase.
					m_StateInfo.Phase = eEndPhase;
					break;
				}
			}

			// Runs on every call, even when no phase handler is present.
			Card.SelectUpdate();

			m_IsNextClick = false;

			return endState;
		}

		/// <summary>
		/// Only releases the cut-in sprite; the objects under FieldRoot are not destroyed here.
		/// </summary>
		public void Destroy()
		{
			DestroyFieldObject();
		}

		/// <summary>
		/// Writes player IDs into order_array in list order, then outside tutorials swaps one
		/// random slot with the last. With two players, index 0 gives [id1, id0] and index 1 swaps
		/// the last slot with itself, so each order has a 50% chance. A length that differs from
		/// the player count leaves the array untouched.
		/// </summary>
		public void CalcPlayOrder( ref int[] order_array , bool is_dummy = false )
		{
			if( is_dummy )
			{
				// ローカル対戦用
				float value = UnityEngine.Random.value;
				return;
			}

			if( order_array.Length == m_PlayerList.Count )
			{
				for( int i = 0; i < m_PlayerList.Count; i++ )
				{
					order_array[i] = m_PlayerList[i].Info.ID;
				}

				// Tutorials keep the list order, so the first added player stays first.
				if( Setting.Instance.m_IsTutorial )
				{
					return;
				}
				
				int randomIndex = UnityEngine.Random.Range( 0, order_array.Length );
				int lastIndex   = order_array.Length - 1;

				// ランダムに入れ替える。
				int temp = order_array[ randomIndex ];
				order_array[ randomIndex ] = order_array[ lastIndex ];
				order_array[ lastIndex ]   = temp;
			}
		}
		// 黒背景のレイヤーを設定する
		public void SetBlackBackLayer( int layer )
		{
			m_BlackBack.SetLayer( layer );
		}
		// 黒背景をフェードインする
		public void BlackBackIn()
		{
			m_BlackBack.SetVisible( true );
			// Shows the plate, then tweens its alpha from its current value to 0.32 over 0.3
			// seconds.
			LeanTween.alpha( m_BlackBack.gameObject, 0.32f, 0.3f );
		}
		// 黒背景をフェードアウトする
		public void BlackBackOut()
		{
			// The plate is hidden only once the 0.3 second fade to 0 completes.
			LeanTween.alpha( m_BlackBack.gameObject, 0.0f, 0.3f ).setOnComplete( () => {
				m_BlackBack.SetVisible( false );
			} );
		}
		
		/// <summary>
		/// Tween callback where index is the boxed side number; negatives clamp to 0 and fractions
		/// truncate, so 1234.7 shows 1234 and -5 shows 0.
		/// </summary>
		public void PowerParamUpdate( float value, object index )
		{
			m_BattleAreaFramePower[(int)index].SetNumber( (int)( ( value < 0f ) ? ( 0 ) : ( value ) ) );
		}

		// パワー値をTweenで表示する。
		public void PowerParamUpdateTween( int targetPlayerType, float before, float after )
		{
			// Tweens the frame power text from before to after over 0.4 seconds, passing the side
			// to PowerParamUpdate as its update parameter.
			LeanTween.value( Instance.m_BattleAreaFramePower[ targetPlayerType ].gameObject, before, after, 0.4f )
				.setOnUpdate( Instance.PowerParamUpdate, null )
					.setOnUpdateParam( targetPlayerType );
		}

		public void StrikeParamUpdate( float value, object index )
		{
		}
		// 山札なくなった時に、見えなくするとかの処理もこちらにて。
		public void DeckParamUpdate( float value, object index )
		{
			// A count of exactly 0 hides the deck counter. Otherwise it is shown, updated and
			// moved next to the deck's top card with offset (-13, -28, -19), so a top card at
			// (400, -40, -50) puts it at (387, -68, -69).
			if( value == 0.0f )
			{
				m_DeckNumber[(int)index].gameObject.SetActive( false );
			}
			else
			{
				m_DeckNumber[(int)index].gameObject.SetActive( true );
				m_DeckNumber[(int)index].SetNumber( (int)value );
				
				CardInfo deckTop = m_PlayerList[(int)index].Deck.GetDeckTop();
				
				// Repositioning is skipped when the deck reports no top card.
				if( deckTop != null )
				{
					Vector3 targetPos = deckTop.Card.GetPositionPos( deckTop );
					Vector3 offset = new Vector3( -13.0f, -28.0f, -19.0f );
					m_DeckNumber[(int)index].transform.localPosition = targetPos + offset;
				}
			}
		}

		public void DropParamUpdate( float value, object index )
		{
			// The number is always updated, but the counter is shown and moved only while the drop
			// pile has cards, using the last DropCard as the top.
			m_DropNumber[(int)index].SetNumber( (int)value );
			
			if( m_PlayerList[(int)index].DropCard.Count > 0 )
			{
				m_DropNumber[(int)index].gameObject.SetActive( true );
				CardInfo dropTop = m_PlayerList[(int)index].DropCard[m_PlayerList[(int)index].DropCard.Count-1];
				
				if( dropTop != null )
				{
					Vector3 targetPos = dropTop.Card.GetPositionPos( dropTop );
					// Offset (-17, -29.5, -22.5) from the top drop card's position.
					Vector3 offset = new Vector3( -17f, -29.5f, -22.5f );
					m_DropNumber[(int)index].transform.localPosition = targetPos + offset;
				}
			}
		}
		// 捨て札の枚数をTweenで表示する。
		public void DropParamUpdateTween( int targetPlayerType, float before, float after, Action onComplete = null, float time = 0.1f )
		{
			// The tween runs on FieldRoot for time seconds (0.1 by default) and calls onComplete
			// when done.
			LeanTween.value( m_Root, before, after, time )
				.setOnUpdate( Instance.DropParamUpdate, null )
					.setOnUpdateParam( targetPlayerType )
						.setOnComplete( onComplete );
		}

		/// <summary>
		/// Keeps each frame's RGB and sets only its alpha, then applies the same alpha to both
		/// power texts.
		/// </summary>
		public void BattleAreaFrameAlpha( float value )
		{
			for( int i = 0; i < Instance.m_BattleAreaFrame.Length; i++ )
			{
				SpriteRenderer it_spr = Instance.m_BattleAreaFrame[i].GetComponent<SpriteRenderer>();

				it_spr.color = new Color( it_spr.color.r, 
				                         it_spr.color.g, 
				                         it_spr.color.b, 
				                         value );
				
			}

			for( int i = 0; i < Instance.m_BattleAreaFramePower.Length; i++ )
			{
				m_BattleAreaFramePower[i].SetAlpha( value );
			}
		}


		private void OnEnergyClick( GameObject btn_obj, PointerEventData event_data )
		{
			// Touch pointers with id 1 or higher (second and later fingers) are ignored; mouse
			// pointers (negative ids) and the first touch (id 0) pass.
			if( event_data.pointerId >= 1 ) return;

			// The click is forwarded only when the current phase has a handler.
			if( this.m_PhaseArray[ (int)this.m_StateInfo.Phase ] != null )
			{
				this.m_PhaseArray[ (int)this.m_StateInfo.Phase ].BaseEnergyClick( btn_obj, event_data );
			}
		}
		
		/// <summary>
		/// Unlike the energy and Next buttons, no pointer id filter is applied here.
		/// </summary>
		private void OnLifeClick( GameObject btn_obj, PointerEventData event_data )
		{
			if( this.m_PhaseArray[ (int)this.m_StateInfo.Phase ] != null )
			{
				this.m_PhaseArray[ (int)this.m_StateInfo.Phase ].BaseLifeClick( btn_obj, event_data );
			}
		}
		
		private void OnNextClick( GameObject btn_obj, PointerEventData event_data )
		{
			if( event_data.pointerId >= 1 ) return;

			// Only records the click; Update hands it to the phase and then clears it.
			this.m_IsNextClick = true;
		}
		
		/// <summary>
		/// Skill, evolution and cooperation clicks each trigger a sound effect and forward to the
		/// matching method of the current handler, but only when that handler exists.
		/// </summary>
		private void OnSkillClick( GameObject btn_obj, PointerEventData event_data )
		{
			if( this.m_PhaseArray[ (int)this.m_StateInfo.Phase ] != null )
			{
				DSM.Play("SE","60_SkillButton");
				this.m_PhaseArray[ (int)this.m_StateInfo.Phase ].BaseSkillClick( btn_obj, event_data );
			}
		}
		
		private void OnEvolutionClick( GameObject btn_obj, PointerEventData event_data )
		{
			if( this.m_PhaseArray[ (int)this.m_StateInfo.Phase ] != null )
			{
				DSM.Play ("SE", "55_KakuseiOn");

			this.m_PhaseArray[ (int)this.m_StateInfo.Phase ].EvolutionClick( btn_obj, event_data );
			
			}
		}

		private void OnCooperationClick( GameObject btn_obj, PointerEventData event_data )
		{
			if( this.m_PhaseArray[ (int)this.m_StateInfo.Phase ] != null )
			{
				DSM.Play ("SE", "55_KakuseiOn");
				this.m_PhaseArray[ (int)this.m_StateInfo.Phase ].CooperationClick( btn_obj, event_data );
			}
		}

		public void SetEvolutionAfterAnim()
		{
			// Starts the after-evolution animation only when it is inactive, at full alpha and
			// looping; repeated calls while it is active do nothing. The animation exists only
			// when an evolution hero is present, so callers rely on that.
			if( !m_EvolutionAfterAnim.gameObject.activeSelf )
			{
				m_EvolutionAfterAnim.SetAlpha( 1.0f );
				m_EvolutionAfterAnim.gameObject.SetActive( true );
				m_EvolutionAfterAnim.LoopPlay( 0, 180, 30 );
				
				return;
			}
		}
		
		public void SetCooperationAfterAnim( bool is_enable )
		{
		}
		
		/// <summary>
		/// Needs InitUI (for the bounds panel) and the main camera; the evolution scales are
		/// applied only if the front effect exists.
		/// </summary>
		public void UpdateLayout(BattleScene.SCREEN_SIZE_TYPE size)
		{
			// Starts from the current front scale, or one when there is no front effect, and from
			// an after-animation scale of 1.5.
			Vector3 evoEffectFrontScale = Vector3.one;
			if (m_EvolutionEffectFront != null){
				evoEffectFrontScale = ( m_EvolutionEffectFront.transform.localScale );
			}
			Vector3 evoAfterAnimScale = Vector3.one * 1.5f;
			
			switch( size )
			{
			case BattleScene.SCREEN_SIZE_TYPE.WIDTH_LONG:
				{
					// WIDTH_LONG resets y to 0.65 and keeps x and z.
					evoEffectFrontScale.y = SCALE_EVO_EFF_FRONT;
				}
				break;
				
			case BattleScene.SCREEN_SIZE_TYPE.STRETCH:
				{
					float screenRatio = ( (float)Screen.height / Screen.width );
					float a = ( (9.0f/16.0f) );//0.5625
					float c = ( (3.0f/4.0f) );//0.75f
					
					c += 0.001f;	// 演算誤差回避
					
					// A height-to-width ratio between 9:16 and 3:4 maps linearly onto an extra 0
					// to 0.06 of y: ratio 0.6 gives (0.6 - 0.5625) / (0.751 - 0.5625) × 0.06 ≈
					// 0.012, so y ≈ 0.662. Results of 0.05 or more snap to 0.06 (y 0.71), and
					// ratios outside the range also use 0.71.
					if( screenRatio >= a && screenRatio <= c )
					{
						float calcHeight = ( ( screenRatio - a ) / ( c - a ) * 0.06f );
						if( calcHeight >= ( 0.06f - 0.01f ) )
						{
							calcHeight = 0.06f;
						}
						evoEffectFrontScale.y = SCALE_EVO_EFF_FRONT + calcHeight;
					}
					else
					{
						evoEffectFrontScale.y = 0.71f;
					}
					
					// calcWidth is the width a 16:9 screen of this height would have, and x scales
					// by the real width over that: 1920x1080 keeps 1.5, and 2436x1125 gives 1.5 ×
					// 2436 / 2000 ≈ 1.83.
					float calcWidth = ( Screen.height / a );
					evoAfterAnimScale.x *= ( Screen.width / calcWidth );
					
				}
				break;
				
			case BattleScene.SCREEN_SIZE_TYPE.HEIGHT_LONG:
				{
					float a = ( (9.0f/16.0f) );//0.5625
					float c = ( (4.0f/3.0f) );//1.3333
					
					// HEIGHT_LONG fixes the front y at 0.71. The after animation's x uses the 16:9
					// rule and its y scales by the 4:3 height over the real height, so 2048x1536
					// gives x = 1.5 × 0.75 = 1.125 and y = 1.5 × (1536 / 1536) = 1.5.
					evoEffectFrontScale.y = 0.71f;
					
					float calcWidth = ( Screen.height / a );
					evoAfterAnimScale.x *= ( Screen.width / calcWidth );
					
					float calcHeight = ( ( Screen.width / c ) / Screen.height );
					evoAfterAnimScale.y *= calcHeight;
					
				}
				break;
				
			default:break;
			}
			
			// The front and after animations are created together in CreateFieldObject, so
			// checking the front covers both.
			if( m_EvolutionEffectFront != null )
			{
				m_EvolutionEffectFront.transform.localScale = evoEffectFrontScale;
				Debug.Log( "<color=#ffaf0f>scale x:" + evoAfterAnimScale.x + " y:" + evoAfterAnimScale.y + "</color>" );
				m_EvolutionAfterAnim.transform.localScale = evoAfterAnimScale;
			}
			
			this.m_MainCamera.ResetAspect();
			
			// After ResetAspect, the view is max(50, 100 - aspect / 0.0355): a 16:9 aspect (1.778)
			// gives 49.9, which is kept at 50, while 4:3 (1.333) gives about 62.4.
			float fieldOfView = Math.Max( DEFAULT_FOV, ( DEFAULT_FOV + ( DEFAULT_FOV - ( this.m_MainCamera.aspect / ASPCET_RAITO ) ) ) );
			
			// A shrunk bounds panel widens the view by the same margin: scale 0.9 gives ratio 1.1,
			// so 62.4 becomes about 68.7.
			if( m_BattleBoundsPanelRectTrans.localScale != Vector3.one )
			{
				float ratio = ( 1.0f + ( 1.0f - m_BattleBoundsPanelRectTrans.localScale.x ) );
				fieldOfView = ( fieldOfView * ratio );
			}
			
			// Capped at 110 degrees and then copied to BattleCamera so both cameras match.
			m_MainCamera.fieldOfView = Math.Min( fieldOfView, 110.0f );

			Camera it_cam = CCameraControl.Instance.GetCamera("BattleCamera");
			it_cam.fieldOfView = m_MainCamera.fieldOfView;
		}

		private int GetTimeoutWinner()
		{
			return -1;
		}

		public void SetReConnectButtonEnable()
		{

		}

		private void TimeoutWinPvp()
		{
		}

		private void TimeoutLosePvp()
		{
		}
	}
}
