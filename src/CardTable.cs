/*
 * Answers questions about the card master and its side tables. Card lookup by id goes through a
 * dictionary that is rebuilt whenever ParameterM_card.Get returns a different array; the other
 * lookups search their table linearly on every call. Text getters give an empty string when the
 * row is missing. The name tests split a joined name on the separator and look for a whole
 * segment. The Create builders turn the feature and character masters into name-keyed dictionaries
 * and id-to-parts dictionaries, and the latter need the former.
 */
using System.Collections.Generic;

/// <summary>
/// Lookups over the card master (ParameterM_card) and the tables it points into: characters,
/// features, ages, colours and rarities. A card that stands for several characters or features
/// names them in one M_char / M_feature row, joined with NAME_SEPARATOR ("孫悟空/ベジータ").
/// </summary>
public static class CardTable
{
	/// <summary>
	/// This is the default separator for the name tests and the only one Split uses, so changing it
	/// changes how every joined name in the masters is read.
	/// </summary>
	public const string NAME_SEPARATOR = "/";

	/// <summary>
	/// The IsFeature helpers compare these against the string passed in, segment by segment, so
	/// each must equal a whole segment exactly.
	/// </summary>
	const string FEATURE_KAMI			= "神";
	const string FEATURE_SAIYAJIN		= "サイヤ人";
	const string FEATURE_OOZARU			= "大猿";
	const string FEATURE_FURIZA_GUN		= "フリーザ軍";
	const string FEATURE_FURIZA			= "フリーザ一族";
	const string FEATURE_JINZOUNINGEN	= "人造人間";
	const string FEATURE_GINYU			= "ギニュー特戦隊";
	const string FEATURE_BO_JACK		= "ボージャック一味";
	const string FEATURE_MOGINA			= "モギナ";
	const string FEATURE_COOLER_ARMORED	= "クウラ機甲戦隊";
	const string FEATURE_COOPERATION	= "共闘";
	const string FEATURE_ALIEN			= "異星人";

	/// <summary>
	/// Cache for Get(card_id): s_Cards remembers the array s_CardDic was built from, and a
	/// reference comparison with the current master detects a reload.
	/// </summary>
	static M_card[] s_Cards;
	static Dictionary<string, M_card> s_CardDic;

	public static M_card[] Get()
	{
		return ParameterM_card.Get();
	}

	/// <summary>
	/// The card with this id, or null.
	/// </summary>
	public static M_card Get( string card_id )
	{
		M_card[] cards = ParameterM_card.Get();
		// On the first call s_Cards is null, so the dictionary is built; after that it is rebuilt
		// only when the master hands back another array instance.
		if( cards != s_Cards )
		{
			// 読み直されたマスタで引き直す
			s_CardDic = new Dictionary<string, M_card>();
			foreach( M_card card in cards )
			{
				// Rows with a null id are skipped, and for a repeated id the first row wins, the
				// same row Array.Find would pick.
				if( card.id != null && !s_CardDic.ContainsKey( card.id ) ) s_CardDic.Add( card.id, card );
			}
			s_Cards = cards;
		}
		M_card ret;
		// The null check avoids the exception Dictionary raises for a null key, so a null id
		// simply gives null.
		if( card_id != null && s_CardDic.TryGetValue( card_id, out ret ) ) return ret;
		return null;
	}

	/// <summary>
	/// The card printed with this dictionary (図鑑) number, or null.
	/// </summary>
	public static M_card GetDictionaryDB( string dictionary_number )
	{
		// Unlike Get(card_id), this scans the whole master on each call and returns the first row
		// with an equal number.
		return System.Array.Find( Get(), card => card.dictionary_number == dictionary_number );
	}

	/// <summary>
	/// Battle and extra cards go into the deck; leaders (card_type_id "1") don't.
	/// </summary>
	public static bool IsDeckCard( M_card card )
	{
		// This is a plain text comparison: only "2" and "3" count, so "1", null or any other value
		// gives false.
		return card != null && ( card.card_type_id == "2" || card.card_type_id == "3" );
	}

	public static M_char GetChar( string char_id )
	{
		return System.Array.Find( ParameterM_char.Get(), row => row.id == char_id );
	}

	public static M_feature GetFeature( string feature_id )
	{
		return System.Array.Find( ParameterM_feature.Get(), row => row.id == feature_id );
	}

	public static string GetCharText( string char_id )
	{
		M_char row = GetChar( char_id );
		return row != null ? StringTable.Instance.GetText( row.name_text_id ) : string.Empty;
	}

	public static string GetFeatureText( string feature_id )
	{
		M_feature row = GetFeature( feature_id );
		return row != null ? StringTable.Instance.GetText( row.name_text_id ) : string.Empty;
	}

	public static string GetAgeText( string age_id )
	{
		M_age row = System.Array.Find( ParameterM_age.Get(), r => r.id == age_id );
		return row != null ? StringTable.Instance.GetText( row.name_text_id ) : string.Empty;
	}

	public static string GetColorText( string color_id )
	{
		M_color row = System.Array.Find( ParameterM_color.Get(), r => r.id == color_id );
		return row != null ? StringTable.Instance.GetText( row.name_text_id ) : string.Empty;
	}

	public static string GetRarityText( string rarity_id )
	{
		M_rarity row = System.Array.Find( ParameterM_rarity.Get(), r => r.id == rarity_id );
		return row != null ? StringTable.Instance.GetText( row.name_text_id ) : string.Empty;
	}

	//================================================================
	// 名前による判定
	//================================================================
	/// <summary>
	/// True when one of the names joined in chara_id (by separator, NAME_SEPARATOR when null) is
	/// target.
	/// </summary>
	public static bool IsContainChar( string chara_id, string target, string separator = null )
	{
		return IsContainName( chara_id, target, separator );
	}

	public static bool IsContainCharList( string chara_id, List<string> targets )
	{
		return targets != null && targets.Exists( target => IsContainName( chara_id, target, null ) );
	}

	public static bool IsContainFeature( string feature_id, string target, string separator = null )
	{
		return IsContainName( feature_id, target, separator );
	}

	public static bool IsContainFeatureList( string feature_id, List<string> targets )
	{
		return targets != null && targets.Exists( target => IsContainName( feature_id, target, null ) );
	}

	static bool IsContainName( string names, string target, string separator )
	{
		// A null or empty side gives false before Split runs, so an empty target can never match
		// an empty segment.
		if( string.IsNullOrEmpty( names ) || string.IsNullOrEmpty( target ) ) return false;
		// Example: names "A/B" with target "B" splits into ["A", "B"] and returns true; target
		// "A/B" or a partial name gives false, because only whole segments are compared.
		return System.Array.IndexOf( names.Split( new string[] { separator ?? NAME_SEPARATOR }, System.StringSplitOptions.None ), target ) >= 0;
	}

	public static bool IsFeatureKami( string feature_id )				{ return IsContainFeature( feature_id, FEATURE_KAMI ); }
	public static bool IsFeatureSaiyajin( string feature_id )			{ return IsContainFeature( feature_id, FEATURE_SAIYAJIN ); }
	public static bool IsFeatureOozaru( string feature_id )				{ return IsContainFeature( feature_id, FEATURE_OOZARU ); }
	public static bool IsFeatureFurizaGun( string feature_id )			{ return IsContainFeature( feature_id, FEATURE_FURIZA_GUN ); }
	public static bool IsFeatureFuriza( string feature_id )				{ return IsContainFeature( feature_id, FEATURE_FURIZA ); }
	public static bool IsFeatureJinzouningen( string feature_id )		{ return IsContainFeature( feature_id, FEATURE_JINZOUNINGEN ); }
	public static bool IsFeatureGinyu( string feature_id )				{ return IsContainFeature( feature_id, FEATURE_GINYU ); }
	public static bool IsFeatureBo_Jack( string feature_id )			{ return IsContainFeature( feature_id, FEATURE_BO_JACK ); }
	public static bool IsFeatureMogina( string feature_id )				{ return IsContainFeature( feature_id, FEATURE_MOGINA ); }
	public static bool IsFeatureCoolerArmored( string feature_id )		{ return IsContainFeature( feature_id, FEATURE_COOLER_ARMORED ); }
	public static bool IsFeatureCooperation( string feature_id )		{ return IsContainFeature( feature_id, FEATURE_COOPERATION ); }
	public static bool IsFeatureAlien( string feature_id )				{ return IsContainFeature( feature_id, FEATURE_ALIEN ); }

	//================================================================
	// 検索用の辞書
	//================================================================
	/// <summary>
	/// Every feature row by its name.
	/// </summary>
	public static Dictionary<string, M_feature> CreateFeatureDicNameFeature()
	{
		// Keyed by the raw name; rows without a name are left out, and a repeated name keeps its
		// first row.
		var ret = new Dictionary<string, M_feature>();
		foreach( M_feature row in ParameterM_feature.Get() )
		{
			if( row.name != null && !ret.ContainsKey( row.name ) ) ret.Add( row.name, row );
		}
		return ret;
	}

	/// <summary>
	/// Every feature id with the single features its name joins (a plain feature gives itself).
	/// name_dic is CreateFeatureDicNameFeature's result; null builds it here.
	/// </summary>
	public static Dictionary<string, List<M_feature>> CreateFeatureDicIdSplitedFeatrue( Dictionary<string, M_feature> name_dic )
	{
		if( name_dic == null ) name_dic = CreateFeatureDicNameFeature();
		var ret = new Dictionary<string, List<M_feature>>();
		foreach( M_feature row in ParameterM_feature.Get() )
		{
			// Rows without an id are skipped, and a repeated id keeps the first row's parts.
			if( row.id == null || ret.ContainsKey( row.id ) ) continue;
			ret.Add( row.id, Split( row, row.name, name_dic ) );
		}
		return ret;
	}

	public static Dictionary<string, M_char> CreateCharDicNameChar()
	{
		var ret = new Dictionary<string, M_char>();
		foreach( M_char row in ParameterM_char.Get() )
		{
			if( row.name != null && !ret.ContainsKey( row.name ) ) ret.Add( row.name, row );
		}
		return ret;
	}

	public static Dictionary<string, List<M_char>> CreateCharDicIdSplitedChar( Dictionary<string, M_char> name_dic )
	{
		if( name_dic == null ) name_dic = CreateCharDicNameChar();
		var ret = new Dictionary<string, List<M_char>>();
		foreach( M_char row in ParameterM_char.Get() )
		{
			if( row.id == null || ret.ContainsKey( row.id ) ) continue;
			ret.Add( row.id, Split( row, row.name, name_dic ) );
		}
		return ret;
	}

	// 連名をそれぞれの行に分ける(名前の無い部分は飛ばす)
	static List<T> Split<T>( T row, string name, Dictionary<string, T> name_dic )
	{
		var ret = new List<T>();
		// A name without the separator, or a null name, maps to its own row alone, whether or not
		// name_dic holds it.
		if( name == null || !name.Contains( NAME_SEPARATOR ) )
		{
			ret.Add( row );
			return ret;
		}
		// RemoveEmptyEntries drops blank parts, so "A//B" reads as "A/B". Example: "A/B" with rows
		// named A and B gives [rowA, rowB], not the joined row. A part with no row of that name is
		// dropped, a repeated part is listed once, and if no part is found the list stays empty.
		foreach( string part in name.Split( new string[] { NAME_SEPARATOR }, System.StringSplitOptions.RemoveEmptyEntries ) )
		{
			T found;
			if( name_dic.TryGetValue( part, out found ) && !ret.Contains( found ) ) ret.Add( found );
		}
		return ret;
	}
}
