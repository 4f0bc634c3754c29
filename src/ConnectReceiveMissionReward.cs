/*
 * Claims mission rewards by sending the given mission id string as mission_id, with the uuid and
 * session fields, to receive/mission/reward. On a true result, ProcResult passes the
 * ReceiveMissionRewardData part of the reply to UserReceiveMissionRewardManager.ParseJson; on a
 * false one it only logs any error. CreateResponse waits a frame, clears m_response and starts
 * ResponseCallBack on the DontDestroyManager instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// ミッション報酬受取通信.
/// </summary>
public class ConnectReceiveMissionReward : ConnectBase
{
	public ConnectReceiveMissionReward(string mission_id_list, Callback proc)
	{
		Dictionary<string, string> connect_request = new Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());

		// The string goes out exactly as passed, with no joining or checking done here.
		connect_request.Add("mission_id", mission_id_list);

		Connect("receive/mission/reward", connect_request, proc);
	}
	~ConnectReceiveMissionReward()
	{
		Debug.Log("~ConnectReceiveMissionReward()");
	}

	/// <summary>
	/// Dummies the connect.
	/// </summary>
	protected override void DummyConnect()
	{
		m_response = "{\"data\":{\"RegisterData\":{\"uuid\":\"007ec8bb-8d7c-471f-9e34-bf6c129c880b\",\"password\":\"PASSWORD_PLACEHOLDER\",\"application_id\":\"APPLICATION_ID_PLACEHOLDER\"}},\"server_time\":1381231817,\"result\":\"true\"}\"data\":{\"RegisterData\":{\"uuid\":\"007ec8bb-8d7c-471f-9e34-bf6c129c880b\",\"password\":\"PASSWORD_PLACEHOLDER\",\"application_id\":\"APPLICATION_ID_PLACEHOLDER\"}},\"server_time\":1381231817,\"result\":\"true\"}";
		base.DummyConnect();
	}

	protected override void ProcResult(ResponseData response)
	{
		// Base handling runs first, and reward parsing follows only after it.
		base.ProcResult(response);
		if (response.result)
		{
			JsonData data = response.dataJson;
			if (data != null)
			{
				// JsonType.None marks a LitJson value that never received content, so an empty
				// data object is skipped along with a null one.
				if (data.GetJsonType() != JsonType.None)
				{
					JsonData reward_data = data.GetField("ReceiveMissionRewardData");
					// ParseJson is called only when the field is present in the reply.
					if (reward_data != null)
					{
						UserReceiveMissionRewardManager.ParseJson(reward_data);
					}
				}
			}
		}
		else
		{
			// A false result with a null error logs nothing.
			if (response.error != null)
			{
				Debug.Log("error:" + response.error);
			}
		}
	}

	protected override IEnumerator CreateResponse()
	{
		yield return null;
		m_response = string.Empty;
		DontDestroyManager.Instance.StartCoroutine(ResponseCallBack());
	}
}
