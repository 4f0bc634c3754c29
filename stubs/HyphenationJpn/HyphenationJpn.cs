// Stand-in for the HyphenationJpn plug-in, which breaks Japanese text into lines by its rules for
// the Text on the same object. Here the text is kept and handed to that Text unchanged.
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class HyphenationJpn : MonoBehaviour
{
	[SerializeField]
	string text;

	public void SetText(string str)
	{
		text = str;
		Text label = GetComponent<Text>();
		if (label != null) {
			label.text = str;
		}
	}
}
