/*
 * Stores one tournament notice parsed from a single JSON object. A missing body field gives an
 * empty body, and Get returns null until ParseJson has run.
 */
using LitJson;

class TournamentNoticeDataManager
{
    static T_tournament_notice_data data;

    public static T_tournament_notice_data Get()
    {
        return data;
    }

    public static void ParseJson(LitJson.JsonData json)
    {
        LitJson.JsonData row = json;
        string body = string.Empty;
        LitJson.JsonData field = row.GetField("body");
        if (field != null)
        {
            body = field.ToString();
        }
        data = new T_tournament_notice_data(body);
    }
}
