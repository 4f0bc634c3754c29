/*
 * Parses a JSON array of tournament list entries into a static list and answers whether any
 * entry's time window contains the current game time. Missing strings become empty and missing
 * times become -1, so an entry without end_at never counts as open. The list is null until
 * ParseJson runs, and GetClone then throws ArgumentNullException.
 */
using System.Collections.Generic;

using LitJson;

class TournamentListDataManager
{
	static List<T_tournament_list_data> data;

    public static List<T_tournament_list_data> Get()
    {
        return data;
    }

    public static List<T_tournament_list_data> GetClone()
    {
        return new List<T_tournament_list_data>(data);
    }

    public static void ParseJson(LitJson.JsonData json)
    {
        List<T_tournament_list_data> _data = new List<T_tournament_list_data>();
        for (int i = 0; i < json.Count; i++)
        {
            LitJson.JsonData row = json[i];
            string tournament_id = string.Empty;
            string banner_image_id = string.Empty;
            int start_at = -1;
            int end_at = -1;

            LitJson.JsonData field = row.GetField("tournament_id");
            if (field != null)
            {
                tournament_id = field.ToString();
            }
            field = row.GetField("banner_image_id");
            if (field != null)
            {
                banner_image_id = field.ToString();
            }
            field = row.GetField("start_at");
            if (field != null)
            {
                // int.Parse reads the field's text, so a non-numeric value throws FormatException
                // and the previously stored list stays unchanged.
                start_at = int.Parse(field.ToString());
            }
            field = row.GetField("end_at");
            if (field != null)
            {
                end_at = int.Parse(field.ToString());
            }

            _data.Add(new T_tournament_list_data(tournament_id, banner_image_id, start_at, end_at));
        }
        data = _data;
    }

	public static bool IsOpen()
	{
		if (data == null)
		{
			return false;
		}

		long now = GameTimer.GetNowTime();

		for (int i = 0, n = data.Count; i < n; i++)
		{
			// Both bounds are exclusive: with start_at 100 and end_at 200, times 100 and 200 count
			// as closed and only 101 through 199 count as open.
			if (now > data[i].start_at && now < data[i].end_at)
			{
				return true;
			}
		}
	
		return false;
	}
}
