/// <summary>
/// Holds the body text of a tournament notice, which is empty when absent.
/// </summary>
class T_tournament_notice_data{
    public string body;

    public T_tournament_notice_data(string body)
    {
        this.body = body;
    }
}
