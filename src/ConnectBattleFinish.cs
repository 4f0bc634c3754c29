/*
 * Reports a finished battle to the server. Callers build the result fields with CreateRequest; the
 * constructor then adds uuid and session credentials, picks the finish endpoint from the battle
 * type, and starts the call. The response step does not parse server output; it reports success
 * with an empty body after one frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 通信クラス
/// バトルを終了する
/// </summary>
public class ConnectBattleFinish : ConnectBase
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="battle_type">バトルタイプ</param>
	/// <param name="request">リクエスト</param>
	/// <param name="proc">コールバック関数ポインタ</param>
	public ConnectBattleFinish( GameDefine.BATTLE_TYPE battle_type, Dictionary<string, string> request, Callback proc )
	{
		// リクエストJSON作成
		request.Add( "uuid", PlayerPrefs.GetString( "uuid" ) );
		// Add throws if the key already exists, so the passed dictionary must not already hold
		// uuid, session_id or session_key. CreateRequest leaves these keys out. The caller's
		// dictionary is changed in place.
		request.Add( "session_id", SessionDataManager.ID() );
		request.Add( "session_key", SessionDataManager.Key() );

		// URL切替え
		string url = string.Empty;
		switch( battle_type )
		{
		case GameDefine.BATTLE_TYPE.FRIEND:
			// Friend battles entered by friend code go to a separate endpoint. This flag is read
			// from Battle.Setting, while the start and wait requests read MenuSceneMain instead.
			if( Battle.Setting.Instance.m_IsFriendCodeInputBattle )
			{
				url = "battle/friend/code/finish";
			}
			else
			{
				url = "battle/friend/finish";
			}
			break;
		case GameDefine.BATTLE_TYPE.RANDOM:
			url = "battle/random/finish";
			break;
		case GameDefine.BATTLE_TYPE.RANK:
			url = "battle/ranked/finish";
			break;
		case GameDefine.BATTLE_TYPE.TOURNAMENT:
			url = "battle/tournament/finish";
			break;
		default:
			// An unlisted type is only logged, and url stays string.Empty when Connect is called.
			Debug.LogError( "Failed ConnectBattleFinish !!!!! battle_type:" + battle_type );
			break;
		}

		// 通信開始
		Connect( url, request, proc );
	}

	/// <summary>
	/// This is a finalizer, so it logs only when the garbage collector reclaims the object.
	/// </summary>
	~ConnectBattleFinish()
	{
		// デストラクタ
		Debug.Log( "~ConnectBattleFinish()" );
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
	/// <param name="battle_id">バトルID</param>
	/// <param name="opponent_battle_id">対戦相手のバトルID</param>
	/// <param name="result">リザルト</param>
	/// <param name="play_second">プレイ時間</param>
	/// <param name="way">オーナメント跡</param>
	/// <param name="turn">ターン</param>
	/// <param name="pause_count">ポーズ回数</param>
	/// <param name="play_or_draw">先行/後攻</param>
	/// <returns></returns>
	public static Dictionary<string, string> CreateRequest
	(
		string battle_id,
		string opponent_battle_id,
		string result,
		int play_second,
		string way,
		string turn,
		string pause_count,
		string play_or_draw
	)
	{
		// リクエストを作成して返す
		return new Dictionary<string, string>()
		{
			{ "battle_id",			battle_id },
			{ "opponent_battle_id",	opponent_battle_id },
			{ "result",				result },
			{ "play_second",		play_second.ToString() },
			{ "way",				way },
			{ "turn",				turn },
			{ "pause_count",		pause_count },
			{ "play_or_draw",		play_or_draw }
		};
	}

	/// <summary>
	/// Overrides the response step without reading any server output: after a one-frame wait it
	/// clears m_response and hands success to ResponseCallBack.
	/// </summary>
	protected override IEnumerator CreateResponse()
	{
		yield return null;

		// 応答JSON作成
		m_response = string.Empty;
		// StartCoroutine needs a MonoBehaviour, so the coroutine runs on the DontDestroyManager
		// singleton.
		SingletonMonoBehaviour<DontDestroyManager>.Instance.StartCoroutine( ResponseCallBack( true ) );
	}
}
