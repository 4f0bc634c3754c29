/*
 * Keeps a server-based clock. SetServerTime stores the difference between a server UNIX time and
 * the local clock, and GetNowTime adds that offset to the local clock on each read. OnSuspend and
 * OnResume record pause and resume times, and raise a flag when the local clock appears to have
 * gone backwards. TimerInfo is encrypted into PlayerPrefs after each sync, suspend and resume;
 * LoadTimerInfo restores it, and Init or DeleteTimerInfo reset it.
 */
using UnityEngine;
using System;

//-------------------------------------------------------------------------
/// <summary>
/// ゲーム内時間管理クラス
/// 
/// ゲーム内の時間管理は起動時にサーバーから取得した日時と
/// サーバーから時間を取得した頃からの起動時間を参照して取得する
/// 
/// ポーズ中も時間をカウントし続けるので別途ポーズ中にタイマーを停止しておきたい場合は使用禁止
/// </summary>
//-------------------------------------------------------------------------

//-------------------------------------------------------------------------
// 【処理の流れ】
// 1. サーバーから日時を取得
// 2. オフセット時間の計算
// 	- ①現在時刻（サーバーから取得した時間）
// 	- ②最後にサーバーから時間を取得した直後のローカルの時間
// 	- ①-②=③
// 3. 時間取得
// 	- ④現在のローカルの時間 + ③
//-------------------------------------------------------------------------
public class GameTimer {

	/// <summary>
	/// Init, LoadTimerInfo and DeleteTimerInfo each replace this object wholesale, so a reference
	/// cached before those calls goes stale.
	/// </summary>
	public static TimerInfo s_gameTimerInfo = new TimerInfo( );

	public const string PREFS_KEY_NAME			= "timer_info";
	public const string PREFS_KEY_PASS			= "GameTimer";

	/// <summary>
	/// These flags exist only at run time: they are not part of TimerInfo, so they are neither
	/// saved nor restored with it.
	/// </summary>
	public static bool s_IsUseableServerTime	= false;
	public static bool	s_IsChangedLocalTime 	= false;				// ローカル時間を変更した場合

	//-------------------------------
	// [system]
	// 初期化処理
	//-------------------------------
	public static void Init() {
		s_gameTimerInfo				= new TimerInfo();
		s_IsUseableServerTime		= false;
		s_IsChangedLocalTime		= false;
	}

	//-------------------------------
	// サーバーから取得した時間（UNIXTIME）をセットする
	//-------------------------------
	public static void SetServerTime( long server_time )
	{
		TimerInfo info			= s_gameTimerInfo;
		//----------------------------------------
		info.m_ServerTime		= server_time;
		// Example: a server time of 1000 read while the local clock shows 990 gives an offset of
		// 10, so a later local reading of 995 makes GetNowTime return 1005.
		info.m_LastConnectTime	= UtilityFunc.GetNowTimeUnix();

		//----------------------------------------
		// サーバー時間とローカル時間の差分を保持しておく
		info.m_LocalOffsetTime	= info.m_ServerTime - info.m_LastConnectTime;

		//----------------------------------------
		// 時刻を参照した際にポーズ中に時刻を変更されていても今現在時刻の変更フラグは立たないようにしておきたいので必ず通信したら一度リセット
		info.m_LastSuspendTime	= 0;
		// Zeroing the suspend time also makes the suspend guard in OnResume fail until the next
		// suspend.
		info.m_LastResumeTime	= 0;

		//----------------------------------------
		s_IsUseableServerTime	= true;
		s_IsChangedLocalTime	= false;

		//----------------------------------------
		SaveTimerInfo();
	}

	//-------------------------------
	// アプリケーションをポーズにした時間を記録
	//-------------------------------
	public static void OnSuspend() {

		TimerInfo info			= s_gameTimerInfo;

		// 最後に一時停止にした時刻を記録しておく
		info.m_LastSuspendTime	= UtilityFunc.GetNowTimeUnix();

		// Server time counts as unusable from the pause until the next SetServerTime, because only
		// SetServerTime sets this back to true.
		s_IsUseableServerTime	= false;

		SaveTimerInfo();
	}

	//-------------------------------
	// アプリケーション復帰の時間を記録
	//-------------------------------
	public static void OnResume() {

		TimerInfo info			= s_gameTimerInfo;
		//----------------------------------------
		long now_time			= UtilityFunc.GetNowTimeUnix();

		//----------------------------------------
		info.m_LastResumeTime	= now_time;

		//----------------------------------------
		bool is_changed_local_time = false;

		// A clock earlier than the last sync or the last suspend means local time moved backwards.
		// For example, suspended at 500 and resumed reading 480.
		if ( now_time < info.m_LastConnectTime )
		{
			is_changed_local_time = true;
		}
		else if ( now_time < info.m_LastSuspendTime )
		{
			is_changed_local_time = true;
		}


		//----------------------------------------
		// ローカル時間が変更されていた場合はローカル時間が変更されたことを適応する
		// 前提条件として一度は一時停止されていない限りフラグはONにしないようにしておく
		if ( is_changed_local_time && info.m_LastSuspendTime > 0 )
		{
			// The flag stays set until SetServerTime or Init clears it.
			s_IsChangedLocalTime = true;
		}

		SaveTimerInfo();
	}

	//-------------------------------
	// サーバーと最後に同期してからの時間を取得しているので
	// 端末側の日付設定が異常でも正しい時間を取得できる
	//-------------------------------
	public static long GetNowTime() {
		// This uses the last offset even when the usable flag is false. Before any sync or load
		// the offset is 0, so the result equals the local clock.
		return GetLocalOffsetTime() + UtilityFunc.GetNowTimeUnix();
	}

	//-------------------------------
	// 端末側の時刻（ローカル）
	//-------------------------------
	public static long GetNowTimeLocal() {
		// Adds the same server offset to UtilityFunc's local-time reading instead of its plain
		// UNIX reading.
		return GetLocalOffsetTime() + UtilityFunc.GetNowTimeUnixLocal();
	}

	//-------------------------------
	// 現在時刻（文字列で取得）
	//
	// 基本的にはこれを使用する
	//-------------------------------
	public static string GetNowTimeString ( string format = "yyyy/MM/dd HH:mm:ss" ) {

		return UtilityFunc.ConvertUnixTimeToString( GetNowTime() , format );
	}

	//---------------------------------------
	// ローカルから現在取得している現在時刻までのオフセット
	//---------------------------------------
	public static long GetLocalOffsetTime()
	{
		return s_gameTimerInfo.m_LocalOffsetTime;
	}

	//---------------------------------------
	// サーバーから取得した時間が参照可能か
	//---------------------------------------
	public static bool IsUseableServerTime() {
		return s_IsUseableServerTime;
	}

	//---------------------------------------
	// ローカル時間が変更されたか（変更された可能性があるか）
	//---------------------------------------
	public static bool IsChangedLocalTime()
	{
		return s_IsChangedLocalTime;
	}

	//---------------------------------------
	// プリファレンスにタイマー情報を保存する
	//---------------------------------------
	public static bool SaveTimerInfo() {

		bool is_success = true;

		try
		{
			string json				= UtilityFunc.SerializeObject ( s_gameTimerInfo );
			// The JSON is encrypted with PREFS_KEY_PASS before it is stored, and LoadTimerInfo
			// decodes it with the same key.
			string encodeString		= Security.AesCrypt.Encode( json , PREFS_KEY_PASS );
			PlayerPrefs.SetString ( PREFS_KEY_NAME , encodeString );

			PlayerPrefs.Save();
		}
		catch( Exception e )
		{
			Debug.LogException( e );
			// Any serialise, encrypt or store failure is logged and reported as false, and the
			// in-memory state is left unchanged.
			is_success = false;
		}
		return is_success;
	}

	//---------------------------------------
	// プリファレンスからタイマー情報を取得する
	//---------------------------------------
	public static bool LoadTimerInfo() {

		bool is_success = true;

		try
		{
			// With no saved key, the current in-memory info is kept and the call still returns
			// true.
			if ( PlayerPrefs.HasKey(PREFS_KEY_NAME) ) {
				string encodeString	= PlayerPrefs.GetString( PREFS_KEY_NAME );
				string json			= Security.AesCrypt.Decode( encodeString , PREFS_KEY_PASS );
				// If decoding or deserialising throws, this assignment never happens and the
				// previous info stays in place.
				s_gameTimerInfo		= UtilityFunc.DeserializeObject<TimerInfo> ( json );
			}
		}
		catch( Exception e )
		{
			Debug.LogException( e );
			is_success = false;
		}
		return is_success;
	}

	//---------------------------------------
	// プリファレンスからタイマー情報を削除する
	//---------------------------------------
	public static bool DeleteTimerInfo() {

		bool is_success = true;

		try
		{
			PlayerPrefs.DeleteKey( PREFS_KEY_NAME );
			// Only the saved record and TimerInfo are reset; the two static flags keep their
			// values.
			s_gameTimerInfo		= new TimerInfo();
		}
		catch( Exception e )
		{
			Debug.LogException( e );
			is_success = false;
		}
		return is_success;
	}

	[System.Serializable]
	public class TimerInfo {
		// サーバーから取得した日時
		public long m_ServerTime;

		// ローカル時間のオフセット
		// この時間をローカルの現在時刻に足すとサーバー基準の現在時刻になる
		// （サーバーから取得した日時 - サーバーから取得した時間をセットした時のローカル日時）
		public long m_LocalOffsetTime;

		// 最後にサーバーに接続した時間
		public long m_LastConnectTime;

		// ポーズにした時刻
		public long m_LastSuspendTime;

		// ポーズから起動した時刻
		public long m_LastResumeTime;
	}
}
