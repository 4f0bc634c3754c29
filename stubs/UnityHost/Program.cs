// Stand-in for the Unity player: builds the first scene's root object, runs the Unity stand-in's frame loop for the
// number of frames given on the command line, and builds the root object of each scene the game loads.
using System;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		int frames = 600;
		if (args.Length > 0 && !int.TryParse(args[0], out frames))
		{
			Console.Error.WriteLine("usage: UnityHost [frames]");
			return 2;
		}
		StandInLoop.SceneLoader = BuildScene;
		Console.WriteLine("[host] scene OBBStartScene");
		new GameObject("OBBStartScene").AddComponent<OBBStartScene>();
		StandInLoop.Frames(frames);
		Console.WriteLine("[host] ran " + frames + " frames, scene " + Application.loadedLevelName);
		return 0;
	}

	// Each scene of the game is a root object holding its scene component.
	static void BuildScene(string scene)
	{
		Console.WriteLine("[host] scene " + scene);
		switch (scene)
		{
			case "StartUpScene":
				new GameObject(scene).AddComponent<StartUpScene>();
				break;
			case "MenuScene":
				new GameObject(scene).AddComponent<MenuSceneMain>();
				break;
			case "BattleScene":
				new GameObject(scene).AddComponent<Battle.BattleScene>();
				break;
			default:
				Console.WriteLine("[host] no root object for scene " + scene);
				break;
		}
	}
}
