/*
 * Requests one page of total win count ranking data from get/ranking/win/count/total/data.
 * CreateRequest supplies offset and row, and the constructor then adds the uuid and session fields
 * to that dictionary before sending.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ウィンカウント取得通信クラス.
/// </summary>
class ConnectGetRankingWinCountTotalData : ConnectBase
{
	public ConnectGetRankingWinCountTotalData(Dictionary<string, string> request, Callback proc)
	{
		// These Add calls change the caller's dictionary and throw if a key is already present, so
		// each request needs a fresh dictionary.
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		Connect("get/ranking/win/count/total/data", request, proc);
	}
	~ConnectGetRankingWinCountTotalData()
	{
		Debug.Log("~ConnectGetRankingWinCountTotalData()");
	}

	/// <summary>
	/// With no arguments this asks for rows starting at offset "0", 100 of them.
	/// </summary>
	public static Dictionary<string, string> CreateRequest(int offset = 0, int row = 100)
	{
		Dictionary<string, string> request = new Dictionary<string, string>()
		{
			{"offset", offset.ToString()},
			{"row", row.ToString()}
		};

		return request;
	}
}
