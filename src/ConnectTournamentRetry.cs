/*
 * Sends a tournament retry request carrying the tournament id as tournament_id, together with the
 * stored uuid and the session id and key, to tournament/retry; the finalizer only logs.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// 大会リトライ通信.
/// </summary>
public class ConnectTournamentRetry : ConnectBase
{
	public ConnectTournamentRetry(string tournament_id, Callback proc)
	{
		Dictionary<string, string> connect_request = new Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());

		connect_request.Add("tournament_id", tournament_id);

		Connect("tournament/retry", connect_request, proc);
	}
	~ConnectTournamentRetry()
	{
		Debug.Log("~ConnectTournamentRetry()");
	}

}
