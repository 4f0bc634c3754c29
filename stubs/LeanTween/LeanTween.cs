// Stand-in for the LeanTween plug-in: the static tween calls of src/. Each call starts an LTDescr
// that moves its value toward the target over its time; a hidden behaviour runs them each frame of
// the Unity stand-in's loop and drops them when done or when their object is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
	const int DEFAULT_CAPACITY = 400;

	static int s_Capacity = DEFAULT_CAPACITY;
	static readonly List<LTDescr> s_Tweens = new List<LTDescr>();
	static LeanTweenRunner s_Runner;

	public static void init(int maxSimultaneousTweens)
	{
		// Unlike LeanTween, where init takes effect only before the pool has been built by the
		// first tween or init call, this stub resets the capacity on every call. A later, smaller
		// value therefore makes Push refuse new tweens once that many are running.
		s_Capacity = maxSimultaneousTweens;
		EnsureRunner();
	}

	public static void cancel(GameObject gameObject)
	{
		cancel(gameObject, false);
	}

	public static void cancel(GameObject gameObject, bool callOnComplete)
	{
		foreach (LTDescr d in s_Tweens.ToArray()) {
			if (!d.done && (object)d.target == (object)gameObject) {
				s_Tweens.Remove(d);
				if (callOnComplete) {
					d.Complete();
				}
				d.done = true;
			}
		}
	}

	public static bool isTweening(GameObject gameObject)
	{
		foreach (LTDescr d in s_Tweens) {
			if (!d.done && (object)d.target == (object)gameObject) {
				return true;
			}
		}
		return false;
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		LTDescr d = Push(gameObject, time);
		d.report = p => from + (to - from) * p;
		return d;
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
	}

	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
	{
		return Push(gameObject, 0f).setDelay(delayTime).setOnComplete(callback);
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Vector(gameObject, time, () => t.position, v => t.position = v, to);
	}

	public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
	{
		return Vector(rectTrans.gameObject, time, () => rectTrans.anchoredPosition3D, v => rectTrans.anchoredPosition3D = v, to);
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Vector(gameObject, time, () => t.localPosition, v => t.localPosition = v, to);
	}

	public static LTDescr moveX(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Float(gameObject, time, () => t.position.x, x => { Vector3 p = t.position; p.x = x; t.position = p; }, to);
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Float(gameObject, time, () => t.localPosition.x, x => { Vector3 p = t.localPosition; p.x = x; t.localPosition = p; }, to);
	}

	// Follows a curve through path[1] .. path[n-2]; path[0] and path[n-1] only shape its ends.
	public static LTDescr moveSpline(GameObject gameObject, Vector3[] path, float time)
	{
		Transform t = gameObject.transform;
		LTDescr d = Push(gameObject, time);
		Vector3[] pts = (Vector3[])path.Clone();
		d.apply = p => {
			Vector3 pos = CatmullRom(pts, p);
			if (d.orientToPath) {
				t.LookAt(pos);
			}
			t.position = pos;
		};
		return d;
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Vector(gameObject, time, () => t.localScale, v => t.localScale = v, to);
	}

	public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
	{
		return scale(rectTrans.gameObject, to, time);
	}

	public static LTDescr scaleX(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Float(gameObject, time, () => t.localScale.x, x => { Vector3 s = t.localScale; s.x = x; t.localScale = s; }, to);
	}

	public static LTDescr rotate(RectTransform rectTrans, float to, float time)
	{
		Transform t = rectTrans;
		return Float(rectTrans.gameObject, time, () => t.localEulerAngles.z, z => { Vector3 e = t.localEulerAngles; e.z = z; t.localEulerAngles = e; }, to);
	}

	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Vector(gameObject, time, () => t.localEulerAngles, v => t.localEulerAngles = v, to);
	}

	// Turns the object by add degrees about its own axis.
	public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
	{
		Transform t = gameObject.transform;
		Quaternion from = Quaternion.identity;
		LTDescr d = Push(gameObject, time);
		d.begin = () => from = t.localRotation;
		d.apply = p => t.localRotation = from * Quaternion.AngleAxis(add * p, axis);
		return d;
	}

	public static LTDescr color(GameObject gameObject, Color to, float time)
	{
		return Tint(gameObject, time, to, false);
	}

	public static LTDescr color(RectTransform rectTrans, Color to, float time)
	{
		return Tint(rectTrans.gameObject, time, to, false);
	}

	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		return Tint(gameObject, time, new Color(0f, 0f, 0f, to), true);
	}

	public static LTDescr alpha(RectTransform rectTrans, float to, float time)
	{
		return Tint(rectTrans.gameObject, time, new Color(0f, 0f, 0f, to), true);
	}

	internal static void Remove(LTDescr d)
	{
		s_Tweens.Remove(d);
		d.done = true;
	}

	// Runs every live tween one frame on; called by the hidden runner's Update.
	internal static void Update(float dt)
	{
		foreach (LTDescr d in s_Tweens.ToArray()) {
			if (d.done) {
				continue;
			}
			if (d.target == null) {
				// The tweened object was destroyed: the tween ends without its callback.
				d.done = true;
				s_Tweens.Remove(d);
				continue;
			}
			try {
				if (d.Step(dt)) {
					s_Tweens.Remove(d);
					d.Complete();
				}
			} catch (Exception e) {
				// A callback that throws is reported, and the other tweens go on.
				Debug.LogException(e);
			}
		}
	}

	static LTDescr Push(GameObject gameObject, float time)
	{
		EnsureRunner();
		LTDescr d = new LTDescr();
		d.target = gameObject;
		d.time = time;
		if (s_Tweens.Count >= s_Capacity) {
			// As the plug-in does when its pool is full: the tween is refused (it never runs).
			Debug.LogError("LeanTween - You have run out of available spaces for tweening (" + s_Capacity + "). Raise the number passed to LeanTween.init.");
			d.done = true;
			return d;
		}
		s_Tweens.Add(d);
		return d;
	}

	static void EnsureRunner()
	{
		if (s_Runner == null) {
			// Objects were dropped (a reset of the loop): their tweens went with them.
			s_Tweens.Clear();
			GameObject go = new GameObject("~LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(go);
			s_Runner = go.AddComponent<LeanTweenRunner>();
		}
	}

	static LTDescr Float(GameObject gameObject, float time, Func<float> get, Action<float> set, float to)
	{
		float from = 0f;
		LTDescr d = Push(gameObject, time);
		d.begin = () => from = get();
		d.apply = p => set(from + (to - from) * p);
		return d;
	}

	static LTDescr Vector(GameObject gameObject, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to)
	{
		Vector3 from = Vector3.zero;
		LTDescr d = Push(gameObject, time);
		d.begin = () => from = get();
		d.apply = p => set(from + (to - from) * p);
		return d;
	}

	// Tweens the colour (or only the alpha) of the object's UI graphic, sprite or material.
	static LTDescr Tint(GameObject gameObject, float time, Color to, bool alphaOnly)
	{
		Graphic graphic = gameObject.GetComponent<Graphic>();
		SpriteRenderer sprite = graphic == null ? gameObject.GetComponent<SpriteRenderer>() : null;
		Renderer renderer = graphic == null && sprite == null ? gameObject.GetComponent<Renderer>() : null;
		Func<Color> get = () => {
			if (graphic != null) return graphic.color;
			if (sprite != null) return sprite.color;
			if (renderer != null) return renderer.material.color;
			return UnityEngine.Color.white;
		};
		Action<Color> set = c => {
			if (graphic != null) graphic.color = c;
			else if (sprite != null) sprite.color = c;
			else if (renderer != null) renderer.material.color = c;
		};
		Color from = UnityEngine.Color.white;
		LTDescr d = Push(gameObject, time);
		d.begin = () => from = get();
		d.apply = p => {
			Color c = alphaOnly ? from : from + (to - from) * p;
			c.a = from.a + (to.a - from.a) * p;
			set(c);
		};
		return d;
	}

	static Vector3 CatmullRom(Vector3[] pts, float ratio)
	{
		int sections = pts.Length - 3;
		if (sections < 1) {
			return pts[pts.Length - 1];
		}
		float u = Mathf.Clamp01(ratio) * sections;
		int i = Mathf.Clamp((int)u, 0, sections - 1);
		u -= i;
		Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], e = pts[i + 3];
		return 0.5f * ((2f * b) + (c - a) * u + (2f * a - 5f * b + 4f * c - e) * (u * u) + (3f * b - a - 3f * c + e) * (u * u * u));
	}
}

// Hidden behaviour that drives the tweens from the frame loop.
class LeanTweenRunner : MonoBehaviour
{
	void Update()
	{
		LeanTween.Update(Time.deltaTime);
	}
}
