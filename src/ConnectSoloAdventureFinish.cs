/*
 * Reports the end of a solo adventure to solo/adventure/finish. Callers build the result fields
 * with CreateRequest, and the constructor adds the uuid and session fields to that same dictionary
 * before sending. DummyConnect supplies a canned reply in m_response before the base dummy path
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 冒険終了通信.
/// </summary>
public class ConnectSoloAdventureFinish : ConnectBase
{
	public ConnectSoloAdventureFinish(Dictionary<string, string> request, Callback proc)
	{
		// These Add calls change the caller's dictionary and throw if a key is already there, so a
		// dictionary from CreateRequest can be sent only once.
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());

		Connect("solo/adventure/finish", request, proc);
	}
	~ConnectSoloAdventureFinish()
	{
		Debug.Log("~ConnectBattleFinish()");
	}

	/// <summary>
	/// ダミー通信.
	/// </summary>
	protected override void DummyConnect()
	{
		m_response = "{\"data\":{\"RegisterData\":{\"uuid\":\"007ec8bb-8d7c-471f-9e34-bf6c129c880b\",\"password\":\"PASSWORD_PLACEHOLDER\",\"application_id\":\"APPLICATION_ID_PLACEHOLDER\"}},\"server_time\":1381231817,\"result\":\"true\"}\"data\":{\"RegisterData\":{\"uuid\":\"007ec8bb-8d7c-471f-9e34-bf6c129c880b\",\"password\":\"PASSWORD_PLACEHOLDER\",\"application_id\":\"APPLICATION_ID_PLACEHOLDER\"}},\"server_time\":1381231817,\"result\":\"true\"}";
		base.DummyConnect();
	}

	/// <summary>
	/// リクエスト情報の作成
	/// </summary>
	/// <returns>リクエスト情報.</returns>
	public static Dictionary<string, string> CreateRequest(string solo_adventure_id, string adventure_result, string result, int play_second, string way, string turn, string pause_count, string play_or_draw)
	{
		// Each key is set once by the indexer; only play_second is converted, from an int such as
		// 95 to "95", while every other value is sent exactly as given.
		Dictionary<string, string> _request = new Dictionary<string, string>();

		_request["solo_adventure_id"] = solo_adventure_id;  //冒険ID.
		_request["adventure_result"] = adventure_result;    //冒険結果.
		_request["result"] = result;                        //冒険結果.
		_request["play_second"] = play_second.ToString();   //所要時間.
		_request["way"] = way;                              //ルート.
		_request["turn"] = turn;                            //ターン数.
		_request["pause_count"] = pause_count;              //ポーズ回数.
		_request["play_or_draw"] = play_or_draw;            //先攻/後攻.
		
		return _request;
	}
}
