/// <summary>
/// A color of the card master.
/// </summary>
public class M_color
{
	public string id;
	public string name_text_id;
}
