/*
 * Keeps one lazily created shared record of the active digital-item tab, starting at 1, and a
 * selected item index, with no range checks on either.
 */
using UnityEngine;

internal class MenuDigitalItemTabManager
{
    private static MenuDigitalItemTabManager instance;

    private int m_acitive_tab = 1;
    private int m_item_index;
    private MenuDigitalItemTabManager()
    {
    }

    public static MenuDigitalItemTabManager Instance
    {
        get
        {
            if (instance == null)
                instance = new MenuDigitalItemTabManager();
            return instance;
        }
    }

    /// <summary>
    /// The next Instance access builds a new object, so the tab goes back to 1 and the index to 0.
    /// </summary>
    public static void DeleteInstnce()
    {
        instance = null;
    }

    public int ActiveTabId
    {
        set { m_acitive_tab = value; }
        get { return m_acitive_tab; }
    }
    public int ItemIndex
    {
        set {m_item_index = value;}
        get {return m_item_index;}
    }
}
