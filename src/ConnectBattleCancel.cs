/*
 * Sends the player's stored uuid to battle/cancel and passes the outcome to the caller's callback.
 * Its response step reports success with an empty body one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 通信クラス
/// バトルキャンセルする
/// </summary>
public class ConnectBattleCancel : ConnectBase
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="proc">コールバック関数ポインタ</param>
	public ConnectBattleCancel( Callback proc )
	{
		// リクエストJSON作成
		Dictionary<string, string> request = new Dictionary<string, string>();
		request.Add( "uuid", PlayerPrefs.GetString( "uuid" ) );

		// 通信開始
		Connect( "battle/cancel", request, proc );
	}

	protected override IEnumerator CreateResponse()
	{
		// This waits one frame, so the callback never fires in the same frame that started this
		// coroutine.
		yield return null;

		// 応答JSON作成
		m_response = string.Empty;
		SingletonMonoBehaviour<DontDestroyManager>.Instance.StartCoroutine( ResponseCallBack( true ) );
	}
}
