/// <summary>
/// One row of the matching_message master.
/// </summary>
public class M_matching_message : M_digital_item
{
}
