/// <summary>
/// Lookups by id over the master tables that the menus and battles read (see ParameterBase).
/// Get(id) gives null for an id the table doesn't hold.
/// </summary>
public static class RankerTable
{
	/// <summary>
	/// Every Get() here returns the master array as the parameter class supplies it, and every
	/// Get(id) scans it linearly for the first row with an equal id.
	/// </summary>
	public static M_battle_rank[] Get() { return ParameterM_battle_rank.Get(); }
	/// <summary>
	/// String == compares values, so a null id finds a row whose id is null, if there is one.
	/// </summary>
	public static M_battle_rank Get( string id ) { return System.Array.Find( Get(), row => row.id == id ); }
}

/// <summary>
/// This has the same shape as RankerTable; a caller looking up many ids pays one full scan per
/// lookup.
/// </summary>
public static class DigitalItemBattleBgTable
{
	public static M_battle_bg[] Get() { return ParameterM_battle_bg.Get(); }
	public static M_battle_bg Get( string id ) { return System.Array.Find( Get(), row => row.id == id ); }
}

public static class DigitalItemBattleEffectTable
{
	public static M_battle_effect[] Get() { return ParameterM_battle_effect.Get(); }
	public static M_battle_effect Get( string id ) { return System.Array.Find( Get(), row => row.id == id ); }
}

public static class DigitalItemCardSleeveTable
{
	public static M_card_sleeve[] Get() { return ParameterM_card_sleeve.Get(); }
	public static M_card_sleeve Get( string id ) { return System.Array.Find( Get(), row => row.id == id ); }
}

public static class DigitalItemDeckSlotTable
{
	public static M_deck_slot[] Get() { return ParameterM_deck_slot.Get(); }
	public static M_deck_slot Get( string id ) { return System.Array.Find( Get(), row => row.id == id ); }
}

public static class DigitalItemMatchingMessageTable
{
	public static M_matching_message[] Get() { return ParameterM_matching_message.Get(); }
	public static M_matching_message Get( string id ) { return System.Array.Find( Get(), row => row.id == id ); }
}

public static class DigitalItemMenuCharTable
{
	public static M_menu_char[] Get() { return ParameterM_menu_char.Get(); }
	public static M_menu_char Get( string id ) { return System.Array.Find( Get(), row => row.id == id ); }
}

public static class SoloAdventureTable
{
	public static M_solo_adventure[] Get() { return ParameterM_solo_adventure.Get(); }
	/// <summary>
	/// The name helpers below each call this, so each of them makes its own scan.
	/// </summary>
	public static M_solo_adventure Get( string id ) { return System.Array.Find( Get(), row => row.id == id ); }

	/// <summary>
	/// The battle mission file (under Resources "mission/") of the adventure; empty for an unknown
	/// id.
	/// </summary>
	public static string GetMissionDataFileName( string id )
	{
		M_solo_adventure row = Get( id );
		return row != null ? row.mission_data_file_name : string.Empty;
	}

	public static string GetPlayerDeckName( string id )
	{
		M_solo_adventure row = Get( id );
		// Only a missing row falls back to empty; for a found row, whatever StringTable returns
		// for the text id is passed through.
		return row != null ? StringTable.Instance.GetText( row.player_deck_name_text_id ) : string.Empty;
	}

	public static string GetEnemyDeckName( string id )
	{
		M_solo_adventure row = Get( id );
		return row != null ? StringTable.Instance.GetText( row.enemy_deck_name_text_id ) : string.Empty;
	}

	public static string GetEnemyUserName( string id )
	{
		// This searches once and defers to the row overload; callers that already hold the row can
		// call that overload and skip the search.
		return GetEnemyUserName( Get( id ) );
	}

	public static string GetEnemyUserName( M_solo_adventure row )
	{
		// A null row, as Get gives for an unknown id, yields an empty string.
		return row != null ? StringTable.Instance.GetText( row.enemy_user_name_text_id ) : string.Empty;
	}
}
