/*
 * Sends the init request with the stored uuid and the session id and key. CreateResponse waits one
 * frame, then clears m_response and starts ResponseCallBack on the DontDestroyManager instance.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Init通信.
/// </summary>
public class ConnectInit : ConnectBase
{
	public ConnectInit(Callback proc)
	{
		System.Collections.Generic.Dictionary<string, string> connect_request = new System.Collections.Generic.Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());

		Connect("init", connect_request, proc);
	}
	~ConnectInit()
	{
		Debug.Log("~ConnectInit()");
	}

	protected override IEnumerator CreateResponse()
	{
		yield return null;
		m_response = string.Empty;
		DontDestroyManager.Instance.StartCoroutine(ResponseCallBack());
	}
}
