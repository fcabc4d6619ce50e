using UnityEngine;

/// <summary>
/// Base of UI components that outline their area with gizmos in the editor.
/// </summary>
public class KJUIGizmo : MonoBehaviour {

	// scale of the canvas this object is drawn in (its scaleFactor), 1 outside a canvas
	protected float ratio = 1f;

	protected void FindRatio() {
		Canvas canvas = GetComponentInParent<Canvas>();
		if(canvas != null) {
			ratio = canvas.scaleFactor;
		} else {
			ratio = 1f;
		}
	}

	protected virtual void OnPreDrawGizmo() {
		FindRatio();
	}

	protected void DrawRect(Vector3 center, float width, float height) {
		float halfWidth = width * 0.5f;
		float halfHeight = height * 0.5f;

		Vector3 topLeft = new Vector3(center.x - halfWidth, center.y + halfHeight, center.z);
		Vector3 topRight = new Vector3(center.x + halfWidth, center.y + halfHeight, center.z);
		Vector3 bottomRight = new Vector3(center.x + halfWidth, center.y - halfHeight, center.z);
		Vector3 bottomLeft = new Vector3(center.x - halfWidth, center.y - halfHeight, center.z);

		Gizmos.DrawLine(topLeft, topRight);
		Gizmos.DrawLine(topRight, bottomRight);
		Gizmos.DrawLine(bottomRight, bottomLeft);
		Gizmos.DrawLine(bottomLeft, topLeft);
	}
}
