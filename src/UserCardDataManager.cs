/*
 * Keeps a static list of card entries and stores it across FILE_NUM block files plus an info file
 * that records the card count. ParseJson rebuilds the list from a server JSON array and rewrites
 * every block through AllSave. Save writes only the blocks the current count needs. Load reads the
 * info file first, then reads blocks in order until that count is covered. Each block is an array
 * of fixed-width slots pre-filled with '/', and a slot whose card_id still starts with '/' ends
 * that block when it is read back.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using LitJson;

internal class UserCardDataManager: ParamSaveLoad
{
	/// <summary>
	/// Save-file header. card_num is the number of cards written across all block files, and Load
	/// uses it to decide how many blocks to read.
	/// </summary>
	public class T_card_binder_data_info_save
	{
		public int					card_num = 0;
	}

	/// <summary>
	/// One fixed-width slot of a block file. Every char array starts filled with '/', so a slot
	/// that never received data keeps '/' at card_id[0]. GetLoadData treats that as the end of a
	/// block.
	/// </summary>
	public class T_card_binder_data_save
	{
		public char[]				user_has_card_id = Enumerable.Repeat('/', 7).ToArray();
		public char[]				card_id = Enumerable.Repeat('/', 5).ToArray();
		public char[]				is_serial_code = Enumerable.Repeat('/', 16).ToArray();
		public bool					is_rental = false;
		public int 					start_at = 0;
		public int 					end_at = 0;
		
		public T_card_binder_data_save()
		{
			
		}
		
		/// <summary>
		/// Copies the card's string fields into the fixed arrays through UtilityFunc and its value
		/// fields directly; GetData turns the arrays back into strings.
		/// </summary>
		public void SetData( T_card_binder_data data )
		{
			UtilityFunc.CharArrayToCharArray( ref user_has_card_id, data.user_has_card_id.ToCharArray() );
			UtilityFunc.CharArrayToCharArray( ref card_id, data.card_id.ToCharArray() );
			UtilityFunc.CharArrayToCharArray( ref is_serial_code, data.is_serial_code.ToCharArray() );
			is_rental = data.is_rental;
			start_at = data.start_at;
			end_at = data.end_at;
		}
		
		public T_card_binder_data GetData()
		{
			return new T_card_binder_data()
			{
				user_has_card_id = UtilityFunc.CharArrayToString( user_has_card_id ),
				card_id = UtilityFunc.CharArrayToString( card_id ),
				is_serial_code = UtilityFunc.CharArrayToString( is_serial_code ),
				is_rental = is_rental,
				start_at = start_at,
				end_at = end_at,
			};
		}
	}


    /// <summary>
    /// Number of block files, named FILE_NAME plus "_0", "_1" and so on; each holds
    /// GameDefine.CARD_HAS_BLOCK_MAX slots.
    /// </summary>
    private static int								FILE_NUM						= GameDefine.CARD_BLOCK_NUM;
	private static readonly string					INFO_FILE_NAME					= "CardBinderDataInfo";
	private static readonly string					FILE_NAME						= "CardBinderData";

	
	
	
	private static T_card_binder_data_info_save		info							= null;
	/// <summary>
	/// The in-memory list that every getter reads. ParseJson, Save and AllSave replace it with the
	/// list they were given, and Load clears and refills it.
	/// </summary>
	private static List<T_card_binder_data>			data							= new List<T_card_binder_data>();
	
	
	private static int 								card_unique_index;

	
	
	
	/// <summary>
	/// Returns the live list, so changes made by the caller alter the manager's state without
	/// saving it.
	/// </summary>
	public static List<T_card_binder_data>			Get()
	{
		return data;
	}
	
	
	/// <summary>
	/// Shallow copy: the list is new but the card objects are shared.
	/// </summary>
	public static List<T_card_binder_data>			GetClone()
	{
		return new List<T_card_binder_data>( data );
	}
	
	
	public static T_card_binder_data				Get( string card_id )
	{
		return data.Find( card => card.card_id == card_id );
	}
	
	public static List<T_card_binder_data>			GetList( string card_id )
	{
		return data.FindAll( card => card.card_id == card_id );
	}
	
    public static int GetNumHasCard()
    {
        return data == null ? 0 : data.Count;
    }
	
	
	
	/// <summary>
	/// Builds a fresh list from a JSON array and swaps it in before saving, so the in-memory list
	/// is replaced even when AllSave then fails and false is returned.
	/// </summary>
	public static bool								ParseJson( JsonData json )
	{
		List<T_card_binder_data>	tmp					= new List<T_card_binder_data>();
		for( int i = 0; i < json.Count; ++ i )
		{
			JsonData		data_json					= json[i];
			
			// Defaults for absent keys: "0" for both ids, empty serial and rental text, and -1 for
			// both times.
			string			user_has_card_id			= "0";
			//## 5桁 ID ##//
			string			card_id						= "0";
			string			is_serial_code				= string.Empty;
			string			is_rental					= string.Empty;
			
			int				start_at					= -1;
			int				end_at						= -1;
            
			//## JsonDataExtensionsにある”GetField” は変数がnullを参照できないのを避ける為の対応 ##//
			JsonData		tmpdata						= data_json.GetField( "user_has_card_id" );
			//## user_has_card_idが無ければ nullになる ##//
			if ( tmpdata != null ) user_has_card_id		= tmpdata.ToString();
			
			tmpdata										= data_json.GetField( "card_id" );
			if ( tmpdata != null ) card_id				= tmpdata.ToString();
			
			tmpdata										= data_json.GetField( "ic_serial_code" );
			if ( tmpdata != null ) is_serial_code		= tmpdata.ToString();
			
			tmpdata										= data_json.GetField( "is_rental" );
			if ( tmpdata != null ) is_rental			= tmpdata.ToString();
			
			tmpdata										= data_json.GetField( "start_at" );
			if ( tmpdata != null ) start_at				= (int)tmpdata;
			
			tmpdata										= data_json.GetField( "end_at" );
			if ( tmpdata != null ) end_at				= (int)tmpdata;
		
			// is_rental is true only when the field's text is exactly "true"; anything else,
			// including an absent key, gives false.
			tmp.Add( new T_card_binder_data( user_has_card_id,card_id,is_serial_code,is_rental == "true",start_at,end_at) );
		}
		
		data = tmp;

        if( !AllSave( ref data ) )
		{
			return false;
		}
		
		return true;
	}	
	
	
	
	
	
	

    /// <summary>
    /// True only when the info file and every one of the FILE_NUM block files exist.
    /// </summary>
    public static  bool IsSaveDataExist()
    {
        if ( !IsExist( INFO_FILE_NAME ) ) return false;


        for ( int i = 0; i < FILE_NUM; i++ )
        {
            if ( !IsExist( FILE_NAME + "_" + i.ToString() ) ) return false;
        }
        return true;
    }

    /// <summary>
    /// Deletes the block files first and the info file last, stopping at the first failure and
    /// leaving the remaining files in place.
    /// </summary>
    public static  bool DataDelete()
    {
        for ( int i = 0; i < FILE_NUM; i++ )
        {
            if ( !DataDelete( FILE_NAME + "_" + i.ToString() ) ) return false;
        }
        if ( !DataDelete( INFO_FILE_NAME ) ) return false;

        return true;
    }
	
	/// <summary>
	/// Needs the info file; without it nothing is cleared and false is returned.
	/// </summary>
	public static bool								Load()
	{
        info = Load<T_card_binder_data_info_save>( INFO_FILE_NAME );
        if ( info == null )
        {
            Debug.LogError( "Failded Load " + INFO_FILE_NAME );
            return false;
        }
		
		if( data == null )
		{
			data = new List<T_card_binder_data>();
		}

        // Cleared before any block is read, so a block that fails to load leaves the list holding
        // only the blocks read so far.
        data.Clear();

        // pos drops by one block size per file read, so only as many blocks as card_num needs are
        // opened. With 100 slots per block and card_num 250, pos goes 250, 150, 50, -50 and blocks
        // 0 to 2 are read. Block 0 is read even when card_num is 0.
        int pos = info.card_num;

        for ( int i = 0; i < FILE_NUM; i++ )
        {
            T_card_binder_data_save[] data_save = null;
            if ( !LoadArray<T_card_binder_data_save>( FILE_NAME + "_" + i.ToString(), ref data_save ) )
            {
                Debug.LogError( "Failded Load " + ( FILE_NAME + "_" + i.ToString() ) );
                return false;
            }
            // GetLoadData stops at the first slot still marked '/', so the empty trailing slots of
            // a block add nothing.
            List<T_card_binder_data> card_data = GetLoadData( data_save );
            data.AddRange( card_data );
             
            pos -= GameDefine.CARD_HAS_BLOCK_MAX;
            if ( pos <= 0 )
            {
                break;
            }
        }
		
		return true;
	}
	
	
	public static bool								Save()
	{
		return Save( ref data );
	}

	/// <summary>
	/// Writes the info file, then fills blocks in order and stops after the block that takes the
	/// last card, leaving later block files untouched. Load never reads those later files because
	/// it stops once card_num is covered. An empty list still writes block 0 with all slots empty.
	/// </summary>
	public static bool								Save(ref List<T_card_binder_data> _data)
	{
		if( info == null )
		{
			info = new T_card_binder_data_info_save();
		}
        info.card_num = _data.Count;

		if( !Save( INFO_FILE_NAME, info ) )
		{
			Debug.Log( "Failded Save " + INFO_FILE_NAME );
			return false;
		}

        int pos = 0;
        int num = _data.Count;

        for ( int i = 0; i < FILE_NUM; i++ )
        {
            T_card_binder_data_save[] save_data = new T_card_binder_data_save[GameDefine.CARD_HAS_BLOCK_MAX];
            for ( int j = 0; j < GameDefine.CARD_HAS_BLOCK_MAX; j++ )
            {
                save_data[j] = new T_card_binder_data_save();
            }

            int s_num = 0;
            // A block takes a full CARD_HAS_BLOCK_MAX cards while more than that remain; otherwise
            // it takes the remainder and num becomes 0. With 100 per block and 200 cards, block 0
            // takes 100 (num 100) and block 1 takes 100 (num 0), so two files are written.
            if ( ( num - GameDefine.CARD_HAS_BLOCK_MAX ) > 0 )
            {
                num -= GameDefine.CARD_HAS_BLOCK_MAX;
                s_num = GameDefine.CARD_HAS_BLOCK_MAX;
            }
            else
            {
                s_num = num;
                num = 0;
            }

            for ( int s = 0; s < s_num; s++ )
            {
                save_data[s].SetData(_data[pos++]);
            }

            if ( !Save( FILE_NAME + "_" + i.ToString(), save_data ) )
		    {
		    	Debug.Log( "Failded Save " + FILE_NAME + "_" + i.ToString() );
    			return false;
            }
            if ( num == 0 ) break;
        }

        // Reached only after every write succeeded; a failed write returns before this, after the
        // info file and earlier blocks were already rewritten.
        data = _data;

		return true;
	}

    /// <summary>
    /// Uses the same slot layout as Save, but every one of the FILE_NUM block files is rewritten.
    /// Once the cards run out, the remaining blocks are written with all slots empty.
    /// </summary>
    public static bool                              AllSave(ref List<T_card_binder_data> _data)
    {
        if ( info == null )
        {
            info = new T_card_binder_data_info_save();
        }
        info.card_num = _data.Count;

        if ( !Save( INFO_FILE_NAME, info ) )
        {
            Debug.Log( "Failded Save " + INFO_FILE_NAME );
            return false;
        }

        int pos = 0;
        int num = _data.Count;

        for ( int i = 0; i < FILE_NUM; i++ )
        {
            T_card_binder_data_save[] save_data = new T_card_binder_data_save[GameDefine.CARD_HAS_BLOCK_MAX];
            for ( int j = 0; j < GameDefine.CARD_HAS_BLOCK_MAX; j++ )
            {
                save_data[j] = new T_card_binder_data_save();
            }

            int s_num = 0;
            if ( num == 0 )
            {
                s_num = 0;
            }
            else if ( ( num - GameDefine.CARD_HAS_BLOCK_MAX ) > 0 )
            {
                num -= GameDefine.CARD_HAS_BLOCK_MAX;
                s_num = GameDefine.CARD_HAS_BLOCK_MAX;
            }
            else
            {
                s_num = num;
                num = 0;
            }

            for ( int s = 0; s < s_num; s++ )
            {
                save_data[s].SetData( _data[pos++] );
            }

            if ( !Save( FILE_NAME + "_" + i.ToString(), save_data ) )
            {
                Debug.Log( "Failded Save " + FILE_NAME + "_" + i.ToString() );
                return false;
            }
        }

        data = _data;

        return true;
    }
	
	/// <summary>
	/// Starts from the counter under the PlayerPrefs key "UserHasCardId" (1 when absent) and raises
	/// it until no card in the list has that user_has_card_id; each raise restarts the scan. With
	/// the counter at 1 and cards holding "1" and "2", the result is "3". The stored counter is the
	/// returned id itself, so two calls with no card added in between return the same id.
	/// </summary>
	public static string							GetUserHasCardId()
	{
		card_unique_index				= PlayerPrefs.GetInt( "UserHasCardId", -1 );
		
		if( card_unique_index == -1 )
		{
			card_unique_index			= 1;
			PlayerPrefs.SetInt( "UserHasCardId", card_unique_index );
		}
		
		bool				numbering	= true;
		while( numbering )
		{
			bool			exist		= false;
			
			if( data != null )
			{
				for( int i = 0; i < data.Count; ++ i )
				{
					if( data[i].user_has_card_id == card_unique_index.ToString() )
					{
						card_unique_index ++;
						exist	= true;
						break;
					}
				}
			}
			
			if( !exist )
			{
				numbering	= false;
			}
		}
		
		PlayerPrefs.SetInt( "UserHasCardId", card_unique_index );
		
		return card_unique_index.ToString();
	}
	
	





    /// <summary>
    /// Builds one block: the list's entries fill the leading slots and the rest keep their '/'
    /// filler.
    /// </summary>
    private static T_card_binder_data_save[]      GetSaveData( List<T_card_binder_data> data_list )
    {
        T_card_binder_data_save[] save_data = new T_card_binder_data_save[GameDefine.CARD_HAS_BLOCK_MAX];
        for ( int i = 0; i < GameDefine.CARD_HAS_BLOCK_MAX; i++ )
        {
            save_data[i] = new T_card_binder_data_save();
        }
        for ( int i = 0; i < data_list.Count; i++ )
        {
            save_data[i].SetData(data_list[i]);
        }
        return save_data;
    }

    /// <summary>
    /// Converts slots back into cards up to the first slot whose card_id starts with '/'; any slots
    /// after it are ignored.
    /// </summary>
    private static List<T_card_binder_data>         GetLoadData( T_card_binder_data_save[] data_list )
    {

        List<T_card_binder_data> list = new List<T_card_binder_data>();

        for ( int i = 0; i < data_list.Length; i++ )
        {
            if ( data_list[i].card_id[0] == '/' )
            {
                break;
            }
            list.Add( data_list[i].GetData() );
        }
        return list;
    }
}
