/// <summary>
/// One result row of a tournament sheet, identified by its index.
/// </summary>
class T_tournament_sheet_data{
    public int index;
    public string result;

    public T_tournament_sheet_data(int index, string result)
    {
        this.index = index;
        this.result = result;
    }

}
