/*
 * Parses the BattleRankUpRewardData array into RewardDataList using the shared base-class reward
 * parser.
 */
using LitJson;

public class ResponseBattleRankUpRewardData : RewardDataBase
{
    public ResponseBattleRankUpRewardData()
    {
    }

    public override void ParseJson(JsonData json)
    {
        base.parseJsonReward(json, "BattleRankUpRewardData", null);
    }
}
