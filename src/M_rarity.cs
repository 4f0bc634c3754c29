/// <summary>
/// A rarity of the card master.
/// </summary>
public class M_rarity
{
	public string id;
	public string name_text_id;
}
