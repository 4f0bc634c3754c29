// Stand-in for the Unity engine: GameObject, the holder of components in a real hierarchy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each GameObject's components in a list with its Transform, which AddComponent replaces
	/// in place when a Transform subtype is asked for; activation changes, new behaviours, clones
	/// and destruction are reported to StandInLoop, whose object list Find and
	/// FindGameObjectWithTag search.
	/// </summary>
	public enum SendMessageOptions
	{
		RequireReceiver
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keptOnLoad;
		bool active = true;
		Transform transformComponent;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, null)
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = false;
			if (components != null) foreach (Type t in components) if (typeof(RectTransform).IsAssignableFrom(t)) rect = true;
			transformComponent = rect ? new RectTransform() : new Transform();
			Attach(transformComponent);
			StandInLoop.Register(this);
			if (components != null) foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		// A clone's constructor: no transform yet, no registration until the copy is complete.
		GameObject(GameObject source)
		{
			name = source.name;
			active = source.active;
			layer = source.layer;
			tag = source.tag;
			isStatic = source.isStatic;
		}

		public Transform transform
		{
			get { return transformComponent; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public int layer { get; set; }

		/// <summary>
		/// Any string is stored here, whereas Unity throws a UnityException when a tag not defined
		/// in its tag list is assigned.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool isStatic { get; set; }

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !active) return false;
				Transform p = transformComponent.parent;
				return (object)p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value || destroyed) return;
			bool wasActive = activeInHierarchy;
			active = value;
			bool nowActive = activeInHierarchy;
			if (wasActive && !nowActive) StandInLoop.Deactivated(this);
			else if (!wasActive && nowActive) StandInLoop.Activated(this);
		}

		internal void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
					if (t != null && t != componentType && (object)GetComponent(t) == null) AddComponent(t);
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType.IsInstanceOfType(transformComponent)) return transformComponent;
				var replacement = (Transform)Activator.CreateInstance(componentType, true);
				replacement.TakeOver(transformComponent);
				components[components.IndexOf(transformComponent)] = replacement;
				replacement.owner = this;
				transformComponent.destroyed = true;
				transformComponent = replacement;
				return replacement;
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			if (c is MonoBehaviour mb && activeInHierarchy) StandInLoop.AwakeAndEnable(mb);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			// A destroyed GameObject gives null here and an empty array from GetComponents,
			// whereas Unity throws MissingReferenceException on such a call.
			if (destroyed) return null;
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in GetComponents(typeof(T))) list.Add((T)(object)c);
			return list.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			var list = new List<Component>();
			if (!destroyed) foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (Component c in CollectInChildren(type, includeInactive, true)) return c;
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			foreach (Component c in CollectInChildren(typeof(T), includeInactive, false)) list.Add((T)(object)c);
			return list.ToArray();
		}

		List<Component> CollectInChildren(Type type, bool includeInactive, bool firstOnly)
		{
			var result = new List<Component>();
			Collect(this, type, includeInactive, firstOnly, result);
			return result;
		}

		static void Collect(GameObject go, Type type, bool includeInactive, bool firstOnly, List<Component> result)
		{
			if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) return;
			foreach (Component c in go.components)
			{
				if (c.destroyed || !type.IsInstanceOfType(c)) continue;
				result.Add(c);
				if (firstOnly) return;
			}
			foreach (Transform child in go.transformComponent.ChildList)
			{
				Collect(child.gameObject, type, includeInactive, firstOnly, result);
				if (firstOnly && result.Count > 0) return;
			}
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && StandInLoop.SendTo(mb, methodName, value)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in StandInLoop.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (name.StartsWith("/") && (object)go.transform.parent != null) continue;
				if (slash < 0)
				{
					if (go.name == path) return go;
				}
				else if (go.name == first)
				{
					Transform t = go.transform.Find(path.Substring(slash + 1));
					if ((object)t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that no active object carries gives null here even if it was never defined,
			// whereas Unity throws for an undefined tag.
			foreach (GameObject go in StandInLoop.AllObjects()) if (go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
			else if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
			return go;
		}

		// Copies this object, its components (a shallow copy each) and its children; map holds original -> copy.
		internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
		{
			var copy = new GameObject(this);
			map[this] = copy;
			foreach (Component c in components)
			{
				if (c.destroyed) continue;
				// MemberwiseClone copies every field, private unserialized ones included, and
				// shares reference-type values such as lists with the original; Unity's
				// Instantiate copies only serialized fields, each into its own copy.
				var cc = (Component)c.CloneShallow();
				cc.owner = copy;
				cc.ResetClone();
				copy.components.Add(cc);
				if (cc is Transform t) copy.transformComponent = t;
				map[c] = cc;
			}
			StandInLoop.Register(copy);
			foreach (Transform child in transformComponent.ChildList)
			{
				if (child.destroyed) continue;
				GameObject childCopy = child.gameObject.CloneHierarchy(map);
				childCopy.transformComponent.AttachTo(copy.transformComponent);
			}
			return copy;
		}

		// After a clone is complete: Awake and OnEnable on its behaviours, as Instantiate does.
		internal void ActivateClone()
		{
			if (activeInHierarchy) StandInLoop.Activated(this);
		}

		internal void DestroyHierarchy()
		{
			if (destroyed) return;
			foreach (Transform child in transformComponent.ChildList.ToArray()) child.gameObject.DestroyHierarchy();
			if (activeInHierarchy) StandInLoop.Deactivated(this);
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb) StandInLoop.DestroyBehaviour(mb);
			transformComponent.Detach();
			foreach (Component c in components) c.destroyed = true;
			destroyed = true;
			StandInLoop.Unregister(this);
		}
	}

	/// <summary>
	/// Cube is 1 here, whereas in Unity's enum Cube is 3, after Capsule and Cylinder, so numeric
	/// casts differ.
	/// </summary>
	public enum PrimitiveType
	{
		Sphere,
		Cube
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message)
		{
		}
	}
}
