/// <summary>
/// The fields every digital item master shares (battle background, battle effect, card sleeve,
/// deck slot, matching message, menu character). condition_type_id says how the item is won and
/// clear_value what it takes; is_buyable is the text "true" / "false".
/// </summary>
public class M_digital_item
{
	public string id;
	public string name;
	public string name_text_id;
	public string info_text_id;
	public string condition_text_id;
	public int condition_type_id;
	public string clear_value;
	public int consume_money;
	public int consume_jewel;
	public int list_order;
	public string banner_image_id;
	public string is_buyable;
}
