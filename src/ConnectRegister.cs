/*
 * Registers an account by sending the private user id and password to the register endpoint;
 * unlike the session calls it adds no uuid or session fields. DummyConnect supplies a minimal
 * canned reply.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Register通信.
/// </summary>
public class ConnectRegister : ConnectBase
{
	public ConnectRegister(string user_id, string pass, Callback proc)
	{
		Dictionary<string, string> connect_request = new Dictionary<string, string>();
		connect_request.Add("private_user_id", user_id);
		connect_request.Add("password", pass);
		Connect("register", connect_request, proc);
	}
	~ConnectRegister()
	{
		Debug.Log("~ConnectRegister()");
	}

	/// <summary>
	/// Dummies the connect.
	/// </summary>
	protected override void DummyConnect()
	{
		m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
		base.DummyConnect();
	}
	
}
