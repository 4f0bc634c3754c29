/*
 * Parses a JSON array of open time windows into a static list and tells whether the current game
 * time falls inside any of them. Start and end default to -1 when absent. IsActive returns false
 * while the list is null, but GetClone throws ArgumentNullException in that case.
 */
using System.Collections.Generic;

using LitJson;

class TournamentOpenTimeDataManager
{
    static List<T_tournament_open_time_data> data;

    public static List<T_tournament_open_time_data> Get()
    {
        return data;
    }

    public static List<T_tournament_open_time_data> GetClone()
    {
        return new List<T_tournament_open_time_data>(data);
    }

    public static void ParseJson(LitJson.JsonData json)
    {
        List<T_tournament_open_time_data> _data = new List<T_tournament_open_time_data>();
        for (int i = 0; i < json.Count; i++)
        {
            LitJson.JsonData row = json[i];
            int start_at = -1;
            int end_at = -1;

            LitJson.JsonData field = row.GetField("start_at");
            if (field != null)
            {
                // Uses LitJson's explicit int conversion, so these fields must be JSON integers.
                // TournamentListDataManager, by contrast, parses the text.
                start_at = (int)field;
            }
            field = row.GetField("end_at");
            if (field != null)
            {
                end_at = (int)field;
            }

            _data.Add(new T_tournament_open_time_data(start_at, end_at));
        }
        data = _data;
    }

	public static bool IsActive()
	{
		long now = GameTimer.GetNowTime();

		bool isActive = false;

		if(data != null)
		{
			foreach (T_tournament_open_time_data openTimeData in data)
			{
				// Both bounds are exclusive: a window from 100 to 200 is active only from 101
				// through 199. The loop stops at the first match.
				if(now > openTimeData.start_at && now < openTimeData.end_at)
				{
					isActive = true;
					break;
				}
			}
		}

		return isActive;
	}
}
