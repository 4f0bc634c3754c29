/*
 * Asks for a password reissue by sending only the private user id to remind/password, with no
 * session fields and no overrides of the base flow.
 */
using System.Collections.Generic;

/// <summary>
/// パスワード再発行通信.
/// </summary>
class ConnectRemindPassword : ConnectBase
{
	public ConnectRemindPassword(string private_user_id, Callback proc)
	{
		Dictionary<string, string> connect_request = new Dictionary<string, string>();
		connect_request.Add("private_user_id", private_user_id);
		Connect("remind/password", connect_request, proc);
	}
}
