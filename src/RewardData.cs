/*
 * Base for reward responses. Each subclass picks a JSON field name and calls parseJsonReward,
 * which turns every object in that array into a nested RewardData. Each entry is appended to
 * RewardDataList or handed to a callback supplied by the caller. RewardData carries currency
 * amounts, optional item ids and a start_at/end_at pair, and formats itself for display through
 * StringTable and the card and digital-item tables. RewardDataList only ever grows by appending,
 * so a caller that parses again into the same instance calls Clear first to drop the earlier
 * rewards.
 */
using LitJson;
using System;
using System.Collections.Generic;

public abstract class RewardDataBase
{
    /// <summary>
    /// A single reward entry. A start_at other than -1 marks a time-limited card, which is shown
    /// with the month and day taken from end_at.
    /// </summary>
    public class RewardData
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

        public int start_at;
        public int end_at;
        /// <summary>
        /// Defaults are zero amounts, empty-string ids and -1 for both times, so a default entry is
        /// not time-limited.
        /// </summary>
        public RewardData()
        {
            this.money = 0;
            this.jewel = 0;
            this.card_id = string.Empty;
            this.card_quantity = 0;
            this.battle_bg_id = string.Empty;
            this.battle_effect_id = string.Empty;
            this.menu_char_id = string.Empty;
            this.matching_message_id = string.Empty;
            this.card_sleeve_id = string.Empty;
            this.start_at = -1;
            this.end_at = -1;
        }

        /// <summary>
        /// Stores the arguments as given; parseJsonReward passes empty strings for absent ids and
        /// -1 for absent times.
        /// </summary>
        public RewardData(int money, int jewel, string card_id, int card_quantity, string battle_bg_id, string battle_effect_id, string menu_char_id, string matching_message_id, string card_sleeve_id, int start_at, int end_at)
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

            this.start_at = start_at;
            this.end_at = end_at;
        }

        /// <summary>
        /// Copies field by field; strings are immutable, so the copy can be changed without
        /// affecting obj, which must not be null.
        /// </summary>
        public RewardData(RewardData obj)
        {
            this.money = obj.money;
            this.jewel = obj.jewel;
            this.card_id = obj.card_id;
            this.card_quantity = obj.card_quantity;
            this.battle_bg_id = obj.battle_bg_id;
            this.battle_effect_id = obj.battle_effect_id;
            this.menu_char_id = obj.menu_char_id;
            this.matching_message_id = obj.matching_message_id;
            this.card_sleeve_id = obj.card_sleeve_id;

            this.start_at = obj.start_at;
            this.end_at = obj.end_at;
        }

        /// <summary>
        /// Returns one line for each item that is set and resolvable, joined by "\n" with no
        /// trailing newline. With multi_line, each line is wrapped in
        /// menu_infomation_receive_format_line; otherwise the item text is used as-is. Example:
        /// money 100 and jewel 5 give the money text, "\n", then the jewel text; an entry with
        /// money 0 and nothing else gives an empty string.
        /// </summary>
        public virtual string GetReceiveText(bool multi_line = false)
        {
            string text = string.Empty;
            StringTable instance = StringTable.Instance;

            // The delegate is chosen once, so the item checks below are the same for both layouts;
            // either delegate appends to the captured text.
            System.Action<string> action;

            if (multi_line)
            {
                string line_format = instance.GetText("menu_infomation_receive_format_line");
                action = delegate (string @add)
                {
                    if (text != string.Empty)
                    {
                        text = text + "\n";
                    }
                    text = text + string.Format(line_format, @add);
                };
            }
            else
            {
                action = delegate (string @add)
                {
                    if (text != string.Empty)
                    {
                        text = text + "\n";
                    }
                    text = text + @add;
                };
            }

            // Amounts show only when positive; a negative amount is left out here, though
            // IsExistData counts it.
            if (this.money > 0)
            {
                action(instance.GetFormat("menu_infomation_receive_format_money", new object[] { this.money }));
            }
            if (this.jewel > 0)
            {
                action(instance.GetFormat("menu_infomation_receive_format_jewel", new object[] { this.jewel }));
            }
            // The card line needs only the id; card_quantity just adds an optional suffix, unlike
            // ReceiveResultData, which also requires a positive quantity.
            if (this.card_id != "-1")
            {
                M_card card = CardTable.Get(this.card_id);
                if (card != null)
                {
                    // This is the third format argument. It stays empty when card_quantity is 0 or
                    // less; otherwise it is a space followed by the format_card_num text.
                    string message = string.Empty;
                    if (this.card_quantity > 0)
                    {
                        message = " " + StringTable.Instance.GetFormat("format_card_num", new object[] { card_quantity });
                    }

                    // start_at only selects the time-limited wording. The date shown comes from
                    // end_at, which is converted from Unix time and shifted by GetUtcOffset
                    // seconds before Month and Day are read.
                    if (this.start_at != -1)
                    {
                        DateTime dTime = UtilityFunc.ConvertUnixTimeToDateTime(this.end_at).AddSeconds(UtilityFunc.GetUtcOffset());

                        // The two branches differ only in the format key. Both pass the same five
                        // arguments: name, dictionary number, quantity suffix, month and day.
                        if (multi_line)
                        {
                            action(instance.GetFormat("menu_infomation_receive_format_card_time_limited",
                                new object[]
                                {
                                    instance.GetText(card.name_text_id),
                                    card.dictionary_number,
                                    message,
                                    dTime.Month,
                                    dTime.Day
                                }
                            ));
                        }
                        else
                        {
                            action(instance.GetFormat("menu_infomation_receive_format_card_time_limited_single_line",
                                new object[]
                                {
                                    instance.GetText(card.name_text_id),
                                    card.dictionary_number,
                                    message,
                                    dTime.Month,
                                    dTime.Day
                                }
                            ));
                        }
                    }
                    else
                    {
                        action(instance.GetFormat("menu_infomation_receive_format_card", 
                            new object[] {
                                instance.GetText(card.name_text_id),
                                card.dictionary_number,
                                message
                            }));
                    }
                }
            }
            // Each digital item follows the same pattern: a "-1" id skips it, and a failed table
            // lookup drops it without a line.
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
                M_matching_message matchingText = DigitalItemMatchingMessageTable.Get(this.matching_message_id);
                if (matchingText != null)
                {
                    action(instance.GetFormat("menu_infomation_receive_format_matching_message", new object[] { instance.GetText(matchingText.name_text_id) }));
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
            return text;
        }

        /// <summary>
        /// True if any amount is nonzero or any id differs from "-1"; start_at and end_at are not
        /// considered.
        /// </summary>
        public virtual bool IsExistData()
        {
            return ((((this.money != 0) || (this.jewel != 0)) || (((this.card_id != "-1") || (this.card_quantity != 0)) || (this.battle_bg_id != "-1"))) || (((this.battle_effect_id != "-1") || (this.menu_char_id != "-1")) || (this.matching_message_id != "-1")) || (this.card_sleeve_id != "-1"));
        }
    }

    /// <summary>
    /// Each subclass in this code implements this by calling parseJsonReward with its own field
    /// name.
    /// </summary>
    public abstract void ParseJson(JsonData json);

    /// <summary>
    /// Filled by parseJsonReward when no callback is given.
    /// </summary>
    public List<RewardData> RewardDataList = new List<RewardData>();

    public RewardDataBase()
    {
        this.Clear();
    }

    public void Clear()
    {
        this.RewardDataList.Clear();
    }

    /// <summary>
    /// Reads the array under field_name and builds one RewardData for each JSON object element.
    /// Without reflection_proc, each entry is appended to RewardDataList. With it, the callback
    /// receives the raw element and the entry, and the list is left untouched, so the callback
    /// decides where results go. A missing field logs a warning and adds nothing.
    /// </summary>
    protected void parseJsonReward(JsonData json, string field_name, Action<JsonData, RewardData> reflection_proc = null)
    {
        bool error = false;
        // Only flags a warning; a null json yields no field below.
        if ((json == null) || (json.GetJsonType() == JsonType.None))
        {
            error = true;
        }

        JsonData characterQuestData = json.GetField(field_name);
        bool flag = reflection_proc != null;
        if (characterQuestData != null)
        {
            for (int i = 0; i < characterQuestData.Count; i++)
            {
                // Elements that are not JSON objects, such as numbers or nested arrays, are
                // skipped without a warning.
                JsonData data = characterQuestData[i];
                if (data.GetJsonType() != JsonType.Object)
                {
                    continue;
                }

                // 一旦全てリセット
                int money = 0;
                int jewel = 0;
                string card_id = string.Empty;
                int card_quantity = 0;
                string battle_bg_id = string.Empty;
                string battle_effect_id = string.Empty;
                string menu_char_id = string.Empty;
                string matching_message_id = string.Empty;
                string card_sleeve_id = string.Empty;

                int start_at = -1;
                int end_at = -1;

                // money and jewel go through Int32.Parse of the text form, so both 100 and "100"
                // are accepted. card_quantity, start_at and end_at below use a direct (int) cast
                // and must be JSON integers.
                JsonData binderData = data.GetField("money");
                if (binderData != null)
                {
                    money = System.Int32.Parse(binderData.ToString());
                }
                binderData = data.GetField("jewel");
                if (binderData != null)
                {
                    jewel = System.Int32.Parse(binderData.ToString());
                }
                binderData = data.GetField("card_id");
                if (binderData != null)
                {
                    card_id = binderData.ToString();
                }
                binderData = data.GetField("card_quantity");
                if (binderData != null)
                {
                    card_quantity = (int)binderData;
                }
                binderData = data.GetField("battle_bg_id");
                if (binderData != null)
                {
                    battle_bg_id = binderData.ToString();
                }
                binderData = data.GetField("battle_effect_id");
                if (binderData != null)
                {
                    battle_effect_id = binderData.ToString();
                }
                binderData = data.GetField("menu_char_id");
                if (binderData != null)
                {
                    menu_char_id = binderData.ToString();
                }
                binderData = data.GetField("matching_message_id");
                if (binderData != null)
                {
                    matching_message_id = binderData.ToString();
                }
                binderData = data.GetField("card_sleeve_id");
                if (binderData != null)
                {
                    card_sleeve_id = binderData.ToString();
                }
                binderData = data.GetField("start_at");
                if (binderData != null)
                {
                    start_at = (int)binderData;
                }
                binderData = data.GetField("end_at");
                if (binderData != null)
                {
                    end_at = (int)binderData;
                }

                // flag was computed once before the loop; both branches build the same RewardData.
                if (!flag)
                {
                    this.RewardDataList.Add(new RewardData(money, jewel, card_id, card_quantity, battle_bg_id, battle_effect_id, menu_char_id, matching_message_id, card_sleeve_id, start_at, end_at));
                }
                else
                {
                    reflection_proc(data, new RewardData(money, jewel, card_id, card_quantity, battle_bg_id, battle_effect_id, menu_char_id, matching_message_id, card_sleeve_id, start_at, end_at));
                }
            }
        }
        // 取得データが存在しない場合
        else
        {
            error = true;
        }

        // The warning is logged for a null or untyped json as well as for a missing field; it does
        // not remove entries already parsed above.
        if (error)
        {
            UnityEngine.Debug.LogWarning("Failed " + field_name + " !!!!! json:" + json);
        }
    }
}
