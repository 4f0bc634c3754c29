/*
 * Tests of menu-side flows. TutorialApplication turns a chosen tutorial stage into Battle.Setting
 * decks and heroes against a generated card master. StandInLoop's SceneLoader carries the start
 * scene chain through to MenuScene. The option screen sets the SE volume on DSM, and the battle
 * result's end button requests a state change. Several tests reach private fields and nested PHASE
 * enums through reflection. The tutorial tests share the Battle.Setting.Instance singleton, so the
 * no-stage test first sets a known stage itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MenuTests
{
	// The card master rows the tutorial decks name. The build holds no master table, and
	// ParameterBase reads its rows only from one, so the rows are put in its table field.
	static void SetCardMaster()
	{
		var rows = new List<M_card>();
		for (int id = 1; id <= 200; id++)
		{
			// Ids run from 1 to 200, covering every id the tutorial decks name. Power is 1000 plus
			// the id, so card 84 reads 1084, as the beginner test checks.
			rows.Add(new M_card { id = id.ToString(), name_text_id = "card_name_" + id, card_type_id = "2", power = 1000 + id, cooperation = "False", upgrade = "False" });
		}
		SkillTests.SetMaster(rows.ToArray());
	}

	static Dictionary<string, int> CountIds(List<Battle.CardInfo> deck)
	{
		// A card id missing from the deck has no key here, so indexing it throws and fails the
		// test.
		return deck.GroupBy(card => card.SysID).ToDictionary(group => group.Key, group => group.Count());
	}

	[Fact]
	public void BattleTopTutorialStageHandsBothDecksAndHeroesToTheBattle()
	{
		SetCardMaster();
		TutorialApplication.SetTutorialStage(TutorialApplication.TutorialStage.Beginner1);

		// Called with no argument, it uses the stage set on the line above.
		Assert.True(TutorialApplication.SetTutorialBattleSetting());

		var setting = Battle.Setting.Instance;
		Assert.True(setting.m_IsTutorial);
		Assert.True(setting.m_IsTimeLimitless);
		Assert.False(setting.m_IsTutorialFreeBattle);
		Assert.Equal(TutorialApplication.TutorialStage.Beginner1, setting.m_TutorialStage);
		Assert.Equal("1", setting.m_BgID);
		Assert.Equal(new[] { "82", "83" }, setting.m_PlayerHero.Select(hero => hero.SysID));
		Assert.Equal(new[] { "82", "83" }, setting.m_EnemyHero.Select(hero => hero.SysID));
		Assert.Equal(50, setting.m_PlayerDeck.Count);
		Assert.Equal(50, setting.m_EnemyDeck.Count);
		var counts = CountIds(setting.m_PlayerDeck);
		Assert.Equal(4, counts["84"]);
		Assert.Equal(1, counts["86"]);
		Assert.Equal(3, counts["97"]);
		// Each card is read from the master.
		Assert.Equal(1084, setting.m_PlayerDeck[0].OriginalPower);
	}

	[Fact]
	public void FreeBattleTakesTheDecksOfTheStageChosenOnTheCpuScreen()
	{
		SetCardMaster();
		// The CPU screen's choice is stored here. SetTutorialBattleSetting then takes that stage's
		// decks when given Additional_FreeBattle.
		TutorialApplication.SetFreeBattleStage(TutorialApplication.TutorialStage.Additional_Mission2);

		Assert.True(TutorialApplication.SetTutorialBattleSetting(TutorialApplication.TutorialStage.Additional_FreeBattle));

		var setting = Battle.Setting.Instance;
		Assert.True(setting.m_IsTutorialFreeBattle);
		Assert.Equal("2", setting.m_BgID);
		// Mission 2 gives the player the deck that was the enemy's in mission 1.
		Assert.Equal(new[] { "134", "135" }, setting.m_PlayerHero.Select(hero => hero.SysID));
		Assert.Equal(new[] { "152", "153" }, setting.m_EnemyHero.Select(hero => hero.SysID));
		Assert.Equal(50, setting.m_PlayerDeck.Count);
		Assert.Equal(50, setting.m_EnemyDeck.Count);
		Assert.Equal(4, CountIds(setting.m_EnemyDeck)["167"]);
	}

	[Fact]
	public void NoStageLeavesTheEarlierSettingAsItWas()
	{
		SetCardMaster();
		TutorialApplication.SetTutorialBattleSetting(TutorialApplication.TutorialStage.Advanced);

		// None returns false and writes nothing, so Advanced's stage and heroes from the line
		// above remain.
		Assert.False(TutorialApplication.SetTutorialBattleSetting(TutorialApplication.TutorialStage.None));

		Assert.Equal(TutorialApplication.TutorialStage.Advanced, Battle.Setting.Instance.m_TutorialStage);
		Assert.Equal(new[] { "127", "128" }, Battle.Setting.Instance.m_PlayerHero.Select(hero => hero.SysID));
	}

	[Fact]
	public void StartRunsStartUpSceneThenMenuSceneKeepingTheDontDestroyManager()
	{
		StandInLoop.Reset();
		var loaded = new List<string>();
		// The loader records each name and builds only these two scenes, as Program.BuildScene
		// does for them.
		StandInLoop.SceneLoader = name =>
		{
			loaded.Add(name);
			if (name == "StartUpScene") new GameObject(name).AddComponent<StartUpScene>();
			if (name == "MenuScene") new GameObject(name).AddComponent<MenuSceneMain>();
		};
		new GameObject("OBBStartScene").AddComponent<OBBStartScene>();

		// Three frames are enough to go from OBBStartScene through StartUpScene to MenuScene,
		// which the next assertion checks.
		StandInLoop.Frames(3);

		Assert.Equal(new[] { "StartUpScene", "MenuScene" }, loaded);
		Assert.Equal("true", PlayerPrefs.GetString("CachingClean"));
		// Made by StartUpScene and kept through the load of MenuScene.
		Assert.True(SingletonMonoBehaviour<DontDestroyManager>.IsAlive());
		Assert.NotNull(DontDestroyManager.Instance.GetComponent<DSM>());
		Assert.NotNull(Object.FindObjectOfType<MenuSceneMain>());
	}

	[Fact]
	public void GameSettingSeVolumeSetsDsmSoundCategoryVolumes()
	{
		StandInLoop.Reset();
		// DSM reads its categories from Sound/SoundWork.json as it starts.
		var dsm = new GameObject("DSM").AddComponent<DSM>();
		var screen = new GameObject("MenuStateOptionGameSetting").AddComponent<MenuStateOptionGameSetting>();

		// What the SE slider calls when it is moved.
		screen.SetSeVolume(0.25f);

		// m_category_id maps a category name to its index in m_category_vol. BGM staying at 1
		// shows that only the SE category changed.
		var ids = (Dictionary<string, int>)typeof(DSM).GetField("m_category_id", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dsm);
		var volumes = (List<float>)typeof(DSM).GetField("m_category_vol", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dsm);
		Assert.Equal(0.25f, volumes[ids["SE"]]);
		Assert.Equal(1f, volumes[ids["BGM"]]);
	}

	[Fact]
	public void BattleResultEndButtonLeavesForTheBattleTop()
	{
		StandInLoop.Reset();
		var result = new GameObject("MenuStateBattleResult").AddComponent<MenuStateBattleResult>();
		// The result is shown and its buttons wait in UPDATE.
		var update = System.Enum.Parse(typeof(MenuStateBattleResult).GetNestedType("PHASE", BindingFlags.NonPublic), "UPDATE");
		// m_Phase is an int field on MenuStateBase. The (int) unbox of the parsed enum succeeds
		// only if PHASE's underlying type is int.
		typeof(MenuStateBase).GetField("m_Phase", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(result, (int)update);

		result.ClickBattleEnd();

		// ClickBattleEnd works only through the requested change of state, which these two calls
		// read back.
		Assert.True(result.IsReqChangeState());
		Assert.Equal(MenuSceneMain.MenuState.BattleTop, result.GetChangeState());
	}
}
