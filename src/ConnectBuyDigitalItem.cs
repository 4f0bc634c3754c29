/*
 * Builds a buy/digital/item request from the stored uuid, the current session id and key, and the
 * caller's type, id and purchase_type, and passes it with the callback to ConnectBase.Connect.
 * DummyConnect fills m_response with fixed text before deferring to the base. CreateResponse
 * yields one frame, empties m_response and starts ResponseCallBack(true).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectBuyDigitalItem : ConnectBase {
	public ConnectBuyDigitalItem(string type, string id, string purchase_type, Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		// PlayerPrefs.GetString yields an empty string if no uuid was saved, so the request is
		// still sent.
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		request.Add("type", type);
		request.Add("id", id);
		request.Add("purchase_type", purchase_type);
		Connect("buy/digital/item", request, proc);
	}

	~ConnectBuyDigitalItem() {
		Debug.Log("~ConnectBuyDigitalItem()");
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
