/*
 * Builds a weighted draw table from the card table and picks cards from it. Init counts eligible
 * cards per rarity and shuffles them. It then gives each card a back-to-back slice of a 0–100000
 * scale, sized by its rarity's share split evenly among that rarity's cards. Raffle draws a value
 * and returns the card whose slice holds it. Init must run before Raffle.
 */
using UnityEngine;
using System.Collections.Generic;

public class NormalGachaRaffle
{
		public enum RARITY
		{
				SLR = 0,
				LR,
				SR,
				R,
				C,
				P,

				NUM,
		};
		public const int SUFFLE_NUM = 3;
		public class GachaInfo
		{
				public string card_id;
				public RARITY rarity;
				public double range_min;
				public double range_max;
		};
		//シングルトンにする
		private NormalGachaRaffle ()
		{
		}
		public static NormalGachaRaffle Instance {
				get {
						if (instance == null) {
								instance = new NormalGachaRaffle ();
						}
						return instance;
				}
		}
	
		// インスタンスを削除する
		public static void DeleteInstance ()
		{
				instance = null;  
		}
		private static NormalGachaRaffle instance;
		public int[] m_RarityNum = new int[(int)RARITY.NUM];
		public List<GachaInfo> m_GachaList = new List<GachaInfo> ();
		//カードテーブルからレアリティごとの枚数を算出
		public void Init ()
		{	
				float[] percentage;
				// Shares in RARITY order add up to 100 percent.
				percentage = new float[(int)RARITY.NUM]{0.005f,0.01f,0.50f,20.0f,79.385f,0.100f};

				M_card[] cardarray = CardTable.Get ();
				for (int i=0; i<cardarray.Length; i++) {
						if (cardarray [i].is_dragon_radar == "true") {
								RARITY rarity = GatRarity (cardarray [i].rarity_id);
								m_RarityNum [(int)rarity]++;

								GachaInfo list = new GachaInfo ();
								list.card_id = cardarray [i].id;
								list.rarity = rarity;
								m_GachaList.Add (list);
			
						}
				}
				//リストをシャッフルする
				Random.seed = (int)System.DateTime.Now.Ticks;
				// Each pass swaps every index with a random one. Shuffling only changes slice
				// order, never a card's width.
				for (int num=0; num<SUFFLE_NUM; num++) {
						for (int i=0; i<m_GachaList.Count; i++) {
								GachaInfo tmp = m_GachaList [i];
								int target = Random.Range (0, m_GachaList.Count);
								//入れ替え
								m_GachaList [i] = m_GachaList [target]; 
								m_GachaList [target] = tmp;
						}
				}

				double curent_range = 0;
				for (int i=0; i<m_GachaList.Count; i++) {
						//１枚あたりの確率（100000分率）
						double card_per = 100000 * percentage [(int)m_GachaList [i].rarity] / 100;
						// Example: SR at 0.50 gives 500 of 100000; with 4 SR cards each slice is
						// 125 wide.
						double range = card_per / m_RarityNum [(int)m_GachaList [i].rarity];
						double rarerange = range;
						m_GachaList [i].range_min = curent_range;
						m_GachaList [i].range_max = curent_range + rarerange;
						curent_range += rarerange;
				}
		}
		public M_card Raffle ()
		{
				//0～10万のランダムで
				double value = Random.Range (0f, 99999f);
				GachaInfo newcard = null;
				for (int i=0; i<m_GachaList.Count; i++) {
						if ((m_GachaList [i].range_min <= value) && (value < m_GachaList [i].range_max)) {
								newcard = m_GachaList [i];
								break;
						}
				}
				if (newcard != null)
						return CardTable.Get (newcard.card_id);
				Debug.LogError ("抽選テーブルにヒットしなかった");
	
				// Card "19" is returned when no slice matches.
				return CardTable.Get ("19");
		}
		private RARITY GatRarity (string rarity)
		{
				switch (rarity) {
				case "7":
						return RARITY.SLR;
				case "4":
						return RARITY.LR;
				case "3":
						return RARITY.SR;
				case "2":
						return RARITY.R;
				case "1":
						return RARITY.C;
				case "5":
						return RARITY.P;
				}
				// Unknown rarity ids count as C.
				return RARITY.C;
		}
}
