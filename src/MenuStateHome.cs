/*
 * Home menu screen, driven as a phase machine by the base class's per-frame update. Start sets up
 * the parent scene UI, the banner, and pulse effects for the battle icons, then enters
 * CONNECT_COMMON. That phase fills the banner lists and starts async sprite loads. LOAD_WAIT waits
 * until every banner for the current language has a sprite, then fades or slides the screen in.
 * IN, LOGIN_BONUS_CHECK and INFOMATION_DIALOG lead to UPDATE, the only phase in which button
 * clicks are accepted. Any exit goes through StateOut, then the OUT slide, then EXIT, which
 * finishes the state, and Destroy releases the loaded sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class MenuStateHome : MenuStateBase
{

	public enum BTN
	{
		NONE = 0,
		BATTLE,
		SCAN,
	}

	const float stampCallBackTime = 0.2f;

	private readonly Vector3 DIGITAL_ITEM_POS = new Vector3( -190.0f , 99.0f , 0.0f );

	/// <summary>
	/// Phase values go through the base SetPhase as ints. Phases with no case in UpdateProc, such
	/// as DIALOG_WAIT and VIEW_STATUS, idle until a dialog callback sets UPDATE again.
	/// </summary>
	private enum PHASE
	{
		NONE = 0,
		CONNECT_COMMON,
		LOAD_WAIT,
		IN,
		WAIT_CONNECT,
		DRAGONBALL_COMPLETE,
		DAILY_BONUS_CHECK,
		DAILY_BONUS_GET,
		SCAN_STAMP_BONUS_CHECK,
		SCAN_STAMP_BONUS_GET,
		LOGIN_BONUS_CHECK,
		TOURNAMENT_GASHA_CHECK,
		INFOMATION_DIALOG,
		UPDATE,
		VIEW_STATUS,
		DIALOG_WAIT,
		OUT,
		EXIT,
	}

	[SerializeField] private GameObject m_HomeBannerPrefab;
	[SerializeField] private GameObject m_UserStatusDialogPrefab;
	[SerializeField] private GameObject m_BattleButton;
	[SerializeField] private GameObject m_OptionButton;
	[SerializeField] private GameObject m_CharBG;
	[SerializeField] private Canvas m_CharBgCanvas;
	[SerializeField] private Sprite m_MissionIconImage;
	[SerializeField] private Sprite m_TournamentIconImage;
	[SerializeField] private List<GameObject> m_BattleIconList;
	[SerializeField] private Sprite m_LotteryIconImage;

	/// <summary>
	/// One banner list per supported language; LOAD_WAIT shows only one of them.
	/// </summary>
	private List<HomeBanner.BannerInfo> m_BannerInfo;
	private List<HomeBanner.BannerInfo> m_BannerInfo_FR;
	private List<HomeBanner.BannerInfo> m_BannerInfo_IT;
	private List<ScanReward> m_ScanRewardList;
	private HomeBanner m_HomeBanner;
	private CanvasDialog m_Dialog;
	private bool m_IsSlideIn = false;
	private UserStatusDialog m_UserStatusDialog;
	private int m_LotteryEndAt = 0;
	private bool m_IsMissionOpen;
	private bool m_IsTournamentOpen;
	/// <summary>
	/// Set true in Start, so LOAD_WAIT waits only on banner sprites.
	/// </summary>
	private bool m_IsMyIconLoaded;
	private Sprite m_WinningSprite;

	// Use this for initialization
	void Start()
	{

		// If the menu fade-out has not ended, the screen is placed off-screen now so it isn't seen
		// in place before the slide-in.
		m_IsSlideIn = !m_ParentScene.IsMenuFadeOutEnded();
		if (m_IsSlideIn)
		{
			SlideInReady();
		}

		m_ParentScene.SetReturnBtnEnable(false);
		m_ParentScene.SetStateChangeButtonVisible(true);
		m_ParentScene.SetUserStatusVisible(true);

		m_IsMyIconLoaded = true;

		m_CharBgCanvas.sortingLayerName = "GUI";

		GameObject banner = GameObject.Instantiate(m_HomeBannerPrefab);
		banner.transform.SetParent(this.transform, false);
		m_HomeBanner = banner.GetComponent<HomeBanner>();

		m_BannerInfo = new List<HomeBanner.BannerInfo>();
		m_BannerInfo_FR = new List<HomeBanner.BannerInfo>();
		m_BannerInfo_IT = new List<HomeBanner.BannerInfo>();
		m_ScanRewardList = new List<ScanReward>();

		// Each battle icon with an AnimationScale gets a hook that spawns a copy at the start of
		// its scale pulse. The copy fades to transparent and grows to 1.6x over 1 second, then
		// destroys itself.
		if (m_BattleIconList != null && m_BattleIconList.Count > 0)
		{
			foreach (var icon in m_BattleIconList)
			{
				var animScale = icon.GetComponent<AnimationScale>();
				if (animScale != null)
				{
					animScale.SetFirstHalfScaleStartProc((_rect) =>
					{
						var _clone = GameObject.Instantiate(_rect.gameObject).GetComponent<RectTransform>();
						// The copy loses its AnimationScale so it neither pulses nor spawns
						// further copies.
						GameObject.Destroy(_clone.gameObject.GetComponent<AnimationScale>());
						_clone.SetParent(_rect.transform.parent, false);

						float duration = 1;
						LeanTween.color(_clone, new Color(1, 1, 1, 0), duration)
							.setEase(LeanTweenType.easeOutCubic);
						LeanTween.scale(_clone, Vector3.one * 1.6f, duration)
							.setEase(LeanTweenType.easeOutExpo)
							.setOnComplete(() =>
							{
								GameObject.Destroy(_clone.gameObject);
							});
					});
				}

			}
		}

		// Because Start calls SetPhase, the first Update sees IsPhaseInit true and runs
		// CONNECT_COMMON's setup branch.
		SetPhase(PHASE.CONNECT_COMMON);
	}

	protected override void UpdateProc()
	{

		switch ((PHASE)GetPhase())
		{
			case PHASE.CONNECT_COMMON:
				if (IsPhaseInit() == true)
				{
					// Each language list gets four entries.
					m_BannerInfo.Add(new HomeBanner.BannerInfo("http://www.banner-portal.example/shoplist/"));
					m_BannerInfo.Add(new HomeBanner.BannerInfo("http://www.banner-portal.example/cardlist/"));
					m_BannerInfo.Add(new HomeBanner.BannerInfo("http://www.banner-portal.example/product/"));
					m_BannerInfo.Add(new HomeBanner.BannerInfo("http://www.banner-portal.example/"));

					m_BannerInfo_FR.Add(new HomeBanner.BannerInfo("http://www.banner-portal.example/"));
					m_BannerInfo_FR.Add(new HomeBanner.BannerInfo("http://www.banner-portal.example/"));
					m_BannerInfo_FR.Add(new HomeBanner.BannerInfo("http://www.banner-portal.example/"));
					m_BannerInfo_FR.Add(new HomeBanner.BannerInfo("http://www.banner-portal.example/"));
					m_BannerInfo_IT.Add(new HomeBanner.BannerInfo("http://www.banner-portal.example/"));
					m_BannerInfo_IT.Add(new HomeBanner.BannerInfo("http://www.banner-portal.example/"));
					m_BannerInfo_IT.Add(new HomeBanner.BannerInfo("http://www.banner-portal.example/"));
					m_BannerInfo_IT.Add(new HomeBanner.BannerInfo("http://www.banner-portal.example/"));

					// Sprites are requested by index i + 1, so 1 to 4 for each list. Each callback
					// captures its own loop-local entry and fills that entry's sprite when loading
					// ends.
					for (int i = 0; i < m_BannerInfo.Count; ++i)
					{
						var banner = m_BannerInfo[i];
						BannerSpriteManager.LoadAsyncWithCache(i + 1, (sprite) => {
							banner.m_Sprite = sprite;
						});
					}
					for (int i = 0; i < m_BannerInfo_FR.Count; ++i)
					{
						var banner = m_BannerInfo_FR[i];
						BannerSpriteManager.LoadAsyncWithCache(i + 1, (sprite) => {
							banner.m_Sprite = sprite;
						});
					}
					for (int i = 0; i < m_BannerInfo_IT.Count; ++i)
					{
						var banner = m_BannerInfo_IT[i];
						BannerSpriteManager.LoadAsyncWithCache(i + 1, (sprite) => {
							banner.m_Sprite = sprite;
						});
					}

					SetPhase(PHASE.LOAD_WAIT);

				}
				break;

			case PHASE.LOAD_WAIT:
				// The work below re-runs every frame until the chosen list is fully loaded.
				if (m_IsMyIconLoaded == false)
				{
					break;
				}

				bool bannerready = true;
				var bannerInfo = m_BannerInfo;
				// Any language other than FR or IT falls through to the EN list. Only the chosen
				// list's sprites must be loaded before moving on.
				switch (StringTable.Instance.GetLanguage())
				{
					default:
					case StringTable.Localize.EN:
						bannerInfo = m_BannerInfo;
						foreach (var banner in m_BannerInfo)
						{
							if (banner.m_Sprite == null)
							{
								bannerready = false;
							}
						}
						break;
					case StringTable.Localize.FR:
						bannerInfo = m_BannerInfo_FR;
						foreach (var banner in m_BannerInfo_FR)
						{
							if (banner.m_Sprite == null)
							{
								bannerready = false;
							}
						}
						break;
					case StringTable.Localize.IT:
						bannerInfo = m_BannerInfo_IT;
						foreach (var banner in m_BannerInfo_IT)
						{
							if (banner.m_Sprite == null)
							{
								bannerready = false;
							}
						}
						break;
				}
				if (bannerready == false)
				{
					// バナーが1つでも読み込めてなかったら待ち
					break;
				}

				m_HomeBanner.Init(bannerInfo);

				// A fade-in is started only when the fade-out has ended, that is, while the screen
				// is covered.
				if (m_ParentScene.IsMenuFadeOutEnded() == true)
				{
					m_ParentScene.MenuFadeIn(0.2f);
				}

				// Coming from Opening, the screen appears without the slide.
				if (m_ParentScene.GetPrevState() != MenuSceneMain.MenuState.Opening)
				{
					SlideIn();
				}

				SetPhase(PHASE.IN);

				break;

			case PHASE.IN:
				// in終了待ち
				if (m_IsSlide == false && m_ParentScene.IsMenuFade() == false)
				{
					SetPhase(PHASE.LOGIN_BONUS_CHECK);
				}
				break;

			case PHASE.WAIT_CONNECT:
				// 通信終了待ち
				break;

			// ドリームクラフトログインボーナスチェック
			case PHASE.LOGIN_BONUS_CHECK:
				if (IsPhaseInit() == true)
				{
					// ログインボーナスは無し
					SetPhase(PHASE.INFOMATION_DIALOG);
				}
				break;

			case PHASE.INFOMATION_DIALOG:
				if (IsPhaseInit() == true)
				{
					SetPhase(PHASE.UPDATE);
				}
				break;

			case PHASE.UPDATE:
				// A banner tap that picks a target state triggers the same exit as a button, with
				// an optional fade-out.
				if (m_HomeBanner.GetJumpState() != MenuSceneMain.MenuState.None)
				{
					ReqChangeState(m_HomeBanner.GetJumpState());
					if (m_HomeBanner.GetJumpToFade())
					{
						m_ParentScene.MenuFadeOut(0.2f) ;
					}
					// StateOut switches to OUT, so this request is not repeated on the next frame.
					StateOut();
				}
				break;

			case PHASE.OUT:
				if (IsPhaseInit() == true)
				{
					// On the phase's first frame the slide-out begins and raises m_IsSlide, so
					// EXIT comes at the earliest on a later frame.
					SlideOut();
				}

				if (m_IsSlide == false && m_ParentScene.IsMenuFade() == false)
				{
					SetPhase(PHASE.EXIT);
				}
				break;

			case PHASE.EXIT:
				if (IsPhaseInit() == true)
				{
					// Finishing the state makes CanUpdate false, which stops all further
					// UpdateProc calls.
					SetFinishState(true);
				}
				break;
		}

	}

	public override void StateOut()
	{
		// UI buttons are disabled before leaving so no new input arrives during the slide-out.
		m_ParentScene.SetUIBtnEnable(false);
		SetPhase(PHASE.OUT);
	}

	public override void ProcReturnBtn()
	{
		// ホームなのでなにも処理しない
	}

	/// <summary>
	/// Releases every banner sprite that finished loading in all three language lists, along with
	/// the character background sprite and, if present, the winning sprite's texture and sprite.
	/// </summary>
	public override void Destroy()
	{
		foreach (var banner in m_BannerInfo)
		{
			if (banner.m_Sprite != null)
			{
				BannerSpriteManager.Unload(banner.m_Sprite);
			}
		}
		foreach (var banner in m_BannerInfo_FR)
		{
			if (banner.m_Sprite != null)
			{
				BannerSpriteManager.Unload(banner.m_Sprite);
			}
		}
		foreach (var banner in m_BannerInfo_IT)
		{
			if (banner.m_Sprite != null)
			{
				BannerSpriteManager.Unload(banner.m_Sprite);
			}
		}

		if (m_CharBG != null)
		{
			CustomImage charImage = m_CharBG.GetComponent<CustomImage>();
			MenuDigitalItemSpriteManager.Unload(charImage.sprite);
		}
		if (m_WinningSprite != null && m_WinningSprite.texture != null)
		{
			Resources.UnloadAsset(m_WinningSprite.texture);
			Resources.UnloadAsset(m_WinningSprite);
		}
	}

	public void ClickBattleButton()
	{
		// The UPDATE check drops clicks during loading, slide-in, dialogs, the status view and
		// exit.
		if (GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}

		ReqChangeState(MenuSceneMain.MenuState.BattleTop);
		StateOut();
	}

	public void ClickScanButton()
	{
		if (GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}

		// Below the card limit this goes to scanning; at the limit a notice is shown and the phase
		// idles until sethasmax brings it back to UPDATE.
		if (UserCardDataManager.GetNumHasCard() < GameDefine.CARD_HAS_MAX)
		{
			ReqChangeState( MenuSceneMain.MenuState.ScanTop );
			StateOut();
		}
		else
		{
			var message = StringTable.Instance.GetText( "menu_has_card_max" );
			setDialog( message , this.sethasmax );
			SetPhase( PHASE.DIALOG_WAIT );
		}
	}

	public void ClickOptionButton()
	{
		if (GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}

		ReqChangeState( MenuSceneMain.MenuState.OptionGameSetting );
		StateOut();
	}

	public void ClickBannerButton()
	{
		Debug.Log("<color=#ffffff>Banner Click</color>");
	}

	/// <summary>
	/// VIEW_STATUS blocks the other buttons while the status dialog is open. A plain tap closes it
	/// and returns to UPDATE, and the rank button closes it and leaves for the ranking screen.
	/// </summary>
	private void ClickMyicon()
	{
		if (GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}

		SetPhase(PHASE.VIEW_STATUS);
		var obj = GameObject.Instantiate(m_UserStatusDialogPrefab);
		obj.transform.SetParent(this.transform, false);

		var dialog = obj.GetComponent<UserStatusDialog>();
		dialog.Init();
		dialog.Open();

		dialog.SetOnPointerClick(() =>
		{
			dialog.Close(() =>
			{
				SetPhase(PHASE.UPDATE);
				// The dialog object is destroyed only on this path; the ranking path leaves it for
				// the exit.
				GameObject.Destroy(obj);
			});
		});

		dialog.SetOnToRankClick(() =>
		{
			dialog.Close(() =>
			{
				ReqChangeState(MenuSceneMain.MenuState.BattleRanking);
				StateOut();
			});
		});
	}

	/// <summary>
	/// Creates the shared dialog on first use and reuses it after that. Buttons are disabled here
	/// and must be re-enabled by the callback, as sethasmax does.
	/// </summary>
	private void setDialog( string message , Action proc )
	{
		if( m_Dialog == null ) {
			GameObject obj = GameObject.Instantiate( m_ParentScene.m_CanvasDialogPrefab );
			obj.transform.SetParent( this.transform , false );

			m_Dialog = obj.GetComponent<CanvasDialog>();
			m_Dialog.SetSortingLayer( "GUI" );
			m_Dialog.SetOrderInLayer( 25 );
		}
		m_Dialog.Init( message , CanvasDialog.BTN_TYPE.OK , CanvasDialog.SIZE_TYPE.MIDIUM );
		m_Dialog.AddFade();
		m_Dialog.Open();
		m_Dialog.SetOnClickProc( proc );
		m_ParentScene.SetUIBtnEnable(false);
	}

	private void dailyproc()
	{
		// Skipped once a state change is already requested, so a repeated call cannot draw or save
		// a second card.
		if( m_ReqChangeState == false ) {
			m_ParentScene.m_GachaCardList.Clear();

			M_card primitive_card = null;
			if( UserStatusManager.data.is_start_gacha == false ) {
				primitive_card = StartGachaRaffle.Instance.Raffle();
			} else {
				primitive_card = NormalGachaRaffle.Instance.Raffle();
			}

			GachaLotEffect.CardRarity rarity		= GachaLotEffect.GetCardRarity( primitive_card.rarity_id );
			// The card counts as new when the user does not own one with this id yet.
			bool							newflag = ( UserCardDataManager.Get( primitive_card.id ) == null );

			m_ParentScene.m_GachaCardList.Add( new GachaLotEffect.CardInfo( int.Parse( primitive_card.id ) , rarity , newflag , -1 , null ) );

			// 疑似抽選.
			T_card_binder_data	newdata = new T_card_binder_data();
			newdata.user_has_card_id	= UserCardDataManager.GetUserHasCardId();
			newdata.card_id				= primitive_card.id;
			newdata.is_serial_code		= string.Empty;
			newdata.is_rental			= false;
			newdata.start_at			= -1;
			newdata.end_at				= 0;
			// The card entry is added and saved locally, and only after that is the first-gacha
			// flag set and the login time stored.
			UserCardDataManager.Get().Add( newdata );
			UserCardDataManager.Save();

			UserStatusManager.data.is_start_gacha = true;
			UserStatusManager.SetLogin( DateTime.Now.ToLocalTime() );
			UserStatusManager.Save();

			ReqChangeState( MenuSceneMain.MenuState.GachaLotEffect );
			m_ParentScene.MenuFadeOut(0.2f) ;
			StateOut();
			// The dialog is destroyed once its close animation ends; m_Dialog still refers to that
			// object afterwards.
			m_Dialog.Close( ()=>{ GameObject.Destroy( m_Dialog.gameObject ); } );
		}
	}

	private void scanBonusproc()
	{
		// The phase moves on only after the dialog's close callback runs.
		m_Dialog.Close( () =>
		{
			SetPhase( PHASE.SCAN_STAMP_BONUS_GET );
		});
	}

	private void tournamentBonusproc()
	{
		ReqChangeState( MenuSceneMain.MenuState.TournamentGasha );
		m_ParentScene.MenuFadeOut(0.2f) ;
		StateOut();
		m_Dialog.Close( ()=>{ GameObject.Destroy( m_Dialog.gameObject ); } );
	}

	/// <summary>
	/// Hides all battle icons, then shows the tournament icon and then the mission icon in the
	/// first slots, in that order. The list needs as many entries as there are open icons, at most
	/// two, or the indexing throws.
	/// </summary>
	private void setBattleExIcon()
	{
		List<Sprite> iconList = new List<Sprite>();
		foreach (var icon in m_BattleIconList)
		{
			icon.SetActive(false);
		}

		if (m_IsTournamentOpen)
		{
			iconList.Add(m_TournamentIconImage);
		}
		if (m_IsMissionOpen)
		{
			iconList.Add(m_MissionIconImage);
		}

		for (int i = 0; i < iconList.Count; ++i)
		{
			if (m_BattleIconList[i] != null)
			{
				GameObject obj = m_BattleIconList[i];
				var spriteImage = obj.GetComponent<CustomImage>();
				if (spriteImage != null && iconList[i] != null)
				{
					spriteImage.sprite = iconList[i];
					obj.SetActive(true);
				}
			}
		}
	}

	private void sethasmax()
	{
		// Undoes setDialog's button lock and returns to the idle phase.
		m_ParentScene.SetUIBtnEnable( true );
		SetPhase( PHASE.UPDATE );
		m_Dialog.Close( ()=>{ GameObject.Destroy( m_Dialog.gameObject ); } );
	}

	/// <summary>
	/// Returns a fixed UTC instant as seconds since the Unix epoch.
	/// </summary>
	private long GetOfflineStartTime()
	{
		DateTime offlineStartDate = new DateTime();
		offlineStartDate = new DateTime(2016, 10, 31, 14, 59, 59, DateTimeKind.Utc);
		DateTime unixTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return (long)(offlineStartDate - unixTime).TotalSeconds;
	}

}
