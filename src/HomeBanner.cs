/*
 * Runs a banner carousel with two reused banner objects: the main one at centre and the sub one
 * parked 750 units to one side. Awake creates both from the prefab. Init takes the banner list,
 * shows arrows and mask only for more than one banner, fills the main banner and lays out one
 * clickable mark per banner. A scroll, from an arrow or the auto-scroll timer in Update, swaps the
 * two objects' roles, loads the neighbouring entry into the new main and tweens it to centre while
 * the old one slides out. ScrollTweenFinish relights the matching mark once both tweens end.
 * Clicking the main banner turns a "Unity.call(" link into a menu state for GetJumpState and
 * GetJumpToFade, or else opens the URL.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// ホームのバナー
/// </summary>
public class HomeBanner : MonoBehaviour
{
	/// <summary>
	/// バナー情報
	/// </summary>
	[System.Serializable]
	public class BannerInfo
	{
		public string			m_URL;
		public Sprite			m_Sprite;

		public BannerInfo( string url )
		{
			m_URL		=	url;
			m_Sprite	=	null;
		}
	}

	//! バナーのオブジェのプレハブ
	[SerializeField] private GameObject			m_BannerObjPrefab = null;
	//! バナーのオブジェの親Transform
	[SerializeField] private Transform			m_BannerParent = null;
	//! バナーのオブジェのマスク
	[SerializeField] private Mask				m_BannerMask = null;
	//! バナーのオブジェのマスクのImage
	[SerializeField] private Image				m_BannerMaskImage = null;

	//! 左矢印アイコンの矩形（スクロール時のみ表示する）
	[SerializeField] private RectTransform		m_LeftArrowRect = null;
	//! 右矢印アイコンの矩形（スクロール時のみ表示する）
	[SerializeField] private RectTransform		m_RightArrowRect = null;

	//! バナーのリスト
	private List<BannerInfo>					m_BannerList;
	//! バナーのマーク
	private List<GameObject>					m_BannerMark;

	//! メインに表示するバナー
	private BannerObj							m_BannerMain;
	//! サブに表示するバナー
	private BannerObj							m_BannerSub;

	//! 遷移するときのステート
	private MenuSceneMain.MenuState				m_JumpState = MenuSceneMain.MenuState.None;
	//! フェードをするかどうか
	private bool								m_JumpToFade = false;

	//! エフェクト用画像
	[SerializeField] private Sprite				m_BannerEfefctSprite = null;

	//! バナー大別クリック可否
	[SerializeField] private bool				m_BannerClickEnable = false;
	//! バナー矢印クリック可否
	[SerializeField] private bool				m_ArrowClickEnable = false;
	//! バナーマークのオブジェのプレハブ
	[SerializeField] private GameObject			m_HomeBannerMarkPrefab = null;

	//! バナーのオブジェの名前（メイン）
	private const string						BANNER_NAME_MAIN = "BannerMain";
	//! バナーのオブジェの名前（サブ）
	private const string						BANNER_NAME_SUB = "BannerSub";

	//! バナーを外に出すときの座標
	private const float							BANNER_OUT_POS_X		=	750f;
	//! バナーをスクロールするときの時間
	private const float							BANNER_SCROLL_TIME		=	0.38f;
	//! バナーをスクロールするときの補間
	private const LeanTweenType					BANNER_SCROLL_EASE		=	LeanTweenType.easeOutSine;

	//! 自動スクロールの時間
	private const float							AUTO_SCROLL_TIMER = 4.6f;

	//! バナーマークの間隔
	private const float							BANNER_MARK_INTERVAL = -48f;

	//! バナーがスクロールするかどうか
	private bool								m_NeedScroll = false;
	//! トゥイーン中かどうか
	private bool								m_NowTween = false;
	//! 自動スクロール可否
	[SerializeField] private bool				m_AutoScrollEnable = false;
	//! 自動スクロールのタイマー
	private float								m_AutoScrollTimer = 0f;

	/// <summary>
	/// バナークリック可否
	/// </summary>
	/// <param name="enable"> バナークリックするかどうか</param>
	public void SetBannerClickEnable( bool enable )
	{
		m_BannerClickEnable = enable;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="banner_list"> バナーのリスト </param>
	/// <param name="start_banner"> 指定したバナー画像から開始する場合設定 </param>
	public void Init( List<BannerInfo> banner_list, int start_banner = 0 )
	{
		m_BannerList = banner_list;

		// With one banner there is nothing to scroll: arrows, mask and the parked sub banner are
		// hidden, and Update's auto-scroll never runs.
		m_NeedScroll = ( m_BannerList.Count > 1 );
		m_RightArrowRect.gameObject.SetActive( m_NeedScroll );
		m_LeftArrowRect.gameObject.SetActive( m_NeedScroll );
		m_BannerMask.enabled = m_NeedScroll;
		m_BannerMaskImage.enabled = m_NeedScroll;
		m_BannerSub.gameObject.SetActive( m_NeedScroll );

		// GetBannerIdx wraps start_banner into range, e.g. 5 with 3 banners becomes (5 + 0 + 3) %
		// 3 = 2.
		setMainBanner( start_banner );
		// バナーマークの初期化
		m_BannerMark = new List<GameObject>();

		// バナーマークが枠内に収まりきらない場合間隔を狭くする
		float mark_interval = BANNER_MARK_INTERVAL;
		RectTransform home_banner_rect = GetComponent<RectTransform>();
		RectTransform mark_prefab_rect = m_HomeBannerMarkPrefab.GetComponent<RectTransform>();
		// Marks need Count × 48 plus one mark's width. Example: 10 banners, 20-wide marks and a
		// 400-wide rect need 500, so lack is -100 and the interval becomes -48 + 100 / 10 = -38,
		// packing the marks tighter.
		if ( ( home_banner_rect.rect.width <= banner_list.Count * ( BANNER_MARK_INTERVAL * -1f ) + mark_prefab_rect.rect.width ) )
		{
			// 指定枠に収まりきらない分
			float lack_width = home_banner_rect.rect.width - ( banner_list.Count * ( BANNER_MARK_INTERVAL * -1f ) + mark_prefab_rect.rect.width );
			// バナーマークの感覚を狭める
			mark_interval = BANNER_MARK_INTERVAL + ( -lack_width / banner_list.Count );

			// Clamping to 0 stacks the marks on one spot instead of reversing their order.
			if ( mark_interval > 0f )
			{
				mark_interval = 0f;
			}
		}

		for ( int idx = 0; idx < banner_list.Count; idx++ )
		{
			GameObject home_banner_mark = Instantiate<GameObject>( m_HomeBannerMarkPrefab );
			home_banner_mark.transform.SetParent( transform, false );
			RectTransform rect = home_banner_mark.GetComponent<RectTransform>();
			// Marks run rightward from 340 + interval × Count; with 3 banners at -48 they sit at x
			// 196, 244 and 292, index 0 leftmost.
			float anchoredPosX = 340f + mark_interval * banner_list.Count;
			rect.anchoredPosition = new Vector3( anchoredPosX - ( idx * mark_interval ), 100f, 1f );
			EventButton button = home_banner_mark.GetComponent<EventButton>();
			// Every mark shares ClickBannerMark, which reads the Index set below to pick the
			// banner.
			button.SetPointerClickProc(ClickBannerMark);
			HomeBannerMark homebannermark = home_banner_mark.GetComponent<HomeBannerMark>();
			homebannermark.Index = idx;

			// メインのバナーが0番目なので最初はライトを付けておく
			homebannermark.SetMarkLightActive( start_banner == idx );
			m_BannerMark.Add( home_banner_mark );
		}

		m_JumpState = MenuSceneMain.MenuState.None;
		m_JumpToFade = false;
	}

	/// <summary>
	/// フェード用のイメージ取得
	/// </summary>
	/// <returns> フェードで色替えするイメージ群 </returns>
	public List<Image> GetFadeImages()
	{
		List<Image> ret = new List<Image>();
		ret.Add( m_BannerMain.m_EffectImage );
		ret.Add( m_BannerSub.m_EffectImage );

		return ret;
	}

	private void Awake()
	{
		// バナーのオブジェの生成＋初期化
		{
			// These two objects serve the whole carousel; ScrollTween swaps which one is main and
			// renames them to match.
			GameObject banner_obj = Instantiate<GameObject>( m_BannerObjPrefab );
			banner_obj.name = BANNER_NAME_MAIN;
			banner_obj.transform.SetParent( m_BannerParent, false );
			m_BannerMain = banner_obj.GetComponent<BannerObj>();
			m_BannerMain.m_EffectImage.sprite = m_BannerEfefctSprite;
			m_BannerMain.m_Button.SetPointerClickProc( ClickBanner );
			m_BannerMain.m_Button.SetScaleSize( 1.05f );
		}

		{
			GameObject banner_obj = Instantiate<GameObject>( m_BannerObjPrefab );
			banner_obj.name = BANNER_NAME_SUB;
			banner_obj.transform.SetParent( m_BannerParent, false );
			m_BannerSub = banner_obj.GetComponent<BannerObj>();
			m_BannerSub.m_EffectImage.sprite = m_BannerEfefctSprite;
			m_BannerSub.m_Button.SetPointerClickProc( ClickBanner );
			// サブの方はちょっと端によけておく
			m_BannerSub.m_Rect.localPosition = new Vector3( -BANNER_OUT_POS_X, 0f );
			m_BannerSub.m_Button.SetScaleSize( 1.05f );
		}
	}

	private void Update()
	{
		// Auto-scroll pauses during a tween, and since ScrollTween resets the timer it moves to
		// the next banner every 4.6 s.
		if ( m_NeedScroll && m_AutoScrollEnable && m_NowTween == false )
		{
			m_AutoScrollTimer += Time.deltaTime;
			if ( m_AutoScrollTimer > AUTO_SCROLL_TIMER )
			{
				ScrollTween( false );
			}
		}
	}

	private void ClickBanner( GameObject obj, PointerEventData event_data )
	{
		// Clicks are routed by object name, not by reference, because the two objects trade roles
		// on every scroll.
		if ( obj.name == BANNER_NAME_MAIN )
		{
			ClickMainBanner( m_BannerMain.m_URL );
		}
		else if ( obj.name == BANNER_NAME_SUB )
		{
			ClickSubBanner();
		}
	}

	private void ClickBannerMark( GameObject obj, PointerEventData event_data )
	{
		// A mark click mid-tween is ignored; otherwise the main banner's content changes in place,
		// with no tween, and the auto-scroll timer restarts.
		if (m_NowTween)
		{
			return;
		}

		HomeBannerMark banerHomeBannerMark = obj.GetComponent<HomeBannerMark>();
		setMainBanner( banerHomeBannerMark.Index );
		foreach (var homeBannerMark in m_BannerMark)
		{
			HomeBannerMark eachHomeBannerMark = homeBannerMark.GetComponent<HomeBannerMark>();
			eachHomeBannerMark.SetMarkLightActive(false);
		}

		banerHomeBannerMark.SetMarkLightActive( true );

		m_AutoScrollTimer = 0.0f;
	}

	/// <summary>
	/// バナーがクリックされた時のイベント
	/// </summary>
	/// <param name="URL">バナーのURL</param>
	public void ClickMainBanner( string URL )
	{
		DSM.Play( "SE", "13_decide" );

		m_JumpState = MenuSceneMain.MenuState.None;
		m_JumpToFade = false;

		// Example: "Unity.call(abc)" is 15 characters and the prefix 11, so Substring(11, 15 - 12)
		// yields "abc", dropping the last character.
		int pair_index = "Unity.call(".Length;
		if ( string.IsNullOrEmpty( URL ) == false && URL.Length > pair_index && URL.Substring( 0, pair_index ) == "Unity.call(" )
		{
			// ref lets JumpToEvent.GetState set m_JumpToFade, read later through GetJumpToFade.
			m_JumpState = JumpToEvent.GetState( URL.Substring( pair_index, URL.Length - ( pair_index + 1 ) ), null, ref m_JumpToFade );
		}

		// A state from an earlier in-game jump is cleared above, so plain links still open after
		// a jump.
		if ( m_JumpState == MenuSceneMain.MenuState.None )
		{
			Application.OpenURL( URL );
		}
	}

	/// <summary>
	/// サブのバナーがクリックされた時のイベント
	/// </summary>
	public void ClickSubBanner()
	{
	}

	/// <summary>
	/// 左矢印クリック
	/// </summary>
	public void ClickLeftArrow()
	{
		if ( !m_ArrowClickEnable )
		{
			return;
		}

		ScrollTween( true );
	}

	/// <summary>
	/// 右矢印クリック
	/// </summary>
	public void ClickRightArrow()
	{
		if ( !m_ArrowClickEnable )
		{
			return;
		}

		ScrollTween( false );
	}

	/// <summary>
	/// 外部サイトに飛ぶ際のカスタムURLでの飛び先
	/// </summary>
	/// <returns>遷移先</returns>
	public MenuSceneMain.MenuState GetJumpState()
	{
		// None when the last click opened a plain URL or no banner has been clicked since Init.
		return m_JumpState;
	}

	/// <summary>
	/// 外部サイトに飛ぶ際のカスタムURLを踏んだ際のフェード設定
	/// </summary>
	/// <returns>フェードするか</returns>
	public bool GetJumpToFade()
	{
		return m_JumpToFade;
	}

	//! スクロールするトゥイーン
	/// <param name="right_scroll"> 右にスクロールする場合True </param>
	private void ScrollTween( bool right_scroll )
	{
		float track_time_main = 0f;
		float track_time_sub = 0f;
		float main_end_pos = 0f;

		m_AutoScrollTimer = 0f;

		// Mid-tween no new entry is loaded: reversing direction swaps roles so the outgoing banner
		// heads back to centre, while the same direction only restarts the tweens from where the
		// banners are.
		if ( m_NowTween )
		{
			if ( ( right_scroll && m_BannerMain.m_Rect.position.x > m_BannerSub.m_Rect.position.x ) ||
				( !right_scroll && m_BannerMain.m_Rect.position.x < m_BannerSub.m_Rect.position.x ) )
			{
				BannerObj wk = m_BannerMain;
				m_BannerMain = m_BannerSub;
				m_BannerSub = wk;
			}
		}
		else
		{
			// The old main becomes the sub; the new main takes the neighbouring entry and is
			// placed on the side it enters from, the left for a right scroll.
			BannerObj wk = m_BannerMain;
			m_BannerMain = m_BannerSub;
			m_BannerSub = wk;

			float sub_pos = 0f;
			if ( right_scroll )
			{
				m_BannerMain.m_Idx = GetBannerIdx( wk.m_Idx, -1 );
				sub_pos = -BANNER_OUT_POS_X;
			}
			else
			{
				m_BannerMain.m_Idx = GetBannerIdx( wk.m_Idx, 1 );
				sub_pos = BANNER_OUT_POS_X;
			}

			BannerInfo info = m_BannerList[ m_BannerMain.m_Idx ];
			m_BannerMain.m_Image.sprite = info.m_Sprite;
			m_BannerMain.m_URL = info.m_URL;

			m_BannerMain.m_Rect.anchoredPosition = new Vector3( sub_pos, m_BannerMain.m_Rect.anchoredPosition.y );
		}

		if(right_scroll)
		{
			main_end_pos = BANNER_OUT_POS_X;
		}
		else
		{
			main_end_pos = -BANNER_OUT_POS_X;
		}

		// Duration scales with the distance left to centre: from 750 away it takes the full 0.38
		// s, from 375 away 0.19 s.
		track_time_main = Mathf.Abs( -m_BannerMain.m_Rect.anchoredPosition.x / BANNER_OUT_POS_X ) * BANNER_SCROLL_TIME;
		// The outgoing banner is timed the same way by its distance to main_end_pos.
		track_time_sub = Mathf.Abs( ( main_end_pos - m_BannerSub.m_Rect.anchoredPosition.x ) / BANNER_OUT_POS_X ) * BANNER_SCROLL_TIME;

		m_NowTween = true;
		m_BannerMain.m_Tween = true;
		m_BannerSub.m_Tween = true;

		// Button scaling is off while the banners move and comes back in ScrollTweenFinish once
		// both stop.
		EventButtonScale scale = m_BannerMain.GetComponent<EventButtonScale>();
		scale.SetEnable( false );

		scale = m_BannerSub.GetComponent<EventButtonScale>();
		scale.SetEnable( false );

		// Any running tween is cancelled so only the new moves drive the banners.
		if( LeanTween.isTweening( m_BannerMain.gameObject ) )
		{
			LeanTween.cancel( m_BannerMain.gameObject );
		}

		if(LeanTween.isTweening(m_BannerSub.gameObject))
		{
			LeanTween.cancel(m_BannerSub.gameObject);
		}

		// All marks go dark during the scroll; ScrollTweenFinish lights the new main's mark.
		foreach(var homeBannerMark in m_BannerMark)
		{
			var home_banner_mark = homeBannerMark.GetComponent<HomeBannerMark>();
			home_banner_mark.SetMarkLightActive(false);
		}

		m_BannerMain.name = BANNER_NAME_MAIN;
		m_BannerSub.name = BANNER_NAME_SUB;

		LeanTween.moveLocalX( m_BannerMain.gameObject, 0f, track_time_main ).setEase( BANNER_SCROLL_EASE ).setOnComplete( () =>
		{
			ScrollTweenFinish( true );
		} );

		LeanTween.moveLocalX( m_BannerSub.gameObject, main_end_pos, track_time_sub ).setEase( BANNER_SCROLL_EASE ).setOnComplete( () =>
		{
			ScrollTweenFinish( false );
		});
	}

	//! トゥイーン終了イベント
	/// <param name="main_tween"> メインの移動終了の場合True </param>
	private void ScrollTweenFinish( bool main_tween )
	{
		if ( main_tween )
		{
			m_BannerMain.m_Tween = false;
		}
		else
		{
			m_BannerSub.m_Tween = false;
		}

		// Only when both flags are clear is the scroll over, which frees m_NowTween for arrows,
		// marks and auto-scroll.
		if ( m_BannerMain.m_Tween == false && m_BannerSub.m_Tween == false )
		{
			EventButtonScale scale = m_BannerMain.GetComponent<EventButtonScale>();
			scale.SetEnable( true );

			scale = m_BannerSub.GetComponent<EventButtonScale>();
			scale.SetEnable( true );

			if ( m_BannerMain.m_Idx < m_BannerMark.Count )
			{
				HomeBannerMark home_banner_mark = m_BannerMark[m_BannerMain.m_Idx].GetComponent<HomeBannerMark>();
				home_banner_mark.SetMarkLightActive( true );
			}

			m_NowTween = false;
		}
	}

	/// <summary>
	/// バナーの順番取得
	/// </summary>
	/// <param name="idx"> 開始するIndex </param>
	/// <param name="ofs"> Indexの間隔 </param>
	/// <returns></returns>
	private int GetBannerIdx( int idx, int ofs )
	{
		int max = m_BannerList.Count;
		// Adding max keeps a -1 offset non-negative: index 0 with 4 banners gives (0 - 1 + 4) % 4
		// = 3, the last entry.
		return ( idx + ofs + max ) % max;
	}

	/// <summary>
	/// メイン画面のバナー設定
	/// </summary>
	/// <param name="idx"> 設定するバナーの番号 </param>
	private void setMainBanner( int idx )
	{
		m_BannerMain.m_Idx = GetBannerIdx( idx, 0 );

		BannerInfo info = m_BannerList[ m_BannerMain.m_Idx ];
		m_BannerMain.m_Image.sprite = info.m_Sprite;
		m_BannerMain.m_URL = info.m_URL;
	}
}
