using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Keeps up to MAX_NUM friend names in the static list data and saves them to FILE_NAME as fixed
/// slots of characters.
/// </summary>
class FriendNameManager : ParamSaveLoad
{
    /// <summary>
    /// Caps the number of names Add accepts and sets how many slots Save writes.
    /// </summary>
    private const int MAX_NUM = 12;

    static readonly string FILE_NAME = "FriendNameData"; //!< 保存するファイルの名前

    public static List<string> data = new List<string>();

    private static FriendNameManager instance;
    private FriendNameManager()
    {
    }
    public static FriendNameManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FriendNameManager();
            }
            return instance;
        }
    }

    //!< インスタンスを削除する
    public static void DeleteInstance()
    {
        instance = null;
    }

    //!< 名前追加
    public static bool Add(string name)
    {
        // With 12 names already held, the name is not added and false is returned.
        if (data.Count < MAX_NUM) {
            data.Add(name);
            return true;
        }
        return false;
    }

    //!< 名前削除
    public static void Delete(string name)
    {
        // Only the first entry equal to name is removed, so a duplicate name stays in the list.
        for (int i = 0; i < data.Count; ++i) {
            if (data[i] == name) {
                data.Remove(data[i]);
                break;
            }
        }
    }

    //!< セーブデータが存在するか
    public static bool IsSaveDataExist()
    {
        return IsExist(FILE_NAME);
    }

    //!< セーブデータを削除する
    public static bool DataDelete()
    {
        if (!DataDelete(FILE_NAME))
        {
            return false;
        }
        return true;
    }
    //!< ロード
    public static bool Load()
    {
        List<char[]> dataArray = Load<List<char[]>>(FILE_NAME);

        // On a failed load, data is left unchanged.
        if (dataArray == null)
        {
            Debug.LogError("Failded Load " + FILE_NAME);
            return false;
        }

        data.Clear();
        for (int i = 0; i < dataArray.Count; ++i) {
            // A slot starting with '/' is still Save's padding and is read as empty, so it is
            // skipped.
            if (dataArray[i][0] != '/') {
                data.Add(UtilityFunc.CharArrayToString(dataArray[i]));
            }
        }

        return true;
    }

    //!< セーブ
    public static bool Save()
    {
        List<char[]> dataArray = new List<char[]>();

        // Every save writes all 12 slots of ten '/' characters, so empty slots are stored as
        // padding.
        for (int i = 0; i < MAX_NUM; ++i) {
            char[] d = Enumerable.Repeat('/', 10).ToArray();
            dataArray.Add(d);
        }

        for (int i = 0; i < data.Count; ++i) {
            char[] d = Enumerable.Repeat('/', 10).ToArray();
            // The name's characters are copied into the padded slot by UtilityFunc.
            UtilityFunc.CharArrayToCharArray(ref d, data[i].ToCharArray());
            dataArray[i] = d;
        }

        if (!Save<List<char[]>>(FILE_NAME, dataArray))
        {
            Debug.Log("Failded Save " + FILE_NAME);

            return false;
        }

        return true;
    }
}
