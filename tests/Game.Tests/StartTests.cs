using Xunit;

// The Unity stand-in keeps its objects and frame loop in static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	[Fact]
	public void GameDefineSortOrdersRiseFromBackgroundToSystem()
	{
		Assert.True(GameDefine.MENU_SORT_ORDER_BG < GameDefine.MENU_SORT_ORDER_UI);
	}
}
