/*
 * Shows the enemy deck of the chosen solo adventure mission and lets the player go back to mission
 * selection or on to the player deck. UpdateProc runs a phase machine. MISSION_LOAD starts the
 * mission data coroutine and polls it, DECK_SETUP builds up to five card views from the AI score
 * list, IN waits for the slide-in, and OUT slides away before EXIT reports the state finished. A
 * load error goes to ERROR instead, whose dialog sends the menu Home. Every card built is kept in
 * m_DeckCard, and OnDestroy hands each card's sprite back to AssetBundleResourceCache.
 */
using Battle;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuStateBattleMissionEnemyDeck : MenuStateBase
{
	private enum PHASE
	{
		MISSION_LOAD,
		DECK_SETUP,
		IN,
		UPDATE,
		OUT,
		ERROR,
		EXIT
	}

	/// <summary>
	/// Highest view id shown: ids 1 to 5 are looked up, id 1 as the leader and 2 to 5 as subs, so
	/// score entries with a larger id get no card.
	/// </summary>
	private const int DECK_VIEW_ID_MAX = 5;

	private Battle.MissionData m_MissionData = new Battle.MissionData();

	[SerializeField]
	protected GameObject m_MenuCardPrefab;

	[SerializeField]
	protected Text m_StateInfoText;

	[SerializeField]
	protected RectTransform m_DeckCardLeaderTrans;

	[SerializeField]
	protected RectTransform m_DeckCardSubTrans;

	[SerializeField]
	protected Text m_DeckNameText;

	[SerializeField]
	protected HorizontalLayoutGroup m_DeckCardSubLayout;

	private CanvasDialog m_Dialog;

	/// <summary>
	/// Cards made in DECK_SETUP; IN reads them to set the sub spacing, and OnDestroy releases their
	/// sprites.
	/// </summary>
	private List<CanvasCard> m_DeckCard = new List<CanvasCard>();

	private void Start()
	{
		if (m_ParentScene.IsMenuFadeOutEnded())
		{
			m_ParentScene.MenuFadeIn();
		}
		SlideInReady();
		m_ParentScene.SetReturnBtnEnable(enable: true);
		m_ParentScene.SetStateChangeButtonVisible(visible: false);
		m_ParentScene.SetUserStatusVisible(visible: true);
		m_StateInfoText.text = StringTable.Instance.GetText("menu_battle_mission_enemy_deck_state_info");
		SetPhase(PHASE.MISSION_LOAD);
	}

	private void OnDestroy()
	{
		foreach (CanvasCard item in m_DeckCard)
		{
			if (item != null && item.m_CardImage != null)
			{
				AssetBundleResourceCache.Release(item.m_CardImage.sprite);
			}
		}
		if (m_Dialog != null)
		{
			Object.Destroy(m_Dialog.gameObject);
			m_Dialog = null;
		}
	}

	protected override void UpdateProc()
	{
		switch ((PHASE)GetPhase())
		{
		case PHASE.MISSION_LOAD:
			if (IsPhaseInit())
			{
				string missionDataFileName = SoloAdventureTable.GetMissionDataFileName(m_ParentScene.m_SoloAdventureId);
				StartCoroutine(m_MissionData.Load(missionDataFileName));
			}
			else if (m_MissionData.IsLoadFinish)
			{
				if (m_MissionData.IsLoadError)
				{
					SetPhase(PHASE.ERROR);
				}
				else
				{
					SetPhase(PHASE.DECK_SETUP);
				}
			}
			break;
		case PHASE.DECK_SETUP:
		{
			m_DeckNameText.text = SoloAdventureTable.GetEnemyDeckName(m_ParentScene.m_SoloAdventureId);
			Dictionary<int, AICardScoreData> scoreByViewId = new Dictionary<int, AICardScoreData>();
			foreach (AICardScoreData scoreData in m_MissionData.AI_CardScoreDataList)
			{
				// Only entries with a positive view id are shown, and Add throws if two of them
				// share an id.
				if (scoreData.view_id > 0)
				{
					scoreByViewId.Add(scoreData.view_id, scoreData);
				}
			}
			// Missing ids are skipped, so scores for ids 1, 3 and 4 build only a leader and two
			// subs named "sub3" and "sub4".
			for (int i = 1; i <= DECK_VIEW_ID_MAX; i++)
			{
				if (!scoreByViewId.ContainsKey(i))
				{
					continue;
				}
				CardSystemInfo info = ConvertBtlToMenu(scoreByViewId[i]);
				CanvasCard canvasCard;
				if (i == 1)
				{
					canvasCard = CreateCard(m_DeckCardLeaderTrans, "leader");
					// The leader card is stretched to its slot's size, while subs are placed by
					// m_DeckCardSubLayout.
					canvasCard.m_CardRect.sizeDelta = m_DeckCardLeaderTrans.sizeDelta;
				}
				else
				{
					canvasCard = CreateCard(m_DeckCardSubTrans, "sub" + i);
				}
				m_DeckCard.Add(canvasCard);
				// StartCoroutine runs SetCard up to its first yield at once, so m_CardInfo is
				// already set when IN reads it on a later frame.
				StartCoroutine(SetCard(canvasCard, info));
			}
			SlideIn();
			SetPhase(PHASE.IN);
			break;
		}
		case PHASE.IN:
			if (IsPhaseInit())
			{
				foreach (CanvasCard deckCard in m_DeckCard)
				{
					// Spacing is the card width plus 20 percent, floored: a 100-wide card gives
					// 120, and an 85-wide one gives 85 + 17 = 102. Each card whose type id isn't
					// "1" rewrites it, so the last such card decides.
					if (deckCard.m_CardInfo.m_Card.card_type_id != "1")
					{
						float x = deckCard.m_CardRect.sizeDelta.x;
						m_DeckCardSubLayout.spacing = Mathf.FloorToInt(x + x * 0.2f);
					}
				}
			}
			// Buttons unlock only once the slide-in ends, and ProcReturnBtn and ClickNext act only
			// in UPDATE.
			if (!m_IsSlide)
			{
				m_ParentScene.SetUIBtnEnable(enable: true);
				SetPhase(PHASE.UPDATE);
			}
			break;
		case PHASE.OUT:
			if (IsPhaseInit())
			{
				SlideOut();
			}
			if (!m_IsSlide)
			{
				SetPhase(PHASE.EXIT);
			}
			break;
		case PHASE.ERROR:
			if (IsPhaseInit())
			{
				SetDialog(StringTable.Instance.GetText("menu_battle_mission_data_is_none"), delegate
				{
					m_Dialog.Close(delegate
					{
						Object.Destroy(m_Dialog.gameObject);
						ReqChangeState(MenuSceneMain.MenuState.Home);
						StateOut();
					});
				});
			}
			break;
		case PHASE.EXIT:
			if (IsPhaseInit())
			{
				SetFinishState(flag: true);
			}
			break;
		}
	}

	public override void StateOut()
	{
		m_ParentScene.SetUIBtnEnable(enable: false);
		SetPhase(PHASE.OUT);
	}

	public override void ProcReturnBtn()
	{
		if (GetPhase() == (int)PHASE.UPDATE)
		{
			ReqChangeState(MenuSceneMain.MenuState.BattleMissionSelect);
			StateOut();
		}
	}

	public void ClickRewardList()
	{
		if (GetPhase() == (int)PHASE.UPDATE)
		{
		}
	}

	public void ClickNext()
	{
		if (GetPhase() == (int)PHASE.UPDATE)
		{
			ReqChangeState(MenuSceneMain.MenuState.BattleMissionPlayerDeck);
			StateOut();
		}
	}

	private CardSystemInfo ConvertBtlToMenu(Battle.CardScoreData info)
	{
		// Builds a menu card with one unique entry per copy: num 3 gives three entries, and num 0
		// or less gives none.
		CardSystemInfo cardSystemInfo = new CardSystemInfo(info.sys_id);
		for (int i = 0; i < info.num; i++)
		{
			cardSystemInfo.m_UniqueData.Add(new CardSystemInfo.UniqueData(info.sys_id, "-1"));
		}
		return cardSystemInfo;
	}

	private CanvasCard CreateCard(Transform parent, string name = "")
	{
		GameObject cardObj = Object.Instantiate(m_MenuCardPrefab);
		cardObj.transform.SetParent(parent, worldPositionStays: false);
		if (name != string.Empty)
		{
			cardObj.name = name;
		}
		return cardObj.GetComponent<CanvasCard>();
	}

	private IEnumerator SetCard(CanvasCard card, CardSystemInfo info)
	{
		card.m_CardInfo = new CardSystemInfo(info);
		// Frees the sprite the image held before the swap; if the load returns null, the image
		// keeps its current sprite.
		AssetBundleResourceCache.Release(card.m_CardImage.sprite);
		bool loadFinish = false;
		Sprite loadSprite = null;
		CardSpriteManager.LoadAsyncWithCache(card.m_CardInfo.m_Card.id, delegate(Sprite sprite)
		{
			loadFinish = true;
			loadSprite = sprite;
		});
		while (!loadFinish)
		{
			yield return null;
		}
		if (loadSprite != null)
		{
			card.m_CardImage.sprite = loadSprite;
		}
	}

	private void SetDialog(string message, System.Action proc)
	{
		if (m_Dialog == null)
		{
			GameObject dialogObj = Object.Instantiate(m_ParentScene.m_CanvasDialogPrefab);
			// The dialog is parented beside this state rather than under it, which is why
			// OnDestroy destroys it explicitly; later calls reuse it.
			dialogObj.transform.SetParent(base.transform.parent, worldPositionStays: false);
			m_Dialog = dialogObj.GetComponent<CanvasDialog>();
			m_Dialog.SetSortingLayer("GUI");
			m_Dialog.SetOrderInLayer(25);
		}
		m_Dialog.Init(message, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
		m_Dialog.AddFade();
		m_Dialog.Open();
		m_Dialog.SetOnClickProc(proc);
		m_ParentScene.SetUIBtnEnable(enable: false);
	}
}
