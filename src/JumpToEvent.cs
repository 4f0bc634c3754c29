/*
 * Turns jump parameter strings into actions: GetEventType classifies a string as nothing, a URL or
 * a menu state, then GetURL or GetState reads the matching case, and ReplaceURLParam inserts an
 * escaped query value. All methods are static and keep no state.
 */
using System;
using UnityEngine;

public class JumpToEvent
{
    public enum Type
    {
        NONE = 0,
        OPEN_URL,
        GO_STATE,
    }

    public static Type GetEventType(string param)
    {
        if (param == null)
        {
            return Type.NONE;
        }

        // Escaped slashes are unescaped first, so "openurl:https:\/\/x" is still classed as a URL.
        param = param.Replace(@"\/", "/");

        if( param==null || param==string.Empty )
        {
            return Type.NONE;
        }

        // The marker may appear anywhere in the string, not only at its start; any other non-empty
        // string counts as a state name.
        if (param.IndexOf("openurl:") != -1)
        {
            return Type.OPEN_URL;
        }

        return Type.GO_STATE;
    }
    
    public static string GetURL(string param)
    {
        param = param.Replace(@"\/", "/");

        if (param.IndexOf("openurl:") != -1)
        {
            string replace_str = param.Replace("openurl:", string.Empty);
            return replace_str;
        }

        return string.Empty;
    }

    public static MenuSceneMain.MenuState GetState(string param, MenuSceneMain parent, ref bool is_fade_out)
    {
        MenuSceneMain.MenuState ret = MenuSceneMain.MenuState.None;
        is_fade_out = false;

        // Exact, case-sensitive match without unescaping; an unknown keyword returns
        // MenuState.None with is_fade_out false.
        switch (param)
        {
            case "gasha":       
                ret = MenuSceneMain.MenuState.GachaTop;
                break;
            case "solo_adventure":
                ret = MenuSceneMain.MenuState.BattleMissionSelect;
                ret = MenuSceneMain.MenuState.BattleMissionSelect;
                is_fade_out = true;
                break;
            case "tournament":
                ret = MenuSceneMain.MenuState.TournamentTop;
                // Once the tournament terms-of-use explanation has been shown, the jump goes to
                // BattleTop instead of TournamentTop.
                if (UserStatusManager.data.is_shown_explanation_tournament_terms_of_use)
                {
                    ret = MenuSceneMain.MenuState.BattleTop;
                }
                is_fade_out = true;
                break;
            case "home":
                ret = MenuSceneMain.MenuState.Home;
                break;
            case "friend_top":
                ret = MenuSceneMain.MenuState.FriendTop;
                break;
            case "card_top":
                ret = MenuSceneMain.MenuState.CardTop;
                break;
			case "digital_item":
				ret = MenuSceneMain.MenuState.PrizeDigitalItem;
				break;
			case "title":
				ret = MenuSceneMain.MenuState.Title;
				break;
			case "deck_list":
				ret = MenuSceneMain.MenuState.CardDeckList;
				break;
        }

        return ret;
    }

    public static string ReplaceURLParam(string url, string param, string str)
    {
        // Inserts the escaped value after each "param=", e.g. "a?id=&n=1" with param "id" and str
        // "x y" gives "a?id=x%20y&n=1"; a URL without the key comes back unchanged.
        string param_str = param + "=";
        if (url.IndexOf(param_str) != -1)
        {
            url = url.Replace(param_str, param_str + System.Uri.EscapeDataString(str));
        }

        return url;
    }
}
