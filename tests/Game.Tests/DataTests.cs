using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Saves go to the stand-in's Application.persistentDataPath (under /tmp); each test deletes what it wrote.
public class DataTests
{
	// The card master, put in ParameterBase's table field as the other tests do: one lineup (dragon radar)
	// leader of each rarity, and card "19", the draw's answer when it hits no entry, off the lineup.
	static void SetCardMaster()
	{
		var rows = new List<M_card> { new M_card { id = "19", rarity_id = "1", card_type_id = "2", is_dragon_radar = "false" } };
		foreach (string rarity in new[] { "7", "4", "3", "2", "1", "5" })
		{
			rows.Add(new M_card { id = "20" + rarity, rarity_id = rarity, card_type_id = "1", is_dragon_radar = "true" });
		}
		SkillTests.SetMaster(rows.ToArray());
	}

	// With no save file, GameData's start leaves an empty card list and builds the draw tables; the
	// gacha screen's draw then adds a lineup card to the list and saves it.
	[Fact]
	public void FirstStartGachaDrawAddsALineupCardAndSavesIt()
	{
		StandInLoop.Reset();
		UserCardDataManager.DataDelete();
		SetCardMaster();
		try
		{
			GameData.Init();

			// As MenuStateGachaPaySelect draws.
			M_card card = NormalGachaRaffle.Instance.Raffle();
			T_card_binder_data binder = new T_card_binder_data();
			binder.user_has_card_id = UserCardDataManager.GetUserHasCardId();
			binder.card_id = card.id;
			UserCardDataManager.Get().Add(binder);
			Assert.True(UserCardDataManager.Save());

			Assert.True(UserCardDataManager.Load());
			Assert.Equal(card.id, Assert.Single(UserCardDataManager.Get()).card_id);
			Assert.Equal("true", card.is_dragon_radar);
			// The start draw takes the lineup's ★3 leader.
			Assert.Equal("203", StartGachaRaffle.Instance.Raffle().id);
		}
		finally
		{
			UserCardDataManager.DataDelete();
		}
	}

	// A sleeve bought on the prize screen is saved; after a restart GameData's start reads it back.
	[Fact]
	public void BoughtDigitalItemIsOwnedAgainAfterTheManagersLoadAfresh()
	{
		StandInLoop.Reset();
		DigitalItemCardSleeveManager.DataDelete();
		try
		{
			// As MenuStatePrizeDigitalItemPurchase buys.
			DigitalItemCardSleeveManager.SetBuy("7");
			Assert.True(DigitalItemCardSleeveManager.Save());

			// A restart: the list as a new process has it, before anything is loaded.
			typeof(DigitalItemCardSleeveManager).GetField("data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new List<T_digital_item_data>());
			GameData.Init();

			Assert.True(DigitalItemCardSleeveManager.IsOwned("7"));
		}
		finally
		{
			DigitalItemCardSleeveManager.DataDelete();
		}
	}

	// A reply listing more battle effects than the file's 8 records still saves, and a restart reads
	// the first 8 back.
	[Fact]
	public void BattleEffectsPastTheFilesRecordsStillSave()
	{
		StandInLoop.Reset();
		DigitalItemBattleEffectManager.DataDelete();
		try
		{
			var items = new List<string>();
			for (int i = 1; i <= 9; i++)
			{
				items.Add("{\"battle_effect_id\":\"" + i + "\",\"is_owned\":\"true\"}");
			}
			Assert.True(DigitalItemBattleEffectManager.ParseJson(LitJson.JsonMapper.ToObject("[" + string.Join(",", items) + "]")));

			typeof(DigitalItemBattleEffectManager).GetField("data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new List<T_digital_item_data>());
			Assert.True(DigitalItemBattleEffectManager.Load());

			Assert.Equal(8, DigitalItemBattleEffectManager.Get().Count);
			Assert.True(DigitalItemBattleEffectManager.GetFromEffectId("1").is_owned);
		}
		finally
		{
			DigitalItemBattleEffectManager.DataDelete();
		}
	}

	// A deck parsed from a reply is saved, found again under its name and read back by Load,
	// not kept from memory: the tutorial decks put in between are replaced by the saved ones.
	[Fact]
	public void DeckSavedByDeckManagerIsReadBackByLoad()
	{
		StandInLoop.Reset();
		Assert.True(UserCardDataManager.ParseJson(LitJson.JsonMapper.ToObject(
			"[{\"user_has_card_id\":\"11\",\"card_id\":\"101\",\"ic_serial_code\":\"0123abcd\",\"is_rental\":\"true\"}]")));
		try
		{
			Assert.True(DeckManager.Instance.ParseJson(LitJson.JsonMapper.ToObject(
				"[{\"deck_index\":\"1\",\"index\":\"0\",\"card_id\":\"101\",\"user_has_card_id\":\"11\",\"is_borrowed\":\"false\"}," +
				"{\"deck_index\":\"2\",\"index\":\"0\",\"card_id\":\"-1\",\"user_has_card_id\":\"-1\",\"is_borrowed\":\"false\"}]")));
			Assert.True(LocalConnectFileManager.IsExist("DeckData"));

			DeckManager.InitTutorialDeck();
			Assert.True(DeckManager.Load());

			Assert.Equal(2, DeckManager.Instance.GetDeckNum());
			List<CardSystemInfo> deck = DeckManager.Instance.GetDeck(1);
			CardSystemInfo card = Assert.Single(deck);
			Assert.Equal("11", card.m_UniqueData[0].m_UniqueId);
			Assert.True(card.m_IsScanedCard);
			Assert.True(card.m_IsLendSetting);
			Assert.Empty(DeckManager.Instance.GetDeck(2));
		}
		finally
		{
			DeckManager.DataDelete();
			UserCardDataManager.DataDelete();
		}
	}

	// A card borrowed from a friend in the server's deck is still in the deck as a friend card
	// once ParseJson has saved, not looked up among the owned cards and dropped.
	[Fact]
	public void BorrowedCardInAParsedDeckStaysAFriendCard()
	{
		StandInLoop.Reset();
		try
		{
			Assert.True(DeckManager.Instance.ParseJson(LitJson.JsonMapper.ToObject(
				"[{\"deck_index\":\"1\",\"index\":\"0\",\"card_id\":\"101\",\"user_has_card_id\":\"77\",\"is_borrowed\":\"true\"}]")));

			CardSystemInfo card = Assert.Single(DeckManager.Instance.GetDeck(1));
			Assert.True(card.m_IsFriendCard);
			Assert.Equal("77", card.m_UniqueData[0].m_UniqueId);
		}
		finally
		{
			DeckManager.DataDelete();
		}
	}

	// As the deck edit screen lists a deck: copies are stacked by type, then expired time-limited
	// copies are dropped. A friend copy of a card beside a time-limited copy stays its own entry.
	[Fact]
	public void StackedDeckKeepsAFriendCopyBesideATimeLimitedCopyInItsPeriod()
	{
		M_card card = new M_card { id = "41" };
		CardSystemInfo friend = new CardSystemInfo { m_Card = card, m_IsFriendCard = true };
		friend.m_UniqueData.Add(new CardSystemInfo.UniqueData("7", "900"));
		CardSystemInfo limited = new CardSystemInfo { m_Card = card, m_IsTimeLimited = true };
		limited.m_UniqueData.Add(new CardSystemInfo.UniqueData("8", 1000, 2000));

		List<CardSystemInfo> list = CardSystemInfo.GetSumEachType(new List<CardSystemInfo> { limited, friend });
		list = CardSystemInfo.RemoveExpiredCard(list, 1500);

		Assert.Equal(2, CardSystemInfo.CalcSumAll(list));
		CardSystemInfo stacked = Assert.Single(list, info => info.m_IsFriendCard);
		Assert.False(stacked.m_IsTimeLimited);
	}

	// Delete finds the file under the name Save wrote it, so a deleted deck is no longer loadable.
	[Fact]
	public void DeletedDeckIsGoneAndLoadFails()
	{
		StandInLoop.Reset();
		Assert.True(LocalConnectFileManager.Save("DeckData", "{}"));
		Assert.True(DeckManager.IsSaveDataExist());

		Assert.True(DeckManager.DataDelete());

		Assert.False(LocalConnectFileManager.IsExist("DeckData"));
		Assert.Equal(string.Empty, LocalConnectFileManager.Load("DeckData"));
		Assert.False(DeckManager.Load());
	}

	static T Part<T>(string name, Transform parent = null) where T : Component
	{
		GameObject obj = new GameObject(name, typeof(RectTransform), typeof(T));
		if (parent != null) obj.transform.SetParent(parent, false);
		return obj.GetComponent<T>();
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	// A sign-up with the save toggle on: OK on the completion dialog saves the login where the title
	// screen reads it back with its key, so the next start fills in the ID and password.
	[Fact]
	public void SignUpWithSaveOnLeavesTheLoginTheTitleReadsBack()
	{
		StandInLoop.Reset();
		// The dialog prefab's parts, kept under an inactive holder as a prefab is never awake.
		Transform holder = new GameObject("Prefabs").transform;
		holder.gameObject.SetActive(false);
		CanvasDialog dialog = Part<CanvasDialog>("CanvasDialog", holder);
		CanvasButton button = Part<CanvasButton>("CanvasButton", holder);
		Set(button, "m_BtnText", button.gameObject.AddComponent<UnityEngine.UI.Text>());
		button.m_EventBtn = button.gameObject.AddComponent<EventButtonScale>();
		dialog.m_Canvas = dialog.gameObject.AddComponent<Canvas>();
		Set(dialog, "m_BgRectTrans", Part<RectTransform>("Bg", dialog.transform));
		Set(dialog, "m_CanvasGroup", dialog.gameObject.AddComponent<CanvasGroup>());
		Set(dialog, "m_DialogTextPrefab", Part<HyphenationJpn>("DialogText", holder).gameObject);
		Set(dialog, "m_CanvasButtonPrefab", button.gameObject);
		new GameObject("MenuScene").AddComponent<MenuSceneMain>().m_CanvasDialogPrefab = dialog.gameObject;

		var screen = new GameObject("MenuStateCreateAccount").AddComponent<MenuStateCreateAccount>();
		var id = Part<UnityEngine.UI.InputField>("ID");
		var pass = Part<UnityEngine.UI.InputField>("Pass");
		var save = Part<UnityEngine.UI.Toggle>("Save");
		id.text = "player01";
		pass.text = "pass1234";
		save.isOn = true;
		Set(screen, "m_IDInputText", id);
		Set(screen, "m_PassInputText", pass);
		Set(screen, "m_IDSaveToggle", save);
		// Registration succeeded and the completion dialog is next.
		Set(screen, "createAccountFlg", true);
		var dialogPhase = System.Enum.Parse(typeof(MenuStateCreateAccount).GetNestedType("PHASE", BindingFlags.NonPublic), "DIALOG");
		typeof(MenuStateBase).GetField("m_Phase", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, (int)dialogPhase);
		typeof(MenuStateCreateAccount).GetMethod("UpdateProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, null);

		// OK on the dialog.
		CanvasDialog shown = screen.GetComponentInChildren<CanvasDialog>();
		((System.Action)typeof(CanvasDialog).GetField("m_OnPointerClick", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shown))();

		// As MenuStateTitle's Start reads the saved login.
		string key = (string)typeof(MenuStateTitle).GetField("ID_PASS_ENCRYPT_KEY", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		string iv = (string)typeof(MenuStateTitle).GetField("ID_PASS_ENCRYPT_IV", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Assert.Equal("player01,pass1234", StringEncrypter.DecryptString(PlayerPrefs.GetString("SAVE_ENCRYPT_ID_PASS", string.Empty), key, iv, false));
	}

	// A request answers on the frame loop, never inside its constructor, with the reply parsed.
	[Fact]
	public void RequestCallsBackOnTheFrameLoopWithTheParsedReply()
	{
		StandInLoop.Reset();
		var responses = new List<ResponseData>();
		ConnectBase answered = null;
		ConnectBase.SetHideConnectingOnce();

		var connect = new ConnectGetDeckData((c, response) => { answered = c; responses.Add(response); });
		Assert.Empty(responses);

		StandInLoop.Frames(3);

		ResponseData reply = Assert.Single(responses);
		Assert.Same(connect, answered);
		Assert.True(reply.result);
		Assert.Null(reply.dataJson);
		Assert.False(ConnectBase.IsFaildedSave());
	}

	// A scan bonus reply granting two copies of a card and a matching message: both reach the
	// rewards handed out.
	[Fact]
	public void ScanBonusRewardHandsOutItsCardCopiesAndMatchingMessage()
	{
		StandInLoop.Reset();
		CardScanBonusDataManager.ParseJson(LitJson.JsonMapper.ToObject(
			"[{\"stamp_count\":\"3\",\"card_id\":\"101\",\"card_quantity\":2,\"matching_message_id\":\"5\"}]"));

		List<Reward> given = Reward.RewardDistribution(new List<Reward>(CardScanBonusDataManager.Get()));

		Assert.Contains(given, r => r.card_id == "101" && r.card_quantity == 2);
		Assert.Contains(given, r => r.matching_message_id == "5");
	}

	// Every reply parsed fills the login history to 30 entries, no more: after 30 days and one
	// more reply, the next day drops the oldest and comes last.
	[Fact]
	public void LoginHistoryKeepsThirtyDaysAcrossReplies()
	{
		StandInLoop.Reset();
		UserStatusManager.login = new List<UserStatusManager.LoginInfo>();
		LitJson.JsonData reply = LitJson.JsonMapper.ToObject("{\"money\":\"100\"}");
		try
		{
			Assert.True(UserStatusManager.ParseJson(reply));
			System.DateTime day = new System.DateTime(2024, 1, 1);
			for (int i = 0; i < 30; i++)
			{
				UserStatusManager.SetLogin(day.AddDays(i));
			}
			Assert.True(UserStatusManager.ParseJson(reply));
			UserStatusManager.SetLogin(day.AddDays(30));

			Assert.Equal(30, UserStatusManager.login.Count);
			Assert.Equal(2, UserStatusManager.login[0].day);
			Assert.Equal(31, UserStatusManager.login[29].day);
		}
		finally
		{
			UserStatusManager.DataDelete();
		}
	}
}
