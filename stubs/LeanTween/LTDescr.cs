// Stand-in for the LeanTween plug-in: LTDescr, one running tween and the settings its callers chain
// onto it (ease, delay, ping-pong loop, update and completion callbacks).
using System;
using UnityEngine;

public class LTDescr
{
	internal GameObject target;
	internal float time;
	internal float delay;
	internal float passed;
	internal bool started;
	internal bool done;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal int pingPongLoops;			// round trips left; -1 repeats for ever; 0 plays once
	internal bool reversed;
	internal bool orientToPath;

	// Reads the start value when the tween begins (after its delay).
	internal Action begin;
	// Writes the value for an eased progress (0 at the start, 1 at the target).
	internal Action<float> apply;
	// The value reported to the update callbacks for an eased progress.
	internal Func<float, float> report;

	Action<float> onUpdate;
	Action<float, object> onUpdateWithParam;
	object onUpdateParam;
	Action onComplete;
	Action<object> onCompleteWithParam;
	object onCompleteParam;

	public LTDescr setEase(LeanTweenType easeType)
	{
		ease = easeType;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		this.delay = delay;
		return this;
	}

	public LTDescr setLoopPingPong(int loops)
	{
		pingPongLoops = loops <= 0 ? -1 : loops;
		return this;
	}

	public LTDescr setOrientToPath(bool doesOrient)
	{
		orientToPath = doesOrient;
		return this;
	}

	public LTDescr setOnUpdate(Action<float> onUpdate)
	{
		this.onUpdate = onUpdate;
		return this;
	}

	public LTDescr setOnUpdate(Action<float, object> onUpdate, object onUpdateParam = null)
	{
		onUpdateWithParam = onUpdate;
		this.onUpdateParam = onUpdateParam;
		return this;
	}

	public LTDescr setOnUpdateParam(object onUpdateParam)
	{
		this.onUpdateParam = onUpdateParam;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	// setOnComplete(Action<object>) is an extension (LTDescrCallbacks), so that a parameterless
	// anonymous method (delegate { ... }) goes to setOnComplete(Action) without ambiguity.
	internal LTDescr SetOnCompleteWithParam(Action<object> onComplete)
	{
		onCompleteWithParam = onComplete;
		return this;
	}

	public LTDescr setOnCompleteParam(object onCompleteParam)
	{
		this.onCompleteParam = onCompleteParam;
		return this;
	}

	// Stops the tween where it is, without its completion callback.
	public void cancel()
	{
		LeanTween.Remove(this);
	}

	// Advances the tween by dt seconds; returns true once it has finished.
	internal bool Step(float dt)
	{
		if (delay > 0f) {
			delay -= dt;
			if (delay > 0f) {
				return false;
			}
			dt = -delay;
			delay = 0f;
		}
		if (!started) {
			started = true;
			if (begin != null) begin();
		}
		passed += dt;
		float ratio = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
		float progress = LeanTweenEase.Apply(ease, reversed ? 1f - ratio : ratio);
		if (apply != null) apply(progress);
		float value = report != null ? report(progress) : progress;
		if (onUpdate != null) onUpdate(value);
		if (onUpdateWithParam != null) onUpdateWithParam(value, onUpdateParam);
		if (ratio < 1f) {
			return false;
		}
		if (pingPongLoops != 0) {
			// One leg is over: turn round; a finished return leg ends one round trip.
			passed = 0f;
			if (reversed && pingPongLoops > 0) {
				pingPongLoops--;
			}
			reversed = !reversed;
			if (pingPongLoops != 0 || reversed) {
				return false;
			}
		}
		return true;
	}

	internal void Complete()
	{
		done = true;
		if (onComplete != null) onComplete();
		if (onCompleteWithParam != null) onCompleteWithParam(onCompleteParam);
	}
}

public static class LTDescrCallbacks
{
	// The callback gets the object set by setOnCompleteParam.
	public static LTDescr setOnComplete(this LTDescr descr, Action<object> onComplete)
	{
		return descr.SetOnCompleteWithParam(onComplete);
	}
}
