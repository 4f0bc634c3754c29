/*
 * Sends a change/name request carrying the stored uuid, session id and key and the new name, and
 * keeps a copy of that name in m_ChangeName. DummyConnect fills m_response with fixed text before
 * calling the base version. CreateResponse yields one frame, sets an empty response and starts
 * ResponseCallBack(true) on DontDestroyManager.Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectChangeName : ConnectBase {
	/// <summary>
	/// Holds the name passed to the constructor; it starts as string.Empty and is set before
	/// Connect runs.
	/// </summary>
	string m_ChangeName = string.Empty;

	public ConnectChangeName(string name, Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		request.Add("name", name);
		m_ChangeName = name;
		Connect("change/name", request, proc);
	}

	~ConnectChangeName() {
		Debug.Log("~ConnectChangeName()");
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
	
	protected override System.Collections.IEnumerator CreateResponse(){
		yield return null;

		// レスポンスデータを作成
		m_response = "";
		
		DontDestroyManager.Instance.StartCoroutine(ResponseCallBack(true));
	}
}
