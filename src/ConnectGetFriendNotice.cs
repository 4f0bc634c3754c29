/*
 * Sends a get/notice/friend request with the stored uuid and the session id and key, and leaves
 * result handling to ConnectBase and the callback. DummyConnect fills m_response with fixed text
 * before the base version runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectGetFriendNotice : ConnectBase {
	public ConnectGetFriendNotice(Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		Connect("get/notice/friend", request, proc);
	}

	/// <summary>
	/// The finalizer only logs, and it runs whenever the garbage collector finalizes the object,
	/// not at a set point.
	/// </summary>
	~ConnectGetFriendNotice() {
		Debug.Log("~ConnectGetFriendNotice()");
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
