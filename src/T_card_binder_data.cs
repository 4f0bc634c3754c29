/// <summary>
/// One card the user owns. is_serial_code is the scanned card's serial code (empty when the card
/// wasn't scanned); start_at / end_at bound a time-limited card (-1 when it isn't one).
/// </summary>
public class T_card_binder_data
{
	public string user_has_card_id;
	public string card_id;
	public string is_serial_code;
	public bool is_rental;
	public int start_at;
	public int end_at;

	public T_card_binder_data()
	{
		user_has_card_id = string.Empty;
		card_id = string.Empty;
		is_serial_code = string.Empty;
		start_at = -1;
		end_at = -1;
	}

	public T_card_binder_data( string user_has_card_id, string card_id, string is_serial_code, bool is_rental, int start_at, int end_at )
	{
		this.user_has_card_id = user_has_card_id;
		this.card_id = card_id;
		this.is_serial_code = is_serial_code;
		this.is_rental = is_rental;
		this.start_at = start_at;
		this.end_at = end_at;
	}

	public T_card_binder_data( T_card_binder_data obj )
	{
		user_has_card_id = obj.user_has_card_id;
		card_id = obj.card_id;
		is_serial_code = obj.is_serial_code;
		is_rental = obj.is_rental;
		start_at = obj.start_at;
		end_at = obj.end_at;
	}
}
