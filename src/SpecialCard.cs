using UnityEngine;

/// <summary>
/// One special leader card of SpecialCardList: the card's bonus text and whether it is selected.
/// The tap is caught by a child EventButton, so the click hands over the child object.
/// </summary>
class SpecialCard : MonoBehaviour
{
	[SerializeField] public EventButton m_EventBtn;
	[SerializeField] private GameObject m_SelectFrame;

	[HideInInspector] public bool m_IsSelect;
	[HideInInspector] public string m_InfoText;
	[HideInInspector] public string m_CardId;

	public void Init(ResponseStarObtainLeaderData data)
	{
		m_CardId = data.card_id;
		m_InfoText = ResponseStarObtainLeaderData.getInfoStr(data);
		SetSelect(false);
	}

	public void SetSelect(bool select)
	{
		m_IsSelect = select;
		if (m_SelectFrame != null)
		{
			m_SelectFrame.SetActive(select);
		}
	}
}
