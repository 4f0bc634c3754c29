/*
 * Requests the rental deck cards of the user whose id is passed, sent as disp_user_id together
 * with the uuid and session fields to get/rental/card. CreateResponse waits one frame, clears
 * m_response and then starts ResponseCallBack through the DontDestroyManager instance.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// レンタルデッキ情報取得通信クラス.
/// </summary>
public class ConnectGetRentalCard : ConnectBase
{
	public ConnectGetRentalCard(string id, Callback proc)
	{
		System.Collections.Generic.Dictionary<string, string> connect_request = new System.Collections.Generic.Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());

		connect_request.Add("disp_user_id", id);

		Connect("get/rental/card", connect_request, proc);
	}
	~ConnectGetRentalCard()
	{
		Debug.Log("~ConnectGetRentalCard()");
	}

	protected override IEnumerator CreateResponse()
	{
		// The reset of m_response and the callback both happen only after this one-frame wait.
		yield return null;
		m_response = string.Empty;
		DontDestroyManager.Instance.StartCoroutine(ResponseCallBack());
	}
}
