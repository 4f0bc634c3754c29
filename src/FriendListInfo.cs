/*
 * Holds one friend entry. ParseJson fills it from the "name", "disp_user_id" and "menu_char_id"
 * fields of a JSON object; a missing field leaves its member null, and m_Guid is not set here.
 */
using LitJson;
using UnityEngine;

public class FriendListInfo
{
	public static readonly string[] FRIEND_ONLINE = new string[]{"Tex_Online","Tex_Offline"};

	[HideInInspector]
	public string m_UserName;
	[HideInInspector]
	public string m_Id;
	[HideInInspector]
	public string m_MenuCharId;
	[HideInInspector]
	public string m_Guid;

	public static FriendListInfo ParseJson(JsonData json)
	{
        JsonData field;
		var info = new FriendListInfo();

		field = json.GetField("name");
        if (field != null)
		{
            // The name passes through ConnectBase.ReplaceUTF16 before it is stored.
            info.m_UserName = ConnectBase.ReplaceUTF16(field.ToString());
        }

		field = json.GetField("disp_user_id"); 
   		if (field != null)
   	    { 			info.m_Id = field.ToString();
	    }

		field = json.GetField("menu_char_id"); 
   		if (field != null)
   	    { 			info.m_MenuCharId = field.ToString();
	    }

		return info;
	}
}
