/*
 * Sends a caller-built login request to the login endpoint unchanged. After the base handles the
 * reply, ProcResult saves its server_time in PlayerPrefs under login_time and logs it;
 * DummyConnect supplies a canned reply with session and login bonus data.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// ログイン通信.
/// </summary>
public class ConnectLogin : ConnectBase
{
	public ConnectLogin(Dictionary<string, string> request , Callback proc)
	{
		Connect("login", request, proc);
	}
	~ConnectLogin()
	{
		Debug.Log("~ConnectLogin()");
	}

	/// <summary>
	/// Dummies the connect.
	/// </summary>
	protected override void DummyConnect()
	{
		m_response = "{\"data\":{\"SessionData\":{\"session_id\":\"SESSION_ID_PLACEHOLDER\",\"session_key\":\"SESSION_KEY_PLACEHOLDER\"},\"LoginBonusData\":[{\"jewel\":\"60\",\"banner_image_id\":\"login_daily\"}],\"LoginBonusTimeData\":[{\"jewel\":\"20\",\"index\":\"2\",\"banner_image_id\":\"login_time1\"}],\"LoginBonusEventData\":[{\"jewel\":\"15\",\"banner_image_id\":\"login_event\"}],\"ReceiveGachaPtData\":[{\"gacha_pt\":\"20\",\"used_count\":\"2\"}],\"ReceiveGachaPtData\":[null]},\"server_time\":1381236630,\"result\":\"true\"}";
		base.DummyConnect();
	}

	protected override void ProcResult(ResponseData response)
	{
		// The save follows the base call and checks no result flag, so server_time is stored even
		// for a failed login.
		base.ProcResult(response);
		//ホームで表示するログインボーナスの日付を取る為 ログインの時点でサーバーの時間をローカル保存する
		PlayerPrefs.SetString("login_time", response.server_time.ToString());
		Debug.Log("<color=#ffffff>login_time" + response.server_time + "</color>");
    }
}
