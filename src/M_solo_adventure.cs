/// <summary>
/// A solo adventure: the opponent it sets up and the file of its battle missions.
/// </summary>
public class M_solo_adventure
{
	public string id;
	public string mission_data_file_name;
	public string player_deck_name_text_id;
	public string enemy_deck_name_text_id;
	public string enemy_user_name_text_id;
	public string enemy_menu_char_id;
	public string enemy_matching_message_id;
	public string enemy_effect_id;
}
