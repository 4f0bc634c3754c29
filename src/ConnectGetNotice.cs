/*
 * Builds a notice request from the stored uuid, the current session id and key, and a comma-joined
 * list of challenger user ids, then sends it to get/notice with the caller's callback.
 * CreateResponse waits one frame, clears m_response and starts ResponseCallBack on the
 * DontDestroyManager instance. DummyConnect places a canned reply in m_response before the base
 * dummy path runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// お知らせ情報取得通信.
/// </summary>
public class ConnectGetNotice : ConnectBase
{
	public ConnectGetNotice(List<string> challengers, Callback proc)
	{
		Dictionary<string, string> connect_request = new Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());
		// A null list and an empty list both still send the key, as an empty string, so the field
		// is present in every request; a list holding "12" and "34" becomes "12,34".
		if(challengers!= null && challengers.Count > 0)
		{
			connect_request.Add("challenger_user_id", string.Join(",", challengers.ToArray()));
		}
		else
		{
			connect_request.Add("challenger_user_id", string.Empty);
		}

		Connect("get/notice", connect_request, proc);
	}
	~ConnectGetNotice()
	{
		Debug.Log("~ConnectGetNotice()");
	}

	/// <summary>
	/// Dummies the connect.
	/// </summary>
	protected override void DummyConnect()
	{
		m_response = "{\"data\":{\"RegisterData\":{\"uuid\":\"007ec8bb-8d7c-471f-9e34-bf6c129c880b\",\"password\":\"PASSWORD_PLACEHOLDER\",\"application_id\":\"APPLICATION_ID_PLACEHOLDER\"}},\"server_time\":1381231817,\"result\":\"true\"}\"data\":{\"RegisterData\":{\"uuid\":\"007ec8bb-8d7c-471f-9e34-bf6c129c880b\",\"password\":\"PASSWORD_PLACEHOLDER\",\"application_id\":\"APPLICATION_ID_PLACEHOLDER\"}},\"server_time\":1381231817,\"result\":\"true\"}";
		// m_response is assigned first so the canned text is already in place whenever the base
		// version runs.
		base.DummyConnect();
	}

	protected override IEnumerator CreateResponse()
	{
		yield return null;
		m_response = string.Empty;
		DontDestroyManager.Instance.StartCoroutine(ResponseCallBack());
	}
}
