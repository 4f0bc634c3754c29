/*
 * Sends a change/digital/item request with the stored uuid, session id and key plus the caller's
 * type and id, and leaves delivery of the result to ConnectBase and the given callback.
 * DummyConnect sets fixed response text, and CreateResponse yields one frame, empties m_response
 * and starts ResponseCallBack(true).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectChangeDigitalItem : ConnectBase {
	public ConnectChangeDigitalItem(string type, string id, Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		request.Add("type", type);
		request.Add("id", id);
		Connect("change/digital/item", request, proc);
	}

	~ConnectChangeDigitalItem() {
		Debug.Log("~ConnectChangeDigitalItem()");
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
	/// Yielding null first defers the empty response and the callback start to the next frame of
	/// the coroutine.
	/// </summary>
	protected override IEnumerator CreateResponse(){
		yield return null;
		// レスポンスデータを作成
		m_response = "";
		DontDestroyManager.Instance.StartCoroutine(ResponseCallBack(true));
	}
}
