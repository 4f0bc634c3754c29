/*
 * Wraps a DeckInfo list and moves cards out of the deck by changing their Position rather than
 * removing them, so "in the deck" means Position DECK. Draw hands the first DECK cards in list
 * order to a caller's list, and Discard marks cards DROP. Shuffle, GetDeckTop and GetRestNum(true)
 * renumber PosIndex over the DECK cards. m_RestNum is a running count that Draw lowers and those
 * methods recount.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle {
	public class Deck {
		private int m_RestNum = 0;
		private DeckInfo m_DeckInfo;

		// コンストラクト
		//--------------------------------------------
		public Deck( ref CardInfo[] hero_array, ref List<CardInfo> card_list ) {
			m_DeckInfo = new DeckInfo();
			m_DeckInfo.SetHero( ref hero_array );
			m_DeckInfo.SetCapacity( card_list.Count );
			for( int cnt=0; cnt < card_list.Count; ++cnt ) {
				CardInfo cardInfo = card_list[cnt];
				m_DeckInfo.AddCard( ref cardInfo );
			}
			// Counts every card in the list regardless of Position.
			m_RestNum = m_DeckInfo.GetNum();
			// Seeds the shared UnityEngine.Random with the current second, a value from 0 to 59.
			m_DeckInfo.SetRndSeed( System.DateTime.Now.Second );
		}
		
		// ドロー
		//--------------------------------------------
		public int Draw( List<CardInfo> draw_list, int need_num = 1 ) {
			int draw_card_num = 0;

			// A zero or negative request draws nothing and leaves the deck unchanged.
			if( need_num <= 0 ) return draw_card_num;

			// カードリストに追加する
			draw_card_num = DrawProc( ref draw_list, need_num );

			return draw_card_num;
		}

		/// <summary>
		/// Writes into consecutive slots from the first null entry, appending once past the end.
		/// Example: list [a, null] and need 2 give [a, c1, c2]. Returns fewer than need_num when
		/// the deck runs out.
		/// </summary>
		private int DrawProc( ref List<CardInfo> list, int need_num, int start_index = 0 ) {
			int draw_card_num	= 0;
			int insert_index	= start_index;
			int add_index		= list.Count;
			for( int cnt=0; cnt < list.Count; ++cnt ) {
				if( list[cnt] == null ) {
					add_index = cnt;
					break;
				}
			}

			for( int deck_cnt=0; deck_cnt < m_DeckInfo.GetNum(); ++deck_cnt ) {
				CardInfo cardInfo = m_DeckInfo.GetCard(deck_cnt);
				if( cardInfo == null ) continue;

				if( cardInfo.Position != CardInfo.POSITION.DECK ) continue;

				m_DeckInfo.SetCardPosition( deck_cnt, CardInfo.POSITION.HAND );
				// The second assignment sets the same place again, so PrePosition keeps the
				// earlier place while the Card root is updated once more.
				cardInfo.Position = CardInfo.POSITION.HAND;

				// 表示用に順序を入れ替える
				if( ( add_index + insert_index ) < list.Count ) {
					list[add_index + insert_index] = cardInfo;
				} else {
					list.Add( cardInfo );
				}

				--m_RestNum;
				++draw_card_num;
				++insert_index;

				if( draw_card_num >= need_num ) break;
			}
			return draw_card_num;
		}
		
		// ディスカード
		//--------------------------------------------
		public void Discard( List<CardInfo> card_list ) {
			// Marks the first deck card with each UID as DROP; cards not in the deck are skipped
			// and m_RestNum is not recounted.
			for( int list_index=0; list_index < card_list.Count; ++list_index ) {
				for( int deck_index=0; deck_index < m_DeckInfo.GetNum(); ++deck_index ) {
					CardInfo deckCard = m_DeckInfo.GetCard( deck_index );
					
					if( deckCard.UID == card_list[list_index].UID ) {
						m_DeckInfo.SetCardPosition( deck_index, CardInfo.POSITION.DROP );
						break;
					}
				}
			}
		}
		
		// カードリストの取得
		//--------------------------------------------
		public List<CardInfo> GetCard( CardInfo.POSITION position = CardInfo.POSITION.NONE ) {
			List<CardInfo> card_list = new List<CardInfo>();

			for( int cnt=0; cnt < m_DeckInfo.GetNum(); ++cnt ) {
				CardInfo cardInfo = m_DeckInfo.GetCard(cnt);
				if( cardInfo == null ) continue;

				if( position == CardInfo.POSITION.NONE || cardInfo.Position == position ) {
					card_list.Add( cardInfo );
				}
			}
			return card_list;
		}

		public CardInfo[] GetHero() {
			CardInfo[] card_info = new CardInfo[m_DeckInfo.GetHeroNum()];
			for( int cnt=0; cnt < card_info.Length; ++cnt ) {
				card_info[cnt] = m_DeckInfo.GetHero(cnt);
			}
			return card_info;
		}

		/// <summary>
		/// With update=true, recounts DECK cards and renumbers their PosIndex 0, 1, 2… in list
		/// order; without it, returns the running count.
		/// </summary>
		public int GetRestNum( bool update = false  ) {
			if( update ) {
				m_RestNum = 0;

				for( int cnt=0; cnt < m_DeckInfo.GetNum(); ++cnt ) {
					CardInfo info = m_DeckInfo.GetCard(cnt);
					if( info != null && info.Position == CardInfo.POSITION.DECK ) {
						info.PosIndex = m_RestNum++;
					}
				}
			}
			return m_RestNum;
		}

		/// <summary>
		/// The tutorial test is repeated inside DeckInfo.Shuffle; afterwards each DECK card is
		/// renumbered, flagged MOVE and cleared of CONTROL.
		/// </summary>
		public int Shuffle() {
			/* チュートリアルは除外 */
			if(!Setting.Instance.m_IsTutorial || Setting.Instance.m_IsTutorialFreeBattle)
			{
				m_DeckInfo.Shuffle();
			}
			m_RestNum = 0;

			for( int cnt=0; cnt < m_DeckInfo.GetNum(); ++cnt ) {
				CardInfo info = m_DeckInfo.GetCard(cnt);
				//山札にあるカードの場所を再設定
				if( info != null && info.Position == CardInfo.POSITION.DECK ) {
					info.PosIndex = m_RestNum;
					info.SetState( CardInfo.STATE.MOVE, true );
					info.SetState( CardInfo.STATE.CONTROL, false );
					++m_RestNum;
				}
			}
			return m_RestNum;
		}

		/// <summary>
		/// Renumbers and flags the deck as Shuffle does even when only reading, then returns the
		/// first DECK card in list order, or null.
		/// </summary>
		public CardInfo GetDeckTop() {
			int restIndex=0;

			// 山札にあるカードの場所を設定しなおす
				for( int cnt=0; cnt < m_DeckInfo.GetNum(); ++cnt ) {
					CardInfo info = m_DeckInfo.GetCard(cnt);

					if( info != null && info.Position == CardInfo.POSITION.DECK ) {
						info.PosIndex = restIndex++;
						info.SetState( CardInfo.STATE.MOVE, true );
						info.SetState( CardInfo.STATE.CONTROL, false );
					}
				}

			// 山札があったか
			for( int cnt=0; cnt < m_DeckInfo.GetNum(); ++cnt ) {
				CardInfo info = m_DeckInfo.GetCard(cnt);
				if( info == null ) continue;
				if( info.Position == CardInfo.POSITION.DECK ) {
					return info;
				}
			}

			// カードがない
			return null;
		}

		// カードを位置情報つきで山札先頭に追加
		//--------------------------------------------
		public void HeadAddCard( CardInfo info ) {
			// The card's Position isn't changed here, so it counts as remaining only if it already
			// holds DECK.
			m_DeckInfo.RemoveCard( info );
			m_DeckInfo.InsertCard( ref info, 0 );
			GetRestNum( true );
		}

		// カードを位置情報つきで山札末尾に追加
		//--------------------------------------------
		public void TailAddCard( CardInfo info ) {
			m_DeckInfo.RemoveCard( info );
			m_DeckInfo.AddCard( ref info );
			GetRestNum( true );
		}

	}
}
