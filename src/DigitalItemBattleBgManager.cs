/*
 * Keeps a static list of battle background items, each keyed by a string ID, and stores it through
 * the ParamSaveLoad base under a fixed file name. ParseJson rebuilds the list from a JSON array
 * and saves it. Load replaces the list with the saved records, converted by DigitalItemSave.
 * SetBuy and ContainsCheck only add or update entries in memory, so Save must run afterwards to
 * write those changes.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// デジタルアイテム[バトル背景]管理クラス.
/// </summary>
internal class DigitalItemBattleBgManager : ParamSaveLoad
{
	/// <summary>バイナリファイル名.</summary>
	static readonly string FILE_NAME = "DigitalItemBattleBgData";

	/// <summary>バトル背景データのリスト.</summary>
	static List<T_digital_item_data> data = new List<T_digital_item_data>();

	/// <summary>
	/// バトル背景データのリストを返す.
	/// </summary>
	/// <returns>バトル背景データのリスト</returns>
	public static List<T_digital_item_data> Get()
	{
		return data;
	}

	/// <summary>
	/// バトル背景データのリストのクローンを返す.
	/// </summary>
	/// <returns>バトル背景データのリストのクローン</returns>
	public static List<T_digital_item_data> GetClone()
	{
		return new List<T_digital_item_data>(data);
	}

	/// <summary>
	/// 指定したIDを購入済にする.
	/// </summary>
	/// <param name="id">バトル背景ID</param>
	public static void SetBuy(string id)
	{
		bool hasId = false;
		// This is a linear search by ID, and only the first matching entry is updated.
		for (int i = 0; i < data.Count; ++i)
		{
			if (data[i].digital_item_id == id)
			{
				hasId = true;
				data[i].is_unlocked = true;
				data[i].is_owned = true;
				break;
			}
		}

		// An ID not already in the list is appended as a new entry built with both boolean
		// arguments set to true.
		if (!hasId)
		{
			T_digital_item_data dataTmp = new T_digital_item_data(id, true, true);
			data.Add(dataTmp);
		}
	}

	/// <summary>
	/// 背景IDのチェック.
	/// </summary>
	/// <param name="id">バトル背景ID</param>
	public static void ContainsCheck(string id)
	{
		// Unlike SetBuy, this leaves an existing entry unchanged and only appends a missing ID
		// with the same arguments.
		bool hasId = false;
		for (int i = 0; i < data.Count; ++i)
		{
			if (data[i].digital_item_id == id)
			{
				hasId = true;
				break;
			}
		}

		if (!hasId)
		{
			// 見つからなかった場合には追加
			T_digital_item_data dataTmp = new T_digital_item_data(id, true, true);
			data.Add(dataTmp);
		}
	}

	/// <summary>
	/// 指定したIDを格納したT_digital_item_dataを取得する.
	/// </summary>
	/// <param name="bg_id">バトル背景ID</param>
	/// <returns>指定したIDを格納したT_digital_item_data</returns>
	public static T_digital_item_data GetFromBgId(string bg_id)
	{
		// Find returns null when no entry has the ID.
		return data.Find((T_digital_item_data item) => {
			return item.digital_item_id == bg_id;
		});
	}

	/// <summary>
	/// JsonDataから値を格納する.
	/// </summary>
	/// <param name="json">Jsonデータ</param>
	public static bool ParseJson(JsonData json)
	{
		List<T_digital_item_data> dataTmp = new List<T_digital_item_data>();
		for (int i = 0; i < json.Count; ++i)
		{
			JsonData jsonItem = json[i];

			// A missing field stays empty. Each flag becomes true only when its text is exactly
			// "true", so an absent field reads as false, and an item with no battle_bg_id is keyed
			// by the empty string.
			string battle_bg_id = string.Empty;
			string is_shown = string.Empty;
			string is_buyable = string.Empty;
			string is_owned = string.Empty;
			string is_unlocked = string.Empty;

			var field = jsonItem.GetField("battle_bg_id");
			if (field != null)
			{
				battle_bg_id = field.ToString();
			}

			field = jsonItem.GetField("is_shown");
			if (field != null)
			{
				is_shown = field.ToString();
			}

			field = jsonItem.GetField("is_buyable");
			if (field != null)
			{
				is_buyable = field.ToString();
			}

			field = jsonItem.GetField("is_owned");
			if (field != null)
			{
				is_owned = field.ToString();
			}

			field = jsonItem.GetField("is_unlocked");
			if (field != null)
			{
				is_unlocked = field.ToString();
			}

			// For duplicate IDs the first occurrence wins. For example, input ordered [A, B, A]
			// produces the list [A, B].
			bool hasId = false;
			for (int j = 0; j < dataTmp.Count; ++j)
			{
				if (dataTmp[j].digital_item_id == battle_bg_id)
				{
					hasId = true;
					break;
				}
			}
			if (!hasId)
			{
				dataTmp.Add(new T_digital_item_data(battle_bg_id, is_owned == "true", is_unlocked == "true", is_shown == "true", is_buyable == "true", string.Empty));
			}
		}

		// The parsed list is assigned before saving, so a failed save returns false but data
		// already holds the new list.
		data = dataTmp;

		if (!Save(ref data)) 
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// ファイルの存在確認をする.
	/// </summary>
	/// <returns>ファイルが存在すれば、true</returns>
	public static bool IsSaveDataExist()
	{
		if (!IsExist(FILE_NAME))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// データを削除する.
	/// </summary>
	/// <returns>削除が成功すれば、true</returns>
	public static bool DataDelete()
	{
		if (!ParamSaveLoad.DataDelete(FILE_NAME))
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// データをロードし、配列に格納する.
	/// </summary>
	/// <returns>ロードが成功すれば、true</returns>
	public static bool Load()
	{
		List<T_digital_item_data_save> tmplist = new List<T_digital_item_data_save>();
		// If the read fails, data keeps its previous contents.
		if (!LoadArray(FILE_NAME, ref tmplist))
		{
			//エラー
			Debug.LogError("Failded Load " + FILE_NAME);
			return false;
		}
		data = DigitalItemSave.GetLoadData(tmplist);
		return true;
	}

	/// <summary>
	/// セーブする.
	/// </summary>
	/// <returns>セーブが成功すれば、true</returns>
	public static bool Save()
	{
		return Save(ref data);
	}
	
	public static bool Save(ref List<T_digital_item_data> _data)
	{
		// DigitalItemSave converts the list into save records using GameDefine.DEGIITEM_MAX_BG.
		// data is assigned the passed list only after the file write succeeds.
		var tmplist = DigitalItemSave.GetSaveData(GameDefine.DEGIITEM_MAX_BG, _data);
		//ファイルセーブ
		if (!Save<List<T_digital_item_data_save> >(FILE_NAME, tmplist))
		{
			//エラー
			Debug.Log("Failded Save " + FILE_NAME);
			return false;
		}
		data = _data;
		return true;
	}
}
