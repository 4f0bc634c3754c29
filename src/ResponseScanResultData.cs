/*
 * Holds card-scan results as a list of T_card_scan_result_data, filled either from a server JSON
 * reply or from a local database row. ParseJson converts each element of the CardScanResultData
 * array. ParseDb instead resolves the scanned card locally, registers it with UserCardDataManager
 * when its serial is new, and produces a single result. Both methods replace the data list rather
 * than append to it.
 */
using System.Collections.Generic;
using System.Data;
using LitJson;

/// <summary>
/// Describes one scan outcome; the parameterless constructor gives empty strings and zero counts.
/// </summary>
public class T_card_scan_result_data
{
    public string message;
    public string user_has_card_id;
    public string card_id;
    public string dragon_ball_id;
    public int jewel;
    public int stamp_count;

    public T_card_scan_result_data()
    {
        this.message = string.Empty;
        this.user_has_card_id = string.Empty;
        this.card_id = string.Empty;
        this.dragon_ball_id = string.Empty;
        this.jewel = 0;
        this.stamp_count = 0;
    }

    public T_card_scan_result_data(string message, string user_has_card_id, string card_id, string dragon_ball_id, int jewel, int stamp_count)
    {
        this.message = message;
        this.user_has_card_id = user_has_card_id;
        this.card_id = card_id;
        this.dragon_ball_id = dragon_ball_id;
        this.jewel = jewel;
        this.stamp_count = stamp_count;
    }
}


public class ResponseScanResultData
{
    public List<T_card_scan_result_data> data;

    public ResponseScanResultData()
    {
        data = new List<T_card_scan_result_data>();
    }

    public void Clear()
    {
        data.Clear();
    }

    /// <summary>
    /// jewel and stamp_count are read as text and converted with int.Parse. A JSON number or a
    /// numeric string both work, an absent key gives 0, and a non-numeric string throws
    /// FormatException.
    /// </summary>
    public void ParseJson(JsonData json)
    {
        List<T_card_scan_result_data> cardScanResultData = new List<T_card_scan_result_data>();
        JsonData dataByField = json.GetField("CardScanResultData");
        for (int i = 0; i < dataByField.Count; i++)
        {
            JsonData data = dataByField[i];
            string message = string.Empty;
            string user_has_card_id = string.Empty;
            string card_id = string.Empty;
            string dragon_ball_id = string.Empty;
            string jewel = string.Empty;
            string stamp_count = string.Empty;

            JsonData field;
            field = data.GetField("message");
            if (field != null) message = field.ToString();
            field = data.GetField("user_has_card_id");
            if (field != null) user_has_card_id = field.ToString();
            field = data.GetField("card_id");
            if (field != null) card_id = field.ToString();
            field = data.GetField("dragon_ball_id");
            if (field != null) dragon_ball_id = field.ToString();
            field = data.GetField("jewel");
            if (field != null) jewel = field.ToString();
            field = data.GetField("stamp_count");
            if (field != null) stamp_count = field.ToString();

            cardScanResultData.Add(new T_card_scan_result_data(message, user_has_card_id, card_id, dragon_ball_id, jewel == string.Empty ? 0 : int.Parse(jewel), stamp_count == string.Empty ? 0 : int.Parse(stamp_count)));
        }

        data = cardScanResultData;
    }

    public void ParseDb(DataRow row)
    {
        List<T_card_scan_result_data> cardScanResultData = new List<T_card_scan_result_data>();

        // データベースに書き込まれているdictionary_numberと取得したdictionary_numberで一致するもの
        M_card m_card = CardTable.GetDictionaryDB((string)row["dictionary_number"]);
        // The uid column is converted through its text form, which must parse as an unsigned
        // 64-bit number.
        string ul_str = row["uid"].ToString();
        // Example: uid 255 becomes "000000000000ff" in the format below, which writes lowercase
        // hex padded to at least 14 digits; longer values are not cut.
        ulong ul = ulong.Parse(ul_str);

        // uidを14桁の16進数に変換
        string scan_ic_serial_code = string.Format("{0:x14}", ul);
        string card_id = m_card.id;

        string user_has_card_id = string.Empty;

        // いま持ってるシリアルコードリスト
        List<T_card_binder_data> hasCard = UserCardDataManager.Get();

        // 持ってたらなし
        if (hasCard.Exists(x => x.is_serial_code == scan_ic_serial_code))
        {
            // Setting the card id to "-1" when the serial is already owned skips registration
            // below, and the result then reports no card and stamp_count 0.
            card_id = "-1";
        }

        // シリアルコードを持ってないカードなら
        if (card_id != "-1")
        {
            // The new binder entry gets a fresh id, the scanned serial, rental off and start_at
            // -1. It is appended to the list returned by UserCardDataManager.Get() before Save()
            // is called.
            user_has_card_id = UserCardDataManager.GetUserHasCardId();
            T_card_binder_data card_data = new T_card_binder_data();
            // 持っているトレカの情報を保持開始
            card_data.user_has_card_id = user_has_card_id;
            card_data.card_id = card_id;
            card_data.is_serial_code = scan_ic_serial_code;
            card_data.is_rental = false;
            card_data.start_at = -1;
            card_data.end_at = 0;

            hasCard.Add(card_data);

            UserCardDataManager.Save();
        }

        // Exactly one result is produced in either case: dragon_ball_id "-1", jewel 0, and
        // stamp_count 1 only for a newly registered card.
        cardScanResultData.Add(new T_card_scan_result_data(
            string.Empty,
            user_has_card_id,
            card_id,
            "-1",
            0,
            card_id != "-1" ? 1 : 0
            ));

        data = cardScanResultData;
    }
}
