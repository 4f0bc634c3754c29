/*
 * Holds a static list of gasha count rows parsed from a JSON array and reports whether any row
 * still has plays left. Each row is built from its gasha_id, playable_count and type fields.
 * ParseJson must run before Get, GetClone or IsBonus can return data, because the list is null
 * until then.
 */
using System.Collections.Generic;
using LitJson;

public class GashaCountDataManager
{
	public GashaCountDataManager(){}

	static List<T_gasha_count_data> data = null;

	public static List<T_gasha_count_data> Get() {
		return data;
	}
	public static List<T_gasha_count_data> GetClone() {
		// Copies the list but not the rows in it. Before ParseJson, data is null and the List
		// constructor throws ArgumentNullException.
		return new List<T_gasha_count_data>( data );
	}



	/// <summary>
	/// Returns true when at least one row has a positive playable_count, and false when there are
	/// no rows or data is null.
	/// </summary>
	public static bool IsBonus() {
		bool ret = false;
		if( data == null ) return ret;

		foreach( T_gasha_count_data gasha in data ) {
			if( 0 < gasha.playable_count ){
				ret = true;
			}
		}

		return ret;
	}



	public static void ParseJson( LitJson.JsonData json ) {
		List<T_gasha_count_data> _data = new List<T_gasha_count_data>();
		for( int i=0; i<json.Count; i++ ) {
			LitJson.JsonData row = json[i];
			string gasha_id = string.Empty;
			int playable_count = 0;
			string type = string.Empty;

			LitJson.JsonData field = row.GetField("gasha_id");
			if(field != null){
				gasha_id = field.ToString();
			}

			field = row.GetField("playable_count");
			if(field != null){
				playable_count = int.Parse(field.ToString());
			}

			field = row.GetField("type");
			if(field != null){
				type = field.ToString();
			}

			_data.Add(new T_gasha_count_data(gasha_id, playable_count, type));
		}
		// The list is replaced as a whole only after every row has parsed, so an int.Parse failure
		// on playable_count leaves the earlier list in place.
		data = _data;
	}
}
