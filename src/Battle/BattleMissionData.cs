/*
 * Loads one mission's scoring tables from an XML text asset under Resources and answers lookups on
 * them for battle code. Load is a coroutine. It clears all lists and flags, loads the asset, then
 * parses the CommonScore, GuardTypeData, AI_CardScore and PLAYER_CardScore sections in that order.
 * Each branch of Load that ends with yield break sets IsLoadFinish, and IsLoadError marks the
 * failing ones, so callers poll IsLoadFinish before reading. The Get methods scan the lists in
 * file order and log and return null when nothing matches.
 */
using System.Collections;
using System.Globalization;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// One CommonScore row. Its key, life, comes from the row's param attribute and is matched by
	/// GetCommonScore; every other field comes from a child element and stays 0 when that element
	/// is absent.
	/// </summary>
	public class CommonScoreData
	{
		public int life;
		public float life_score;
		public float energy_num_score;
		public float hand_num_score;
		public float battle_num_score;
		public float battle_power_score;
		public float bullet_power_score;
		public float break_score;
		/// <summary>
		/// The two defense_target fields are parsed as integers, so a value such as 1.5 in the file
		/// makes int.Parse throw.
		/// </summary>
		public int defense_target_life;
		public int defense_target_strike;
	}
	
	/// <summary>
	/// One GuardTypeData row. Lookups use its position in the list rather than guard_type, so
	/// guard_type is only carried along.
	/// </summary>
	public class GuardTypeData
	{
		public int guard_type;
		public int need_hand_num;
		public int need_energy_num;
		public int max_lack_power;
		public int max_cost;
	}

    /// <summary>
    /// Shared by both card score tables. sys_id comes from the row's id attribute and is the key
    /// GetAICardScore and GetPlayerCardScore compare with ==, which is ordinal and case sensitive.
    /// </summary>
    public class CardScoreData
    {
        public string sys_id;
		public int num;
    }

    public class AICardScoreData : CardScoreData
    {
        /// <summary>
        /// Slot 0 is filled from main_evaluation_score0 and slot 1 from main_evaluation_score1;
        /// GetCardScoreIndex returns 0 or 1, the same range as these indices.
        /// </summary>
        public float[] main_evaluation_score = new float[2];
        /// <summary>
        /// Text A, B or C maps to the matching enum value and any other text maps to NONE; with no
        /// redraw_type element the field keeps the enum's default.
        /// </summary>
        public REDRAW_TYPE redraw_type;
        public float battle_reference_score;
        public float energy_score;
        public float bullet_score;
        public int view_id;
	}
	
	public class PlayerCardScoreData : CardScoreData
	{
		public float reference_score;
	}

	public class MissionData
	{
		/// <summary>
		/// These lists are public and filled only by Load. Because Load calls Clear first, loading
		/// a second file replaces the tables instead of appending to them.
		/// </summary>
		public List<CommonScoreData> CommonScoreDataList = new List<CommonScoreData>();
		public List<GuardTypeData> GuardTypeDataList = new List<GuardTypeData>();
		public List<AICardScoreData> AI_CardScoreDataList = new List<AICardScoreData>();
        public List<PlayerCardScoreData> Player_CardScoreDataList = new List<PlayerCardScoreData>();

		public bool IsLoadFinish { get; private set; }
		public bool IsLoadError { get; private set; }
		
		private TextAsset m_XmlFile;


		public MissionData()
		{
			IsLoadFinish = false;
			IsLoadError = false;
		}
		
		/// <summary>
		/// After Clear both flags are false, and every lookup logs and returns null until Load runs
		/// again.
		/// </summary>
		public void Clear()
		{
			CommonScoreDataList.Clear();
			GuardTypeDataList.Clear();
			AI_CardScoreDataList.Clear();
            Player_CardScoreDataList.Clear();
			IsLoadFinish = false;
			IsLoadError = false;
			m_XmlFile = null;
		}
		
		/// <summary>
		/// Must be driven as a coroutine, for example by StartCoroutine. On success IsLoadFinish
		/// turns true no earlier than the coroutine's second step, because of the yield after the
		/// text is parsed.
		/// </summary>
		public IEnumerator Load( string filename )
		{
            Clear();
			string filePath = StringTable.Instance.GetBuiltInFilePath( "mission/" + filename );
			m_XmlFile = Resources.Load<TextAsset>( filePath );
			if( m_XmlFile == null )
			{
				IsLoadError = true;
			}
			
			// Resources.Load is synchronous, so a missing file stays null and sets IsLoadError
			// above, which ends this loop at once.
			while( IsLoadError == false && m_XmlFile == null )
			{
				yield return null;
			}
			
			// The missing-file path also sets IsLoadFinish, so code waiting on that flag stops
			// waiting and must check IsLoadError.
			if(IsLoadError == true)
			{
				Debug.LogError( "AssetBundleManager LoadError MissionData" + filename + "File" );
				IsLoadFinish = true;
				yield break;
			}
			
			XmlDocument xdoc = new XmlDocument();
            // A null XmlResolver keeps the document from fetching any external DTD or entity the
            // text refers to.
            xdoc.XmlResolver = null;
            xdoc.LoadXml( m_XmlFile.text.ToString() );
            yield return null;

            // Sections are parsed in a fixed order and a failure stops the load. Tables filled
            // before the failing section keep their rows, and the later ones stay empty.
            if( !MissionCommonScoreTagParser( ref xdoc ) )
            {
                Debug.LogError( "InValid MissionData" + filename + "File" );
                IsLoadError = true;
                IsLoadFinish = true;
                yield break;
            }

            if( !MissionGuardTypeTagParser( ref xdoc ) )
            {
                Debug.LogError( "InValid MissionData" + filename + "File" );
                IsLoadError = true;
                IsLoadFinish = true;
                yield break;
            }


            // Only the first AI_CardScore element is read, and a second element with that name is
            // ignored; the same holds for PLAYER_CardScore below.
            if( !MissionAICardScoreTagParser( xdoc.GetElementsByTagName( "AI_CardScore" )[0].ChildNodes, ref AI_CardScoreDataList ) ) 
            {
                Debug.LogError( "InValid MissionData" + filename + "File" );
                IsLoadError = true;
                IsLoadFinish = true;
                yield break;
            }

			if( !MissionPlayerCardScoreTagParser( xdoc.GetElementsByTagName( "PLAYER_CardScore" )[0].ChildNodes, ref Player_CardScoreDataList ) )
			{
				Debug.LogError( "InValid MissionData" + filename + "File" );
				IsLoadError = true;
				IsLoadFinish = true;
				yield break;
			}

			IsLoadFinish = true;
			yield break;
		}


        //********** Score取得 **********

		public CommonScoreData GetCommonScore( int life )
		{
			// Linear scan in file order, so if two rows share a life value the earlier row is
			// returned and callers must check for null.
			for( int i = 0; i < CommonScoreDataList.Count; i++ )
			{
                if( CommonScoreDataList[i].life == life ) 
                {
					return CommonScoreDataList[i];
				}
			}
			
			Debug.LogError( "NotFound CommonScoreDataList life=" + life );
			return null;
		}

		/// <summary>
		/// Indexes by list position, which follows row order in the file, not by guard_type. With
		/// three rows, type 2 gives the third row, and type 3 logs and returns null. Only the upper
		/// bound is checked, so a negative type reaches the list indexer, which throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public GuardTypeData GetGuardTypeData( int type )
		{
			if( type < GuardTypeDataList.Count )
			{
				return GuardTypeDataList[type];
			}
			else 
            {
				Debug.LogError( "NotFound GuardTypeDataList type=" + type );
				return null;
			}
		}

        public AICardScoreData GetAICardScore( string sys_id )
		{
            // The first row in file order whose id equals sys_id wins; a later row with the same
            // id is never returned.
            for( int i = 0; i < AI_CardScoreDataList.Count; i++ )
            {
                if( AI_CardScoreDataList[i].sys_id == sys_id )
                {
                    return AI_CardScoreDataList[i];
                }
            }

            Debug.LogError( "NotFound AI_CardScoreDataList SYSID=" + sys_id );
            return null;
        }

        public PlayerCardScoreData GetPlayerCardScore( string sys_id )
        {
            // Same first-match rule as GetAICardScore, applied to the player table.
            for( int i = 0; i < Player_CardScoreDataList.Count; i++ )
            {
                if( Player_CardScoreDataList[i].sys_id == sys_id )
                {
                    return Player_CardScoreDataList[i];
                }
            }

            Debug.LogError( "NotFound Player_CardScoreDataList SYSID=" + sys_id );
            return null;
        }

        /// <summary>
        /// Reads IsEvolution on the hero's card; HeroCard's override tests the EVOLUTION state of
        /// its base CardInfo, not of the evolved one.
        /// </summary>
        public int GetCardScoreIndex( Player player )
        {
            // 0 = 通常カードのスコアが適用必要、１=進化後カードのスコアが適用必要
            return player.HeroCard.Card.IsEvolution() ? 1 : 0;
        }


        #region XML Parsing

        /// <summary>
        /// Walks the children of the first CommonScore element and skips non-element nodes such as
        /// whitespace and comments. Each row element must have a param attribute, and child
        /// elements with unknown names are ignored.
        /// </summary>
        private bool MissionCommonScoreTagParser( ref XmlDocument xdoc )
		{
			XmlNodeList nodeList = xdoc.GetElementsByTagName( "CommonScore" )[0].ChildNodes;

			for( int i = 0; i < nodeList.Count; i++ )
			{
				if( nodeList[i].NodeType != XmlNodeType.Element )
				{
					continue;
				}
				CommonScoreData data = new CommonScoreData();
				// The score values below are parsed with the invariant culture, so the file uses a
				// point as decimal separator whatever the device locale.
				data.life = int.Parse( nodeList[i].Attributes["param"].Value );
				
				foreach( XmlNode node in nodeList[i].ChildNodes )
				{
					switch( node.Name )
					{
					case "life_score": data.life_score = float.Parse( node.InnerText, CultureInfo.InvariantCulture ); break;
					case "energy_num_score": data.energy_num_score = float.Parse( node.InnerText, CultureInfo.InvariantCulture ); break;
					case "hand_num_score": data.hand_num_score = float.Parse( node.InnerText, CultureInfo.InvariantCulture ); break;
					case "battle_num_score": data.battle_num_score = float.Parse( node.InnerText, CultureInfo.InvariantCulture ); break;
					case "battle_power_score": data.battle_power_score = float.Parse( node.InnerText, CultureInfo.InvariantCulture ); break;
					case "bullet_power_score": data.bullet_power_score = float.Parse( node.InnerText, CultureInfo.InvariantCulture ); break;
					case "break_score": data.break_score = float.Parse( node.InnerText, CultureInfo.InvariantCulture ); break;
					case "defense_target_life": data.defense_target_life = int.Parse( node.InnerText, CultureInfo.InvariantCulture ); break;
					case "defense_target_strike": data.defense_target_strike = int.Parse( node.InnerText, CultureInfo.InvariantCulture ); break;
					default: break;
					}
				}
				
				CommonScoreDataList.Add( data );
			}
			
			return true;
		}
		
		private bool MissionGuardTypeTagParser( ref XmlDocument xdoc )
		{
			// Uses the same row layout as CommonScore. Rows must appear in guard type order, for
			// example params 0, 1, 2 in that sequence, so that GetGuardTypeData, which indexes by
			// position, returns the row whose param equals the requested type.
			XmlNodeList nodeList = xdoc.GetElementsByTagName( "GuardTypeData" )[0].ChildNodes;
			for( int i = 0; i < nodeList.Count; i++ )
			{
				if( nodeList[i].NodeType != XmlNodeType.Element )
				{
					continue;
				}
				GuardTypeData data = new GuardTypeData();
				data.guard_type = int.Parse( nodeList[i].Attributes["param"].Value );
				foreach( XmlNode node in nodeList[i].ChildNodes )
				{
					switch( node.Name )
					{
					// These integers are parsed with the current culture, unlike the score fields
					// elsewhere in this file.
					case "need_hand_num": data.need_hand_num = int.Parse( node.InnerText ); break;
					case "need_energy_num": data.need_energy_num = int.Parse( node.InnerText ); break;
					case "max_lack_power": data.max_lack_power = int.Parse( node.InnerText ); break;
					case "max_cost": data.max_cost = int.Parse( node.InnerText ); break;
					default: break;
					}
				}
				
				GuardTypeDataList.Add( data ); 
			}
			
			return true;
		}

		/// <summary>
		/// Receives the children of the first AI_CardScore element from Load. Each element row must
		/// carry an id attribute and is appended to the list in file order, duplicates included.
		/// </summary>
		private bool MissionAICardScoreTagParser( XmlNodeList nodeList, ref List<AICardScoreData> list )
		{
			for( int i = 0; i < nodeList.Count; i++ )
			{
                if( nodeList[i].NodeType != XmlNodeType.Element )
                {
                    continue;
                }
                AICardScoreData data = new AICardScoreData();
                data.sys_id = nodeList[i].Attributes[ "id" ].Value;

				foreach( XmlNode node in nodeList[i].ChildNodes )
				{
					switch( node.Name )
					{
                    case "num": data.num = int.Parse( node.InnerText ); break;
                    case "redraw_type":
                        // The match is case sensitive, so a lower-case a gives NONE.
                        switch( node.InnerText )
                        {
                            case "A" : data.redraw_type = REDRAW_TYPE.A; break;
                            case "B" : data.redraw_type = REDRAW_TYPE.B; break;
                            case "C" : data.redraw_type = REDRAW_TYPE.C; break;
                            default  : data.redraw_type = REDRAW_TYPE.NONE; break;
                        }
                        break;
                    case "main_evaluation_score0": data.main_evaluation_score[0] = float.Parse( node.InnerText, CultureInfo.InvariantCulture ); break;
                    case "main_evaluation_score1": data.main_evaluation_score[1] = float.Parse( node.InnerText, CultureInfo.InvariantCulture ); break;
                    case "battle_reference_score": data.battle_reference_score = float.Parse( node.InnerText, CultureInfo.InvariantCulture ); break;
                    case "energy_score": data.energy_score = float.Parse( node.InnerText, CultureInfo.InvariantCulture ); break;
                    case "bullet_score": data.bullet_score = float.Parse( node.InnerText, CultureInfo.InvariantCulture ); break;
                    case "view_id": data.view_id = int.Parse( node.InnerText ); break;
					default: break;
					}
				}
				
                list.Add( data );
			} 
			
			return true;
		}
		
		/// <summary>
		/// Same shape as the AI parser, but only num and reference_score are read; other child
		/// elements are skipped.
		/// </summary>
		private bool MissionPlayerCardScoreTagParser( XmlNodeList nodeList, ref List<PlayerCardScoreData> list )
		{
			for( int i = 0; i < nodeList.Count; i++ )
			{
                if( nodeList[i].NodeType != XmlNodeType.Element )
                {
                    continue;
                }
                PlayerCardScoreData data = new PlayerCardScoreData();
                data.sys_id = nodeList[i].Attributes[ "id" ].Value;

                foreach( XmlNode node in nodeList[i].ChildNodes )
                {
                    switch( node.Name )
                    {
                    case "num": data.num = int.Parse( node.InnerText ); break;
                    case "reference_score": data.reference_score = float.Parse( node.InnerText, CultureInfo.InvariantCulture ); break;
                    default: break;
                    }
                }

                list.Add( data );
			} 
			
			return true;
		}

        #endregion XML Parsing
	}
}
