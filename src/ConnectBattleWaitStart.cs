/*
 * Enters the waiting stage before a battle. CreateRequest or CreateRequestFriend supply the deck
 * choice and, for friends, the opponent id. The constructor then adds uuid and session
 * credentials, picks the wait/start endpoint by battle type, and connects. The response step
 * reports success with an empty body one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 通信クラス
/// バトル準備
/// battleフォルダの下でフォルダを切っているんで遷移先を調べてから開始
/// </summary>
class ConnectBattleWaitStart : ConnectBase
{
	/// <summary>
	/// コンストラクタ
	/// requestオブジェクトからのリクエスト
	/// </summary>
	/// <param name="request">リクエスト</param>
	/// <param name="proc">コールバック関数ポインタ</param>
	public ConnectBattleWaitStart( GameDefine.BATTLE_TYPE battle_type, Dictionary<string, string> request, Callback proc )
	{
		// リクエスト追加
		request.Add( "uuid", PlayerPrefs.GetString( "uuid" ) );
		// Add throws on a duplicate key, so the passed dictionary must not already hold uuid,
		// session_id or session_key. The dictionary is modified in place.
		request.Add( "session_id", SessionDataManager.ID() );
		request.Add( "session_key", SessionDataManager.Key() );

		// URL切替え
		string url = string.Empty;
		switch( battle_type )
		{
		case GameDefine.BATTLE_TYPE.FRIEND:
			// Friend battles started by code use a separate endpoint, selected by the menu scene's
			// flag.
			if( MenuSceneMain.Instance.m_IsFriendCodeToBattle )
			{
				url = "battle/friend/code/wait/start";
			}
			else
			{
				url = "battle/friend/wait/start";
			}
			break;
		case GameDefine.BATTLE_TYPE.RANDOM:
			url = "battle/random/wait/start";
			break;
		case GameDefine.BATTLE_TYPE.RANK:
			url = "battle/ranked/wait/start";
			break;
		case GameDefine.BATTLE_TYPE.TOURNAMENT:
			url = "battle/tournament/wait/start";
			break;
		default:
			// An unlisted type is only logged, and Connect still receives the empty url.
			Debug.LogError( "Failed ConnectBattleWaitStart !!!!! battle_type:" + battle_type );
			break;
		}
		Connect( url, request, proc );
	}

	~ConnectBattleWaitStart()
	{
		// デストラクタ
		Debug.Log( "~ConnectBattleWaitStart()" );
	}

	/// <summary>
	/// リクエストを作成して返す
	/// </summary>
	/// <param name="deck_index">デッキindex</param>
	/// <param name="is_limited_deck">リミテットデッキ</param>
	/// <returns></returns>
	public static Dictionary<string, string> CreateRequest( string deck_index, bool is_limited_deck )
	{
		Dictionary<string, string> request = new Dictionary<string, string>();
		// Exactly one of the two deck keys holds the index, and the other is empty. For example,
		// index "1" with is_limited_deck true yields deck_index "" and limited_deck_index "1".
		if( !is_limited_deck )
		{
			request[ "deck_index" ] = deck_index;
			request[ "limited_deck_index" ] = string.Empty;
		}
		else
		{
			request[ "deck_index" ]	= string.Empty;
			request[ "limited_deck_index" ]	= deck_index;
		}
		return request;
	}

	/// <summary>
	/// リクエスト作成(フレンドバトル)
	/// </summary>
	/// <param name="deck_index">デッキ番号</param>
	/// <param name="is_limited_deck">リミテットデッキ</param>
	/// <param name="friend_user_id">フレンドのユーザID</param>
	/// <returns></returns>
	public static Dictionary<string, string> CreateRequestFriend( string deck_index, bool is_limited_deck, string friend_user_id )
	{
		// リクエストを作成して返す
		Dictionary<string, string> request = CreateRequest( deck_index, is_limited_deck );
		// Only opponent_user_id is added on top of the deck fields.
		request["opponent_user_id"] = friend_user_id;
		return request;
	}

	protected override IEnumerator CreateResponse()
	{
		yield return null;

		// 応答JSON作成
		m_response = string.Empty;
		SingletonMonoBehaviour<DontDestroyManager>.Instance.StartCoroutine( ResponseCallBack( true ) );
	}
}
