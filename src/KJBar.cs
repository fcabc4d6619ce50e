/*
 * Lays out a horizontal UI bar of fixed maxWidth by maxHeight. On Awake it sizes the back bar and
 * frame to the full span, rebuilds evenly spaced segment dividers from a prefab, and writes preset
 * gradient colours. The base class calls SetBarSizeToProgress as the value changes, and that
 * resizes the fill and flash bars. CalibrateSize must run before CalibrateSegments: a size change
 * sets previousSegments to -1, which forces the dividers to be rebuilt at the new spacing.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class KJBar : KJBarBase
{
	public BColor barColor;
	public Graphic mainBar;
	public Graphic backBar;
	public Graphic flashBar;

	public Graphic frame;

	public GameObject segmentPrefab;
	public GameObject segmentHolder;

	/// <summary>
	/// Last applied size, so CalibrateSize can tell whether maxWidth or maxHeight changed since the
	/// previous call.
	/// </summary>
	private float previousWidth;
	private float previousHeight;

	public int segments = 0;
	/// <summary>
	/// Divider count the current children were built for; -1 marks them as stale so the next
	/// CalibrateSegments rebuilds even when the count matches.
	/// </summary>
	private int previousSegments = 0;

    public float maxWidth = 180f;
    public float maxHeight = 20f;
    
	#region Unity

	void Update()
	{

	}

	void Awake()
	{
		CalibrateSize();
		CalibrateSegments();
		CalibrateColor();
	}

    #endregion


    #region Segments

    void CalibrateSegments()
	{
		// An unchanged count skips the rebuild, so existing divider objects are not destroyed and
		// recreated.
		if(segments != previousSegments)
		{
			ClearSegments();

			// A count of 0 or 1 still clears the old dividers but builds none, leaving a plain
			// bar.
			if(segments > 1)
			{
                // With maxWidth 180 and 4 segments, each span is 45 and startPos is -90, so
                // dividers for i = 1, 2, 3 land at x = -45, 0 and 45.
                float segmentWidth = maxWidth / segments;
                float startPos = -maxWidth * 0.5f;
                
				for(int i = 0; i < segments; i++)
				{
					//don't instantiate the segments on the far left end
					//because it's a bit too tightly packed on the left
					if(i != 0)
					{
						GameObject segmentCopy = Instantiate(segmentPrefab);
						segmentCopy.name = "Segment " + i;
						segmentCopy.transform.parent = segmentHolder.transform;

						Graphic graphic = segmentCopy.GetComponent<Graphic>();

                        graphic.rectTransform.localPosition = new Vector2(startPos + i * segmentWidth, 0);

                        graphic.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, maxHeight);

                        // Setting transform.parent keeps the world transform, so a scaled holder
                        // would otherwise leave the copy with an altered local scale.
                        graphic.transform.localScale = Vector3.one;
                    }
				}
			}

			previousSegments = segments;
		}
	}

	void ClearSegments()
	{
		while(segmentHolder.transform.childCount > 0)
		{
			// DestroyImmediate detaches the child at once, so childCount drops on each pass and
			// the loop ends; a deferred destroy would leave the count unchanged inside this loop.
			DestroyImmediate(segmentHolder.transform.GetChild(0).gameObject);
		}
	}

	/// <summary>
	/// Stores the count and rebuilds the dividers straight away; passing the current count does
	/// nothing unless a size change marked them stale.
	/// </summary>
	public void SetSegments(int segments)
	{
		this.segments = segments;
		CalibrateSegments();
	}

	#endregion




	/// <summary>
	/// Only the back bar and frame get the full width here; mainBar and flashBar get just their
	/// height, because SetBarToValue sets their widths from the current values.
	/// </summary>
	void CalibrateSize()
	{
		if(mainBar != null)
		{
			mainBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, maxHeight);
		}

		if(flashBar != null)
		{
			flashBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, maxHeight);
		}

		if(backBar != null)
		{
			backBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, maxHeight);
			backBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maxWidth);
			
		}

		if(frame != null)
		{
			frame.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, maxHeight);
			frame.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maxWidth);
		}

		SetBarSizeToProgress();

		if(previousWidth != maxWidth || previousHeight != maxHeight)
		{
			// forces new segments to calibrate size
			previousSegments = -1;
		}

		previousWidth = maxWidth;
		previousHeight = maxHeight;
	}
	
	void CalibrateColor()
	{
		// Black and Custom have no case below, so these black defaults are the values Black ends
		// up with.
		Color topMainColor = Color.black;
		Color bottomMainColor = Color.black;
		Color topBackColor = Color.black;
		Color bottomBackColor = Color.black;

		switch(barColor)
		{
		case BColor.Green:
			topMainColor = new Color(0.56f, 1f, 0.07f, 1f);
			bottomMainColor = new Color(0f, 0.75f, 0.56f, 1f);
			topBackColor = new Color(0.05f, 0.24f, 0.16f, 1f);
			bottomBackColor = new Color(0.04f, 0.15f, 0.2f, 1f);
			break;
		case BColor.Yellow:
			topMainColor = new Color(1f, 0.83f, 0.13f, 1f);
			bottomMainColor = new Color(1f, 0.52f, 0f, 1f);
			topBackColor = new Color(0.24f, 0.17f, 0.14f, 1f);
			bottomBackColor = new Color(0.13f, 0.03f, 0.03f, 1f);
			break;
		case BColor.Red:
			topMainColor = new Color(1f, 0.13f, 0.13f, 1f);
			bottomMainColor = new Color(0.31f, 0f, 0.21f, 1f);
			topBackColor = new Color(0.3f, 0.11f, 0.11f, 1f);
			bottomBackColor = new Color(0.07f, 0.01f, 0.05f, 1f);
			break;
		case BColor.Blue:
			topMainColor = new Color(0.08f, 0.96f, 1f, 1f);
			bottomMainColor = new Color(0.08f, 0.43f, 1f, 1f);
			topBackColor = new Color(0.05f, 0.2f, 0.42f, 1f);
			bottomBackColor = new Color(0.02f, 0.05f, 0.13f, 1f);
			break;
		case BColor.Pink:
			topMainColor = new Color(1f, 0.75f, 0.94f, 1f);
			bottomMainColor = new Color(0.96f, 0.24f, 1f, 1f);
			topBackColor = new Color(0.42f, 0.05f, 0.42f, 1f);
			bottomBackColor = new Color(0.11f, 0.02f, 0.13f, 1f);
			break;
		case BColor.White:
			topMainColor = Color.white;
			bottomMainColor = Color.white;
			topBackColor = Color.white;
			bottomBackColor = Color.white;
			break;
		}

		// Custom leaves both gradients as they already are, so colours set elsewhere are kept.
		if(barColor != BColor.Custom)
		{
			KJUIGradient mainGradient = mainBar.GetComponent<KJUIGradient>();
			mainGradient.topColor = topMainColor;
			mainGradient.bottomColor = bottomMainColor;

			KJUIGradient backGradient = backBar.GetComponent<KJUIGradient>();
			backGradient.topColor = topBackColor;
			backGradient.bottomColor = bottomBackColor;
		}
	}


	protected override void SetBarSizeToProgress()
	{
		SetBarToValue(mainBar, currentValue);

		// The flash bar is only resized while flashDown is on; otherwise it keeps its last width.
		if(flashDown && flashBar != null)
		{
			SetBarToValue(flashBar, flashValue);
		}
		
	}

	private void SetBarToValue(Graphic bar, float targetValue)
	{
        // With maxWidth 180 and a value of 0.5, the width is 90 and xOffset is 45, so x = -45.
        // Both ends are then 90 and 0, and the left end matches the full bar's -90 when the pivot
        // is centred.
        float newWidth = maxWidth * targetValue;
        bar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);

        Vector3 barLocalPosition = bar.rectTransform.localPosition;
        float xOffset = (1f - targetValue) * 0.5f * maxWidth;
        barLocalPosition.x = -xOffset;

        bar.rectTransform.localPosition = barLocalPosition;
    }


	public enum BColor{Green, Blue, Red, Yellow, Pink, White, Black, Custom}


}
