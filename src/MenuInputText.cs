using System.Text.RegularExpressions;
using UnityEngine;

public class MenuInputText : MonoBehaviour
{

	private TouchScreenKeyboard m_keyboard;
	private string m_InputText = string.Empty;
	private Rect m_TextFieldRect;
	protected OnGUICallback m_CallbackProc;
	private TouchScreenKeyboardType m_InputType;
	private string m_TextPlaceHolder = string.Empty;
	// Use this for initialization
	void Awake()
	{
		m_TextFieldRect.x = -1.0f;
		m_TextFieldRect.y = -1.0f;
		m_TextFieldRect.width = -1.0f;
		m_TextFieldRect.height = -1.0f;
		m_InputType = TouchScreenKeyboardType.Default;
	}

    public void SetOnGUICallback(OnGUICallback proc)
    {
        m_CallbackProc = proc;
    }

    private void OnGUI()
    {
        if (m_CallbackProc != null)
        {
            m_CallbackProc();
        }
    }

	/// <summary>
	/// TouchScreenKeyboard Closed
	/// </summary>
	public bool IsClose()
	{
		if (m_keyboard != null)
		{
			return TouchScreenKeyboard.visible == false;
		}
		return true;
	}

	/// <summary>
	/// InputText Init
	/// </summary>
	public void InitText(string str = "")
	{
		m_InputText = str;
		if (m_keyboard != null)
		{
			m_keyboard.text = str;
		}
	}


	public string GetInputText(int len=25)
	{
		if (m_InputText != null && m_InputText.Length > len)
		{
			m_InputText = m_InputText.Substring(0,len);
			if (m_keyboard != null)
			{
				m_keyboard.text = m_InputText;
			}
		}
		return m_InputText;

	}

	/// <summary>
	/// open TouchScreenKeyboard
	/// </summary>
	public void KeyBoardOpen(bool pass=false)
	{
		#if !UNITY_EDITOR && (UNITY_ANDROID || UNITY_IPHONE)
		m_keyboard = TouchScreenKeyboard.Open(m_InputText,m_InputType,false,false,pass,false,m_TextPlaceHolder);
		#elif UNITY_EDITOR && (UNITY_STANDALONE_WIN || UNITY_STANDALONE_OSX)
            m_keyboard = TouchScreenKeyboard.Open(m_InputText, m_InputType, false, false, pass, false, m_TextPlaceHolder);
		#else
			m_keyboard = null;	
		#endif
	}

	public string InputText(int type, int len=25, bool flg = false)
	{
		if (m_keyboard != null)
		{
			if (flg == true)
			{
				// 入力された文字が半角英数字以外なら、前回入力されていた文字に戻す
				if (m_keyboard.text != string.Empty && Regex.IsMatch(m_keyboard.text, @"^[a-zA-Z0-9]+$") == false)
				{
					m_keyboard.text = m_InputText;
				}
			}
			m_InputText = m_keyboard.text;

		}
		return m_InputText;
	}

	/// <summary>
	/// Set TouchScreenKeyboard InputType
	/// </summary>
	/// <param name="type"></param>
	public void SetKeyboardType(TouchScreenKeyboardType type)
	{
		m_InputType = type;
	}

	/// <summary>
	/// SetPlaceHolder
	/// </summary>
	/// <param name="str"></param>
	public void SetTextPlaceHolder(string str)
	{
		m_TextPlaceHolder = str;
	}

    public delegate void OnGUICallback();
}
