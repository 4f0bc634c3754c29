/*
 * Stores named text files through BaseSaveFileManager. While IS_ENCRYPTION is set, the file name
 * always goes through StringEncrypter, and the content does too on save. Every method encrypts the
 * name with the same key and IV, so IsExist, Load and Delete reach the file Save wrote only if
 * that name encryption gives the same result each time. Save and Load must also stay paired: Save
 * writes the encrypted bytes as Base64 text, and Load hands the text it reads to DecryptString.
 */
using UnityEngine;

/// <summary>簡易通信用のファイル保存クラス</summary>
public class LocalConnectFileManager : BaseSaveFileManager
{
	// 秘匿化処理を使用するかどうか
	static readonly bool IS_ENCRYPTION = true;
	
	// 暗号鍵・初期化ベクトル 内容は StageStatus クラスを参照のこと
	static readonly string PASSWORD = "YOUR_ENCRYPTION_KEY";
	static readonly string STAGEIV = "YOUR_ENCRYPTION_IV";
	
	
	// データが存在するかどうか(TRUE=ある／FALSE=存在しない)
	public static bool IsExist( string name )
	{
		// データが存在するかどうか判定
		if( IS_ENCRYPTION )
		{
			// 暗号文に変換
			string encryptName = StringEncrypter.GetEncryptString( name, PASSWORD, STAGEIV, false );
			return IsExists( encryptName );
		}
		else
		{
			return IsExists( name );
		}
	}
	
	// データを削除
	public static bool Delete( string name )
	{
		bool bRet = false;
		if( IS_ENCRYPTION )
		{
			// データファイル名を暗号化して取得
			string data = StringEncrypter.GetEncryptString( name, PASSWORD, STAGEIV, false );
			bRet = _Delete( data );
		}
		else
		{
			bRet = _Delete( name );
		}
		return bRet;
	}
	
	// データをセーブ
	public static bool Save( string name, string data )
	{
		bool bRet = false;

		if( IS_ENCRYPTION )
		{
			// データを暗号化し、BASE64エンコード
			string work = System.Convert.ToBase64String( StringEncrypter.EncryptString( data, PASSWORD, STAGEIV, false ) );
			string encryptData = work;
			
			// データファイル名を暗号化して取得
			string encryptName = StringEncrypter.GetEncryptString( name, PASSWORD, STAGEIV, false );
			Debug.Log( "Save " + name + ":" + encryptName );
			
			bRet = BaseSaveFileManager._Write( encryptName, encryptData );
		}
		else
		{
			bRet = BaseSaveFileManager._Write( name, data );
		}

		return bRet;
	}
	
	// データをロード
	public static string Load( string name )
	{
		string work = string.Empty;
		if( IS_ENCRYPTION )
		{
			// データファイル名を暗号化して取得
			string encryptName = StringEncrypter.GetEncryptString( name, PASSWORD, STAGEIV, false );
			
			work = BaseSaveFileManager._Read( encryptName );

			// BASE64デコード後、データを復号化
			work = StringEncrypter.DecryptString( work, PASSWORD, STAGEIV, false );
		}
		else
		{
			work = BaseSaveFileManager._Read( name );
		}
		
		return work;
	}
}
