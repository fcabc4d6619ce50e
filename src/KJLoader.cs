/*
 * Spreads a batch of work over time. Set stores how many calls to make in total and per step.
 * Start resets the counter and registers Step with KJTime, and Step invokes the int or void
 * callback until maxOrders calls are done, then unregisters itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class KJLoader {
	public float Progress {
		// Fraction of calls made so far, so 3 of 10 gives 0.3.
		get { return (float)currentOrder / maxOrders; }
	}

	private KJ.IntDelegate onIntExecute;
	private KJ.VoidDelegate onVoidExecute;
	private float timePerLoad;
	private float executePerLoad;
	private int maxOrders;
	private int currentOrder;

	public void Set(float timePerLoad = 0, int executePerLoad = 1, int maxOrders = 10, KJ.VoidDelegate onExecute = null) {
		this.timePerLoad = timePerLoad;
		this.executePerLoad = executePerLoad;
		this.maxOrders = maxOrders;
		this.onVoidExecute = onExecute;
		this.onIntExecute = null;
	}

	/// <summary>
	/// Each Set clears the other callback, so only the last one given is used.
	/// </summary>
	public void Set(float timePerLoad = 0, int executePerLoad = 1, int maxOrders = 10, KJ.IntDelegate onExecute = null) {
		this.timePerLoad = timePerLoad;
		this.executePerLoad = executePerLoad;
		this.maxOrders = maxOrders;
		this.onIntExecute = onExecute;
		this.onVoidExecute = null;
	}

	public void Start() {
		currentOrder = 0;
		KJTime.Add(KJTime.TimeSpaceType.System, Step, timePerLoad);
	}

	private void Step() {
		int i = 0;
		while(i < executePerLoad) {
			if(onIntExecute != null) {
				onIntExecute(currentOrder);
			} else if(onVoidExecute != null) {
				onVoidExecute();
			}
			currentOrder++;
			i++;
			// Stops mid-step at the limit: with 10 orders and 4 per step, the third step makes 2
			// calls and ends.
			if(currentOrder == maxOrders) {
				End();
				break;
			}
		}
	}

	private void End() {
		KJTime.Remove(Step);
	}
}
