/*
 * Holds in-memory state for five kinds of digital item, each in a static list with its own save
 * file, plus lists parsed from JSON for dragon balls and dragon radar entries. Each digital-item
 * manager builds its list from a JSON array in ParseJson, drops repeated ids, and writes the list
 * through ParamSaveLoad; Load reads it back. DigitalItemSave converts between the two forms. On
 * save it pads or trims the list to a fixed slot count of '/'-filled T_digital_item_data_save
 * records; on load it stops at the first slot whose id still starts with '/'. SetBuy and
 * ContainsCheck change only memory, so a later Save call is needed to keep them. DragonBallManager
 * and DragonRadarManager never touch storage, and their lists stay null until ParseJson runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/**
 * デジタルアイテム バトルエフェクト :
 */
class DigitalItemBattleEffectManager : ParamSaveLoad
{
    /// <summary>
    /// Passed to every ParamSaveLoad call in this class; each manager has its own name, so each
    /// category is stored and deleted separately.
    /// </summary>
    static readonly string FILE_NAME = "DigitalItemBattleEffectData";
    /// <summary>
    /// Shared state of the class. It starts as an empty list, ParseJson and Load replace it whole,
    /// and SetBuy and ContainsCheck change it in place.
    /// </summary>
    static List<T_digital_item_data> data = new List<T_digital_item_data>();

    /// <summary>
    /// Returns the live list, not a copy, so adding or removing through the result changes this
    /// manager's state directly, with nothing saved.
    /// </summary>
    static public List<T_digital_item_data> Get()
    {
        return data;
    }

    /// <summary>
    /// A shallow copy: the list is new but holds the same item objects, so setting a flag on an
    /// item taken from the copy also changes data.
    /// </summary>
    static public List<T_digital_item_data> GetClone()
    {
        return new List<T_digital_item_data>(data);
    }

    // 1:1 のアイテム検索&購入状態にする
    static public void SetBuy(string id)
    {
        // Works in memory only; call Save() afterwards to write the change to the file. Only the
        // first entry with a matching id is changed, because the loop breaks on the first hit.
        bool is_find = false;
        for (int i = 0; i < data.Count; ++i)
        {
            if (data[i].digital_item_id == id)
            {
                is_find = true;
                data[i].is_unlocked = true;
                data[i].is_owned = true;
                break;
            }
        }

        if( false == is_find )
        {
            // 見つからないならデータを生成させてあげる
            T_digital_item_data add_data = new T_digital_item_data(id, true, true);
            // Appending puts the new id last. That matters because Save keeps only the leading
            // entries, up to the category's slot count.
            data.Add(add_data);
        }
    }

    /// <summary>
    /// Uses the same add-if-missing rule as SetBuy, but an id that is already present keeps its
    /// current flags. Only an absent id gets a new entry built with two true flags.
    /// </summary>
    static public void ContainsCheck(string id)
    {
        bool is_contains = false;
        for (int i = 0; i < data.Count; ++i)
        {
            if (data[i].digital_item_id == id)
            {
                is_contains = true;
                break;
            }
        }

        if (false == is_contains)
        {
            // 見つからないならデータを生成させてあげる
            T_digital_item_data add_data = new T_digital_item_data(id, true, true);
            data.Add(add_data);
        }
    }

    /// <summary>
    /// List.Find gives null when no entry has this id, so callers must handle a null result.
    /// </summary>
    static public T_digital_item_data GetFromEffectId(string effect_id)
    {
        return data.Find(item => item.digital_item_id == effect_id);
    }

    static public bool ParseJson(LitJson.JsonData json)
    {
        // The array is read into a local list, so data still holds its old contents until the
        // whole array has been read.
        List<T_digital_item_data> temp_data = new List<T_digital_item_data>();
        for( var i = 0; i < json.Count; ++i )
        {
            var json_data = json[i];
            // Each value starts as an empty string. A missing flag field therefore reads as false,
            // and an object with no id field gets the empty id.
            string digital_item_id = string.Empty;
            string is_shown        = string.Empty;
            string is_buyable      = string.Empty;
            string is_owned        = string.Empty;
            string is_unlocked     = string.Empty;

            if (json_data.GetField("battle_effect_id") != null)
            {
                digital_item_id = json_data.GetField("battle_effect_id").ToString();
            }
            // Flags are compared as text: a flag is set only when the field's ToString result is
            // exactly "true", case included.
            if (json_data.GetField("is_shown") != null)
            {
                is_shown = json_data.GetField("is_shown").ToString();
            }
            if (json_data.GetField("is_buyable") != null)
            {
                is_buyable = json_data.GetField("is_buyable").ToString();
            }
            if (json_data.GetField("is_owned") != null)
            {
                is_owned = json_data.GetField("is_owned").ToString();
            }
            if (json_data.GetField("is_unlocked") != null)
            {
                is_unlocked = json_data.GetField("is_unlocked").ToString();
            }

            // The first object with a given id wins and later ones are dropped. Example: ids "a",
            // "b", "a" give two entries, and the second "a" is ignored along with its flags.
            bool find = false;
            for (int n = 0; n < temp_data.Count; n++)
            {
                if (temp_data[n].digital_item_id == digital_item_id)
                {
                    find = true;
                    break;
                }
            }
            if (!find)
            {
                // This category reads no clear_value, so it stores an empty one, and SetData
                // leaves the save record's '/' fill in place.
                temp_data.Add(new T_digital_item_data(digital_item_id, is_owned == "true", is_unlocked == "true", is_shown == "true", is_buyable == "true", string.Empty));
            }
        }

        // data is replaced before saving. If Save fails, this method returns false, but data
        // already holds the newly parsed list.
        data = temp_data;
        if (!Save(ref data))
        {
            return false;
        }

        return true;
    }

    #region SaveLoad
    static public bool IsSaveDataExist()
    {
        return ParamSaveLoad.IsExist(FILE_NAME);
    }

    /// <summary>
    /// Returns the ParamSaveLoad result as it is. The in-memory data is not cleared, so Get still
    /// returns the old list after the file is deleted.
    /// </summary>
    static public bool DataDelete()
    {
        if (!ParamSaveLoad.DataDelete(FILE_NAME))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// On failure, data keeps its previous value, an empty list if nothing was loaded or parsed yet.
    /// </summary>
    static public bool Load()
    {
        List<T_digital_item_data_save> send_data = new List<T_digital_item_data_save>();
        // LoadArray fills send_data with the saved slots; GetLoadData then turns the leading
        // filled slots back into items.
        if (!ParamSaveLoad.LoadArray(FILE_NAME, ref send_data))
        {
            Debug.LogError("Failded Load " + FILE_NAME);
            return false;
        }
        data = DigitalItemSave.GetLoadData(send_data);
        return true;
    }

    /// <summary>
    /// Writes the current list. Use it after SetBuy or ContainsCheck to make their changes last.
    /// </summary>
    static public bool Save()
    {
        return Save(ref data);
    }

    static public bool Save(ref List<T_digital_item_data> _data)
    {
        // 8 is the most battle effects this file can hold. Items beyond that are left out of the
        // saved file.
        List<T_digital_item_data_save> send_data = DigitalItemSave.GetSaveData(GameDefine.DEGIITEM_MAX_EFFECT, _data);
        // Both callers in this class pass data itself. When the write fails, data is not
        // reassigned, so memory and file differ until a later save succeeds.
        if (!ParamSaveLoad.Save(FILE_NAME, send_data))
        {
            Debug.Log("Failded Save " + FILE_NAME);
            return false;
        }
        // Makes the saved list the live one. A list other than data becomes the manager's state as
        // that same object, not a copy.
        data = _data;
        return true;
    }
    #endregion
}

/**
 * デジタルアイテム カードスリーブ :
 */
class DigitalItemCardSleeveManager : ParamSaveLoad
{
    /// <summary>
    /// Separate file from the other categories, so sleeves are saved and deleted on their own.
    /// </summary>
    static readonly string FILE_NAME = "DigitalItemCardSleeveData";
    static List<T_digital_item_data> data = new List<T_digital_item_data>();

    static public List<T_digital_item_data> Get()
    {
        return data;
    }

    static public List<T_digital_item_data> GetClone()
    {
        return new List<T_digital_item_data>(data);
    }

    // 1:1 のアイテム検索&購入状態にする
    static public void SetBuy(string id)
    {
        bool is_find = false;
        for (int i = 0; i < data.Count; ++i)
        {
            if (data[i].digital_item_id == id)
            {
                is_find = true;
                data[i].is_unlocked = true;
                data[i].is_owned = true;
                break;
            }
        }

        if (false == is_find)
        {
            // 見つからないならデータを生成させてあげる
            T_digital_item_data add_data = new T_digital_item_data(id, true, true);
            data.Add(add_data);
        }
    }

    /// <summary>
    /// Returns the flag of the first entry with this id, or false for an unknown id, so "absent"
    /// and "present but not owned" give the same answer.
    /// </summary>
    static public bool IsOwned(string id)
    {
        for (int i = 0; i < data.Count; ++i)
        {
            if (data[i].digital_item_id == id)
            {
                return data[i].is_owned;
            }
        }
        return false;
    }

    /// <summary>
    /// Reports presence only, whatever the flags. ContainsCheck uses it to decide whether to
    /// append.
    /// </summary>
    static public bool Contains(string id)
    {
        for (int i = 0; i < data.Count; ++i)
        {
            if (data[i].digital_item_id == id)
            {
                return true;
            }
        }
        return false;
    }

    static public void ContainsCheck(string id)
    {
        // Same rule as the other ContainsCheck methods, with the search moved into Contains: an
        // existing entry is left untouched.
        bool is_contains = Contains(id);
        if (false == is_contains)
        {
            // 見つからないならデータを生成させてあげる
            T_digital_item_data add_data = new T_digital_item_data(id, true, true);
            data.Add(add_data);
        }
    }

    static public T_digital_item_data GetFromMessageId(string card_sleeve_id)
    {
        // Searches sleeve ids; gives null when none match.
        return data.Find(item => item.digital_item_id == card_sleeve_id);
    }

    public static bool ParseJson(LitJson.JsonData json)
    {
        // Same parsing steps as the battle effect ParseJson, with the id read from card_sleeve_id
        // and one extra filter below.
        List<T_digital_item_data> temp_data = new List<T_digital_item_data>();
        for (var i = 0; i < json.Count; ++i)
        {
            var json_data = json[i];
            string digital_item_id = string.Empty;
            string is_shown = string.Empty;
            string is_buyable = string.Empty;
            string is_owned = string.Empty;
            string is_unlocked = string.Empty;

            if (json_data.GetField("card_sleeve_id") != null)
            {
                digital_item_id = json_data.GetField("card_sleeve_id").ToString();
            }
            if (json_data.GetField("is_shown") != null)
            {
                is_shown = json_data.GetField("is_shown").ToString();
            }
            if (json_data.GetField("is_buyable") != null)
            {
                is_buyable = json_data.GetField("is_buyable").ToString();
            }
            if (json_data.GetField("is_owned") != null)
            {
                is_owned = json_data.GetField("is_owned").ToString();
            }
            if (json_data.GetField("is_unlocked") != null)
            {
                is_unlocked = json_data.GetField("is_unlocked").ToString();
            }

            bool find = false;
            for (int n = 0; n < temp_data.Count; n++)
            {
                if (temp_data[n].digital_item_id == digital_item_id)
                {
                    find = true;
                    break;
                }
            }
            // Only objects whose is_owned is exactly "true" are kept, so this list holds owned
            // items only. An unowned object does not block a later owned one with the same id,
            // because it was never added. Example: (s1, owned false) then (s1, owned true) gives
            // one owned s1 entry.
            if (!find
            && is_owned == "true")
            {
                temp_data.Add(new T_digital_item_data(digital_item_id, is_owned == "true", is_unlocked == "true", is_shown == "true", is_buyable == "true", string.Empty));
            }
        }

        // As in the other managers, data holds the filtered list even if the save below fails.
        data = temp_data;
        if (!Save(ref data))
        {
            return false;
        }

        return true;
    }

    #region SaveLoad
    static public bool IsSaveDataExist()
    {
        return ParamSaveLoad.IsExist(FILE_NAME);
    }

    static public bool DataDelete()
    {
        if (!ParamSaveLoad.DataDelete(FILE_NAME))
        {
            return false;
        }
        return true;
    }

    static public bool Load()
    {
        List<T_digital_item_data_save> send_data = new List<T_digital_item_data_save>();
        if (!ParamSaveLoad.LoadArray(FILE_NAME, ref send_data))
        {
            Debug.LogError("Failded Load " + FILE_NAME);
            return false;
        }
        data = DigitalItemSave.GetLoadData(send_data);
        return true;
    }

    static public bool Save()
    {
        return Save(ref data);
    }

    static public bool Save(ref List<T_digital_item_data> _data)
    {
        // Uses the sleeve slot count, so sleeves beyond that count are left out of the file,
        // though they stay in data.
        List<T_digital_item_data_save> send_data = DigitalItemSave.GetSaveData(GameDefine.DEGIITEM_MAX_SLEEVE, _data);
        if (!ParamSaveLoad.Save(FILE_NAME, send_data))
        {
            Debug.Log("Failded Save " + FILE_NAME);
            return false;
        }
        data = _data;
        return true;
    }
    #endregion
}

/**
 * デジタルアイテム 追加デッキスロット :
 */
class DigitalItemDeckSlotManager : ParamSaveLoad
{
    /// <summary>
    /// Separate file for deck slot items.
    /// </summary>
    static readonly string FILE_NAME = "DigitalItemDeckSlotData";
    static List<T_digital_item_data> data = new List<T_digital_item_data>();

    static public List<T_digital_item_data> Get()
    {
        return data;
    }

    static public List<T_digital_item_data> GetClone()
    {
        // Returns null instead of copying when data is null, whereas the other managers' GetClone
        // copy without this check.
        if (data == null)
        {
            return null;
        }
        return new List<T_digital_item_data>(data);
    }

    // 1:1 のアイテム検索&購入状態にする
    static public void SetBuy(string id)
    {
        bool is_find = false;
        for (int i = 0; i < data.Count; ++i)
        {
            if (data[i].digital_item_id == id)
            {
                is_find = true;
                data[i].is_unlocked = true;
                data[i].is_owned = true;
                break;
            }
        }

        if (false == is_find)
        {
            // 見つからないならデータを生成させてあげる
            T_digital_item_data add_data = new T_digital_item_data(id, true, true);
            data.Add(add_data);
        }
    }

    static public void ContainsCheck(string id)
    {
        bool is_contains = false;
        for (int i = 0; i < data.Count; ++i)
        {
            if (data[i].digital_item_id == id)
            {
                is_contains = true;
                break;
            }
        }

        if (false == is_contains)
        {
            // 見つからないならデータを生成させてあげる
            T_digital_item_data add_data = new T_digital_item_data(id, true, true);
            data.Add(add_data);
        }
    }

    static public T_digital_item_data GetFromMessageId(string card_sleeve_id)
    {
        return data.Find(item => item.digital_item_id == card_sleeve_id);
    }

    // 追加デッキスロット数を返す
    static public int GetAddDeckSlot()
    {
        // Counts entries whose is_owned is true; unlocked or shown entries that are not owned add
        // nothing. Example: A owned, B not owned, C owned gives 2. An empty or null list gives 0.
        int num = 0;

        if (data != null)
        {
            foreach (var item in data)
            {
                if (item.is_owned)
                {
                    num++;
                }
            }
        }

        return num;
    }

    public static bool ParseJson(LitJson.JsonData json)
    {
        List<T_digital_item_data> temp_data = new List<T_digital_item_data>();
        for (var i = 0; i < json.Count; ++i)
        {
            var json_data = json[i];
            string digital_item_id = string.Empty;
            string is_shown = string.Empty;
            string is_buyable = string.Empty;
            string is_owned = string.Empty;
            string is_unlocked = string.Empty;

            if (json_data.GetField("deck_slot_id") != null)
            {
                digital_item_id = json_data.GetField("deck_slot_id").ToString();
            }
            if (json_data.GetField("is_shown") != null)
            {
                is_shown = json_data.GetField("is_shown").ToString();
            }
            if (json_data.GetField("is_buyable") != null)
            {
                is_buyable = json_data.GetField("is_buyable").ToString();
            }
            if (json_data.GetField("is_owned") != null)
            {
                is_owned = json_data.GetField("is_owned").ToString();
            }
            if (json_data.GetField("is_unlocked") != null)
            {
                is_unlocked = json_data.GetField("is_unlocked").ToString();
            }

            bool find = false;
            for (int n = 0; n < temp_data.Count; n++)
            {
                if (temp_data[n].digital_item_id == digital_item_id)
                {
                    find = true;
                    break;
                }
            }
            // Unlike sleeves, every new id is kept whatever its flags, so unowned slots stay in
            // the list but are not counted by GetAddDeckSlot.
            if (!find)
            {
                temp_data.Add(new T_digital_item_data(digital_item_id, is_owned == "true", is_unlocked == "true", is_shown == "true", is_buyable == "true", string.Empty));
            }
        }

        data = temp_data;
        if (!Save(ref data))
        {
            return false;
        }

        return true;
    }

    #region SaveLoad
    static public bool IsSaveDataExist()
    {
        return ParamSaveLoad.IsExist(FILE_NAME);
    }

    static public bool DataDelete()
    {
        if (!ParamSaveLoad.DataDelete(FILE_NAME))
        {
            return false;
        }
        return true;
    }

    static public bool Load()
    {
        List<T_digital_item_data_save> send_data = new List<T_digital_item_data_save>();
        if (!ParamSaveLoad.LoadArray(FILE_NAME, ref send_data))
        {
            Debug.LogError("Failded Load " + FILE_NAME);
            return false;
        }
        data = DigitalItemSave.GetLoadData(send_data);
        return true;
    }

    static public bool Save()
    {
        return Save(ref data);
    }

    static public bool Save(ref List<T_digital_item_data> _data)
    {
        // Deck slots use their own slot count; entries past it are not written.
        List<T_digital_item_data_save> send_data = DigitalItemSave.GetSaveData(GameDefine.DEGIITEM_MAX_DECK, _data);
        if (!ParamSaveLoad.Save(FILE_NAME, send_data))
        {
            Debug.Log("Failded Save " + FILE_NAME);
            return false;
        }
        data = _data;
        return true;
    }
    #endregion
}

/**
 * デジタルアイテム マッチングメッセージ :
 */
class DigitalItemMatchingMessageManager : ParamSaveLoad
{
    /// <summary>
    /// Separate file for matching message items.
    /// </summary>
    static readonly string FILE_NAME = "DigitalItemMatchingMessageData";
    static List<T_digital_item_data> data = new List<T_digital_item_data>();

    static public List<T_digital_item_data> Get()
    {
        return data;
    }

    static public List<T_digital_item_data> GetClone()
    {
        return new List<T_digital_item_data>(data);
    }

    // 1:1 のアイテム検索&購入状態にする
    static public void SetBuy(string id)
    {
        bool is_find = false;
        for (int i = 0; i < data.Count; ++i)
        {
            if (data[i].digital_item_id == id)
            {
                is_find = true;
                data[i].is_unlocked = true;
                data[i].is_owned = true;
                break;
            }
        }

        if (false == is_find)
        {
            // 見つからないならデータを生成させてあげる
            T_digital_item_data add_data = new T_digital_item_data(id, true, true);
            data.Add(add_data);
        }
    }

    static public void ContainsCheck(string id)
    {
        bool is_contains = false;
        for (int i = 0; i < data.Count; ++i)
        {
            if (data[i].digital_item_id == id)
            {
                is_contains = true;
                break;
            }
        }

        if (false == is_contains)
        {
            // 見つからないならデータを生成させてあげる
            T_digital_item_data add_data = new T_digital_item_data(id, true, true);
            data.Add(add_data);
        }
    }

    static public T_digital_item_data GetFromMessageId(string matching_message_id)
    {
        // First entry with this id, or null when none match.
        return data.Find(item => item.digital_item_id == matching_message_id);
    }

    static public bool ParseJson(LitJson.JsonData json)
    {
        List<T_digital_item_data> temp_data = new List<T_digital_item_data>();
        for (var i = 0; i < json.Count; ++i)
        {
            var json_data = json[i];
            string digital_item_id = string.Empty;
            string is_shown = string.Empty;
            string is_buyable = string.Empty;
            string is_owned = string.Empty;
            string is_unlocked = string.Empty;

            if (json_data.GetField("matching_message_id") != null)
            {
                digital_item_id = json_data.GetField("matching_message_id").ToString();
            }
            if (json_data.GetField("is_shown") != null)
            {
                is_shown = json_data.GetField("is_shown").ToString();
            }
            if (json_data.GetField("is_buyable") != null)
            {
                is_buyable = json_data.GetField("is_buyable").ToString();
            }
            if (json_data.GetField("is_owned") != null)
            {
                is_owned = json_data.GetField("is_owned").ToString();
            }
            if (json_data.GetField("is_unlocked") != null)
            {
                is_unlocked = json_data.GetField("is_unlocked").ToString();
            }

            bool find = false;
            for (int n = 0; n < temp_data.Count; n++)
            {
                if (temp_data[n].digital_item_id == digital_item_id)
                {
                    find = true;
                    break;
                }
            }
            // Every new id is kept whatever its flags; repeated ids keep only the first object.
            if (!find)
            {
                temp_data.Add(new T_digital_item_data(digital_item_id, is_owned == "true", is_unlocked == "true", is_shown == "true", is_buyable == "true", string.Empty));
            }
        }

        data = temp_data;
        if (!Save(ref data))
        {
            return false;
        }

        return true;
    }

    #region SaveLoad
    static public bool IsSaveDataExist()
    {
        return ParamSaveLoad.IsExist(FILE_NAME);
    }

    static public bool DataDelete()
    {
        if (!ParamSaveLoad.DataDelete(FILE_NAME))
        {
            return false;
        }
        return true;
    }

    static public bool Load()
    {
        List<T_digital_item_data_save> send_data = new List<T_digital_item_data_save>();
        if (!ParamSaveLoad.LoadArray(FILE_NAME, ref send_data))
        {
            Debug.LogError("Failded Load " + FILE_NAME);
            return false;
        }
        data = DigitalItemSave.GetLoadData(send_data);
        return true;
    }

    static public bool Save()
    {
        return Save(ref data);
    }

    static public bool Save(ref List<T_digital_item_data> _data)
    {
        // Messages use their own slot count for padding and trimming.
        List<T_digital_item_data_save> send_data = DigitalItemSave.GetSaveData(GameDefine.DEGIITEM_MAX_MESSAGE, _data);
        if (!ParamSaveLoad.Save(FILE_NAME, send_data))
        {
            Debug.Log("Failded Save " + FILE_NAME);
            return false;
        }
        data = _data;
        return true;
    }
    #endregion
}

/**
 * デジタルアイテム メニューキャラ :
 */
class DigitalItemMenuCharManager : ParamSaveLoad
{
    /// <summary>
    /// Separate file for menu character items.
    /// </summary>
    static readonly string FILE_NAME = "DigitalItemMenuCharData";
    static List<T_digital_item_data> data = new List<T_digital_item_data>();

    static public List<T_digital_item_data> Get()
    {
        return data;
    }

    static public List<T_digital_item_data> GetClone()
    {
        return new List<T_digital_item_data>(data);
    }

    // 1:1 のアイテム検索&購入状態にする
    static public void SetBuy(string id)
    {
        bool is_find = false;
        for (int i = 0; i < data.Count; ++i)
        {
            if (data[i].digital_item_id == id)
            {
                is_find = true;
                data[i].is_unlocked = true;
                data[i].is_owned = true;
                break;
            }
        }

        if (false == is_find)
        {
            // 見つからないならデータを生成させてあげる
            T_digital_item_data add_data = new T_digital_item_data(id, true, true);
            data.Add(add_data);
        }
    }

    static public void ContainsCheck(string id)
    {
        bool is_contains = false;
        for (int i = 0; i < data.Count; ++i)
        {
            if (data[i].digital_item_id == id)
            {
                is_contains = true;
                break;
            }
        }

        if (false == is_contains)
        {
            // 見つからないならデータを生成させてあげる
            T_digital_item_data add_data = new T_digital_item_data(id, true, true);
            data.Add(add_data);
        }
    }

    static public T_digital_item_data GetFromCharId(string menu_char_id)
    {
        // First entry with this id, or null when none match.
        return data.Find(item => item.digital_item_id == menu_char_id);
    }

    static public bool ParseJson(LitJson.JsonData json)
    {
        List<T_digital_item_data> temp_data = new List<T_digital_item_data>();
        for (var i = 0; i < json.Count; ++i)
        {
            var json_data = json[i];
            string digital_item_id = string.Empty;
            string is_shown        = string.Empty;
            string is_buyable      = string.Empty;
            string is_owned        = string.Empty;
            string is_unlocked     = string.Empty;
            // Only this category reads clear_value. It is kept as the field's ToString text, with
            // no parsing.
            string clear_value     = string.Empty;

            if (json_data.GetField("menu_char_id") != null)
            {
                digital_item_id = json_data.GetField("menu_char_id").ToString();
            }
            if (json_data.GetField("is_shown") != null)
            {
                is_shown = json_data.GetField("is_shown").ToString();
            }
            if (json_data.GetField("is_buyable") != null)
            {
                is_buyable = json_data.GetField("is_buyable").ToString();
            }
            if (json_data.GetField("is_owned") != null)
            {
                is_owned = json_data.GetField("is_owned").ToString();
            }
            if (json_data.GetField("is_unlocked") != null)
            {
                is_unlocked = json_data.GetField("is_unlocked").ToString();
            }
            if (json_data.GetField("clear_value") != null)
            {
                clear_value = json_data.GetField("clear_value").ToString();
            }

            bool find = false;
            for (int n = 0; n < temp_data.Count; n++)
            {
                if (temp_data[n].digital_item_id == digital_item_id)
                {
                    find = true;
                    break;
                }
            }
            if (!find)
            {
                // The only category that passes clear_value through. SetData copies it into the
                // five-char save array only when it is non-empty.
                temp_data.Add(new T_digital_item_data(digital_item_id, is_owned == "true", is_unlocked == "true", is_shown == "true", is_buyable == "true", clear_value));
            }
        }

        data = temp_data;
        if (!Save(ref data))
        {
            return false;
        }

        return true;
    }

    #region SaveLoad
    static public bool IsSaveDataExist()
    {
        return ParamSaveLoad.IsExist(FILE_NAME);
    }

    static public bool DataDelete()
    {
        if (!ParamSaveLoad.DataDelete(FILE_NAME))
        {
            return false;
        }
        return true;
    }

    static public bool Load()
    {
        List<T_digital_item_data_save> send_data = new List<T_digital_item_data_save>();
        if (!ParamSaveLoad.LoadArray(FILE_NAME, ref send_data))
        {
            Debug.LogError("Failded Load " + FILE_NAME);
            return false;
        }
        data = DigitalItemSave.GetLoadData(send_data);
        return true;
    }

    static public bool Save()
    {
        return Save(ref data);
    }

    static public bool Save(ref List<T_digital_item_data> _data)
    {
        // Menu characters use DEGIITEM_MAX_ICON as their slot count for padding and trimming.
        List<T_digital_item_data_save> send_data = DigitalItemSave.GetSaveData(GameDefine.DEGIITEM_MAX_ICON, _data);
        if (!ParamSaveLoad.Save(FILE_NAME, send_data))
        {
            Debug.Log("Failded Save " + FILE_NAME);
            return false;
        }
        data = _data;
        return true;
    }
    #endregion
}

/// <summary>
/// Shared by all five digital-item managers to turn item lists into fixed slot arrays and back.
/// </summary>
public class DigitalItemSave
{
    /// <summary>
    /// Returns max_num slots. The first min(count, max_num) slots hold items in list order and the
    /// rest keep their '/' defaults. Example: max_num 4 with 2 items gives [item0, item1, empty,
    /// empty]; with 6 items, items 4 and 5 are dropped.
    /// </summary>
    public static List<T_digital_item_data_save> GetSaveData(int max_num, List<T_digital_item_data> data_list)
    {
        List<T_digital_item_data_save> temp = new List<T_digital_item_data_save>();
        // Capacity is set up front so the max_num adds below do not grow the list again.
        temp.Capacity = max_num;

        // ありったけ作る
        for (int i = 0; i < max_num; i++)
        {
            temp.Add(new T_digital_item_data_save());
        }

        // データを代入していく
        for (int i = 0; i < Mathf.Min(data_list.Count, max_num); i++)
        {
            temp[i].SetData(data_list[i]);
        }

        // リターン
        return temp;
    }

    /// <summary>
    /// Reads slots in order until the first whose id starts with '/', the fill of an unused slot.
    /// Example: slots [a, b, empty, empty] give [a, b].
    /// </summary>
    public static List<T_digital_item_data> GetLoadData(List<T_digital_item_data_save> data_list)
    {
        List<T_digital_item_data> temp = new List<T_digital_item_data>();

        for (int i = 0; i < data_list.Count; i++)
        {
            // ここでアイテムのIDなしだったらBreak
            if (data_list[i].digital_item_id[0] == '/')
            {
                // Stops rather than skips, so any filled slot after the first unused one is
                // ignored. This relies on GetSaveData filling leading slots with no gaps.
                break;
            }

            // GetData builds a fresh item for each slot, so loaded items share no objects with the
            // save records.
            var data2 = data_list[i].GetData();
            temp.Add(data2);
        }

        return temp;
    }
}

/// <summary>
/// Fixed-width form of one item. Text fields are char arrays of set lengths, pre-filled with '/',
/// so a record nobody wrote to reads as an unused slot.
/// </summary>
public class T_digital_item_data_save
{
    /// <summary>
    /// Ten '/' chars. A leading '/' is what GetLoadData treats as the end of the saved items;
    /// UtilityFunc.CharArrayToCharArray decides how an id is fitted into these ten chars.
    /// </summary>
    public char[] digital_item_id = Enumerable.Repeat('/', 10).ToArray();
    public bool is_shown;
    public bool is_buyable;
    public bool is_owned;
    public bool is_unlocked;
    public char[] clear_value = Enumerable.Repeat('/', 5).ToArray();     // デジタルアイテム達成率(メニューキャラ)

    /// <summary>
    /// The id and all four flags are always copied. clear_value is copied only when it is
    /// non-empty, so categories other than menu characters keep its '/' fill.
    /// </summary>
    public void SetData(T_digital_item_data data)
    {
        UtilityFunc.CharArrayToCharArray(ref digital_item_id, data.digital_item_id.ToCharArray());
        is_shown = data.is_shown;
        is_buyable = data.is_buyable;
        is_owned = data.is_owned;
        is_unlocked = data.is_unlocked;
        // Example: an item whose clear_value is "" or null leaves the array as five '/'. Any other
        // value goes through UtilityFunc.CharArrayToCharArray into the array.
        if (data.clear_value != string.Empty
        && data.clear_value != null)
        {
            UtilityFunc.CharArrayToCharArray(ref clear_value, data.clear_value.ToCharArray());
        }
    }

    /// <summary>
    /// Reverse of SetData, building a new item with the parameterless constructor. Turning the char
    /// arrays back into strings, '/' fill included, is left to UtilityFunc.CharArrayToString.
    /// </summary>
    public T_digital_item_data GetData()
    {
        T_digital_item_data data = new T_digital_item_data();

        data.digital_item_id = UtilityFunc.CharArrayToString(digital_item_id);
        data.is_shown        = is_shown;
        data.is_buyable      = is_buyable;
        data.is_owned        = is_owned;
        data.is_unlocked     = is_unlocked;
        data.clear_value     = UtilityFunc.CharArrayToString(clear_value);
        return data;
    }
}


/// <summary>
/// One dragon ball id with its quantity. Both are set only by the constructor and can be changed
/// later because the fields are public.
/// </summary>
class T_dragonball_data
{
    public string dragon_ball_id;
    public int quantity;

    public T_dragonball_data(string dragon_ball_id, int quantity)
    {
        this.dragon_ball_id = dragon_ball_id;
        this.quantity       = quantity;
    }
}




/// <summary>
/// Keeps the parsed list in data and an optional snapshot in save_data. Nothing here writes to
/// storage, and both lists start null.
/// </summary>
class DragonBallManager
{
    /// <summary>
    /// Null until ParseJson runs, so Get returns null before then, and GetClone,
    /// GetFromDragonBallId and SaveData need ParseJson to have run first.
    /// </summary>
    static List<T_dragonball_data> data;
    /// <summary>
    /// Snapshot taken by SaveData. It is null until the first SaveData call, so LoadData returns
    /// null and LoadDataGetFromDragonBallId needs SaveData first.
    /// </summary>
    static List<T_dragonball_data> save_data;

    // データ取得
    static public List<T_dragonball_data> Get()
    {
        return data;
    }

    // データ複製
    static public List<T_dragonball_data> GetClone()
    {
        return new List<T_dragonball_data>(data);
    }

    // データ検索
    static public T_dragonball_data GetFromDragonBallId(string dragon_ball_id)
    {
        // First entry with this id, or null when none match.
        return data.Find(item => item.dragon_ball_id == dragon_ball_id);
    }

    // 保存
    static public void SaveData()
    {
        // The list is created on first use and then cleared, so each call replaces the previous
        // snapshot instead of adding to it.
        if (null == save_data)
        {
            save_data = new List<T_dragonball_data>();
        }
        save_data.Clear();

        // 複製したデータに数値入れる
        List<T_dragonball_data> temp_data = GetClone();
        foreach (var item in temp_data)
        {
            T_dragonball_data clone_data = new T_dragonball_data(item.dragon_ball_id, item.quantity);
            save_data.Add(clone_data);
        }
    }

    // 保存されたデータ
    static public List<T_dragonball_data> LoadData()
    {
        return save_data;
    }

    // ロードデータからデータを取得
    static public T_dragonball_data LoadDataGetFromDragonBallId(string dragon_ball_id)
    {
        return save_data.Find(item => item.dragon_ball_id == dragon_ball_id);
    }

    // パース
    static public void ParseJson(LitJson.JsonData json)
    {
        // There is no duplicate filtering here: repeated ids are all kept, and lookups return the
        // first of them.
        List<T_dragonball_data> temp_data = new List<T_dragonball_data>();
        for (var i = 0; i < json.Count; ++i)
        {
            var json_data       = json[i];
            string dragon_ball_id = string.Empty;
            string quantity       = string.Empty;

            if (json_data.GetField("dragon_ball_id") != null)
            {
                dragon_ball_id = json_data.GetField("dragon_ball_id").ToString();
            }
            if (json_data.GetField("quantity") != null)
            {
                quantity = json_data.GetField("quantity").ToString();
            }

            // int.Parse throws on empty or non-numeric text, so each object needs a quantity field
            // holding an integer. After such a throw, data keeps its old list because it is only
            // assigned after the loop.
            temp_data.Add(new T_dragonball_data(dragon_ball_id, int.Parse(quantity)));
        }

        // Replaces data only; save_data keeps whatever snapshot SaveData last took.
        data = temp_data;
    }


}




class T_dragonradar_data
{
    public string dragon_ball_id;
    public string card_id;
    public T_dragonradar_data(string dragon_ball_id, string card_id)
    {
        this.dragon_ball_id = dragon_ball_id;
        this.card_id = card_id;
    }
}




/// <summary>
/// Holds radar entries parsed from JSON in memory. data is null until ParseJson, so the other
/// methods need it to run first.
/// </summary>
class DragonRadarManager
{
    static List<T_dragonradar_data> data;
    // データ取得
    static public List<T_dragonradar_data> Get()
    {
        return data;
    }
    // データ複製
    static public List<T_dragonradar_data> GetClone()
    {
        return new List<T_dragonradar_data>(data);
    }
    // データ検索
    static public T_dragonradar_data GetFromDragonBallId(string dragon_ball_id)
    {
        // First entry with this dragon ball id, or null when none match.
        return data.Find(item => item.dragon_ball_id == dragon_ball_id);
    }
    // パース
    static public void ParseJson(LitJson.JsonData json)
    {
        List<T_dragonradar_data> temp_data = new List<T_dragonradar_data>();
        for (var i = 0; i < json.Count; ++i)
        {
            var json_data = json[i];
            string dragon_ball_id = string.Empty;
            string card_id = string.Empty;
            // Missing fields stay empty strings. Every object is kept, including repeated ids, and
            // lookups return the first.
            if (json_data.GetField("dragon_ball_id") != null)
            {
                dragon_ball_id = json_data.GetField("dragon_ball_id").ToString();
            }
            if (json_data.GetField("card_id") != null)
            {
                card_id = json_data.GetField("card_id").ToString();
            }
            temp_data.Add(new T_dragonradar_data(dragon_ball_id, card_id));
        }
        // Replaced whole on each parse; nothing is merged with the previous list.
        data = temp_data;
    }
}

/// <summary>
/// Holds a gasha id, its playable count and a type string.
/// </summary>
public class T_gasha_count_data
{
    public string gasha_id;
    public int playable_count;
    public string type;

    // コンストラクタ
    public T_gasha_count_data()
    {
        // The default constructor sets empty strings and a zero count rather than leaving the
        // strings null.
        gasha_id         = string.Empty;
        playable_count   = 0;
        type = string.Empty;
    }
    public T_gasha_count_data(string gasha_id, int playable_count, string type)
    {
        this.gasha_id = gasha_id;
        this.playable_count = playable_count;
        this.type = type;
    }
}
