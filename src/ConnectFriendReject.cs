/*
 * Sends a friend/reject request naming a notice id, with the stored uuid and the session id and
 * key. DummyConnect fills m_response with fixed text before calling the base. ProcResult runs the
 * base handling and, for a false result that carries an error, writes that error to the log.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectFriendReject : ConnectBase {
	public ConnectFriendReject(string noticeId, Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		// The accept request uses the same notice_id key, so the two requests differ only in their
		// endpoint path.
		request.Add("notice_id", noticeId);
		Connect("friend/reject", request, proc);
	}

	~ConnectFriendReject() {
		Debug.Log("~ConnectFriendReject()");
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
