/*
 * Parses the ReceiveSoloAdventureRewardData array into RewardDataList through the base parser,
 * appending each reward.
 */
using LitJson;

public class ResponseReceiveSoloAdventureRewardData : RewardDataBase
{
    public ResponseReceiveSoloAdventureRewardData()
    {
    }

    public override void ParseJson(JsonData json)
    {
        base.parseJsonReward(json, "ReceiveSoloAdventureRewardData", null);
    }
}
