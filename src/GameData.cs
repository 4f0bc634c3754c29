/// <summary>
/// The player's data kept on the device. Init, run when the menu scene wakes, reads every save
/// file back into its manager, so the menu shows the data saved by the last session until the
/// server's answers replace it. A missing file (first start) leaves that manager's defaults.
/// </summary>
public static class GameData
{
	public static void Init()
	{
		UserStatusManager.Load();
		UserCardDataManager.Load();
		DeckManager.Load();
		MissionDataManager.Load();
		DigitalItemBattleBgManager.Load();
		DigitalItemBattleEffectManager.Load();
		DigitalItemCardSleeveManager.Load();
		DigitalItemDeckSlotManager.Load();
		DigitalItemMatchingMessageManager.Load();
		DigitalItemMenuCharManager.Load();
		FriendNameManager.Load();
		// The draw tables are built from the card master; Init appends, so each starts afresh.
		NormalGachaRaffle.DeleteInstance();
		NormalGachaRaffle.Instance.Init();
		StartGachaRaffle.DeleteInstance();
		StartGachaRaffle.Instance.Init();
	}
}
