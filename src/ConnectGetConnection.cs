/*
 * Sends an empty get/connection request with m_do_encryption turned off. It answers either from a
 * fixed DummyConnect response or from a CreateResponse that starts ResponseCallBack(true) after
 * one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectGetConnection : ConnectBase {
	public ConnectGetConnection(Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		// Assigned before Connect, so the setting is already in place when the request starts.
		m_do_encryption = false;
		Connect("get/connection", request, proc);
	}

	~ConnectGetConnection() {
		Debug.Log("~ConnectGetConnection()");
	}

	protected override void DummyConnect(){
		// レスポンスデータを作成
		m_response = 
		"{\"server_time\":1381237069,\"result\":\"true\"}";
		base.DummyConnect();
	}
	
	protected override IEnumerator CreateResponse(){
		yield return null;
		
		// レスポンスデータを作成
		m_response = "";
		
		DontDestroyManager.Instance.StartCoroutine(ResponseCallBack(true));
	}
}
