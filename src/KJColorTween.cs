/*
 * Animates a color from the subject's color at calibration time to a target color, writing the
 * Color.Lerp result on each progress step to the KJObject's Color or to the Graphic found on the
 * GameObject. SetColor must run before the tween starts, and Calibrate captures the start color.
 */
using UnityEngine;
using UnityEngine.UI;

public class KJColorTween : KJTween
{
	#region values
	
	Color	startColor;
	
	Color	endColor;
	
	Graphic	proxyGraphic;
	
	#endregion
	
	#region 
	
	public void SetColor(Color endColor)
	{
		this.endColor = endColor;
	}
	
	#endregion
	
	#region base handlers
	
	protected override void Calibrate()
	{
		base.Calibrate();
		
		if (kjObject != null)
		{
			startColor = kjObject.Color;
		}
		else if (gameObject != null)
		{
			proxyGraphic = gameObject.GetComponent<Graphic>();

			if (proxyGraphic != null)
			{

				startColor = proxyGraphic.color;
			}
		}
	}
	
	protected override void OnProgress(float progress)
	{
		base.OnProgress(progress);
		
		if (kjObject != null)
		{
			kjObject.Color = Color.Lerp(startColor, endColor, progress);
		}
		else if (gameObject != null && proxyGraphic != null)		
		{
			proxyGraphic.color = Color.Lerp(startColor, endColor, progress);
		}
	}
	
	#endregion
	
	#region run methods
	
	public override KJTween CopyTo(KJObject kjObject, KJTween tween = null)
	{
		KJColorTween colorTween = new KJColorTween();
		
		base.CopyTo(kjObject, colorTween);
		
		// Assigning after base.CopyTo means the copy keeps this tween's start color, replacing the
		// one Calibrate read from the new subject.
		colorTween.startColor = startColor;
		colorTween.endColor = endColor;
		
		return colorTween;
	}
	
	#endregion
}
