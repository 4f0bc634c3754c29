/*
 * Starts a battle. CreateRequest or CreateRequestTournament fill in the opponent, the wait time
 * and the deck choice. The constructor then adds uuid and session credentials, chooses the start
 * endpoint by battle type and begins the call. The response step ignores server output and reports
 * success one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 通信クラス
/// バトル(即時バトル・インフレバトル)を開始する
/// </summary>
public class ConnectBattleStart : ConnectBase
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="battle_type">バトルタイプ</param>
	/// <param name="request">リクエスト</param>
	/// <param name="proc">コールバック関数ポインタ</param>
	public ConnectBattleStart( GameDefine.BATTLE_TYPE battle_type, Dictionary<string, string> request, Callback proc )
	{
		// リクエストJSON作成
		request.Add( "uuid", PlayerPrefs.GetString( "uuid" ) );
		// The request is changed in place with Add, which throws on a duplicate key. Callers must
		// therefore pass a dictionary without uuid, session_id or session_key.
		request.Add( "session_id", SessionDataManager.ID() );
		request.Add( "session_key", SessionDataManager.Key() );

		string url = string.Empty;
		switch( battle_type )
		{
		case GameDefine.BATTLE_TYPE.FRIEND:
			// Friend battles started by code use their own endpoint, chosen from the menu scene's
			// flag.
			if( MenuSceneMain.Instance.m_IsFriendCodeToBattle )
			{
				url = "battle/friend/code/start";
			}
			else
			{
				url = "battle/friend/start";
			}
			break;
		case GameDefine.BATTLE_TYPE.RANDOM:
			url = "battle/random/start";
			break;
		case GameDefine.BATTLE_TYPE.RANK:
			url = "battle/ranked/start";
			break;
		case GameDefine.BATTLE_TYPE.TOURNAMENT:
			url = "battle/tournament/start";
			break;
		default:
			// Unknown types are logged and fall through with an empty url.
			Debug.LogError( "Failed ConnectBattleStart !!!!! battle_type:" + battle_type );
			break;
		}
		Connect( url, request, proc );
	}

	~ConnectBattleStart()
	{
		// デストラクタ
		Debug.Log( "~ConnectBattleStart()" );
	}

	/// <summary>
	/// ダミー通信
	/// </summary>
	protected override void DummyConnect()
	{
		// 応答JSON作成
		m_response =
@"{""data"":{""RegisterData"":{""uuid"":""YOUR_UUID"",""password"":""YOUR_PASSWORD"",""application_id"":""YOUR_APPLICATION_ID""}},""server_time"":1381231817,""result"":""true""}" +
@"""data"":{""RegisterData"":{""uuid"":""YOUR_UUID"",""password"":""YOUR_PASSWORD"",""application_id"":""YOUR_APPLICATION_ID""}},""server_time"":1381231817,""result"":""true""}";

		// 親クラスのダミー通信
		base.DummyConnect();
	}

	/// <summary>
	/// リクエスト作成
	/// </summary>
	/// <param name="opponent_user_id">対戦相手のユーザID</param>
	/// <param name="wait_second">待機時間</param>
	/// <param name="deck_index">デッキ番号</param>
	/// <param name="is_limited_deck">リミテットデッキ</param>
	/// <returns></returns>
	public static Dictionary<string, string> CreateRequest(
		string opponent_user_id,
		string wait_second,
		string deck_index,
		bool is_limited_deck
	)
	{
		// リクエストを作成して返す
		Dictionary<string, string> request = new Dictionary<string, string>();
		request[ "opponent_user_id" ]	= opponent_user_id;
		request[ "wait_second" ]		= wait_second;
		// Both deck keys are always sent, but only one is filled. For example, deck_index "2" with
		// is_limited_deck true gives deck_index "" and limited_deck_index "2"; with false it is
		// the reverse.
		if( !is_limited_deck )
		{
			request[ "deck_index" ]			= deck_index;
			request[ "limited_deck_index" ]	= string.Empty;
		}
		else
		{
			request[ "deck_index" ]			= string.Empty;
			request[ "limited_deck_index" ]	= deck_index;
		}
		return request;
	}

	/// <summary>
	/// リクエスト作成(トーナメント)
	/// </summary>
	/// <param name="opponent_user_id">対戦相手のユーザID</param>
	/// <param name="wait_second">待機時間</param>
	/// <param name="deck_index">デッキ番号</param>
	/// <param name="is_limited_deck">リミテットデッキ</param>
	/// <param name="tournament_id">トーナメントID</param>
	/// <returns></returns>
	public static Dictionary<string, string> CreateRequestTournament(
		string opponent_user_id,
		string wait_second,
		string deck_index,
		bool is_limited_deck,
		string tournament_id
	)
	{
		// リクエストを作成して返す
		Dictionary<string, string> request = CreateRequest( opponent_user_id, wait_second, deck_index, is_limited_deck );
		// tournament_id is the only field added on top of the shared CreateRequest fields.
		request[ "tournament_id" ] = tournament_id;
		return request;
	}

	protected override IEnumerator CreateResponse()
	{
		yield return null;

		// 応答JSON作成
		m_response = string.Empty;
		// Success is reported with an empty m_response after one frame. The singleton supplies the
		// MonoBehaviour that StartCoroutine needs.
		SingletonMonoBehaviour<DontDestroyManager>.Instance.StartCoroutine( ResponseCallBack( true ) );
	}
}
