/// <summary>
/// A word a user name may not be.
/// </summary>
public class M_ng_word
{
	public string id;
	public string word;
}
