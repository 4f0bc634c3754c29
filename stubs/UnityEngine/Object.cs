// Stand-in for the Unity engine: the base of every engine object, its null semantics, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Makes a destroyed object equal null and test false, hands Destroy to StandInLoop, and has
	/// Instantiate copy a whole GameObject hierarchy, point references inside it at the copies,
	/// then apply position, rotation and parent before the clone's behaviours are activated.
	/// </summary>
	public class Object
	{
		static int nextInstanceId;

		int instanceId = ++nextInstanceId;
		string objectName = "";
		internal bool destroyed;

		public string name
		{
			get { return this is Component c && (object)c.gameObject != null ? c.gameObject.name : objectName; }
			set { if (this is Component c && (object)c.gameObject != null) c.gameObject.name = value; else objectName = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			if (other is Object o) return this == o;
			return other == null && destroyed;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		// Destroy takes effect at the end of the current frame, as Unity does.
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			StandInLoop.ScheduleDestroy(obj, t);
		}

		internal static void DestroyNow(Object obj)
		{
			if (IsNull(obj)) return;
			if (obj is GameObject go) go.DestroyHierarchy();
			else if (obj is Component c) c.DestroyComponent();
			else obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component c) go = c.gameObject;
			if (IsNull(go)) return;
			go.transform.root.gameObject.keptOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
		{
			return (T)CloneObject(original, parent, instantiateInWorldSpace, null, null);
		}

		public static Object Instantiate(Object original)
		{
			return CloneObject(original, null, true, null, null);
		}

		static Object CloneObject(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component comp) source = comp.gameObject;
			if ((object)source == null)
			{
				// MemberwiseClone copies every field, private unserialized ones included, and
				// shares reference-type values with the original; Unity's Instantiate copies only
				// serialized fields, each into its own copy.
				Object copy = (Object)original.MemberwiseClone();
				copy.instanceId = ++nextInstanceId;
				copy.objectName = original.objectName + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = source.CloneHierarchy(map);
			clone.name = source.name + "(Clone)";
			foreach (var pair in map) if (pair.Value is Component c) RemapReferences(c, map);
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			if ((object)parent != null) clone.transform.SetParent(parent, worldPositionStays);
			clone.ActivateClone();
			if (original is Component) return map[original];
			return clone;
		}

		// Fields of a clone that point into the original hierarchy are pointed at the clone's counterparts, as Unity does.
		static void RemapReferences(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				if (t.Assembly == typeof(Object).Assembly) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Object).IsAssignableFrom(f.FieldType))
					{
						var v = f.GetValue(c) as Object;
						if ((object)v != null && map.TryGetValue(v, out Object to)) f.SetValue(c, to);
					}
					else if (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
					{
						var arr = f.GetValue(c) as Array;
						if (arr == null) continue;
						var copy = (Array)arr.Clone();
						for (int i = 0; i < copy.Length; i++)
							if (copy.GetValue(i) is Object v && map.TryGetValue(v, out Object to)) copy.SetValue(to, i);
						f.SetValue(c, copy);
					}
					else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
					{
						var list = f.GetValue(c) as IList;
						if (list == null) continue;
						var copy = (IList)Activator.CreateInstance(f.FieldType);
						foreach (object o in list) copy.Add(o is Object v && map.TryGetValue(v, out Object to) ? to : o);
						f.SetValue(c, copy);
					}
				}
			}
		}

		internal Object CloneShallow()
		{
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = ++nextInstanceId;
			return copy;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in StandInLoop.FindAll(type, false)) return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (Object o in StandInLoop.FindAll(typeof(T), false)) list.Add((T)o);
			return list.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>(StandInLoop.FindAll(type, false)); var array = (Object[])Array.CreateInstance(type, found.Count); found.CopyTo(array); return array;	// typed as Unity's, so "as Camera[]" works
		}
	}
}
