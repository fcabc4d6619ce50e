/*
 * Shakes one axis of an object, or its uniform scale, as a sine wave around an anchor captured on
 * Reset. Each tick advances the phase by frequency times UI delta time and multiplies the
 * amplitude by the decay factor. Once the amplitude falls below 0.1, it snaps to zero, the object
 * lands back on its anchor, and the tween completes and stops. A KJObject, when present, takes
 * priority over the GameObject for both reading the anchor and writing the value.
 */
using UnityEngine;
using System.Collections.Generic;

public class KJShakeTween : KJTween
{
	private float magnitudeMax;

	private float magnitudeNow;

	private float shakeProgress;

	private float shakeFrequency;

	private float shakeDecay;

	private float shakeAnchor;

	private float currentShakeValue;

	private KJ.Axis shakeAxis;

	public void SetShake(float magnitude, float shakeFrequency, float shakeDecay, KJ.Axis shakeAxis)
	{
		this.magnitudeMax = magnitude;
		this.shakeFrequency = shakeFrequency;
		this.shakeDecay = shakeDecay;
		this.shakeAxis = shakeAxis;

		magnitudeNow = magnitude;
		shakeProgress = 0f;
	}

	public override void Reset()
	{
		magnitudeNow = magnitudeMax;
		base.Reset();
		// The anchor is taken after base.Reset, from the object's current position or scale on the
		// chosen axis.
		SetAnchor();
	}

	protected override void OnProgress(float progress)
	{
		shakeProgress += shakeFrequency * TimeSpace.DeltaTime;

		// The decay applies once per call, not per second. With magnitude 1 and decay 0.9, the
		// amplitude is about 0.098 on the 22nd call, so it snaps to 0 there. A decay of 1 or more
		// keeps it from ever dropping below 0.1.
		magnitudeNow *= shakeDecay;
		if(magnitudeNow < 0.1f){magnitudeNow = 0f;}
		
		// With a zero amplitude, this leaves the value exactly on the anchor, so the final
		// ApplyShake restores the start position.
		currentShakeValue = shakeAnchor + Mathf.Sin(shakeProgress) * magnitudeNow;
		ApplyShake();

		if (kjObject != null)
		{
			kjObject.Project();
		}

		base.OnProgress(progress);
		if(magnitudeNow == 0f)
		{
			OnComplete();
			Stop();
		}
	}

	private void SetAnchor()
	{
		if(gameObject == null && kjObject == null)
		{
			shakeAnchor = 0f;
			return;
		}

		switch(shakeAxis)
		{
		case KJ.Axis.X:
			
			if(kjObject != null)
			{
				shakeAnchor = kjObject.x;
			}
			else
			{
                shakeAnchor = gameObject.transform.localPosition.x;
			}
			
			break;
		case KJ.Axis.Y:
			
			if(kjObject != null)
			{
				shakeAnchor = kjObject.y;
			}
			else
			{
                shakeAnchor = gameObject.transform.localPosition.y;
			}

			break;
		case KJ.Axis.Z:
			
			if(kjObject != null)
			{
				shakeAnchor = kjObject.z;
			}
			else
			{
                shakeAnchor = gameObject.transform.localPosition.z;
            }

			break;
		case KJ.Axis.Scale:
			
			if(kjObject != null)
			{
				shakeAnchor = kjObject.Scale;
			}
			else
			{
				// Only the x scale is read, and ApplyShake writes the result to all three axes.
				shakeAnchor = gameObject.transform.localScale.x;
			}

			break;
		}
	}

	private void ApplyShake()
	{
		if(gameObject == null && kjObject == null)
		{
			return;
		}

        // The position is read up front and written back at the end. When a KJObject takes the
        // axis value, the GameObject gets its own unchanged position back.
        Vector3 localPosition = Vector3.zero;
        if (gameObject != null)
        {
            localPosition = gameObject.transform.localPosition;
        }

        switch (shakeAxis)
		{
		case KJ.Axis.X:
			
			if(kjObject != null)
			{
				kjObject.x = currentShakeValue;
			}
            else
			{
                localPosition.x = currentShakeValue;
            }
			
			break;
		case KJ.Axis.Y:
			
			if(kjObject != null)
			{
				kjObject.y = currentShakeValue;
			}
            else
			{
                localPosition.y = currentShakeValue;
            }

			break;
		case KJ.Axis.Z:
		
			if(kjObject != null)
			{
				kjObject.z = currentShakeValue;
			}
            else
            {
                localPosition.z = currentShakeValue;
            }

            break;
		case KJ.Axis.Scale:
		
			if(kjObject != null)
			{
				kjObject.Scale = currentShakeValue;
			}
			else
			{
				gameObject.transform.localScale = Vector3.one * currentShakeValue;
			}

			break;
		}

        if (gameObject != null)
        {
            gameObject.transform.localPosition = localPosition;
        }
    }

	public override KJTween CopyTo(KJObject kjObject, KJTween tween = null)
	{
		KJShakeTween shakeTween = new KJShakeTween();
		// SetShake runs before base.CopyTo, so the copy starts from the full magnitude rather than
		// the current decayed one.
		shakeTween.SetShake(magnitudeMax, shakeFrequency, shakeDecay, shakeAxis);
		base.CopyTo(kjObject, shakeTween);
		return shakeTween;
	}

}
