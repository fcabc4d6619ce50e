/*
 * Builds ease functions from EaseType. Each returned delegate clamps value to start at 0 or less
 * and to end at 1 or more, and between those it blends start to end by a curve on t.
 */
using UnityEngine;

public static class KJEase {

	private const float BackOvershoot = 1.70158f;
	private const float ElasticPeriod = 0.3f;

	private delegate float Curve(float t);

	/// <summary>
	/// The ease function for a type: maps (start, end, value 0..1) to start + (end - start) * curve(value),
	/// exactly start at 0 and end at 1.
	/// </summary>
	public static KJ.EaseDelegate FunctionFor(KJ.EaseType easeType) {
		switch(easeType) {
		case KJ.EaseType.In:
			return Ease(In);
		case KJ.EaseType.Out:
			return Ease(Out);
		case KJ.EaseType.InOut:
			return Ease(InOut);
		case KJ.EaseType.BackIn:
			return Ease(BackIn);
		case KJ.EaseType.BackOut:
			return Ease(BackOut);
		case KJ.EaseType.BounceOut:
			return Ease(BounceOut);
		case KJ.EaseType.ElasticIn:
			return Ease(ElasticIn);
		default:
			return Ease(Linear);
		}
	}

	private static KJ.EaseDelegate Ease(Curve curve) {
		return delegate(float start, float end, float value) {
			// The clamps make every curve hit its ends exactly, even Back and Elastic, whose own
			// formulas pass outside 0..1.
			if(value <= 0f) {
				return start;
			}
			if(value >= 1f) {
				return end;
			}
			return start + (end - start) * curve(value);
		};
	}

	#region Curves

	private static float Linear(float t) {
		return t;
	}

	private static float In(float t) {
		return t * t;
	}

	private static float Out(float t) {
		// For example, at t = 0.5 the Out curve gives 0.5 × 1.5 = 0.75.
		return t * (2f - t);
	}

	private static float InOut(float t) {
		if(t < 0.5f) {
			return 2f * t * t;
		}
		// The two halves meet at t = 0.5, where both give 0.5.
		return -1f + (4f - 2f * t) * t;
	}

	private static float BackIn(float t) {
		// BackIn dips below zero early on: at t = 0.2 it gives about -0.046 before rising to 1.
		return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
	}

	private static float BackOut(float t) {
		t -= 1f;
		return t * t * ((BackOvershoot + 1f) * t + BackOvershoot) + 1f;
	}

	private static float BounceOut(float t) {
		// BounceOut is four parabolas of the same width factor. The first reaches 1 at t = 1/2.75,
		// and each later one rebounds to a lower peak: 0.75, 0.9375 and then 0.984375 below 1.
		if(t < 1f / 2.75f) {
			return 7.5625f * t * t;
		} else if(t < 2f / 2.75f) {
			t -= 1.5f / 2.75f;
			return 7.5625f * t * t + 0.75f;
		} else if(t < 2.5f / 2.75f) {
			t -= 2.25f / 2.75f;
			return 7.5625f * t * t + 0.9375f;
		} else {
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}

	private static float ElasticIn(float t) {
		t -= 1f;
		// At t = 1 the shifted t is 0, so this gives -1 × sin(-π/2) = 1; earlier values swing with
		// a shrinking factor of 2^(10(t−1)).
		return -Mathf.Pow(2f, 10f * t) * Mathf.Sin((t - ElasticPeriod / 4f) * (2f * Mathf.PI) / ElasticPeriod);
	}

	#endregion
}
