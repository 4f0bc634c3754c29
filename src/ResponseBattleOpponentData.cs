/*
 * Holds one opponent's profile and battle record from a server JSON response, with IDs kept as
 * strings and counts as ints. The constructor calls Clear to set defaults, then ParseJson copies
 * fields from the element of the "BattleOpponentData" array chosen by idx. A key missing from that
 * element leaves its field unchanged, so a reused instance should be cleared first. A missing
 * array or an out-of-range index is only logged as a warning, and the caller gets no return value
 * to check.
 */
using System;

using LitJson;

/// <summary>
/// ResponseBattleOpponentData
/// </summary>
public class ResponseBattleOpponentData
{
    /// <summary>ディスプレイユーザーID</summary>
    public string		disp_user_id;

    /// <summary>名前</summary>
    public string		name;

    /// <summary>勝ち数</summary>
    public int			win_count;

    /// <summary>負け数</summary>
    public int			lose_count;

    /// <summary>バトル背景ID</summary>
    public string		battle_bg_id;

    /// <summary>バトルエフェクトID</summary>
    public string		battle_effect_id;

    /// <summary>メニューキャラID</summary>
    public string		menu_char_id;

    /// <summary>マッチングメッセージID</summary>
    public string		matching_message_id;

    /// <summary> カードスリーブID </summary>
    public string		card_sleeve_id;

    /// <summary>バトルランクID</summary>
    public string		battle_rank_id;

    /// <summary> 今までで一番高いランクバトルのランクID </summary>
    public string best_battle_rank_id_so_far;

    /// <summary> 今月の一番高いランクバトルのランクID </summary>
    public string best_battle_rank_id_this_month;

    /// <summary> 先月のランクバトルの順位 </summary>
    public int last_month_rank;

    /// <summary>星</summary>
    public int star;

    //-----------------------------------------
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ResponseBattleOpponentData()
    {
        // Running Clear here gives a new instance the same defaults as a cleared one.
        Clear();
    }

    /// <summary>
    /// クリア
    /// </summary>
    public void Clear()
    {
        // IDs default to the string "-1" and counts to 0, and these values remain for any key the
        // server leaves out.
        disp_user_id		= "-1";
        name				= string.Empty;
        win_count			= 0;
        lose_count			= 0;

        battle_bg_id		= "-1";
        battle_effect_id	= "-1";
        menu_char_id		= "-1";
        matching_message_id = "-1";
		card_sleeve_id		= "-1";

		// The current rank starts at "1", not "-1" like the best-rank IDs below, and
		// last_month_rank uses -1 because it is an int.
		battle_rank_id		= "1";
		best_battle_rank_id_so_far = "-1";
		best_battle_rank_id_this_month = "-1";
		last_month_rank		= -1;
		star                = 0;
    }

    /// <summary>
    /// JSONからパラメータを読み込む
    /// </summary>
    public void ParseJson( JsonData json, int idx=0 )
    {
        // Both failure paths set this flag, so one warning is written at the end.
        bool bFailed = false;

        if( json == null || json.GetJsonType() == JsonType.None)
        {
            bFailed = true;
        }
        
        JsonData json_data = json.GetField("BattleOpponentData");
        // The element is read only when the key holds an array long enough for idx: with three
        // entries, idx 2 reads the third, and idx 3 goes to the else branch and leaves every field
        // unchanged.
        if( json_data != null && json_data.GetJsonType() == JsonType.Array && idx < json_data.Count )
        {
            json_data = json_data[idx];
            JsonData data;

            // ディスプレイユーザーID
            data = json_data.GetField("disp_user_id");
            if( data != null ) disp_user_id = data.ToString();

            // 名前
            data = json_data.GetField("name");
            if( data != null ) name = data.ToString();
            
            // 	win_count
            data = json_data.GetField("win_count");
            // This uses LitJson's explicit int conversion, so the value must be a JSON integer,
            // while the ID fields accept any value through ToString.
            if( data != null ) win_count = (int)data;

            // 	lose_count
            data = json_data.GetField("lose_count");
            if( data != null ) lose_count = (int)data;


            // 	バトル背景ID
            data = json_data.GetField("battle_bg_id");
            if( data != null ) battle_bg_id = data.ToString();
            
            // 	バトルエフェクトID
            data = json_data.GetField("battle_effect_id");
            if( data != null ) battle_effect_id = data.ToString();

            // 	メニューキャラID
            data = json_data.GetField("menu_char_id");
            if( data != null ) menu_char_id = data.ToString();

            // 	マッチングメッセージID
            data = json_data.GetField("matching_message_id");
            if( data != null ) matching_message_id = data.ToString();

            // 	カードスリーブID
            data = json_data.GetField("card_sleeve_id");
            if( data != null ) card_sleeve_id = data.ToString();

			// バトルランクID
			data = json_data.GetField("battle_rank_id");
			if( data != null ) battle_rank_id = data.ToString();

			// 今までで一番高いランクバトルのランクID
			data = json_data.GetField("best_battle_rank_id_so_far");
			if( data != null ) best_battle_rank_id_so_far = data.ToString();

			// 今月の一番高いランクバトルのランクID
			data = json_data.GetField("best_battle_rank_id_this_month");
			if( data != null ) best_battle_rank_id_this_month = data.ToString();

			// 先月のランクバトルの順位
			data = json_data.GetField("last_month_rank");
			if( data != null ) last_month_rank = (int)data;

			// 	星
            data = json_data.GetField("star");
            if( data != null ) star = (int)data;
        }
        else
        {
            bFailed = true;
        }

        if( bFailed )
        {
            // The warning includes the whole response and idx. Nothing is thrown, and the fields
            // keep their earlier values.
            UnityEngine.Debug.LogWarning("Failed ResponseBattleOpponentData !!!!! json:" + json + " idx:" + idx);
        }
    }

    /// <summary>
    /// バトル回数を返す
    /// </summary>
    /// <returns></returns>
    public int	GetBattleNum() { return win_count + lose_count; }
}
