/*
 * Parses one JSON object holding the player's tournament state into a single static record that is
 * replaced on each call. Missing strings become empty and missing counts become -1, so -1 tells an
 * absent count apart from a real zero.
 */
using LitJson;

class TournamentUserDataManager
{
    static T_tournament_user_data data;

    public static T_tournament_user_data Get()
    {
        return data;
    }

    public static void ParseJson(LitJson.JsonData json)
    {
        LitJson.JsonData row = json;
        string status = string.Empty;
        string is_tournament_auth = string.Empty;
        int win_count = -1;
        int lose_count = -1;

        LitJson.JsonData field = row.GetField("status");
        if (field != null)
        {
            status = field.ToString();
        }
        field = row.GetField("is_tournament_auth");
        if (field != null)
        {
            is_tournament_auth = field.ToString();
        }
        field = row.GetField("win_count");
        if (field != null)
        {
            // The counts go through int.Parse on the field's text, so both number and
            // quoted-number values parse. A non-numeric value throws and leaves the old record in
            // place.
            win_count = int.Parse(field.ToString());
        }
        field = row.GetField("lose_count");
        if (field != null)
        {
            lose_count = int.Parse(field.ToString());
        }
        data = new T_tournament_user_data(status, is_tournament_auth, win_count, lose_count);
    }
}
