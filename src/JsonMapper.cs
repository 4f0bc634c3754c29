/*
 * Wraps LitJson's mapper. The static constructor runs before the first ToObject or ToJson through
 * this class and registers hooks. They make floats serialize as doubles and let JSON doubles and
 * ints fill float and long fields.
 */
using System;
using LitJson;
using UnityEngine;

public class JsonMapper
{
	static JsonMapper()
	{
		// float型の指定
		LitJson.JsonMapper.RegisterExporter<float>( (obj, writer) =>
		{
			writer.Write( Convert.ToDouble(obj) );
		});

		// float型への変換
		LitJson.JsonMapper.RegisterImporter<double, float>( (input) =>
		{
			return Convert.ToSingle( input );
		});

		// int型の指定がlongと判定されているので。
		LitJson.JsonMapper.RegisterImporter<int, long>( (input) =>
		{
			return Convert.ToInt64( input );
		});
	}

	public static T ToObject<T>(string json)
	{
		return LitJson.JsonMapper.ToObject<T>( json );
	}
	
	public static string ToJson(System.Object obj)
	{
		return LitJson.JsonMapper.ToJson( obj );
	}
}
