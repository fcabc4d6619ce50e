/*
 * Tweens an object's uniform scale linearly from the scale it had when the target was set to a
 * given end scale. The value is written to the GameObject transform and the KJObject, whichever
 * are present.
 */
using UnityEngine;
using System.Collections.Generic;


public class KJScaleTween : KJTween
{
	private float startScale = 1f;
	private float scaleTarget = 1f;
	private float scaleFactor;

	public void SetScaleTarget(float endScale)
	{
		scaleTarget = endScale;
		if(kjObject != null){
			startScale = kjObject.Scale;
		}else if(gameObject != null){
			startScale = gameObject.transform.localScale.x;
		}
		scaleFactor = scaleTarget - startScale;
	}

	protected override void OnProgress(float progress)
	{
		base.OnProgress(progress);

		// With a start of 1 and a target of 2, progress 0.25 gives 1.25.
		float nowScale = (startScale + progress*scaleFactor);

		//rescale our object
		if (gameObject != null){
			gameObject.transform.localScale = Vector3.one * nowScale;
		}
		
		if(kjObject != null){
			kjObject.Scale = nowScale;
			

			if(!kjObject.AutoProjection){
				kjObject.Project();
			}
		}
		
		
	}

	public override KJTween CopyTo(KJObject kjObject, KJTween tween = null)
	{
		KJScaleTween scaleTween = new KJScaleTween();
		base.CopyTo(kjObject, scaleTween);
		// SetScaleTarget runs after base.CopyTo, so the start scale is read from whatever object
		// the copy holds at that point.
		scaleTween.SetScaleTarget(scaleTarget);
		return scaleTween;
	}

	public override KJTween CopyTo(GameObject gameObject, KJTween tween = null)
	{
		KJScaleTween scaleTween = new KJScaleTween();
		base.CopyTo(gameObject, scaleTween);
		scaleTween.SetScaleTarget(scaleTarget);
		return scaleTween;
	}
}
