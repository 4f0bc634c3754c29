/*
 * Holds session state. The session id, key and request id are kept in PlayerPrefs, while the
 * jump-to-title flag and the encryption key and IV live only in static fields. The PlayerPrefs
 * getters return an empty string when nothing has been stored.
 */
using UnityEngine;
using System;

public class SessionDataManager
{
	public class CommonData
	{
		public bool                   jump_to_title   = false;
	}
	protected static CommonData              m_CommonData = new CommonData();

	public	static string	ID(){
		return PlayerPrefs.GetString("session_id", string.Empty);
	}
	public	static string	Key(){
		return PlayerPrefs.GetString("session_key", string.Empty);
	}

	public static void Set(String id, String key){
		PlayerPrefs.SetString("session_id", id);
		PlayerPrefs.SetString("session_key", key);
		// PlayerPrefs.Save writes both values at once. SetConnectRequestID does not call it, so
		// its value is written later, when PlayerPrefs is next saved.
		PlayerPrefs.Save();
	}
	public static void SetCommonData(bool jump_to_title){
		m_CommonData.jump_to_title = jump_to_title;
	}
	public static CommonData GetCommonData(){
		return m_CommonData;
	}

	public static bool IsJumpToTitle(){
		return m_CommonData.jump_to_title;
	}

	public static void SetConnectRequestID(string req_ID){
		PlayerPrefs.SetString("request_id", req_ID);
	}


	public static string GetConnectRequestID(){
		return PlayerPrefs.GetString("request_id", string.Empty);
	}



	static string EncryptionKey;
	static string EncryptionIV;
	public static void SetEncryptionKey(string key, string iv){
		EncryptionKey = key;
		EncryptionIV = iv;
	}
	/// <summary>
	/// Succeeds only when both the key and the IV are non-empty. Otherwise both outputs are set to
	/// null and the method returns false.
	/// </summary>
	public static bool GetEncryptionKey(out string key, out string iv){
		if(string.IsNullOrEmpty(EncryptionKey) || string.IsNullOrEmpty(EncryptionIV)){
			iv = key = null;
			return false;
		}
		iv = EncryptionIV;
		key = EncryptionKey;
		return true;
	}
	public static bool IsExistEncryotionKey(){
		return !(string.IsNullOrEmpty(EncryptionKey) || string.IsNullOrEmpty(EncryptionIV));
	}
}
