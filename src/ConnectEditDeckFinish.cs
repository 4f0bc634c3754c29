/*
 * Saves a deck locally and sends an edit/deck/finish request, adding the session fields to the
 * caller's dictionary; CreateResponse starts ResponseCallBack(true) after one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectEditDeckFinish : ConnectBase {

	public ConnectEditDeckFinish(Dictionary<string,string> request, Callback proc) {
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		Connect("edit/deck/finish", request, proc);
	}

	~ConnectEditDeckFinish() {
		Debug.Log("~ConnectEditDeckStart()");
	}

	/// <summary>
	/// Clears the list GetDeck returns for int.Parse(deck_id), adds the leader first and the deck
	/// cards after it, then saves. Leader L with cards [A, B] gives [L, A, B]; a null leader gives
	/// [A, B]. A non-numeric deck_id throws FormatException before anything is cleared. The
	/// returned dictionary is new and empty, so the constructor's three Add calls cannot collide
	/// with it.
	/// </summary>
	public static Dictionary<string,string> CreateRequest( string deck_id, CardSystemInfo leader_card, List<CardSystemInfo> deck_data ){
		List<CardSystemInfo> cardSys = DeckManager.Instance.GetDeck( int.Parse(deck_id) );
		cardSys.Clear();

		if ( leader_card != null ) {
			cardSys.Add( leader_card );
		}

		if ( deck_data != null && deck_data.Count > 0 ) {
			for ( int i = 0 ; i < deck_data.Count ; i++ )
				cardSys.Add( deck_data[i] );
		}

		DeckManager.Save();
		return new Dictionary<string,string>();
	}

	protected override IEnumerator CreateResponse(){
		yield return null;

		// レスポンスデータを作成
		m_response = "";

		DontDestroyManager.Instance.StartCoroutine(ResponseCallBack(true));
	}
}
