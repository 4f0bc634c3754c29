/*
 * Sends a get/asset/connection request with no parameters. DummyConnect supplies a short fixed
 * response with server_time and result, and CreateResponse waits one frame, clears m_response and
 * starts ResponseCallBack(true).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectGetAssetConnection : ConnectBase {
	public ConnectGetAssetConnection(Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		Connect("get/asset/connection", request, proc);
	}

	~ConnectGetAssetConnection() {
		Debug.Log("~ConnectGetAssetConnection()");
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
