/*
 * Sends a prepared request to get/text unchanged, with no uuid or session fields added;
 * CreateRequest builds that request from a list of text labels.
 */
using System.Collections.Generic;

/// <summary>
/// ヘルプ情報取得通信.
/// </summary>
class ConnectGetText : ConnectBase
{
	public ConnectGetText(Dictionary<string, string> request, Callback proc)
	{
		Connect("get/text", request, proc);
	}
	public static Dictionary<string, string> CreateRequest(string[] label_list)
	{
		Dictionary<string, string> connect_request = new Dictionary<string, string>();
		if (label_list != null)
		{
			// A null or empty list leaves text_id out entirely; labels "a", "b" and "c" join to
			// "a,b,c".
			if(label_list.Length > 0)
			{
				string param = label_list[0];
				if(label_list.Length > 1)
				{
					for(int i = 1, i_max = label_list.Length; i < i_max; ++i)
					{
						param = param + "," + label_list[i];
					}
				}
				connect_request["text_id"] = param;
			}
		}
		return connect_request;
	}

}
