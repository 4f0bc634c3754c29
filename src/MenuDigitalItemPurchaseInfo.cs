/*
 * Carries the fields the digital item purchase screen shows and sends, copied from one of six
 * master record types so the screen can treat every category through one shape. The screen creates
 * an instance, picks the SetParam overload that matches its category string, and then reads only
 * these fields. Every overload copies the same eleven values, renaming consume_money to money,
 * consume_jewel to jewel and clear_value to clear_val.
 */
using UnityEngine;

/// <summary>
/// デジタルアイテムの購入情報
/// </summary>
class MenuDigitalItemPurchaseInfo
{
    /** ID */
    public string id;

    /** デジタルアイテム名 */
    public string name;

    /** 必要なゼニーの数 */
    public int money;

    /** 必要な元気玉の数 */
    public int jewel;

    /** ソート順 */
    public int list_order;

    /** 解放条件文言ID */
    public string condition_text_id;

    /** 説明文言ID */
    public string info_text_id;

    /** アイテム名文言ID */
    public string name_text_id;

    /** バナー画像ID */
    public string banner_image_id;

    /** 解放条件 */
    public int condition_type_id;

    /** 解放条件達成値 */
    public string clear_val;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public MenuDigitalItemPurchaseInfo()
    {
        // These defaults keep an instance usable when no SetParam overload runs, as happens for a
        // category string the screen does not recognise: the text IDs stay empty and both costs
        // read as 0.
        id = string.Empty;
        name = string.Empty;
        money = 0;
        jewel = 0;
        list_order = 0;
        condition_text_id = string.Empty;
        info_text_id = string.Empty;
        name_text_id = string.Empty;
        banner_image_id = string.Empty;
        condition_type_id = 0;
        // clear_val holds a number as text. getClearNum on the purchase screen parses it with
        // int.Parse only when it is non-empty, so the default "0" gives a remaining count of 0 and
        // does not throw.
        clear_val = "0";
    }

    /// <summary>
    /// アイテムの購入情報のセッター
    /// </summary>
    /// <param name="obj"></param>
    public void SetParam(M_battle_bg obj)
    {
        // obj must not be null: a record missing from its table throws NullReferenceException on
        // this first read, before any field has changed.
        id = obj.id;
        name = obj.name;
        money = obj.consume_money;
        jewel = obj.consume_jewel;
        list_order = obj.list_order;
        condition_text_id = obj.condition_text_id;
        info_text_id = obj.info_text_id;
        name_text_id = obj.name_text_id;
        banner_image_id = obj.banner_image_id;
        condition_type_id = obj.condition_type_id;
        clear_val = obj.clear_value;
    }

    /// <summary>
    /// アイテムの購入情報のセッター
    /// </summary>
    /// <param name="obj"></param>
    public void SetParam(M_battle_effect obj)
    {
        // This uses the same mapping as the other overloads. The screen sees only these fields, so
        // a field added here has to be added to all six overloads to keep the categories
        // consistent.
        id = obj.id;
        name = obj.name;
        money = obj.consume_money;
        jewel = obj.consume_jewel;
        list_order = obj.list_order;
        condition_text_id = obj.condition_text_id;
        info_text_id = obj.info_text_id;
        name_text_id = obj.name_text_id;
        banner_image_id = obj.banner_image_id;
        condition_type_id = obj.condition_type_id;
        clear_val = obj.clear_value;
    }

    /// <summary>
    /// アイテムの購入情報のセッター
    /// </summary>
    /// <param name="obj"></param>
    public void SetParam(M_menu_char obj)
    {
        id = obj.id;
        name = obj.name;
        money = obj.consume_money;
        jewel = obj.consume_jewel;
        list_order = obj.list_order;
        condition_text_id = obj.condition_text_id;
        info_text_id = obj.info_text_id;
        name_text_id = obj.name_text_id;
        banner_image_id = obj.banner_image_id;
        condition_type_id = obj.condition_type_id;
        clear_val = obj.clear_value;
    }

    /// <summary>
    /// アイテムの購入情報のセッター
    /// </summary>
    /// <param name="obj"></param>
    public void SetParam(M_matching_message obj)
    {
        id = obj.id;
        name = obj.name;
        money = obj.consume_money;
        jewel = obj.consume_jewel;
        list_order = obj.list_order;
        condition_text_id = obj.condition_text_id;
        info_text_id = obj.info_text_id;
        name_text_id = obj.name_text_id;
        banner_image_id = obj.banner_image_id;
        condition_type_id = obj.condition_type_id;
        clear_val = obj.clear_value;
    }

    /// <summary>
    /// アイテムの購入情報のセッター
    /// </summary>
    /// <param name="obj"></param>
    public void SetParam(M_card_sleeve obj)
    {
        id = obj.id;
        name = obj.name;
        money = obj.consume_money;
        jewel = obj.consume_jewel;
        list_order = obj.list_order;
        condition_text_id = obj.condition_text_id;
        info_text_id = obj.info_text_id;
        name_text_id = obj.name_text_id;
        banner_image_id = obj.banner_image_id;
        condition_type_id = obj.condition_type_id;
        clear_val = obj.clear_value;
    }

    /// <summary>
    /// アイテムの購入情報のセッター
    /// </summary>
    /// <param name="obj"></param>
    public void SetParam(M_deck_slot obj)
    {
        // Deck slot records go through the same eleven-field copy, so a deck slot uses the same
        // cost and unlock-condition fields as every other category.
        id = obj.id;
        name = obj.name;
        money = obj.consume_money;
        jewel = obj.consume_jewel;
        list_order = obj.list_order;
        condition_text_id = obj.condition_text_id;
        info_text_id = obj.info_text_id;
        name_text_id = obj.name_text_id;
        banner_image_id = obj.banner_image_id;
        condition_type_id = obj.condition_type_id;
        clear_val = obj.clear_value;
    }
}
