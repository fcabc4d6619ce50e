using UnityEngine;

/// <summary>
/// Vertical gradient of its Graphic: topColor at the top, bottomColor at the bottom.
/// The vertex colouring is Unity's mesh work; the stand-in has no mesh, so here it keeps the colours only.
/// </summary>
public class KJUIGradient : MonoBehaviour {

	public Color topColor = Color.white;
	public Color bottomColor = Color.white;
}
