/*
 * Polls an InputField each frame and invokes m_ChangedProc with the field whenever its text
 * differs from the previous frame's text. m_OldText carries the last seen text between frames.
 * SetTextComponent resets it, so switching fields does not fire at once.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// InputFieldの値が変更されたとき発行する処理.
/// </summary>
class EventInputFieldChanged	: MonoBehaviour
{
	#region クラス
	//--------------------------------------------------------------------------
	//! @brief クラス
	//--------------------------------------------------------------------------
	/// <summary> InputFieldの値が変更された時のイベント </summary>
	[System.Serializable]
	private class InputTextChangedEvent : UnityEngine.Events.UnityEvent<InputField>{};
	#endregion

	#region メンバ変数
	//--------------------------------------------------------------------------
	//! @brief メンバ変数
	//--------------------------------------------------------------------------
	/// <summary> 監視する対象 </summary>
	[SerializeField]
	private InputField					m_InputField;
	/// <summary> 値の比較用テキスト </summary>
	private string						m_OldText				= string.Empty;
	/// <summary> 変更時の処理 </summary>
	[SerializeField]
	private InputTextChangedEvent		m_ChangedProc;
	#endregion

	#region メソッド
	//--------------------------------------------------------------------------
	//! @brief メソッド
	//--------------------------------------------------------------------------
	/// <summary>
	/// InputField取得.
	/// </summary>
	public InputField GetInputField()
	{
		return m_InputField;
	}

	/// <summary>
	/// 監視するInputField設定.
	/// </summary>
	public void SetTextComponent( InputField input_field )
	{
		m_InputField = input_field;
		// Throws if input_field is null, because its text is read immediately.
		m_OldText = m_InputField.text;
	}

	/// <summary>
	/// 変更時の処理の追加.
	/// </summary>
	public void AddTextChangedProc(UnityEngine.Events.UnityAction<InputField> proc)
	{
		if (m_ChangedProc == null)
		{
			m_ChangedProc = new InputTextChangedEvent();
		}
		// Listeners are appended, so the same action added twice runs twice per change.
		m_ChangedProc.AddListener(proc);
	}

	/// <summary>
	/// 入力完了時の処理の追加.
	/// </summary>
	public void SetTextEndEditProc(UnityEngine.Events.UnityAction<string> proc)
	{
		if (m_InputField == null)
		{
			Debug.LogWarning("Failed SetTextEndEditProc !!!!!");
			return;
		}
		//上書きするために一旦リスナー削除
		m_InputField.onEndEdit.RemoveAllListeners();
		m_InputField.onEndEdit.AddListener(proc);
	}
	#endregion


	#region Unity提供メソッド
	//--------------------------------------------------------------------------
	//! @brief Unity提供メソッド
	//--------------------------------------------------------------------------
	/// <summary>
	/// 更新処理.
	/// </summary>
	private void Update()
	{
		//処理または監視対象がなければ処理中止
		if (m_ChangedProc == null || m_InputField == null)
		{
			// m_OldText is not updated when returning here. Text that changes before a listener
			// exists therefore fires one event on the first frame after both the listener and the
			// field are set.
			return;
		}
		//値が違っていたらイベント発行
		if (m_OldText != m_InputField.text)
		{
			// Fires at most once per frame however many edits happened in it; for example, "ab"
			// becoming "abc" fires once.
			m_ChangedProc.Invoke(m_InputField);
		}
		m_OldText = m_InputField.text;
	}
	#endregion
}
