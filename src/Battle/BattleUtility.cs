using System;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// Energy cost rules. A cost (CardInfo.CostInfo) holds per colour ("1" red, "2" blue, "3"
	/// green, "4" yellow) how many energy cards of that colour must be among those paid, and in
	/// "0" the rest: on a card's own cost "0" is the whole number of cards (colours included), on a
	/// cost built by a skill ("add free") it is the number paid on top of the colours. An energy
	/// card can pay only while it is selectable (IsSelectableEnergy); a card of colour "5" counts as
	/// red or green.
	/// </summary>
	public static class BattleUtility
	{
		private static readonly string[] COLOR_IDS = { "1", "2", "3", "4" };
		private const string MULTI_COLOR = "5";

		/// <summary>
		/// The number of energy cards the cost asks for.
		/// </summary>
		public static int GetNeedNum( CardInfo.CostInfo cost, bool is_add_free )
		{
			if( is_add_free ) return cost.TotalCost;
			return Math.Max( cost.FreeCost, cost.ColorCost );
		}

		/// <summary>
		/// Whether a selection, allocated to colours as far as each colour is short and the rest to
		/// "0", pays a card's cost.
		/// </summary>
		public static bool IsOKSelectCost( CardInfo.CostInfo need_cost, CardInfo.CostInfo select_cost )
		{
			return IsColorFilled( need_cost, select_cost ) &&
				select_cost.TotalCost >= GetNeedNum( need_cost, false );
		}

		/// <summary>
		/// Upgrade costs are set by the skill, so "0" is paid on top of the colours.
		/// </summary>
		public static bool IsUpgradeOKSelectCost( CardInfo.CostInfo need_cost, CardInfo.CostInfo select_cost )
		{
			return IsColorFilled( need_cost, select_cost ) &&
				select_cost.TotalCost >= GetNeedNum( need_cost, true );
		}

		/// <summary>
		/// Whether the selectable cards of energy_list can pay the cost.
		/// </summary>
		public static bool IsExistPayCost( List<CardInfo> energy_list, CardInfo.CostInfo cost, bool is_add_free )
		{
			return SelectPayCost( energy_list, cost, is_add_free ) != null;
		}

		/// <summary>
		/// Counts the selectable red ("1") and green ("3") energy cards: *_color counts the cards of
		/// that very colour, *_num adds the cards of colour "5" that can stand in for it.
		/// </summary>
		public static void GetSelectableEnergyColorNum( List<CardInfo> energy_list, out int red_color, out int red_num, out int green_color, out int green_num )
		{
			red_color = 0;
			green_color = 0;
			int multi = 0;
			foreach( CardInfo info in energy_list )
			{
				if( info == null || !info.IsSelectableEnergy() ) continue;
				switch( info.Color )
				{
				case "1":			red_color++;	break;
				case "3":			green_color++;	break;
				case MULTI_COLOR:	multi++;		break;
				}
			}
			red_num = red_color + multi;
			green_num = green_color + multi;
		}

		/// <summary>
		/// Picks the energy cards that pay the cost: for each colour the cards of that colour
		/// first, then cards of colour "5" for a red or green shortfall, then any other selectable
		/// cards up to the number asked for, in list order. Returns their indexes in energy_list,
		/// or null when the cost can't be paid.
		/// </summary>
		public static List<int> SelectPayCost( List<CardInfo> energy_list, CardInfo.CostInfo cost, bool is_add_free )
		{
			List<int> select = new List<int>();
			if( energy_list == null || cost == null ) return null;

			bool[] used = new bool[energy_list.Count];

			foreach( string color in COLOR_IDS )
			{
				int need = cost.Get( color );
				need -= TakeCards( energy_list, used, select, color, need );
				// 赤と緑は多色カードで代用できる
				if( need > 0 && ( color == "1" || color == "3" ) )
				{
					need -= TakeCards( energy_list, used, select, MULTI_COLOR, need );
				}
				if( need > 0 ) return null;
			}

			int rest = GetNeedNum( cost, is_add_free ) - select.Count;
			rest -= TakeCards( energy_list, used, select, null, rest );
			if( rest > 0 ) return null;

			return select;
		}

		private static bool IsColorFilled( CardInfo.CostInfo need_cost, CardInfo.CostInfo select_cost )
		{
			foreach( string color in COLOR_IDS )
			{
				if( select_cost.Get( color ) < need_cost.Get( color ) ) return false;
			}
			return true;
		}

		// color が null なら色を問わない
		private static int TakeCards( List<CardInfo> energy_list, bool[] used, List<int> select, string color, int num )
		{
			int taken = 0;
			for( int i = 0; i < energy_list.Count && taken < num; ++i )
			{
				CardInfo info = energy_list[i];
				if( used[i] || info == null || !info.IsSelectableEnergy() ) continue;
				if( color != null && info.Color != color ) continue;

				used[i] = true;
				select.Add( i );
				taken++;
			}
			return taken;
		}
	}
}
