/*
 * Registers cards for rental at register/rental/card. CreateRequest turns a card list into a
 * comma-joined string of unique ids under user_has_card_id, and the constructor adds the uuid and
 * session fields to that dictionary before sending.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// デッキ貸出登録通信クラス.
/// </summary>
public class ConnectRegisterRentalCard : ConnectBase
{
	public ConnectRegisterRentalCard(Dictionary<string, string> request, Callback proc)
	{
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		Connect("register/rental/card", request, proc);
	}
	~ConnectRegisterRentalCard()
	{
		Debug.Log("~ConnectRegisterRentalCard()");
	}

	public static Dictionary<string, string> CreateRequest(List<CardSystemInfo> rental_card_list)
	{
		Dictionary<string, string> _request = new Dictionary<string, string>();

		string _cardIDList = string.Empty;
		if (rental_card_list != null)
		{
			if(rental_card_list.Count > 0)
			{
				foreach (var _cardInfo in rental_card_list)
				{
					// Cards qualify only with exactly one unique entry whose owner is "-1"; for
					// cards with ids 5 (owner "-1"), 7 (other owner) and 9 (owner "-1") the list
					// is "5,9" and a warning is logged for 7.
					if(_cardInfo.m_UniqueData != null && _cardInfo.m_UniqueData.Count == 1 && _cardInfo.m_UniqueData[0].m_OwnerUserId == "-1")  //プレイヤーのカードのみ、貸出可能になっている.
					{
						if (_cardIDList != string.Empty)
						{
							_cardIDList += ",";
						}
						_cardIDList += _cardInfo.m_UniqueData[0].m_UniqueId;
					}
					else
					{
						string _str = (_cardInfo.m_Card != null ? _cardInfo.m_Card.id.ToString() : "null");
						Debug.LogWarning("Failed ConnectRegisterRentalCard.CreateRequest !!!!! id:" + _str);
					}
				}
			}
		}
		Debug.Log("<color=#ffffff>user_card_id:" + _cardIDList + "</color>");

		// The key is always set, so a null or empty list, or one with no qualifying card, sends an
		// empty string.
		_request["user_has_card_id"] = _cardIDList;

		return _request;
	}
}
