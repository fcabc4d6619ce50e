/*
 * Controls either one tween or an array of tweens as a unit. Run stops the previous target, swaps
 * in the new one and records which mode is active; Stop, Start, Play and Reset then branch on that
 * mode. In array mode, Start resets every tween and queues each Start on a new sequencer with the
 * delay. Play starts them all at once from where they stand.
 */
using UnityEngine;

public class KJTweenManager
{
	#region properties
	
	/// <summary>
	/// Holds Single, the first enum value, until an array is run.
	/// </summary>
	private ThreadMode threadMode;
	
	private KJTween tween;
	private KJTween[] tweenList;
	
	private KJSequencer sequencer;
	
	#endregion
	
	#region methods
	
	public void Run(KJTween newTween)
	{
		Stop();
		
		tween = newTween;
		tweenList = null;
		
		threadMode = ThreadMode.Single;
	}
	
	public void Run(KJTween[] newTweenList)
	{
		Stop();
		
		tweenList = newTweenList;
		tween = null;
		
		threadMode = ThreadMode.Multi;
	}
	
	public void Stop()
	{
		if (threadMode == ThreadMode.Single)
		{
			if (tween != null)
			{
				tween.Stop();
			}
		}
		else if (threadMode == ThreadMode.Multi)
		{
			if (sequencer != null)
			{
				sequencer.Clear();
			}
			
			foreach (KJTween oneTween in tweenList)
			{
				oneTween.Stop();
			}
		}
	}
	
	//delay의 의미는 타게팅 한 오브젝트들이 tween으로 나타나는 간격으로 보임.(Pop Pop Pop 처럼)
	public void Start(float delay = 0f)
	{
		if (threadMode == ThreadMode.Single)
		{
			if (tween != null)
			{
				tween.Start();
			}
		}
		else if (threadMode == ThreadMode.Multi)
		{
			// Any previous sequencer is replaced here, not cleared; Stop is what clears it.
			sequencer = new KJSequencer("Temp Tween");
			
			foreach (KJTween oneTween in tweenList)
			{
				oneTween.Reset();
				sequencer.Add(oneTween.Start, delay);
			}
		}
	}
	
	public void Play()
	{
		if (threadMode == ThreadMode.Single)
		{
			if (tween != null)
			{
				tween.Start();
			}
		}
		else if (threadMode == ThreadMode.Multi)
		{
			foreach (KJTween oneTween in tweenList)
			{
				oneTween.Start();
			}
		}
	}
	
	public void Reset()
	{
		if (threadMode == ThreadMode.Single)
		{
			if (tween != null)
			{
				tween.Reset();
			}
		}
		else if (threadMode == ThreadMode.Multi)
		{
			foreach (KJTween oneTween in tweenList)
			{
				oneTween.Reset();
			}
		}
	}
	
	#endregion
	
	#region enums
	
	private enum ThreadMode						{ Single, Multi }
	
	#endregion
}
