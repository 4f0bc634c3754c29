/*
 * On Awake, replaces the text of a Text component on the same object with StringTable's entry for
 * label. When label is empty, the Text's current content is used as the key.
 */
using UnityEngine;
using UnityEngine.UI;

//--------------------------------------------------------------------------
// 文字表示専用
// StringTableから文字列を取得して表示する
//--------------------------------------------------------------------------
public class SetLabelText : MonoBehaviour
{
	[TextArea]
	public string label;

	void Awake()
	{
		Text tmpText = gameObject.GetComponent<Text>();
		if (!tmpText)
		{
			return;
		}
		
		if (label == string.Empty)
		{
			label = tmpText.text;
		}

		tmpText.text = StringTable.Instance.GetText(label);
	}

}
