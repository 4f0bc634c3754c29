/*
 * Sends a gasha play request to play/free/gasha with the gasha id, a play count and a type, plus
 * the stored uuid and the session id and key.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// 通信.
/// </summary>
public class ConnectTournamentPlayGasha : ConnectBase
{
	public ConnectTournamentPlayGasha(string gasha_id, string playable_count, string type, Callback proc)
	{
		Dictionary<string, string> connect_request = new Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());

		connect_request.Add("gasha_id", gasha_id);
		// The playable_count argument is sent under the key play_count.
		connect_request.Add("play_count", playable_count);
		connect_request.Add("type", type);

		Connect("play/free/gasha", connect_request, proc);
	}
	~ConnectTournamentPlayGasha()
	{
		Debug.Log("~ConnectTournamentPlayGasha()");
	}
}
