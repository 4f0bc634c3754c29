/// <summary>
/// One row of the battle_bg master.
/// </summary>
public class M_battle_bg : M_digital_item
{
}
