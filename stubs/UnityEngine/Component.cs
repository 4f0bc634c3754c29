// Stand-in for the Unity engine: Component and Behaviour, the parts a GameObject holds.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return (object)owner == null ? null : owner.transform; }
		}

		// A clone starts with none of the original's engine state.
		internal virtual void ResetClone()
		{
			destroyed = false;
		}

		internal virtual void DestroyComponent()
		{
			if (destroyed) return;
			if (this is Transform) throw new InvalidOperationException("Can't destroy Transform component of '" + owner.name + "'.");
			if (this is MonoBehaviour mb) StandInLoop.DestroyBehaviour(mb);
			destroyed = true;
			owner.components.Remove(this);
		}

		public bool CompareTag(string tag)
		{
			// Any string is compared as it is; Unity throws for a tag that is not defined in the
			// project.
			return owner.tag == tag;
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return owner.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return owner.GetComponentInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return owner.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return owner.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour mb && !destroyed && (object)owner != null && owner.activeInHierarchy)
				{
					if (value) StandInLoop.EnableBehaviour(mb);
					else StandInLoop.DisableBehaviour(mb);
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return isEnabled && !destroyed && (object)owner != null && owner.activeInHierarchy; }
		}
	}
}
