/// <summary>
/// What a cleared mission paid: money, jewels and the items won (empty id for none).
/// </summary>
public class T_receive_mission_reward_data
{
	public string mission_id;
	public int money;
	public int jewel;
	public string item_id;
	public string battle_bg_id;
	public string battle_effect_id;
	public string menu_char_id;
	public string matching_message_id;

	public T_receive_mission_reward_data( string mission_id, int money, int jewel, string item_id, string battle_bg_id, string battle_effect_id, string menu_char_id, string matching_message_id )
	{
		this.mission_id = mission_id;
		this.money = money;
		this.jewel = jewel;
		this.item_id = item_id;
		this.battle_bg_id = battle_bg_id;
		this.battle_effect_id = battle_effect_id;
		this.menu_char_id = menu_char_id;
		this.matching_message_id = matching_message_id;
	}
}
