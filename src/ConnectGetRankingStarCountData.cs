/*
 * Requests one page of star count ranking data from get/ranking/star/count/data. Callers build
 * offset and row with CreateRequest, and the constructor adds the uuid and session fields to that
 * same dictionary before sending.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// データランキング星取り通信クラス.
/// </summary>
class ConnectGetRankingStarCountData : ConnectBase
{
	public ConnectGetRankingStarCountData(Dictionary<string, string> request, Callback proc)
	{
		// Dictionary.Add throws if the key already exists, so the passed dictionary must not
		// already hold these keys and cannot be reused for a second request.
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		Connect("get/ranking/star/count/data", request, proc);
	}
	~ConnectGetRankingStarCountData()
	{
		Debug.Log("~ConnectGetRankingStarCountData()");
	}

	/// <summary>
	/// The defaults ask for the first 100 rows; CreateRequest(100) yields offset "100" and row
	/// "100".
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
