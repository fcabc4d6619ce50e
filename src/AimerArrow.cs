/*
 * Holds one arrow's image and its placement on the aimer line, and recolors it.
 */
using UnityEngine;

public class AimerArrow : MonoBehaviour 
{
	[SerializeField] private UnityEngine.UI.Image image;

    public float anchor;
    public float anchorIndex;

    public void SetAlpha(Color color)
    {
		image.color = color;
    }
}
