/*
 * Claims the present attached to one notice by sending its id as notice_id, with the uuid and
 * session fields, to receive/notice/present. ProcResult runs the base handling and, when the
 * result is false, logs any error; on success it does nothing more. CreateResponse waits a frame,
 * clears m_response and starts ResponseCallBack on the DontDestroyManager instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// プレゼント受取通信.
/// </summary>
public class ConnectReceiveNoticePresent : ConnectBase
{
	public ConnectReceiveNoticePresent(string id, Callback proc)
	{
		Dictionary<string, string> connect_request = new Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());

		connect_request.Add("notice_id", id);

		Connect("receive/notice/present", connect_request, proc);
	}
	~ConnectReceiveNoticePresent()
	{
		Debug.Log("~ConnectReceiveNoticePresent()");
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
		// The base handling runs for both results before the branch below.
		base.ProcResult(response);
		if (response.result)
		{
		}
		else
		{
			// A false result with a null error produces no log line.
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
