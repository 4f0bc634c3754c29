/// <summary>
/// A feature of the card master. name is what the battle compares (CardInfo.FeatureID); a card
/// naming several features joins their names with CardTable.NAME_SEPARATOR.
/// </summary>
public class M_feature
{
	public string id;
	public string name;
	public string name_text_id;
	public int sort_order;
}
