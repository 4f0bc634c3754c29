/// <summary>
/// One row of the card_sleeve master.
/// </summary>
public class M_card_sleeve : M_digital_item
{
}
