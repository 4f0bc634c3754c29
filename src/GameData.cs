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
		FriendNameManager.Load();
	}
}
