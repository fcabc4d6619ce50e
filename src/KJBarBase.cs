/*
 * Animates a bar value clamped to 0..1 on each UI tick and passes the result to a subclass through
 * SetBarSizeToProgress. SetValue either applies the value at once or registers Run with KJTime.
 * Run eases currentValue toward targetValue, or, after a drop, eases flashValue down from the old
 * level, optionally after a short delay. End fires the one-shot completion callback and
 * unregisters Run.
 */
using UnityEngine;
using System.Collections.Generic;


public class KJBarBase : MonoBehaviour
{
	private const float MainConvergeFactor = 0.22f;
	private const float FlashConvergeFactor = 0.08f;
	private const float EffectDelayTimeMax = 0.25f;
    
	
	protected float currentValue = 1f;
	protected float targetValue = 1f;
	protected float flashValue = 1f;
	
	public bool isSmooth = true;
	public bool flashDown = true;
	public bool effectDelay = false;

	private KJ.VoidDelegate onComplete;

	private float currentDelay;

	private bool isFlashingDown = false;
	
	
	// target value from 0 to 1
	public virtual void SetValue(float targetValue, KJ.VoidDelegate _onComplete)
	{
		onComplete = _onComplete;
		SetValue(targetValue, false);
	}

	/// <summary>
	/// Sets the target value from 0 - 1
	/// instant should be set to true if it's setting at the start
	/// </summary>
	/// <param name="targetValue">Target value from 0 - 1.</param>
	/// <param name="instant">If set to <c>true</c> instant.</param>
	public virtual void SetValue(float targetValue = 1f, bool instant = false)
	{
		if(targetValue < 0)
		{
			targetValue = 0f;
		}
		else if(targetValue > 1)
		{
			targetValue = 1f;
		}
		
		this.targetValue = targetValue;

		if(isSmooth && !instant)
		{
			if(flashDown)
			{
				if(targetValue < currentValue)
				{
					// Raises the flash to at least the pre-drop level. For example, going from 0.8
					// to 0.3 leaves flashValue at 0.8 while currentValue jumps to 0.3, and Run
					// then eases the flash down to 0.3.
					if(flashValue < currentValue)
					{
						flashValue = currentValue;
					}
	
					if(effectDelay)
					{
						currentDelay = EffectDelayTimeMax;
					}
	
					currentValue = targetValue;
					isFlashingDown = true;
				}
				else
				{
					isFlashingDown = false;
				}
			}

			KJTime.Add(KJTime.TimeSpaceType.UI, Run);

		}
		else
		{
			currentValue = targetValue;
			flashValue = targetValue;
			SetBarSizeToProgress();
			End();
		}
	}
	
	private void Run()
	{
		if(isFlashingDown)
		{
			// While the delay is counting down, the flash stays put; only after it reaches exactly
			// 0 does the flash start converging.
			if(!effectDelay || currentDelay == 0f)
			{
				KJMath.ConvergeToTarget(ref flashValue, currentValue, FlashConvergeFactor);
				if(flashValue == currentValue)
				{
					End();
				}
			}
			else
			{
				// count down the effect delay
				currentDelay -= KJTime.GetTimeSpaceOf(KJTime.TimeSpaceType.UI).DeltaTime;
				if(currentDelay < 0){currentDelay = 0f;}
			}
						
		}
		else
		{
			// A rise that interrupts a flash still pulls any leftover flash down toward the fill,
			// so it does not stay above it.
			if(flashValue > currentValue)
			{
				KJMath.ConvergeToTarget(ref flashValue, currentValue, FlashConvergeFactor);
			}

			KJMath.ConvergeToTarget(ref currentValue, targetValue, MainConvergeFactor);
			if(currentValue == targetValue)
			{
				End();
			}
		}
		
		SetBarSizeToProgress();
	}
	
	private void End()
	{
		// The callback is cleared after it fires, so later calls to End do not repeat it.
		if(onComplete != null)
		{
			onComplete();
			onComplete = null;
		}

		KJTime.Remove(Run);
	}

	protected virtual void SetBarSizeToProgress()
	{
	}
}
