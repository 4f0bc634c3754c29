/*
 * Builds the label and enabled state of one gacha pay button from the paying currency, the unit
 * price and the draw cap set on it. GachaPaySet calls the setters, and Start then reads those
 * fields once, so values set after Start change neither the label, the count nor the price. Start
 * stores the draw count and the total cost, which other code reads through GetPayValue and
 * GetExexNum.
 */
using UnityEngine;

/***
 * @brief ガシャの支払タイプから選択項目の文字列を取得する
 */
class GachaPayButton : MonoBehaviour {
	[SerializeField]
	private CanvasDummyButton m_DummyBtn;
	[SerializeField]
	public EventButtonScale m_EventBtn;
	[SerializeField]
	private PAY_TYPE m_PayType;
	[SerializeField]
	private int m_ContinueLimit;
	[SerializeField]
	private int m_UnitPrice;
	[SerializeField]
	private GameDefine.GACHA_TYPE m_GashaType ;

	private int m_PayValue;
	private int m_ExecNum;

	public enum PAY_TYPE {
		ZENNY,
		DAILY_POINT,
		GENKIDAMA
	}
	public void SetPayType( PAY_TYPE _type ) { m_PayType = _type; }
	public void SetGashaType( GameDefine.GACHA_TYPE _type ) { m_GashaType = _type; }
	public void SetContinueLimit( int _continueLimit ) { m_ContinueLimit = _continueLimit; }
	public void SetPrice( int _price ) { m_UnitPrice = _price; }

	public PAY_TYPE GetPayType() { return m_PayType; }
	public int GetPayValue() { return m_PayValue; }
	public int GetExexNum() { return m_ExecNum; }

	void Start() {
		string head = string.Empty;
		string body = string.Empty;
		string foot = StringTable.Instance.GetText("menu_gacha_pay_footer");

		// Stays 0 for any pay type without a case below, so such a button counts as empty whenever
		// the unit price is above 0.
		int ownValue = 0;
		switch( m_PayType ) {
			case PAY_TYPE.ZENNY:
				head = StringTable.Instance.GetText("menu_gacha_pay_head_zenny");
				// The balance is capped at the display maximum before draws are counted, so a
				// larger balance still yields at most the capped count.
				ownValue = Mathf.Min( UserStatusManager.data.money, GameDefine.ZENNY_VIEW_MAX );
				break;
			case PAY_TYPE.GENKIDAMA:
				head = StringTable.Instance.GetText("menu_gacha_pay_head_genki");
				if ( m_GashaType == GameDefine.GACHA_TYPE.EVENT )
				{
					head = StringTable.Instance.GetText("menu_showngacha_pay_head_genki");
				}

				ownValue = Mathf.Min( UserStatusManager.data.jewel, GameDefine.GENKIDAMA_VIEW_MAX);
				break;
		}

		// 引く回数
		int num = 1;
		// 連続でひけるのか
		bool isContinue =  1 < m_ContinueLimit;
		bool isEmpty = false;
		if( isContinue == false ) {
			isEmpty = ownValue < m_UnitPrice;
			body = StringTable.Instance.GetText("menu_gacha_pay_body_once");
		} else if( isContinue == true ) {
			// Example: a cap of 10, a price of 300 and 2000 owned give 6 draws costing 1800. With
			// 500 owned the count is 1, so the button is marked empty and still shows 10 draws
			// costing 3000.
			num = ownValue / m_UnitPrice;
			if( num <= 1 ) {
				isEmpty = true;
				num = m_ContinueLimit;
			} else {
				num = Mathf.Min( num, m_ContinueLimit );
			}
			body = StringTable.Instance.GetFormat("menu_gacha_pay_body_continue", num );
		}

		m_ExecNum = num;
		m_PayValue =  m_UnitPrice * m_ExecNum;

		m_DummyBtn.SetText( head + body + foot );

		// Only ever disables the button; nothing here enables it again.
		if( isEmpty ) {
			m_EventBtn.interactable = false;
		}
	}
}
