using System.Collections.Generic;
using System.Text;

/// <summary>
/// 一人用アドベンチャー報酬レスポンスデータ
/// </summary>
public class ResponseSoloAdventureRewardData : RewardDataBase
{
  /// <summary>
  /// 一人用アドベンチャー報酬カスタムデータ
  /// </summary>
  public List<CustomRewardData> m_CustomRewardDataList;

  /// <summary>
  /// 一人用アドベンチャー報酬カスタムデータ
  /// </summary>
  public class CustomRewardData : RewardData
  {
    /// <summary>
    /// 一人用アドベンチャーID
    /// </summary>
    public string solo_adventure_id;

    /// <summary>
    /// クリア回数
    /// </summary>
    public int cleard_count;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CustomRewardData()
      : base()
    {
      // The defaults are an empty ID and a count of zero, so IsExistData stays false until
      // ParseJson fills both.
      this.solo_adventure_id = string.Empty;
      this.cleard_count = 0;
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="obj">報酬情報</param>
    public CustomRewardData(RewardData obj)
      : base(obj)
    {
      this.solo_adventure_id = string.Empty;
      this.cleard_count = 0;
    }

    /// <summary>
    /// データが存在するか
    /// </summary>
    /// <returns>true:存在する, false:存在しない</returns>
    public override bool IsExistData()
    {
      // データが存在するか
      return base.IsExistData() && !string.IsNullOrEmpty(solo_adventure_id) && cleard_count != 0;
    }
  }

  /// <summary>
  /// コンストラクタ
  /// </summary>
  public ResponseSoloAdventureRewardData()
    : base()
  {
  }

  /// <summary>
  /// JSON情報を解析
  /// </summary>
  /// <param name="json">JSON情報</param>
  public override void ParseJson(LitJson.JsonData json)
  {
    if (this.m_CustomRewardDataList == null)
    {
      this.m_CustomRewardDataList = new List<CustomRewardData>();
    }
    // The list is emptied before parsing, so each call replaces the previous results instead of
    // adding to them.
    this.m_CustomRewardDataList.Clear();

    /* SoloAdventureRewardData */
    this.parseJsonReward(json, "SoloAdventureRewardData", (obj, reward) =>
    {
      // Each parsed reward is wrapped and then given the adventure ID and clear count from the
      // same JSON object.
      CustomRewardData custom = new CustomRewardData(reward);

      // 一人用アドベンチャーID
      custom.solo_adventure_id = obj.GetString("solo_adventure_id");

      // クリア回数
      custom.cleard_count = obj.GetInteger("cleared_count");

      this.m_CustomRewardDataList.Add(custom);
    });
  }
}
