/*
 * Starts a solo adventure by sending its id as solo_adventure_id, with the stored uuid and the
 * session id and key, to solo/adventure/start. DummyConnect places a canned JSON reply in
 * m_response and then calls the base DummyConnect, and the finalizer only writes a log line.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 冒険開始通信.
/// </summary>
public class ConnectSoloAdventureStart : ConnectBase
{
	public ConnectSoloAdventureStart(string solo_adventure_id, Callback proc)
	{
		Dictionary<string, string> connect_request = new Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());
		connect_request.Add("solo_adventure_id", solo_adventure_id);

		Connect("solo/adventure/start", connect_request, proc);
	}
	~ConnectSoloAdventureStart()
	{
		Debug.Log("~ConnectSoloAdventureStart()");
	}
        
	/// <summary>
	/// ダミー通信.
	/// </summary>
	protected override void DummyConnect()
	{
		// Assigned before the base call so the canned text is already in m_response whenever the
		// base version runs.
		m_response = "{\"data\":{\"RegisterData\":{\"uuid\":\"007ec8bb-8d7c-471f-9e34-bf6c129c880b\",\"password\":\"PASSWORD_PLACEHOLDER\",\"application_id\":\"APPLICATION_ID_PLACEHOLDER\"}},\"server_time\":1381231817,\"result\":\"true\"}\"data\":{\"RegisterData\":{\"uuid\":\"007ec8bb-8d7c-471f-9e34-bf6c129c880b\",\"password\":\"PASSWORD_PLACEHOLDER\",\"application_id\":\"APPLICATION_ID_PLACEHOLDER\"}},\"server_time\":1381231817,\"result\":\"true\"}";
		base.DummyConnect();
	}
}
