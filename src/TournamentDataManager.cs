/*
 * Keeps one tournament record built from a JSON object and returns it through Get. ParseJson reads
 * each field when it is present and uses -1 or an empty string for any field that is missing. It
 * replaces the stored list only after the record is built. The singleton accessor is lazy, but the
 * data and methods are static.
 */
using System.Collections.Generic;
using LitJson;

internal class TournamentDataManager
{
	private static TournamentDataManager instance;
    private static List<T_tournament_data> data;

    private TournamentDataManager() {}
    public static TournamentDataManager Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new TournamentDataManager();
            }
            return instance;
        }
    }

    public static void DeleteInstance()
    {
        instance = null;
    }

    public static T_tournament_data Get()
    {
        // Returns null before any parse has run.
        if (data == null || data.Count == 0)
        {
            return null;
        }

        return data[0];
    }

    // T_tournamentのデータを、jsonから読み込んでListに格納する。
    public static void ParseJson(JsonData json)
    {
        List<T_tournament_data> list = new List<T_tournament_data>();

        // The JSON is read as a single object rather than iterated, so the list never holds more
        // than one record.
        var jd = json;
        
            // These defaults remain for any field the JSON lacks, so -1 or an empty string marks a
            // missing value.
            string name = string.Empty;
            int start_at = -1;
            int end_at = -1;
            string is_playable = string.Empty;
            int need_win_count = -1;
            int drop_lose_count = -1;
            int retry_jewel = -1;

            var value = jd.GetField("name");
            if (value != null)
            {
                name = value.ToString();
            }

            value = jd.GetField("start_at");
            if (value != null)
            {
                // Numbers are parsed from their text form, so a non-numeric value throws here.
                // Because data is assigned only at the end, a throw leaves the earlier record in
                // place.
                start_at = int.Parse(value.ToString());
            }
            
            value = jd.GetField("end_at");
            if (value != null)
            {
                end_at = int.Parse(value.ToString());
            }
            
            value = jd.GetField("is_playable");
            if (value != null)
            {
                is_playable = value.ToString();
            }

            value = jd.GetField("need_win_count");
            if (value != null)
            {
                need_win_count = int.Parse(value.ToString());
            }

            value = jd.GetField("drop_lose_count");
            if (value != null)
            {
                drop_lose_count = int.Parse(value.ToString());
            }
            
            value = jd.GetField("retry_jewel");
            if (value != null)
            {
                retry_jewel = int.Parse(value.ToString());
            }

            list.Add(new T_tournament_data(name, start_at, end_at, is_playable, need_win_count, drop_lose_count, retry_jewel));
        
        // Swapping the reference instead of clearing the old list means Get sees either the old
        // record or the new one, never a partial list.
        data = list;
    }
}
