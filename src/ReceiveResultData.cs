/*
 * Holds one received reward (currency amounts plus optional item ids), builds a list of them from
 * server JSON, and turns each into display text. ParseJson starts every entry from the private
 * constructor's defaults and overwrites only the fields present in the JSON, so an absent id stays
 * "-1" and an absent amount stays 0. IsExistData and GetReceiveText both rely on these sentinels:
 * "-1" means no item of that kind and 0 means no amount. Display names come from StringTable and
 * from the card and digital-item tables, looked up by id.
 */
using LitJson;
using System;
using System.Collections.Generic;

internal class ReceiveResultData
{
    public int money;
    public int jewel;
    public string card_id;
    public int card_quantity;
    public string battle_bg_id;
    public string battle_effect_id;
    public string menu_char_id;
    public string matching_message_id;
    public string card_sleeve_id;

    /// <summary>
    /// Used only by ParseJson, so every field starts at its sentinel; "-1" marks an unset id, which
    /// GetReceiveText and IsExistData test for.
    /// </summary>
    private ReceiveResultData()
    {
        this.money = 0;
        this.jewel = 0;
        this.card_id = "-1";
        this.card_quantity = 0;
        this.battle_bg_id = "-1";
        this.battle_effect_id = "-1";
        this.menu_char_id = "-1";
        this.matching_message_id = "-1";
        this.card_sleeve_id = "-1";
    }

    public ReceiveResultData(int money, int jewel, string card_id, int card_quantity, string battle_bg_id, string battle_effect_id, string menu_char_id, string matching_message_id, string card_sleeve_id)
    {
        this.money = money;
        this.jewel = jewel;
        this.card_id = card_id;
        this.card_quantity = card_quantity;
        this.battle_bg_id = battle_bg_id;
        this.battle_effect_id = battle_effect_id;
        this.menu_char_id = menu_char_id;
        this.matching_message_id = matching_message_id;
        this.card_sleeve_id = card_sleeve_id;
    }

    /// <summary>
    /// Expects an array under the "ReceiveResultData" key and returns one entry per element, in the
    /// same order; an empty array gives an empty list. Numeric fields use a direct (int) cast,
    /// which LitJson allows only for values stored as integers. Id fields use ToString, so numeric
    /// and string ids both end up as text.
    /// </summary>
    public static List<ReceiveResultData> ParseJson(JsonData data)
    {
        JsonData json = data.GetField("ReceiveResultData");
        List<ReceiveResultData> list = new List<ReceiveResultData>();
        for (int i = 0; i < json.Count; i++)
        {
            JsonData field = json[i];
            ReceiveResultData item = new ReceiveResultData();
            JsonData value = field.GetField("money");
            // A missing key leaves the default in place, so an element with only some fields still
            // yields an entry.
            if (value != null)
            {
                item.money = (int)value;
            }
            value = field.GetField("jewel");
            if (value != null)
            {
                item.jewel = (int)value;
            }
            value = field.GetField("card_id");
            if (value != null)
            {
                item.card_id = value.ToString();
            }
            value = field.GetField("card_quantity");
            if (value != null)
            {
                item.card_quantity = (int)value;
            }
            value = field.GetField("card_id");
            if (value != null)
            {
                item.card_id = value.ToString();
            }
            value = field.GetField("battle_bg_id");
            if (value != null)
            {
                item.battle_bg_id = value.ToString();
            }
            value = field.GetField("battle_effect_id");
            if (value != null)
            {
                item.battle_effect_id = value.ToString();
            }
            value = field.GetField("menu_char_id");
            if (value != null)
            {
                item.menu_char_id = value.ToString();
            }
            value = field.GetField("matching_message_id");
            if (value != null)
            {
                item.matching_message_id = value.ToString();
            }
            value = field.GetField("card_sleeve_id");
            if (value != null)
            {
                item.card_sleeve_id = value.ToString();
            }
            list.Add(item);
        }
        return list;
    }

    /// <summary>
    /// True when at least one entry carries data. Find returns null for an empty list or when every
    /// entry is empty, and either case gives false.
    /// </summary>
    public static bool IsExistData(List<ReceiveResultData> data)
    {
        return (data.Find(delegate (ReceiveResultData _data)
        {
            return _data.IsExistData();
        }) != null);
    }

    /// <summary>
    /// Any nonzero amount or any id other than "-1" counts as data. Amounts are tested for != 0
    /// here, while GetReceiveText prints them only when they are &gt; 0.
    /// </summary>
    public bool IsExistData()
    {
        return ((((this.money != 0) || (this.jewel != 0)) || (((this.card_id != "-1") || (this.card_quantity != 0)) || (this.battle_bg_id != "-1"))) || (((this.battle_effect_id != "-1") || (this.menu_char_id != "-1")) || (this.matching_message_id != "-1")) || (this.card_sleeve_id != "-1"));
    }

    /// <summary>
    /// Builds one line for each item that is set and resolvable, wraps each in the
    /// menu_infomation_receive_format_line pattern, and joins them with "\n". An entry whose table
    /// lookup returns null is skipped without a line.
    /// </summary>
    public string GetReceiveText()
    {
        string text = string.Empty;
        StringTable instance = StringTable.Instance;
        string line_format = instance.GetText("menu_infomation_receive_format_line");
        // Captures text by closure, so each call appends to the same string; the newline goes
        // before every line except the first.
        Action<string> action = delegate (string @add) {
            if (text != string.Empty)
            {
                text = text + "\n";
            }
            text = text + string.Format(line_format, @add);
        };
        if (this.money > 0)
        {
            action(instance.GetFormat("menu_infomation_receive_format_money", new object[] { this.money }));
        }
        if (this.jewel > 0)
        {
            action(instance.GetFormat("menu_infomation_receive_format_jewel", new object[] { this.jewel }));
        }
        // A card needs both an id and a positive quantity; the quantity is formatted on its own
        // and passed as the third argument.
        if ((this.card_id != "-1") && (this.card_quantity > 0))
        {
            M_card card = CardTable.Get(this.card_id);
            if (card != null)
            {
                action(instance.GetFormat("menu_infomation_receive_format_card", new object[] { instance.GetText(card.name_text_id), card.dictionary_number, instance.GetFormat("menu_infomation_receive_format_card_num", new object[] { this.card_quantity }) }));
            }
        }
        if (this.battle_bg_id != "-1")
        {
            M_battle_bg battleBg = DigitalItemBattleBgTable.Get(this.battle_bg_id);
            if (battleBg != null)
            {
                action(instance.GetFormat("menu_infomation_receive_format_battle_bg", new object[] { instance.GetText(battleBg.name_text_id) }));
            }
        }
        if (this.battle_effect_id != "-1")
        {
            M_battle_effect effect = DigitalItemBattleEffectTable.Get(this.battle_effect_id);
            if (effect != null)
            {
                action(instance.GetFormat("menu_infomation_receive_format_battle_effect", new object[] { instance.GetText(effect.name_text_id) }));
            }
        }
        if (this.menu_char_id != "-1")
        {
            M_menu_char menuChar = DigitalItemMenuCharTable.Get(this.menu_char_id);
            if (menuChar != null)
            {
                action(instance.GetFormat("menu_infomation_receive_format_menu_char", new object[] { instance.GetText(menuChar.name_text_id) }));
            }
        }
        if (this.matching_message_id != "-1")
        {
            M_matching_message matchingMessage = DigitalItemMatchingMessageTable.Get(this.matching_message_id);
            if (matchingMessage != null)
            {
                action(instance.GetFormat("menu_infomation_receive_format_matching_message", new object[] { instance.GetText(matchingMessage.name_text_id) }));
            }
        }
        if (this.card_sleeve_id != "-1")
        {
            M_card_sleeve cardSleeve = DigitalItemCardSleeveTable.Get(this.card_sleeve_id);
            if (cardSleeve != null)
            {
                action(instance.GetFormat("menu_infomation_receive_format_card_sleeve", new object[] { instance.GetText(cardSleeve.name_text_id) }));
            }
        }
        // Always ends with "\n". Money 500 alone gives the line-formatted money text followed by
        // "\n", and an entry with nothing set gives just "\n".
        return (text + "\n");
    }
}
