/*
 * Stores a float range; each read of Value draws a new random number within it.
 */
using UnityEngine;

public class KJRangedProperty {

	private float min;
	private float max;

	/// <summary>
	/// A random value in [min, max].
	/// </summary>
	public float Value {
		get { return Random.Range(min, max); }
	}

	public void SetValueMinMax(float value) {
		// Equal ends make Value always return this value.
		SetValueMinMax(value, value);
	}

	public void SetValueMinMax(float min, float max) {
		this.min = min;
		this.max = max;
	}

	public void CopyDataFrom(KJRangedProperty other) {
		min = other.min;
		max = other.max;
	}
}
