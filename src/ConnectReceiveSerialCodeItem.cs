/*
 * Redeems a serial code by sending it as serial_code, with the uuid and session fields, to
 * receive/serial/code/item. On a true result, ProcResult hands the ReceiveResultData part of the
 * reply to UserReceiveResultDataManager.ParseJson; on a false one it logs any error. DummyConnect
 * places a canned reply in m_response before running the base dummy path.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// シリアルコード受取通信.
/// </summary>
public class ConnectReceiveSerialCodeItem : ConnectBase
{
	public ConnectReceiveSerialCodeItem(string serial_code, Callback proc)
	{
		Dictionary<string, string> connect_request = new Dictionary<string, string>();
		connect_request.Add("uuid", PlayerPrefs.GetString("uuid"));
		connect_request.Add("session_id", SessionDataManager.ID());
		connect_request.Add("session_key", SessionDataManager.Key());

		connect_request.Add("serial_code", serial_code);

		Connect("receive/serial/code/item", connect_request, proc);
	}
	~ConnectReceiveSerialCodeItem()
	{
		Debug.Log("~ConnectReceiveSerialCodeItem()");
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
		base.ProcResult(response);
		if (response.result)
		{
			JsonData data = response.dataJson;
			if (data != null)
			{
				// JsonType.None marks a LitJson value that never received content, so an empty
				// data object is skipped as well as a null one.
				if (data.GetJsonType() != JsonType.None)
				{
					var receivedItems = data.GetField("ReceiveResultData");
					// ParseJson is called only when the reply contains ReceiveResultData.
					if (receivedItems != null) {
						UserReceiveResultDataManager.ParseJson(receivedItems);
					}
				}
			}
		}
		else
		{
			// Nothing is logged when the failed result carries no error.
			if (response.error != null)
			{
				Debug.Log("error:" + response.error);
			}
		}
	}
}
