/*
 * Parses a server JSON array of result rewards into a static list that replaces the previous one;
 * Get exposes that list and GetClone a shallow copy of it.
 */
using System.Collections.Generic;
using LitJson;

internal class UserReceiveResultDataManager
{
    /// <summary>
    /// Null until ParseJson has run; before then GetClone throws ArgumentNullException.
    /// </summary>
    static List<T_receive_result_data>	data						= null;
	
	
	
	
	public static List<T_receive_result_data>	Get()
	{
		return data;
	}
	
	
	public static List<T_receive_result_data>	GetClone()
	{
		return new List<T_receive_result_data>( data );
	}
	
	
	
	
	
	public static void							ParseJson( JsonData json )
	{
		List<T_receive_result_data>	tmp = new List<T_receive_result_data>();
		
		string	money				= string.Empty;
		string	jewel				= string.Empty;
		
		for( int i = 0; i < json.Count; ++ i )
		{
			JsonData		data_json				= json[i];
			
			// money and jewel are declared outside the loop, so they are reset here to keep one
			// element's values from carrying into the next.
			money									= string.Empty;
			jewel									= string.Empty;
			
			string	item_id							= string.Empty;
			string	battle_bg_id					= string.Empty;
			string	battle_effect_id				= string.Empty;
			string	menu_char_id					= string.Empty;
			
			JsonData		tmpdata					= data_json.GetField("money");
			if ( tmpdata != null ) money			= tmpdata.ToString();
			
			tmpdata									= data_json.GetField("jewel");
			if ( tmpdata != null ) jewel			= tmpdata.ToString();
			
			tmpdata									= data_json.GetField("battle_bg_id");
			if ( tmpdata != null ) battle_bg_id		= tmpdata.ToString();
			
			tmpdata									= data_json.GetField("battle_effect_id");
			if ( tmpdata != null ) battle_effect_id	= tmpdata.ToString();
			
			tmpdata									= data_json.GetField("menu_char_id");
			if ( tmpdata != null ) menu_char_id		= tmpdata.ToString();
			
			
			// Empty money or jewel text gives 0; any other text must parse as an int or int.Parse
			// throws.
			tmp.Add( new T_receive_result_data
			(
				0 < money.Length ? int.Parse(money) : 0,
				0 < jewel.Length ? int.Parse(jewel) : 0,
				item_id,
				battle_bg_id,
				battle_effect_id,
				menu_char_id
			));
		}
		
		data							= tmp;
	}
}
