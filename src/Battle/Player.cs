using System;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// One side of the battle: its deck, the cards of each zone (hand, battle area, energy, life,
	/// drop, bullets) as lists in display order, the hero in play, the cards of the running attack
	/// and the flags that skills set for the side. A card's zone is its CardInfo.Position; the
	/// list helpers keep the lists, positions and PosIndex/PosNum in step.
	/// </summary>
	public class Player
	{
		public PlayerInfo Info;
		public Deck Deck;
		public AreaInfo Area;

		// 場のカード
		public CardInfo HeroCard;
		public List<CardInfo> HandCard = new List<CardInfo>();
		public List<CardInfo> CharacterCard = new List<CardInfo>();
		public List<CardInfo> EnergyCard = new List<CardInfo>();
		public List<CardInfo> LifeCard = new List<CardInfo>();
		public List<CardInfo> DropCard = new List<CardInfo>();
		public List<CardInfo> BulletCard = new List<CardInfo>();

		// 攻撃中のカード
		public CardInfo AttackCard;
		public CardInfo TargetCard;
		public CardInfo CandidateAttackCard;
		public CardInfo CandidateTargetCard;
		public int AttackTotalPower;
		public int TargetTotalPower;
		public int AttackStrike;

		// スキルによる状態
		public bool ReqAttackInvalid;				// 攻撃の無効を要求
		public bool IsBroryControll;				// 操られている
		public bool IsDeffensePlace;				// 防衛キャラがいる
		public bool IsDeffenseBattlePlace;			// 防衛戦闘キャラがいる
		public bool IsCharacterAttackInvalid;		// キャラの攻撃が無効
		public bool IsPressureDeffense;				// 制圧での防衛
		public List<string> BanSkillList = new List<string>();	// 使用禁止のスキルID
		private bool m_IsLifeNoDamage;

		public Player( PlayerInfo info, Deck deck, AreaInfo area )
		{
			Info = info;
			Deck = deck;
			Area = area;

			// The first hero is in play until Field.Init or an evolution sets another.
			CardInfo[] hero = deck.GetHero();
			HeroCard = ( hero.Length > 0 ) ? hero[0] : null;
		}

		// ライフにダメージを受けない
		public bool IsLifeNoDamage
		{
			get { return m_IsLifeNoDamage; }
		}

		public void EnableLifeNoDamage( bool enable )
		{
			m_IsLifeNoDamage = enable;
		}

		public bool IsAI()
		{
			return Info.IsAI;
		}

		// この端末で操作するプレイヤーか
		public bool IsOperationPlayer()
		{
			return !Info.IsAI;
		}

		public bool IsPlayPlayer()
		{
			return IsOperationPlayer();
		}

		public Defines.PLAYER IsType()
		{
			return HeroCard.PlayerType;
		}

		// The flag goes on the deck's base hero, which the hero card reads, and on the hero in play;
		// the hero in play then becomes the form the card shows.
		public void SetEvert( CardInfo.STATE state, bool enable )
		{
			Deck.GetHero()[0].SetState( state, enable );
			HeroCard.SetState( state, enable );
			HeroCard = HeroCard.Card.GetCardInfo();
		}

		//--------------------------------------------
		// 数・コスト
		//--------------------------------------------

		// バトルエリアのキャラ数（フィールドカードは除く）
		public int GetCharacterCardCount()
		{
			int count = 0;
			foreach( CardInfo info in CharacterCard )
			{
				if( info.Position == CardInfo.POSITION.CHARACTER && !info.IsState( CardInfo.STATE.FIELD ) ) count++;
			}
			return count;
		}

		// 支払いに使えるエネルギーの数
		public int GetSelectableEnergyCount()
		{
			int count = 0;
			foreach( CardInfo info in EnergyCard )
			{
				if( info.IsSelectableEnergy() ) count++;
			}
			return count;
		}

		public bool IsOKPayCost( CardInfo info )
		{
			return BattleUtility.IsExistPayCost( EnergyCard, info.CostColor, false );
		}

		public bool IsOKPayComboCost( CardInfo info )
		{
			return BattleUtility.IsExistPayCost( EnergyCard, GetComboCost( info ), true );
		}

		/// <summary>
		/// Indexes in energy_list of the energy cards that pay the card's cost (its combo cost
		/// when is_combo), or an empty list when it can't be paid.
		/// </summary>
		public List<int> GetPayCostCardList( List<CardInfo> energy_list, CardInfo info, bool is_combo = false )
		{
			if( is_combo ) return GetPayCostCardList( energy_list, GetComboCost( info ), true );
			return GetPayCostCardList( energy_list, info.CostColor, false );
		}

		public List<int> GetPayCostCardList( List<CardInfo> energy_list, CardInfo.CostInfo cost, bool is_add_free )
		{
			List<int> select = BattleUtility.SelectPayCost( energy_list, cost, is_add_free );
			return ( select != null ) ? select : new List<int>();
		}

		public List<int> GetPayCostColorCardList( List<CardInfo> energy_list, CardInfo info )
		{
			return GetPayCostCardList( energy_list, info, false );
		}

		private CardInfo.CostInfo GetComboCost( CardInfo info )
		{
			CardInfo.CostInfo cost = new CardInfo.CostInfo();
			cost.Set( "0", info.ComboCost );
			return cost;
		}

		//--------------------------------------------
		// ゾーン
		//--------------------------------------------

		/// <summary>
		/// The list of the zone; the deck and the hero come back as new lists, and a position that
		/// has no zone (NONE, EXTRA, UPGRADE) as an empty list.
		/// </summary>
		public List<CardInfo> GetCardList( CardInfo.POSITION position )
		{
			List<CardInfo> list = GetZoneList( position );
			if( list != null ) return list;

			switch( position )
			{
			case CardInfo.POSITION.DECK:
				return Deck.GetCard( CardInfo.POSITION.DECK );
			case CardInfo.POSITION.HERO:
				return new List<CardInfo>() { HeroCard };
			}
			return new List<CardInfo>();
		}

		public CardInfo FindCard( CardInfo.POSITION position, int index )
		{
			if( position == CardInfo.POSITION.HERO ) return HeroCard;

			List<CardInfo> list = GetCardList( position );
			return ( index >= 0 && index < list.Count ) ? list[index] : null;
		}

		public List<Card> CreateCardList( List<CardInfo> info_list )
		{
			List<Card> list = new List<Card>();
			foreach( CardInfo info in info_list )
			{
				if( info.Card != null ) list.Add( info.Card );
			}
			return list;
		}

		/// <summary>
		/// Adds the card at the end of the list; a list of one of the zones also puts the card in
		/// that zone. Returns the number of cards the list held before.
		/// </summary>
		public int AppendList( List<CardInfo> list, CardInfo info, Action<CardInfo> func = null )
		{
			int before = list.Count;
			if( !list.Contains( info ) )
			{
				CardInfo.POSITION position = GetZonePosition( list );
				if( position != CardInfo.POSITION.NONE )
				{
					info.Position = position;
				}
				info.PosIndex = list.Count;
				list.Add( info );
				if( func != null ) func( info );
			}
			return before;
		}

		/// <summary>
		/// Adds to dest every card of src that is now at the given position (it stays in src until
		/// src is trimmed), calling func for each. Returns the number of cards dest held before.
		/// </summary>
		public int AppendList( List<CardInfo> dest, List<CardInfo> src, CardInfo.POSITION position, Action<CardInfo> func = null )
		{
			int before = dest.Count;
			foreach( CardInfo info in src )
			{
				if( info.Position != position || dest.Contains( info ) ) continue;

				info.PosIndex = dest.Count;
				dest.Add( info );
				if( func != null ) func( info );
			}
			return before;
		}

		/// <summary>
		/// Removes the cards that have left the position and renumbers the rest. Returns the
		/// number of cards left.
		/// </summary>
		public int TrimList( List<CardInfo> list, CardInfo.POSITION position )
		{
			list.RemoveAll( info => info == null || info.Position != position );
			Renumber( list );
			return list.Count;
		}

		// 追加して、リストのカードを並べ直す
		public int AppendListAndMove( List<CardInfo> list, CardInfo info )
		{
			int before = AppendList( list, info );
			Renumber( list );
			SetMove( list );
			return before;
		}

		public int TrimListAndMove( List<CardInfo> list, CardInfo.POSITION position )
		{
			int count = TrimList( list, position );
			SetMove( list );
			return count;
		}

		// ゾーンのカードを並べ直す
		public void RefreshPosition( CardInfo.POSITION position )
		{
			List<CardInfo> list = GetZoneList( position );
			if( list == null ) return;

			Renumber( list );
			SetMove( list );
		}

		/// <summary>
		/// Puts select_card in the place of target_card (its zone, slot and index). select_card's
		/// old list keeps it until trimmed; target_card is left in no list.
		/// </summary>
		public void ChangeList( CardInfo target_card, CardInfo select_card )
		{
			List<CardInfo> list = GetZoneList( target_card.Position );
			if( list != null )
			{
				list.Remove( select_card );
				int index = list.IndexOf( target_card );
				if( index >= 0 )
				{
					list[index] = select_card;
				}
			}
			select_card.Position = target_card.Position;
			select_card.PosIndex = target_card.PosIndex;
			select_card.PosNum = target_card.PosNum;
		}

		// アップグレードの元カードを下に置く
		public void ToMoveUpgradePosition( CardInfo info )
		{
			info.Position = CardInfo.POSITION.UPGRADE;
			info.SetState( CardInfo.STATE.MOVE, true );
		}

		/// <summary>
		/// Breaks the card: it leaves its zone for the drop zone.
		/// </summary>
		public void ToMoveCardBreak( CardInfo info )
		{
			if( info == null ) return;

			List<CardInfo> list = GetZoneList( info.Position );
			if( list != null && list != DropCard && list.Remove( info ) )
			{
				Renumber( list );
			}

			info.Position = CardInfo.POSITION.DROP;
			info.SetState( CardInfo.STATE.REST, false );
			info.SetState( CardInfo.STATE.CONTROL, false );
			info.SetState( CardInfo.STATE.MOVE, true );
			if( !DropCard.Contains( info ) )
			{
				DropCard.Add( info );
			}
			Renumber( DropCard );
		}

		//--------------------------------------------

		private List<CardInfo> GetZoneList( CardInfo.POSITION position )
		{
			switch( position )
			{
			case CardInfo.POSITION.HAND:		return HandCard;
			case CardInfo.POSITION.CHARACTER:	return CharacterCard;
			case CardInfo.POSITION.ENERGY:		return EnergyCard;
			case CardInfo.POSITION.LIFE:		return LifeCard;
			case CardInfo.POSITION.DROP:		return DropCard;
			case CardInfo.POSITION.BULLET:
			case CardInfo.POSITION.BULLET_SET:	return BulletCard;
			}
			return null;
		}

		private CardInfo.POSITION GetZonePosition( List<CardInfo> list )
		{
			if( list == HandCard )		return CardInfo.POSITION.HAND;
			if( list == CharacterCard )	return CardInfo.POSITION.CHARACTER;
			if( list == EnergyCard )	return CardInfo.POSITION.ENERGY;
			if( list == LifeCard )		return CardInfo.POSITION.LIFE;
			if( list == DropCard )		return CardInfo.POSITION.DROP;
			return CardInfo.POSITION.NONE;
		}

		private static void Renumber( List<CardInfo> list )
		{
			for( int i = 0; i < list.Count; ++i )
			{
				list[i].PosIndex = i;
				list[i].PosNum = list.Count;
			}
		}

		private static void SetMove( List<CardInfo> list )
		{
			foreach( CardInfo info in list )
			{
				info.SetState( CardInfo.STATE.MOVE, true );
			}
		}
	}
}
