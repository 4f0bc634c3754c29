/*
 * Fetches star owner data by sending the stored uuid and the session id and key to
 * get/star/obtain/leader, passing the caller's callback through to Connect; the finalizer only
 * logs.
 */
using UnityEngine;

/// <summary>
/// 星所有者取得通信.
/// </summary>
public class ConnectGetStarObtainLeader : ConnectBase
{
	public ConnectGetStarObtainLeader(Callback proc)
	{
		System.Collections.Generic.Dictionary<string, string> connect_request = new System.Collections.Generic.Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());

		Connect("get/star/obtain/leader", connect_request, proc);
	}
	~ConnectGetStarObtainLeader()
	{
		Debug.Log("~ConnectGetStarObtainLeader()");
	}
}
