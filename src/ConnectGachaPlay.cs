/*
 * Sends a play/gasha request with the gasha_id and play_count strings, plus the stored uuid and
 * the session id and key. DummyConnect fills m_response with fixed text and then calls the base
 * version. CreateResponse yields one frame, sets an empty response and starts
 * ResponseCallBack(true) on DontDestroyManager.Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectGachaPlay : ConnectBase {
	public ConnectGachaPlay(string gasha_id, string play_count, Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		request.Add("gasha_id", gasha_id);
		// play_count is passed through as given; no parsing or range check happens here.
		request.Add("play_count", play_count);
		Connect("play/gasha", request, proc);
	}

	~ConnectGachaPlay() {
		Debug.Log("~ConnectGachaPlay()");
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
