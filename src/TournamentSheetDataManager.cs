/*
 * Parses a JSON array of tournament sheet rows, each an index and a result string, into a static
 * list that is replaced as a whole on each call. A missing index gives -1 and a missing result an
 * empty string. The list is null until ParseJson runs, and GetClone then throws
 * ArgumentNullException.
 */
using System.Collections.Generic;

using LitJson;

class TournamentSheetDataManager
{
	static List<T_tournament_sheet_data> data;

    public static List<T_tournament_sheet_data> Get()
    {
        return data;
    }

    public static List<T_tournament_sheet_data> GetClone()
    {
        return new List<T_tournament_sheet_data>(data);
    }

    public static void ParseJson(LitJson.JsonData json)
    {
        List<T_tournament_sheet_data> _data = new List<T_tournament_sheet_data>();
        for (int i = 0; i < json.Count; i++)
        {
            LitJson.JsonData row = json[i];
            int index = -1;
            string result = string.Empty;

            LitJson.JsonData field = row.GetField("index");
            if (field != null)
            {
                // int.Parse on the field's text throws FormatException for a non-numeric index,
                // and the stored list then stays unchanged.
                index = int.Parse(field.ToString());
            }
            field = row.GetField("result");
            if (field != null)
            {
                result = field.ToString();
            }

            _data.Add(new T_tournament_sheet_data(index, result));
        }
        data = _data;
    }
}
