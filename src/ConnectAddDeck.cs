/*
 * Sends the "add/deck" request through ConnectBase.Connect. It posts the stored uuid and the
 * current session id and key, and passes the caller's callback along unchanged.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Add deck. デッキ追加のやりとり
/// </summary>
public class ConnectAddDeck : ConnectBase
{
	public ConnectAddDeck( ConnectBase.Callback proc )
	{
		var postArgs = new Dictionary<string, string> () ;
		postArgs.Add ( "uuid"       , PlayerPrefs.GetString ( "uuid" ) ) ;
		postArgs.Add ( "session_id" , SessionDataManager.ID()         ) ;
		postArgs.Add ( "session_key", SessionDataManager.Key()        ) ;

		base.Connect ( "add/deck" , postArgs , proc ) ;
	}
    ~ConnectAddDeck()
    {
        Debug.Log("~ConnectAddDeck()");
	}
}
