/// <summary>
/// The user's state of one digital item. clear_value is the progress toward it (menu characters
/// only).
/// </summary>
public class T_digital_item_data
{
	public string digital_item_id;
	public bool is_owned;
	public bool is_unlocked;
	public bool is_shown;
	public bool is_buyable;
	public string clear_value;

	public T_digital_item_data()
	{
		digital_item_id = string.Empty;
		clear_value = string.Empty;
	}

	/// <summary>
	/// An item the user has just got: it is shown, and not for sale any more.
	/// </summary>
	public T_digital_item_data( string digital_item_id, bool is_owned, bool is_unlocked )
		: this( digital_item_id, is_owned, is_unlocked, true, false, string.Empty )
	{
	}

	public T_digital_item_data( string digital_item_id, bool is_owned, bool is_unlocked, bool is_shown, bool is_buyable, string clear_value )
	{
		this.digital_item_id = digital_item_id;
		this.is_owned = is_owned;
		this.is_unlocked = is_unlocked;
		this.is_shown = is_shown;
		this.is_buyable = is_buyable;
		this.clear_value = clear_value;
	}
}
