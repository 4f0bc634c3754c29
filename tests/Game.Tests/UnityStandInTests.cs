using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The Unity stand-in keeps its objects and frame loop in static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The Unity stand-in's frame loop, seen through the game's own first scene.
public class UnityStandInTests
{
	[Fact]
	public void ObbStartSceneHandsStartUpSceneToTheHostAndIsDropped()
	{
		StandInLoop.Reset();
		var loaded = new List<string>();
		StandInLoop.SceneLoader = loaded.Add;
		var root = new GameObject("OBBStartScene");
		root.AddComponent<OBBStartScene>();

		StandInLoop.Frame();

		Assert.Equal(new[] { "StartUpScene" }, loaded);
		Assert.True(root == null);
	}

	[Fact]
	public void MatchingScreenDelayedCallWaitsItsSecondsOnTheFrameLoop()
	{
		StandInLoop.Reset();
		var matching = new GameObject("MenuStateBattleMatching").AddComponent<MenuStateBattleMatching>();
		float calledAt = -1f;
		matching.SetDelayTimeFunc(0.5f, () => calledAt = Time.time);

		StandInLoop.Frames(20);
		Assert.Equal(-1f, calledAt);

		StandInLoop.Frames(20);
		Assert.InRange(calledAt, 0.5f, 0.55f);
	}
}
