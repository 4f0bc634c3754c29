/*
 * Sends a get/digital/item/list request containing only the stored uuid and the session id and
 * key. DummyConnect fills m_response with fixed text before deferring to the base. CreateResponse
 * waits one frame, empties m_response and passes true to ResponseCallBack with no response text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectGetDigitalItemList : ConnectBase {
	public ConnectGetDigitalItemList(Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		// If no uuid was saved, PlayerPrefs.GetString returns an empty string and the request
		// still goes out.
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		Connect("get/digital/item/list", request, proc);
	}

	~ConnectGetDigitalItemList() {
		Debug.Log("~ConnectGetDigitalItemList()");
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
		
	protected override IEnumerator CreateResponse(){
		yield return null;

		// レスポンスデータを作成
		m_response = "";
	
		DontDestroyManager.Instance.StartCoroutine(ResponseCallBack(true));
	}
}
