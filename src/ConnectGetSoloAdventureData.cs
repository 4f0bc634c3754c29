/*
 * Fetches solo adventure data by sending only the stored uuid and the session id and key to
 * get/solo/adventure/data, handing the callback straight to Connect; the finalizer only logs.
 */
using UnityEngine;

/// <summary>
/// 冒険データ取得通信.
/// </summary>
public class ConnectGetSoloAdventureData : ConnectBase
{
	public ConnectGetSoloAdventureData(Callback proc)
	{
		System.Collections.Generic.Dictionary<string, string> connect_request = new System.Collections.Generic.Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());

		Connect("get/solo/adventure/data", connect_request, proc);
	}
	~ConnectGetSoloAdventureData()
	{
		Debug.Log("~ConnectGetSoloAdventureData()");
	}
}
