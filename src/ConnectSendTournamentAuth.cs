/*
 * Sends a tournament authentication request carrying the tournament id as tournament_id, plus the
 * stored uuid and the session id and key, to send/tournament/auth; the finalizer only logs.
 */
using UnityEngine;

/// <summary>
/// 大会認証通信.
/// </summary>
public class ConnectSendTournamentAuth : ConnectBase
{
	public ConnectSendTournamentAuth(string TournamentID, Callback proc)
	{
		System.Collections.Generic.Dictionary<string, string> connect_request = new System.Collections.Generic.Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());
		connect_request.Add("tournament_id", TournamentID);

		Connect("send/tournament/auth", connect_request, proc);
	}
	~ConnectSendTournamentAuth()
	{
		Debug.Log("~ConnectSendTournamentAuth()");
	}

}
