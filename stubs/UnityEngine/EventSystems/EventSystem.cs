// Stand-in for the Unity engine: EventSystem, which keeps the selected object; no input device feeds it pointers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();

		GameObject selected;
		bool selecting;

		public static EventSystem current
		{
			get
			{
				systems.RemoveAll(s => s == null);
				return systems.Count > 0 ? systems[0] : null;
			}
		}

		public GameObject currentSelectedGameObject
		{
			get { return selected; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			systems.Add(this);
		}

		protected override void OnDisable()
		{
			systems.Remove(this);
			base.OnDisable();
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		// The old selection gets OnDeselect and the new one OnSelect, as Unity does.
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (selecting)
			{
				Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
				return;
			}
			selecting = true;
			if (selected != this.selected)
			{
				ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.deselectHandler);
				this.selected = selected;
				ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.selectHandler);
			}
			selecting = false;
		}

		// No input device: no pointer is ever over an object.
		public bool IsPointerOverGameObject(int pointerId)
		{
			return false;
		}
	}
}
