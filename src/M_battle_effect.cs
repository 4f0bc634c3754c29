/// <summary>
/// One row of the battle_effect master.
/// </summary>
public class M_battle_effect : M_digital_item
{
}
