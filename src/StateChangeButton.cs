/*
 * Drives the menu's bar of state buttons. Awake anchors the bar, gathers child CanvasButtons whose
 * names parse as BTN into a dictionary with localised labels and click handlers, then hides it.
 * SetOneButtonActive maps a menu state to a BTN, gives that button the active sprite and the rest
 * the inactive one, and plays a click animation over it when the selection changes. UpdateGachaNum
 * and UpdateInfoNum show count badges capped at "99+". A pending state request is read through
 * IsRequestChangeState and GetChangeRequestState and cleared by ResetRequestChangeState.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class StateChangeButton : MonoBehaviour
{
	/// <summary>
	/// CacheButtonDic matches child button names against these values; NONE is skipped when sprites
	/// are assigned.
	/// </summary>
	public enum BTN
	{
		NONE = 0,
		HOME,
		BATTLE,
		CARD_MENU,
		GACHA,
		DIGITAL_ITEM,
		INFOMATION,
		OPTION,
	};
	[SerializeField]
	private Sprite				m_ActiveSprite;
	[SerializeField]
	private Sprite				m_InactiveSprite;
	[SerializeField]
	private Canvas				m_Canvas;
	[SerializeField]
	private CanvasGroup			m_MyCanvasGroup;
	[SerializeField]
	private RectTransform		m_Rect;
	[SerializeField]
	private RectTransform		m_GachaNumBGRect;
	[SerializeField]
	private CanvasGroup			m_GachaNumGroup;
	[SerializeField]
	private Text				m_GachaNumText;
	[SerializeField]
	private RectTransform		m_InfoNumBGRect;
	[SerializeField]
	private CanvasGroup			m_InfoNumGroup;
	[SerializeField]
	private Text				m_InfoNumText;
	[SerializeField]
	private CustomImage			m_InfoChaleng;
	[SerializeField]
	private SsAnimation			m_ClickAnimation;
	[SerializeField]
	private Sprite				m_FriendRequestSprite;
	[SerializeField]
	private Sprite				m_ChallengerSprite;

	/// <summary>
	/// Badge background width for counts up to 99; OVER_NUM_WIDTH is used when a "+" is appended.
	/// </summary>
	private const float			DEFAULT_NUM_WIDTH = 56.0f;
	private const float			OVER_NUM_WIDTH = 70.0f;
	/// <summary>
	/// Filled once by CacheButtonDic; it stays null if no child name parses as a BTN.
	/// </summary>
	private Dictionary<BTN, CanvasButton>	m_ButtonDic;
	private bool				m_IsReqChangeState;
	private MenuSceneMain.MenuState			m_ReqChangeState;
	private bool				m_IsVisible;
	private BTN					m_ActiveBtn;
	private MenuSprite			m_ClickMenuSprite;

	readonly private Color	NUM_COLOR			= new Color(1.0f, 1.0f, 1.0f);
	readonly private Color	MAX_NUM_COLOR		= new Color(0.9f, 0.9f, 0.0f);

	// =========================================================================
	// public methods

	public bool IsRequestChangeState( )
	{
		// A request counts only when the flag is set and the state is not None.
		return m_IsReqChangeState && m_ReqChangeState != MenuSceneMain.MenuState.None;
	}

	public MenuSceneMain.MenuState GetChangeRequestState( )
	{
		return m_ReqChangeState;
	}

	public void ResetRequestChangeState( )
	{
		m_IsReqChangeState = false;
		m_ReqChangeState = MenuSceneMain.MenuState.None;
	}
	
	public void SetVisible( bool visible )
	{
		m_IsVisible = visible;
		// Only alpha changes here; whether the bar takes input is set separately by
		// SetInteractable and SetBlockRaycasts.
		m_MyCanvasGroup.alpha = visible ? 1.0f : 0.0f;
	}

	public void SetInteractable( bool interactable )
	{
		m_MyCanvasGroup.interactable = interactable;
	}
	
	public void SetBlockRaycasts( bool block )
	{
		m_MyCanvasGroup.blocksRaycasts = block;
	}
	
	public void	SetOneButtonActive( MenuSceneMain.MenuState state )
	{
		SetOneButtonActive(CategorizeMenuState( state ));
	}

	public void	SetOneButtonActive( BTN btn )
	{
		BTN oldActiveBtn = m_ActiveBtn;
		m_ActiveBtn = btn;
		CacheButtonDic();
		foreach(KeyValuePair<BTN, CanvasButton> pair in m_ButtonDic)
		{
			if(pair.Key == BTN.NONE)
				continue;

			// 非アクティブスプライトの設定
			if(pair.Key == btn)
			{
				pair.Value.m_BtnImage.sprite = m_ActiveSprite;
			}
			else
			{
				pair.Value.m_BtnImage.sprite = m_InactiveSprite;
			}
		}

		//クリックアニメーション
		if(oldActiveBtn != btn && m_ActiveBtn != BTN.NONE)
		{
			// The animation sprite is built once, parented here and drawn one order above the
			// bar's canvas so that it shows over the buttons.
			if( m_ClickMenuSprite == null )
			{
				GameObject spritePrefab = MenuCommon.InstantiateMenuSsSprite( );
				spritePrefab.transform.SetParent( this.transform, false );
				m_ClickMenuSprite = spritePrefab.GetComponent<MenuSprite>();
				m_ClickMenuSprite.SetSortingLayer( m_Canvas.sortingLayerName );
				m_ClickMenuSprite.SetSortingOrder( m_Canvas.sortingOrder + 1 );
				m_ClickMenuSprite.ChangeAnime( m_ClickAnimation, false );
			}

			// Needs a cached button for m_ActiveBtn; the dictionary indexer throws if no child was
			// named for it.
			m_ClickMenuSprite.transform.position = m_ButtonDic[m_ActiveBtn].transform.position;
			m_ClickMenuSprite.Stop( 0 );
			m_ClickMenuSprite.Play( );
		}
	}

	public void	UpdateGachaNum( )
	{
		int	money = 0;
		string	numStr = string.Empty;
		{
			// Integer division gives the number of normal gachas affordable; with a price of 300,
			// 1000 money gives 3.
			money = UserStatusManager.data.money / GameDefine.NORMAL_GACHA_PRICE;
		}
		// The shown value is clamped to 0..99, so 150 becomes "99+" on the wider background and 42
		// stays "42" on the default one.
		numStr = Mathf.Clamp(money, 0, 99).ToString();
		if( money > 99 )
		{
			numStr += "+";
			m_GachaNumBGRect.sizeDelta = new Vector2( OVER_NUM_WIDTH, m_GachaNumBGRect.sizeDelta.y );
		}
		else
		{
			m_GachaNumBGRect.sizeDelta = new Vector2( DEFAULT_NUM_WIDTH, m_GachaNumBGRect.sizeDelta.y );
		}

		// Zero or negative counts hide the badge while still writing its text.
		if( money <= 0 )
		{
			m_GachaNumGroup.alpha = 0.0f;
		}
		else
		{
			m_GachaNumGroup.alpha = 1.0f;
		}

		m_GachaNumText.text = numStr;
	}

	//お知らせ一覧更新
	public void UpdateInfoNum()
	{
		int	info_num = 0;
		
		// Without user data the count stays 0 and the badge is hidden.
		if(UserStatusManager.data != null)
		{
			info_num = UserStatusManager.data.notice_count;
		}
		
		
		string	numStr = Mathf.Clamp(info_num, 0, 99).ToString();
		if( info_num > 99 )
		{
			numStr += "+";
			
			m_InfoNumBGRect.sizeDelta = new Vector2( OVER_NUM_WIDTH, m_InfoNumBGRect.sizeDelta.y );
		}
		else
		{
			m_InfoNumBGRect.sizeDelta = new Vector2( DEFAULT_NUM_WIDTH, m_InfoNumBGRect.sizeDelta.y );
		}

		if( info_num <= 0 )
		{
			m_InfoNumGroup.alpha = 0.0f;
		}
		else
		{
			m_InfoNumGroup.alpha = 1.0f;
		}
		// The challenge icon is hidden on every update of the count.
		m_InfoChaleng.gameObject.SetActive(false);
		m_InfoNumText.text = numStr;
	}

	public void	UpdateLayout( )
	{
		RectTransform rt = m_Rect;

		// rt and m_Rect are the same transform; both anchors are first pinned to the centre so
		// that the offset below starts from 0.5.
		Vector2 pivot = Vector2.one * 0.5f;
		m_Rect.anchorMax = pivot;
		rt.anchorMin = pivot;

		if(GameDefine.STRETCH_VERTICAL_UI)
		{
			// Example: a 1136x852 screen gives ratio 1, yy 639, height 213 and offset 213/852*0.5
			// = 0.125, moving both anchors' y from 0.5 to 0.375; a screen shorter than yy gives a
			// negative offset that moves the bar up.
			float ratio = Screen.width / 1136f;
			float yy = 639f * ratio;
			float height = Screen. height - yy;

			float anchor_offset = height / Screen.height * 0.5f;
			
			m_Rect.anchorMin -= new Vector2(0f, anchor_offset);
			m_Rect.anchorMax -= new Vector2(0f, anchor_offset);
		}
	}

	public bool					IsVisible( ) { return m_IsVisible; }
	
	// =========================================================================
	// MonoBehaviour methods

	private void Awake( )
	{
		UpdateLayout();
		CacheButtonDic();
		SetVisible(false);
	}

	private void Update( )
	{
	}

	public void	TouchClickBtn( GameObject btn_obj, PointerEventData event_data )
	{
		btn_obj.GetComponent<EventButton>().SetNotPlayOnceSE();
	}

	// =========================================================================
	// internal methods

	private void SetReqChangeState( MenuSceneMain.MenuState state )
	{
		m_IsReqChangeState = true;
		m_ReqChangeState = state;
	}

	private BTN	CategorizeMenuState( MenuSceneMain.MenuState state )
	{
		// States with no bar button, and unknown states after a warning, return NONE, which leaves
		// every button on the inactive sprite.
		BTN btn = BTN.NONE;
		switch( state ) {
		case MenuSceneMain.MenuState.Title :				
		case MenuSceneMain.MenuState.PasswordHelp :
		case MenuSceneMain.MenuState.Init :
		case MenuSceneMain.MenuState.CreateAccount :
		case MenuSceneMain.MenuState.DataDownload :
		case MenuSceneMain.MenuState.InitConnect :	
		case MenuSceneMain.MenuState.LotteryTicket :
		//	ボタン無し
			break;
		case MenuSceneMain.MenuState.Home :					btn = BTN.HOME;			break;
		case MenuSceneMain.MenuState.ScanTop :
		case MenuSceneMain.MenuState.ScanResult :
		case MenuSceneMain.MenuState.ScanNewCard:
		case MenuSceneMain.MenuState.ScanDragonBall:
		case MenuSceneMain.MenuState.ScanDragonBallResult:
		//スキャン無し
			break;
			
		case MenuSceneMain.MenuState.GachaTop :				
		case MenuSceneMain.MenuState.GachaPaySelectNormal :	
		case MenuSceneMain.MenuState.GachaPaySelectRare :	
		case MenuSceneMain.MenuState.GachaLotEffect :		
		case MenuSceneMain.MenuState.GachaResult :
		case MenuSceneMain.MenuState.GachaLineup :
			btn = BTN.GACHA;		
			break;
			
		case MenuSceneMain.MenuState.BattleTop :				
		case MenuSceneMain.MenuState.BattleMatching :				 
		case MenuSceneMain.MenuState.BattleDeckSelect :		
		case MenuSceneMain.MenuState.BattleResult :
		case MenuSceneMain.MenuState.BattleFriend:
		case MenuSceneMain.MenuState.BattleFriendCodeInput:
		case MenuSceneMain.MenuState.TournamentTop:
		case MenuSceneMain.MenuState.TournamentGasha:
		// ﾗﾝｷﾝｸﾞの仕様
		case MenuSceneMain.MenuState.BattleRankTop:
		case MenuSceneMain.MenuState.BattleRanking:

		// ミッションの仕様
		case MenuSceneMain.MenuState.BattleMissionSelect:
		case MenuSceneMain.MenuState.BattleMissionEnemyDeck:
		case MenuSceneMain.MenuState.BattleMissionPlayerDeck:
		case MenuSceneMain.MenuState.BattleMissionMatching:
		case MenuSceneMain.MenuState.BattleSpecialCard:
			btn = BTN.BATTLE;		
			break;
			
		case MenuSceneMain.MenuState.CardTop :				
		case MenuSceneMain.MenuState.CardDeckList :			
		case MenuSceneMain.MenuState.CardDeckEdit :			
		case MenuSceneMain.MenuState.CardBinder :
		case MenuSceneMain.MenuState.CardDragonRader:
			btn = BTN.CARD_MENU;	
			break;
			
		case MenuSceneMain.MenuState.ChallengeList :
		case MenuSceneMain.MenuState.FriendTop :
		case MenuSceneMain.MenuState.FriendList :
		case MenuSceneMain.MenuState.FriendCode :
		case MenuSceneMain.MenuState.FriendCardRentalSetting:
		case MenuSceneMain.MenuState.FriendLinq:
			//フレンドボタンは無し
			break;
		
		case MenuSceneMain.MenuState.PrizeDigitalItem :	
		case MenuSceneMain.MenuState.PrizeDigitalItemPurchase :		
			btn = BTN.DIGITAL_ITEM;	
			break;

		case MenuSceneMain.MenuState.Infomation:
			btn = BTN.INFOMATION;	
			break;
					
		case MenuSceneMain.MenuState.OptionTop :	
		case MenuSceneMain.MenuState.OptionAccountSetting :
		case MenuSceneMain.MenuState.OptionAccountChangeName :
		case MenuSceneMain.MenuState.OptionAccountChangePassword :
		case MenuSceneMain.MenuState.OptionGameSetting :		
			break;
				
		default :
			Debug.LogWarning( "Failed CategorizeMenuState !!!!! not suported state: " + state );
			break;
		}
		return btn;
	}

	private void CacheButtonDic( )
	{
		// Built only once, so buttons added as children later are not picked up.
		if( m_ButtonDic != null ) return;
		CanvasButton[] btns = transform.GetComponentsInChildren<CanvasButton>();
		if( btns != null && btns.Length > 0 ) {
			foreach( CanvasButton btn in btns ) {
				BTN eBtn;
				// Children whose names do not parse are skipped, and the dictionary is created
				// only on the first match.
				if( UtilityFunc.TryParse<BTN>(btn.name, out eBtn, true) ) {
					if( m_ButtonDic == null ) m_ButtonDic = new Dictionary<BTN, CanvasButton>();
					bool btnEnabled = true;
					btn.m_EventBtn.interactable = btnEnabled;

					// For example, CARD_MENU gives "state_change_button_cardmenu"; a child named
					// NONE keeps the bare prefix.
					string textKey = "state_change_button_";
					switch(eBtn)
					{
					case BTN.HOME :			textKey += "home";			break;
					case BTN.BATTLE :		textKey += "battle";		break;
					case BTN.CARD_MENU :	textKey += "cardmenu";		break;
					case BTN.GACHA :		textKey += "gacha";			break;
					case BTN.DIGITAL_ITEM :	textKey += "digital_item";	break;
					case BTN.INFOMATION :	textKey += "infomation";	break;
					case BTN.OPTION :		textKey += "option";		break;
					}
					btn.SetTextFromStringTable( textKey );

					// Assigning through the indexer means two children parsing to the same BTN
					// leave only the later one.
					m_ButtonDic[eBtn] = btn;
					m_ButtonDic[eBtn].m_EventBtn.SetPointerClickProc( TouchClickBtn );
					// Image ignores clicks on pixels whose alpha is below 0.1, so transparent
					// parts of a button do not respond.
					m_ButtonDic[eBtn].GetComponent<Image>().alphaHitTestMinimumThreshold = 0.1f;
				}
			}

		}
	}	
}
