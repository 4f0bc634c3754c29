/*
 * Holds the result of finishing a solo adventure, filled from server JSON and queried for whether
 * the adventure is currently running. The constructor creates the inner record and clears it.
 * ParseJson then overwrites only the fields present under the "SoloAdventureFinishData" key, so
 * absent fields keep their previous values. Parsing also copies the is_weekness flag onto the
 * matching record held by SoloAdventureManager, so that shared record changes as a side effect.
 */
using System;

/// <summary>
/// 一人用アドベンチャー終了レスポンスデータ
/// </summary>
public class ResponseSoloAdventureFinishData
{
  /// <summary>
  /// 一人用アドベンチャー情報
  /// </summary>
  public T_solo_adventure_data m_data;

  /// <summary>
  /// コンストラクタ
  /// </summary>
  public ResponseSoloAdventureFinishData()
  {
    // m_data has no initializer, so at construction it is always null here and a fresh record is
    // created before Clear touches it.
    if (m_data == null)
    {
      m_data = new T_solo_adventure_data();
    }
    Clear();
  }

  /// <summary>
  /// 情報クリア
  /// </summary>
  public void Clear()
  {
    m_data.Clear();
  }
  /// <summary>
  /// JSON情報を解析
  /// </summary>
  /// <param name="json">JSON情報</param>
  public void ParseJson(LitJson.JsonData json)
  {
    bool is_fail = false;
    if (json == null || json.GetJsonType() == LitJson.JsonType.None)
    {
      // 解析失敗
      is_fail = true;
    }

    /* SoloAdventureFinishData */
    LitJson.JsonData content = json.GetField("SoloAdventureFinishData");
    // Anything other than a JSON object under that key, including a missing key, leaves m_data
    // unchanged and only logs a warning.
    if (content != null && content.GetJsonType() == LitJson.JsonType.Object)
    {
      LitJson.JsonData sub_obj;

      // 一人用アドベンチャーID
      sub_obj = content.GetField("solo_adventure_id");
      if (sub_obj != null)
      {
        m_data.solo_adventure_id = sub_obj.ToString();
      }

      // 開催開始
      sub_obj = content.GetField("start_at");
      if (sub_obj != null)
      {
        // Numeric fields go through their text form and int.Parse, so a non-integer value throws
        // instead of being skipped.
        m_data.start_at = int.Parse(sub_obj.ToString());
      }

      // 開催終了
      sub_obj = content.GetField("end_at");
      if (sub_obj != null)
      {
        m_data.end_at = int.Parse(sub_obj.ToString());
      }

      // バナー画像ID
      sub_obj = content.GetField("banner_image_id");
      if (sub_obj != null)
      {
        m_data.banner_image_id = sub_obj.ToString();
      }

      // クリア回数(回)
      sub_obj = content.GetField("cleared_count");
      if (sub_obj != null)
      {
        m_data.cleared_count = int.Parse(sub_obj.ToString());
      }

      // 報酬受取許容数(ルート回)
      sub_obj = content.GetField("reward_count");
      if (sub_obj != null)
      {
        m_data.reward_count = int.Parse(sub_obj.ToString());
      }

      // 受取済み報酬数(ルート回)
      sub_obj = content.GetField("received_reward_count");
      if (sub_obj != null)
      {
        m_data.received_reward_count = int.Parse(sub_obj.ToString());
      }

      // 通常は入手できない武器が入手できるかどうか
      sub_obj = content.GetField("is_weekness");
      if (sub_obj != null)
      {
        // Only the text "true", in any letter case, counts as set; any other value reads as false.
        m_data.is_weekness = string.Equals(sub_obj.ToString(), "true", StringComparison.OrdinalIgnoreCase);
      }

      // The lookup uses the id just parsed, or the previous id if the JSON omitted it.
      T_solo_adventure_data solo_adventure = SoloAdventureManager.Get(m_data.solo_adventure_id);
      if (solo_adventure != null)
      {
        solo_adventure.is_weekness = m_data.is_weekness;
      }
    }
    else
    {
      // 解析失敗
      is_fail = true;
    }

    if (is_fail)
    {
      UnityEngine.Debug.LogWarning("Failed ResponseBattleOpponentData !!!!! json:" + json);
    }
  }

  /// <summary>
  /// 一人用アドベンチャー開催中かどうか
  /// </summary>
  /// <returns>開催中かどうか</returns>
  public bool IsOpenAdventure()
  {
    long time = GameTimer.GetNowTime();
    // Both bounds are exclusive and an id of "-1" means no adventure. With start_at 100 and end_at
    // 200, a time of 100 or 200 returns false and 150 returns true.
    if (m_data.solo_adventure_id != "-1" && time > m_data.start_at && time < m_data.end_at)
    {
      return true;
    }
    return false;
  }
}
