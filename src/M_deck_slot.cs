/// <summary>
/// One row of the deck_slot master.
/// </summary>
public class M_deck_slot : M_digital_item
{
}
