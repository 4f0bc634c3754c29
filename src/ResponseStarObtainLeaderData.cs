/*
 * Turns the "StarObtainLeaderData" JSON array into per-card bonus records and formats one record
 * as a multi-line notice. ParseJson builds each record from optional fields, defaulting absent
 * ones to an empty id or zero. getInfoStr reads the card, term and bonus values back out, using
 * localized text from StringTable.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// ResponseStarObtainLeaderData用クラス.
/// </summary>
class ResponseStarObtainLeaderData
{
	public string card_id = string.Empty;
	public int star = 0;
	public int money = 0;
	public int start_at = 0;
	public int end_at = 0;

	public ResponseStarObtainLeaderData()
	{

	}

	public ResponseStarObtainLeaderData(string card_id, int star, int money, int start_at, int end_at)
	{
		this.card_id = card_id;
		this.star = star;
		this.money = money;
		this.start_at = start_at;
		this.end_at = end_at;
	}

	public static List<ResponseStarObtainLeaderData> ParseJson(LitJson.JsonData json)
	{
		List<ResponseStarObtainLeaderData> list = new List<ResponseStarObtainLeaderData>();

		JsonData result = json.GetField("StarObtainLeaderData");
		// Each array element becomes one record in the same order, and an empty array yields an
		// empty list.
		for (int i = 0; i < result.Count; ++i)
		{
			JsonData record = result[i];
			string card_id = string.Empty;
			int star = 0;
			int money = 0;
			int start_at = 0;
			int end_at = 0;

			JsonData j;
			j = record.GetField("card_id");
			if (j != null)
			{
				card_id = j.ToString();
			}
			j = record.GetField("star");
			if (j != null)
			{
				// Present numeric fields are parsed from their text form, so a non-integer value
				// throws rather than falling back to zero.
				star = int.Parse(j.ToString());
			}
			j = record.GetField("money");
			if (j != null)
			{
				money = int.Parse(j.ToString());
			}
			j = record.GetField("start_at");
			if (j != null)
			{
				start_at = int.Parse(j.ToString());
			}
			j = record.GetField("end_at");
			if (j != null)
			{
				end_at = int.Parse(j.ToString());
			}

			list.Add(new ResponseStarObtainLeaderData(card_id, star, money, start_at, end_at));
		}

		return list;
	}

	public static string getInfoStr(ResponseStarObtainLeaderData data)
	{
		string notice = string.Empty;
		string time_foramt = "yyyy/MM/dd";

		// create notice(card name).
		M_card card = CardTable.Get(data.card_id);
		// The card name line is omitted when the id has no card table entry, and the notice then
		// starts with the term label.
		if (card != null)
		{
			notice += string.Format(StringTable.Instance.GetText("menu_battle_specialcard_bonus_cardname_fmt"), StringTable.Instance.GetText(card.name_text_id), card.dictionary_number);
			notice += "\n\n";
		}

		// create notice(term).
		notice += StringTable.Instance.GetText("menu_battle_specialcard_span");
		notice += "\n";
		// start_at.
		System.DateTime dt;
		dt = UtilityFunc.ConvertUnixTimeToDateTime(data.start_at);
		// The stored values are Unix times, and the UTC offset is added in seconds, so the date
		// shown is shifted by that offset rather than being plain UTC.
		dt = dt.AddSeconds(UtilityFunc.GetUtcOffset());
		notice += dt.ToString(time_foramt);
		notice += "\n";
		notice += "\t～\n";
		// end_at.
		dt = UtilityFunc.ConvertUnixTimeToDateTime(data.end_at);
		dt = dt.AddSeconds(UtilityFunc.GetUtcOffset());
		notice += dt.ToString(time_foramt);
		notice += "\n\n";

		// zenny/star.
		if (0 < data.star)
		{
			// Only a positive star bonus gets a line; zero or negative values are left out, and
			// money below follows the same rule, so a record with neither ends after the end date.
			notice += string.Format(StringTable.Instance.GetText("menu_battle_specialcard_bonus_star"), data.star);
			notice += "\n";
		}
		if (0 < data.money)
		{
			notice += string.Format(StringTable.Instance.GetText("menu_battle_specialcard_bonus_money"), data.money);
			notice += "\n";
		}

		return notice;
	}
};
