using UnityEngine;

/// <summary>
/// One master table: the rows of type T read from the text resource "parameter/" + T's name, a
/// JSON array of objects whose keys are T's fields. The rows are read on the first Get; a table
/// the build doesn't hold gives no rows.
/// </summary>
public class ParameterBase<T>
{
	static readonly string RESOURCE_FOLDER = "parameter/";

	static T[] rows;

	public static T[] Get()
	{
		if( rows == null ) Load();
		return rows;
	}

	static void Load()
	{
		TextAsset text = Resources.Load( RESOURCE_FOLDER + typeof(T).Name ) as TextAsset;
		if( text == null || string.IsNullOrEmpty( text.text ) )
		{
			Debug.LogWarning( "Not Found Parameter " + typeof(T).Name );
			rows = new T[0];
			return;
		}
		rows = JsonMapper.ToObject<T[]>( text.text );
	}
}

public class ParameterM_age : ParameterBase<M_age> {}
public class ParameterM_battle_bg : ParameterBase<M_battle_bg> {}
public class ParameterM_battle_effect : ParameterBase<M_battle_effect> {}
public class ParameterM_battle_rank : ParameterBase<M_battle_rank> {}
public class ParameterM_card : ParameterBase<M_card> {}
public class ParameterM_card_sleeve : ParameterBase<M_card_sleeve> {}
public class ParameterM_char : ParameterBase<M_char> {}
public class ParameterM_color : ParameterBase<M_color> {}
public class ParameterM_deck_slot : ParameterBase<M_deck_slot> {}
public class ParameterM_feature : ParameterBase<M_feature> {}
public class ParameterM_matching_message : ParameterBase<M_matching_message> {}
public class ParameterM_menu_char : ParameterBase<M_menu_char> {}
public class ParameterM_mission : ParameterBase<M_mission> {}
public class ParameterM_mission_reward : ParameterBase<M_mission_reward> {}
public class ParameterM_mission_type : ParameterBase<M_mission_type> {}
public class ParameterM_ng_word : ParameterBase<M_ng_word> {}
public class ParameterM_rarity : ParameterBase<M_rarity> {}
public class ParameterM_skill : ParameterBase<M_skill> {}
public class ParameterM_solo_adventure : ParameterBase<M_solo_adventure> {}
