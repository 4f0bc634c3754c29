/*
 * Requests home screen data from the home endpoint using the stored uuid and the session id and
 * key. CreateResponse yields once, clears m_response and hands off to ResponseCallBack, run as a
 * coroutine on the DontDestroyManager instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// ホーム情報取得通信.
/// </summary>
public class ConnectHome : ConnectBase
{
	public ConnectHome(Callback proc)
	{
		Dictionary<string, string> connect_request = new Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());

		Connect("home", connect_request, proc);
	}
	~ConnectHome()
	{
		Debug.Log("~ConnectHome()");
	}

	/// <summary>
	/// Creates the response.
	/// </summary>
	/// <returns>The response.</returns>
	protected override IEnumerator CreateResponse()
	{
		yield return null;
		// m_response is emptied only after the one-frame wait, just before the callback coroutine
		// starts.
		m_response = string.Empty;
		DontDestroyManager.Instance.StartCoroutine(ResponseCallBack());
	}
}
