public class ResponseTournamentAuthData
{
	public int m_end_at = 0;
	public bool m_is_sent = false;

	/// <summary>
	/// Initializes a new instance of the <see cref="ResponseTournamentAuthData"/> class.
	/// </summary>
	public ResponseTournamentAuthData()
	{
		Clear ();
	}

	/// <summary>
	/// データのクリア
	/// </summary>
	public void Clear ()
	{
		m_end_at = 0;
		m_is_sent = false;
	}

	/// <summary>
	/// Jsonデータパース
	/// </summary>
	/// <param name="json"></param>
	public void ParseJson (LitJson.JsonData json)
	{
		var data = json.GetField ("TournamentAuthData");
		LitJson.JsonData wkJson;
		string wkStr = string.Empty;

		// An absent end_at keeps the previous value, because ParseJson does not call Clear first.
		wkJson = data.GetField ("end_at");
		if (wkJson != null) {
			this.m_end_at = int.Parse (wkJson.ToString ());
		}
		wkJson = data.GetField ("is_sent");
		if (wkJson != null) {
			wkStr = wkJson.ToString ();
		}
		// A missing is_sent field also resets this to false, and only the exact text "true" counts
		// as sent.
		this.m_is_sent = (wkStr == "true");
	}

	/// <summary>
	/// トーナメント認証のオープン時間内かどうか
	/// </summary>
	/// <returns><c>true</c>, if the tournament auth is still open, <c>false</c> otherwise.</returns>
	public bool IsOpenTournamentAuth()
	{
		var nowTime = GameTimer.GetNowTime ();
		// Strict comparison, so the window is already closed when the current time equals
		// m_end_at.
		return nowTime < this.m_end_at;
	}
}

/// <summary>
/// トーナメントゲーム終了時データ
/// </summary>
public class ResponseTournamentFinishData
{
	/// <summary>
	/// Stays -1 when no parse has supplied sheet_index.
	/// </summary>
	public int sheet_index = -1;
	public string result = string.Empty;
	public string tournament_auth = string.Empty;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ResponseTournamentFinishData ()
	{
		Clear ();
	}

	/// <summary>
	/// クリア
	/// </summary>
	public void Clear ()
	{
		this.sheet_index = -1;
		this.result = string.Empty;
		this.tournament_auth = string.Empty;
	}

	/// <summary>
	/// Jsonデータパース
	/// </summary>
	/// <param name="json"></param>
	public void ParseJson (LitJson.JsonData json)
	{
		var data = json.GetField ("TournamentFinishData");
		LitJson.JsonData wkJson;

		wkJson = data.GetField ("sheet_index");
		if (wkJson != null) {
			this.sheet_index = int.Parse (wkJson.ToString());
		}
		wkJson = data.GetField ("result");
		if (wkJson != null) {
			this.result = wkJson.ToString ();
		}
		wkJson = data.GetField ("tournament_auth");
		if (wkJson != null) {
			this.tournament_auth = wkJson.ToString ();
		}
	}
}
