/*
 * Parses the BattleFinishRewardData array into RewardDataList using the shared base-class reward
 * parser.
 */
using LitJson;

public class ResponseBattleFinishRewardData : RewardDataBase
{
    public ResponseBattleFinishRewardData()
    {
    }

    public override void ParseJson(JsonData json)
    {
        base.parseJsonReward(json, "BattleFinishRewardData", null);
    }
}
