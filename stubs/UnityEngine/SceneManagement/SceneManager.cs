// Stand-in for the Unity engine: UnityEngine.SceneManagement; a scene load is handed to the host through StandInLoop.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }

		public bool IsValid()
		{
			return name != null;
		}
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			Application.LoadLevel(sceneName);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Application.LoadLevel(sceneName);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return Application.LoadLevelAsync(sceneName);
		}

		public static Scene GetActiveScene()
		{
			return new Scene { name = Application.loadedLevelName, buildIndex = Application.loadedLevel };
		}
	}
}
