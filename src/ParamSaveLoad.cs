/*
 * A base class of static helpers that store objects as JSON text in named local files through
 * LocalConnectFileManager, using LitJson's JsonMapper to convert in both directions.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ParamSaveLoad
{
	public ParamSaveLoad(){}

	protected static bool IsExist( string file_name ){
		return LocalConnectFileManager.IsExist(file_name);
	}
	protected static bool DataDelete( string file_name ){
		return LocalConnectFileManager.Delete(file_name);
	}

	protected static bool Save<T>( string file_name, T data ){
		string json_str = JsonMapper.ToJson(data);

		// The method returns true whatever LocalConnectFileManager.Save does, because its result
		// is never checked.
		LocalConnectFileManager.Save(file_name, json_str);
		return true;
	}
	protected static T Load<T>(string file_name){
		if(IsExist(file_name)){
			T _tmp = JsonMapper.ToObject<T>(LocalConnectFileManager.Load(file_name));
			return _tmp;
		}
		// Returns default(T), which is null for reference types, when the file does not exist.
		return default(T);
	}

	protected static bool LoadArray<T>(string file_name, ref List<T> data_list){
		if(IsExist(file_name)){
			T[] _tmp = JsonMapper.ToObject<T[]>(LocalConnectFileManager.Load(file_name));
			// Appends to the caller's list instead of replacing it, so pass an empty list to get
			// only what the file holds.
			data_list.AddRange(_tmp);
			return true;
		}
		return false;
	}
	protected static bool LoadArray<T>(string file_name, ref T[] data_list){
		if(IsExist(file_name)){
			T[] _tmp = JsonMapper.ToObject<T[]>(LocalConnectFileManager.Load(file_name));
			data_list = _tmp;
			return true;
		}
		return false;
	}
}
