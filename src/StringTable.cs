/*
 * Supplies localized strings and language-specific asset paths through a lazily created singleton.
 * The constructor picks the language from PlayerPrefs, defaulting to French or English from the
 * system language, then loads a built-in table from Resources and an update table from a save
 * file. GetText looks in the update table before the built-in one, and GetBuiltInFilePath rewrites
 * image, ssa and prefab paths for French and Italian. The language can be changed with
 * SetLanguage, but the tables follow it only after Load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class StringTable : BaseSaveFileManager
{
    //言語
    public enum Localize
    {
        JP,
        EN,
        FR,
        IT,
    }

    /// <summary>
    /// Save-file names for the update tables that LoadUpdateTable reads and SaveUpdateTable writes.
    /// </summary>
    static readonly string DATA_NAME_JP = "txt_jp.xml";
    static readonly string DATA_NAME_EN = "txt_en.xml";
    static readonly string DATA_NAME_FR = "txt_fr.xml";
    static readonly string DATA_NAME_IT = "txt_it.xml";

    /// <summary>
    /// Resources paths, without extension, of the string tables bundled with the build.
    /// </summary>
    static readonly string BUILT_IN_DATA_PATH_JP = "Text/jp/strings";
    static readonly string BUILT_IN_DATA_PATH_EN = "Text/en/strings";
    static readonly string BUILT_IN_DATA_PATH_FR = "Text/fr/strings";
    static readonly string BUILT_IN_DATA_PATH_IT = "Text/it/strings";

    /// <summary>
    /// Map a prefab path prefix to its language-specific copy; filled by the constructor and read
    /// by GetBuiltInFilePath.
    /// </summary>
    static Hashtable _FRPrefabList = new Hashtable();
    static Hashtable _ITPrefabList = new Hashtable();


    protected static StringTable instance;
    private Localize m_Localize = Localize.EN;
    private Dictionary<string, string> m_StringTable = new Dictionary<string, string>();
    /// <summary>
    /// Takes precedence over m_StringTable in lookups. Either table can become null, this one when
    /// the save file gives no text and m_StringTable after a successful LoadAssetbundle, and the
    /// lookups check for that.
    /// </summary>
    private Dictionary<string, string> m_StringUpdateTable = new Dictionary<string, string>();

    private StringTable()
    {
        // -1 means no choice has been saved yet. The first run picks 1 when the system language is
        // French and 0 otherwise, and stores it so later runs keep that choice.
        int language = PlayerPrefs.GetInt("SAVE_LANGUAGE_VALUE", -1);
        if (language == -1)
        {
            if (Application.systemLanguage == SystemLanguage.French)
            {
                language = 1;
            }
            else
            {
                language = 0;
            }
            PlayerPrefs.SetInt("SAVE_LANGUAGE_VALUE", language);
        }

        // Only 0, 1 and 2 map to a language. JP is never chosen here, and any other stored value
        // leaves the field at its EN default.
        switch (language)
        {
            case 0:
                m_Localize = Localize.EN;
                break;
            case 1:
                m_Localize = Localize.FR;
                break;
            case 2:
                m_Localize = Localize.IT;
                break;
        }
        
        // Runs before the prefab tables are filled, which is fine because Load does not read them.
        Load();

        // The tables are static, so they are cleared before refilling; Hashtable.Add throws on a
        // key that is already present.
        _FRPrefabList.Clear();
        _FRPrefabList.Add("prefab/menu_state/MenuStateHome", "prefab/menu_state/MenuStateHome_FR");
        _FRPrefabList.Add("prefab/menu_state/MenuStateBattleTop", "prefab/menu_state/MenuStateBattleTop_FR");
        _FRPrefabList.Add("prefab/menu_state/MenuStateBattleDeckSelect", "prefab/menu_state/MenuStateBattleDeckSelect_FR");
        _FRPrefabList.Add("prefab/menu_state/MenuStateTitle", "prefab/menu_state/MenuStateTitle_FR");
        _FRPrefabList.Add("prefab/battle/UICanvasAnchored", "prefab/battle/UICanvasAnchored_FR");
        _FRPrefabList.Add("prefab/battle/BattleAreaPrefab_Enemy", "prefab/battle/BattleAreaPrefab_Enemy_FR");
        _FRPrefabList.Add("prefab/battle/BattleAreaPrefab_Player", "prefab/battle/BattleAreaPrefab_Player_FR");
        _FRPrefabList.Add("prefab/battle/HeroAreaPrefab", "prefab/battle/HeroAreaPrefab_FR");
        _FRPrefabList.Add("prefab/battle/DropAreaPrefab", "prefab/battle/DropAreaPrefab_FR");
        _FRPrefabList.Add("prefab/battle/ComboAreaPrefab","prefab/battle/ComboAreaPrefab_FR");
        _FRPrefabList.Add("prefab/battle/Card", "prefab/battle/Card_FR");
        _FRPrefabList.Add("prefab/battle/HeroCard", "prefab/battle/HeroCard_FR");
        _FRPrefabList.Add("prefab/battle/DebugCard", "prefab/battle/DebugCard_FR");
        _FRPrefabList.Add("prefab/battle/DebugHeroCard", "prefab/battle/DebugHeroCard_FR");
        _FRPrefabList.Add("prefab/common/CanvasCardDetailPrefab", "prefab/common/CanvasCardDetailPrefab_FR");
        
        _FRPrefabList.Add("prefab/menu_state/MenuStateFreeBattleSelectCpu", "prefab/menu_state/MenuStateFreeBattleSelectCpu_FR");
        
        _ITPrefabList.Clear();
        _ITPrefabList.Add("prefab/menu_state/MenuStateHome", "prefab/menu_state/MenuStateHome_IT");
        _ITPrefabList.Add("prefab/menu_state/MenuStateBattleTop", "prefab/menu_state/MenuStateBattleTop_IT");
        _ITPrefabList.Add("prefab/menu_state/MenuStateBattleDeckSelect", "prefab/menu_state/MenuStateBattleDeckSelect_IT");
        _ITPrefabList.Add("prefab/menu_state/MenuStateTitle", "prefab/menu_state/MenuStateTitle_IT");
        _ITPrefabList.Add("prefab/battle/UICanvasAnchored", "prefab/battle/UICanvasAnchored_IT");
        _ITPrefabList.Add("prefab/battle/BattleAreaPrefab_Enemy", "prefab/battle/BattleAreaPrefab_Enemy_IT");
        _ITPrefabList.Add("prefab/battle/BattleAreaPrefab_Player", "prefab/battle/BattleAreaPrefab_Player_IT");
        _ITPrefabList.Add("prefab/battle/HeroAreaPrefab", "prefab/battle/HeroAreaPrefab_IT");
        _ITPrefabList.Add("prefab/battle/DropAreaPrefab", "prefab/battle/DropAreaPrefab_IT");
        _ITPrefabList.Add("prefab/battle/ComboAreaPrefab","prefab/battle/ComboAreaPrefab_IT");
        _ITPrefabList.Add("prefab/battle/Card", "prefab/battle/Card_IT");
        _ITPrefabList.Add("prefab/battle/HeroCard", "prefab/battle/HeroCard_IT");
        _ITPrefabList.Add("prefab/battle/DebugCard", "prefab/battle/DebugCard_IT");
        _ITPrefabList.Add("prefab/battle/DebugHeroCard", "prefab/battle/DebugHeroCard_IT");
        _ITPrefabList.Add("prefab/common/CanvasCardDetailPrefab", "prefab/common/CanvasCardDetailPrefab_IT");
        
        _ITPrefabList.Add("prefab/menu_state/MenuStateFreeBattleSelectCpu", "prefab/menu_state/MenuStateFreeBattleSelectCpu_IT");
        
    }

    /// <summary>
    /// Built on first access, which also reads PlayerPrefs and loads both tables.
    /// </summary>
    public static StringTable Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new StringTable();
                if (instance == null)
                {
                    Debug.LogError("Instance Error");
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// A key found in neither table yields "None:" plus the key, so a missing string shows as
    /// visible text instead of throwing.
    /// </summary>
    public string GetText(string name)
    {
        if (m_StringUpdateTable != null && m_StringUpdateTable.ContainsKey(name))
        {
            return m_StringUpdateTable[name];
        }
        if (m_StringTable != null && m_StringTable.ContainsKey(name))
        {
            return m_StringTable[name];
        }
        return "None:" + name;
    }

    /// <summary>
    /// Same lookup order as GetText, but a miss returns false and sets text to string.Empty.
    /// </summary>
    public bool GetText(string name, ref string text)
    {
        if (m_StringUpdateTable != null && m_StringUpdateTable.ContainsKey(name))
        {
            text = m_StringUpdateTable[name];
            return true;
        }
        if (m_StringTable != null && m_StringTable.ContainsKey(name))
        {
            text = m_StringTable[name];
            return true;
        }
        text = string.Empty;
        return false;
    }

    /// <summary>
    /// string.Format throws FormatException if the text refers to more arguments than were passed,
    /// for example "{1}" with one argument.
    /// </summary>
    public string GetFormat(string name, params object[] args)
    {
        string temp = GetText(name);
        return string.Format(temp, args);
    }

    

    /// <summary>
    /// Card, cut-in and battle-background images go to comlang_image for every language. For FR and
    /// IT, other image/ and ssa/ paths move to image_FR/ssa_FR or image_IT/ssa_IT, and prefab/
    /// paths are swapped using the first matching entry in that language's table. JP and EN paths,
    /// and prefab paths with no match, come back unchanged.
    /// </summary>
    public string GetBuiltInFilePath(string path)
    {
        string ret = path;

        // storyカード
        if (path.StartsWith("image/card/"))
        {
            ret = path.Replace("image/card/", "comlang_image/card/");
        }
        // カットインキャラ
        else if (path.StartsWith("image/cutin/"))
        {
            ret = path.Replace("image/cutin/", "comlang_image/cutin/");
        }
        // バトル背景
        else if (path.StartsWith("image/battle_bg/"))
        {
            ret = path.Replace("image/battle_bg/", "comlang_image/battle_bg/");
        }
        // 言語ごとの画像
        else
        {
            switch (m_Localize)
            {
                case Localize.FR:
                    if (path.StartsWith("image/"))
                    {
                        ret = path.Replace("image/", "image_FR/");
                    }
                    else if (path.StartsWith("ssa/"))
                    {
                        ret = path.Replace("ssa/", "ssa_FR/");
                    }
                    else if (path.StartsWith("prefab/"))
                    {
                        // Hashtable enumeration order is not defined, so whichever matching key is
                        // met first wins. Keys therefore should not be prefixes of one another:
                        // "prefab/battle/Card" would also match any longer path that begins with
                        // it.
                        foreach (DictionaryEntry table in _FRPrefabList)
                        {
                            if (path.StartsWith(((string)table.Key)))
                            {
                                ret = path.Replace((string)table.Key, (string)table.Value);
                                break;
                            }
                        }
                    }
                    break;
                case Localize.IT:
                    if (path.StartsWith("image/"))
                    {
                        ret = path.Replace("image/", "image_IT/");
                    }
                    else if (path.StartsWith("ssa/"))
                    {
                        ret = path.Replace("ssa/", "ssa_IT/");
                    }
                    else if (path.StartsWith("prefab/"))
                    {
                        foreach (DictionaryEntry table in _ITPrefabList)
                        {
                            if (path.StartsWith(((string)table.Key)))
                            {
                                ret = path.Replace((string)table.Key, (string)table.Value);
                                break;
                            }
                        }
                    }
                    break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Only the field changes: nothing is reloaded or written to PlayerPrefs. GetBuiltInFilePath
    /// uses the new language at once, but the string tables stay in the old one until Load is
    /// called.
    /// </summary>
    public void SetLanguage(Localize localize)
    {
        m_Localize = localize;
    }

    public Localize GetLanguage()
    {
        return m_Localize;
    }

    /// <summary>
    /// Replaces the built-in table from Resources, then the update table from the save file, both
    /// for the current m_Localize.
    /// </summary>
    public void Load()
    {
        string tablePath = GetBuiltInDataPath(m_Localize);
        if (tablePath != null && tablePath != string.Empty)
        {
            this.m_StringTable = LoadTextAssetTable(tablePath);
        }
        else
        {
            Debug.LogWarning("Failed StringTable.Load !!!!!");
        }
        LoadUpdateTable();
    }

    public void LoadUpdateTable()
    {
        string tablePath = GetDataName(m_Localize);
        if (tablePath != null && tablePath != string.Empty)
        {
            // Stores null when the save file gives no text; GetText then answers from the built-in
            // table alone.
            m_StringUpdateTable = LoadTextUpdateTable(tablePath);
        }
        else
        {
            Debug.LogWarning("Failed StringTable.LoadUpdateTable !!!!!");
        }
    }

    /// <summary>
    /// The resource must exist as a TextAsset; otherwise the cast yields null and ToString throws.
    /// </summary>
    private Dictionary<string, string> LoadTextAssetTable(string table_path)
    {
        Object obj = Resources.Load(table_path);
        TextAsset TextData = Resources.Load(table_path) as TextAsset;

        string TableString = TextData.ToString();

        return LoadTable(TableString);
    }

    private Dictionary<string, string> LoadTextUpdateTable(string table_path)
    {
        string TableString = BaseSaveFileManager._Read(table_path);
        if (TableString != null && TableString != string.Empty)
        {
            return LoadTable(TableString);
        }
        return null;
    }

    /// <summary>
    /// Collects every element named "string" at any depth, keyed by its name attribute, with its
    /// inner text as the value. If a name repeats, the later element wins. For &lt;string
    /// name="ok"&gt;OK&lt;/string&gt; the entry is "ok" mapped to "OK".
    /// </summary>
    private Dictionary<string, string> LoadTable(string xml)
    {
        Dictionary<string, string> ret = new Dictionary<string, string>();

        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched during parsing.
        xmlDoc.XmlResolver = null;
        // Malformed text makes LoadXml throw XmlException, which is not caught here.
        xmlDoc.LoadXml(xml);
        XmlNodeList list = xmlDoc.GetElementsByTagName("string");
        foreach (XmlElement el in list)
        {
            string name = el.GetAttribute("name");
            string text = el.InnerText;
            if (ret.ContainsKey(name))
            {
                ret[name] = text;
            }
            else
            {
                ret.Add(name, text);
            }
        }
        return ret;
    }

    /// <summary>
    /// Writes the raw text to that language's save file without parsing or reloading it, so the
    /// current tables change only when LoadUpdateTable next runs. Returns false when the language
    /// has no file name or when the write reports failure.
    /// </summary>
    public bool SaveUpdateTable(Localize localize, string str)
    {
        bool ret = true;
        string table_path = GetDataName(localize);
        if (table_path != null && table_path != string.Empty)
        {
            ret = BaseSaveFileManager._Write(table_path, str);
        }
        else
        {
            Debug.LogWarning("Failed StringTable.SaveUpdateTable !!!!! localize: " + localize);
            ret = false;
        }
        return ret;
    }

    /// <summary>
    /// A value outside the enum gets null and a warning, which Load then treats as a failed load.
    /// </summary>
    public static string GetBuiltInDataPath(Localize localize)
    {
        switch (localize)
        {
            case Localize.JP:
                return BUILT_IN_DATA_PATH_JP;
            case Localize.EN:
                return BUILT_IN_DATA_PATH_EN;
            case Localize.FR:
                return BUILT_IN_DATA_PATH_FR;
            case Localize.IT:
                return BUILT_IN_DATA_PATH_IT;
            default:
                Debug.LogWarning("Failed GetDataName !!!!! localize: " + localize);
                return null;
        }
    }

    /// <summary>
    /// A value outside the enum gets null and a warning, which LoadUpdateTable and SaveUpdateTable
    /// treat as a failure.
    /// </summary>
    public static string GetDataName(Localize localize)
    {
        switch (localize)
        {
            case Localize.JP:
                return DATA_NAME_JP;
            case Localize.EN:
                return DATA_NAME_EN;
            case Localize.FR:
                return DATA_NAME_FR;
            case Localize.IT:
                return DATA_NAME_IT;
            default:
                Debug.LogWarning("Failed GetDataName !!!!! localize: " + localize);
                return null;
        }
    }

    /// <summary>
    /// Parses the current language's built-in table into the update table. If it has at least one
    /// entry, the built-in table is set to null so lookups use only the update table, and the
    /// callback gets true. With no entries the callback gets false and the old built-in table
    /// stays. The callback runs before this method returns.
    /// </summary>
    public void LoadAssetbundle(System.Action<bool> endCallBack)
    {
        TextAsset textasset = Resources.Load<TextAsset>(GetBuiltInDataPath(m_Localize));
        m_StringUpdateTable = LoadTable(textasset.text);

        if (m_StringUpdateTable.Count <= 0)
        {
            endCallBack(false);
        }
        else
        {
            m_StringTable = null;
            endCallBack(true);
        }
    }
}
