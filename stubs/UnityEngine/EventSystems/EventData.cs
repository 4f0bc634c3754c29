// Stand-in for the Unity engine: the data that an event carries to its handlers (no input device fills it; callers and tests do).
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public int pointerId { get; set; } = -1;

		public Vector2 position { get; set; }

		public InputButton button { get; set; }
	}
}
