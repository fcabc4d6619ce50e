using UnityEngine;

public static class KJMath {

	public static void Cap(ref int value, int min, int max) {
		if(value < min) {
			value = min;
		} else if(value > max) {
			value = max;
		}
	}

	public static void Cap(ref float value, float min, float max) {
		if(value < min) {
			value = min;
		} else if(value > max) {
			value = max;
		}
	}

	/// <summary>
	/// Moves value toward target by factor of the difference; snaps exactly to target once within threshold.
	/// </summary>
	public static void ConvergeToTarget(ref float value, float target, float factor, float threshold = 0.001f) {
		value += (target - value) * factor;
		if(Mathf.Abs(target - value) <= threshold) {
			value = target;
		}
	}

	public static void SetX(Component component, float value) {
		Vector3 position = component.transform.localPosition;
		position.x = value;
		component.transform.localPosition = position;
	}

	public static void SetY(Component component, float value) {
		Vector3 position = component.transform.localPosition;
		position.y = value;
		component.transform.localPosition = position;
	}

	public static void SetZ(Component component, float value) {
		Vector3 position = component.transform.localPosition;
		position.z = value;
		component.transform.localPosition = position;
	}

	/// <summary>
	/// Angle in radians from one position to another, with x = sin(angle) and y = cos(angle) (as KJParticle.SetSpeed).
	/// </summary>
	public static float DirectionFromPosition(Vector3 from, Vector3 to) {
		return Mathf.Atan2(to.x - from.x, to.y - from.y);
	}
}
