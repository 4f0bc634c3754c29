/*
 * Models one granted reward as two currency amounts plus optional item ids, where "-1" marks an
 * absent id, and builds such objects from server JSON. RewardDistribution merges a batch by
 * summing the currencies and splitting every item into its own Reward, so each result entry
 * carries one kind of grant. GetRewardText renders one entry as localized text by looking names up
 * in the item tables. ScanReward adds a stamp count to the same fields and fills them from one
 * JSON object.
 */
using System.Collections.Generic;
using LitJson;
using System.Linq;

public class Reward
{
  //----------- 変数 ------------
  // 所持金
  public int zenny = 0;
  // 元気玉
  public int genkidama = 0;

  // カード
  public string card_id = "-1";
  /// <summary>
  /// card_quantity matters only alongside a real card_id; RewardDistribution drops cards whose
  /// quantity is zero or less.
  /// </summary>
  public int card_quantity = 0;

  // バトル背景
  public string battle_bg_id = "-1";
  // バトルエフェクト
  public string battle_effect_id = "-1";
  // メニューキャラ
  public string menu_char_id = "-1";
  // マッチングメッセージ
  public string matching_message_id = "-1";
  // カードスリーブ
  public string card_sleeve_id = "-1";

  public Reward()
  {
    // Clear is virtual, so for a ScanReward this call already runs the override during base
    // construction.
    Clear();
  }

  // 初期化処理
  public virtual void Clear()
  {
    // 所持金
    zenny = 0;
    // 元気玉
    genkidama = 0;

    // カード
    card_id = "-1";
    card_quantity = 0;

    // バトル背景
    battle_bg_id = "-1";
    // バトルエフェクト
    battle_effect_id = "-1";
    // メニューキャラ
    menu_char_id = "-1";
    // マッチングメッセージ
    matching_message_id = "-1";
    // カードスリーブ
    card_sleeve_id = "-1";
  }

  // JSON値解析
  public static Reward ParseJson(LitJson.JsonData json)
  {
    // Fields absent from the JSON keep the defaults set by Clear: 0 for amounts and "-1" for ids.
    Reward back = new Reward();

    // 所持金
    JsonData content;
    content = json.GetField("money");
    if (content != null)
    {
      // The server key "money" maps to zenny and "jewel" below maps to genkidama. Numbers here use
      // LitJson's explicit int conversion, which expects a JSON integer, rather than parsing text.
      back.zenny = (int)content;
    }

    // 元気玉
    content = json.GetField("jewel");
    if (content != null)
    {
      back.genkidama = (int)content;
    }

    // カード
    content = json.GetField("card_id");
    if (content != null)
    {
      back.card_id = content.ToString();
    }
    content = json.GetField("card_quantity");
    if (content != null)
    {
      back.card_quantity = (int)content;
    }

    // バトル背景
    content = json.GetField("battle_bg_id");
    if (content != null)
    {
      back.battle_bg_id = content.ToString();
    }

    // バトルエフェクト
    content = json.GetField("battle_effect_id");
    if (content != null)
    {
      back.battle_effect_id = content.ToString();
    }

    // メニューキャラ
    content = json.GetField("menu_char_id");
    if (content != null)
    {
      back.menu_char_id = content.ToString();
    }
    // マッチングメッセージ
    content = json.GetField("matching_message_id");
    if (content != null)
    {
      back.matching_message_id = content.ToString();
    }
    // カードスリーブ
    content = json.GetField("card_sleeve_id");
    if (content != null)
    {
      back.card_sleeve_id = content.ToString();
    }

    return back;
  }

  // JSON値解析
  public static List<Reward> ParseJsonArray(LitJson.JsonData json)
  {
    // A null array gives null rather than an empty list, so callers must check for it.
    if (json == null)
    {
      return null;
    }
    List<Reward> back = new List<Reward>();

    int list_num = json.Count;
    for (int i = 0; i < list_num; ++i)
    {
      back.Add(ParseJson(json[i]));
    }

    return back;
  }

  // 報酬を合わせる
  public static List<Reward> RewardDistribution(Reward reward)
  {
    List<Reward> list = new List<Reward>();
    list.Add(reward);
    // The single reward is wrapped in a one-item list so both overloads share the merge logic.
    return RewardDistribution(list);
  }
  public static List<Reward> RewardDistribution(List<Reward> reward)
  {
    // Null or empty input returns null, not an empty list.
    if (reward == null || reward.Count <= 0)
    {
      return null;
    }

    // 各数値をまとめる
    int zenny = 0;
    int genkidama = 0;
    List<System.Collections.Generic.KeyValuePair<string, int>> card_id = new List<System.Collections.Generic.KeyValuePair<string, int>>();
    List<string> battle_bg_id = new List<string>();
    List<string> battle_effect_id = new List<string>();
    List<string> menu_char_id = new List<string>();
    List<string> matching_message_id = new List<string>();
    List<string> card_sleeve_id = new List<string>();

    System.Action<List<string>, string> Collation_string = (list, id) =>
    {
      // Ids that are empty or "-1" mean nothing was granted, so they are skipped and never produce
      // an entry.
      if (string.IsNullOrEmpty(id) || id == "-1")
      {
        return;
      }
      if (list == null)
      {
        list = new List<string>();
      }
      list.Add(id);
    };
    System.Action<List<System.Collections.Generic.KeyValuePair<string, int>>, string, int> Collation_int = (list, id, num) =>
    {
      if (string.IsNullOrEmpty(id) || id == "-1")
      {
        return;
      }
      if (list == null)
      {
        list = new List<System.Collections.Generic.KeyValuePair<string, int>>();
      }
      list.Add(new System.Collections.Generic.KeyValuePair<string, int>(id, num));
    };

    for (int i = 0, i_len = reward.Count; i < i_len; ++i)
    {
      Reward data = reward[i];
      zenny += data.zenny;
      genkidama += data.genkidama;
      // Cards are kept as id and quantity pairs without merging, so two entries for the same card
      // stay two separate results.
      if (data.card_quantity > 0)
      {
        Collation_int(card_id, data.card_id, data.card_quantity);
      }
      Collation_string(battle_bg_id, data.battle_bg_id);
      Collation_string(battle_effect_id, data.battle_effect_id);
      Collation_string(menu_char_id, data.menu_char_id);
      Collation_string(matching_message_id, data.matching_message_id);
      Collation_string(card_sleeve_id, data.card_sleeve_id);
    }

    // リストへの展開をしやすくする
    System.Action<List<Reward>, System.Action<Reward>> Add = (target, proc) =>
    {
      Reward temp = new Reward();
      proc(temp);
      target.Add(temp);
    };
    System.Action<List<Reward>, int, System.Action<int, Reward>> Add_for = (target, length, proc) =>
    {
      for (int i = 0; i < length; ++i)
      {
        Reward temp = new Reward();
        proc(i, temp);
        target.Add(temp);
      }
    };

    // まとめる
    List<Reward> back = new List<Reward>();
    // Output order is fixed: one summed zenny entry, one summed genkidama entry, then cards,
    // battle backgrounds, effects, menu characters, matching messages and sleeves. Currency totals
    // of zero or less produce no entry. For input {zenny 100, card A x2} and {zenny 50, battle_bg
    // B}, the result is [zenny 150], [card A x2], [battle_bg B].
    if (zenny > 0)
    {
      Add(back, (_add) =>
      {
        _add.zenny = zenny;
      });
    }
    if (genkidama > 0)
    {
      Add(back, (_add) =>
      {
        _add.genkidama = genkidama;
      });
    }

    if (card_id != null)
    {
      Add_for(back, card_id.Count, (i, _add) =>
      {
        _add.card_id = card_id[i].Key;
        _add.card_quantity = card_id[i].Value;
      });
    }
    if (battle_bg_id != null)
    {
      Add_for(back, battle_bg_id.Count, (i, _add) =>
      {
        _add.battle_bg_id = battle_bg_id[i];
      });
    }
    if (battle_effect_id != null)
    {
      Add_for(back, battle_effect_id.Count, (i, _add) =>
      {
        _add.battle_effect_id = battle_effect_id[i];
      });
    }
    if (menu_char_id != null)
    {
      Add_for(back, menu_char_id.Count, (i, _add) =>
      {
        _add.menu_char_id = menu_char_id[i];
      });
    }
    if (matching_message_id != null)
    {
      Add_for(back, matching_message_id.Count, (i, _add) =>
      {
        _add.matching_message_id = matching_message_id[i];
      });
    }
    if (card_sleeve_id != null)
    {
      Add_for(back, card_sleeve_id.Count, (i, _add) =>
      {
        _add.card_sleeve_id = card_sleeve_id[i];
      });
    }

    return back;
  }

  // 受け取ったものを表示する
  public string GetRewardText(bool is_LB = false, bool ignor_quantity = false)
  {
    string back = string.Empty;

    StringTable str_tbl = StringTable.Instance;
    System.Action<string> Add = (add) =>
    {
      // A newline separates entries only when is_LB is set; otherwise the texts are joined
      // directly with no separator.
      if (back != string.Empty && is_LB)
      {
        back += "\n";
      }
      back += add;
    };

    // 所持金
    if (zenny > 0)
    {
      Add(str_tbl.GetFormat("menu_infomation_receive_format_money", zenny));
    }
    // 元気玉
    if (genkidama > 0)
    {
      Add(str_tbl.GetFormat("menu_infomation_receive_format_jewel", genkidama));
    }

    // カード
    if (card_id != "-1")
    {
      // With ignor_quantity a card is listed even at zero quantity, and its count suffix is left
      // off.
      if (card_quantity > 0 || ignor_quantity)
      {
        M_card card = CardTable.Get(card_id);
        // An id with no table entry is left out of the text without any notice, and the same holds
        // for every item kind below.
        if (card != null)
        {
          string temp = string.Empty;
          temp += str_tbl.GetFormat("menu_infomation_receive_format_card", str_tbl.GetText(card.name_text_id), card.dictionary_number, string.Empty);
          if (!ignor_quantity)
          {
            temp += str_tbl.GetFormat("menu_infomation_receive_format_card_num", card_quantity);
          }
          Add(temp);
        }
      }
    }

    // バトル背景
    if (battle_bg_id != "-1")
    {
      M_battle_bg battle_bg = DigitalItemBattleBgTable.Get(battle_bg_id);
      if (battle_bg != null)
      {
        Add(str_tbl.GetFormat("menu_infomation_receive_format_battle_bg", str_tbl.GetText(battle_bg.name_text_id)));
      }
    }
    // バトルエフェクト
    if (battle_effect_id != "-1")
    {
      M_battle_effect battle_effect = DigitalItemBattleEffectTable.Get(battle_effect_id);
      if (battle_effect != null)
      {
        Add(str_tbl.GetFormat("menu_infomation_receive_format_battle_effect", str_tbl.GetText(battle_effect.name_text_id)));
      }
    }
    // メニューキャラ
    if (menu_char_id != "-1")
    {
      M_menu_char menu_char = DigitalItemMenuCharTable.Get(menu_char_id);
      if (menu_char != null)
      {
        Add(str_tbl.GetFormat("menu_infomation_receive_format_menu_char", str_tbl.GetText(menu_char.name_text_id)));
      }
    }
    // マッチングメッセージ
    if (matching_message_id != "-1")
    {
      M_matching_message matching_message = DigitalItemMatchingMessageTable.Get(matching_message_id);
      if (matching_message != null)
      {
        Add(str_tbl.GetFormat("menu_infomation_receive_format_matching_message", str_tbl.GetText(matching_message.name_text_id)));
      }
    }
    // カードスリーブ
    if (card_sleeve_id != "-1")
    {
      M_card_sleeve card_sleeve = DigitalItemCardSleeveTable.Get(card_sleeve_id);
      if (card_sleeve != null)
      {
        Add(str_tbl.GetFormat("menu_infomation_receive_format_card_sleeve", str_tbl.GetText(card_sleeve.name_text_id)));
      }
    }
    
    // With is_LB the result always ends with a newline, so a reward with nothing to show returns
    // just "\n".
    if (is_LB)
    {
      back += "\n";
    }

    return back;
  }
}

/// <summary>
/// Reward with an extra stamp count, filled in place from one JSON object rather than through the
/// static factory.
/// </summary>
public class ScanReward : Reward
{
  // スタンプ
  public int stamp_count;

  public ScanReward()
  {
    // Clear already ran from the base constructor through the virtual call, so this second call
    // repeats the same reset.
    Clear();
  }

  // 初期化処理
  public override void Clear()
  {
    // スタンプ
    stamp_count = 0;
    // The base fields are reset here as well because the override replaces Reward.Clear rather
    // than calling it.
    card_quantity = 0;
    zenny = 0;
    genkidama = 0;
    card_id = "-1";
    battle_bg_id = "-1";
    battle_effect_id = "-1";
    menu_char_id = "-1";
    matching_message_id = "-1";
    card_sleeve_id = "-1";
  }

  // 自身の情報を解析
  public void RewardParseJson(LitJson.JsonData json)
  {
    // The shared fields are parsed into a temporary Reward and copied over, so any field missing
    // from the JSON resets to its default rather than keeping its current value.
    Reward data = Reward.ParseJson(json);

    JsonData content;
    content = json.GetField("stamp_count");
    if (content != null)
    {
      // stamp_count alone is parsed from text, and it stays unchanged when the key is absent.
      stamp_count = int.Parse(content.ToString());
    }

    // 報酬
    zenny = data.zenny;
    genkidama = data.genkidama;
    card_id = data.card_id;
    card_quantity = data.card_quantity;
    battle_bg_id = data.battle_bg_id;
    battle_effect_id = data.battle_effect_id;
    menu_char_id = data.menu_char_id;
    matching_message_id = data.matching_message_id;
    card_sleeve_id = data.card_sleeve_id;
  }
};
