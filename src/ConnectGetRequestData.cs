/*
 * Sends the app's revision and platform to get/request/data without the uuid or session fields
 * that the other requests carry, and clears the session's request id first. DummyConnect supplies
 * a minimal canned reply, and CreateResponse waits a frame before clearing m_response and starting
 * ResponseCallBack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アプリ情報取得通信.
/// </summary>
public class ConnectGetRequestData : ConnectBase
{
	public ConnectGetRequestData(Callback proc)
	{
		Dictionary<string, string> connect_request = new Dictionary<string, string>();

		// Both flags and the cleared request id are set before Connect, so they are already in
		// place when the call starts.
		m_isNoUseCommonParam = true;
		connect_request.Add("revision", 1323.ToString());           //リビジョン.
		connect_request.Add("platform", ConnectDefine.PLATFORM);    //プラットフォーム.

		m_do_encryption = false;
		SessionDataManager.SetConnectRequestID(string.Empty);

		Connect("get/request/data", connect_request, proc);
	}
	~ConnectGetRequestData()
	{
		Debug.Log("~ConnectGetRequestData()");
	}

	/// <summary>
	/// Dummies the connect.
	/// </summary>
	protected override void DummyConnect()
	{
		m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
		base.DummyConnect();
	}

	protected override IEnumerator CreateResponse()
	{
		yield return null;
		m_response = string.Empty;
		DontDestroyManager.Instance.StartCoroutine(ResponseCallBack());
	}
}
