/*
 * Sells one held card by sending its id as user_has_card_id, with the uuid and session fields, to
 * sell/card. CreateResponse waits one frame, clears m_response and starts ResponseCallBack on the
 * DontDestroyManager instance.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// カード売却通信.
/// </summary>
public class ConnectSellCard : ConnectBase
{
	public ConnectSellCard(string card_id, Callback proc)
	{
		System.Collections.Generic.Dictionary<string, string> connect_request = new System.Collections.Generic.Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());

		connect_request.Add("user_has_card_id", card_id);

		Connect("sell/card", connect_request, proc);
	}
	~ConnectSellCard()
	{
		Debug.Log("~ConnectSellCard()");
	}

	protected override IEnumerator CreateResponse()
	{
		yield return null;
		m_response = string.Empty;
		DontDestroyManager.Instance.StartCoroutine(ResponseCallBack());
	}
}
