/*
 * Shows a lottery ticket screen with a deadline and an apply button. Start reads the deadline from
 * a parameter that the parent scene holds under LOTTERY_TICKET_END_KEY, then formats it for
 * display. Pressing apply sends a tournament auth request. Success shows a finishing message and
 * opens the returned URL if there is one, and failure shows the server error. Either dialog's OK
 * returns to Home through StateOut, and the phases run from IN to UPDATE, then OUT and EXIT.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using LitJson;

public class MenuStateLotteryTicket : MenuStateBase
{
	/// <summary>
	/// The key under which the parent scene passes the deadline, as Unix seconds in text, to Start.
	/// </summary>
	public static readonly string LOTTERY_TICKET_END_KEY = "LotteryTicketEndAt";

	//==============================================================
	// ENUM
	//==============================================================
	private enum PHASE : int
	{
		IN = 0,
		CONNECT_WAIT,				//!< 通信待ち
		UPDATE,						//!< 更新中
		OUT,						//!< 消去中
		EXIT						//!< 終了
	}
	//==============================================================
	// PROPERTY
	//==============================================================
	//==============================================================
	// VARIABLE(SerializeField)
	//==============================================================
	[SerializeField]
	private GameObject m_LotteryCodeListPrefab;

	[SerializeField]
	private CanvasDummyButton m_InputLotteryBtn;

	[SerializeField]
	private UnityEngine.UI.Text m_TitleInfo;

	[SerializeField]
	private Text TournamentTitleText;
	
	[SerializeField]
	private Text LotteryText;

	[SerializeField]
	private Text LimitText;
	//==============================================================
	// VARIABLE
	//==============================================================
	private CanvasDialog m_CanvasDialog;							//!< ダイアログ

	/// <summary>
	/// The deadline in Unix seconds, or 0 when no parameter was passed. IsOpenCheck compares it
	/// with the current time.
	/// </summary>
	private int m_LimitDate;

	//==============================================================
	// METHOD
	//==============================================================
	//--------------------------------------------------------------
	private void Start()
	{
		SlideIn();
		
		//戻るボタン無しに
		m_ParentScene.SetReturnBtnEnable( false );
		// The return button stays off until the apply request answers, and its callback turns it
		// back on.
		m_ParentScene.SetStateChangeButtonVisible( false );		
		
		//コネクト中は他のボタンが押せないように制御
		m_ParentScene.SetUIBtnEnable( false );
		
		m_ParentScene.SetUserStatusVisible( true );

		//入力ボタンのセット
		m_InputLotteryBtn.Instantiate();
		EventButton button_e = m_InputLotteryBtn.GetComponent<EventButton>();
		button_e.SetPointerClickProc(TouchClickBtn);
		m_InputLotteryBtn.m_CanvasButton.SetTextFromStringTable("word_apply",true);
		
		string limitTime = MenuSceneMain.Instance.GetTakeStateParam(LOTTERY_TICKET_END_KEY, true);
		
		DateTime endTime = UtilityFunc.ConvertUnixTimeToDateTime(0);
		// With no parameter, the label shows the date converted from zero. int.Parse throws if the
		// parameter is not numeric.
		if(limitTime != String.Empty)
		{
			m_LimitDate = int.Parse(limitTime);
			// Adds the UTC offset in seconds to the converted time, so the label shows local clock
			// time.
			endTime = UtilityFunc.ConvertUnixTimeToDateTime(m_LimitDate).AddSeconds(UtilityFunc.GetUtcOffset());
		}
		
		//初期化段階      
		m_TitleInfo.text = StringTable.Instance.GetText("menu_lottery_info"); 
		TournamentTitleText.text = StringTable.Instance.GetText("menu_lottery_TournamentTitle");
		LotteryText.text = StringTable.Instance.GetText("menu_lottery_LotteryText");
		// Passes year, month, day, hour and minute, in that order, to the string-table pattern.
		LimitText.text = string.Format(StringTable.Instance.GetText("menu_lottery_Limit"), endTime.Year, endTime.Month, endTime.Day, endTime.Hour, endTime.Minute);

		SetPhase(PHASE.IN);
	}
	//--------------------------------------------------------------
	protected override void UpdateProc()
	{
		switch((PHASE)GetPhase())
		{
	    //--------------------------------------------------------------
		// 登場中
	    case PHASE.IN:
			// Moves to UPDATE once the slide-in from Start has finished.
			if(!m_IsSlide)
			{
				SetPhase( PHASE.UPDATE );
			}
			break;
        //--------------------------------------------------------------
        // 更新中
        case PHASE.UPDATE:
			break;
		//--------------------------------------------------------------
		//アウト中
		case PHASE.OUT:
			if( IsPhaseInit() )
			{
				SlideOut();
			}
			
			if(!m_IsSlide)
			{
				SetPhase( PHASE.EXIT );
			}
			break;
		//--------------------------------------------------------------
		case PHASE.EXIT:
			if( IsPhaseInit() )
			{
				SetFinishState(true);
			}
			break;
		}
	}
	//--------------------------------------------------------------
	// 終了
	public override void StateOut()
	{
		SetPhase( PHASE.OUT );
	}
	//--------------------------------------------------------------
	// メニューを戻るボタン
	public override void ProcReturnBtn()
	{
		if (GetPhase() != (int)PHASE.UPDATE) return;

		// メニューへ戻る
		ReqChangeState(MenuSceneMain.MenuState.Home);
		StateOut();
	}

	public void TouchClickBtn(GameObject btn_obj, UnityEngine.EventSystems.PointerEventData event_data)
	{
		string tournamentId = "1";

		// Uses the first tournament in the list, or "1" when the list is missing or empty.
		if(TournamentListDataManager.Get() != null && TournamentListDataManager.Get().Count != 0)
		{
			tournamentId = TournamentListDataManager.Get()[0].tournament_id;
		}

		new ConnectSendTournamentAuth(
			tournamentId,
			delegate(ConnectBase connect, ResponseData response) 
			{
				// エラー設定
				if(response.result)
				{
					setDialog( StringTable.Instance.GetText("menu_lottery_send_finish"));

					JsonData dataJson = response.dataJson.GetField("TournamentUrlData");
					string url = string.Empty;

					// A URL is opened only when the response has a url field whose text is not
					// empty. The finishing dialog is already open by then.
					if(dataJson.GetField("url") != null)
					{
						url = dataJson.GetField("url").ToString();
					}

					if(url != string.Empty)
					{
						Application.OpenURL(url);
					}
				}
				else 
				{
					string message = response.error;
					setDialog(message);
				}
				// Reached on success and on failure alike, so the screen is back in UPDATE with
				// the return button on.
				SetPhase( PHASE.UPDATE );
				//再度戻れるようにする
				m_ParentScene.SetReturnBtnEnable( true );
				return;
			}
		);
	}

	private void setDialog(string message)
	{
		// The dialog is created once and reused. Each call sets its layer, text, fade and OK
		// handler again.
		if(m_CanvasDialog == null)
		{
			GameObject target = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
			target.transform.SetParent(transform, false);
			m_CanvasDialog = target.GetComponent<CanvasDialog>();
		}
		
		m_CanvasDialog.SetSortingLayer("Top");
		m_CanvasDialog.SetOrderInLayer(25);
		m_CanvasDialog.Init(message, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
		m_CanvasDialog.AddFade();
		m_CanvasDialog.Open();
		m_CanvasDialog.SetOnClickProc(
			() =>
			{
				// OK always leaves for Home, so any message ends the screen. StateOut starts
				// before the dialog closes.
				ReqChangeState(MenuSceneMain.MenuState.Home);
				StateOut();
				m_CanvasDialog.Close(null);
			}
		);
	}

	private bool IsOpenCheck()
	{
		long nowTime = GameTimer.GetNowTime();

		// For example, with a deadline of 1000, a current time of 999 gives true and 1000 gives
		// false.
		return (nowTime < m_LimitDate);
	}

}
