/// <summary>
/// One card of the card master (parameter/M_card). Ids are text; "0" or "-1" mark an id that is
/// not set (after_card_id, before_card_id, skill_id, char_id, feature_id, age_id). A power or
/// strike of -1 means the card has none. The flags are the texts "true" / "false".
/// </summary>
public class M_card
{
	public string id;
	public string dictionary_number;
	public string name_text_id;
	public string card_type_id;		// 1:リーダー 2:バトル 3:エクストラ
	public string rarity_id;
	public string color_id;
	public string char_id;
	public string feature_id;
	public string age_id;
	public string skill_id;
	public string series;
	public string image_id;
	public int power;
	public int combo_power;
	public int strike;
	public int cost;
	public int cost_red;
	public int cost_blue;
	public int cost_green;
	public int cost_yellow;
	public int combo_cost;
	public int in_deck_num;
	public int sell_money;
	public string cooperation;
	public string upgrade;
	public string is_dragon_radar;
	public string after_card_id;
	public string before_card_id;
}
