using System.Linq;

/// <summary>
/// One saved deck row (DeckManager.DeckSaveData). The ids are fixed-size char slots padded with
/// '/', as the other save records are; a deck_index of -1 marks a free row.
/// </summary>
public class T_deck_data
{
	public int deck_index = -1;
	public int index;
	public char[] card_id = Enumerable.Repeat('/', 5).ToArray();
	public char[] user_has_card_id = Enumerable.Repeat('/', 7).ToArray();
	public int start_at;
	public int end_at;

	public T_deck_data()
	{
	}

	public T_deck_data( int deck_index, int index, string card_id, string user_has_card_id, int start_at, int end_at )
	{
		this.deck_index = deck_index;
		this.index = index;
		UtilityFunc.CharArrayToCharArray( ref this.card_id, card_id.ToCharArray() );
		UtilityFunc.CharArrayToCharArray( ref this.user_has_card_id, user_has_card_id.ToCharArray() );
		this.start_at = start_at;
		this.end_at = end_at;
	}
}
