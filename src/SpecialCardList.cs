using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Horizontal list of the special leader cards earned. A tap selects that card and deselects the
/// others; a tap on the selected card deselects it. The click proc runs after the selection has
/// changed, so it reads the new state.
/// </summary>
class SpecialCardList : MonoBehaviour
{
	[SerializeField] public CustomScrollRect m_CustomScrollRect;
	[SerializeField] private GameObject m_SpecialCardPrefab;
	[SerializeField] private float m_CardWidth = 255.0f;

	private List<SpecialCard> m_CardList = new List<SpecialCard>();
	private UnityAction<GameObject, PointerEventData> m_ClickProc;

	public void SetClickProc(UnityAction<GameObject, PointerEventData> proc)
	{
		m_ClickProc = proc;
	}

	public void Init(List<ResponseStarObtainLeaderData> data)
	{
		RectTransform content = m_CustomScrollRect.content;
		for (int i = 0; i < data.Count; ++i)
		{
			GameObject obj = Instantiate(m_SpecialCardPrefab);
			obj.transform.SetParent(content, false);
			obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_CardWidth * i, 0.0f);

			SpecialCard card = obj.GetComponent<SpecialCard>();
			card.Init(data[i]);
			card.m_EventBtn.SetPointerClickProc(OnClickCard);
			m_CardList.Add(card);
		}
		content.sizeDelta = new Vector2(m_CardWidth * data.Count, content.sizeDelta.y);
	}

	/// <summary>
	/// Selects the first card; null when the list is empty.
	/// </summary>
	public SpecialCard setDefaultSelect()
	{
		if (m_CardList.Count == 0)
		{
			return null;
		}
		Select(m_CardList[0]);
		return m_CardList[0];
	}

	public void setNotScroll()
	{
		m_CustomScrollRect.horizontal = false;
		m_CustomScrollRect.enabled = false;
	}

	private void Select(SpecialCard target)
	{
		foreach (SpecialCard card in m_CardList)
		{
			card.SetSelect(card == target);
		}
	}

	private void OnClickCard(GameObject obj, PointerEventData event_data)
	{
		SpecialCard card = obj.transform.parent.GetComponent<SpecialCard>();
		if (card.m_IsSelect)
		{
			card.SetSelect(false);
		}
		else
		{
			Select(card);
		}
		if (m_ClickProc != null)
		{
			m_ClickProc(obj, event_data);
		}
	}
}
