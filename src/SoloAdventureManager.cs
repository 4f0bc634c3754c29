/*
 * Keeps the solo adventure list and its reward data in static fields, fills them from JSON, and
 * answers lookups by adventure id and whether any adventure is open at the current game time.
 * ParseJson and ParseJsonReward each discard what was loaded before, so lookups only reflect the
 * latest parse. The singleton accessor creates an instance lazily, but every other member is
 * static and works without it.
 */
using System;
using System.Collections.Generic;
using LitJson;

internal class SoloAdventureManager
{
    public static List<T_solo_adventure_data> data = new List<T_solo_adventure_data>();

    public static ResponseSoloAdventureRewardData reward_data = new ResponseSoloAdventureRewardData();

    private static SoloAdventureManager instance;
    private SoloAdventureManager() {}
    public static SoloAdventureManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SoloAdventureManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Only drops the instance reference; data and reward_data keep their contents.
    /// </summary>
    public static void DeleteInstance()
    {
        instance = null;
    }

    public static T_solo_adventure_data Get(string id)
    {
        // Returns the first entry whose id matches, or null when none does.
        return data.Find((T_solo_adventure_data _data) => { return _data.solo_adventure_id == id; });
    }

    public static List<ResponseSoloAdventureRewardData.CustomRewardData> GetReward(string id)
    {
        // Returns null when no reward data is loaded.
        if (reward_data == null || reward_data.m_CustomRewardDataList == null || reward_data.m_CustomRewardDataList.Count <= 0)
        {
            return null;
        }

        // Otherwise returns a list that is empty when no reward matches the id, so callers must
        // handle both null and empty.
        return reward_data.m_CustomRewardDataList.FindAll((ResponseSoloAdventureRewardData.CustomRewardData _data) => { return _data.solo_adventure_id == id; });
    }

    public static void ParseJson(JsonData json)
    {
        // Clearing first means entries from an earlier call do not survive a new parse.
        data.Clear();
        for (int i = 0, Max = json.Count; i < Max; ++i)
        {
            var jd = json[i];
            var p = new T_solo_adventure_data();
            
            // A field missing from an entry keeps the default value of T_solo_adventure_data.
            var value = jd.GetField("solo_adventure_id");
            if (value != null)
            {
                p.solo_adventure_id = value.ToString();
            }

            value = jd.GetField("start_at"); 
            if (value != null)
            {
                p.start_at = (int)value;
            }

            value = jd.GetField("end_at"); 
            if (value != null)
            {
                p.end_at = (int)value;
            }

            value = jd.GetField("banner_image_id"); 
            if (value != null)
            {
                p.banner_image_id = value.ToString();
            }

            value = jd.GetField("cleared_count"); 
            if (value != null)
            {
                p.cleared_count = (int)value;
            }

            value = jd.GetField("reward_count"); 
            if (value != null)
            {
                p.reward_count = (int)value;
            }

            value = jd.GetField("received_reward_count"); 
            if (value != null)
            {
                p.received_reward_count = (int)value;
            }

            value = jd.GetField("is_weekness"); 
            if (value != null)
            {
                // Only the text "true", in any letter case, sets the flag; any other text leaves it false.
                p.is_weekness = string.Equals(value.ToString(), "true", StringComparison.OrdinalIgnoreCase);
            }
  
            data.Add(p);
        }
    }
    public static void ParseJsonReward(JsonData json)
    {
        // Clearing before parsing stops rewards from an earlier response from mixing with the new
        // ones.
        reward_data.Clear();
        reward_data.ParseJson(json);
    }

    public static bool IsOpenAdventure()
    {
        if (data == null || data.Count <= 0)
        {
            return false;
        }

        // Uses the per-entry overload as the predicate, so the result is true when at least one
        // entry is open.
        var result = SoloAdventureManager.data.Find(IsOpenAdventure);
        if (result == null)
        {
            return false;
        }

        return true;
    }

    public static bool IsOpenAdventure(T_solo_adventure_data data)
    {
        if (data == null)
        {
            return false;
        }
        long now_time = GameTimer.GetNowTime();

        // Both bounds are strict, and an id of "-1" is never open. With start_at 900 and end_at
        // 1100, a time of 1000 is open, but 900 and 1100 are not.
        return data.solo_adventure_id != "-1" && now_time > data.start_at && now_time < data.end_at;
    }
}
