/*
 * Reports to set/show/explanation whether the named explanation has been shown, sending it with
 * the uuid and session fields.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// チュートリアル終了通信クラス.
/// </summary>
class ConnectSetShowExplanation : ConnectBase
{
	public ConnectSetShowExplanation(string explanation_name, bool is_shown, Callback proc)
	{
		Dictionary<string, string> _request = new Dictionary<string, string>();
		
		_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		_request.Add("session_id", SessionDataManager.ID());
		_request.Add("session_key", SessionDataManager.Key());
		_request.Add("explanation_name", explanation_name);
		// bool.ToString gives "True" or "False", so the value is sent as a capitalised word.
		_request.Add("is_shown", is_shown.ToString());

		Connect("set/show/explanation", _request, proc);
	}
}
