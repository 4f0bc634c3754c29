/*
 * Sends a get/deck/data request with the stored uuid and the session id and key. CreateResponse
 * yields one frame, sets m_response to an empty string and starts ResponseCallBack(true) on
 * DontDestroyManager.Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectGetDeckData : ConnectBase {
	public ConnectGetDeckData(Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		Connect("get/deck/data", request, proc);
	}

	~ConnectGetDeckData() {
		Debug.Log("~ConnectGetDeckData()");
	}

	protected override IEnumerator CreateResponse(){
		yield return null;

		// レスポンスデータを作成
		m_response = "";

		DontDestroyManager.Instance.StartCoroutine(ResponseCallBack(true));
	}
}
