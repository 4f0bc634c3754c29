namespace Battle
{
	/// <summary>
	/// One player's side of the field. Field.AddPlayer hands each new player a fresh one; the
	/// cards of the side are held by Player's zone lists, so nothing else is kept here yet.
	/// </summary>
	public class AreaInfo
	{
	}
}
