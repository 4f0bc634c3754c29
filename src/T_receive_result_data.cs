/// <summary>
/// What a result paid: money, jewels and the items won (empty id for none).
/// </summary>
public class T_receive_result_data
{
	public int money;
	public int jewel;
	public string item_id;
	public string battle_bg_id;
	public string battle_effect_id;
	public string menu_char_id;

	public T_receive_result_data( int money, int jewel, string item_id, string battle_bg_id, string battle_effect_id, string menu_char_id )
	{
		this.money = money;
		this.jewel = jewel;
		this.item_id = item_id;
		this.battle_bg_id = battle_bg_id;
		this.battle_effect_id = battle_effect_id;
		this.menu_char_id = menu_char_id;
	}
}
