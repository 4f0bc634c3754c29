using System;
using System.Collections.Generic;
using UnityEngine;

public class StartGachaRaffle
{	
	/// <summary>
	/// シャフル回数
	/// </summary>
	public const int SUFFLE_NUM = 3;

	/// <summary>
	/// Lazily created single shared instance; DeleteInstance clears it so the next Instance access
	/// builds a new, empty list.
	/// </summary>
	static StartGachaRaffle instance;

	// ラフってくるカードIDのみを詰めたリスト
	public List<GachaInfo> m_GachaList = new List<GachaInfo>();
	private StartGachaRaffle()
	{}
	public static StartGachaRaffle Instance
	{
		get
		{
			if( instance == null )
			{
				instance = new StartGachaRaffle ();
			}

			return instance;
		}
	}

	public static void DeleteInstance()
	{
		instance = null;
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{	
		// テーブルからドラゴンレーダー適用カードを抽出（ティタンは除く）
		M_card[] table = CardTable.Get();

		foreach( M_card element in table )
		{
			// ドラゴンレーダー適用カードのみ
			if( element.is_dragon_radar != "true")
			{
				continue;
			}
			// ★３のみ
			if( element.rarity_id != "3")
			{
				continue;
			}
			// ペットのみ
			if( element.card_type_id != "1")
			{
				continue;
			}
			// ティタンは除く
			if( element.id == "82")
			{
				continue;
			}

			// Only the card id is stored, and Raffle looks the full card up again by that id.
			GachaInfo temp = new GachaInfo();
			temp.card_id = element.id;

			m_GachaList.Add( temp );
		}
		
		// シャフル処理
		UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
		
		// Each pass swaps every position with a random one, and the three passes run over the
		// whole list.
		for( int i = 0; i < SUFFLE_NUM; i++ )
		{
			for( int j = 0; j < m_GachaList.Count; j++ )
			{
				GachaInfo temp = m_GachaList[j];
				// The integer overload of Range excludes the maximum, so the index is always
				// valid, and an empty list skips this loop.
				int useNum = UnityEngine.Random.Range( 0, m_GachaList.Count );
				m_GachaList[j] = m_GachaList[useNum];
				m_GachaList[useNum] = temp;
			}
		}
	}
	
	/// <summary>
	/// 抽選
	/// </summary>
	/// <returns>抽選されたカード 抽選テーブルにヒットしない場合はカードID "19" のカードが返る</returns>
	public M_card Raffle()
	{
		// Raffle needs Init to have added at least one card, since index 0 of an empty list
		// throws.
		int num = UnityEngine.Random.Range( 0, m_GachaList.Count );
		
		string resultCardId = string.Empty;
		
		resultCardId = m_GachaList[num].card_id;
		
		// The fallback card "19" is used only when the stored id is an empty string.
		if( resultCardId != string.Empty )
		{
			return CardTable.Get( resultCardId );
		}
		
		Debug.LogError( "抽選テーブルにヒットしなかった" );

		return CardTable.Get( "19" );
	}

	public class GachaInfo
	{
		// カードID
		public string card_id;
	}
}
