/*
 * Reads the battle ID and a rank-match display flag from the start-of-battle object of a server
 * JSON response. ParseJson looks under "BattleStartData" and falls back to "TournamentStartData"
 * when that key is absent, so both kinds of start fill this class. Keys missing from the object
 * keep their defaults from Clear.
 */
using System;

using LitJson;

/// <summary>
/// ResponseBattleStartData
/// </summary>
public class ResponseBattleStartData
{
    /// <summary>バトルID</summary>
    public string		battle_id;

	/// <summary>ランクバトル表示フラグ</summary>
	public bool			show_rank_match;

//-----------------------------------------
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ResponseBattleStartData()
    {
        Clear();
    }

    /// <summary>
    /// クリア
    /// </summary>
    public void Clear()
    {
        battle_id			= "-1";
		show_rank_match	    = false;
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
        
        JsonData json_data = json.GetField("BattleStartData");
        if (json_data == null) json_data = json.GetField("TournamentStartData");

        if (json_data != null && json_data.GetJsonType() == JsonType.Object)
        {
            JsonData data;

            data = json_data.GetField("battle_id");
            if (data != null) battle_id = data.ToString();

            // ランクバトルボタン表示
            data = json_data.GetField("show_rank_match");
            // The flag becomes true only when the value's text is exactly "true". Any other text
            // sets it false, and a missing key leaves it unchanged.
            if (data != null) show_rank_match = data.ToString() == "true";

        }
        else
        {
            bFailed = true;
        }

        if( bFailed )
        {
            UnityEngine.Debug.LogWarning("Failed ResponseBattleStartData !!!!! json:" + json);
        }
    }
}
