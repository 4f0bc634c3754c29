/*
 * Keeps two static lists built from server JSON: gasha entries, each with an id, type, money and
 * jewel amounts, a time window and a banner, and shown reward cards with their list order. Entries
 * can be looked up by id, by index, or as the first entry of type "rare". Both lists start empty.
 * Each ParseJson call replaces its list as a whole, and a null JSON argument keeps the current
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

using LitJson;

class GashaListDataManager
{
	static List<T_gasha_data> data = new List<T_gasha_data>();
	static List<T_gasha_shown_rewad_data> reward_data = new List<T_gasha_shown_rewad_data>();


	public static List<T_gasha_data> Get(){
		return data;
	}
	/// <summary>
	/// Returns the first entry whose gasha_id matches, or null when none does.
	/// </summary>
	public static T_gasha_data Get( string gasha_id ){
		return data.Find(
			gasha => gasha.gasha_id == gasha_id
			);
	}

	public static List<T_gasha_shown_rewad_data> GetReward(){
		return reward_data;
	}
	public static T_gasha_data GetRareGasha(){
		if(data == null)return null;
		return data.Find(
			gasha => gasha.type == "rare"
			);
	}

	/// <summary>
	/// Checks the index range first: with 3 entries, an idx of 3 or -1 logs a message and returns
	/// null instead of throwing.
	/// </summary>
	public static T_gasha_data GetFromIdx( int idx ){
		if(data==null || idx<0 || idx>=data.Count){
			Debug.Log("Failed GashaListDataManager.GetFromIdx !!!!! idx:"+idx);
			return null;
		}
		return data[idx];
	}



	public static void ParseJson( LitJson.JsonData json ) {
		if(json == null) return;
		List<T_gasha_data> _data = new List<T_gasha_data>();
		for( int i=0; i<json.Count; i++ ) {
			LitJson.JsonData row = json[i];
			// A missing gasha_id defaults to the string "0", other missing strings to empty, and
			// missing numbers to 0.
			string gasha_id = "0";
			string type = string.Empty;
			int money = 0;
			int jewel = 0;
			int start_at = 0;
			int end_at = 0;
			string banner_image_id = string.Empty;

			LitJson.JsonData field = row.GetField("gasha_id");
			if(field != null){
				gasha_id = field.ToString();
			}
			field = row.GetField("type");
			if(field != null){
				type = field.ToString();
			}
			field = row.GetField("money");
			if(field != null){
				money = int.Parse(field.ToString());
			}
			field = row.GetField("jewel");
			if(field != null){
				jewel = int.Parse(field.ToString());
			}
			field = row.GetField("start_at");
			if(field != null){
				start_at = int.Parse(field.ToString());
			}
			field = row.GetField("end_at");
			if(field != null){
				end_at = int.Parse(field.ToString());
			}
			field = row.GetField("banner_image_id");
			if(field != null){
				banner_image_id = field.ToString();
			}


			_data.Add(new T_gasha_data(gasha_id, type, money, jewel, start_at, end_at, banner_image_id));
		}
		data = _data;
	}
	public static void ParseJsonReward( LitJson.JsonData json ) {
		if(json == null) return;
		List<T_gasha_shown_rewad_data> _data = new List<T_gasha_shown_rewad_data>();
		for( int i=0; i<json.Count; i++ ) {
			LitJson.JsonData row = json[i];
			string card_id = string.Empty;
			int list_order = 0;

			LitJson.JsonData field = row.GetField("card_id");
			if(field != null){
				card_id = field.ToString();
			}
			field = row.GetField("list_order");
			if(field != null){
				// Uses LitJson's explicit int conversion instead of int.Parse, so list_order must
				// be a JSON integer value rather than a numeric string.
				list_order = (int)field;
			}

			_data.Add(new T_gasha_shown_rewad_data(card_id, list_order));
		}
		reward_data = _data;
	}

}
