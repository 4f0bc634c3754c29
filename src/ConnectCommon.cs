/*
 * Sends a common request with an empty parameter dictionary; its DummyConnect supplies a short
 * fixed response with server_time and result before deferring to ConnectBase.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectCommon : ConnectBase {
	public ConnectCommon(Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		Connect("common", request, proc);
	}

	~ConnectCommon() {
		Debug.Log("~ConnectCommon()");
	}

	protected override void DummyConnect(){
		// レスポンスデータを作成
		m_response = 
		"{\"server_time\":1381237069,\"result\":\"true\"}";
		base.DummyConnect();
	}
}
