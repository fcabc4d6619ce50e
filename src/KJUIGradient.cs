using UnityEngine;

/// <summary>
/// Vertical gradient of its Graphic: topColor at the top, bottomColor at the bottom (KJBar sets them by its BColor).
/// </summary>
public class KJUIGradient : MonoBehaviour {

	public Color topColor = Color.white;
	public Color bottomColor = Color.white;
}
