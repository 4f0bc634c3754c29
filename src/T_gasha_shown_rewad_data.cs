/// <summary>
/// A card shown as a gacha reward, in list_order.
/// </summary>
public class T_gasha_shown_rewad_data
{
	public string card_id;
	public int list_order;

	public T_gasha_shown_rewad_data( string card_id, int list_order )
	{
		this.card_id = card_id;
		this.list_order = list_order;
	}
}
