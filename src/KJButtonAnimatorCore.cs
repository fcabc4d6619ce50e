/*
 * Animates a button's press and release through scale and colour on each UI tick from KJTime.
 * ToPressed eases the scale toward 0.9 and the colour toward holdColor. ToReleased plays a
 * decaying sine wobble around 1 while fading back to originalColor. Run dispatches on state, then
 * writes the size and colour to the target object and graphic, and unregisters itself once state
 * returns to None.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class KJButtonAnimatorCore : MonoBehaviour
{
	private const float reducedSize = 0.9f;
	/// <summary>
	/// Starting wobble amplitude for a release, as a fraction of full scale.
	/// </summary>
	private const float enlargedSize = 0.15f;
	
	public enum State {None, Pressing, Releasing};
	private State state = State.None;

	private float currentSize = 1f;

	public Color holdColor = new Color(0, 0, 0, 1);
	public Color originalColor = new Color(0, 0, 0, 1);
	public Color activeColor = new Color(0, 0, 0, 1);

	[HideInInspector]
	public Color currentColor;

	public Graphic targetGraphic;
	public GameObject targetObject;

	private float sizeStep;
	private float sizeMag;

	public bool animateColor = true;
	public bool animateSize = true;

	void Awake()
	{
		if(animateColor)
		{
			currentColor = originalColor;
		}

		if(targetGraphic == null)
		{
			targetGraphic = GetComponent<Graphic>();
		}

		CalibrateColor();
	}

	GameObject TargetObject
	{
		get
		{
			if(targetObject == null)
				return gameObject;
			else
				return targetObject;
		}
	}

	public virtual void CalibrateSize()
	{
		if(TargetObject != null)
		{
			TargetObject.transform.localScale = Vector3.one * currentSize;
		}
	}

	public virtual void CalibrateColor()
	{
		if(targetGraphic != null && animateColor)
		{
			targetGraphic.color = currentColor;
		}
	}
	
	public void ToPressed()
	{

		if(state != State.Pressing)
		{
			KJTime.Add(KJTime.TimeSpaceType.UI, Run, gameObject);
			state = State.Pressing;
		}
	}
	
	public void ToReleased()
	{
		if(state != State.Releasing)
		{
			sizeMag = enlargedSize;
			sizeStep = -1f;

			KJTime.Add(KJTime.TimeSpaceType.UI, Run, gameObject);
			state = State.Releasing;
		}
	}


	public void OnActivate()
	{
		// hack to prevent the button releasing glitchily
		currentColor = activeColor;
		ToReleased();
	}
	
	public void OnUnable()
	{
		
	}
	
	void Run()
	{
		switch(state)
		{
			case State.Pressing:
			RunToPressed();
			break;
			
			case State.Releasing:
			RunToReleased();
			break;
			
			case State.None:
            KJTime.Remove(Run);
			break;
		}

		if(animateSize)
		{
			CalibrateSize();
		}

		if(animateColor)
		{
			CalibrateColor();
		}
	}

	public void Terminate()
	{
		KJTime.Remove(Run);
	}

	void RunToPressed()
	{
		// Each tick closes 30% of the gap: from 1 the size goes to 0.97, then 0.949, and so on.
		// The press stops once the size is within 0.01 above 0.9, or at once if it is already at
		// or below 0.9.
		float diff = reducedSize - currentSize;
		currentSize += diff * 0.3f;
		currentColor = Color.Lerp(currentColor, holdColor, 0.3f);
		if(diff > -0.01f)
		{
			state = State.None;
		}
	}
	
	void RunToReleased()
	{
        
        // The phase starts at -1 and advances 0.35 per tick while the amplitude shrinks by 15%.
        // The first tick gives 1 + sin(-0.65) × 0.1275 ≈ 0.923, and after 31 ticks the amplitude
        // falls below 0.001.
        sizeStep += 0.35f;

        sizeMag *= 0.85f;

		currentSize = 1f + Mathf.Sin(sizeStep)*sizeMag;
    
        currentColor = Color.Lerp(currentColor, originalColor, 0.2f);

        if (sizeMag < 0.001f)
        {
        	currentSize = 1f;
        	state = State.None;
			currentColor = originalColor;
		}
	}
}
