/*
 * Converts card scan results into CardGetSystemInfo records and totals the jewels they give.
 * GetCardGetSystemInfoList builds one record per scan entry, in the input order, and GetJewelNum
 * sums m_jewel over such a list.
 */
using UnityEngine;
using System.Collections.Generic;



public class CardGetSystemInfo {
    public string m_cardid;
    public bool m_is_new;
    public int m_db_id;
    public int m_jewel;         //別カード時に獲得する魔晶石の数。
    public string m_scan_message;


	private string  debug_str;


    public CardGetSystemInfo() {}


    public CardGetSystemInfo(CardGetSystemInfo obj){
        m_cardid = obj.m_cardid;
        m_is_new = obj.m_is_new;
        m_db_id = obj.m_db_id;
        m_jewel = obj.m_jewel;
        m_scan_message = obj.m_scan_message;
    }


    public CardGetSystemInfo(T_card_scan_result_data scan_obj) {
        m_cardid = scan_obj.card_id;
        // A card counts as new only when the scan message equals the empty string; any other
        // message, null included, marks it as not new.
        m_is_new = scan_obj.message == string.Empty;
        // int.Parse throws on a null or non-numeric ID, which ends the whole list conversion.
        m_db_id = int.Parse(scan_obj.dragon_ball_id);
        m_jewel = scan_obj.jewel;
        m_scan_message = scan_obj.message;
    }


    public static List<CardGetSystemInfo> GetCardGetSystemInfoList(List<T_card_scan_result_data> scan_data_list) {
        List<CardGetSystemInfo> ret_list = new List<CardGetSystemInfo>();
        foreach (T_card_scan_result_data scan_data in scan_data_list) {
            CardGetSystemInfo info = new CardGetSystemInfo(scan_data);
            ret_list.Add(info);
        }

        return ret_list;
    }

    /// <summary>
    /// Returns 0 for an empty list; jewels of 3, 0 and 5 total 8.
    /// </summary>
    public static int GetJewelNum(List<CardGetSystemInfo> cardget_sysinfo_list) { 
        int jewel_num = 0;

        foreach(CardGetSystemInfo info in cardget_sysinfo_list){
            jewel_num += info.m_jewel;
        }

        return jewel_num;
    }



}
