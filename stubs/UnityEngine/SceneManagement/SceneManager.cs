// Stand-in for the Unity engine: the namespace UnityEngine.SceneManagement, which src/ imports; nothing in it is called.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
	}
}
