/*
 * Starts a solo adventure battle. It asks the server to begin the mission, fills Battle.Setting
 * for the battle scene, plays the matching animation, then fades out and loads "BattleScene".
 * Start clears Battle.Setting and builds a reusable error dialog before CONNECT. The server
 * callback either moves on to IN, or shows the error and sends the menu back to the player deck.
 * OUT has two exits: a requested state change slides out and finishes, and otherwise the menu
 * fades and the scene loads.
 */
using System;
using UnityEngine;

public class MenuStateBattleMissionMatching : MenuStateBase
{
	private enum PHASE
	{
		CONNECT,
		IN,
		UPDATE,
		OUT,
		ERROR,
		EXIT
	}

	[SerializeField]
	private MatchingAnimation m_AnimObject;

	private CanvasDialog m_CanvasDialog;

	private void Start()
	{
		if (m_ParentScene.IsMenuFadeOutEnded())
		{
			m_ParentScene.MenuFadeIn();
		}
		// Return and UI buttons stay off for the whole state, and ProcReturnBtn is empty. The
		// state is left only by the server error path or the finished animation.
		m_ParentScene.SetReturnBtnEnable(enable: false);
		m_ParentScene.SetUIBtnEnable(enable: false);
		m_ParentScene.SetStateChangeButtonVisible(visible: false);
		m_ParentScene.SetUserStatusVisible(visible: false);
		GameObject dialogObj = UnityEngine.Object.Instantiate(m_ParentScene.m_CanvasDialogPrefab);
		dialogObj.transform.SetParent(base.transform, worldPositionStays: false);
		m_CanvasDialog = dialogObj.GetComponent<CanvasDialog>();
		m_CanvasDialog.SetSortingLayer("GUI");
		m_CanvasDialog.SetOrderInLayer(25);
		m_CanvasDialog.AddFade();
		Battle.Setting.Instance.Clear();
		SetPhase(PHASE.CONNECT);
	}

	protected override void UpdateProc()
	{
		switch ((PHASE)GetPhase())
		{
		case PHASE.CONNECT:
			if (IsPhaseInit())
			{
				new ConnectSoloAdventureStart(m_ParentScene.m_SoloAdventureId, delegate(ConnectBase connect, ResponseData response)
				{
					if (response.result)
					{
						SetPhase(PHASE.IN);
					}
					else
					{
						m_CanvasDialog.Init(response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
						m_CanvasDialog.Open();
						m_CanvasDialog.SetOnClickProc(delegate ()
						{
							m_CanvasDialog.Close(delegate
							{
								ReqChangeState(MenuSceneMain.MenuState.BattleMissionPlayerDeck);
								StateOut();
							});
						});
					}
				});
			}
			break;
		case PHASE.IN:
		{
			// m_MissionID must be set before SoloAdventureTable.Get below, which reads it back.
			Battle.Setting.Instance.m_MissionID = m_ParentScene.m_SoloAdventureId;
			Battle.Setting.Instance.m_StartBattleTime = Time.realtimeSinceStartup;
			Battle.Setting.Instance.m_BattleType = m_ParentScene.m_BattleType;
			Battle.Setting.Instance.m_BgID = UserStatusManager.data.battle_bg_id;
			T_solo_adventure_data t_solo_adventure_data = SoloAdventureManager.Get(m_ParentScene.m_SoloAdventureId);
			if (t_solo_adventure_data != null)
			{
				Battle.Setting.Instance.m_IsMissionWeekness = t_solo_adventure_data.is_weekness;
			}
			// Index 0 holds the player's effect and sleeve, and keeps its cleared value when the
			// user value is "-1"; index 1 takes the enemy effect from the mission table.
			if (UserStatusManager.data.battle_effect_id != "-1")
			{
				Battle.Setting.Instance.m_EffectID[0] = UserStatusManager.data.battle_effect_id;
			}
			if (UserStatusManager.data.card_sleeve_id != "-1")
			{
				Battle.Setting.Instance.m_SleeveID[0] = UserStatusManager.data.card_sleeve_id;
			}
			Battle.Setting.Instance.m_IsTimeLimitless = true;
			M_solo_adventure soloAdventure = SoloAdventureTable.Get(Battle.Setting.Instance.m_MissionID);
			Battle.Setting.Instance.m_EffectID[1] = soloAdventure.enemy_effect_id;
			MatchingAnimation.Info playerInfo = new MatchingAnimation.Info();
			playerInfo.name = UserStatusManager.data.name;
			playerInfo.menuCharaID = UserStatusManager.data.menu_char_id;
			playerInfo.message = UserStatusManager.data.matching_message_id;
			MatchingAnimation.Info enemyInfo = new MatchingAnimation.Info();
			enemyInfo.name = SoloAdventureTable.GetEnemyUserName(soloAdventure);
			enemyInfo.menuCharaID = soloAdventure.enemy_menu_char_id;
			enemyInfo.message = soloAdventure.enemy_matching_message_id;
			m_AnimObject.SetupUserInfo(playerInfo, enemyInfo);
			m_AnimObject.SetupBattleInfo(Battle.Setting.Instance.m_BattleType, false);
			m_AnimObject.AnimationStart();
			SetPhase(PHASE.UPDATE);
			break;
		}
		case PHASE.UPDATE:
			if (m_AnimObject.IsFinished())
			{
				StateOut();
			}
			break;
		case PHASE.OUT:
			if (IsPhaseInit())
			{
				// In this state only the error callback calls ReqChangeState, so a requested
				// change means going back to the menu. The normal path after the animation has
				// none and leads to the battle scene.
				if (IsReqChangeState())
				{
					SlideOut();
				}
				else
				{
					m_ParentScene.MenuFadeOut();
				}
			}
			if (IsReqChangeState())
			{
				if (!m_IsSlide)
				{
					SetFinishState(flag: true);
				}
			}
			else if (!m_ParentScene.IsMenuFade())
			{
				// EXIT has no case, so the switch does nothing more while the scene loads.
				SetPhase(PHASE.EXIT);
				Application.LoadLevel("BattleScene");
			}
			break;
		}
	}

	public override void StateOut()
	{
		SetPhase(PHASE.OUT);
	}

	public override void ProcReturnBtn()
	{
	}
}
