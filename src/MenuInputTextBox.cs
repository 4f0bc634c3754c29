/*
 * Builds a text-entry box from four parts: a frame sprite with a touch collision, a hidden
 * MenuInputText that drives the on-screen keyboard, a MenuText showing the entered text, and a
 * placeholder MenuText. Touching the frame opens the keyboard and writes this box's collision name
 * into the static m_ActiveCollName. Only a box whose name matches reads keyboard text in its OnGUI
 * callback, so several boxes can share one keyboard. Typed text moves from m_InputString into a
 * cleaned, truncated m_DispNow, and Update pushes that onto the display. The class is not a
 * MonoBehaviour, so Init must be called first and Update must be driven by its owner.
 */
using System;
using UnityEngine;

public class MenuInputTextBox
{
	public GameObject m_Waku;
	public MenuInputText m_InputText;
	public MenuText m_PlaceHolderText;
	MenuText m_InputSpriteText;
	public string m_InputString;
	public string m_NowText;
	public string m_DispNow;
	public string m_CollName;
	public int m_InputLengthMax;
	string m_PlaceHolderStr;

	const int DEFAULT_INPUT_LENGTH = 10;

	/// <summary>
	/// Boxes created with the same coll_name, whose default is "txt_frame", all match it at once.
	/// </summary>
	public static string m_ActiveCollName;	//現在キーボード入力中のグループ・OnGUIしているインスタンスをこの単語と照合して一致すれば動かす

	bool m_IsInputEnable = false;

    public void Init(GameObject root , string coll_name = "txt_frame", int length = DEFAULT_INPUT_LENGTH, bool typeShort = false, int size=11)
    {
        m_PlaceHolderStr = string.Empty;
        m_InputLengthMax = length;
        m_IsInputEnable = true;

		// コリジョンの位置とかは一番外側で設定
		m_CollName = coll_name;

        m_Waku = MenuCommon.InstantiateMenuSsSprite();
        m_Waku.name = "_InputTextFrame";
        m_Waku.transform.parent = root.transform;
        m_Waku.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        MenuSprite sprite = m_Waku.GetComponent<MenuSprite>();
		if (typeShort)
		{
			sprite.ChangeAnime("ssa/battle/result/assets/CARD_batsu_anime_1_ssa", false);
		}
		else
		{
			sprite.ChangeAnime("ssa/battle/result/assets/CARD_batsu_anime_1_ssa", false);

		}
		sprite.CreateCollision(m_CollName);
        sprite.m_TouchBeganProc = new MenuPlaneBase.TouchBeganProc(ProcBtnTouchBegan);
		m_Waku.GetComponent<MenuSprite>().SetRenderEnable(false);

        GameObject obj = MenuCommon.InstantiateMenuInputText();
        m_InputText = obj.GetComponent<MenuInputText>();
        m_InputText.transform.parent = m_Waku.transform;
        m_InputText.SetOnGUICallback(new MenuInputText.OnGUICallback(OnGUICallback));
        // Kept inactive so its OnGUI, and therefore OnGUICallback, does not run until
        // SetVisible(true).
        obj.SetActive(false);

		GameObject sprite_obj = MenuCommon.InstantiateMenuText(m_Waku);

		m_InputSpriteText = sprite_obj.GetComponent<MenuText>();
		sprite_obj.transform.localPosition = new Vector3(0, 0, -1);
        m_InputSpriteText.SetColor(Color.white);
        m_InputSpriteText.SetCharacterSize(size);
        m_InputSpriteText.SetAnchor(TextAnchor.MiddleCenter);
        m_InputSpriteText.SetRenderEnable(false);

        GameObject text = MenuCommon.InstantiateMenuText();
        text.transform.parent = m_Waku.transform;
        text.transform.localPosition = new Vector3(0, 0, -1);

        m_PlaceHolderText = text.GetComponent<MenuText>();
        m_PlaceHolderText.SetAnchor(TextAnchor.MiddleCenter);
        m_PlaceHolderText.SetAlignment(TextAlignment.Center);
        m_PlaceHolderText.SetColor(new Color(0.8f, 0.8f, 0.8f));
        m_PlaceHolderText.SetCharacterSize(size);
        m_PlaceHolderText.SetText(string.Empty);
        text.SetActive(false);

        // Both are null, so Update draws nothing until typing changes m_InputString.
        m_InputString = null;
        m_NowText = null;
        m_DispNow = string.Empty;
    }

    /// <summary>
    /// InputTextBox の表示、非表示変更
    /// </summary>
    /// <param name="visible">表示フラグ</param>
    public void SetVisible(bool visible)
    {
        m_Waku.SetActive(visible);
        m_Waku.GetComponent<MenuSprite>().SetRenderEnable(visible);

        m_InputText.gameObject.SetActive(visible);

        m_InputSpriteText.gameObject.SetActive(visible);
        m_InputSpriteText.SetRenderEnable(visible);

        m_PlaceHolderText.gameObject.SetActive(visible);
    }

    /// <summary>
    /// SpriteInputTextのポジションの変更
    /// </summary>
    /// <param name="pos">変更したいポジションのVector3</param>
    public void SetPos(Vector3 pos)
    {
        m_Waku.transform.localPosition = pos;
    }

    public void SetWakuScale(Vector3 scale)
    {
        // Scales the first SsSprite found under the frame, not the frame object itself.
        m_Waku.GetComponentInChildren<SsSprite>().gameObject.transform.localScale = scale;
    }

    public void Update()
    {
        // For example, typing "abc" sets m_InputString and m_DispNow to "abc". Here it differs
        // from the old m_NowText, so the display is redrawn once and m_NowText catches up.
        if (m_InputString != m_NowText)
        {
				SetInputString(m_DispNow, m_InputLengthMax);
            m_NowText = m_InputString;
        }
    }

	public void SetInputText(string str , int size= 11)
	{
        m_InputString = str;
        // Also overwrites the keyboard's text if a keyboard is open.
        m_InputText.InitText(str);
        if (m_InputString != m_NowText)
        {
                // The size argument only takes effect when the display text has to be recreated
                // inside SetInputString.
                SetInputString(str, m_InputLengthMax, size);
            m_NowText = m_InputString;
            m_DispNow = m_InputString;
        }
	}

	public string GetInputText()
	{
		return m_DispNow;
	}

    void SetInputString(string str, int len, int size=11)
    {
        // Recreates the display text if it has been destroyed, using the same settings as Init.
        if (m_InputSpriteText == null)
        {
            GameObject obj = MenuCommon.InstantiateMenuText(m_Waku);

            m_InputSpriteText = obj.GetComponent<MenuText>();
            obj.transform.localPosition = new Vector3(0, 0, -1);
            m_InputSpriteText.SetColor(Color.white);
            m_InputSpriteText.SetCharacterSize(size);
            m_InputSpriteText.SetAnchor(TextAnchor.MiddleCenter);
        }
        m_InputSpriteText.SetText(str.Replace("\r", "").Replace("\n", ""));
    }

    void OnGUICallback ()
    {
        // アクティブな者以外が捏造してこないかチェック（以下略）
        if (m_ActiveCollName != m_CollName)
        {
            return;
        }

        // flg is left false, so no alphanumeric filter is applied here; length is capped below.
        m_InputString = m_InputText.InputText(0, m_InputLengthMax);
        // Whitespace-only input counts as empty and brings the placeholder back.
        if (m_InputString.Trim() == string.Empty)
        {
            // 空白だけの場合は、何も入力していないのと同じ
            m_DispNow = string.Empty;
            m_PlaceHolderText.gameObject.SetActive(true);
        }
        else
        {
            if (m_InputString != string.Empty)
            {
                m_DispNow = m_InputString.Replace("\r", "").Replace("\n", "");
                if (m_DispNow.Length > m_InputLengthMax)
                {
                    // For example, with a maximum of 10, "abcdefghijkl" is shown as "abcdefghij".
                    m_DispNow = m_DispNow.Substring(0, m_InputLengthMax);
                }
                // Truncation can leave only spaces, for example leading blanks before a cut-off
                // letter, so the check is repeated.
                if (m_DispNow.Trim() == string.Empty)
                {
                    m_DispNow = string.Empty;
                }
            }

            m_PlaceHolderText.gameObject.SetActive(false);
        }

        // キーボードが表示されていないときには入力されていないときはPlaceHolderを表示。
        if( m_DispNow == string.Empty && m_InputText.IsClose() == true)
        {
            m_PlaceHolderText.gameObject.SetActive(true);
        }
        else
        {
            m_PlaceHolderText.gameObject.SetActive(false);
        }
    }

    private void ProcBtnTouchBegan(MenuPlaneBase sprite)
    {
        if (m_IsInputEnable == false)
        {
            return ;
        }
        // つっかえ棒
        if (sprite.GetCollisionName() == m_CollName)
        {
            OpenKeyboard();
        }
    }

    public void SetInputEnable(bool flg)
    {
        m_IsInputEnable = flg;
    }

	public void SetKeyboardType(TouchScreenKeyboardType type)
	{
		m_InputText.SetKeyboardType(type);
	}

	public void OpenKeyboard()
	{
		if (m_IsInputEnable == false)
		{
			return ;
		}

		// アクティブな名前を更新
		m_ActiveCollName = m_CollName;
		m_InputText.KeyBoardOpen();
        // Seeds the keyboard and MenuInputText with the text already shown, so editing continues
        // from it.
        m_InputText.InitText(m_DispNow);
	}

    public void SetPlaceHolderText(string str)
    {
        m_PlaceHolderStr = str;
        // Only sets the text; whether the placeholder is visible is decided in OnGUICallback and
        // SetVisible.
        m_PlaceHolderText.SetText(m_PlaceHolderStr);
    }
}
