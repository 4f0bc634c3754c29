// Stand-in for the LeanTween plug-in: the easing curves that src/ names, and their math.
using System;
using UnityEngine;

public enum LeanTweenType
{
	linear,
	easeInQuad,
	easeOutQuad,
	easeInCubic,
	easeOutCubic,
	easeInQuart,
	easeOutQuart,
	easeOutSine,
	easeInExpo,
	easeOutExpo,
	easeInOutExpo,
	easeOutCirc,
	easeInBack,
	easeOutBack,
	easeOutBounce,
	easeOutElastic,
	easeInOutElastic,
}

// Maps a time fraction t (0..1) to the eased progress (0 at t 0, 1 at t 1; back and elastic
// curves overshoot in between).
static class LeanTweenEase
{
	const float BACK = 1.70158f;

	public static float Apply(LeanTweenType type, float t)
	{
		switch (type) {
		case LeanTweenType.easeInQuad:		return t * t;
		case LeanTweenType.easeOutQuad:		return 1f - (1f - t) * (1f - t);
		case LeanTweenType.easeInCubic:		return t * t * t;
		case LeanTweenType.easeOutCubic:	return 1f - Pow(1f - t, 3);
		case LeanTweenType.easeInQuart:		return t * t * t * t;
		case LeanTweenType.easeOutQuart:	return 1f - Pow(1f - t, 4);
		case LeanTweenType.easeOutSine:		return (float)Math.Sin(t * Math.PI * 0.5);
		case LeanTweenType.easeInExpo:		return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
		case LeanTweenType.easeOutExpo:		return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
		case LeanTweenType.easeInOutExpo:
			if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
			return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) * 0.5f : (2f - (float)Math.Pow(2, -20 * t + 10)) * 0.5f;
		case LeanTweenType.easeOutCirc:		return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
		case LeanTweenType.easeInBack:		return t * t * ((BACK + 1f) * t - BACK);
		case LeanTweenType.easeOutBack:		{ float u = t - 1f; return u * u * ((BACK + 1f) * u + BACK) + 1f; }
		case LeanTweenType.easeOutBounce:	return Bounce(t);
		case LeanTweenType.easeOutElastic:
			if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
			return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
		case LeanTweenType.easeInOutElastic:
			if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
			{
				double c = 2 * Math.PI / 4.5;
				return t < 0.5f
					? (float)(-(Math.Pow(2, 20 * t - 10) * Math.Sin((20 * t - 11.125) * c)) / 2)
					: (float)(Math.Pow(2, -20 * t + 10) * Math.Sin((20 * t - 11.125) * c) / 2 + 1);
			}
		default:							return t;
		}
	}

	static float Pow(float v, int n)
	{
		float r = 1f;
		for (int i = 0; i < n; i++) r *= v;
		return r;
	}

	static float Bounce(float t)
	{
		const float n = 7.5625f, d = 2.75f;
		if (t < 1f / d) return n * t * t;
		if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
		if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}
}
