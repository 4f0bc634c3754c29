using System.Collections.Generic;
using UnityEngine;
using Xunit;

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
}
