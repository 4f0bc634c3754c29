/*
 * Fills one gacha purchase panel with its title, currency icon, price, owned count and help text,
 * and configures its single-draw and multi-draw GachaPayButton children. Set must run before those
 * buttons' Start, because they read the price, the pay type and the draw cap only there. For event
 * gachas it also shows the opening period and changes the needed-points display.
 */
using UnityEngine;
using UnityEngine.UI;


/***
 * @brief ガシャのボタンの部分を管理するクラス、内容を設定したら選択した際に参照して値を取得する
 */
public class GachaPaySet : MonoBehaviour {
	[SerializeField]
	private GameObject m_GenkidamaIcon;
	[SerializeField]
	private GameObject m_ZennyIcon;
	[SerializeField]
	private UnityEngine.UI.Text m_TitleText;

	[SerializeField]
	private UnityEngine.UI.Text m_PriceText;
	[SerializeField]
	private UnityEngine.UI.Text m_HasText;
	[SerializeField]
	private UnityEngine.UI.Text m_NumText;

	[SerializeField]
	private GachaPayButton m_PayButton;
	[SerializeField]
	private GachaPayButton m_PayButtonContinue;
	[SerializeField]
	private UnityEngine.UI.Text m_HelpText;
	[SerializeField]
	private RectTransform m_HelpLineRect;
	[SerializeField]
	private CanvasTextWindow m_GachaEventTime;
	GameDefine.GACHA_TYPE m_GachaType;

	[SerializeField]
	private GameObject m_NeedPoints;

	[SerializeField]
	private GameObject m_EventNeedPoints;

	public enum PayType {
		Genkidama,
		Zenny,
	}
	/// <summary>
	/// _minPay becomes the draw cap of the single button and _maxPay the cap of the multi button; a
	/// button with a cap of 1 or less acts as a single draw. start_at and end_at are Unix seconds
	/// and are read only for EVENT gachas.
	/// </summary>
	public void Set( string _title, PayType _payType, int _price,int _own, int _minPay, int _maxPay,
		GameDefine.GACHA_TYPE type, int start_at = -1 , int end_at = -1)
	{
		m_TitleText.text = _title;

		m_GenkidamaIcon.SetActive( _payType == PayType.Genkidama );
		m_ZennyIcon.SetActive( _payType == PayType.Zenny );

		switch( _payType ) {
			case PayType.Genkidama:
				m_PayButton.SetPayType( GachaPayButton.PAY_TYPE.GENKIDAMA );
				m_PayButtonContinue.SetPayType( GachaPayButton.PAY_TYPE.GENKIDAMA );
				// The gacha type reaches the buttons only on this currency path; on the Zenny path
				// they keep the type set in the inspector.
				m_PayButton.SetGashaType(type);
				m_PayButtonContinue.SetGashaType(type);
				if ( type == GameDefine.GACHA_TYPE.EVENT ) {
					m_PriceText.text = StringTable.Instance.GetFormat("menu_gacha_price_genki", _price );
					m_HasText.text = StringTable.Instance.GetText("menu_gacha_own_genki");
					m_HelpText.text = StringTable.Instance.GetText("menu_showngasha_info");
					// Grows the help line by 14 units on every call, so calling Set twice on an
					// event panel adds 28.
					m_HelpLineRect.sizeDelta += new Vector2(0f, 14f);
				} else {
					m_PriceText.text = StringTable.Instance.GetFormat("menu_gacha_price_genki", _price );
					m_HasText.text = StringTable.Instance.GetText("menu_gacha_own_genki");
					m_HelpText.text = StringTable.Instance.GetText("menu_gacha_help_genki");
				}
				break;
			case PayType.Zenny:
				m_PayButton.SetPayType( GachaPayButton.PAY_TYPE.ZENNY );
				m_PayButtonContinue.SetPayType( GachaPayButton.PAY_TYPE.ZENNY );
				m_PriceText.text = StringTable.Instance.GetFormat("menu_gacha_price_zenny", _price );
				m_HasText.text = StringTable.Instance.GetText("menu_gacha_own_zenny");
				m_HelpText.text = StringTable.Instance.GetText("menu_gacha_help_zenny");
				break;
		}
		m_PayButton.SetPrice( _price );
		m_PayButtonContinue.SetPrice( _price );
		m_PayButton.SetContinueLimit( _minPay );
		m_PayButtonContinue.SetContinueLimit( _maxPay );
		// Shows the raw _own value; unlike the buttons, it is not capped at a display maximum
		// here.
		m_NumText.text = _own.ToString();
		if( type == GameDefine.GACHA_TYPE.EVENT )
		{

			long offset = UtilityFunc.GetUtcOffset();
			// Converts each time from Unix seconds and then adds the value from
			// UtilityFunc.GetUtcOffset as seconds before formatting.
			System.DateTime start = UtilityFunc.ConvertUnixTimeToDateTime(start_at).AddSeconds(offset);
			System.DateTime end   = UtilityFunc.ConvertUnixTimeToDateTime(end_at).AddSeconds(offset);
			var EventName = StringTable.Instance.GetFormat("menu_showngasha_menu_opening_date", start.ToString("yyyy/MM/dd/ HH:mm"), end.ToString("yyyy/MM/dd/ HH:mm") );
			m_GachaEventTime.SetText(EventName);
			var nextCDImage = m_NeedPoints.GetComponent<Image>();
			if(nextCDImage!=null)
			{
				// Alpha 0 makes the needed-points image invisible while its object stays active,
				// and the object is then moved to x = -135 as the event points object is switched
				// on.
				Color32 nextCD = new Color32(255,255,255,0);
				nextCDImage.color = nextCD;
			}
			m_NeedPoints.gameObject.transform.localPosition = new Vector3(-135,m_NeedPoints.gameObject.transform.localPosition.y,0);
			m_EventNeedPoints.gameObject.SetActive(true);
		} else {
			m_GachaEventTime.gameObject.SetActive(false);
			m_EventNeedPoints.gameObject.SetActive(false);
		}
	}
}
