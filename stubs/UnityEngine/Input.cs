// Stand-in for the Unity engine: input; there is no input device, so no touch, key or button is ever down.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static int touchCount => 0;
		public static Vector3 mousePosition => Vector3.zero;

		public static Touch GetTouch(int index)
		{
			throw new System.ArgumentException("Index out of bounds.");
		}

		public static bool GetMouseButton(int button) => false;
		public static bool GetMouseButtonDown(int button) => false;
		public static bool GetMouseButtonUp(int button) => false;
		public static bool GetKeyDown(KeyCode key) => false;
	}

	public enum TouchScreenKeyboardType
	{
		Default
	}

	// No on-screen keyboard: none is ever visible.
	public class TouchScreenKeyboard
	{
		public static bool visible => false;
		public string text { get; set; }
	}
}
