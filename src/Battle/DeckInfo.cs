/*
 * Stores up to two hero cards in a fixed array and the deck cards in an ordered list, with
 * index-checked access that returns null or does nothing when out of range. Shuffle reorders the
 * list with UnityEngine.Random and is skipped in a tutorial unless free battle is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Battle {
	public class DeckInfo {
		private CardInfo[] m_HeroCard = new CardInfo[HERO_MAX_NUM];
		private List<CardInfo> m_CardList = new List<CardInfo>();
		private const int SHUFFLE_MAX_NUM = 3;
		private const int HERO_MAX_NUM = 2;

		public CardInfo GetHero( int index ) 
		{
			if( index >= 0 && index < m_HeroCard.Length )
				return m_HeroCard[index];
			return null;
		}

		public int GetHeroNum() 
		{
			int heroNum = 0;
			for( int cnt=0; cnt < m_HeroCard.Length; ++cnt )
			{
				if( m_HeroCard[cnt] != null )
					heroNum++;
			}
			return heroNum;
		}

		/// <summary>
		/// Copies at most the first two entries; slots beyond hero.Length keep what they held.
		/// </summary>
		public void SetHero( ref CardInfo[] hero ) 
		{
			for( int cnt=0; cnt < m_HeroCard.Length; ++cnt )
			{
				if( cnt < hero.Length )
					m_HeroCard[cnt] = hero[cnt];
			}
		}

		public int GetNum() 
		{
			return m_CardList.Count;
		}

		public void SetCapacity( int capacity ) 
		{
			m_CardList.Capacity = capacity;
		}

		public void AddCard( ref CardInfo card ) 
		{
			m_CardList.Add(card);
		}

		public void InsertCard( ref CardInfo card, int index ) 
		{
			m_CardList.Insert(index,card);
		}

		/// <summary>
		/// Matches by UID rather than by reference, so passing a clone removes the stored card.
		/// </summary>
		public void RemoveCard( CardInfo card )
		{
			for(int cnt = 0; cnt < m_CardList.Count; cnt++)
			{
				if(m_CardList[cnt].UID == card.UID)
				{
					m_CardList.RemoveAt(cnt);
				}
			}
		}

		/// <summary>
		/// The copy is shallow, so its lists, cost table and Card are shared with the stored card.
		/// </summary>
		public CardInfo GetCardClone( int index ) 
		{
			if( index >= 0 && index < GetNum() ) 
			{
				return m_CardList[index].Clone();
			}
			return null;
		}

		public CardInfo GetCard( int index ) 
		{
			if( index >= 0 && index < GetNum() ) 
			{
				return m_CardList[index];
			}
			return null;
		}

		public void SetCardPosition( int index, CardInfo.POSITION position ) 
		{
			if( index >= 0 && index < GetNum() ) 
			{
				m_CardList[index].Position = position;
			}
		}

		public void SetCardPosIndex( int index, int pos_index ) 
		{
			if( index >= 0 && index < GetNum() ) 
			{
				m_CardList[index].PosIndex = pos_index;
			}
		}

		public void SetDeckPosition( CardInfo.POSITION position ) 
		{
			for( int cnt=0; cnt<m_CardList.Count; ++cnt ) 
			{
				m_CardList[cnt].Position = position;
			}
		}

		/// <summary>
		/// UnityEngine.Random is shared by the whole game, so this seed also fixes results for
		/// every other caller that follows.
		/// </summary>
		public void SetRndSeed( int seed ) 
		{
			UnityEngine.Random.seed = seed;
		}
		
		public void Shuffle()
		{
			if(Setting.Instance.m_IsTutorial && !Setting.Instance.m_IsTutorialFreeBattle)
			{
				// シャッフルしない
				return;
			}
			// The int overload excludes the upper bound, so this runs one or two passes.
			int loop_num = UnityEngine.Random.Range(1,SHUFFLE_MAX_NUM);
			for(int i = 0;i < loop_num;i++)
			{
				ShuffleProc();
			}
		}

		/// <summary>
		/// Swaps each index in turn with a random index anywhere in the list, possibly itself.
		/// </summary>
		private void ShuffleProc() 
		{
			for( int cnt=0; cnt < GetNum(); ++cnt ) 
			{
				CardInfo temp = GetCard(cnt);
				int rnd_num = UnityEngine.Random.Range( 0 , GetNum() );
				m_CardList[cnt] = GetCard(rnd_num);
				m_CardList[rnd_num] = temp;
			}
		}
	}
}
