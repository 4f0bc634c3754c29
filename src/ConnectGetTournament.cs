/*
 * Requests data for one tournament by sending its id as tournament_id along with the stored uuid
 * and the session id and key to get/tournament/data. DummyConnect places a canned JSON reply in
 * m_response and then defers to the base DummyConnect, while the finalizer only writes a log line.
 */
using UnityEngine;

/// <summary>
/// 大会情報取得通信.
/// </summary>
public class ConnectGetTournament : ConnectBase
{
	public ConnectGetTournament(string TournamentID, Callback proc)
	{
		System.Collections.Generic.Dictionary<string, string> connect_request = new System.Collections.Generic.Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());
		connect_request.Add("tournament_id", TournamentID);

		Connect("get/tournament/data", connect_request, proc);
	}
	~ConnectGetTournament()
	{
		Debug.Log("~ConnectGetTournament()");
	}

	/// <summary>
	/// Dummies the connect.
	/// </summary>
	protected override void DummyConnect()
	{
		// Assigned before the base call so the canned text is already in m_response whenever the
		// base version runs.
		m_response = "{\"data\":{\"RegisterData\":{\"uuid\":\"007ec8bb-8d7c-471f-9e34-bf6c129c880b\",\"password\":\"PASSWORD_PLACEHOLDER\",\"application_id\":\"APPLICATION_ID_PLACEHOLDER\"}},\"server_time\":1381231817,\"result\":\"true\"}\"data\":{\"RegisterData\":{\"uuid\":\"007ec8bb-8d7c-471f-9e34-bf6c129c880b\",\"password\":\"PASSWORD_PLACEHOLDER\",\"application_id\":\"APPLICATION_ID_PLACEHOLDER\"}},\"server_time\":1381231817,\"result\":\"true\"}";
		base.DummyConnect();
	}
}
