/*
 * Holds a static list of ScanReward entries built by ParseJson from a JSON array. Get returns that
 * shared list itself, and GetClone returns a new list holding the same entries.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// カード読み込み数報酬ステップアップ処理・管理クラス.
/// </summary>
internal class CardScanBonusDataManager
{
	static List<ScanReward> data = null;

	/// <summary>
	/// 選択可能な報酬リストを取得する.
	/// </summary>
	/// <returns>選択可能な報酬リスト</returns>
	public static List<ScanReward> Get() { return data; }

	/// <summary>
	/// 選択可能な報酬リストのクローンを取得する.
	/// </summary>
	/// <returns>選択可能な報酬リスト</returns>
	public static List<ScanReward> GetClone() { return new List<ScanReward>(data); }

	/// <summary>
	/// JsonDataから値を格納する.
	/// </summary>
	/// <param name="json">Jsonデータ</param>
	public static void ParseJson(JsonData json)
	{
		if (json == null) return;

		List<ScanReward> tmpData = new List<ScanReward>();
		for (int i = 0; i < json.Count; ++i)
		{
			JsonData jsonScanReward = json[i];

			ScanReward scanReward = new ScanReward();
			scanReward.RewardParseJson(jsonScanReward);

			tmpData.Add(scanReward);
		}
		// The list is replaced only after every element is parsed. A null json returns early and
		// leaves the earlier list in place.
		data = tmpData;
	}
}
