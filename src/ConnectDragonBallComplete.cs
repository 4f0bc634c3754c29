/*
 * Sends a dragon/ball/complete request that carries only the stored uuid and the current session
 * id and key, and relies on ConnectBase for the result and the callback. DummyConnect sets fixed
 * response text in m_response, then calls the base version.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectDragonBallComplete : ConnectBase {
	public ConnectDragonBallComplete(Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		Connect("dragon/ball/complete", request, proc);
	}

	~ConnectDragonBallComplete() {
		Debug.Log("~ConnectDragonBallComplete()");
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
}
