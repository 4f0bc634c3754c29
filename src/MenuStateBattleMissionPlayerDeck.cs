/*
 * Shows the fixed player deck a solo adventure mission provides and lets the player start the
 * battle or go back to the enemy deck. As on the enemy deck screen, UpdateProc loads the mission
 * data, builds the deck, slides in, and slides out to EXIT, with a load error routed to a dialog
 * that sends the menu Home. DECK_SETUP merges the player score list into one CardSystemInfo per
 * sys_id and hands m_DeckCardObject new objects built from them. ClickOK checks that the mission
 * is still open before going to matching.
 */
using Battle;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuStateBattleMissionPlayerDeck : MenuStateBase
{
	private enum PHASE
	{
		MISSION_LOAD,
		DECK_SETUP,
		IN,
		UPDATE,
		DIALOG,
		OUT,
		ERROR,
		EXIT
	}

	private Battle.MissionData m_MissionData = new Battle.MissionData();

	[SerializeField]
	protected Text m_StateInfoText;

	[SerializeField]
	protected Text m_StateTipsText;

	[SerializeField]
	protected Text m_DeckNameText;

	[SerializeField]
	private DeckCardList m_DeckCardObject;

	private CanvasDialog m_Dialog;

	private void Start()
	{
		if (m_ParentScene.IsMenuFadeOutEnded())
		{
			m_ParentScene.MenuFadeIn();
		}
		m_ParentScene.SetReturnBtnEnable(enable: true);
		m_ParentScene.SetStateChangeButtonVisible(visible: false);
		m_ParentScene.SetUserStatusVisible(visible: true);
		// Scrolling stays off until the slide-in ends in IN, so the list can't be dragged while it
		// moves.
		m_DeckCardObject.SetEnableScroll(false);
		SlideInReady();
		m_StateInfoText.text = StringTable.Instance.GetText("menu_battle_mission_player_deck_state_info");
		m_StateTipsText.text = StringTable.Instance.GetText("menu_battle_mission_player_deck_state_tips");
		SetPhase(PHASE.MISSION_LOAD);
	}

	private void OnDestroy()
	{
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
			m_DeckNameText.text = SoloAdventureTable.GetPlayerDeckName(m_ParentScene.m_SoloAdventureId);
			// Groups copies by sys_id: entries (A, num 2) and (A, num 1) give one info for A with
			// three unique entries. The first copy creates the info, and later ones are inserted
			// at the front.
			Dictionary<string, CardSystemInfo> cardBySysId = new Dictionary<string, CardSystemInfo>();
			foreach (PlayerCardScoreData scoreData in m_MissionData.Player_CardScoreDataList)
			{
				for (int i = 0; i < scoreData.num; i++)
				{
					if (cardBySysId.ContainsKey(scoreData.sys_id))
					{
						cardBySysId[scoreData.sys_id].m_UniqueData.Insert(0, new CardSystemInfo.UniqueData(scoreData.sys_id, "-1"));
						continue;
					}
					CardSystemInfo cardSystemInfo = new CardSystemInfo(scoreData.sys_id);
					cardSystemInfo.m_UniqueData.Add(new CardSystemInfo.UniqueData(scoreData.sys_id, "-1"));
					cardSystemInfo.m_IsFriendCard = false;
					cardSystemInfo.m_IsScanedCard = false;
					cardBySysId[scoreData.sys_id] = cardSystemInfo;
				}
			}
			List<CardSystemInfo> cardList = new List<CardSystemInfo>();
			foreach (KeyValuePair<string, CardSystemInfo> item in cardBySysId)
			{
				// The deck list gets new CardSystemInfo objects built from each entry, not the
				// dictionary's own objects.
				cardList.Add(new CardSystemInfo(item.Value));
			}
			m_DeckCardObject.m_CardScroll.SetDecorationVisible(CardScroll.DECOLATION.CARD_NUM_ONLY);
			m_DeckCardObject.SetDeckData(cardList, true);
			SlideIn();
			SetPhase(PHASE.IN);
			break;
		}
		case PHASE.IN:
			if (IsPhaseInit())
			{
				// Resets the scroll position on the phase's first pass, before the slide-in
				// finishes.
				m_DeckCardObject.ResetContentsPos();
			}
			if (!m_IsSlide)
			{
				m_DeckCardObject.SetEnableScroll(true);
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
				setDialog(StringTable.Instance.GetText("menu_battle_mission_data_is_none"), delegate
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
			ReqChangeState(MenuSceneMain.MenuState.BattleMissionEnemyDeck);
			StateOut();
		}
	}

	private void setDialog(string message, System.Action proc)
	{
		if (m_Dialog == null)
		{
			GameObject dialogObj = Object.Instantiate(m_ParentScene.m_CanvasDialogPrefab);
			// Parented beside this state rather than under it, so OnDestroy destroys it
			// explicitly; later calls reuse the same dialog.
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

	public void TouchClickBattleBunner(GameObject btn_obj, PointerEventData event_data)
	{
	}

	public void ClickOK()
	{
		if (GetPhase() == (int)PHASE.UPDATE)
		{
			T_solo_adventure_data data = SoloAdventureManager.Get(m_ParentScene.m_SoloAdventureId);
			if (!SoloAdventureManager.IsOpenAdventure(data))
			{
				// DIALOG has no case in UpdateProc, and both ProcReturnBtn and ClickOK need
				// UPDATE. The screen ignores input until the dialog's OK sends the menu to
				// BattleTop.
				SetPhase(PHASE.DIALOG);
				GameObject dialogObj = Object.Instantiate(m_ParentScene.m_CanvasDialogPrefab);
				// This dialog is made anew on each closed-mission click and sits under this state,
				// unlike m_Dialog.
				dialogObj.transform.SetParent(base.transform, worldPositionStays: false);
				CanvasDialog dialog_script = dialogObj.GetComponent<CanvasDialog>();
				dialog_script.SetSortingLayer("GUI");
				dialog_script.SetOrderInLayer(25);
				dialog_script.Init(StringTable.Instance.GetText("menu_battle_mission_is_closed"), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
				dialog_script.AddFade();
				dialog_script.Open();
				dialog_script.SetOnClickProc(delegate ()
				{
					ReqChangeState(MenuSceneMain.MenuState.BattleTop);
					StateOut();
				});
			}
			else
			{
				// An open mission continues to the matching state, which starts the battle.
				ReqChangeState(MenuSceneMain.MenuState.BattleMissionMatching);
				StateOut();
			}
		}
	}
}
