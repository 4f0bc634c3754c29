/*
 * Sends a change/password request built from a dictionary the caller supplies, adding only the
 * private_user_id read from PlayerPrefs. Its ProcResult runs the base handling first, then logs
 * the error text when the result is false and an error is present.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectChangePassword : ConnectBase {
	public ConnectChangePassword(Dictionary<string,string> request, Callback proc) {
		// The caller's dictionary is changed in place, and Dictionary.Add throws if it already
		// holds a private_user_id key.
		request.Add("private_user_id", PlayerPrefs.GetString("private_user_id"));
		Connect("change/password", request, proc);
	}

	~ConnectChangePassword() {
		Debug.Log("~ConnectChangePassword()");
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
