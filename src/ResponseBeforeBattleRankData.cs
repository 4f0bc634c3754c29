/*
 * Holds the rank ID and star count from the previous rank battle, read from the
 * "BeforeBattleRankData" object of a server JSON response. Both default to 0 through Clear, and
 * ParseJson overwrites only the keys that are present.
 */
using System;

using LitJson;

/// <summary>
/// ResponseBeforeBattleRankData
/// </summary>
public class ResponseBeforeBattleRankData
{

	/// <summary>前回のランクバトルのランク</summary>
	public int before_battle_rank_id;

	/// <summary>前回のランクバトルの星数</summary>
	public int before_star;

	public ResponseBeforeBattleRankData()
	{
		Clear();
	}

	/// <summary>
	/// クリア
	/// </summary>
	public void Clear()
	{
		before_battle_rank_id	= 0;
		before_star				= 0;
	}

	/// <summary>
	/// JSONからパラメータを読み込む
	/// </summary>
	public void ParseJson( JsonData json )
	{
		bool bFailed = false;

		if( json == null || json.GetJsonType() == JsonType.None)
		{
			bFailed = true;
		}
        
		JsonData json_data = json.GetField("BeforeBattleRankData");
		if( json_data != null && json_data.GetJsonType() ==	JsonType.Object )
		{
			JsonData data;

			// 前回のランクバトルのランク
			data = json_data.GetField("before_battle_rank_id");
			// Parsing the text form accepts either a JSON number or a numeric string. Non-numeric
			// text makes int.Parse throw a FormatException.
			if( data != null ) before_battle_rank_id = int.Parse(data.ToString());

			// 前回のランクバトルの星数
			data = json_data.GetField("before_star");
			if( data != null ) before_star = int.Parse(data.ToString());
		}
		else
		{
			bFailed = true;
		}

		if( bFailed )
		{
			UnityEngine.Debug.LogWarning("Failed ResponseBeforeBattleRankData !!!!! json:" + json);
		}
	}
}
