using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// KJ swipe object.
/// </summary>
public class KJSwipeObject : KJObject 
{
    /// <summary>
    /// -1 means no data bound; CheckCalibrate compares against it.
    /// </summary>
    protected int index = -1;

	/// <summary>
	/// Initialize the specified iList.
	/// </summary>
	/// <param name="iList">I list.</param>
	public virtual void Initialize(IList iList)
	{

	}

	/// <summary>
	/// Calibrates the position.
	/// </summary>
	/// <param name="position">Position.</param>
	public virtual void CalibratePosition(Vector2 position)
	{
		// Reparenting through transform.parent keeps world scale, which can leave a non-unit local
		// scale.
		transform.localScale = Vector3.one;
		transform.localPosition = position;
	}

	/// <summary>
	/// Calibrates the empty.
	/// </summary>
	public virtual void CalibrateEmpty()
	{
        gameObject.SetActive(false);
        
        index = -1;
	}

	/// <summary>
	/// Calibrates the data.
	/// </summary>
	/// <param name="index">Index.</param>
	public void CheckCalibrate(int index)
	{
        // Rebinds only when the index changes; CalibrateEmpty resets it so the next call
        // refreshes.
        if (this.index == index)
            return;

		this.index = index;

        gameObject.SetActive(true);

		CalibrateData(index);
	}

	/// <summary>
	/// Calibrates the data.
	/// </summary>
	/// <param name="index">Index.</param>
	public virtual void CalibrateData(int index)
	{

	}
}
