/*
 * Ends the waiting stage before a battle. The constructor builds a request from uuid, session
 * credentials and a wait time, picks the wait/finish endpoint by battle type, and connects. The
 * response step reports success with an empty body one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 通信クラス
/// バトル(待機編)する
/// </summary>
class ConnectBattleWaitFinish : ConnectBase
{
	/// <summary>
	/// コンストラクタ
	/// battleフォルダの下でフォルダを切っているんで遷移先を調べてから開始
	/// </summary>
	/// <param name="proc">コールバック関数ポインタ</param>
	/// <param name="wait_second">バトル開始までの許容時間</param>
	public ConnectBattleWaitFinish( GameDefine.BATTLE_TYPE battle_type, int wait_second, Callback proc )
	{
		// リクエストJSON作成
		Dictionary<string, string> request = new Dictionary<string, string>();
		request.Add( "uuid", PlayerPrefs.GetString( "uuid" ) );
		request.Add( "session_id", SessionDataManager.ID() );
		request.Add( "session_key", SessionDataManager.Key() );
		// Max raises the wait to at least 1: 0 or -3 are sent as "1", while 5 stays "5".
		request.Add( "wait_second", Mathf.Max( 1, wait_second ).ToString() );	// バトル終了時１必要

		string url = string.Empty;
		switch( battle_type )
		{
		case GameDefine.BATTLE_TYPE.FRIEND:
			// Friend battles started by code go to the code endpoint, decided by the menu scene's
			// flag.
			if( MenuSceneMain.Instance.m_IsFriendCodeToBattle )
			{
				url = "battle/friend/code/wait/finish";
			}
			else
			{
				url = "battle/friend/wait/finish";
			}
			break;
		case GameDefine.BATTLE_TYPE.RANDOM:
			url = "battle/random/wait/finish";
			break;
		case GameDefine.BATTLE_TYPE.RANK:
			url = "battle/ranked/wait/finish";
			break;
		case GameDefine.BATTLE_TYPE.TOURNAMENT:
			url = "battle/tournament/wait/finish";
			break;
		default:
			// Unknown types are only logged, and url stays empty.
			Debug.LogError( "Failed ConnectBattleWaitStart !!!!! battle_type:" + battle_type );
			break;
		}
		Connect( url, request, proc );
	}

	protected override IEnumerator CreateResponse()
	{
		yield return null;

		// 応答JSON作成
		m_response = string.Empty;
		SingletonMonoBehaviour<DontDestroyManager>.Instance.StartCoroutine( ResponseCallBack( true ) );
	}
}
