/*
 * Sends a friend/delete request in which the caller's id goes under disp_user_id, alongside the
 * stored uuid and the session id and key. DummyConnect sets fixed response text and defers to the
 * base. ProcResult runs the base handling and then logs any error text when the result is false.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectFriendDelete : ConnectBase {
	public ConnectFriendDelete(string id, Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		// id
		request.Add("disp_user_id", id);
		Connect("friend/delete", request, proc);
	}

	~ConnectFriendDelete() {
		Debug.Log("~ConnectFriendDelete()");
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
	/// Logging happens only after base.ProcResult has returned, and only for a false result with a
	/// non-null error.
	/// </summary>
	protected override void ProcResult(ResponseData response){
		base.ProcResult(response);
		if(response.result){
			// 成功
		} else {
			if(response.error != null){
				Debug.Log("error:" + response.error);
			}
		}
	}
}
