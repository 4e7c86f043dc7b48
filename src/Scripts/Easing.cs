/*
 * Easing curves that turn elapsed time into progress, then progress into a float, vector or
 * rotation between two values.
 */
using UnityEngine;

public static class Easing
{
	public enum EaseType
	{
		Out,
		EaseOutCubic,
		QuartInOut
	}

	/// <summary>
	/// How far along an ease is, from 0 to 1, time into duration.
	/// </summary>
	private static float Progress(EaseType type, float time, float duration)
	{
		// Time is clamped to 0..1 of the duration, and a zero or negative duration jumps straight
		// to the end.
		float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
		switch (type)
		{
			// At t = 0.5, Out gives 0.75 and EaseOutCubic 0.875.
			case EaseType.Out: return 1f - (1f - t) * (1f - t);
			case EaseType.EaseOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
			// QuartInOut: t = 0.25 gives 8 × 0.25⁴ = 0.03125, and t = 0.5 gives 0.5.
			default: return t < 0.5f ? 8f * Mathf.Pow(t, 4f) : 1f - 8f * Mathf.Pow(1f - t, 4f);
		}
	}

	public static float Ease(EaseType type, float progress)
	{
		return Progress(type, progress, 1f);
	}

	public static float Ease(EaseType type, float time, float duration, float from, float to)
	{
		return from + (to - from) * Progress(type, time, duration);
	}

	public static Vector3 Ease(EaseType type, float time, float duration, Vector3 from, Vector3 to)
	{
		return from + (to - from) * Progress(type, time, duration);
	}

	public static Quaternion Ease(EaseType type, float time, float duration, Quaternion from, Quaternion to)
	{
		return Quaternion.Slerp(from, to, Progress(type, time, duration));
	}
}
