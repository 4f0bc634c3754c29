/*
 * Shows the number of owned cards under a heading, both taken from the string table.
 */
using UnityEngine;
using UnityEngine.UI;

internal class OwnCardNum : MonoBehaviour {
	[SerializeField] Text m_TopicText;
	[SerializeField] Text m_OwnNumText;

	private const string TEXT_LABEL_TOPIC = "menu_card_list_topic_own_card_num";
	private const string TEXT_LABEL_OWN_NUM = "menu_card_list_own_card_num_format";

	public void SetOwnNum(int num, bool is_kind)
	{		
		// is_kind selects the "kinds" count format and topic; otherwise the card-count format and
		// its topic are used.
		if (is_kind)
		{
			m_OwnNumText.text = StringTable.Instance.GetFormat("word_kind", num);
			m_TopicText.text = StringTable.Instance.GetText("menu_card_list_topic_own_card_kind_num");
		}
		else{
			m_OwnNumText.text = StringTable.Instance.GetFormat(TEXT_LABEL_OWN_NUM, num);
			m_TopicText.text = StringTable.Instance.GetText(TEXT_LABEL_TOPIC);
		}
	}

	void Awake()
	{

	}
}
