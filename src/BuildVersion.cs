// ビルドバージョン
// リリースのたびにバージョン番号を更新
public enum BuildVersion {
	/// <summary>
	/// A single member used as a number: (int)BuildVersion.Number is 1323.
	/// </summary>
	Number = 1323,
};
