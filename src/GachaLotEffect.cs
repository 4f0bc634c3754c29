/*
 * Plays a card-draw reveal for the cards in CardList, driven as a phase machine where each phase
 * runs one coroutine. Start hides the child templates, adds the sorting layer, Canvas and
 * raycaster, creates the background and calls Init, which starts an async sprite load per card.
 * The caller polls IsLoaded and IsLoadFailed, then calls StartEffect (swipe wait, opening, list
 * view for two or more cards, then single-card views) or StartScanEffect (single-card views only).
 * Each coroutine hands off through SetNextPhase, and m_phase is the shared state. Once the phase
 * reaches End, Update invokes the stored end callback a single time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ガチャ演出
/// </summary>
public class GachaLotEffect : MonoBehaviour
{
	#region クラス定義
	// ガチャのタイプ
	public enum GachaType
	{
		/// <summary>
		/// Every Type check below tests only for Rare, so Normal and any other value take the
		/// normal branch.
		/// </summary>
		Normal = 0,	// 通常
		Rare,		// レア
	}

	// ガチャカード情報
	[Serializable]
	public class CardInfo
	{
		/// <summary>
		/// Passed as a string key to CardSpriteManager.LoadAsync and to the card detail view's
		/// SetCardID.
		/// </summary>
		public int id;						// ID
		public CardRarity rarity;			// レアリティ
		/// <summary>
		/// In draws of two or more cards, only cards with this set get the single-card view after
		/// the list; it also adds the NEW icons.
		/// </summary>
		public bool isNew;					// 新規カードかどうか
		/// <summary>
		/// When not -1 it is used directly as an index into SsDragonBallIconList.
		/// </summary>
		public int dragonBallId;			// ドラゴンボールID（-1で無し）
		/// <summary>
		/// Filled by the load callback in Init; IsLoaded treats null as still loading, and
		/// OnDestroy unloads only non-null sprites.
		/// </summary>
		public Sprite sprite;				// カード画像（仮）

		// コンストラクタ
		public CardInfo( int _id, CardRarity _rarity, bool _isNew, int _dragonBallId = -1, Sprite _sprite = null )
		{
			id = _id;
			rarity = _rarity;
			isNew = _isNew;
			// With the default of -1, the card shows no dragon ball icon.
			dragonBallId = _dragonBallId;
			sprite = _sprite;
		}
	}
	#endregion

	#region 定数
	/// <summary>
	/// カードレアリティEnum
	/// EnumCardRarityと同等にすること
	/// </summary>
	public enum CardRarity
	{
		/// <summary>
		/// The numeric order matters: BaseRarity keeps the maximum, the rare view path tests &gt;=
		/// S_Rare, the aura frame is set to this number, and m_RareImages is indexed by it. Special
		/// has no case in the prefab lookups and reaches their default branch.
		/// </summary>
		Common = 0,
		Rare = 1,
		S_Rare = 2,
		L_Rare = 3,
		Promo = 4,
		Special = 5,
		Secret = 6,
	}

	// ガチャ演出のシーケンス
	private enum Phase
	{
		/// <summary>
		/// StartEffect is accepted only in this phase, and Init resets to it.
		/// </summary>
		Idle = 0,	// 待機
		StartWait,	// 開始待ち
		CardOpen,	// カード開封
		ListView,	// カードリスト表示
		CardView,	// カードひとつ表示
		DragonBallView,  // カードひとつ(Dragon)表示
		/// <summary>
		/// Update watches for this phase to fire the end callback.
		/// </summary>
		End,		// 終了
	}

	// 演出タイプ
	private enum ViewType
	{
		/// <summary>
		/// Selects the filter in ViewCoroutine: New keeps cards with isNew, DragonBall keeps cards
		/// with a dragonBallId other than -1.
		/// </summary>
		New = 0,		// 新規
		DragonBall,	// ドラゴンボール
	}
	#endregion

	#region メンバ変数
	public bool	Test = false;
	public GachaType Type;
	/// <summary>
	/// Order matters: the opening reveals cards in list order, and list view slot i holds card i.
	/// Start adds one default card when the list is empty.
	/// </summary>
	public List<CardInfo>	CardList;
	public SsSprite SsStartWaitN;
	public SsSprite SsStartWaitR;
	/// <summary>
	/// The opening prefabs are chosen by BaseRarity through GetSsCardOpenPrefabOfRarity, one set
	/// per Type.
	/// </summary>
	public SsSprite SsCardOpenNC;
	public SsSprite SsCardOpenNR;
	public SsSprite SsCardOpenNSR;
	public SsSprite SsCardOpenNLR;
	public SsSprite SsCardOpenNLRP;
	public SsSprite SsCardOpenRC;
	public SsSprite SsCardOpenRR;
	public SsSprite SsCardOpenRSR;
	public SsSprite SsCardOpenRLR;
	public SsSprite SsCardOpenRLRP;
	/// <summary>
	/// Per-card appear animations. CardOpen chains them card by card, and list view reuses them,
	/// scaled down, for new cards.
	/// </summary>
	public SsSprite	SsCardAppearC;
	public SsSprite	SsCardAppearR;
	public SsSprite	SsCardAppearSR;
	public SsSprite	SsCardAppearLR;
	/// <summary>
	/// Template spawned once per list slot; each card's object is created when its copy reaches
	/// frame 15.
	/// </summary>
	public SsSprite SsListViewEff;
	/// <summary>
	/// Template for the glow behind cards that are not new in list view; its frame is set from the
	/// rarity number.
	/// </summary>
	public SsSprite SsListViewAura;
	/// <summary>
	/// The single-card view uses the plain Top/Btm pair only for a lone card below S_Rare;
	/// otherwise it uses the Multi pair.
	/// </summary>
	public SsSprite SsCardViewTopC;
	public SsSprite SsCardViewTopR;
	public SsSprite SsCardViewTopSR;
	public SsSprite SsCardViewTopLR;
	public SsSprite SsCardViewBtmC;
	public SsSprite SsCardViewBtmR;
	public SsSprite SsCardViewBtmSR;
	public SsSprite SsCardViewBtmLR;
	public SsSprite SsCardViewMultiTopC;
	public SsSprite SsCardViewMultiTopR;
	public SsSprite SsCardViewMultiTopSR;
	public SsSprite SsCardViewMultiTopLR;
	public SsSprite SsCardViewMultiBtmC;
	public SsSprite SsCardViewMultiBtmR;
	public SsSprite SsCardViewMultiBtmSR;
	public SsSprite SsCardViewMultiBtmLR;
	/// <summary>
	/// Serves as the template for the list view NEW icons and is also shown directly, without
	/// cloning, in the single-card view.
	/// </summary>
	public SsSprite SsNewIcon;
	/// <summary>
	/// Indexed by CardInfo.dragonBallId.
	/// </summary>
	public List<SsSprite> SsDragonBallIconList;
	/// <summary>
	/// A single shared button that list view shows and hides; its click handler is replaced each
	/// time the list view runs.
	/// </summary>
	public CanvasButton ListViewOkButton;
	/// <summary>
	/// Template instantiated once per card in the single-card view and destroyed after its click.
	/// </summary>
	public CanvasButton CardViewOkButton;
	/// <summary>
	/// Shown per card with its CustomImage sprite taken from m_RareImages.
	/// </summary>
	public GameObject CardRarityImage;
	/// <summary>
	/// Card template that needs a Renderer and a MeshFilter; its localScale is the base that all
	/// card scale animations multiply.
	/// </summary>
	public GameObject CardBase;
	public GameObject m_CanvasCardDetailPrefab;
	/// <summary>
	/// Indexed by (int)rarity; a card whose number is outside the list shows no rarity image.
	/// </summary>
	public List<Sprite> m_RareImages;
	private Phase m_phase = Phase.Idle;
	/// <summary>
	/// Set by any failed card load; Init does not clear it.
	/// </summary>
	private bool m_isLoadFailed = false;
	/// <summary>
	/// Invoked by Update once the phase is End, then nulled so it runs a single time.
	/// </summary>
	private Action m_funcOnEnd = null;
	private SsSprite m_ssBg = null;
	/// <summary>
	/// Created in StartWaitCoroutine and hidden in CardOpenCoroutine, so CardOpen relies on
	/// StartWait having run first.
	/// </summary>
	private SsSprite m_ssStartWait = null;
	/// <summary>
	/// Applied to every instantiated renderer and to the added Canvas so the whole effect draws on
	/// one layer.
	/// </summary>
	private string layerName = "Top"; 

	// 基本カードレアリティを取得
	private CardRarity BaseRarity
	{
		get
		{
			// Starts at Common, so an empty list yields Common. Example: rarities [Common, S_Rare,
			// Rare] give S_Rare. The property rescans the list on every read.
			var baseRarity = CardRarity.Common;
			foreach( var card in CardList )
			{
				if ( card.rarity > baseRarity )
				{
					baseRarity = card.rarity;
				}
			}
			return baseRarity;
		}
	}
	#endregion

	#region パブリック関数
	// 背景Prefabクラスを生成
	private SsSprite GetSsBgPrefabOfType()
	{
		// Loads the background prefab from Resources through the StringTable path on each call;
		// Start instantiates the result.
		if ( Type == GachaType.Rare )
		{
			string path = StringTable.Instance.GetBuiltInFilePath("prefab/menu_state/MenuStateGacha/GachaEffectParts/BG2_rare_ssa");
			return ( Resources.Load<SsSprite>( path ) );
		}
		else
		{
			string path = StringTable.Instance.GetBuiltInFilePath("prefab/menu_state/MenuStateGacha/GachaEffectParts/BG_normal_ssa");
			return ( Resources.Load<SsSprite>( path ) );
		}
	}
	
	// 開始待ちPrefabクラスを生成
	private SsSprite GetSsStartWaitPrefabOfType()
	{
		// Returns the inspector-assigned start-wait template that matches Type.
		if ( Type == GachaType.Rare )
		{
			return ( SsStartWaitR );
		}
		else
		{
			return ( SsStartWaitN );
		}
	}

	// カードレアリティから開封カードPrefabクラスを生成
	private SsSprite GetSsCardOpenPrefabOfRarity( CardRarity _rarity )
	{
		// The mapping is shifted one tier: Rare uses the SR variant, S_Rare the LR variant, and
		// L_Rare, Promo and Secret share the LRP variant. Example: a Rare gacha whose best card is
		// Rare gets SsCardOpenRSR.
		if ( Type == GachaType.Rare )
		{
			switch (_rarity)
			{
			case CardRarity.Common:     return ( SsCardOpenRC );
			case CardRarity.Rare:       return ( SsCardOpenRSR );
			case CardRarity.S_Rare:     return ( SsCardOpenRLR );
			case CardRarity.L_Rare:     return ( SsCardOpenRLRP );
			case CardRarity.Promo:      return ( SsCardOpenRLRP );
			case CardRarity.Secret:     return ( SsCardOpenRLRP );
			default:					Debug.LogError( "InvalidRarity:" + _rarity.ToString() ); return ( null );
			}
		}
		else
		{
			switch (_rarity)
			{
			case CardRarity.Common:     return ( SsCardOpenNC );
			case CardRarity.Rare:       return ( SsCardOpenNSR );
			case CardRarity.S_Rare:     return ( SsCardOpenNLR );
			case CardRarity.L_Rare:     return ( SsCardOpenNLRP );
			case CardRarity.Promo:      return ( SsCardOpenNLRP );
			case CardRarity.Secret:     return ( SsCardOpenNLRP );
			default:					Debug.LogError( "InvalidRarity:" + _rarity.ToString() ); return ( null );
			}
		}
	}

	// カードレアリティからカード出現Prefabクラスを生成
	private SsSprite GetSsCardAppearPrefabOfRarity( CardRarity _rarity )
	{
		// L_Rare, Promo and Secret share the LR prefab here and in the four view lookups below;
		// any other value logs an error and returns null.
		switch ( _rarity )
		{
		case CardRarity.Common:     return ( SsCardAppearC );
		case CardRarity.Rare:       return ( SsCardAppearR );
		case CardRarity.S_Rare:     return ( SsCardAppearSR );
		case CardRarity.L_Rare:     return ( SsCardAppearLR);
		case CardRarity.Promo:      return ( SsCardAppearLR);
		case CardRarity.Secret:     return ( SsCardAppearLR);
		default:					Debug.LogError( "InvalidRarity:" + _rarity.ToString() ); return ( null );
		}
	}

	// カードレアリティからカード表示(上)Prefabクラスを生成
	private SsSprite GetSsCardViewTopPrefabOfRarity( CardRarity _rarity )
	{
		switch ( _rarity )
		{
		case CardRarity.Common:     return ( SsCardViewTopC );
		case CardRarity.Rare:       return ( SsCardViewTopR );
		case CardRarity.S_Rare:     return ( SsCardViewTopSR );
		case CardRarity.L_Rare:     return ( SsCardViewTopLR );
		case CardRarity.Promo:      return ( SsCardViewTopLR );
		case CardRarity.Secret:     return ( SsCardViewTopLR );
		default:					Debug.LogError( "InvalidRarity:" + _rarity.ToString() ); return ( null );
		}
	}

	// カードレアリティからカード表示(下)Prefabクラスを生成
	private SsSprite GetSsCardViewBottomPrefabOfRarity( CardRarity _rarity )
	{
		switch ( _rarity )
		{
		case CardRarity.Common:     return ( SsCardViewBtmC );
		case CardRarity.Rare:       return ( SsCardViewBtmR );
		case CardRarity.S_Rare:     return ( SsCardViewBtmSR );
		case CardRarity.L_Rare:     return ( SsCardViewBtmLR );
		case CardRarity.Promo:      return ( SsCardViewBtmLR );
		case CardRarity.Secret:     return ( SsCardViewBtmLR );
		default:					Debug.LogError( "InvalidRarity:" + _rarity.ToString() ); return ( null );
		}
	}

	// カードレアリティからカード表示(上)Prefabクラスを生成
	private SsSprite GetSsCardViewMultiTopPrefabOfRarity( CardRarity _rarity )
	{
		switch ( _rarity )
		{
		case CardRarity.Common:     return ( SsCardViewMultiTopC );
		case CardRarity.Rare:       return ( SsCardViewMultiTopR );
		case CardRarity.S_Rare:     return ( SsCardViewMultiTopSR );
		case CardRarity.L_Rare:     return ( SsCardViewMultiTopLR );
		case CardRarity.Promo:      return ( SsCardViewMultiTopLR );
		case CardRarity.Secret:     return ( SsCardViewMultiTopLR );
		default:					Debug.LogError( "InvalidRarity:" + _rarity.ToString() ); return ( null );
		}
	}
	
	// カードレアリティからカード表示(下)Prefabクラスを生成
	private SsSprite GetSsCardViewMultiBottomPrefabOfRarity( CardRarity _rarity )
	{
		switch ( _rarity )
		{
		case CardRarity.Common:     return ( SsCardViewMultiBtmC );
		case CardRarity.Rare:       return ( SsCardViewMultiBtmR );
		case CardRarity.S_Rare:     return ( SsCardViewMultiBtmSR );
		case CardRarity.L_Rare:     return ( SsCardViewMultiBtmLR );
		case CardRarity.Promo:      return ( SsCardViewMultiBtmLR );
		case CardRarity.Secret:     return ( SsCardViewMultiBtmLR );
		default:					Debug.LogError( "InvalidRarity:" + _rarity.ToString() ); return ( null );
		}
	}

	// ドラゴンボールIDからドラゴンボールアイコンPrefabクラスを生成
	private SsSprite GetSsDragonBallIconPrefab( int _dragonBallId )
	{
		// Only the upper bound is checked: an id at or past the list count logs an error and
		// returns null.
		if ( SsDragonBallIconList.Count <= _dragonBallId )
		{
			Debug.LogError( "InvalidDragonBall:" + _dragonBallId.ToString() ); return ( null );
		}
		return ( SsDragonBallIconList[ _dragonBallId ] );
	}

	// カード出現フレーム数を取得（各Prefabは60fpsで作成されているので注意）
	private int GetCardAppearFrame( CardRarity _rarity )
	{
		// The returned frame is compared with an appear animation's AnimFrame. CardOpen waits for
		// it before staging the next card, starts the staged card at it, and plays the fly sound
		// once it is passed. List view also parks new cards on it.
		switch ( _rarity )
		{
		case CardRarity.Common:
		case CardRarity.Rare:
			return ( 60 );  // (1f/60f)*20flame*60 = 20flame(従来)
		case CardRarity.S_Rare:
		case CardRarity.L_Rare:
		case CardRarity.Promo:
		case CardRarity.Secret:
			return ( 80 ); // (1f/60f)*20flame*80 = 26.66flame(20flameより6.66flame遅らせる必要がある)
		default:
			return ( 60 );
		}
	}
	#endregion

	#region MonoBehaviour継承
	// Use this for initialization
	void Start()
	{
		// テスト用セット
		if ( CardList.Count <= 0 )
		{
			// Gives the effect one Common, new card with id 0 so an empty list still has something
			// to show; Init then loads the sprite keyed "0".
			CardList.Add( new CardInfo( 0, CardRarity.Common, true ) );
		}

		// SortingLayerを制御
		var sortingLayer = this.gameObject.AddComponent<SortingLayer>();
		sortingLayer.SetAllChildren = true;
		sortingLayer.LayerName = layerName;

		// Canvasを生成（2Dなインゲーム演出をガチャに組み込む為）
		var canvas = this.gameObject.AddComponent<Canvas>();
		// overrideSorting lets this Canvas use its own sorting layer instead of inheriting the one
		// from a parent canvas.
		canvas.overrideSorting = true;
		canvas.sortingLayerName = layerName;	// 前面に表示するためにLayerを設定

		// The raycaster lets the UI buttons and the invisible card click area created later
		// receive pointer clicks.
		var graphicRay = this.gameObject.AddComponent<GraphicRaycaster>();

		// 演出に必要なPrefabの非表示化
		foreach ( var ssSprite in GetComponentsInChildren<SsSprite>() ) ssSprite.gameObject.SetActive(false);
		// The children act only as templates for Instantiate. Clones copy the inactive state,
		// which is why every clone below is explicitly activated.
		foreach ( var canvasButton in GetComponentsInChildren<CanvasButton>() ) canvasButton.gameObject.SetActive(false);
		foreach ( var canvasTextWindow in GetComponentsInChildren<CanvasTextWindow>() ) canvasTextWindow.gameObject.SetActive(false);
		CardBase.SetActive(false);

		// 背景演出の生成
		m_ssBg = Instantiate<SsSprite>( GetSsBgPrefabOfType() );
		// The sorting layer is set on the renderer of each clone because the clone is created
		// after the SortingLayer component was added.
		m_ssBg.GetComponent<Renderer>().sortingLayerName = layerName;
		// SetParent with false keeps the prefab's local transform under this object; the code
		// below relies on this when it sets a position before parenting.
		m_ssBg.transform.SetParent(this.transform, false);
		m_ssBg.gameObject.SetActive(true);

		// Init runs after the hiding and background steps, so the sprite loads start only once the
		// object is set up.
		Init();
	}
	#endregion

	#region パブリック関数
	// 初期化
	public void Init()
	{
		// 表示カード画像の読み込み
		for ( int i = 0 ; i < CardList.Count ; ++i )
		{
			// Copies the card into a local for each iteration, so each lambda writes to its own
			// card and not to the last one.
			var cardInfo = CardList[i];
			Action<Sprite> funcOnLoadSuccess = ( _asset ) => { cardInfo.sprite = _asset; };
			// One flag is shared by all cards: a single failure marks the whole effect as failed.
			Action funcOnLoadFaild = () => { m_isLoadFailed=true; };
			CardSpriteManager.LoadAsync(cardInfo.id.ToString(), funcOnLoadSuccess, funcOnLoadFaild);
		}

		// Resetting to Idle is what allows StartEffect to run.
		m_phase = Phase.Idle;
	}

	// ロード完了確認
	public bool IsLoaded()
	{
		// True only when every card has its sprite, and true for an empty list. After a failure it
		// stays false, so callers also need to check IsLoadFailed.
		foreach ( var card in CardList )
		{
			if ( null == card.sprite ) return false;
		}
		return true;
	}

	// ロード失敗確認
	public bool IsLoadFailed()
	{
		return ( m_isLoadFailed );
	}

	// ガチャ演出開始
	public void StartEffect( Action _funcOnEnd )
	{
		// A call in any other phase logs an error and returns without storing the callback.
		if ( m_phase != Phase.Idle )
		{
			Debug.LogError( "あり得ない筈。。" );
			return;
		}

		m_funcOnEnd = _funcOnEnd;
		SetNextPhase( Phase.StartWait );
	}

	// ガチャ演出開始（スキャン時は指定カードが表示されるのみ）
	public void StartScanEffect( Action _funcOnEnd )
	{
		// Has no phase check and skips the opening entirely. A single card is always shown, but
		// with two or more only the new ones are shown.
		m_funcOnEnd = _funcOnEnd;
		SetNextPhase( Phase.CardView );
	}

	// 背景演出の制御
	public void SetEffectBG(bool enable)
	{
		// Needs Start to have run, because m_ssBg is created there.
		m_ssBg.gameObject.SetActive( enable );
	}

	/// <summary>
	/// レア度IDからCardRarity取得
	/// </summary>
	public static CardRarity GetCardRarity( string rarity_id )
	{
		// Only "2", "3", "4", "5" and "7" are mapped; any other string, including null, leaves
		// Common, so this never returns Special.
		CardRarity rarity = CardRarity.Common;

		switch ( rarity_id )
		{
		case "2":			rarity = CardRarity.Rare;
			break;
		case "3":			rarity = CardRarity.S_Rare;
			break;
		case "4":			rarity = CardRarity.L_Rare;
			break;
		case "5":			rarity = CardRarity.Promo;
			break;
		case "7":			rarity = CardRarity.Secret;
			break;
		}
		return( rarity );
	}

	#endregion

	#region プライベート関数
	// Update is called once per frame
	void Update()
	{
        // Coroutines set End after this frame's Update, so the callback runs on a later Update and
        // then is cleared. The phase stays End.
        if ( m_phase == Phase.End && m_funcOnEnd != null )
		{
			m_funcOnEnd();
			m_funcOnEnd = null;
		}
	}

	void OnDestroy()
	{
		// Cards whose load never finished have no sprite and are skipped.
		if ( CardList != null && CardList.Count > 0 )
		{
			// カード画像をアンロード
			for ( int i = 0, max = CardList.Count ; i < max ; ++i )
			{
				if ( null != CardList[i].sprite )
				{
					CardSpriteManager.Unload( CardList[i].sprite );
				}
			}
		}
	}

	// 進行フェーズ
	private void SetNextPhase( Phase _next )
	{
		// Setting the current phase again is rejected. Phases without a case below (Idle,
		// DragonBallView, End) change only m_phase.
		if ( m_phase == _next )
		{
			Debug.LogError( "あり得ない筈。。" );
			return;
		}

		m_phase = _next;
		switch ( m_phase )
		{
		case Phase.StartWait:	StartCoroutine( StartWaitCoroutine() );		break;
		case Phase.CardOpen:	StartCoroutine( CardOpenCoroutine() );		break;
		case Phase.ListView:	StartCoroutine( ListViewCoroutine() );		break;
		case Phase.CardView:	StartCoroutine( CardViewCoroutine() );		break;
		}
	}

	// 開始待ち
	private IEnumerator StartWaitCoroutine()
	{
		yield return null;  // レイヤー定義をするためにPrefabを1Fだけ待つ

		// 開始待ちPrefab生成
		m_ssStartWait = Instantiate<SsSprite>(GetSsStartWaitPrefabOfType());
		// Set on the clone's renderer after instantiation, as for every effect clone in this
		// class.
		m_ssStartWait.GetComponent<Renderer>().sortingLayerName = layerName;
		m_ssStartWait.transform.SetParent(this.transform, false);
		m_ssStartWait.gameObject.SetActive(true);

		// ガチャ演出SE
		if ( Type == GachaType.Rare )
		{
			// The start sound depends on Type, not on the cards.
			DSM.Play( "SE", "64_CardAppearRare" );
		}
		else
		{
			DSM.Play( "SE", "63_CardAppearNormal" );
		}

		// 開始待ちPrefabのループ最初まで待つ
		{
			// Input is ignored until the start-wait animation reaches its loop start, so the intro
			// always plays in full.
			var loopPlay = m_ssStartWait.GetComponent<SsLoopPlay>();
			while ( m_ssStartWait.AnimFrame < loopPlay.LoopStart ) yield return null;
		}

		// ガチャ演出SE
		DSM.Play( "SE", "65_OpenIt" );

		// プレイヤータッチ待ち
		{
			// 解放に必要なパワー	
			float openPower = 500.0f;
			// スラッシュ速度の逆数のイメージ。 スラッシュ速度が速い場合はpowerのプラスはさほど取れない。
			float slashSpeedBase = 10.0f;
			// 画面サイズに合わせて入力をスケールさせる必要がある
			float screenRatio = Screen.height / 640.0f;
			// The thresholds scale with screen height against 640. Example: a height of 1280 gives
			// a ratio of 2, so openPower becomes 1000 and slashSpeedBase 20.
			openPower *= screenRatio;
			slashSpeedBase *= screenRatio;

			// touch and touchPos hold the previous frame's sample, so each pass measures movement
			// since the last frame.
			bool touch = false;
			Vector2 touchPos = new Vector2();
			float slashPower = 0.0f;

			// SEインターバル回避のため前フレームのAnimFrameを記録しておく
			float prevFrame = m_ssStartWait.AnimFrame;

			// タッチによるパワーが一定以上になるまで待つ
			while ( true )
			{
				// ループ演出に戻った場合にSEを再生
				if (m_ssStartWait.AnimFrame < prevFrame)
				{
					// AnimFrame going down means the loop wrapped, so the prompt sound is replayed
					// once per loop.
					DSM.Play( "SE", "65_OpenIt" );
				}
				prevFrame = m_ssStartWait.AnimFrame;

				// タッチされていたらスライド方向に応じてパワー加算（逆方向・静止・タッチ終了時はゼロ化）
				if ( touch )
				{
					var sPos = touchPos;
					var ePos = TouchScreen.Instance.GetTouchPos(0);
					// The movement vector from last frame's touch position to the current one.
					var vec = ePos - sPos;
					// Only moves with no positive x and no positive y component count. A frame
					// with no movement passes this check and adds zero, so the total is kept.
					if ( vec.x <= 0.0f && vec.y <= 0.0f )
					{
						var speed = vec.magnitude;
						// Adds speed squared over slashSpeedBase, which favors fast strokes.
						// Example at ratio 1: 30 px per frame adds 90, so 500 is reached in about
						// 6 frames.
						slashPower += (speed) * (speed / slashSpeedBase);
					}
					else
					{
						// Any movement with a positive x or y component resets the build-up.
						slashPower = 0;
					}
				}
				else
				{
					// No touch on the previous frame resets the build-up, so power only builds
					// across consecutive touched frames.
					slashPower = 0;
				}
				// Sampled after the power update, so the first touched frame only records a
				// position.
				touch = ( TouchScreen.Instance.GetTouchCount() > 0 );
				touchPos = TouchScreen.Instance.GetTouchPos(0);
				
				// スラッシュ力が溜まったらループを抜ける
				if ( slashPower >= openPower )
				{
					break;
				}

				yield return null;
			}
		}

		// The swipe threshold has been reached, so the opening starts.
		SetNextPhase( Phase.CardOpen );
	}

	// カード開封
	private IEnumerator CardOpenCoroutine()
	{
		yield return null;  // レイヤー定義をするためにPrefabを1Fだけ待つ

		int appearSe = -1;
		// Uses the highest rarity in the whole draw, so one high card changes the opening for all
		// cards.
		var ssCardOpen = Instantiate<SsSprite>(GetSsCardOpenPrefabOfRarity(BaseRarity));
		// The start-wait clone is hidden here, not destroyed.
		m_ssStartWait.gameObject.SetActive(false);
		ssCardOpen.GetComponent<Renderer>().sortingLayerName = layerName;
		ssCardOpen.transform.SetParent(this.transform, false);
		ssCardOpen.gameObject.SetActive(true);

		DSM.Play( "SE", "66_GashaSwipe" );

		// S_Rare and above share the rare opening sound. Rare gets a sound whose handle is kept so
		// it can be stopped; otherwise appearSe stays -1.
		if ( BaseRarity == CardRarity.S_Rare || BaseRarity == CardRarity.L_Rare || BaseRarity == CardRarity.Promo|| BaseRarity == CardRarity.Secret)
		{
			DSM.Play( "SE", "68_OpenCardRare" );
		}

		if ( BaseRarity == CardRarity.Rare )
		{
			appearSe = DSM.Play( "SE", "67_OpenCardNormal" );
		}

		SsSprite ssCardAppearTop = null;
		SsSprite ssCardAppearBottom = null;
		// Frame of the opening animation at which cards start to appear: Common 85, Rare 123,
		// S_Rare and above 202. Special keeps the default of 85.
		int waitFrame = 85;

		// 演出終了タイミングの予測値

		switch ( BaseRarity )
		{
		case CardRarity.Common:		waitFrame = 85;  break;
		case CardRarity.Rare:		waitFrame = 123; break;
		case CardRarity.S_Rare:	 case CardRarity.L_Rare:   case CardRarity.Promo:  case CardRarity.Secret:
									waitFrame = 202; break;
		}
		while( ssCardOpen.AnimFrame < waitFrame ) yield return null;

		// Stops the Rare opening sound once the opening reaches waitFrame.
		if ( appearSe >= 0 )
		{
			DSM.Stop( appearSe );
		}
		
		if ( BaseRarity == CardRarity.S_Rare || BaseRarity == CardRarity.L_Rare || BaseRarity == CardRarity.Promo || BaseRarity == CardRarity.Secret )
		{
			DSM.Play( "SE", "78_OpenCardRareAppear" );
		}
		else
		{
			DSM.Play( "SE", "77_OpenCardNormalAppear" );
		}

		// カード出現演出生成
		ssCardAppearTop = Instantiate<SsSprite>( GetSsCardAppearPrefabOfRarity( CardList[0].rarity ) );
		ssCardAppearTop.GetComponent<Renderer>().sortingLayerName = layerName;
		ssCardAppearTop.transform.position += Vector3.forward * -1;
		ssCardAppearTop.transform.SetParent(this.transform, false);
		ssCardAppearTop.gameObject.SetActive(true);

		// 3枚目以降は非表示で開始
		while( ssCardAppearTop.AnimFrame < GetCardAppearFrame( CardList[0].rarity ) ) yield return null;

		// The second card is staged in place: not auto-played, active, and parked on its appear
		// frame until it is promoted.
		if ( CardList.Count >= 2 )
		{
			ssCardAppearBottom = Instantiate<SsSprite>( GetSsCardAppearPrefabOfRarity( CardList[1].rarity ) );
			ssCardAppearBottom.GetComponent<Renderer>().sortingLayerName = layerName;
			ssCardAppearBottom.transform.SetParent(this.transform, false);
			ssCardAppearBottom.PlayAtStart = false;
			ssCardAppearBottom.gameObject.SetActive(true);
			ssCardAppearBottom.AnimFrame = GetCardAppearFrame( CardList[1].rarity );
		}

		// appearCnt is the index of the card whose animation is currently on top.
		int appearCnt = 0;
		bool seFlag = false;
		while( true )
		{
			// seFlag limits the fly sound to once per card, when the top card passes its appear
			// frame.
			if ( ssCardAppearTop.AnimFrame >= GetCardAppearFrame( CardList[ appearCnt ].rarity ) && !seFlag )
			{
				DSM.Play( "SE", "69_CardFly" );
				seFlag = true;
			}
			
			// Twelve frames before the top card's animation ends, the staged card is promoted,
			// moved one more unit forward in z, and played. The card after it is then staged.
			// Example with 3 cards: card 1 plays when card 0 nears its end, and card 2 is staged
			// at the same moment.
			if ( ssCardAppearTop.AnimFrame >= ssCardAppearTop.EndFrame - 12 )
			{
				appearCnt++;
				// With a single card this breaks before the null bottom clone is ever used.
				if ( appearCnt >= CardList.Count ) break;
				seFlag = false;

				ssCardAppearTop = ssCardAppearBottom;
				ssCardAppearTop.transform.position += Vector3.forward * -1;
				ssCardAppearTop.Play();

				if ( (appearCnt+1) < CardList.Count )
				{
					var rarity = CardList[appearCnt+1].rarity;
					ssCardAppearBottom = Instantiate<SsSprite>( GetSsCardAppearPrefabOfRarity( rarity ) );
					ssCardAppearBottom.GetComponent<Renderer>().sortingLayerName = layerName;
					ssCardAppearBottom.transform.SetParent(this.transform, false);
					ssCardAppearBottom.PlayAtStart = false;
					ssCardAppearBottom.gameObject.SetActive(true);
					ssCardAppearBottom.AnimFrame = GetCardAppearFrame( rarity );
				}
			}
			
			yield return null;
		}

		// 最後のカード出現範囲が終わるまで待機して終了
		while( ssCardAppearTop.AnimFrame < ssCardAppearTop.EndFrame ) yield return null;
		
		// 2枚同時以上の時は一覧表示に移行
		if ( CardList.Count >= 2 )
		{
			// Reached after the last card's animation plays to its EndFrame. Two or more cards go
			// to the list; one card goes straight to its single view.
			SetNextPhase( Phase.ListView );
		}
		else
		{
			SetNextPhase( Phase.CardView );
		}
	}

	// カードリスト表示
	private IEnumerator ListViewCoroutine()
	{
		yield return null;  // レイヤー定義をするためにPrefabを1Fだけ待つ

		// 生成Prefabの管理リスト
		var cardObjList = new List<GameObject>();
		// Every clone is recorded in these lists so it can be destroyed after the OK click.
		var appearAnimList = new List<SsSprite>();
		var auraAnimList = new List<SsSprite>();
		var newIconList = new List<SsSprite>();
		var dragonBallIconList = new List<SsSprite>();

		{
			// タイマー
			float timer = 0.0f;

			// カードの座標計算
			Func<int, float, Vector3> GetCardPos = ( _i, _z ) =>
			{
				// Lays the cards out in rows of up to 5, 200 apart horizontally and 250
				// vertically, with the grid centered and offset up by 50.
				var offset = new Vector2( 0, 50 );
				var vec = new Vector3();
				float width = System.Math.Min( CardList.Count, 5 );
				float x = ( width - 1 ) / -2.0f + (_i % 5);
				// (Count - 1) / 5 is integer division before the halving. Example with 10 cards:
				// card 0 sits at (-400, 175) and card 7 at (0, -75); with 3 cards the row is -200,
				// 0, 200 at y 50.
				float y = ( CardList.Count - 1 ) / 5 / 2.0f - (_i / 5);
				vec.x = offset.x + x * 200;
				vec.y = offset.y + y * 250;
				vec.z = _z;
				return ( vec );
			};
			
			while ( true )
			{
				// カード出現演出
				for ( int i = 0 ; i < CardList.Count ; ++i )
				{
					// 0.25秒ごとに出現
					if ( timer >= 0.25f * i && appearAnimList.Count < (i + 1) )
					{
						var pos = GetCardPos( i, SsListViewEff.transform.position.z );
						var anim = Instantiate<SsSprite>( SsListViewEff );
						anim.GetComponent<Renderer>().sortingLayerName = layerName;
						// The position is set before SetParent(false), so it ends up as the local
						// position.
						anim.transform.position = pos;
						anim.transform.SetParent(this.transform, false);
						anim.gameObject.SetActive(true);
						appearAnimList.Add( anim );

						DSM.Play( "SE", "70_CardFix" );
					}
				}

				// カード出現演出の進捗管理 + カード生成
				for ( int i = 0 ; i < appearAnimList.Count ; ++i )
				{
					var appearAnim = appearAnimList[i];

					// 15フレーム後にカード生成
					if ( appearAnim.AnimFrame >= 15 && cardObjList.Count < (i + 1) )
					{
						// New cards get a scaled appear animation parked on its appear frame;
						// other cards get a textured copy of CardBase plus an aura.
						if ( CardList[i].isNew )
						{
							// NEW表示の場合は上画面エフェクト
							var ssCardAppearTop = Instantiate<SsSprite>( GetSsCardAppearPrefabOfRarity( CardList[i].rarity ) );
							var pos = GetCardPos( i, CardBase.transform.position.z );
							ssCardAppearTop.GetComponent<Renderer>().sortingLayerName = layerName;
							ssCardAppearTop.transform.position = pos;
							ssCardAppearTop.transform.localScale *= (0.61f);
							ssCardAppearTop.transform.SetParent(this.transform, false);
							ssCardAppearTop.PlayAtStart = false;
							ssCardAppearTop.gameObject.SetActive(true);
							ssCardAppearTop.AnimFrame = GetCardAppearFrame( CardList[i].rarity );
							cardObjList.Add( ssCardAppearTop.gameObject );
						}
						else
						{
							// NEW表示でない場合はカード＋アバターエフェクトにして軽量化
							int cardId = CardList[i].id;
							Sprite sprite = CardList[i].sprite;
							var pos = GetCardPos( i, CardBase.transform.position.z );
							var cardObj = Instantiate<GameObject>( CardBase );
							cardObj.GetComponent<Renderer>().sortingLayerName = layerName;
							// Needs the card's sprite to be loaded, since its texture is read
							// here.
							cardObj.GetComponent<Renderer>().material.mainTexture = sprite.texture;
							cardObj.transform.position = pos;
							cardObj.transform.localScale *= (0.38f);
							cardObj.transform.SetParent(this.transform, false);
							cardObj.SetActive(true);
							cardObjList.Add( cardObj );

							// アバターエフェクト
							var posAura = GetCardPos( i, SsListViewAura.transform.position.z );
							var animAura = Instantiate<SsSprite>( SsListViewAura );
							animAura.GetComponent<Renderer>().sortingLayerName = layerName;
							animAura.transform.position = posAura;
							animAura.transform.SetParent(this.transform, false);
							animAura.PlayAtStart = false;
							animAura.gameObject.SetActive(true);
							// Parks the aura on a frame equal to the rarity number, for example
							// frame 2 for S_Rare.
							animAura.AnimFrame = (float)CardList[i].rarity;
							auraAnimList.Add( animAura );
						}

						// NEWアイコン表示
						if ( CardList[i].isNew )
						{
							var pos = GetCardPos( i, SsNewIcon.transform.position.z );
							// The NEW icon sits at an offset of (-40, -60) from the card center
							// and starts at animation frame 69.
							var offset = new Vector3( -40, -60, 0 );
							var ssNewIcon = Instantiate<SsSprite>( SsNewIcon );
							ssNewIcon.GetComponent<Renderer>().sortingLayerName = layerName;
							ssNewIcon.transform.position = pos + offset;
							ssNewIcon.transform.localScale = new Vector3(0.8f, 0.8f, 1);
							ssNewIcon.transform.SetParent(this.transform, false);
							ssNewIcon._startAnimeFrame = 69;
							ssNewIcon.gameObject.SetActive(true);
							newIconList.Add( ssNewIcon );
						}

						// ドラゴンボールアイコン表示
						if ( CardList[i].dragonBallId != -1 )
						{
							int dragonBallId = CardList[i].dragonBallId;
							var pos = GetCardPos( i, SsDragonBallIconList[dragonBallId].transform.position.z );
							var offset = new Vector3( 70, -70, -2 );
							var ssDragonBallIcon = Instantiate<SsSprite>( SsDragonBallIconList[dragonBallId] );
							ssDragonBallIcon.GetComponent<Renderer>().sortingLayerName = layerName;
							ssDragonBallIcon.transform.position = pos + offset;
							ssDragonBallIcon.transform.localScale = new Vector3(0.5f, 0.5f, 1);
							ssDragonBallIcon.transform.SetParent(this.transform, false);
							ssDragonBallIcon._startAnimeFrame = 0;
							ssDragonBallIcon.PlayCount = 1;
							ssDragonBallIcon.gameObject.SetActive(true);
							dragonBallIconList.Add( ssDragonBallIcon );
						}
					}
				}

				// 全カードの出現FINが完了していたら抜ける
				if ( appearAnimList.Count >= CardList.Count )
				{
					var appearAnim = appearAnimList[ appearAnimList.Count - 1 ];
					if ( appearAnim.AnimFrame >= 15 ) break;
				}

				// Driven by Time.deltaTime, so the 0.25 s spacing follows real time rather than
				// frame count.
				timer += Time.deltaTime;
				yield return null;
			}
		}

		yield return ( new WaitForSeconds( 0.1f ) );
		
		// OKボタンが押されるまで待つ
		{
			bool isPush = false;
			// The lambda sets a local flag that the loop below polls each frame.
			UnityEngine.Events.UnityAction funcOnPush = () => { isPush = true; };
			ListViewOkButton.gameObject.SetActive(true);
			ListViewOkButton.m_EventBtn.SetPointerClickProc( funcOnPush );
			while ( !isPush ) yield return null;
		}

		yield return ( new WaitForSeconds( 0.1f ) );

		// 生成物を破棄して終了
		foreach ( var appearAnim in appearAnimList )
		{
			// All clones made by this phase are destroyed; the shared OK button is only hidden.
			Destroy( appearAnim.gameObject );
		}
		foreach ( var auraAnim in auraAnimList )
		{
			Destroy( auraAnim.gameObject );
		}
		foreach ( var newIcon in newIconList )
		{
			Destroy( newIcon.gameObject );
		}
		foreach ( var dragonBallIcon in dragonBallIconList )
		{
			Destroy( dragonBallIcon.gameObject );
		}
		foreach ( var cardObj in cardObjList )
		{
			Destroy( cardObj );
		}

		ListViewOkButton.gameObject.SetActive(false);

		// 次の処理へ
		SetNextPhase( Phase.CardView );
	}
	
	// カードひとつ表示
	private IEnumerator CardViewCoroutine()
	{
		// Starts ViewCoroutine by name with one argument and waits for it to finish before moving
		// to End.
		yield return StartCoroutine( "ViewCoroutine", ViewType.New );

		// 処理終了
		SetNextPhase( Phase.End );
	}

	// 全て DragonBall だったら
	private bool isDragonBallView()
	{
		bool result = true;
		foreach (CardInfo c in CardList)
		{
			if (c.dragonBallId == -1)
			{
				result = false;
			}
		}
		return result;
	}
	
	// ドラゴンボール表示
	private IEnumerator DragonBallViewCoroutine()
	{
		yield return StartCoroutine( "ViewCoroutine", ViewType.DragonBall );
		
		// 処理終了
		SetNextPhase( Phase.End );
	}

	// カードひとつ表示
	private IEnumerator ViewCoroutine( ViewType type )
	{
		yield return null;  // レイヤー定義をするためにPrefabを1Fだけ待つ

		int cardCnt = 0;
		// The New or DragonBall filter applies only with two or more cards; a single card is
		// always shown.
		bool isMultiGacha = CardList.Count >= 2;
		int jingleId = -1;
		while( cardCnt < CardList.Count )
		{
			// 演出タイプに合わせてカード差分
			if ( type == ViewType.New )
			{
				// 新規でない場合はスキップ
				if ( isMultiGacha && !CardList[ cardCnt ].isNew )
				{
					++cardCnt;
					continue;
				}
			}
			else
			{
				// ドラゴンボールでない場合はスキップ
				if ( isMultiGacha && (CardList[ cardCnt ].dragonBallId == -1) )
				{
				    ++cardCnt;
				    continue;
				}
			}

			var curCard = CardList[ cardCnt ];

			SsSprite topEffect = null;
			SsSprite bottomEffect = null;
			SsSprite dragonballEffect = null;

			// The base scale that every card scale step below multiplies.
			var defScale = CardBase.transform.localScale;

			// Compares by numeric order, so S_Rare and every value above it take the delayed,
			// shaking reveal.
			bool isRareEffect = curCard.rarity >= CardRarity.S_Rare;

			// 枚数や演出時間に応じてPrefabを使い分け
			if ( isMultiGacha || isRareEffect )
			{
				topEffect = Instantiate<SsSprite>( GetSsCardViewMultiTopPrefabOfRarity( curCard.rarity ) );
				bottomEffect = Instantiate<SsSprite>( GetSsCardViewMultiBottomPrefabOfRarity( curCard.rarity ) );
			}
			else
			{
				topEffect = Instantiate<SsSprite>( GetSsCardViewTopPrefabOfRarity( curCard.rarity ) );
				bottomEffect = Instantiate<SsSprite>( GetSsCardViewBottomPrefabOfRarity( curCard.rarity ) );
			}

			// 表示位置を調整
			topEffect.GetComponent<Renderer>().sortingLayerName = layerName;
			bottomEffect.GetComponent<Renderer>().sortingLayerName = layerName;
			topEffect.transform.SetParent(this.transform, false);
			bottomEffect.transform.SetParent(this.transform, false);

			// リーク気味のためLoopPlayを初期化
			{
				// Any SsLoopPlay on the fresh clones is reset before they play.
				var loopTop = topEffect.GetComponent<SsLoopPlay>();
				var loopBtm = bottomEffect.GetComponent<SsLoopPlay>();
				if ( loopTop ) loopTop.Reset();
				if ( loopBtm ) loopBtm.Reset();
			}

			// NEW表示
			if ( type == ViewType.New && curCard.isNew )
			{
				// The shared template itself is shown at frame 50; it is reset to frame 0 and
				// hidden again after the OK click.
				SsNewIcon.gameObject.SetActive(true);
				SsNewIcon.AnimFrame = 50.0f;
				SsNewIcon.Play();
			}

			// DB表示
			if ( type == ViewType.DragonBall )
			{
				int dragonBallId = curCard.dragonBallId;

				if(dragonBallId != -1)
				{
					// A dragon ball icon clone is played once per shown card, and the DB sound
					// plays even when the card has no id.
					dragonballEffect = Instantiate<SsSprite>(GetSsDragonBallIconPrefab(dragonBallId));
					dragonballEffect.GetComponent<Renderer>().sortingLayerName = layerName;
					dragonballEffect.transform.SetParent(this.transform, false);
					dragonballEffect.gameObject.SetActive(true);
					
					dragonballEffect.AnimFrame = 0;
					dragonballEffect.PlayCount = 1;
					dragonballEffect.Play();
				}

				// DB獲得音
				DSM.Play( "SE", "42_db" );
			}

			int rare_id = (int) curCard.rarity;
			// Without a matching image the rarity image is left as it was.
			if (m_RareImages.Count > rare_id)
			{
				CardRarityImage.SetActive(true);
				CustomImage img = CardRarityImage.GetComponent<CustomImage>();
				img.sprite = m_RareImages[rare_id];
			}

			switch( curCard.rarity )
			{
			// The jingle handle is kept so the jingle can be stopped after the OK click.
			case CardRarity.Common:			jingleId = DSM.Play( "BGM", "03_jingle01_normal" );		break;
			case CardRarity.Rare:			jingleId = DSM.Play( "BGM", "06_jingle02_rare" );		break;
			case CardRarity.S_Rare:			jingleId = DSM.Play( "BGM", "58_jingle07_superrare" );	break;
			case CardRarity.L_Rare:
			case CardRarity.Promo:
			case CardRarity.Secret:
											jingleId = DSM.Play( "BGM", "59_jingle08_legendrare" );  break;
			}

			GameObject cardObj;

			// カードが廻る演出
			if ( !isRareEffect && !isMultiGacha )
			{
				// カード固定SE
				DSM.Play( "SE", "70_CardFix" );

				// エフェクト待機
				while ( topEffect.AnimFrame < 15 ) yield return null;

				// カードを生成
				int cardId = curCard.id;
				Sprite sprite = curCard.sprite;
				cardObj = Instantiate<GameObject>( CardBase );
				cardObj.GetComponent<Renderer>().sortingLayerName = layerName;
				cardObj.GetComponent<Renderer>().material.mainTexture = sprite.texture;
				cardObj.transform.localScale = defScale * 0.6f;
				cardObj.transform.SetParent(this.transform, false);
				cardObj.SetActive(true);

				// カードが大きくなる演出
				while ( topEffect.AnimFrame <= 20 )
				{
					const float toFrame = 5.0f;
					float curFrame = topEffect.AnimFrame - 15.0f;
					float curRate = curFrame / toFrame;
					float scaleAnim = 0.6f + 0.15f * curRate; // 0.6 -> 0.75
					cardObj.transform.localScale = defScale * scaleAnim;
					yield return null;
				}
				cardObj.transform.localScale = defScale * 0.75f;
			}
			else
			{
				// レアカード演出はカードが出現するまでのタイムラグがあるので調整
				float delayFrame = (isRareEffect) ? 20 : 0;

				// カードを生成
				int cardId = curCard.id;
				Sprite sprite = curCard.sprite;
				cardObj = Instantiate<GameObject>( CardBase );
				cardObj.GetComponent<Renderer>().sortingLayerName = layerName;
				cardObj.GetComponent<Renderer>().material.mainTexture = sprite.texture;
				// The card starts at 5 times its base scale and shrinks to land.
				cardObj.transform.localScale = defScale * 5.0f;
				cardObj.transform.SetParent(this.transform, false);
				cardObj.SetActive(true);

				// カード振動制御
				IEnumerator shakeCoroutine = null;
				Vector3 basePos = cardObj.transform.localPosition;
				if ( delayFrame > 0 )
				{
					// L_Rare, Promo and Secret pass 300 and 0.015 to Shaker2D, while S_Rare and
					// any other rare value pass 150 and 0.02. The duration argument is
					// delayFrame/60, which is 20/60 ≈ 0.33.
					float MaxPower = ((curCard.rarity == CardRarity.L_Rare || curCard.rarity == CardRarity.Promo || curCard.rarity == CardRarity.Secret) ? 300.0f : 150.0f);
					float power = ((curCard.rarity == CardRarity.L_Rare || curCard.rarity == CardRarity.Promo || curCard.rarity == CardRarity.Secret) ? 0.015f : 0.02f);
					shakeCoroutine = UtilityFunc.Shaker2D( cardObj.transform, delayFrame/60, MaxPower, power );
					StartCoroutine( shakeCoroutine );
				}

				// ディレイ中待機
				while ( topEffect.AnimFrame <= delayFrame ) yield return null;

				// カード振動制御を解除
				if ( shakeCoroutine != null )
				{
					// The shake is stopped and the position captured before it started is
					// restored, so the card lands where it was placed.
					StopCoroutine( shakeCoroutine );
					cardObj.transform.localPosition = basePos;
				}

				// カード固定SE
				DSM.Play( "SE", "70_CardFix" );

				// カードが出たと同時に縮む演出
				while ( topEffect.AnimFrame <= (10.0f + delayFrame) )
				{
					const float toFrame = 10.0f;
					float curFrame = topEffect.AnimFrame - delayFrame;
					float curRate = curFrame / toFrame;
                    // Shrinks from 5.0 to 0.7 over the 10 frames after the delay. Example for a
                    // rare card: AnimFrame 25 gives a rate of 0.5 and a scale of 2.85.
                    float scaleAnim = 5.0f - 4.3f * curRate; // 5.0 -> 0.7
					cardObj.transform.localScale = defScale * scaleAnim;
					yield return null;
				}

				// 縮んでから大きくなる演出
				while ( topEffect.AnimFrame < (16f + delayFrame) )
				{
					const float toFrame = 5.0f;
					// Grows from 0.7 to 0.8 over the next 5 frames. Example: frame 15 plus
					// delayFrame gives a rate of 1.0 and a scale of 0.8.
					float curFrame = topEffect.AnimFrame - 10f - delayFrame;
					float curRate = curFrame / toFrame;
					float scaleAnim = 0.7f + 0.1f * curRate; // 0.7 -> 0.8
					cardObj.transform.localScale = defScale * scaleAnim;
					yield return null;
				}

				// 大きくなってから小さくなる演出
				while ( topEffect.AnimFrame < (26f + delayFrame) )
				{
					const float toFrame = 10.0f;
					// Counts from frame 15 while the loop starts near 16, so the scale begins just
					// under 0.8. Example: frame 20 plus delayFrame gives a rate of 0.5 and a scale
					// of 0.775.
					float curFrame = topEffect.AnimFrame - 15f - delayFrame;
					float curRate = curFrame / toFrame;
					float scaleAnim = 0.8f - 0.05f * curRate; // 0.8 -> 0.75
					cardObj.transform.localScale = defScale * scaleAnim;
					yield return null;
				}
				// Both paths end at 0.75 times the base scale regardless of frame timing.
				cardObj.transform.localScale = defScale * 0.75f;
			}

			yield return new WaitForSeconds(0.2f);

			// カードの詳細を確認できるように
			GameObject clickRect = null;
			GameObject canvasCardDetail = null;
			{
				// A detail canvas is created per card and is opened only from the click handler
				// below.
				canvasCardDetail = Instantiate( m_CanvasCardDetailPrefab );
				canvasCardDetail.transform.SetParent(this.gameObject.transform, false);
				
				// 2dなインゲームオブジェクトなのでRendererで以下追加処理必要
				clickRect = new GameObject();
				clickRect.name = "cardClickRect";
				clickRect.transform.SetParent(this.gameObject.transform, false);
				
				var clickRectRectTransform = clickRect.AddComponent<RectTransform>();
				var cardObjBounds  = cardObj.GetComponent<MeshFilter>().mesh.bounds;
				Transform rTra = cardObj.GetComponent<Transform>();
				// Sized from the mesh's x and z extents times the card's x and y scale. Example:
				// extents of 2 by 3 at scale 0.75 give 1.5 by 2.25.
				clickRectRectTransform.sizeDelta = new Vector2( cardObjBounds.size.x * rTra.localScale.x/*width*/, cardObjBounds.size.z * rTra.localScale.y/*depth*/);
				clickRectRectTransform.anchoredPosition = new Vector2(rTra.localPosition.x, rTra.localPosition.y);
				
				var custom = clickRect.AddComponent<CustomImage>();
				// Fully transparent: it only receives clicks and draws nothing visible.
				custom.color = new Color( 1, 1, 1, 0 );
				
				var clickEvent = clickRect.AddComponent<EventButton>();
				clickEvent.SetPointerClickProc(() =>
								               {
								               			canvasCardDetail.SetActive(true);
														var cardDetailCanvas = canvasCardDetail.GetComponent<CanvasCardDetail>();
														// The detail view opens on the Top layer at order 75
														// for the current card's id and closes on its own
														// click.
														cardDetailCanvas.SetSortingLayerName( "Top" );
														cardDetailCanvas.SetOrderInLayer( 75 );
														cardDetailCanvas.SetOnClickProc( () =>
														{
															cardDetailCanvas.Close();
														});
														cardDetailCanvas.SetCardID(curCard.id.ToString());
														RectTransform trect = cardDetailCanvas.GetComponent<RectTransform>();
														trect.sizeDelta = new Vector2(1136, 1136); // bgLock.
														// Set to 1136 by 1136 and pushed to z -100.
														trect.anchoredPosition3D = new Vector3(trect.anchoredPosition.x, trect.anchoredPosition.y, -100);
								               			cardDetailCanvas.Open();
														
								               });
			}

			// 処理を進められるようにボタン表示
			CanvasButton okButton = Instantiate( CardViewOkButton );
			{
				// Each card gets its own OK button clone; the loop polls a flag set by that
				// button's click handler.
				bool isPush = false;
				UnityEngine.Events.UnityAction funcOnPush = () => { isPush = true; };
				okButton.transform.SetParent(this.transform, false);
				okButton.gameObject.SetActive(true);
				okButton.m_EventBtn.SetPointerClickProc( funcOnPush );
				while ( !isPush ) yield return null;
			}
			
			// Stops this card's jingle, if one was started.
			if ( jingleId >= 0 )
			{
				DSM.Stop( jingleId );
			}
			
			yield return new WaitForSeconds( 0.1f );

			// 生成物を破棄して終了
			SsNewIcon.AnimFrame = 0.0f;
			// The NEW icon's frame is reset, then one frame passes before the clones are destroyed
			// and the icon is hidden.
			yield return null;
			// Destroys all per-card clones, including the click area and detail canvas, before
			// moving on to the next card.
			Destroy( topEffect.gameObject );
			Destroy( bottomEffect.gameObject );
			SsNewIcon.gameObject.SetActive(false);
			if ( dragonballEffect != null )
			{
				Destroy( dragonballEffect.gameObject );
			}
			Destroy( okButton.gameObject );
			CardRarityImage.SetActive(false);

			Destroy( cardObj );
			Destroy( clickRect );
			Destroy( canvasCardDetail );

			// 次のカードへ
			cardCnt++;
			// Waits one frame before the next card is set up.
			yield return null;
		}
	}
#endregion
}
