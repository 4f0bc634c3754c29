/*
 * Loads the battle's sprites, animations, card images and item sprites, and keeps them until
 * Destroy. Each preload stage has a Start method that clears its flag and then either runs a
 * coroutine or sends requests; the caller polls the matching IsPre…Finish. The coroutines spread
 * their loads over frames in groups of LOAD_PER_FRAME. The Get methods index arrays sized by each
 * enum's NUM. The tutorial and card getters load on a miss, so they still work when the preload
 * skipped an entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// バトルで使うリソースの先読みと保持
	/// BattleScene が段階ごとに PreLoadStart → PreCardLoadStart → PreItemLoadStart を呼び、
	/// それぞれの IsPre～Finish が true になるまで待つ。
	/// </summary>
	public class BattleResource : SingletonMonoBehaviour<BattleResource>
	{
		/// <summary>
		/// LoadSprite joins a folder prefix with an enum name or image ID and passes the result
		/// through StringTable.GetBuiltInFilePath before Resources.Load.
		/// </summary>
		const string SPRITE_PATH		= "image/battle/";
		const string TUT_SPRITE_PATH	= "image/tutorial/";
		const string ANIM_PATH			= "anim/battle/";
		const string CARD_PATH			= "card/Card_";
		// 1フレームで読む数
		const int LOAD_PER_FRAME = 16;

		/// <summary>
		/// One slot per enum value, indexed by the enum cast to int. Destroy empties the slots but
		/// keeps the arrays.
		/// </summary>
		Sprite[]		m_Sprite		= new Sprite[(int)SPRITE_NAME.NUM];
		Sprite[]		m_TutorialSprite= new Sprite[(int)TUT_SPRITE_NAME.NUM];
		SsAnimation[]	m_Anim			= new SsAnimation[(int)ANIM_NAME.NUM];
		Sprite[]		m_DegitalItem	= new Sprite[(int)DEGITAL_ITEM.NUM];
		/// <summary>
		/// Keyed by ImageID. A key can hold null when the load found nothing; that null is then
		/// returned without another load.
		/// </summary>
		Dictionary<string, Sprite> m_CardSprite = new Dictionary<string, Sprite>();

		bool m_IsPreLoadFinish;
		bool m_IsPreCardLoadFinish;
		bool m_IsPreItemLoadFinish;

		//--------------------------------------------------------------------------
		// 先読み

		/// <summary>
		/// 共通のスプライトとアニメ(チュートリアルなら説明画像も)を読む
		/// </summary>
		public void PreLoadStart()
		{
			m_IsPreLoadFinish = false;
			StartCoroutine( PreLoad() );
		}

		public bool IsPreLoadFinish()
		{
			return m_IsPreLoadFinish;
		}

		IEnumerator PreLoad()
		{
			for( int i = 0; i < m_Sprite.Length; i++ )
			{
				m_Sprite[i] = LoadSprite( SPRITE_PATH + ((SPRITE_NAME)i).ToString() );
				// Yields after every 16th item (i = 15, 31, …), so 40 sprites load over three
				// frames.
				if( i % LOAD_PER_FRAME == LOAD_PER_FRAME - 1 ) yield return null;
			}
			for( int i = 0; i < m_Anim.Length; i++ )
			{
				m_Anim[i] = Resources.Load<SsAnimation>( StringTable.Instance.GetBuiltInFilePath( ANIM_PATH + ((ANIM_NAME)i).ToString() ) );
				if( i % LOAD_PER_FRAME == LOAD_PER_FRAME - 1 ) yield return null;
			}
			// Tutorial images are read here only during a tutorial. Otherwise GetTutorialSprite
			// loads each one on first use.
			if( Setting.Instance.m_IsTutorial )
			{
				for( int i = 0; i < m_TutorialSprite.Length; i++ )
				{
					m_TutorialSprite[i] = LoadSprite( TUT_SPRITE_PATH + ((TUT_SPRITE_NAME)i).ToString() );
					if( i % LOAD_PER_FRAME == LOAD_PER_FRAME - 1 ) yield return null;
				}
			}
			m_IsPreLoadFinish = true;
		}

		/// <summary>
		/// 両プレイヤーのデッキとヒーローのカード画像を読む
		/// </summary>
		public void PreCardLoadStart()
		{
			m_IsPreCardLoadFinish = false;
			StartCoroutine( PreCardLoad() );
		}

		public bool IsPreCardLoadFinish()
		{
			return m_IsPreCardLoadFinish;
		}

		IEnumerator PreCardLoad()
		{
			List<CardInfo> cards = new List<CardInfo>();
			cards.AddRange( Setting.Instance.m_PlayerDeck );
			cards.AddRange( Setting.Instance.m_PlayerHero );
			cards.AddRange( Setting.Instance.m_EnemyDeck );
			cards.AddRange( Setting.Instance.m_EnemyHero );
			int count = 0;
			foreach( CardInfo card in cards )
			{
				// The hero arrays hold nulls after Setting.Clear, and one image can appear many
				// times in a deck, so only new, non-empty IDs are loaded.
				if( card == null || string.IsNullOrEmpty( card.ImageID ) || m_CardSprite.ContainsKey( card.ImageID ) ) continue;
				m_CardSprite[card.ImageID] = LoadSprite( CARD_PATH + card.ImageID );
				// count rises only for real loads, so skipped cards never cause a yield.
				if( ++count % LOAD_PER_FRAME == 0 ) yield return null;
			}
			m_IsPreCardLoadFinish = true;
		}

		/// <summary>
		/// 背景(ID 1～3)とスリーブ(自分・相手)を読む
		/// </summary>
		public void PreItemLoadStart()
		{
			m_IsPreItemLoadFinish = false;
			// Background IDs are the strings "1" upward, one per slot from BG to BG3.
			for( int i = 0; i <= (int)DEGITAL_ITEM.BG3 - (int)DEGITAL_ITEM.BG; i++ )
			{
				// The lambda captures this local; capturing i instead would make every callback
				// see the loop's final value.
				int index = (int)DEGITAL_ITEM.BG + i;
				MenuDigitalItemSpriteManager.LoadAsync( ( i + 1 ).ToString(), sprite => m_DegitalItem[index] = sprite, "battle_bg" );
			}
			for( int i = 0; i <= (int)DEGITAL_ITEM.SLEEVE_ENEMY - (int)DEGITAL_ITEM.SLEEVE_PLAYER; i++ )
			{
				int index = (int)DEGITAL_ITEM.SLEEVE_PLAYER + i;
				// m_SleeveID[0] is the player's sleeve and [1] the enemy's, matching the slot
				// order SLEEVE_PLAYER then SLEEVE_ENEMY.
				MenuDigitalItemSpriteManager.LoadAsyncSleeveOnBattle( Setting.Instance.m_SleeveID[i], sprite => m_DegitalItem[index] = sprite );
			}
			// Set as soon as the requests are sent; the slots are filled by the callbacks whenever
			// those run.
			m_IsPreItemLoadFinish = true;
		}

		public bool IsPreItemLoadFinish()
		{
			return m_IsPreItemLoadFinish;
		}

		//--------------------------------------------------------------------------
		// 取得

		public Sprite GetSprite( SPRITE_NAME name )
		{
			return m_Sprite[(int)name];
		}

		public Sprite GetTutorialSprite( TUT_SPRITE_NAME name )
		{
			// 先読みはチュートリアルのときだけなので、それ以外で使うときはここで読む
			if( m_TutorialSprite[(int)name] == null )
			{
				m_TutorialSprite[(int)name] = LoadSprite( TUT_SPRITE_PATH + name.ToString() );
			}
			return m_TutorialSprite[(int)name];
		}

		public SsAnimation GetAnim( ANIM_NAME name )
		{
			return m_Anim[(int)name];
		}

		public Sprite GetCardSprite( string image_id )
		{
			Sprite sprite;
			if( !m_CardSprite.TryGetValue( image_id, out sprite ) )
			{
				sprite = LoadSprite( CARD_PATH + image_id );
				m_CardSprite[image_id] = sprite;
			}
			return sprite;
		}

		public Sprite GetDegitalItemSprite( DEGITAL_ITEM item )
		{
			return m_DegitalItem[(int)item];
		}

		//--------------------------------------------------------------------------

		/// <summary>
		/// 読んだリソースを手放す(バトル終了時)
		/// </summary>
		public void Destroy()
		{
			// Stops any running preload first, otherwise it would keep filling the arrays after
			// they are cleared.
			StopAllCoroutines();
			System.Array.Clear( m_Sprite, 0, m_Sprite.Length );
			System.Array.Clear( m_TutorialSprite, 0, m_TutorialSprite.Length );
			System.Array.Clear( m_Anim, 0, m_Anim.Length );
			System.Array.Clear( m_DegitalItem, 0, m_DegitalItem.Length );
			m_CardSprite.Clear();
			m_IsPreLoadFinish = false;
			m_IsPreCardLoadFinish = false;
			m_IsPreItemLoadFinish = false;
		}

		static Sprite LoadSprite( string path )
		{
			return Resources.Load<Sprite>( StringTable.Instance.GetBuiltInFilePath( path ) );
		}
	}
}
