// Stand-in for the Unity engine: the player's frame loop, which the host (stubs/UnityHost) and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class StandInLoop
	{
		const BindingFlags MessageFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		static string pendingScene;

		class PendingInvoke
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Due;
		}

		// Called with the scene's name when the game loads a scene, after the objects not kept are dropped.
		public static Action<string> SceneLoader;

		internal static string LoadedScene = "";

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++) Frame();
		}

		/// <summary>
		/// Each frame here sends only Start, Update and LateUpdate. Unity's loop also sends
		/// FixedUpdate, OnGUI and other per-frame messages, which no behaviour ever receives in
		/// this stub.
		/// </summary>
		public static void Frame()
		{
			Time.Advance();
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started || !mb.isActiveAndEnabled) continue;
				mb.started = true;
				if (Call(mb, "Start", null, false) is IEnumerator routine) StartCoroutine(mb, routine);
			}
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "Update", null, false);
			RunInvokes();
			StepCoroutines();
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "LateUpdate", null, false);
			RunDestroys();
			if (pendingScene != null)
			{
				string scene = pendingScene;
				pendingScene = null;
				LoadScene(scene);
			}
		}

		// Drops every object and resets time, PlayerPrefs and the scene hook.
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			pendingScene = null;
			SceneLoader = null;
			LoadedScene = "";
			Time.ResetClock();
			PlayerPrefs.DeleteAll();
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static void Unregister(GameObject go)
		{
			objects.Remove(go);
		}

		internal static List<GameObject> AllObjects()
		{
			return new List<GameObject>(objects);
		}

		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			foreach (GameObject go in AllObjects())
			{
				if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour mb) list.Add(mb);
			return list;
		}

		// Finds a message method of the behaviour (public or not, on its class or a base class). With an argument, the
		// one-parameter form; without, the parameterless form, or for SendMessage and the like the one-parameter form.
		static MethodInfo FindMethod(Type type, string name, bool withArg, bool anyForm)
		{
			string key = type.FullName + ":" + name + ":" + withArg + anyForm;
			if (methodCache.TryGetValue(key, out MethodInfo cached)) return cached;
			MethodInfo found = null, other = null;
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(MessageFlags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == (withArg ? 1 : 0)) { found = m; break; }
					if (n <= 1 && other == null) other = m;
				}
			}
			if (found == null && anyForm) found = other;
			methodCache[key] = found;
			return found;
		}

		// Calls a message on the behaviour; an exception from the game's code is printed and the loop goes on.
		internal static object Call(MonoBehaviour mb, string name, object arg, bool mustExist)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, arg != null, mustExist);
			if (m == null)
			{
				if (mustExist) Debug.LogError("Method '" + name + "' not found on " + mb.GetType().Name);
				return null;
			}
			try
			{
				return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static bool SendTo(MonoBehaviour mb, string name, object arg)
		{
			if (FindMethod(mb.GetType(), name, arg != null, true) == null) return false;
			Call(mb, name, arg, true);
			return true;
		}

		internal static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake", null, false);
			}
			if (mb.enabled && !mb.onEnableCalled && mb.isActiveAndEnabled)
			{
				mb.onEnableCalled = true;
				Call(mb, "OnEnable", null, false);
			}
		}

		internal static void EnableBehaviour(MonoBehaviour mb)
		{
			AwakeAndEnable(mb);
		}

		internal static void DisableBehaviour(MonoBehaviour mb)
		{
			if (!mb.onEnableCalled) return;
			mb.onEnableCalled = false;
			Call(mb, "OnDisable", null, false);
		}

		// The object (and its children that were active) just became active: Awake and OnEnable.
		internal static void Activated(GameObject go)
		{
			if (!go.activeSelf || go.destroyed) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) AwakeAndEnable(mb);
			foreach (Transform child in go.transform.ChildList.ToArray()) Activated(child.gameObject);
		}

		// The object (and its children) just became inactive: OnDisable, and their coroutines stop.
		internal static void Deactivated(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb)) continue;
				StopCoroutines(mb, co => true);
				DisableBehaviour(mb);
			}
			foreach (Transform child in go.transform.ChildList.ToArray()) Deactivated(child.gameObject);
		}

		internal static void DestroyBehaviour(MonoBehaviour mb)
		{
			if (mb.destroyed) return;
			DisableBehaviour(mb);
			StopCoroutines(mb, co => true);
			CancelInvokes(mb);
			if (mb.awoken) Call(mb, "OnDestroy", null, false);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			foreach (var pair in destroyQueue.ToArray())
			{
				if (pair.Value > Time.time) continue;
				destroyQueue.Remove(pair);
				try
				{
					Object.DestroyNow(pair.Key);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy || owner.destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(owner, routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.Owner != (object)owner || !match(co)) continue;
				co.Done = true;
				coroutines.Remove(co);
			}
		}

		static bool Ready(Coroutine co)
		{
			if (co.LastStepFrame == Time.frameCount) return false;
			if (co.Waiting is WaitForSeconds) return Time.time >= co.ResumeAt;
			if (co.Waiting is Coroutine inner) return inner.Done;
			if (co.Waiting is AsyncOperation op) return op.isDone;
			return true;
		}

		static void StepCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.Done) continue;
				if (!Ready(co)) continue;
				Step(co);
			}
		}

		// Runs the coroutine to its next yield and records what it waits for.
		static void Step(Coroutine co)
		{
			co.LastStepFrame = Time.frameCount;
			co.Waiting = null;
			while (!co.Done)
			{
				IEnumerator top = co.Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (!moved)
				{
					co.Stack.Pop();
					if (co.Stack.Count == 0) Finish(co);
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					co.Stack.Push(nested);
					continue;
				}
				if (current is Coroutine inner && inner.Done) continue;
				if (current is WaitForSeconds wait) co.ResumeAt = Time.time + wait.Seconds;
				co.Waiting = current;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.Done = true;
			coroutines.Remove(co);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
		{
			invokes.Add(new PendingInvoke { Owner = owner, Method = method, Due = Time.time + delay });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method = null)
		{
			invokes.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method));
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke i in invokes.ToArray())
			{
				if (i.Due > Time.time || !invokes.Contains(i)) continue;
				if (i.Owner.destroyed)
				{
					invokes.Remove(i);
					continue;
				}
				invokes.Remove(i);
				Call(i.Owner, i.Method, null, true);
			}
		}

		// Application.LoadLevel / SceneManager.LoadScene: the load happens at the end of the current frame.
		internal static void RequestSceneLoad(string scene)
		{
			pendingScene = scene;
		}

		/// <summary>
		/// No scene content is read here. Unity builds the new scene's objects, but this stub only
		/// drops the old root objects that are not kept and creates nothing of its own.
		/// </summary>
		static void LoadScene(string scene)
		{
			foreach (GameObject go in AllObjects())
			{
				if (go.destroyed || (object)go.transform.parent != null || go.keptOnLoad) continue;
				try
				{
					go.DestroyHierarchy();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			LoadedScene = scene;
			if (SceneLoader != null)
			{
				try
				{
					SceneLoader(scene);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
