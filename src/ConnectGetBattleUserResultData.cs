/*
 * Sends a get/battle/user/result/data request with the stored uuid and the session id and key. The
 * class is internal and leaves all response handling to ConnectBase.
 */
using System.Collections.Generic;
using UnityEngine;

class ConnectGetBattleUserResultData : ConnectBase {
	public ConnectGetBattleUserResultData(Callback proc) {
		Dictionary<string, string> request = new Dictionary<string, string>();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		Connect("get/battle/user/result/data", request, proc);
	}

	~ConnectGetBattleUserResultData() {
		Debug.Log("~ConnectGetBattleUserResultData()");
	}
}
