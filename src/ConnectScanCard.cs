/*
 * Sends a scanned card's IC serial code, passed in as uid, to scan/card along with the uuid and
 * the session fields. DummyConnect puts a canned JSON reply with a CardScanResultData block into
 * m_response before running the base dummy path.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// スキャン通信.
/// </summary>
public class ConnectScanCard : ConnectBase
{
	public ConnectScanCard(string uid, Callback proc)
	{
		Dictionary<string, string> connect_request = new Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());

		connect_request.Add("ic_serial_code", uid);

		Connect("scan/card", connect_request, proc);
	}
	~ConnectScanCard()
	{
		Debug.Log("~ConnectScanCard()");
	}

	/// <summary>
	/// Dummies the connect.
	/// </summary>
	protected override void DummyConnect()
	{
		m_response = "{\"data\":{\"CardScanResultData\":{\"message\":\"\",\"user_has_card_id\":\"\",\"card_id\":\"1\", \"dragon_ball_id\":\"1\", \"jewel\":\"1\"}},\"server_time\":1381231817,\"result\":\"true\"}\"data\":{\"RegisterData\":{\"uuid\":\"007ec8bb-8d7c-471f-9e34-bf6c129c880b\",\"password\":\"PASSWORD_PLACEHOLDER\",\"application_id\":\"APPLICATION_ID_PLACEHOLDER\"}},\"server_time\":1381231817,\"result\":\"true\"}";
		// m_response is filled first so the canned text is in place whenever the base version
		// runs.
		base.DummyConnect();
	}

}
