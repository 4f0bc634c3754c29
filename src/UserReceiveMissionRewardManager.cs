/*
 * Holds the latest mission reward entries parsed from a server JSON array in a static list that
 * ParseJson replaces wholesale. Get returns that list and GetClone a new list holding the same
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

internal class UserReceiveMissionRewardManager
{
    /// <summary>
    /// Stays null until ParseJson runs, so before then Get returns null and GetClone throws
    /// ArgumentNullException.
    /// </summary>
    static List<T_receive_mission_reward_data>	data						= null;
	
	
	
	
	public static List<T_receive_mission_reward_data>	Get()
	{
		return data;
	}
	
	
	public static List<T_receive_mission_reward_data>	GetClone()
	{
		return new List<T_receive_mission_reward_data>( data );
	}
	
	
	
	
	
	public static void									ParseJson( JsonData json )
	{
		List<T_receive_mission_reward_data>	tmp = new List<T_receive_mission_reward_data>();
		
		for( int i = 0; i < json.Count; ++ i )
		{
			JsonData		data_json			= json[i];
			
			// An absent key leaves its field as an empty string.
			string			mission_id			= string.Empty;
			string			money				= string.Empty;
			string			jewel				= string.Empty;
			string			item_id				= string.Empty;
			string			battle_bg_id		= string.Empty;
			string			battle_effect_id	= string.Empty;
			string			menu_char_id		= string.Empty;
			string			matching_message_id	= string.Empty;
			
			
			//## JsonDataExtensionsにある”GetField” は変数がnullを参照できないのを避ける為の対応 ##//
			JsonData		tmpdata				= data_json.GetField("mission_id");
			//## mission_idが無ければ nullになる ##//
			if ( tmpdata != null ) mission_id	= tmpdata.ToString();
			
			tmpdata								= data_json.GetField("money");
			if ( tmpdata != null ) money		= tmpdata.ToString();
			
			tmpdata								= data_json.GetField("jewel");
			if ( tmpdata != null ) jewel		= tmpdata.ToString();
			
			tmpdata								= data_json.GetField("battle_bg_id");
			if ( tmpdata != null ) battle_bg_id	= tmpdata.ToString();
			
			tmpdata								= data_json.GetField("battle_effect_id");
			if ( tmpdata != null ) battle_effect_id	= tmpdata.ToString();
			
			tmpdata								= data_json.GetField("menu_char_id");
			if ( tmpdata != null ) menu_char_id	= tmpdata.ToString();
			
			tmpdata								= data_json.GetField("matching_message_id");
			if ( tmpdata != null ) matching_message_id	= tmpdata.ToString();
			
			
			// money and jewel become 0 when empty. Otherwise they go through int.Parse, which
			// throws on text that is not a whole number.
			tmp.Add( new T_receive_mission_reward_data
			(
				mission_id,
				0 < money.Length ? int.Parse(money) : 0,
				0 < jewel.Length ? int.Parse(jewel) : 0,
				item_id,
				battle_bg_id,
				battle_effect_id,
				menu_char_id,
                matching_message_id
			));
		}
		
		// Replaced only after every element has parsed, so an exception midway leaves the previous
		// list in place.
		data							= tmp;
	}
}
