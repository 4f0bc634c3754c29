/*
 * Sends an edit/deck/start request with the stored uuid, the session id and key, and the deck_id
 * string under the deck_index key. CreateResponse waits one frame, sets an empty response and
 * starts ResponseCallBack(true).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectEditDeckStart : ConnectBase {

	public ConnectEditDeckStart(string deck_id, Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		request.Add("deck_index", deck_id);
		Connect("edit/deck/start", request, proc);
	}

	~ConnectEditDeckStart() {
		Debug.Log("~ConnectEditDeckStart()");
	}

	protected override IEnumerator CreateResponse(){
		yield return null;

		// レスポンスデータを作成
		m_response = "";

		DontDestroyManager.Instance.StartCoroutine(ResponseCallBack(true));
	}
}
