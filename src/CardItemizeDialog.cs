using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Dialog listing a deck card by card: the leader's name first, then one line per card with the number of
/// copies in the deck, and the total. The OK button closes it and then runs the close proc.
/// </summary>
public class CardItemizeDialog : MonoBehaviour
{
	private const float SCALE_TIME = 0.2f;

	[SerializeField] private RectTransform	m_DetailRoot;
	[SerializeField] private CanvasGroup	m_CanvasGroup;
	[SerializeField] private Text			m_ListText;
	[SerializeField] private Text			m_TotalText;
	[SerializeField] private EventButton	m_OkButton;

	private System.Action m_CloseProc;
	private List<string> m_Lines = new List<string>();

	void Awake()
	{
		if (m_OkButton != null)
		{
			m_OkButton.SetPointerClickProc(() => Close());
		}
		SetInteractable(false);
		if (m_DetailRoot != null)
		{
			m_DetailRoot.localScale = new Vector3(0.0f, 0.0f, 1.0f);
		}
	}

	public void SetCardList(List<CardSystemInfo> deck_card_list, CardSystemInfo leader_card = null)
	{
		m_Lines.Clear();
		if (leader_card != null && leader_card.m_Card != null)
		{
			m_Lines.Add(GetCardName(leader_card));
		}

		int total = 0;
		if (deck_card_list != null)
		{
			// The same card may stand in several entries (scanned, friend, limited copies), so the
			// copies are summed per card id in the order the ids first appear.
			List<string> ids = new List<string>();
			Dictionary<string, int> counts = new Dictionary<string, int>();
			Dictionary<string, CardSystemInfo> cards = new Dictionary<string, CardSystemInfo>();
			foreach (CardSystemInfo info in deck_card_list)
			{
				if (info.m_Card == null) continue;
				string id = info.m_Card.id;
				if (!counts.ContainsKey(id))
				{
					ids.Add(id);
					counts[id] = 0;
					cards[id] = info;
				}
				counts[id] += info.m_UniqueData.Count;
			}
			foreach (string id in ids)
			{
				m_Lines.Add(GetCardName(cards[id]) + " x" + counts[id]);
				total += counts[id];
			}
		}

		if (m_ListText != null)
		{
			m_ListText.text = string.Join("\n", m_Lines.ToArray());
		}
		if (m_TotalText != null)
		{
			m_TotalText.text = total.ToString();
		}
	}

	public void SetCloseProc(System.Action proc)
	{
		m_CloseProc = proc;
	}

	public void Open(System.Action on_complete = null)
	{
		gameObject.SetActive(true);
		SetInteractable(true);
		LeanTween.scale(m_DetailRoot, Vector3.one, SCALE_TIME)
			.setEase(LeanTweenType.easeOutQuart)
			.setOnComplete(() =>
			{
				if (on_complete != null)
				{
					on_complete();
				}
			});
	}

	public void Close()
	{
		SetInteractable(false);
		LeanTween.scale(m_DetailRoot, new Vector3(0.0f, 0.0f, 1.0f), SCALE_TIME)
			.setEase(LeanTweenType.easeInQuart)
			.setOnComplete(() =>
			{
				if (m_CloseProc != null)
				{
					m_CloseProc();
				}
			});
	}

	private void SetInteractable(bool enable)
	{
		if (m_CanvasGroup != null)
		{
			m_CanvasGroup.interactable = enable;
			m_CanvasGroup.blocksRaycasts = enable;
		}
	}

	private static string GetCardName(CardSystemInfo info)
	{
		return StringTable.Instance.GetText(info.m_Card.name_text_id);
	}
}
