/*
 * Keeps the player's mission progress as a static list, fills it from server JSON and saves it
 * through ParamSaveLoad to a local file named MissionData. Saving writes one slot per mission
 * defined in ParameterM_mission, in that master order, with ids and statuses stored as char arrays
 * filled with '/'. Loading skips any slot whose id starts with '/'. ParseJson saves right after
 * parsing, so server data reaches the file without a separate Save call.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

class MissionDataManager : ParamSaveLoad
{
	static readonly string FILE_NAME = "MissionData";

	/// <summary>
	/// The form of one mission that goes into the file: char arrays instead of strings, starting as
	/// ten '/' characters.
	/// </summary>
	public class T_mission_data_save
	{
		public char[] mission_id	= Enumerable.Repeat('/', 10).ToArray();
		public char[] status		= Enumerable.Repeat('/', 10).ToArray();
		public int progress_value = 0;

		public T_mission_data_save(){}

		public void SetData( T_mission_data data ){
			UtilityFunc.CharArrayToCharArray( ref mission_id, data.mission_id.ToCharArray() );
			UtilityFunc.CharArrayToCharArray( ref status, data.status.ToCharArray() );
			progress_value = data.progress_value;
		}

		public T_mission_data GetData(){
			T_mission_data data = new T_mission_data();
			data.mission_id = UtilityFunc.CharArrayToString(mission_id);
			data.status		= UtilityFunc.CharArrayToString(status);
			data.progress_value = progress_value;
			return data;
		}
	};

	static List<T_mission_data> data = new List<T_mission_data>();

	static int MISSION_MAX = 5;

	public MissionDataManager(){}

	public static List<T_mission_data> Get() {
		return data;
	}
	public static List<T_mission_data> GetClone() {
		return new List<T_mission_data>( data );
	}

	public static T_mission_data Get( string mission_id ) {
		return data.Find(
			mission => mission.mission_id == mission_id
		 );
	}

	/// <summary>
	/// Unlike Get(string), returns every row with that id, and an empty list when none matches.
	/// </summary>
	public static List<T_mission_data> GetList( string mission_id ) {
		return data.FindAll(
			mission => mission.mission_id == mission_id
		 	);
	}



	public static bool ParseJson( LitJson.JsonData json ) {
		if(json == null) return false;
		List<T_mission_data> _data = new List<T_mission_data>();
		for( int i=0; i<json.Count; i++ ) {
			LitJson.JsonData row = json[i];
			string mission_id = "0";
			string status = string.Empty;
			int progress_value = 0;

			LitJson.JsonData field = row.GetField("mission_id");
			if(field != null){
				mission_id = field.ToString();
			}
			field = row.GetField("status");
			if(field != null){
				status = field.ToString();
			}
			field = row.GetField("progress_value");
			if(field != null){
				progress_value = (int)field;
			}

			_data.Add(new T_mission_data(mission_id, status, progress_value));
		}

		// data is assigned before Save runs, so if Save returns false the in-memory list has
		// already been replaced.
		data = _data;

		if ( Save(ref data) == false ){
			return false;
		}
		return true;
	}




	public static bool IsSaveDataExist(){
		if ( IsExist(FILE_NAME) == false ) return false;
		return true;
	}
	public static bool DataDelete(){
		if ( DataDelete(FILE_NAME) == false ){
			return false;
		}
		return true;
	}
	public static bool Load(){
		List<T_mission_data_save> _data_save = new List<T_mission_data_save>();
		if ( LoadArray<T_mission_data_save>(FILE_NAME, ref _data_save) == false ){
			Debug.LogError("Failded Load "+FILE_NAME);
			return false;
		}

		data.Clear();

		for ( int i=0; i<_data_save.Count; ++i ){
			// A leading '/' means SetData never ran for this slot, because no row matched that
			// master id when the file was saved.
			if ( _data_save[i].mission_id[0] == '/' )continue;
			data.Add( _data_save[i].GetData() );
		}
		return true;
	}

	public static bool Save(){
		return Save(ref data);
	}

	public static bool Save(ref List<T_mission_data> _data){
		M_mission[] m_missions = ParameterM_mission.Get();
		List<T_mission_data_save> _data_save = new List<T_mission_data_save>();
		// Creates one slot per master mission: for example, 5 master missions and 2 matching rows
		// give 5 slots, 3 of which stay all '/'.
		_data_save.Capacity = m_missions.Length;
		for ( int i=0; i<m_missions.Length; ++i ){
			_data_save.Add( new T_mission_data_save() );
		}

		for ( int i=0; i<m_missions.Length; ++i ){
			for ( int j=0; j<_data.Count; ++j ){
				// Rows whose id is not in the master list are not written. When an id appears more
				// than once, only the first matching row is stored.
				if ( m_missions[i].id == _data[j].mission_id ){
					_data_save[i].SetData(_data[j]);
					break;
				}
			}
		}


		if ( Save(FILE_NAME, _data_save) == false ){
			Debug.Log("Failded Save "+FILE_NAME);
			return false;
		}
		data = _data;
		return true;
	}

	/// <summary>
	/// Clears status and progress only in memory. The file keeps the old values until Save is
	/// called.
	/// </summary>
	public static void Reset(){
		for ( int i=0; i<data.Count; ++i ){
			data[i].status = string.Empty;
			data[i].progress_value = 0;
		}
	}
}
