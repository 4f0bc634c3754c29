/*
 * Sends a get/battle/rank/up/reward/list request carrying the stored uuid and the session id and
 * key, and overrides none of ConnectBase's response handling.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectGetBattleRankUpReward : ConnectBase {
	public ConnectGetBattleRankUpReward(Callback proc) {
		Dictionary<string,string> request = new Dictionary<string, string>();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		Connect("get/battle/rank/up/reward/list", request, proc);
	}

	~ConnectGetBattleRankUpReward() {
		Debug.Log("~ConnectGetBattleRankUpReward()");
	}
}
