using LitJson;

/// <summary>
/// Null-safe reads on LitJson's JsonData: a missing key, a JSON null or a value of the wrong kind
/// gives null (or false) instead of an exception.
/// </summary>
public static class JsonDataExtensions
{
	/// <summary>
	/// The value under key, or null when json is not an object or has no such key.
	/// </summary>
	public static JsonData GetField( this JsonData json, string key )
	{
		if( json == null || !json.IsObject ) return null;
		if( !((System.Collections.IDictionary)json).Contains( key ) ) return null;
		return json[key];
	}

	/// <summary>
	/// The field as text (numbers and booleans as their JSON text), or null when it is missing.
	/// </summary>
	public static string GetString( this JsonData json, string key )
	{
		JsonData field = GetField( json, key );
		if( field == null ) return null;
		if( field.IsString ) return (string)field;
		if( field.IsBoolean ) return ((bool)field) ? "true" : "false";
		if( field.IsObject || field.IsArray ) return field.ToJson();
		return field.ToString();
	}

	/// <summary>
	/// True for a JSON true, the text "true" in any case, or a non-zero number.
	/// </summary>
	public static bool GetStringBool( this JsonData json, string key )
	{
		JsonData field = GetField( json, key );
		if( field == null ) return false;
		if( field.IsBoolean ) return (bool)field;
		if( field.IsInt ) return (int)field != 0;
		if( field.IsLong ) return (long)field != 0;
		if( field.IsString ) return string.Equals( (string)field, "true", System.StringComparison.OrdinalIgnoreCase );
		return false;
	}

	/// <summary>
	/// The field as an int (a number or numeric text), or 0 when it is missing or not a number.
	/// </summary>
	public static int GetInteger( this JsonData json, string key )
	{
		JsonData field = GetField( json, key );
		if( field == null ) return 0;
		if( field.IsInt ) return (int)field;
		if( field.IsLong ) return (int)(long)field;
		if( field.IsDouble ) return (int)(double)field;
		int ret;
		if( field.IsString && int.TryParse( (string)field, out ret ) ) return ret;
		return 0;
	}

	/// <summary>
	/// Parses text as JSON; text that is not JSON, null or empty text included, gives null.
	/// </summary>
	public static JsonData ToObject( this string json )
	{
		if( string.IsNullOrEmpty( json ) ) return null;
		try
		{
			JsonData data = LitJson.JsonMapper.ToObject( json );
			return data.GetJsonType() != JsonType.None ? data : null;
		}
		catch( JsonException )
		{
			return null;
		}
	}
}
