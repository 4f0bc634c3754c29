/// <summary>
/// A character of the card master. name is what the battle compares (CardInfo.CharaID); a card
/// naming several characters joins their names with CardTable.NAME_SEPARATOR.
/// </summary>
public class M_char
{
	public string id;
	public string name;
	public string name_text_id;
	public int sort_order;
}
