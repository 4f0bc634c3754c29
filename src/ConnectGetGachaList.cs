/*
 * Sends a get/gasha/list/data request with the stored uuid and the session id and key.
 * DummyConnect fills m_response with fixed text before calling the base. CreateResponse yields one
 * frame, sets an empty response and starts ResponseCallBack(true) on DontDestroyManager.Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectGetGachaList : ConnectBase {
	public ConnectGetGachaList(Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		Connect("get/gasha/list/data", request, proc);
	}

	~ConnectGetGachaList() {
		Debug.Log("~ConnectGetGachaList()");
	}

	protected override void DummyConnect(){
		// レスポンスデータを作成
		m_response = 
		"{\"data\":{\"RegisterData\":" +
		"{\"uuid\":\"YOUR_UUID\"," +
		"\"password\":\"YOUR_PASSWORD\"," +
		"\"application_id\":\"YOUR_APPLICATION_ID\"}}," +
		"\"server_time\":1381231817,\"result\":\"true\"}" +
		
		"\"data\":{\"RegisterData\":" +
		"{\"uuid\":\"YOUR_UUID\"," +
		"\"password\":\"YOUR_PASSWORD\"," +
		"\"application_id\":\"YOUR_APPLICATION_ID\"}}," +
		"\"server_time\":1381231817,\"result\":\"true\"}";
		base.DummyConnect();
	}

	/// <summary>
	/// Because the callback coroutine is started on DontDestroyManager.Instance, it runs there once
	/// this coroutine resumes after its one-frame wait.
	/// </summary>
	protected override IEnumerator CreateResponse(){
		yield return null;

		// レスポンスデータを作成
		m_response = "";

		DontDestroyManager.Instance.StartCoroutine(ResponseCallBack(true));
	}
}
